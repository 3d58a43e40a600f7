/*
 * Sends outgoing messages through an IAmqpWriter. Put first replaces item.Data with the bytes from
 * DataParsers.GetBytesData, then applies the optional preparer such as DIME wrapping, and only
 * then writes, so the preparer sees the converted bytes.
 */
using System;
using obveza.Transport.Helpers;

namespace obveza.Transport.Amqp
{
    public sealed class AmqpSender : AMessageSender
    {
        private readonly IAmqpWriter _writer;
        private readonly Action<AOutcomingMessage> _dataPreparer;

        public AmqpSender(string uri, IAmqpWriter writer, Action<AOutcomingMessage> dataPreparer)
            : base(uri)
        {
            _writer = writer;
            _dataPreparer = dataPreparer;
        }

        public override void Close()
        {
            _writer.Close();
        }

        public override ASendResult Put(AOutcomingMessage item)
        {
            item.Data = DataParsers.GetBytesData(item);
            _dataPreparer?.Invoke(item);
            return _writer.Write(item);
        }
    }
}
