using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using obveza.Logs.Properties;
using obveza.Tools;

namespace obveza.Logs
{
    /// <summary>
    /// Settings for extra destinations of log messages. The shown code does not validate them; the
    /// port and protocol are kept as strings.
    /// </summary>
    public class ObvezaLogsConfig
    {
        /// <summary>
        /// Признак необходимости записывать сообщение в локальный журнал
        /// </summary>
        public bool UseEventLog { get; set; }

        /// <summary>
        /// Признак необходимости записывать сообщение в syslog-сервер
        /// </summary>
        public bool UseSysLog { get; set; }

        /// <summary>
        /// Имя syslog-сервера
        /// </summary>
        public string SysLogHost { get; set; }

        /// <summary>
        /// Номер порта syslog-сервера
        /// </summary>
        public string SysLogPort { get; set; }

        /// <summary>
        /// Протокол для работы с syslog-сервером
        /// </summary>
        public string SysLogProtocol { get; set; }

        /// <summary>
        /// Признак необходимости отправлять сообщение по почте
        /// </summary>
        public bool UseMail { get; set; }

        /// <summary>
        /// Адрес получателя почтового справочника
        /// </summary>
        public string MailAddress { get; set; }

        /// <summary>
        /// Имя приложения для отображения в журнале
        /// </summary>
        public string SysLogSource { get; set; }
    }
}
