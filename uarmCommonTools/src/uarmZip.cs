/*
 * Wraps a System.IO.Packaging Package opened from a file, so single files can be copied into it as
 * parts. WriteFile probes exclusive access to the source, creates a part named
 * relativepath/keyID_filename, copies the bytes in 1 MB blocks and logs the addition. Close and
 * Dispose release the package. After that, WriteFile throws because the package reference is null.
 */
using System;
using System.IO.Packaging;
using System.IO;
using obveza.Logs;

namespace uarm.Common.Tools
{
    public class uarmZip : IDisposable
    {
        private Package pkg = null;
        private bool disposed = false;

        public uarmZip(string filename)
        {
            if (pkg != null)
                throw new GalvafenException("Архив уже открыт");
            pkg = Package.Open(filename);
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls close the package only once.
            if (!this.disposed) 
            {
                Close();
                disposed = true;
            }            
        }
        #endregion

        /// <summary>
        /// закрывает архив
        /// </summary>
        public void Close()
        {
            if (pkg != null)
                pkg.Close();

            pkg = null;
        }


        /// <summary>
        /// записать файл в zip архив
        /// </summary>
        /// <param name="filename">полный путь к файлу</param>
        public void WriteFile(string filename, string keyID, string relativepath)
        {
            if (pkg == null)
                throw new GalvafenException("Файл архива не открыт");

            const int bufferSize = 1024 * 1024;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = 0;
            // A missing source file is ignored without any report.
            if (!File.Exists(filename))
                return;
            try
            {
                // Opened with FileShare.None only as a probe. If another process holds the file,
                // it fails here with GalvafenException before any part is created in the archive.
                using (var inputStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
	            {                    
	            }
            }
            catch (Exception ex)
            {
                throw new GalvafenException("Нет доступа к файлу " + filename + "\n" + ex.ToString());    
            }                        

            // Example: relativepath "docs", keyID "K1" and C:\in\a.txt give the part URI
            // docs/K1_a.txt, escaped for URI use.
            var partUri = new Uri(Uri.EscapeUriString(relativepath + '/' + keyID + '_' + Path.GetFileName(filename)), UriKind.Relative);
            // Parts use the generic octet-stream media type with normal compression. Creating a
            // part whose URI already exists makes the Package throw.
            var part = (ZipPackagePart)pkg.CreatePart(partUri, System.Net.Mime.MediaTypeNames.Application.Octet, CompressionOption.Normal);

            // Open each of the streams and start the copy.
            using (FileStream inputStream = File.OpenRead(filename))
            {
                using (Stream outputStream = part.GetStream())
                {
                    // Copies until the position reaches the stream length. Each Read may return
                    // fewer bytes than the buffer size, and only the bytes read are written.
                    while (inputStream.Position != inputStream.Length)
                    {
                        bytesRead = inputStream.Read(buffer, 0, bufferSize);
                        outputStream.Write(buffer, 0, bytesRead);
                    }
                }
            }

            ObvezaLog.PrintLogRecovery("В архив добавлен файл {0}", filename);
        }
    }
}
