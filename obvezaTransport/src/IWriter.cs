/*
 * Writer contracts: one returns a send result, the other fills a given result and returns a
 * success flag.
 */
namespace obveza.Transport
{
    public interface IWriter
    {
        ASendResult Write(AOutcomingMessage item);
    }

    public interface ISvkWriter
    {
        string UriSource { get; }

        bool write(AOutcomingMessage item, SvkSendResult result);
    }
}
