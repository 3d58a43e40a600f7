namespace obveza.Logs.SysLog.Transport
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;

    using Serialization;
    using obveza.Logs.Properties;

    /// <summary>
    /// Sends syslog messages by UDP.
    /// </summary>
    internal class SyslogUdpSender
        : ISyslogMessageSender
    {
        /// <summary>
        /// Отправитель сообщений.
        /// </summary>
        private UdpClient _udpClient;

        /// <summary>
        /// Хост
        /// </summary>
        private readonly string _host;

        /// <summary>
        /// ПОРТ
        /// </summary>
        private readonly int _portNumber;

        /// <summary>
        /// Конструктор параметров отправитля.
        /// </summary>
        /// <param name="parHost">Хост</param>
        /// <param name="parPort">Порт</param>
        public SyslogUdpSender(string parHost, int parPort)
        {
            _host = parHost;
            _portNumber = parPort;
            // Sets the default remote end point without sending anything. Throws if the host
            // cannot be resolved.
            _udpClient = new UdpClient(parHost, parPort);
        }

        /// <summary>
        /// Переподключение к серверу.
        /// </summary>
        public void Reconnect()
        {
            // The replacement client resolves the host again.
            _udpClient.Close();
            _udpClient = new UdpClient(_host, _portNumber);
        }

        /// <summary>
        /// Отправка сообщений Syslog по UDP.
        /// </summary>
        /// <param name="parMessages">Коллекция сообщений Syslog</param>
        /// <param name="parSerializer">Сериализатор сообщений Syslog</param>
        public void Send(IEnumerable<SyslogMessage> parMessages, ISyslogMessageSerializer parSerializer)
        {
            foreach (var message in parMessages)
            {
                // Sends one datagram per message. An exception stops the remaining messages.
                Send(message, parSerializer);
            }
        }

        /// <summary>
        /// Отправка сообщений Syslog по UDP.
        /// </summary>
        /// <param name="parMessage">Сообщение Syslog</param>
        /// <param name="parSerializer">Сериализатор сообщений Syslog</param>
        public void Send(SyslogMessage parMessage, ISyslogMessageSerializer parSerializer)
        {
            // A client without a socket raises SyslogException instead of sending.
            if (_udpClient.Client == null)
            {
                throw new SyslogException(Resource.sysLogMessSendNoConnection);
            }

            var serialized = parSerializer.Serialize(parMessage);
            // The payload goes out as one datagram with no framing, so a message larger than the
            // datagram limit fails to send.
            _udpClient.Send(serialized, serialized.Length);
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _udpClient.Close();
            }
        }

        #endregion
    }

}
