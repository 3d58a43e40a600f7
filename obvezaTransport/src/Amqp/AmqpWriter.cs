/*
 * Sends byte payloads to one AMQP queue over a lazily created sender link. Write and WriteAsync
 * call Init or InitAsync, which restore the base connection and session if needed and recreate the
 * link when it is missing or closed. Each item.Data is then sent as a single binary Data body
 * section. Success is reported with the item's own Id, and any failure becomes an ObvezaException.
 */
using System;
using System.Threading.Tasks;
using Amqp;
using Amqp.Framing;
using obveza.Tools;

namespace obveza.Transport.Amqp
{
    public sealed class AmqpWriter : AmqpBase, IAmqpWriter
    {
        private ISenderLink _sender;
        private readonly string _senderLink;

        public AmqpWriter(Uri sourceUri, IConnectionFactory connectionFactory) : base(sourceUri, connectionFactory)
        {
            // Link name is unique per writer instance.
            _senderLink = $"sender-link-{Guid.NewGuid():N}";
        }

        public ASendResult Write(AOutcomingMessage item)
        {
            try
            {
                Init();
                // The message is disposed once the send call returns or throws.
                using (var message = new Message {BodySection = new Data {Binary = item.Data}})
                {
                    _sender.Send(message);
                }
                // No broker-assigned id is used; Processed is true whenever the send completes
                // without throwing.
                return new AmqpSendResult
                {
                    Processed = true,
                    Id = item.Id
                };
            }
            catch (Exception ex)
            {
                throw new ObvezaException(Properties.Resources.AmqpConnectionFailed, ex);
            }
        }

        public async Task<ASendResult> WriteAsync(AOutcomingMessage item)
        {
            try
            {
                await InitAsync();
                using (var message = new Message {BodySection = new Data {Binary = item.Data}})
                {
                    await _sender.SendAsync(message);
                }
                return new AmqpSendResult
                {
                    Processed = true,
                    Id = item.Id
                };
            }
            catch (Exception ex)
            {
                throw new ObvezaException(Properties.Resources.AmqpConnectionFailed, ex);
            }
        }

        public override void Close()
        {
            _sender?.Close();
            base.Close();
        }

        public override async Task CloseAsync()
        {
            if (_sender != null)
            {
                await _sender.CloseAsync();
            }
            await base.CloseAsync();
        }

        protected override void Init()
        {
            // Base first: the sender link is created on the _session opened there.
            base.Init();

            if (_sender == null || _sender.IsClosed)
            {
                _sender = _session.CreateSender(_senderLink, _queueName);
            }
        }

        protected override async Task InitAsync()
        {
            await base.InitAsync();

            if (_sender == null || _sender.IsClosed)
            {
                _sender = _session.CreateSender(_senderLink, _queueName);
            }
        }
    }
}
