/*
 * Adapts an IAmqpReader to IMessageReceiver. It runs the optional data parser only on items that
 * actually carry data. It also turns a null Filename into an empty string, so callers never see
 * null there.
 */
using System;
using System.Threading.Tasks;
using obveza.Transport.ResultTypes;

namespace obveza.Transport.Amqp
{
    public sealed class AmqpReceiver : ASource, IMessageReceiver
    {
        private readonly IAmqpReader _reader;
        private readonly Action<SourceItem> _dataParser;

        public AmqpReceiver(string uri, IAmqpReader reader, Action<SourceItem> dataParser)
            : base(uri)
        {
            _reader = reader;
            _dataParser = dataParser;
        }

        public override void Close()
        {
            // Closes the reader's link, session and connection synchronously.
            _reader.Close();
        }

        public SourceItem GetNextItem(out GetMessageDataResult result)
        {
            result = new GetMessageDataResult();

            SourceItem item = _reader.ReadFirst(result);

            // Empty polls skip the parser, since the item then holds no message.
            if (result.DataRead)
            {
                _dataParser?.Invoke(item);
            }

            if (item.Filename == null)
            {
                item.Filename = string.Empty;
            }

            return item;
        }

        public async Task<ReceiveMessageResult> GetNextItemAsync()
        {
            ReceiveMessageResult value = await _reader.ReadFirstAsync();

            if (value.DataRead)
            {
                _dataParser?.Invoke(value.SourceItem);
            }

            if (value.SourceItem.Filename == null)
            {
                value.SourceItem.Filename = string.Empty;
            }

            return value;
        }

        public void Delete(SourceItem item)
        {
            // The reader's success flag is dropped, so with AmqpReader a failed accept is only
            // logged.
            _reader.Delete(item);
        }
    }
}
