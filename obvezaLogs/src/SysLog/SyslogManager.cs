/*
 * Runs on the queue's worker thread and delivers each queued SyslogMessage through the sender's
 * transport, retrying on failure. A failed send logs a warning with the attempt number and a trace
 * with the exception text, then sleeps THREAD_DELAY and asks the transport to reconnect. A failed
 * reconnect is only logged. When every attempt fails, Clean discards all messages still waiting in
 * the queue. The sender, serializer and attempt count are fixed at construction.
 */
namespace obveza.Logs.SysLog
{
    using System;
    using System.Threading;

    using Serialization;
    using Threading;
    using Transport;
    using obveza.Logs.Properties;

    /// <summary>
    /// Компонент обработки очереди сообщений Syslog.
    /// </summary>
    public class SyslogManager
        : AProcessingQueue<SyslogMessage>
    {
        /// <summary>
        /// Процесс передачи лога.
        /// </summary>
        /// <param name="parObject">Syslog-сообщение</param>
        protected override void _queueProcess(SyslogMessage parObject)
        {
            // Post-decrement makes the body run exactly _attempts times. With 10, the checks see
            // 10 down to 1, and the body sees counter 9 down to 0, so _attempts - counter reports
            // attempts 1 to 10. With 0, nothing is sent and the queue is cleaned at once.
            var counter = _attempts;
            while (counter-- != 0)
            {
                try
                {
                    _sender.Transport.Send(parObject, _serializer);
                    return;
                }
                catch (Exception parException)
                {
                    ObvezaLog.Print(LogMsgTypes.Warning, Resource.sysLogMessSendCaption,
                        string.Format(Resource.sysLogMessSendErrorText, _attempts - counter, _attempts));
                    ObvezaLog.Print(LogMsgTypes.Trace, Resource.sysLogMessSendCaption,
                        string.Format(Resource.sysLogMessSendErrorTraceText, parException.Message));

                    Thread.Sleep(THREAD_DELAY);
                }

                // This is reached only after a failed send, since success returns. It also runs
                // after the last failure.
                try
                {
                    _sender.Transport.Reconnect();
                }
                catch (Exception parException)
                {
                    ObvezaLog.Print(LogMsgTypes.Warning, Resource.sysLogMessSendCaption, parException.Message);
                }
            }

            // Later queued messages are dropped rather than left to meet the same failing
            // connection.
            Clean();
        }

        /// <summary>
        /// Задержка при ошибке, мс.
        /// </summary>
        private const int THREAD_DELAY = 3000;

        /// <summary>
        /// Сериализатор сообщений.
        /// </summary>
        private readonly ISyslogMessageSerializer _serializer;

        /// <summary>
        /// Отправитель сообщений.
        /// </summary>
        private readonly SyslogSender _sender;

        /// <summary>
        /// Количество попыток.
        /// </summary>
        private readonly int _attempts;

        /// <summary>
        /// Конструктор SyslogQueue.
        /// </summary>
        /// <param name="parSender">Отправитель сообщений</param>
        /// <param name="parSerializer">Сериализатор сообщений SYSLOG</param>
        /// <param name="parAttempts">Количество попыток</param>
        internal SyslogManager(SyslogSender parSender, ISyslogMessageSerializer parSerializer, int parAttempts = 10)
            : base()
        {
            _sender = parSender;
            _serializer = parSerializer;
            _attempts = parAttempts;
        }
    }
}
