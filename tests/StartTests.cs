using System;
using System.IO;
using obveza.Logs;
using obveza.Sign;
using uarm;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Oper;
using Xunit;

namespace galvafen.Tests
{
    /// <summary>
    /// Start-path jobs of the exe (uarmCore) and of the operator's integrity check (uarmOper). Each
    /// start after the first begins a new domain on the test's root (StartAnew), so the program's
    /// static state (ObvezaLog, UarmCfg, ObvezaSign) starts anew, as in a new process.
    /// </summary>
    public class StartTests : TestRoot
    {
        private static string LogDir => UarmCfg.Directories.Common.Log;

        /// <summary>A start that writes the log (opened as install opens it), then ends.</summary>
        private static void WriteLog()
        {
            Directory.CreateDirectory(LogDir);
            LogHash.IsAIBRecoveryState = true;
            Assert.Null(ObvezaLog.Init(new HashedMainLogsDirectory(LogDir), "galvafen", "galvafen tests"));
            LogHash.IsAIBRecoveryState = false;
            ObvezaLog.Print(LogMsgTypes.Info, "тест", "запись протокола");
            ObvezaLog.Done();
        }

        /// <summary>
        /// logrecovery's check, after initLogRecovery as procLogRecovery calls it. Its report goes to
        /// a file per minute in the system's temp folder, removed here for the users' own runs.
        /// </summary>
        private static void CheckLogFindsDamage()
        {
            ObvezaLog.initLogRecovery(new HashedMainLogsDirectory(LogDir));
            Assert.True(UarmCore.CheckLog());
            Assert.True(LogHash.IsAIBRecoveryState);
            File.Delete(ObvezaLog.LastCrashLogFileName);
        }

        [Fact]
        public void LogRecoveryCheckFindsAChangedAndThenAMissingLogFile()
        {
            Run(WriteLog);
            string log = Directory.GetFiles(Directory.GetDirectories(Path.Combine(root, "Log"))[0], "*.log")[0];
            byte[] data = File.ReadAllBytes(log);
            data[data.Length - 3] ^= 1;
            File.WriteAllBytes(log, data);
            StartAnew();
            Run(CheckLogFindsDamage);

            File.Delete(log);
            StartAnew();
            Run(CheckLogFindsDamage);
        }

        /// <summary>
        /// The operator's start: configuration written by install, UIS and sender set, the crypto
        /// stand-in's store holding the operator's key and the central bank's exchange certificate.
        /// </summary>
        private static void OperatorStart()
        {
            string cfg = UarmCfg.Directories.Common.Cfg;
            Directory.CreateDirectory(cfg);
            Assert.True(UarmCfg.Init(cfg, out string msg), msg);
            Directory.CreateDirectory(UarmCfg.Directories.Common.Tmp);
            Directory.CreateDirectory(Path.Combine(UarmCfg.Directories.Common.Exg, "out"));
            UarmCfg.ClientInfo.Uis = "4525000000";
            var gate = (UarmCfg.GatePrm)UarmCfg.GatePrmList[0];
            gate.envelope.From = "uic:452500000000";
            gate.Save();

            string store = Path.Combine(cfg, "store.txt");
            File.WriteAllText(store,
                "[cert]\nprivate=1\nsubject=CN=Оператор,OU=4525000000\nserial=01\nkeyid=KEY-OPER\norg=Банк\n" +
                "eku=1.3.6.1.4.1.3670.5.10.16\npolicy=1.3.6.1.4.1.3670.4.20.6\nnotafter=2000000000\nnotafterprivate=2000000000\n" +
                "[cert]\nprivate=0\nsubject=CN=Банк России\nserial=02\nkeyid=KEY-CBR\neku=" + Ed997Enveloper.CoiOid + "\nnotafter=2000000000\n");
            Environment.SetEnvironmentVariable("SPKI_STUB_STORE", store);
            ObvezaSign.Init(true);
        }

        [Fact]
        public void IntegrityReportGoesOutThroughTheFirstActiveGate()
        {
            Run(() =>
            {
                OperatorStart();
                new IntegrityChecker().sendEd997(new IntegrityCheckingResult(Ed997Enveloper.EventCode.BadPvo));
                string sent = Assert.Single(Directory.GetFiles(Path.Combine(UarmCfg.Directories.Common.Exg, "out")));
                Assert.StartsWith("ED997_", Path.GetFileName(sent));
                ObvezaSign.Done();
            });
        }

        [Fact]
        public void IntegrityReportRefusedByTheBankSideFails()
        {
            Run(() =>
            {
                OperatorStart();
                var gate = (UarmCfg.GatePrm)UarmCfg.GatePrmList[0];
                gate.pointInterface.interfaceCOI = InterfaceType.SVK_HTTP;
                gate.SvkParameters.httpServerTo = "http://127.0.0.1:41449/out";
                gate.SvkParameters.FormatMarker = "XMLEPD";
                OneTry(gate.SvkParameters);
                gate.Save();
                var e = Assert.Throws<IntegrityCheckerException>(() => new IntegrityChecker().sendEd997(new IntegrityCheckingResult(Ed997Enveloper.EventCode.Success)));
                Assert.IsType<uarm.Gate.MessageSenderException>(e.InnerException);
                ObvezaSign.Done();
            });
        }

        [Fact]
        public void IntegrityReportWithoutAnActiveGateFails()
        {
            Run(() =>
            {
                OperatorStart();
                var gate = (UarmCfg.GatePrm)UarmCfg.GatePrmList[0];
                gate.pointInterface.SndActive = false;
                gate.Save();
                var e = Assert.Throws<IntegrityCheckerException>(() => new IntegrityChecker().sendEd997(new IntegrityCheckingResult(Ed997Enveloper.EventCode.Success)));
                Assert.Equal("Не найдена точка для отправки ED997", e.InnerException.Message);
                ObvezaSign.Done();
            });
        }
    }
}
