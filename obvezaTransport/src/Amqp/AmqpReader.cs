/*
 * Receives messages from one AMQP queue over a lazily created receiver link. Each read calls Init
 * or InitAsync, which restores the base connection and session if needed and recreates the link,
 * with its credit, when it is missing or closed. The received Message stays inside an
 * AmqpReceivedItem until Delete accepts it. The receive wait adapts: it is short after an empty
 * poll and longer after a successful one. Any read failure surfaces as ObvezaException, while
 * Delete logs the failure and returns false.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Amqp;
using Amqp.Framing;
using obveza.Logs;
using obveza.Tools;
using obveza.Transport.ResultTypes;

namespace obveza.Transport.Amqp
{
    public sealed class AmqpReader : AmqpBase, IAmqpReader
    {
        /// <summary>
        /// Credit granted to the broker up front; in Auto mode the library tops it up as messages
        /// are consumed.
        /// </summary>
        private const int MESSAGE_CREDIT_COUNT_CREDIT = 1000;

        private IReceiverLink _receiver;
        private readonly string _receiverLink;

        /// <summary>
        /// The receive wait starts at 500 ms, becomes 5 s after a message arrives and drops back to
        /// 500 ms after an empty wait. Example: empty, empty, message, message, empty waits 500,
        /// 500, 500, 5000 and 5000 ms.
        /// </summary>
        private static readonly TimeSpan _receivingTimeout = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan _minimalTimeout = TimeSpan.FromMilliseconds(500);
        private TimeSpan _currentReceivingTimeout = _minimalTimeout;

        public AmqpReader(Uri sourceUri, IConnectionFactory connectionFactory) : base(sourceUri, connectionFactory)
        {
            // Link name is unique per reader; the Guid is formatted as 32 hex digits without
            // hyphens.
            _receiverLink = $"receiver-link-{Guid.NewGuid():N}";
        }

        public bool Delete(SourceItem item)
        {
            try
            {
                Init();
                // Accepting settles the message with the broker, and the message is disposed
                // afterwards. An item that is not an AmqpReceivedItem throws a
                // NullReferenceException here, which is logged and turns into false.
                using (Message message = (item as AmqpReceivedItem).Message)
                {
                    _receiver.Accept(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                ObvezaLog.Print(LogMsgTypes.Error, "Delete", ex.Message);
                return false;
            }
        }

        public SourceItem ReadFirst(GetMessageDataResult result)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                Init();
                Message message = _receiver.Receive(_currentReceivingTimeout);
                result.TimeOfOperation = stopwatch.Elapsed;
                result.DataRead = message != null;
                SourceItem item = CreateSourceItem(message);
                // An empty poll still returns an item: an AmqpReceivedItem with no message and
                // DataRead false, not null.
                _currentReceivingTimeout = result.DataRead ? _receivingTimeout : _minimalTimeout;
                return item;
            }
            catch (Exception ex)
            {
                throw new ObvezaException(Properties.Resources.AmqpConnectionFailed, ex);
            }
        }

        public async Task<ReceiveMessageResult> ReadFirstAsync()
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                await InitAsync();
                Message message = await _receiver.ReceiveAsync(_currentReceivingTimeout);
                var value = new ReceiveMessageResult(CreateSourceItem(message))
                {
                    TimeOfOperation = stopwatch.Elapsed,
                    DataRead = message != null
                };
                _currentReceivingTimeout = value.DataRead ? _receivingTimeout : _minimalTimeout;
                return value;
            }
            catch (Exception ex)
            {
                throw new ObvezaException(Properties.Resources.AmqpConnectionFailed, ex);
            }
        }

        private static SourceItem CreateSourceItem(Message message)
        {
            var item = new AmqpReceivedItem();
            if (message != null)
            {
                item.Message = message;
                item.Id = message.Properties?.MessageId;
                // Data is set only when the body is a byte array; any other body type leaves it
                // null. Id is null when the message carries no properties.
                item.Data = message.Body as byte[];
            }
            return item;
        }

        public override void Close()
        {
            _receiver?.Close();
            base.Close();
        }

        public override async Task CloseAsync()
        {
            if (_receiver != null)
            {
                await _receiver.CloseAsync();
            }
            await base.CloseAsync();
        }

        protected override void Init()
        {
            // The base must run first, because the link is created on the _session it opens.
            base.Init();

            if (_receiver == null || _receiver.IsClosed)
            {
                _receiver = _session.CreateReceiver(_receiverLink, _queueName);
                _receiver.SetCredit(MESSAGE_CREDIT_COUNT_CREDIT, CreditMode.Auto);
            }
        }

        protected override async Task InitAsync()
        {
            await base.InitAsync();

            if (_receiver == null || _receiver.IsClosed)
            {
                _receiver = _session.CreateReceiver(_receiverLink, _queueName);
                _receiver.SetCredit(MESSAGE_CREDIT_COUNT_CREDIT, CreditMode.Auto);
            }
        }
    }
}
