/*
 * Picks and owns the transport for delivery: UDP, or TCP with one of two framings. The transport
 * is built in the constructor. TCP senders connect immediately there, so a connection failure
 * throws from this constructor. Syslog and SyslogManager reach the transport through Transport,
 * and Dispose closes it.
 */
using System;
using obveza.Logs.SysLog.Transport;

namespace obveza.Logs.SysLog
{
    /// <summary>
    /// Класс для отправки сообщений в Syslog
    /// </summary>
    public class SyslogSender
        : IDisposable
    {
        /// <summary>
        /// Отправитель сообщений
        /// </summary>
        private readonly ISyslogMessageSender _transport;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parTransport">Транспорт отправляемых сообщений (TCP\UDP)</param>
        /// <param name="parHost">Хост, куда отправлять сообщения</param>
        /// <param name="parPort">Порт, куда отправлять сообщения</param>
        public SyslogSender(SysLogSettingsTransport parTransport, string parHost, int parPort)
        {
            switch (parTransport)
            {
                case SysLogSettingsTransport.UDP:
                    _transport = new SyslogUdpSender(parHost, parPort);
                    break;
                // The TCP sender defaults to octet counting, so the framing is set after
                // construction. Non-transparent framing appends the trailer byte after each
                // message.
                case SysLogSettingsTransport.TCP:
                    _transport = new SyslogTcpSender(parHost, parPort);
                    ((SyslogTcpSender) _transport).messageTransfer = MessageTransfer.NonTransparentFraming;
                    break;
                // Octet counting prefixes each message with its byte length in ASCII and a space.
                // For example, a 120-byte message is written as "120 " followed by its bytes.
                case SysLogSettingsTransport.TCP_OctetCounting:
                    _transport = new SyslogTcpSender(parHost, parPort);
                    ((SyslogTcpSender) _transport).messageTransfer = MessageTransfer.OctetCounting;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Отправитель сообщений
        /// </summary>
        internal ISyslogMessageSender Transport
        {
            get { return _transport; }
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The transport is disposed only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _transport.Dispose();
            }
        }

        #endregion
    }
}
