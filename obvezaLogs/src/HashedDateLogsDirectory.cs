/*
 * A dated logs folder that also keeps a .hash file listing the logs registered in it. Folder
 * creation, listing and resets of that file run under the shared directory lock.
 */
using System;
using System.IO;
using obveza.Logs.Properties;

namespace obveza.Logs
{
    public class HashedDateLogsDirectory : DateLogsDirectory
    {
        public string HashName { get { return HashFile.FileName; } }

        protected DateLogsHashFile HashFile { get; set; }

        public HashedDateLogsDirectory(string yyyyMMdd)
            : base(yyyyMMdd)
        {
            // Runs after the base constructor has set FolderName and SubFolderName, which the hash
            // file path needs.
            HashFile = new DateLogsHashFile(this);
        }

        internal override bool createFolder()
        {
            bool ret = false;
            lock (DirectoriesLock)
            {
                if (!isFolderExists())
                {
                    Directory.CreateDirectory(FolderName);
                    ret = true;
                }
                // Checked even when the folder already existed, so a folder without a .hash file
                // gets one holding an empty list. The return value reports only whether the folder
                // was created.
                if (!File.Exists(HashFile.FileName))
                {
                    HashFile.createFile();
                }
            }
            return ret;
        }

        public string[] getLogFilesFromHash()
        {
            lock (DirectoriesLock)
            {
                return HashFile.readLogFilesList();
            }
        }

        internal int addLogToHash(string fName)
        {
            try
            {
                return HashFile.addLogFile(fName);
            }
            catch (Exception e)
            {
                // In recovery state, a failed registration is logged and reported as 0 instead of
                // throwing.
                if (LogHash.IsAIBRecoveryState)
                {
                    ObvezaLog.Print(LogMsgTypes.Error, Resource.obvezaLogErrorCaption, e.Message);
                    return 0;
                }

                throw;
            }
        }

        public void createHashForToday()
        {
            lock (DirectoriesLock)
            {
                HashFile.createForToday();
            }
        }

        public void truncateHashForToday(bool exception_if_absent)
        {
            lock (DirectoriesLock)
            {
                HashFile.truncateForToday(exception_if_absent);
            }
        }
    }
}
