using System.Diagnostics;

namespace obveza.Logs.Platform
{
    /// <summary>
    /// Запись сообщений протокола в журнал событий ОС (EventLog).
    /// </summary>
    public class LogEvent
    {
        private readonly EventLog _eventLog;

        /// <summary>
        /// Бросает исключение, если источник недоступен; ObvezaLog тогда отключает EventLog.
        /// </summary>
        public LogEvent(string source)
        {
            if (!EventLog.SourceExists(source))
                Install(source);
            _eventLog = new EventLog("Application") { Source = source };
        }

        public void Print(LogRecord rec)
        {
            EventLogEntryType type = rec.Type == LogMsgTypes.Error ? EventLogEntryType.Error :
                rec.Type == LogMsgTypes.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information;
            _eventLog.WriteEntry(string.Format("{0}: {1}", rec.Prog, rec.Text), type);
        }

        /// <summary>
        /// Регистрация источника событий (при установке).
        /// </summary>
        public static void Install(string source)
        {
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, "Application");
        }
    }
}
