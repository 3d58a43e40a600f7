/*
 * Exception raised by MqRfh2Record when an RFH2 length field is below 36 bytes or larger than the
 * message buffer. It is sealed and serializable, and it provides a private serialization
 * constructor.
 */
using System;


namespace obveza.MqTransport
{
    /// <summary>
    /// Базовое исключение при проблеме обработки записи RFH2.
    /// </summary>
    [Serializable]
    public sealed class RfhRecordParseException : ApplicationException
    {
        public RfhRecordParseException(String message)
            : base(message)
        { }

        public RfhRecordParseException(String message, Exception inner_exception)
            : base(message, inner_exception)
        { }

        private RfhRecordParseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
