/*
 * Sets up one process-wide log for the whole test class and then checks what it produced. The
 * fixture opens the log, sends it to a loopback UDP syslog listener and writes four records of
 * different types. It waits until the last record has arrived as a datagram, then closes the log.
 * One test reads the log file back, checks its hashes, and then damages one byte and expects
 * reading to fail. The other test checks the syslog wire format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using obveza.Logs;
using Xunit;

namespace galvafen.Tests
{
    /// <summary>
    /// ObvezaLog is static with one writer thread per process: the fixture opens the log once the way
    /// install does (recovery state, so no box about a missing log.hash), sends it to a syslog
    /// listener, prints and closes it; the tests check what it left.
    /// </summary>
    public class LogsFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "logs_" + Guid.NewGuid().ToString("N"));
        public readonly string LogFile;
        public readonly List<string> Datagrams = new List<string>();

        public LogsFixture()
        {
            Directory.CreateDirectory(Root);
            // Port 0 lets the OS pick a free port, which is read back from LocalEndPoint when the
            // syslog config is built.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // If the trace datagram never arrives, Receive throws after 15 seconds instead of
                // hanging, and the finally block still closes the log.
                udp.Client.ReceiveTimeout = 15000;
                try
                {
                    LogHash.IsAIBRecoveryState = true;
                    Exception opened = ObvezaLog.Init(new HashedMainLogsDirectory(Root), "galvafen", "galvafen tests");
                    LogHash.IsAIBRecoveryState = false;
                    Assert.Null(opened);
                    ObvezaLog.initSystemLogs(new ObvezaLogsConfig { UseSysLog = true, UseEventLog = true, SysLogHost = "127.0.0.1",
                        SysLogPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port.ToString(), SysLogProtocol = "udp", SysLogSource = "galvafen" });
                    ObvezaLog.Print(LogMsgTypes.Info, "тест", "первая запись");
                    ObvezaLog.PrintArgs(LogMsgTypes.Warning, "тест", "предупреждение {0}", 2);
                    ObvezaLog.PrintFileName(LogMsgTypes.Error, "тест", "a.xml", "ошибка в {0}", "a.xml");
                    ObvezaLog.Print(LogMsgTypes.Details, "тест", "трассировка");
                    // Done drops what the syslog thread has not sent yet, so the records are awaited first.
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    // Every datagram is kept until the one with the last record's text arrives, so
                    // the Single calls in the syslog test need exactly one match each.
                    while (!Datagrams.Any(d => d.Contains("трассировка")))
                        Datagrams.Add(Encoding.UTF8.GetString(udp.Receive(ref from)));
                }
                finally
                {
                    // Runs in finally, so the file name is captured and the log closed even when
                    // Init or the wait fails.
                    LogFile = ObvezaLog.LogFileName;
                    ObvezaLog.Done();
                }
            }
        }

        public void Dispose()
        {
            // An IOException here is swallowed so cleanup never fails a test run.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// xunit builds one LogsFixture for the class, so both tests see the same file and datagrams.
    /// </summary>
    public class LogsTests : IClassFixture<LogsFixture>
    {
        private readonly LogsFixture f;
        public LogsTests(LogsFixture fixture) { f = fixture; }

        [Fact]
        public void AuditLogIsHashedIndexedAndReadBackUntilARecordIsChanged()
        {
            string day = DateTime.Now.ToString("yyyyMMdd");
            // This is the first file of the day: `<root>/<yyyyMMdd>/<yyyyMMdd>_<MACHINE>_1.log`.
            Assert.Equal(Path.Combine(f.Root, day, day + "_" + Environment.MachineName.ToUpper() + "_1.log"), f.LogFile);
            Assert.True(LogHashes.checkHash(Path.Combine(f.Root, "log.hash")));
            Assert.True(LogHashes.checkHash(Path.Combine(f.Root, day, day + ".hash")));

            var recs = LogWriter.ReadLog(f.LogFile).Where(r => r.Prog == "тест").ToList();
            // The fourth record, written as Details, is expected to read back as Trace.
            Assert.Equal(new[] { LogMsgTypes.Info, LogMsgTypes.Warning, LogMsgTypes.Error, LogMsgTypes.Trace }, recs.Select(r => r.Type).ToArray());
            Assert.Equal(new[] { "первая запись", "предупреждение 2", "ошибка в a.xml", "трассировка" }, recs.Select(r => r.Text));
            Assert.True(LogWriter.Check(f.LogFile));

            byte[] bytes = File.ReadAllBytes(f.LogFile);
            // Code page 1251 stores each Cyrillic character in one byte, so the character index of
            // "первая" is also its byte offset in the file.
            int at = Encoding.GetEncoding(1251).GetString(bytes).IndexOf("первая");
            bytes[at] ^= 1;
            File.WriteAllBytes(f.LogFile, bytes);
            Assert.Throws<FileLogException>(() => LogWriter.Check(f.LogFile));
            Assert.Throws<FileLogException>(() => LogWriter.ReadLog(f.LogFile));
        }

        [Fact]
        public void EachRecordReachesSyslogAsOneRfc5424Message()
        {
            string warning = f.Datagrams.Single(d => d.Contains("предупреждение 2"));
            // facility user (1) * 8 + severity warning (4)
            Assert.StartsWith("<12>1 ", warning);
            // In RFC 5424 order this is APP-NAME galvafen, followed by nil PROCID and MSGID, then
            // the structured data.
            Assert.Contains(" galvafen - - [kbrnSDID@32474 ", warning);
            Assert.Contains("action=\"тест\"", warning);
            Assert.EndsWith("[kbrnMsgSDID@32474 message=\"предупреждение 2\"]", warning);
            // 15 is user facility 1 * 8 + 7, the debug severity the trace record is expected to
            // carry.
            Assert.StartsWith("<15>1 ", f.Datagrams.Single(d => d.Contains("трассировка")));
        }
    }
}
