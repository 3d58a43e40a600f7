/*
 * A dated logs folder in plain mode, where creating it means only creating the directory.
 * createFolder returns true only when it did so.
 */
using System.IO;
using obveza.Logs.Properties;

namespace obveza.Logs
{
    public class PlainDateLogsDirectory : DateLogsDirectory
    {
        public PlainDateLogsDirectory(string yyyyMMdd)
            : base(yyyyMMdd)
        {
        }

        internal override bool createFolder()
        {
            lock (DirectoriesLock)
            {
                if (!isFolderExists())
                {
                    Directory.CreateDirectory(FolderName);
                    return true;
                }
                return false;
            }
        }
    }
}
