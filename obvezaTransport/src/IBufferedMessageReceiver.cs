/*
 * Receiver that can also browse queued items, fetch an item's data and redo processing.
 */
using System.Collections.Generic;

namespace obveza.Transport
{
    public interface IBufferedMessageReceiver : IMessageReceiver
    {
        // дополнительный метод повторной обработки сообщения
        void performAgain();
        List<SourceItem> browse();
        GetMessageDataResult getData(SourceItem item);
    }
}
