/*
 * Writes outgoing messages as files into a local directory given as a file: URI, optionally inside
 * SubFolder. Put resolves a target path that must stay inside that folder. If a file is already
 * there, it deletes it when overwriting is on, or otherwise switches to another name from
 * FileOperations.GetNextFileName. It then writes the bytes from memory or copies them from the
 * file named by the message Id, and the result's Msg notes any overwrite or rename.
 */
using System;
using System.IO;
using System.Threading;
using obveza.Logs;
using obveza.Tools;

namespace obveza.Transport.FileInteraction {
    /// <summary>
    /// Помещение сообщения в очередь
    /// </summary>
    public class FileSender : AMessageSender {
        private readonly DirectoryInfo DestinationFolderInfo;

        /// <summary>
        /// Overwriting is off unless SetOverwriteFile is called, which is the only way to change
        /// it.
        /// </summary>
        public bool Overwrite { get; private set; }
        public string SubFolder { get; set; }

        public FileSender(string folder_uri) : base(folder_uri) {
            var uri = new Uri(UriSource);
            if(uri.Scheme.ToUpper() != "FILE")
                throw new TransportException("Неверное использование " + UriSource);

            DestinationFolderInfo = new DirectoryInfo(uri.LocalPath);
            if(!DestinationFolderInfo.Exists)
                throw new TransportException("Не найден каталог " + UriSource);
        }

        public void SetOverwriteFile(bool overwrite) {
            Overwrite = overwrite;
        }

        /// <summary>
        ///  Запись данных в выходной каталог с сохранением оригинального имени
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override ASendResult Put(AOutcomingMessage item) {
            var sendResult = new FileSendResult();
            if(!DestinationFolderInfo.Exists)
                throw new TransportException("Не найден каталог " + UriSource);

            string id = item.Id;
            // A missing Id is replaced by a new GUID. The id also serves as the source path when
            // data is copied from a file.
            if (string.IsNullOrEmpty(id))
                id = Guid.NewGuid().ToString("N");

            string destDirOrigin = DestinationFolderInfo.FullName;
            string destDir = destDirOrigin;
            if(!String.IsNullOrEmpty(SubFolder)) {
                destDir = Path.Combine(destDirOrigin, SubFolder);
                // SubFolder is created on demand, including any nested folders.
                if(!Directory.Exists(destDir))
                    Directory.CreateDirectory(destDir);
            } 

            string destFilename = CombineInsideFolder(destDir, item.Filename);

            if(File.Exists(destFilename)) {
                if(Overwrite) {
                    sendResult.Msg = String.Format ("Файл {0} будет перезаписан.", destFilename);
                    DeleteExistingFile(destFilename);
                }
                else {
                    string destFilenameMod = FileOperations.GetNextFileName(destFilename);
                    sendResult.Msg = String.Format ("Файл {0} уже существует. Новое имя файла: {1}", destFilename, Path.GetFileName(destFilenameMod));
                    destFilename = destFilenameMod;
                }
            }
                

            // In-memory data takes precedence. Otherwise WriteOrCopyFromItem copies from the path
            // in id when DataInFile is set.
            if(item.Data != null)
                WriteFromStream(new MemoryStream(item.Data), destFilename);
            else {
                WriteOrCopyFromItem(item, id, destFilename);
            }

            // A missing file is only logged, and Processed is still set to true.
            if(!File.Exists(destFilename)) {
                ObvezaLog.Print(LogMsgTypes.Error,"Трассировка", "Файл не попал в нужную директорию");
            }

            sendResult.Processed = true;

            return sendResult;
        }

        private static string CombineInsideFolder(string folder, string name) {
            // The root gets a trailing separator so that the prefix test cannot match a sibling
            // folder. For example, with root C:\out\, the name ..\out2\a.txt resolves to
            // C:\out2\a.txt, fails the test and throws.
            string root = Path.GetFullPath(folder);
            if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string fullName = Path.GetFullPath(Path.Combine(root, name));
            if(!fullName.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new TransportException("Недопустимое имя файла " + name);
            return fullName;
        }

        private void WriteOrCopyFromItem(AOutcomingMessage item, String srcFileName, String dstFilename) {
            if(item.DataInFile)
                File.Copy(srcFileName, dstFilename,true);
            else
                File.WriteAllBytes(dstFilename, item.Data);
        }

        private void WriteFromStream(MemoryStream stream, string dstFilename){
            // FileMode.Create creates or truncates the target, and FileShare.None keeps other
            // handles out while it is being written.
            using (var fileOut = new FileStream(dstFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                stream.WriteTo(fileOut);
                fileOut.Flush();
            }
        }

        private void DeleteExistingFile(string filename) {
            if(!File.Exists(filename))
                return;

            // Waits three seconds and then checks again, so a file removed in the meantime needs
            // no delete. After that it makes up to three attempts 500 ms apart, and the last
            // failure throws TransportException with the message and stack trace.
            Thread.Sleep(3000);  // задержка не дает ошибко с 3-й попытки
            if(!File.Exists(filename))
                return;

            int attempts = 3;
            for(int i = 0; i < attempts; i++) {
                try {
                    File.Delete(filename);
                    break;
                }
                catch(Exception e) {
                    string msg = String.Format("delExistFile. Ошибка удаления файла {0}:\n{1}", filename, e.Message + "\n" + e.StackTrace);
                    if(i == attempts - 1)
                        throw new TransportException(msg);
                    Thread.Sleep(500);  // задержка не дает ошибко с 3-й попытки
                }
            }
        }

        /// <summary>
        /// Закрытие интерфейса транспорта
        /// </summary>
        public override void Close() {
        }
    }
}
