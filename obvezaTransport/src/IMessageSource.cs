/*
 * Shared contract of receivers and senders: an address string and Close.
 */
namespace obveza.Transport
{
    public interface IMessageSource
    {
        string UriSource { get; }
        void Close();
    }
}
