using System;
using System.Threading;
using obveza.Logs.SysLog.Serialization;
using obveza.Logs.SysLog.Transport;

namespace obveza.Logs.SysLog
{
    using Threading;

    /// <summary>
    /// Очередь обработки сообщений журнала для SYSLOG
    /// </summary>
    public class SysLogQueue
        : AProcessingQueue<LogRecord>
    {
        /// <summary>
        /// Процесс передачи лога.
        /// </summary>
        /// <param name="parObject">Объект журнала</param>
        protected override void _queueProcess(LogRecord parObject)
        {
            // Dispatches to the TCP or UDP handler picked in the constructor.
            _process(parObject);
        }

        /// <summary>
        /// Количество попыток отправки сообщения
        /// </summary>
        private readonly int ATTEMPTS_COUNT = 10;

        /// <summary>
        /// Таймаут ожидания передачи сообщений (каждое ATTEMPTS_COUNT попыток), мс
        /// </summary>
        private readonly int TIMEOUT = 60000;

        /// <summary>
        /// Отправитель сообщений SYSLOG
        /// </summary>
        private readonly ISyslogMessageSender _transport;

        /// <summary>
        /// Сериализатор сообщений SYSLOG
        /// </summary>
        private readonly ISyslogMessageSerializer _serializer;

        /// <summary>
        /// Уровень фильтра сообщений
        /// </summary>
        private readonly Facility _level;

        /// <summary>
        /// Название источника сообщения
        /// </summary>
        private readonly string Source;

        /// <summary>
        /// Делегат отправки сообщения
        /// </summary>
        /// <param name="parRecord">Сообщение журнала</param>
        private delegate void _processDelegate(LogRecord parRecord);

        /// <summary>
        /// Делегат отправки сообщения
        /// </summary>
        private readonly _processDelegate _process;

        /// <summary>
        /// Конструктор SyslogQueue.
        ///     </summary>
        /// <param name="parSettings">Параметры отправки сообщений</param>
        /// <param name="source">Источник сообщений</param>
        public SysLogQueue(SysLogSettings parSettings, string source)
            : base()
        {
            // Becomes AppName on every message.
            Source = source;
            // The transport is fixed at construction. The TCP sender connects at once, so this
            // constructor throws if the collector cannot be reached.
            switch (parSettings.Transport)
            {
                case SysLogTransport.TCP:
                    _transport = new SyslogTcpSender(parSettings.Host, parSettings.Port);
                    _process = _tcpProcess;
                    break;
                case SysLogTransport.UDP:
                    _transport = new SyslogUdpSender(parSettings.Host, parSettings.Port);
                    _process = _udpProcess;
                    break;
                default:
                    // Rejecting other values keeps _process from being null.
                    throw new SyslogException("Unknown transport");
            }
            _serializer = new SyslogRfc5424MessageSerializer();
            // This Facility is applied to every message sent by this queue.
            _level = parSettings.Level;
        }

        /// <summary>
        /// Обработчик отправки сообщения
        /// </summary>
        /// <param name="parRecord">Сообщение журнала</param>
        private void _tcpProcess(LogRecord parRecord)
        {
            // Each failure waits TIMEOUT, so one record can hold the queue for up to 10 × 60 s =
            // 10 minutes.
            for (int i = 0; i < ATTEMPTS_COUNT; ++i)
            {
                try
                {
                   // The message is rebuilt on each attempt, so its timestamp and the DNS lookup
                   // are repeated.
                   _transport.Send(_recordToSyslogMsg(parRecord), _serializer);
                }
                catch(Exception)
                {
                    Thread.Sleep(TIMEOUT);
                    continue;
                }
                return;
            }
            // When every attempt fails, the whole backlog is dropped.
            Clean();
        }

        private void _udpProcess(LogRecord parRecord)
        {
            // Makes a single attempt. Any exception leaves _queueProcess and reaches the worker
            // thread.
            _transport.Send(_recordToSyslogMsg(parRecord), _serializer);
        }

        private SyslogMessage _recordToSyslogMsg(LogRecord parRecord)
        {
            return new SyslogMessage(new SyslogMessage.SyslogMessageData(parRecord, _level, Source, string.Format("<{0}>: {1}", parRecord.Prog, parRecord.Text)));
        }

        /// <summary>
        /// Конвертация уровней сообщений из ObvezaLog в SYSLOG
        /// </summary>
        public static Severity levelToSeverity(LogMsgTypes parType)
        {
            // The same mapping as SyslogMessage.SyslogMessageData.levelToSeverity.
            switch(parType)
            {
                case LogMsgTypes.Error:
                    return Severity.Error;
                case LogMsgTypes.Warning:
                    return Severity.Warning;
                case LogMsgTypes.Info:
                    return Severity.Informational;
                case LogMsgTypes.Trace:
                    return Severity.Debug;
                default:
                    return Severity.Alert;
            }
        }
    }
}
