/*
 * The root logs folder in hashed mode. Each new log file is numbered from a per-date counter kept
 * in the root log.hash and is registered in its date folder's .hash file. Creating a log file
 * reloads log.hash, raises and saves today's counter, registers the name, and opens the file.
 * Deletions and repairs of log.hash run under the static mutex shared with the other
 * MainLogsDirectory subclasses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using obveza.Logs.Properties;
using obveza.Tools;

namespace obveza.Logs
{
    public class HashedMainLogsDirectory : MainLogsDirectory
    {
        public HashedMainLogsDirectory(string logs_directory_root)
            : base(logs_directory_root)
        {
        }

        private MainLogsHashFile hashFile;

        // log.hash is found through ObvezaLog.MainLogsDirectory, which Init sets after this
        // constructor has run, so it is loaded on first use; createLogFile reloads it each call.
        private MainLogsHashFile HashFile
        {
            get { return hashFile ?? (hashFile = new MainLogsHashFile(true)); }
            set { hashFile = value; }
        }

        internal override string createLogFile()
        {
            LogWriter writer = null;
            try
            {
                var dirToday = new HashedDateLogsDirectory(DateTime.Now.ToString("yyyyMMdd"));
                HashFile = new MainLogsHashFile(true);
                var cnt = HashFile.CounterForToday;

                // With no record for today (-1), numbering starts from the log files already in
                // the folder. With a record, the folder must exist unless IsAIBRecoveryState is
                // set.
                if (cnt == -1)
                {
                    dirToday.createFolder();

                    cnt = (int)dirToday.countLogFiles();
                }
                else
                {
                    if (!dirToday.isFolderExists())
                    {
                        if (!LogHash.IsAIBRecoveryState)
                        {
                            throw new FileLogException(
                                string.Format(Resource.obvezaLogsFolderNotExistsException, dirToday.SubFolderName));
                        }

                        dirToday.createFolder();
                    }
                }

                // The setter rewrites log.hash at once, so this number is used up even if
                // registering or opening the file fails afterwards. A counter of 3 gives file
                // number 4.
                HashFile.CounterForToday = cnt += 1;

                var fName = makeLogName(dirToday, cnt);
                var filename = Path.Combine(dirToday.FolderName, fName);
                // The name is registered before the file is opened. addLogToHash throws if the
                // name is already listed, unless in recovery state.
                dirToday.addLogToHash(fName);
                writer = new LogWriter();
                writer.Open(filename);
                return filename;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        public override void truncateDateFolderForToday(DateLogsDirectory date_logs_directory)
        {
            (date_logs_directory as HashedDateLogsDirectory).truncateHashForToday(!LogHash.IsAIBRecoveryState);
            date_logs_directory.deleteFilesForToday();
        }

        public override void deleteDateFolder(DateLogsDirectory date_logs_directory)
        {
            try
            {
                mtx.WaitOne();
                // Records for that date are removed from log.hash before the folder is deleted
                // recursively.
                HashFile.deleteHashLines(delegate(string date)
                                             {
                                                 return date == date_logs_directory.SubFolderName;
                                             });
                date_logs_directory.deleteFolder();
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }

        public IEnumerable<LogsCounter> getDateRecordCounters()
        {
            // Returns a copy of the counters from log.hash as this object last loaded them.
            return HashFile.getCounters();
        }

        public void checkHashAllLogs()
        {
            DirectoryHashChecker.checkHashAllLogs(HashFile);
        }

        /// <summary>
        /// Keeps only the counters whose dates are in keptDates and drops all others. Any failure
        /// returns false rather than throwing.
        /// </summary>
        public Boolean HealLogHash(List<string> keptDates)
        {
            try
            {
                mtx.WaitOne();
                HashFile.deleteHashLines(delegate(string date)
                                             {
                                                 return !keptDates.Contains(date);
                                             });
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }
    }
}
