/*
 * Static entry points for printing and previewing a report file with the current user's options.
 * Both run through errorsPerformCall, which shows any exception in an error box instead of passing
 * it on; a PrintingException is shown as a warning. The PrintEngine is built on first use and then
 * reused, so its temp directory, settings file and product name are fixed at that moment.
 */
using System;
using System.IO;
using uarm.Cfg;
using obveza.Print;
using obveza.Logs;
using uarm.Usr;

namespace uarm.Common.UI
{
    public static class UarmPrint
    {
        private delegate void InstanceMethod();

        public static void print(string rptFileName, bool selectFragment)
        {
            errorsPerformCall(() =>
            {
                getInstance().print(rptFileName, selectFragment, uarmUsr.Options);
            });
        }

        public static void preview(string rptFileName, bool selectFragment)
        {
            errorsPerformCall(() =>
            {
                getInstance().preview(rptFileName, selectFragment, uarmUsr.Options);
            });
        }

        private static PrintEngine PrintEngine;

        private static PrintEngine getInstance()
        {
            if (null == PrintEngine)
            {
                // The settings file is named after the install machine: for a machine X it is
                // PrnPrm\X_prnprm.cfg under the Cfg directory.
                PrintEngine = new PrintEngine(
                    UarmCfg.Directories.Common.Tmp,
                    Path.Combine(
                        UarmCfg.Directories.Common.Cfg,
                        "PrnPrm",
                        UarmCfg.InstallMachineName + "_prnprm.cfg"),
                    "ПП АРМ КБР-Н", false
                );
            }

            return PrintEngine;
        }

        private static void errorsPerformCall(InstanceMethod instanceMethod)
        {
            try
            {
                instanceMethod();
            }
            catch (PrintingException aE)
            {
                ErrorBox.Show(aE, "Печать", LogMsgTypes.Warning);
            }
            catch (System.Exception aE)
            {
                ErrorBox.Show(aE, "Печать");
            }
        }
    }
}
