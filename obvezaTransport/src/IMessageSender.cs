/*
 * Message source that sends one outgoing message and returns its result.
 */
namespace obveza.Transport
{
    public interface IMessageSender : IMessageSource
    {
        ASendResult Put(AOutcomingMessage item);
    }
}
