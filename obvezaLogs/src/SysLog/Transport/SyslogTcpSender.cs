namespace obveza.Logs.SysLog.Transport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;

    using Serialization;
    using obveza.Logs.Properties;

    /// <summary>
    /// Отправитель SYSLOG сообщений по транспорту TCP.
    /// </summary>
    internal class SyslogTcpSender
        : ISyslogMessageSender
    {
        #region Accessors

        /// <summary>
        /// Получить или установить метод передачи сообщений.
        /// </summary>
        public virtual MessageTransfer messageTransfer { get; set; }

        /// <summary>
        /// Получить или установить трейлер для сообщений.
        /// </summary>
        public byte trailer { get; set; }

        #endregion

        #region Sender data

        /// <summary>
        /// Имя хоста.
        /// </summary>
        protected string _hostname;
        /// <summary>
        /// Порт.
        /// </summary>
        protected int _port;
        /// <summary>
        /// Отправка по TCP
        /// </summary>
        protected TcpClient _tcpClient;
        /// <summary>
        /// Выходной поток.
        /// </summary>
        protected Stream _transportStream;

        #endregion

        /// <summary>
        /// Конструктор TCP-отправителя.
        /// </summary>
        /// <param name="parHostname">Имя хоста</param>
        /// <param name="parPort">Порт</param>
        /// <param name="parShouldAutoConnect">Флаг необходимости автоматического подключения</param>
        public SyslogTcpSender(string parHostname, int parPort, bool parShouldAutoConnect = true)
        {
            // With autoconnect on, the constructor throws if the connection fails.
            _hostname = parHostname;
            _port = parPort;
            if (parShouldAutoConnect)
            {
                Connect();
            }

            // Octet counting is the default. SyslogSender overrides it after construction.
            messageTransfer = MessageTransfer.OctetCounting;
            // The trailer is written only with NonTransparentFraming.
            trailer = (byte)'\n'; // RFC 5425, 6587
        }

        #region Transport opperations

        /// <summary>
        /// Подключение по TCP.
        /// </summary>
        public void Connect()
        {
            try
            {
                // Resolves and connects synchronously, blocking the calling thread.
                _tcpClient = new TcpClient(_hostname, _port);
                _transportStream = _tcpClient.GetStream();
            }
            catch (Exception parException)
            {
                // On failure, the message is printed to the console, any half-open state is
                // cleared, and the exception is rethrown.
                Console.WriteLine(parException.Message);
                Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Переподключение к серверу.
        /// </summary>
        public virtual void Reconnect()
        {
            // Disconnect runs first, so the old socket is closed even if Connect fails. The fields
            // then stay null, and Send throws IOException until a later connect succeeds.
            Disconnect();
            Connect();
        }

        /// <summary>
        /// Отключение от TCP.
        /// </summary>
        public void Disconnect()
        {
            // Can be called repeatedly; the null checks skip what is already closed.
            if (_transportStream != null)
            {
                _transportStream.Close();
                _transportStream = null;
            }

            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;
            }
        }

        #endregion

        #region ISyslogMessageSender implementation

        /// <summary>
        /// Отправка SYSLOG сообщения по списку.
        /// </summary>
        /// <param name="parMessage">Сообщение</param>
        /// <param name="parSerializer">Сериализатор</param>
        public void Send(SyslogMessage parMessage, ISyslogMessageSerializer parSerializer)
        {
            Send(parMessage, parSerializer, true);
        }

        /// <summary>
        /// Отправка SYSLOG сообщения по списку.
        /// </summary>
        /// <param name="parMessage">Сообщение</param>
        /// <param name="parSerializer">Сериализатор</param>
        /// <param name="parFlush">Флаг, отвечающий флаг за необходимость отправить поток</param>
        protected void Send(SyslogMessage parMessage, ISyslogMessageSerializer parSerializer, bool parFlush)
        {
            // The stream is null after Disconnect or after a failed Connect.
            if (_transportStream == null)
            {
                throw new IOException(Resource.obvezaLogTransportThreadRequiredException);
            }

            // The whole frame is built in memory so it goes out in a single Write.
            using (var stream = new MemoryStream())
            {
                var bytes = parSerializer.Serialize(parMessage);
                if (messageTransfer.Equals(MessageTransfer.OctetCounting))
                {
                    // The prefix is the byte length in ASCII decimal followed by a space. A
                    // 120-byte message goes out as "120 " and then the bytes.
                    byte[] prefix = Encoding.ASCII.GetBytes(bytes.Length.ToString());
                    stream.Write(prefix, 0, prefix.Length);
                    stream.WriteByte((byte)' ');
                }

                stream.Write(bytes, 0, bytes.Length);
                if (messageTransfer.Equals(MessageTransfer.NonTransparentFraming))
                {
                    stream.WriteByte(trailer);
                }

                // GetBuffer can be longer than the data, so the length limits the write to the
                // bytes actually written.
                _transportStream.Write(stream.GetBuffer(), 0, (int)stream.Length);
            }

            // Flush on a NetworkStream has no effect, so it is skipped.
            if (parFlush && !(_transportStream is NetworkStream))
            {
                _transportStream.Flush();
            }
        }

        /// <summary>
        /// Отправка SYSLOG сообщений по списку.
        /// </summary>
        /// <param name="parMessages">Коллекция сообщений</param>
        /// <param name="parSerializer">Сериализатор</param>
        public void Send(IEnumerable<SyslogMessage> parMessages, ISyslogMessageSerializer parSerializer)
        {
            foreach (var message in parMessages)
            {
                // Writes every message without flushing, then flushes once at the end.
                Send(message, parSerializer, false);
            }

            if (!(_transportStream is NetworkStream))
            {
                _transportStream.Flush();
            }
        }

        #endregion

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
                // Disposing closes the stream and the client.
                Disconnect();
            }
        }

        #endregion
    }
}
