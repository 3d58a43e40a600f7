namespace obveza.Logs.SysLog.Transport
{
    using System;
    using System.Collections.Generic;

    using Serialization;

    /// <summary>
    /// Отправитель SYSLOG сообщений.
    /// </summary>
    internal interface ISyslogMessageSender
        : IDisposable
    {
        /// <summary>
        /// Переподключение к серверу.
        /// </summary>
        void Reconnect();

        /// <summary>
        /// Отправка SYSLOG сообщений.
        /// </summary>
        /// <param name="parMessages">Coolection of structured messages</param>
        /// <param name="parSerializer">Serializer</param>
        void Send(IEnumerable<SyslogMessage> parMessages, ISyslogMessageSerializer parSerializer);

        /// <summary>
        /// Отправка SYSLOG сообщения.
        /// </summary>
        void Send(SyslogMessage parMessage, ISyslogMessageSerializer parSerializer);
    }
}
