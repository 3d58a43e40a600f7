/*
 * Creates and lists ErrorHash_yyyyMMdd_MACHINE_N.log files in the root logs folder. A static count
 * of these files is cached after first use and supplies N for the next file. A static lock
 * serializes listing and creation.
 */
using System;
using System.IO;

namespace obveza.Logs
{
    public class ErrorHashFile
    {
        public static ErrorHashFile[] getAll()
        {
            lock (ErrorHashesLock)
            {
                var files = getFiles();
                var ret = new ErrorHashFile[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    ret[i] = new ErrorHashFile(files[i]);
                }
                return ret;
            }
        }

        public static bool exists()
        {
            lock (ErrorHashesLock)
            {
                // Uses the cached count, so files added or removed outside this class are seen
                // only after getAll or getFiles runs again.
                return Count != 0;
            }
        }

        protected ErrorHashFile(string filename)
        {
            FullFileName = filename;
        }

        protected static string[] getFiles()
        {
            var files = Directory.GetFiles(ObvezaLog.MainLogsDirectory.FolderName, "ErrorHash_????????_*_???.log", SearchOption.TopDirectoryOnly);
            // Every directory listing refreshes the cached count.
            Count = (uint) files.Length;
            return files;
        }

        internal static string createFile()
        {
            lock (ErrorHashesLock)
            {
                LogWriter writer = null;

                try
                {
                    // N is the number of error files counted so far across all dates. With two
                    // such files present, the new one ends in _2.
                    var fName = string.Format("ErrorHash_{0}_{1}_{2}.log", DateTime.Now.ToString("yyyyMMdd"), Environment.MachineName.ToUpper(), Count);
                    var filename = Path.Combine(ObvezaLog.MainLogsDirectory.FolderName, fName);
                    writer = new LogWriter();
                    writer.Open(filename);
                    // Raised only after the writer has opened the file, so a failed open leaves
                    // the count unchanged.
                    Count++;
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
        }

        public string FullFileName { get; protected set; }

        public string FileName
        {
            get { return Path.GetFileName(FullFileName); }
        }

        private static object ErrorHashesLock = new object();

        private static uint? CountValue = null;

        protected static uint Count
        {
            get { return CountValue ?? (uint) getFiles().Length; }
            set { CountValue = value; }
        }
    }
}
