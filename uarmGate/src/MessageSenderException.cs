using System;
using System.Runtime.Serialization;

namespace uarm.Gate {
    /// <summary>
    /// Исключительная ситуация, возникшая при отправке сообщения.
    /// </summary>
    [Serializable]
    public sealed class MessageSenderException : Exception
    {
        /// <summary>
        /// Конструктор, устанавливающий пользовательское сообщение.
        /// </summary>
        /// <param name="message">Сообщение, возвающая причина возникновения исключительной ситуации.</param>
        public MessageSenderException(string message) : base(message) {}

        /// <summary>
        /// Конструктор, необходимый для десериализации данных.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        private MessageSenderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
