using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using obveza.Logs;
using uarm.Logs.UI;
using Xunit;

namespace galvafen.Tests
{
    public class LogsUiTests
    {
        /// <summary>
        /// The log window's view follows the file as the log appends to it: every record written
        /// after the first read shows, none is skipped; disposing the view stops its reading thread.
        /// </summary>
        [Fact]
        public void LogViewShowsEveryRecordAppendedToTheFile()
        {
            string file = Path.GetTempFileName();
            var view = new LogCtrl();
            try
            {
                TerminalList list = view.Controls.OfType<TerminalList>().Single();
                Append(file, new byte[32], LogMsgTypes.Info, LogMsgTypes.Warning); // the file starts with its 32-byte hash
                IntPtr handle = view.Handle;
                view.PathToLogFile = file;
                PumpUntil(() => list.GetCounter(LogMsgTypes.Warning) == 1);
                Append(file, new byte[0], LogMsgTypes.Error, LogMsgTypes.Trace);
                PumpUntil(() => list.GetCounter(LogMsgTypes.Trace) == 1);

                Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { LogMsgTypes.Error, LogMsgTypes.Warning, LogMsgTypes.Info, LogMsgTypes.Trace }.Select(list.GetCounter));

                view.Dispose();
                Assert.False(((Thread)typeof(LogCtrl).GetField("spyLogThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).IsAlive);
            }
            finally
            {
                view.PathToLogFile = null; // stops the reading thread if Dispose left it running
                view.Dispose();
                File.Delete(file);
            }
        }

        private static void Append(string file, byte[] head, params LogMsgTypes[] types)
        {
            using (var fs = new FileStream(file, FileMode.Append))
            using (var w = new StreamWriter(fs, Encoding.GetEncoding(1251)))
            {
                fs.Write(head, 0, head.Length);
                foreach (LogMsgTypes t in types)
                    w.WriteLine(new LogRecord(t, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff"), "PC", "user", "тест", "запись " + t + " длиннее тридцати двух байт").ToString());
            }
        }

        private static void PumpUntil(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; Thread.Sleep(50))
                Application.DoEvents();
        }
    }
}
