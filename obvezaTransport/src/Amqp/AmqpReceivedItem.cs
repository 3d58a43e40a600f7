/*
 * Carries the received AMQP message for later acceptance; disposing releases it.
 */
using System;
using Amqp;

namespace obveza.Transport.Amqp
{
    public sealed class AmqpReceivedItem : SourceItem, IDisposable
    {
        public Message Message { get; set; }

        public void Dispose()
        {
            Message?.Dispose();
        }
    }
}
