namespace obveza.Logs.SysLog
{
    /// <summary>
    /// Параметры вывода сообщений в систему сбора логов
    /// </summary>
    public class SysLogSettings
    {
        /// <summary>
        /// Хост, куда отправляется сообщение
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Порт, куда отправляется сообщение
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Транспорт для отправки сообщения для системы сбора логов
        /// </summary>
        public SysLogTransport Transport { get; set; }

        /// <summary>
        /// Уровень для передачи сообщений в SYSLOG для сбора логов
        /// </summary>
        public Facility Level { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parHost">Хост для передачи сообщения</param>
        /// <param name="parPort">Порт для передачи сообщения</param>
        /// <param name="parTransport">Транспорт для передачи сообщений</param>
        /// <param name="parLevel">Серьезность уровня для передачи</param>
        public SysLogSettings(string parHost, int parPort, SysLogTransport parTransport, Facility parLevel)
        {
            // No validation is done here. Host and port are used as given when a sender is built.
            Host = parHost;
            Port = parPort;
            Transport = parTransport;
            // Level holds a Facility, and it is applied to messages as their facility.
            Level = parLevel;
        }
    }
}
