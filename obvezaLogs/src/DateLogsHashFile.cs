/*
 * Maintains the per-date .hash file that lists the log file names registered in one dated folder.
 * The file starts with a 32-byte hash header, followed by entries that are each CR LF plus a name
 * in code page 1251. Every operation checks the header before reading and rewrites it after
 * writing, through LogHashes. All instances share one static Mutex, so only one thread of the
 * process touches any .hash file at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using obveza.Logs.Properties;
using obveza.Sign;
using obveza.Tools;

namespace obveza.Logs
{
    public class DateLogsHashFile
    {
        private readonly HashedDateLogsDirectory ContainerLogsDirectory;

        public string FileName { get; protected set; }

        internal DateLogsHashFile(HashedDateLogsDirectory container_logs_directory)
        {
            ContainerLogsDirectory = container_logs_directory;
            // Needs the container's FolderName and SubFolderName, so the container's base
            // constructor must already have run. For a folder yyyyMMdd the file is yyyyMMdd.hash
            // inside it.
            FileName = Path.Combine(ContainerLogsDirectory.FolderName, ContainerLogsDirectory.SubFolderName + ".hash");
        }

        /// <summary>
        /// Appends one name and returns how many names were already listed: with three entries
        /// present, it returns 3. Throws if a listed line starts with the same name (ignoring
        /// case), or if the file is missing or cannot be opened.
        /// </summary>
        internal int addLogFile(string log_filename)
        {
            try
            {
                var r = 0;
                mtx.WaitOne();
                try
                {
                    using (var fs = FileOperations.tryOpen(FileName, false, FileShare.Read, 10))
                    {
                        // The reader is created before checkHash moves the stream, and it starts
                        // reading at offset 32 because checkHash leaves the position there.
                        var sr = new StreamReader(fs, encoding);

                        checkHash(fs);

                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Every entry is written with a CR LF in front, so the first line
                            // after the header is empty. Empty lines are therefore skipped and not
                            // counted.
                            if (line == string.Empty) continue;

                            if (line.StartsWith(log_filename, StringComparison.CurrentCultureIgnoreCase))
                            {
                                throw new FileLogException(
                                    string.Format(Resource.obvezaFileAlreadyRegisteredException, log_filename, FileName));
                            }
                            r++;
                        }

                        // Positions the raw stream at the very end, whatever the StreamReader
                        // buffered. The header hash is then recomputed over all entries.
                        fs.Seek(0, SeekOrigin.End);
                        fs.WriteByte(0x0d);
                        fs.WriteByte(0x0a);
                        var log_filename_bytes = encoding.GetBytes(log_filename);
                        fs.Write(log_filename_bytes, 0, log_filename_bytes.Length);
                        LogHashes.setStreamHash(fs);
                    }
                    return r;
                }
                catch (FileNotFoundException e)
                {
                    throw new FileLogException(string.Format(Resource.obvezaDailyPrtclDescrFileNotFoundException, FileName), e);
                }
                catch (FileOperations.CannotOpenFileException e)
                {
                    throw new FileLogException(string.Format(Resource.obvezaDailyPrtclDescrFileUnaviableException, FileName), e);
                }
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns the registered names in file order, with empty lines left out.
        /// </summary>
        internal string[] readLogFilesList()
        {
            var ret = new List<string>();
            try
            {
                mtx.WaitOne();
                try
                {
                    using (var fs = FileOperations.tryOpen(FileName, true, FileShare.Read, 10))
                    {
                        checkHash(fs);

                        var sr = new StreamReader(fs, encoding);
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            if (!string.IsNullOrEmpty(line))
                            {
                                ret.Add(line);
                            }
                        }
                    }

                    return ret.ToArray();
                }
                catch (FileNotFoundException e)
                {
                    throw new FileLogException(string.Format(Resource.obvezaDailyDescriptorNotFoundException, FileName), e);
                }
                catch (FileOperations.CannotOpenFileException e)
                {
                    throw new FileLogException(string.Format(Resource.obvezaDailyPrtclDescrFileUnaviableException, FileName), e);
                }
            }
            catch (Exception e)
            {
                // When IsAIBRecoveryState is set, any failure (including a bad hash or a missing
                // file) is logged, and the names read so far are returned instead of throwing.
                // That list may be empty.
                if (LogHash.IsAIBRecoveryState)
                {
                    ObvezaLog.Print(LogMsgTypes.Error, Resource.obvezaLogFindFileByDateCaption, e.Message);
                    return ret.ToArray();
                }

                throw;
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        private void checkHash(FileStream fs)
        {
            LogHashes.checkStreamHash(fs);
            // Offset 32 is the first byte after the hash header, where the entries begin.
            fs.Seek(32, SeekOrigin.Begin);
        }

        /// <summary>
        /// Does nothing for folders other than today's. Otherwise it rewrites the file so it lists
        /// only the current log file. A missing file is an error only when exception_if_absent is
        /// true; otherwise it is created.
        /// </summary>
        internal void truncateForToday(bool exception_if_absent)
        {
            if (!ContainerLogsDirectory.IsTodaySubFolder) return;

            try
            {
                mtx.WaitOne();
                if (!File.Exists(FileName) && exception_if_absent)
                {
                    throw new FileLogException(string.Format(Resource.obvezaLogPrtclDescrNotFoundException, FileName));
                }
                createFileForToday();
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        internal void createForToday()
        {
            try
            {
                mtx.WaitOne();
                createFileForToday();
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        private void createFileForToday()
        {
            if (!ContainerLogsDirectory.IsTodaySubFolder) return;

            // Only the file-name part of ObvezaLog.LogFileName is stored, matching the bare names
            // that addLogFile receives.
            createFile(new[] { Path.GetFileName(ObvezaLog.LogFileName) });
        }

        /// <summary>
        /// Replaces any existing file with one that holds only a header hash, which means an empty
        /// list. It takes no mutex itself; HashedDateLogsDirectory.createFolder calls it under the
        /// directory lock.
        /// </summary>
        internal void createFile()
        {
            using (var fs = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                LogHashes.setStreamHash(fs);
            }
        }

        private void createFile(string[] newfiles)
        {
            try
            {
                // File.Create truncates any previous content, so the old list is discarded before
                // the new names are written.
                using (File.Create(FileName))
                {
                }
                using (var fs = FileOperations.tryOpen(FileName, false, FileShare.Read, 10))
                {
                    // The first call writes a header into the empty file, so the seek to 32 lands
                    // just after it. The second call, made after the entries are written, hashes
                    // the real content.
                    LogHashes.setStreamHash(fs);
                    fs.Seek(32, SeekOrigin.Begin);
                    foreach (var nfile in newfiles)
                    {
                        fs.WriteByte(0x0d);
                        fs.WriteByte(0x0a);
                        var bytes = encoding.GetBytes(nfile);
                        fs.Write(bytes, 0, bytes.Length);
                    }
                    LogHashes.setStreamHash(fs);
                }
            }
            catch (DirectoryNotFoundException e)
            {
                throw new FileLogException(string.Format(Resource.obvezaLogsFolderNotExistsException, FileName), e);
            }
            catch (FileOperations.CannotOpenFileException e)
            {
                throw new FileLogException(string.Format(Resource.obvezaPrtclDescrFileUnaviableException, FileName), e);
            }
        }

        /// <summary>
        /// Unnamed, so it only orders threads within this process. Being static, it is shared by
        /// every instance.
        /// </summary>
        private static Mutex mtx = new Mutex();
        private static Encoding encoding = Encoding.GetEncoding(1251);
    }
}
