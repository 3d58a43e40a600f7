/*
 * Reads messages from a local directory given as a file: URI, one file per message. The
 * constructor checks the scheme and the folder, and browse lists the top-level files ordered
 * oldest first. getData loads a file's bytes with retries and sets its name as both Id and
 * Filename. Delete removes the file with retries once it has been processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using obveza.Logs;

namespace obveza.Transport.FileInteraction {
    /// <summary>
    /// Получение очереди сообщений путём просмотра директории и работы с файлами
    /// </summary>
    public class FileReceiver : ABufferedMessageReceiver {
        private readonly DirectoryInfo SourceDirectory;
        public FileReceiver(String folder_uri) : base(folder_uri) {
            // Only file: URIs are accepted, and the scheme check ignores case through ToUpper. A
            // missing folder is rejected at construction.
            var uri = new Uri(UriSource);
            if(uri.Scheme.ToUpper() != "FILE")
                throw new TransportException("Неверное использование " + UriSource);

            SourceDirectory = new DirectoryInfo(uri.LocalPath);
            if(!SourceDirectory.Exists)
                throw new TransportException("Не найден каталог " + UriSource);
        }

        /// <summary>
        /// Получение всех мигрирующих сообщений
        /// </summary>
        /// <returns></returns>
        public override List<SourceItem> browse() {
            var list = new List<SourceItem>();
            // The folder is checked again on every browse because it can disappear after
            // construction.
            if(!SourceDirectory.Exists)
                throw new TransportException("Не найден каталог " + UriSource);

            FileInfo[] fs = SourceDirectory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            // Oldest files come first, so messages are handed on in creation order.
            Array.Sort(fs, CompareFileInfoByTime);

            foreach (var f in fs) {
                var item = new SourceItem(f);
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Получение данных входящего сообщения
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override GetMessageDataResult getData(SourceItem item) {
            var result = new GetMessageDataResult();
            // Expects item.Object to be the FileInfo the item was built from in browse. If the
            // file is gone, DataRead is not set and no data is loaded.
            var info = (FileInfo)item.Object;
            if(info.Exists) {
                item.Id = item.Filename = info.Name;

                byte[] data;
                readBytes(info.FullName, out data);
                item.Data = data;
                result.DataRead = true;
            }
            return result;
        }

        // Чтение из файла с запасом попыток
        private void readBytes(String filename, out byte[] data) {
            data = null;
            // Up to three reads, 500 ms apart. Only IOException is retried, and the third failure
            // is wrapped in TransportException.
            for(int attempt = 1; attempt <= 3; attempt++) {
                try {
                    data = File.ReadAllBytes(filename);
                    break;
                }
                catch(IOException e) {
                    ObvezaLog.Print(LogMsgTypes.Warning, "Чтение данных из файла", "Не удалось прочитать файл " + filename);
                    if(attempt == 3)
                        throw new TransportException("TFileSource.readBytes", e);
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Удаление входнного сообщения из распакованной директории
        /// </summary>
        /// <param name="item"></param>
        public override void Delete(SourceItem item) {
            var info = (FileInfo)item.Object;

            if(File.Exists(info.FullName)) {
                // The counter allows up to six delete attempts. Each of the first five failures
                // sleeps 500 ms and lowers the counter to 0, and the sixth failure finds it at 0
                // and throws TransportException. Any exception type is retried.
                int attempts = 5;
                do {
                    try {
                        File.Delete(info.FullName);
                        break;
                    }
                    catch(Exception e) {
                        if(attempts-- > 0)
                            System.Threading.Thread.Sleep(500);  // задержка не дает ошибко с 3-й попытки
                        else
                            throw new TransportException("TFileSource.Delete", e);
                    }
                } while(attempts >= 0);
            }
        }

        internal int CompareFileInfoByTime(FileInfo file1, FileInfo file2) {
            // Ties on creation time fall back to last write time, then to a culture-aware
            // comparison of file names. For example, two files created at the same instant are
            // ordered by which was written first.
            int result = DateTime.Compare(file1.CreationTimeUtc, file2.CreationTimeUtc);
            if(result == 0)
                result = DateTime.Compare(file1.LastWriteTimeUtc, file2.LastWriteTimeUtc);
            if(result == 0)
                result = String.Compare(file1.Name, file2.Name);
            return result;
        }

        /// <summary>
        /// Закрытие интерфейса транспорта
        /// </summary>
        public override void Close() {
        }
    }
}
