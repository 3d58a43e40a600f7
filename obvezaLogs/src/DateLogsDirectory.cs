/*
 * Represents one dated subfolder of the root logs folder, named by a date in yyyyMMdd form, and
 * counts, lists and deletes the log files in it. The constructor builds the folder path from
 * ObvezaLog.MainLogsDirectory, so that must be set before any instance is made. Subclasses decide
 * what creating the folder involves. One static lock is shared by all instances and subclasses, so
 * counting, listing and folder creation are serialized across every date.
 */
using System;
using System.IO;
using System.Linq;
using obveza.Logs.Properties;

namespace obveza.Logs
{
    public abstract class DateLogsDirectory
    {
        /// <summary>
        /// Static, so it is shared by all DateLogsDirectory objects of any subclass and any date,
        /// not held per folder.
        /// </summary>
        protected static readonly object DirectoriesLock = new object();
        
        public static string TodaySubFolderName
        {
            get
            {
                // Uses the local date and is recomputed on every read, so the name changes at
                // midnight while the process is running.
                return DateTime.Today.ToString("yyyyMMdd");
            }
        }

        public static bool isTodaySubFolderName(string yyyyMMdd)
        {
            return yyyyMMdd == TodaySubFolderName;
        }

        public bool IsTodaySubFolder
        {
            get { return isTodaySubFolderName(SubFolderName); }
        }

        /// <summary>
        /// Имя маски папки с журналами
        /// </summary>
        public string SubFolderName { get; protected set; }
        
        /// <summary>
        /// Полное имя папки с журналами
        /// </summary>
        public string FolderName { get; protected set; }

        protected DateLogsDirectory(string yyyyMMdd)
        {
            SubFolderName = yyyyMMdd;
            FolderName = Path.Combine(ObvezaLog.MainLogsDirectory.FolderName, SubFolderName);
        }

        public bool isFolderExists()
        {
            return Directory.Exists(FolderName);
        }

        internal abstract bool createFolder();

        public uint countLogFiles()
        {
            lock (DirectoriesLock)
            {
                if (isFolderExists())
                {
                    // A missing folder gives 0. Files that don't match the mask are not counted,
                    // and the result is the base for the next log number.
                    return (uint) Directory.GetFiles(FolderName, "????????_*_???.log", SearchOption.TopDirectoryOnly).Length;
                }
                return 0;
            }
        }

        public string[] getLogFiles(bool except_current)
        {
            lock (DirectoriesLock)
            {
                // Unlike countLogFiles, this doesn't check that the folder exists, so
                // Directory.GetFiles throws if it is absent.
                var files = Directory.GetFiles(FolderName, SubFolderName + "_*.log");
                if (except_current && IsTodaySubFolder)
                {
                    // Compares full paths exactly, so it matches only if ObvezaLog.LogFileName
                    // is stored with the same path and case as Directory.GetFiles returns.
                    files = files.Where((e) => !e.Equals(ObvezaLog.LogFileName)).ToArray();
                }
                return files;
            }
        }

        internal void deleteFolder()
        {
            if (Directory.Exists(FolderName))
            {
                Directory.Delete(FolderName, true);
            }
        }

        internal void deleteFilesForToday()
        {
            // For a folder other than today's, nothing is excluded and every matching file is
            // removed.
            foreach (var file in getLogFiles(true))
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                // Logged for every listed file, whether or not it still existed when the delete
                // step ran.
                ObvezaLog.PrintFileName(LogMsgTypes.Info, 
                    Resource.obvezaLogProtFileRemoveCaption, 
                    file, 
                    Resource.obvezaLogProtFileRemoveDetails, 
                    file);
            }
        }
    }
}
