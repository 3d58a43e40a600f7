/*
 * Shows a log file in a TerminalList and follows it as it grows. Setting PathToLogFile stops any
 * earlier reader, clears the list and starts a background thread. That thread polls the file
 * length, reads new records through LogWriter.ReadLog and posts them to the UI thread with
 * BeginInvoke. There they are printed and the toolbar counters are refreshed. Toggling a type
 * button changes the list's filter and re-reads the file from the start; Dispose stops the reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using obveza.Logs;

namespace uarm.Logs.UI
{
    public partial class LogCtrl : UserControl
    {
        public int Capacity
        {
            get { return terminalBox.Capacity; }
            set { terminalBox.Capacity = value; }
        }
        internal TerminalList Terminal { get { return terminalBox; } }
        public string PathToLogFile
        {
            get { return logPath; }
            set
            {
                logPath = value;
                StartRead();
            }
        }

        /// <summary>
        /// Volatile because the UI thread sets it while the reader thread polls it in its loop.
        /// </summary>
        private volatile bool endSpy = false;
        private Thread spyLogThread = null;
        private string logPath = string.Empty;

        public LogCtrl()
        {
            InitializeComponent();
            UpdateUI();
        }

        /// <summary>
        /// Gives the reader thread 500 ms to notice endSpy and leave its loop, then aborts it.
        /// </summary>
        private void StopLogRead()
        {
            endSpy = true;
            if (spyLogThread != null && !spyLogThread.Join(500)) spyLogThread.Abort();
        }

        /// <summary>
        /// Shrinking the rectangle by one pixel keeps the right and bottom edges of the border
        /// inside the client area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            System.Drawing.Rectangle rect = this.ClientRectangle;
            rect.Height--;
            rect.Width--;
            e.Graphics.DrawRectangle(System.Drawing.SystemPens.ControlDark, rect);
        }

        /// <summary>
        /// Stopping first leaves at most one reader thread running. A missing file or an empty or
        /// null path leaves the list empty with no reader.
        /// </summary>
        private void StartRead()
        {
            StopLogRead();
            terminalBox.Clear();

            if (logPath != null && logPath.Length > 0 && File.Exists(logPath))
            {
                endSpy = false;
                spyLogThread = new Thread(SpyLogProcess);
                spyLogThread.Start(logPath);
            }

        }

        private delegate void LogReadHandler(List<LogRecord> recs);
        private LogReadHandler logHandler = null;

        private void onLogEventHandle(List<LogRecord> recs)
        {
            toolStripProgressBar.Visible = true;
            toolStripProgressBar.Style = ProgressBarStyle.Marquee;
            terminalBox.Print(recs);
            UpdateUI();
        }

        /// <summary>
        /// Runs on the reader thread. position holds how many bytes of the file have already been
        /// handed to the UI.
        /// </summary>
        private void SpyLogProcess(object o)
        {
            string path = (string)o;
            FileInfo file = new FileInfo(path);
            long position = 0L;

            while (!endSpy)
            {
                file.Refresh();

                // A shrink after the file is rewritten restarts reading from the beginning; any
                // other changed length triggers a read from the last position; the loop only
                // sleeps when nothing changed.
                long length = file.Length;
                if (length < position) position = 0L;
                // Example: if position is 1032, the read starts from offset 1000.
                if (length != position)
                {
                    // ReadLog seeks to offset + 32 (past the file's hash), so the header is taken off.
                    List<LogRecord> recs = LogWriter.ReadLog(path, Math.Max(0, position - 32), false);

                    // position moves on only after the records are posted, so a pass made before
                    // the control has a window handle is read again on a later pass.
                    if (this.IsHandleCreated)
                    {
                        if(logHandler == null)
                            logHandler = new LogReadHandler(onLogEventHandle);
                        this.BeginInvoke(logHandler, new object[] { recs });

                        position = file.Length;
                    }
                }
                else Thread.Sleep(500);
            }
        }
        /// <summary>
        /// Hides the progress bar and labels the strip with the file name only, which is empty when
        /// no path is set.
        /// </summary>
        private void UpdateUI()
        {
            tsbtnErrorCnt.Text = terminalBox.GetCounter(LogMsgTypes.Error).ToString();
            tsbtnWarnCnt.Text = terminalBox.GetCounter(LogMsgTypes.Warning).ToString();
            tsbtnInfoCnt.Text = terminalBox.GetCounter(LogMsgTypes.Information).ToString();
            tsbtnTraceCnt.Text = terminalBox.GetCounter(LogMsgTypes.Trace).ToString();
            toolStripProgressBar.Visible = false;
            toolStripLabel.Text = Path.GetFileName(logPath);
        }

        /// <summary>
        /// Wired to Click on all four count buttons; any sender that is not the warning, info or
        /// trace button counts as Error. CheckOnClick has already flipped Checked by the time this
        /// runs, and StartRead re-reads the whole file so the new filter covers earlier records
        /// too.
        /// </summary>
        private void tsbtnErrorCnt_CheckStateChanged(object sender, EventArgs e)
        {
            LogMsgTypes types = LogMsgTypes.Error;
            if (sender.Equals(tsbtnWarnCnt)) types = LogMsgTypes.Warning;
            else if (sender.Equals(tsbtnInfoCnt)) types = LogMsgTypes.Information;
            else if (sender.Equals(tsbtnTraceCnt)) types = LogMsgTypes.Trace;
            if (sender is ToolStripButton)
            {
                terminalBox.SetOption(types, (sender as ToolStripButton).Checked);
                StartRead();
            }
        }

        /// <summary>
        /// Fills the strip with the window colour behind its items.
        /// </summary>
        private void toolStrip_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Window, toolStrip.ClientRectangle);
        }
    }


}
