using System;

namespace obveza.Logs
{
    /// <summary>
    /// Нарушение файлов протокола (хэш, имя, формат, индексы). Не IOException: LogWriter.Check
    /// глотает IOException, а повреждение должно дойти до вызывающего.
    /// </summary>
    [Serializable]
    public class FileLogException : Exception
    {
        public FileLogException(string message)
            : base(message)
        { }
        public FileLogException(string message, Exception inner_exception)
            : base(message, inner_exception)
        { }
    }
}
