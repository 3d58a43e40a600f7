/*
 * Checks every log file registered in the daily .hash files, for every date counter in the root
 * log.hash. For each file it counts whether the file is missing or damaged. It then logs a summary
 * and throws if any problem was found.
 */
using System.IO;
using obveza.Logs.Properties;
using obveza.Tools;

namespace obveza.Logs
{
    public static class DirectoryHashChecker
    {
        private enum CheckLogHashResult
        {
            Ok,
            Loss,
            Fault
        }

        public static void checkHashAllLogs(MainLogsHashFile hashfile)
        {
            int i = 0;
            int damaged = 0;
            int misssed = 0;
            foreach (var logsCounter in hashfile.getCounters())
            {
                foreach (var log_filename in logsCounter.Directory.getLogFilesFromHash())
                {
                    var strFile = Path.Combine(logsCounter.Directory.FolderName, log_filename);
                    i++;
                    // Files that are neither Fault nor Loss add only to the total in i.
                    switch (checkLogHash(strFile))
                    {
                        case CheckLogHashResult.Fault:
                            damaged++;
                            break;
                        case CheckLogHashResult.Loss:
                            misssed++;
                            break;
                    }
                }
            }

            var ok = damaged == 0 && misssed == 0;
            ObvezaLog.Print(
                ok ? LogMsgTypes.Info : LogMsgTypes.Error,
                Resource.obvezaLogProtocolCheck,
                string.Format(Resource.obvezaLogPrtclCheckingDetails, ok ? Resource.obvezaLogNotDamaged : Resource.obvezaLogDamaged, i, damaged, misssed));
            // The summary is logged before the throw, so the totals are recorded even when the
            // check fails.
            if (!ok)
            {
                throw new FileLogException(Resource.obvezaLogPrtclFileDamagedException);
            }
        }

        private static CheckLogHashResult checkLogHash(string log_filename)
        {
            if (!File.Exists(log_filename))
            {
                ObvezaLog.PrintFileName(LogMsgTypes.Error,
                    Resource.obvezaLogProtocolCheck,
                    log_filename,
                    Resource.obvezaLogPrtclFileIsMissingError,
                    log_filename);
                return CheckLogHashResult.Loss;
            }

            // The log currently being written (matched by full path, ignoring case) is only
            // checked for existence, not passed to LogWriter.Check.
            if (string.Compare(log_filename, ObvezaLog.LogFileName, true) != 0)
            {
                try
                {
                    LogWriter.Check(log_filename);
                }
                catch (FileLogException e)
                {
                    ObvezaLog.Print(LogMsgTypes.Error, Resource.obvezaLogProtocolCheck, e.Message);
                    return CheckLogHashResult.Fault;
                }
            }
            return CheckLogHashResult.Ok;
        }
    }
}
