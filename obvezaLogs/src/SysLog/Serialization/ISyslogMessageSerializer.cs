namespace obveza.Logs.SysLog.Serialization
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Описывает сериализатор SYSLOG сообщений.
    /// </summary>
    internal interface ISyslogMessageSerializer
    {
        /// <summary>
        /// Свойство, отвечающее за кодировку выводимых сообщений.
        /// </summary>
        Encoding Encoding { get; }

        /// <summary>
        /// Метод сериализации SYSLOG-сообщения.
        /// </summary>
        /// <param name="parMessage">Сообщение</param>
        /// <param name="parStream">Поток для выхода</param>
        void Serialize(SyslogMessage parMessage, Stream parStream);
    }
}
