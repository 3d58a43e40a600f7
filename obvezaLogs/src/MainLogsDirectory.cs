/*
 * Base for the root logs folder in plain or hashed mode. It holds the path, the shared static
 * mutex and the rule for naming log files.
 */
using System;
using System.Threading;
using obveza.Logs.Properties;
using obveza.Tools;

namespace obveza.Logs
{
    public abstract class MainLogsDirectory
    {
        protected static readonly Mutex mtx = new Mutex();
        
        public string FolderName { get; protected set; }

        protected MainLogsDirectory(string logs_directory_root)
        {
            FolderName = logs_directory_root;
        }

        protected string makeLogName(DateLogsDirectory date_logs_directory, int logs_counter)
        {
            // For a machine named pc1 and counter 4, the name is the folder's date followed by
            // _PC1_4.log.
            return string.Format("{0}_{1}_{2}.log", date_logs_directory.SubFolderName, Environment.MachineName.ToUpper(), logs_counter);
        }

        internal abstract string createLogFile();
        public abstract void truncateDateFolderForToday(DateLogsDirectory date_logs_directory);
        public abstract void deleteDateFolder(DateLogsDirectory date_logs_directory);
    }
}
