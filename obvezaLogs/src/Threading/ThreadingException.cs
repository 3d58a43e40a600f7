namespace obveza.Logs.Threading
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// Исключение при обработке потоков.
    /// </summary>
    [Serializable]
    public class ThreadingException
        : Exception
    {
        /// <summary>
        /// ThreadingException.
        /// </summary>
        /// <param name="parMessage">Сообщение об ошибки</param>
        /// <param name="parCallerMemberName">Вызывающий метод</param>
        /// <param name="parCallerFilePath">Вызывающий файл</param>
        /// <param name="parCallerLineNumber">Вызывающая строка</param>
        public ThreadingException(
            string parMessage,
            [CallerMemberName] string parCallerMemberName = "",
            [CallerFilePath] string parCallerFilePath = "",
            [CallerLineNumber] int parCallerLineNumber = 0) : base(parMessage)
        {
            // When the caller leaves out the last three arguments, the compiler fills in the
            // calling member, source file path and line number.
            CallerMemberName = parCallerMemberName;
            CallerFilePath = parCallerFilePath;
            CallerLineNumber = parCallerLineNumber;
        }
        
        /// <summary>
        /// ThreadingException.
        /// </summary>
        /// <param name="parMessage">Сообщение об ошибки</param>
        /// <param name="parInnerException">Перехват исключения</param>
        /// <param name="parCallerMemberName">Вызывающий метод</param>
        /// <param name="parCallerFilePath">Вызывающий файл</param>
        /// <param name="parCallerLineNumber">Вызывающая строка</param>
        public ThreadingException(
            string parMessage,
            Exception parInnerException,
            [CallerMemberName] string parCallerMemberName = "",
            [CallerFilePath] string parCallerFilePath = "",
            [CallerLineNumber] int parCallerLineNumber = 0) : base(parMessage, parInnerException)
        {
            // The caller details are filled in the same way. The inner exception is kept as
            // InnerException.
            CallerMemberName = parCallerMemberName;
            CallerFilePath = parCallerFilePath;
            CallerLineNumber = parCallerLineNumber;
        }

        /// <summary>
        /// ThreadingException.
        /// </summary>
        /// <param name="parInfo">Информация о сериализации объекта исключения</param>
        /// <param name="parContext">Контекст сериализации</param>
        protected ThreadingException(SerializationInfo parInfo, StreamingContext parContext)
            : base(parInfo, parContext)
        { }

        /// <summary>
        /// Получить или задать имя вызывающего метода.
        /// </summary>
        public string CallerMemberName
        {
            // Only the two message constructors assign the caller properties.
            get;
            set;
        }

        /// <summary>
        /// Получить или задать имя вызывающего файла.
        /// </summary>
        public string CallerFilePath
        {
            // Holds the full source path as seen at compile time.
            get;
            set;
        }

        /// <summary>
        /// Получить или задать номер вызывающей строки.
        /// </summary>
        public int CallerLineNumber
        {
            // Holds the line of the call that created the exception.
            get;
            set;
        }
    }
}
