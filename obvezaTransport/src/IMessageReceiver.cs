/*
 * Receiver contract: fetch the next item synchronously or asynchronously, and delete an item once
 * handled.
 */
using System.Threading.Tasks;
using obveza.Transport.ResultTypes;

namespace obveza.Transport
{
    public interface IMessageReceiver : IMessageSource
    {
        SourceItem GetNextItem(out GetMessageDataResult result);
        Task<ReceiveMessageResult> GetNextItemAsync();
        void Delete(SourceItem item);
    }
}
