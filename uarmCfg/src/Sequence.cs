/*
 * Keeps a persisted long counter in a file, stored as a single 8-byte Int64 written by
 * BinaryWriter. init creates the directory and the file with a starting value, get returns the
 * stored value and stores the next one, and set overwrites it. All three are serialized within the
 * process on the shared _lockObject, while FileShare.None keeps other handles out during each read
 * or write. get and set return 0 when the file is absent or stays unusable after their retries, so
 * init has to run first.
 */
using System;
using System.IO;
using obveza.Tools;

namespace uarm.Cfg
{
    /// <summary>
    /// Утилиты для работы с файлом, содержащим счетчик. Используется в блоке конфига для работы с последовательностями
    /// </summary>
    internal static class Sequence
    {
        /// <summary>
        /// Orders only the threads of this process; other processes are held off by FileShare.None
        /// and the retry loops.
        /// </summary>
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Создает файл, содержащий счетчик, если его не было. Записывает в него значение.
        /// </summary>
        /// <param name="fileName">Имя файла со счетчиком</param>
        /// <param name="value">Значение счетчика</param>
        /// <returns></returns>
        public static long init(string fileName, long value)
        {

            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));

            // Rechecks after creation and throws ObvezaApplicationException if the directory still
            // does not exist.
            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                throw new ObvezaApplicationException(string.Format("Sequence.init(). Каталог <{0}> не существует", Path.GetDirectoryName(fileName)));

            lock (_lockObject)
            {
                

                // An existing file is left untouched, so calling init again never resets a running
                // counter.
                if (!File.Exists(fileName)) // Файл еще не был создан
                {
                    try
                    {
                        using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                        using (BinaryWriter writer = new BinaryWriter(fs))
                        {
                            writer.Write(value == 0 ? 1 : value);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new ObvezaApplicationException("Sequence.init(): FileName <" + fileName + ">. " + e.Message);
                    }
                }
            }
            // Returns the argument, not the stored value: init(f, 0) leaves 1 in the file but
            // returns 0.
            return value;
        }

        /// <summary>
        /// Прочитать следующее значение и инкрементировать счетчик, содержащийся в файле.
        /// </summary>
        /// <param name="fileName">Имя файла со счетчиком</param>
        /// <returns></returns>
        public static long get(string fileName)
        {
            lock (_lockObject)
            {
                long res = 0;
                // A missing file yields 0 without creating it.
                if (!File.Exists(fileName))
                    return res;

                if (File.Exists(fileName))
                {
                    int i = 1;
                    // Allows up to nine attempts; after failure n it waits 500*n ms, so 500 to
                    // 4500 ms and about 22.5 s in total before returning 0.
                    while (i < 10)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                            using (BinaryReader reader = new BinaryReader(fs))
                            using (BinaryWriter writer = new BinaryWriter(fs))
                            {
                                // A file shorter than 8 bytes throws here and is treated like a
                                // locked file, by retrying.
                                res = reader.ReadInt64();

                                // Shrinking to zero also moves the position from 8 back to 0, so
                                // the next value replaces the old one as the only 8 bytes; a file
                                // holding 5 returns 5 and then holds 6.
                                fs.SetLength(0);

                                writer.Write(res + 1);

                            }

                            return res;
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(500 * i);
                        }
                        i++;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Записать в файл значение счетчика
        /// </summary>
        /// <param name="fileName">Имя файла со счетчиком</param>
        /// <param name="value">Значение счетчика для записи в файл</param>
        /// <returns></returns>
        public static long set(string fileName, long value)
        {
            lock (_lockObject)
            {
                // A missing file is not created here, and set then returns 0.
                if (File.Exists(fileName))
                {
                    int i = 1;
                    while (i < 10)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.None))
                            using (BinaryWriter writer = new BinaryWriter(fs))
                            {
                                // Truncating first makes the new value the file's entire content,
                                // whatever its old length.
                                fs.SetLength(0);

                                writer.Write(value);

                            }

                            return value;
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(500 * i);
                        }
                        i++;
                    }
                }
                return 0;
            }
        }
    }
}
