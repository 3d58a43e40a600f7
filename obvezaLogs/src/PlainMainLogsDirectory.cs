/*
 * The root logs folder in plain mode. Log files are numbered by counting the files already in
 * today's folder, and no hash files are involved.
 */
using System;
using System.IO;
using obveza.Logs.Properties;
using obveza.Tools;

namespace obveza.Logs
{
    public class PlainMainLogsDirectory : MainLogsDirectory
    {
        public PlainMainLogsDirectory(string logs_directory_root)
            : base(logs_directory_root)
        {
        }

        internal override string createLogFile()
        {
            LogWriter writer = null;
            try
            {
                PlainDateLogsDirectory dirToday = new PlainDateLogsDirectory(DateTime.Now.ToString("yyyyMMdd"));
                dirToday.createFolder();
                // The number comes only from the file count: with two matching files present, the
                // new file gets number 3.
                var cnt = (int)dirToday.countLogFiles();

                cnt += 1;

                var filename = Path.Combine(dirToday.FolderName, makeLogName(dirToday , cnt));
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
            // Deletes the dated folder's files, keeping the current log when the folder is
            // today's.
            date_logs_directory.deleteFilesForToday();
        }

        public override void deleteDateFolder(DateLogsDirectory date_logs_directory)
        {
            try
            {
                // Uses the same static mutex as the hashed mode's edits of log.hash.
                mtx.WaitOne();
                date_logs_directory.deleteFolder();
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }
    }
}
