/*
 * Loads and saves log.hash in the root logs folder, which holds the per-date counters used to
 * number log files. The file is a 32-byte hash header followed by 14-byte LogsCounter records.
 * Each instance reads all records into a dictionary keyed by date, and the CounterForToday setter
 * writes the whole dictionary back and rehashes. deleteHashLines rewrites the file without the
 * chosen dates through log.hashcopy, which then replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using obveza.Logs.Properties;
using obveza.Tools;

namespace obveza.Logs
{
    public class MainLogsHashFile
    {
        private readonly Dictionary<string, LogsCounter> LogCounters = new Dictionary<string, LogsCounter>();
        /// <summary>
        /// Static, so it serializes access to every instance's dictionary together, not just one.
        /// </summary>
        private static object HashLock = new object();

        public static readonly Encoding Win1251_Encoding = Encoding.GetEncoding(1251);

        public static string FileName
        {
            get { return Path.Combine(ObvezaLog.MainLogsDirectory.FolderName, "log.hash"); }
        }

        internal string FileNameCopy
        {
            get { return Path.Combine(ObvezaLog.MainLogsDirectory.FolderName, "log.hashcopy"); }
        }

        protected static bool IsRecoveryState
        {
            // True when the process command line contains the text, in any case, anywhere,
            // including in the program path.
            get { return Environment.CommandLine.ToLower().Contains("logrecovery"); }
        }
        protected static bool IsLogInitState
        {
            get { return Environment.CommandLine.ToLower().Contains("loginit"); }
        }

        internal int CounterForToday
        {
            get
            {
                lock (HashLock)
                {
                    LogsCounter item;
                    // The key uses DateTime.Now at the moment of the call, so the answer can
                    // change at midnight.
                    if (!LogCounters.TryGetValue(DateTime.Now.ToString("yyyyMMdd"), out item))
                    {
                        return -1;
                    }
                    return item.Value;
                }
            }
            set
            {
                lock (HashLock)
                {
                    var logsCounter = new LogsCounter(DateTime.Now.ToString("yyyyMMdd"), value);
                    // Replaces any earlier record for today, then rewrites the whole file rather
                    // than just this record.
                    LogCounters[logsCounter.Date] = logsCounter;
                    saveCounters();
                }
            }
        }

        public MainLogsHashFile(bool check_file_existing)
        {
            lock (HashLock)
            {
                // The hash file is required only when the caller asks for it and the process is in
                // none of init mode, command-line recovery mode or IsAIBRecoveryState. Otherwise a
                // missing or empty file is created with an empty list.
                loadCounters(check_file_existing && !IsLogInitState && !IsRecoveryState && !LogHash.IsAIBRecoveryState);
            }
        }

        public IEnumerable<LogsCounter> getCounters()
        {
            var result = new List<LogsCounter>();
            lock (HashLock)
            {
                result.AddRange(LogCounters.Values);
            }
            return result;
        }

        protected void loadCounters(bool hash_must_exist)
        {
            try
            {
                using (var fs = openHashFile(hash_must_exist))
                {
                    fs.Seek(32, SeekOrigin.Begin);
                    // Reading stops at the end of the file or at a trailing partial record. A
                    // later record for the same date replaces an earlier one.
                    while (fs.Position != fs.Length)
                    {
                        var counter = new LogsCounter();
                        if (!counter.read(fs))
                        {
                            break;
                        }
                        LogCounters[counter.Date] = counter;
                    }
                }
            }
            catch (FileOperations.CannotOpenFileException e)
            {
                throw new FileLogException(string.Format(Resource.obvezaLogPrtclDescrNotFoundException, FileName), e);
            }
        }

        protected void saveCounters()
        {
            using (var fs = openHashFile(false))
            {
                // Records are written from offset 32 in dictionary order, and the header is
                // recomputed after them.
                fs.Seek(32, SeekOrigin.Begin);
                foreach (var counter in LogCounters)
                {
                    counter.Value.write(fs);
                }
                LogHashes.setStreamHash(fs);
            }
        }

        protected FileStream openHashFile(bool must_exist)
        {
            // With must_exist set, exists shows a modal error box and throws. Otherwise a missing
            // file is created empty.
            if (!exists(must_exist))
            {
                using (File.Create(FileName))
                {
                }
            }
            var fs = FileOperations.tryOpen(FileName, false, FileShare.Read, 10);
            if (fs.Length > 0)
            {
                // Verification restores the position, so the caller receives the stream at offset
                // 0 and must dispose it.
                LogHashes.checkStreamHash(fs);
            }
            else
            {
                if (must_exist)
                {
                    throw new FileLogException(Resource.obvezaLogPrtclDescrIsEmptyException);
                }
                LogHashes.setStreamHash(fs);
            }
            return fs;
        }

        protected static bool exists(bool message_if_not)
        {
            if (File.Exists(FileName)) return true;

            if (message_if_not)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format(Resource.obvezaLogPrtclDescrNotFoundException, FileName),
                    Resource.obvezaLogErrorCaption,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                throw new FileLogException(
                    string.Format(Resource.obvezaLogPrtclDescrNotFoundException, FileName));
            }
            return false;
        }

        /// <summary>
        /// Called with the eight-character date of each record, not the whole line.
        /// </summary>
        internal delegate bool NeedToDeleteLine(string line);

        internal void deleteHashLines(NeedToDeleteLine need_to_delete)
        {
            try
            {
                using (var fs = FileOperations.tryOpen(FileName, true, FileShare.Read, 10))
                {
                    LogHashes.checkStreamHash(fs);
                    using (var w = new FileStream(FileNameCopy, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        LogHashes.setStreamHash(w);
                        fs.Seek(32, SeekOrigin.Begin);
                        w.Seek(32, SeekOrigin.Begin);
                        var buf = new byte[14];
                        // Bytes 0 and 1 of each record are the CR LF separator, so the date starts
                        // at index 2.
                        const int cCRIndex = 2;
                        while (fs.Position != fs.Length)
                        {
                            // A trailing partial record is left out of the copy.
                            if (fs.Read(buf, 0, buf.Length) != buf.Length)
                            {
                                break;
                            }

                            var counter_date_str = Win1251_Encoding.GetString(buf, cCRIndex, 8);
                            if (!need_to_delete(counter_date_str))
                            {
                                w.Write(buf, 0, buf.Length);
                            }
                            else
                            {
                                lock (HashLock)
                                {
                                    // The in-memory dictionary drops the same dates, so a later
                                    // saveCounters does not write them back.
                                    LogCounters.Remove(counter_date_str);
                                }
                            }
                        }
                        LogHashes.setStreamHash(w);
                    }
                }
                // The original is replaced only after the copy is complete and closed.
                File.Delete(FileName);
                File.Move(FileNameCopy, FileName);
            }
            catch (FileNotFoundException e)
            {
                throw new FileLogException(
                    string.Format(Resource.obvezaLogPrtclDescrNotFoundException, FileName), e);
            }
            catch (FileOperations.CannotOpenFileException e)
            {
                throw new FileLogException(
                    string.Format(Resource.obvezaLogPrtclDescrUnaviableException, FileName), e);
            }
        }
    }
}
