using System;
using System.IO;
using System.Threading;

namespace obveza.Tools
{
    public static class FileOperations
    {
        public class CannotOpenFileException : Exception
        {
            public CannotOpenFileException(string message, Exception innerException) : base(message, innerException) { }
        }

        private const int RetryPause = 200;

        /// <summary>
        /// Opens an existing file. A missing file throws FileNotFoundException at once; a file that
        /// cannot be opened for another reason (held by someone else) is tried again after a pause,
        /// and after the last attempt CannotOpenFileException is thrown.
        /// </summary>
        public static FileStream tryOpen(string path, bool readOnly, FileShare share, int attempts)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.Open, readOnly ? FileAccess.Read : FileAccess.ReadWrite, share);
                }
                catch (IOException e) when (!(e is FileNotFoundException) && !(e is DirectoryNotFoundException))
                {
                    if (attempt >= attempts)
                        throw new CannotOpenFileException(string.Format("Не удалось открыть файл {0}", path), e);
                    Thread.Sleep(RetryPause);
                }
            }
        }

        /// <summary>
        /// True when the file can be opened as asked; it is closed again at once.
        /// </summary>
        public static bool touchFile(string path, bool readOnly, FileShare share, int attempts)
        {
            try
            {
                using (tryOpen(path, readOnly, share, attempts))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The first free name of the form name(N).ext in the folder of path (path itself when it
        /// is free).
        /// </summary>
        public static string GetNextFileName(string path)
        {
            string next = path;
            for (int i = 1; File.Exists(next); i++)
                next = Path.Combine(Path.GetDirectoryName(path),
                    string.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(path), i, Path.GetExtension(path)));
            return next;
        }
    }
}
