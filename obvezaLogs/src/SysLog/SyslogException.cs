namespace obveza.Logs.SysLog
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Исключения, связанные с отправкой Syslog сообщений.
    /// </summary>
    [Serializable]
    public class SyslogException
        : Exception
    {
        /// <summary>
        /// SyslogException
        /// </summary>
        public SyslogException()
        { }

        /// <summary>
        /// SyslogException
        /// </summary>
        /// <param name="parMessage">Сообщение</param>
        public SyslogException(string parMessage)
            : base(parMessage)
        { }

        /// <summary>
        /// SyslogException
        /// </summary>
        /// <param name="parMessage">Сообщение</param>
        /// <param name="parInnerException">Перехваченное исклчюение</param>
        public SyslogException(string parMessage, Exception parInnerException)
            : base(parMessage, parInnerException)
        { }

        /// <summary>
        /// SyslogException
        /// </summary>
        /// <param name="parInfo">Информация о сериализации объекта\исключения</param>
        /// <param name="parContext">Контекст сериализации</param>
        protected SyslogException(SerializationInfo parInfo, StreamingContext parContext)
            : base(parInfo, parContext)
        { }
    }
}
