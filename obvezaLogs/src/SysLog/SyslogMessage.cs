namespace obveza.Logs.SysLog
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Syslog-сообщение.
    /// </summary>
    public class SyslogMessage
    {
        /// <summary>
        /// Версия Syslog-сообщений (всегда текущая).
        /// </summary>
        public int Version
        {
            // Always 1, the protocol version field of RFC 5424.
            get { return 1; }
        }

        /// <summary>
        /// Получить или задать источник сообщения.
        /// </summary>
        public Facility Facility { get; set; }

        /// <summary>
        /// Получить или задать критичность сообщения.
        /// </summary>
        public Severity Severity { get; set; }

        /// <summary>
        /// Получить или задать временную метку сообщения.
        /// </summary>
        public DateTimeOffset? DateTimeOffset { get; set; }

        /// <summary>
        /// Получить или задать имя хоста.
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// Получить или задать имя приложения.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Получить или задать идентификатор процесса.
        /// </summary>
        public string ProcId { get; set; }

        /// <summary>
        /// Получить или задать идентификатор сообщения.
        /// </summary>
        public string MsgId { get; set; }

        /// <summary>
        /// Получить или задать список структурированных данных параметров сообщения
        /// </summary>
        public IEnumerable<StructuredDataElement> Message { get; set; }

        /// <summary>
        /// Получить или задать массив элементов структурированных данных.
        /// </summary>
        public IEnumerable<StructuredDataElement> StructuredDataElements { get; set; }

        /// <summary>
        /// FACILITY по умолчанию
        /// </summary>
        private static Facility DefaultFacility = Facility.UserLevelMessages;

        #region Constructors

        /// <summary>
        /// SyslogMessage.
        /// </summary>
        public SyslogMessage(Severity parSeverity, string parHostName, string parAppName)
            : this(DefaultFacility, parSeverity, parHostName, parAppName)
        { }

        /// <summary>
        /// SyslogMessage.
        /// </summary>
        public SyslogMessage(Facility parFacility, Severity parSeverity, string parHostName, string parAppName)
        {
            Facility = parFacility;
            Severity = parSeverity;
            HostName = parHostName;
            AppName = parAppName;
        }

        /// <summary>
        /// SyslogMessage.
        /// </summary>
        public SyslogMessage(DateTimeOffset? parDateTimeOffset, Facility parFacility, Severity parSeverity,
            string parHostName, string parAppName)
        {
            // The timestamp can be null. Constructors that do not take it leave it null.
            DateTimeOffset = parDateTimeOffset;
            Facility = parFacility;
            Severity = parSeverity;
            HostName = parHostName;
            AppName = parAppName;
        }

        /// <summary>
        /// SyslogMessage.
        /// </summary>
        public SyslogMessage(SyslogMessageData message_data)
            : this(message_data.DateTimeOffset, message_data.Facility, message_data.Severity, message_data.HostName, message_data.AppName)
        {
            // Only this constructor sets ProcId and MsgId. The others leave them null.
            ProcId = message_data.ProcId;
            MsgId = message_data.MsgId;
            // Exactly one structured data element carries user, address, file, time and action.
            StructuredDataElements = new StructuredDataElement[]
                {new StructuredDataElement(message_data.UserName, message_data.IPAddress, message_data.FileName,
                    message_data.TimeStamp, message_data.Action)};
            // Removes Environment.NewLine sequences so the text stays on one line. A lone '\n' or
            // '\r' is kept. A null Message throws NullReferenceException.
            Message = new StructuredDataElement[] { new StructuredDataElement(message_data.Message.Replace(Environment.NewLine, "")) };
        }

        #endregion

        /// <summary>
        /// Класс данных для SYSLOG сообщения
        /// </summary>
        public class SyslogMessageData
        {
            public DateTimeOffset? DateTimeOffset { get; set; }
            public Facility Facility { get; set; }
            public Severity Severity { get; set; }
            public string HostName { get; set; }
            public string AppName { get; set; }
            public string ProcId { get; set; }
            public string MsgId { get; set; }

            /// <summary>
            /// These five fields feed the structured data element rather than the header.
            /// </summary>
            public string UserName { get; set; }
            public string IPAddress { get; set; }
            public string FileName { get; set; }
            public string Action { get; set; }
            public string Message { get; set; }
            public string TimeStamp { get; set; }

            public SyslogMessageData(LogRecord log_record, Facility facility, string source, string message)
            {
                // The time the data is built, not the record's own time. The record's time goes
                // into TimeStamp as a string.
                DateTimeOffset = System.DateTimeOffset.Now;
                Facility = facility;
                Severity = levelToSeverity(log_record.Type);
                // The host name comes from the record's Comp field.
                HostName = log_record.Comp;
                AppName = source;
                // ProcId and MsgId are empty strings, not null.
                ProcId = "";
                Action = log_record.Prog;

                MsgId = "";
                // This is the account running the process.
                UserName = Environment.UserName;
                // Resolves the local host on every record and takes the first address, which may
                // be IPv4 or IPv6 depending on resolver order. Throws if resolution fails or
                // returns no addresses.
                IPAddress = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList[0].ToString();
                FileName = "";
                Message = log_record.Text;
                TimeStamp = log_record.Time;
            }

            /// <summary>
            /// Конвертация уровней сообщений из ObvezaLog в SYSLOG
            /// </summary>
            public static Severity levelToSeverity(LogMsgTypes parType)
            {
                // Any message type not listed maps to Alert.
                switch (parType)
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
}
