using System;

namespace obveza.Mq
{
    /// <summary>
    /// Ошибка MQ. Result is null when no MQ call gave a result.
    /// </summary>
    public class MqException : Exception
    {
        public MqResult Result { get; private set; }

        public MqException(string message)
            : base(message)
        {
        }

        public MqException(string message, MqResult result)
            : base(message)
        {
            Result = result;
        }
    }
}
