/*
 * Signature for a routine that puts one outgoing message and returns its result.
 */
using obveza.Transport;

namespace uarm.Gate
{
    public delegate ASendResult SendItem(AOutcomingMessage msg);
}
