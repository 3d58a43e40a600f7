/*
 * Shows a modal, topmost dialog describing an error, warning, info or trace message, and can write
 * the same message to ObvezaLog first. The static Show overloads all lead to the six-argument
 * Show, which logs, builds an ErrorBox and calls ShowDialog. The stack text comes either from
 * MakeStackString or from a chain of exceptions. Two static fields are shared by every instance:
 * the location of the last closed dialog, reused for the next one, and the short/detailed mode
 * toggled by the Подробно button. RepositionControls lays out the text and stack panels for that
 * mode and needs the controls built by InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using obveza.Tools;
using obveza.Logs;

namespace uarm.Common.UI
{
    public class ErrorBox : Form
    {
        #region static
        /// <summary>
        /// Location of the last closed dialog, set from the Closing handler; while it is still
        /// Point.Empty, new dialogs open centred on screen.
        /// </summary>
        private static Point Position = Point.Empty;
        /// <summary>
        /// Shared display mode: true hides the stack panel and the Save button. Because it is
        /// static, choosing detailed mode in one dialog makes later dialogs open detailed too.
        /// </summary>
        private static bool bShort = true;

        private static void setPosition(Point position)
        {
            Position = position;
        }

        private static void toggleShort()
        {
            bShort = !bShort;
        }
        #endregion

        /// <summary>
        /// Kept so the instance Show(owner, writeLog) can log at the same level the dialog was
        /// created with.
        /// </summary>
        private LogMsgTypes MsgType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlButtons;
        private TextPanel tpSource;
        private TextPanel tpAction;
        private TextPanel tpText;
        private TextPanel tpStack;
        private System.Windows.Forms.Button btnDetail;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ToolTip toolTip;

        #region constructors
        public ErrorBox(LogMsgTypes msgType, string action, string text)
            : this(msgType, action, text, MakeStackString(), 0)
        { }

        /// <summary>
        /// Captured once in the constructor, so a report saved later shows when the dialog was
        /// created, not when Save was pressed.
        /// </summary>
        private string strDateTime = null;
        protected ErrorBox(LogMsgTypes msgType, string action, string text, string stack, int code)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            InitializeComponent();

            strDateTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
            MsgType = msgType;
            // The caption depends only on the level; any value other than Error, Warning or Info
            // is shown as a trace.
            if (msgType == LogMsgTypes.Error)
            {
                Text = "Ошибка";
            }
            else if (msgType == LogMsgTypes.Warning)
            {
                Text = "Предупреждение";
            }
            else if (msgType == LogMsgTypes.Info)
            {
                Text = "Информация";
            }
            else
            {
                Text = "Трассировка";
            }
            // The source panel shows the name of the thread that builds the dialog, which is null
            // for a thread that was never named.
            tpSource.Text = Thread.CurrentThread.Name;
            tpAction.Text = action;
            tpText.Text = text;
            tpStack.Text = stack;

            // InitializeComponent leaves StartPosition as Manual, so without a saved position the
            // dialog is centred explicitly; otherwise it reopens where the previous one was
            // closed.
            if (Position.IsEmpty)
                StartPosition = FormStartPosition.CenterScreen;
            else
                Location = Position;

            // Applies the shared short/detailed mode before the dialog is first shown.
            RepositionControls();
        }

        /// <summary>
        /// Lays out the panels for the current bShort value; called from the constructor and after
        /// each toggle.
        /// </summary>
        private void RepositionControls()
        {
            btnDetail.Text = bShort ? "Подробно" : "Кратко";
            btnSave.Visible = !bShort;
            tpStack.Visible = !bShort;

            if (bShort)
            {
                // 95 leaves room for the header row and the button panel. With the designer client
                // height of 332, the text panel becomes 237 pixels tall and, anchored to the
                // bottom again, grows with the window.
                tpText.Height = this.ClientSize.Height - 95;
                tpText.Anchor |= AnchorStyles.Bottom;
            }
            else
            {
                // In detailed mode the text panel takes about half the height and stops growing
                // downward, and the stack panel fills the rest. For height 332: text 136, stack
                // top 46+136+5=187, stack height 332-136-95=101.
                tpText.Height = (this.ClientSize.Height >> 1) - 30;
                tpText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                tpStack.Top = tpText.Top + tpText.Height + 5;
                tpStack.Height = this.ClientSize.Height - tpText.Height - 95;
            }

            // Update paints the invalidated area at once, so the new layout shows without waiting
            // for the message loop.
            this.Invalidate();
            this.Update();
        }
        #endregion

        #region public
        /// <summary>
        /// Every static overload ends here: it logs first if asked, then blocks in ShowDialog until
        /// the user closes the box. The dialog itself shows the text without the code.
        /// </summary>
        public static void Show(LogMsgTypes msgType, string action, string text, string stack, int code, bool writeLog)
        {
            if (writeLog)
                if (code == 0)
                {
                    WriteLog(action, text, msgType);
                }
                else
                {
                    // A nonzero code is appended to the logged text in decimal and hex, e.g. code
                    // 255 gives "text.[Код 255(ffh)]".
                    WriteLog(action, string.Format("{0}.[Код {1}({1:x}h)]", text, code), msgType);
                }
            ErrorBox e = new ErrorBox(msgType, action, text, stack, code);
            e.ShowDialog();
        }
        #endregion

        #region public static
        public static void Show(string action, string text)
        {
            Show(action, text, LogMsgTypes.Error, true);
        }

        public static void Show(string action, string text, int code, LogMsgTypes msgType, bool writeLog)
        {
            Show(msgType, action, text, MakeStackString(), code, writeLog);
        }

        public static void Show(string action, string text, LogMsgTypes msgType, bool writeLog)
        {
            Show(msgType, action, text, MakeStackString(), 0, writeLog);
        }

        public static void Show(string text, LogMsgTypes msgType, bool writeLog)
        {
            // No action is given, so the action panel stays empty and the log entry gets a null
            // action.
            Show(msgType, null, text, MakeStackString(), 0, writeLog);
        }

        public static void Show(Exception e)
        {
            // The action is the exception's Source and TargetSite joined by a colon.
            string s = string.Format("{0}:{1}", e.Source, e.TargetSite);
            Show(e, s, LogMsgTypes.Error);
        }

        /// <summary>
        /// Отобразить информацию обо всех вложенных ошибках
        /// </summary>
        public static void Show(Exception e, string action, LogMsgTypes msgType = LogMsgTypes.Error)
        {
            // Walks the InnerException chain from outermost to innermost; the text list gets each
            // message, and the stack list gets each message followed by its trace.
            List<string> lstText = new List<string>();
            List<string> lstStack = new List<string>();
            while(e != null)
            {
                lstText.Add(e.Message);
                lstStack.Add(e.Message);
                lstStack.Add(e.StackTrace);
                e = e.InnerException;
            }
            // Reversing puts the innermost exception first. In the stack list this also flips each
            // pair, so each trace comes before its message. This path always writes to the log.
            lstText.Reverse();
            lstStack.Reverse();
            Show(msgType, action, string.Join("\r\n", lstText.ToArray()), string.Join("\r\n", lstStack.ToArray()), 0, true);
        }
        #endregion

        /// <summary>
        /// Captures the current call stack as one "Type.Method" line per frame; the first lines are
        /// this method and the ErrorBox member that called it.
        /// </summary>
        private static string MakeStackString()
        {
            StringBuilder build = new StringBuilder();
            System.Diagnostics.StackTrace st = new StackTrace(0, true);
            for (int i = 0; i < st.FrameCount; ++i)
            {
                StackFrame s = st.GetFrame(i);
                System.Reflection.MethodBase m = s.GetMethod();
                build.AppendFormat("{0}.{1}\n", m.ReflectedType.ToString(), m.Name);
            }
            return build.ToString();
        }

        public static void WriteLog(string action, string text, LogMsgTypes msgType)
        {
            ObvezaLog.Print(msgType, action, text);
        }

        /// <summary>
        /// Logs at Info level and prefixes the action with the current thread name, e.g. thread
        /// "Main" and action "Load" give "Main:Load".
        /// </summary>
        public static void WriteLog(string action, string text)
        {
            ObvezaLog.Print(LogMsgTypes.Info, String.Format("{0}:{1}", Thread.CurrentThread.Name, action), text);
        }

        public static void WriteLog(System.Exception e)
        {
            // Packs source, throwing method, message and stack trace into one multi-line entry,
            // logged at Error level with the source as the action; no dialog is shown.
            string text = string.Format("Источник: [{0};{1}]\r\nТекст: [{2}]\r\nСтек вызовов:\r\n{3}", e.Source, e.TargetSite, e.Message, e.StackTrace);
            WriteLog(e.Source, text, LogMsgTypes.Error);
        }

        private void ErrorBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Remembers where this dialog was, so the next ErrorBox opens at the same place.
            setPosition(Location);
        }

        private void btnDetail_Click(object sender, EventArgs e)
        {
            // Flips the shared mode first, because RepositionControls reads bShort to choose the
            // layout.
            toggleShort();
            RepositionControls();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = LocalizedSaveFileDialog.Create();
            saveFileDialog.FileName = "uarm.error";
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.DefaultExt = "error";
            saveFileDialog.Filter = "Error files (*.error)|*.error|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.OverwritePrompt = true;

            // On OK, writes a plain-text report in the Windows-1251 code page, replacing any
            // existing file. It holds uarmRes.Product, the creation time, machine and user names,
            // and the panels' current text.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                using (StreamWriter w = new StreamWriter(saveFileDialog.FileName, false, Encoding.GetEncoding(1251)))
                {
                    w.WriteLine("{0}. Информация об ошибке.\r\n\r\nВремя:\t\t{1}\r\n", uarmRes.Product, strDateTime);
                    w.WriteLine("Компьютер:\t{0}\r\nПерсонал:\t{1}\r\n",
                        System.Environment.MachineName, System.Environment.UserName);
                    w.WriteLine("Источник:\t{0}\r\nДействие:\t{1}\r\n", tpSource.Text, tpAction.Text);
                    w.WriteLine("Текст:\r\n{0}\r\n", tpText.Text);
                    w.WriteLine("Стек вызовов:\r\n{0}", tpStack.Text);
                }
        }

        /// <summary>
        /// Instance variant for a dialog built through the public constructor: it logs the panels'
        /// current action and text at the stored level, with no code, then shows the dialog modal
        /// to owner.
        /// </summary>
        public void Show(Form owner, bool writeLog)
        {
            if (writeLog)
                WriteLog(tpAction.Text, tpText.Text, MsgType);
            ShowDialog(owner);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tpSource = new TextPanel();
            this.tpAction = new TextPanel();
            this.tpText = new TextPanel();
            this.tpStack = new TextPanel();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnDetail = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tpSource
            // 
            this.tpSource.BackColor = System.Drawing.SystemColors.Control;
            this.tpSource.Location = new System.Drawing.Point(5, 6);
            this.tpSource.Name = "tpSource";
            this.tpSource.ShadowSize = 2;
            this.tpSource.Size = new System.Drawing.Size(205, 36);
            this.tpSource.TabIndex = 0;
            this.tpSource.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip.SetToolTip(this.tpSource, "Источник ошибки, т.е. имя потока, при исполнении которого произошла данная ошибка");
            this.tpSource.WrapText = false;
            // 
            // tpAction
            // 
            this.tpAction.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tpAction.BackColor = System.Drawing.SystemColors.Control;
            this.tpAction.Location = new System.Drawing.Point(215, 6);
            this.tpAction.Name = "tpAction";
            this.tpAction.ShadowSize = 2;
            this.tpAction.Size = new System.Drawing.Size(201, 36);
            this.tpAction.TabIndex = 0;
            this.tpAction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolTip.SetToolTip(this.tpAction, "Обозначение модуля или процедуры, являющейся источником ошибки");
            this.tpAction.WrapText = false;
            // 
            // tpText
            // 
            this.tpText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tpText.BackColor = System.Drawing.SystemColors.Control;
            this.tpText.Location = new System.Drawing.Point(5, 46);
            this.tpText.Name = "tpText";
            this.tpText.ShadowSize = 2;
            this.tpText.Size = new System.Drawing.Size(411, 223);
            this.tpText.TabIndex = 1;
            this.toolTip.SetToolTip(this.tpText, "Текст ошибки");
            this.tpText.WrapText = false;
            // 
            // tpStack
            // 
            this.tpStack.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tpStack.BackColor = System.Drawing.SystemColors.Control;
            this.tpStack.Location = new System.Drawing.Point(5, 235);
            this.tpStack.Name = "tpStack";
            this.tpStack.ShadowSize = 2;
            this.tpStack.Size = new System.Drawing.Size(411, 50);
            this.tpStack.TabIndex = 2;
            this.toolTip.SetToolTip(this.tpStack, "Стек вызовов (если доступен)");
            this.tpStack.Visible = false;
            this.tpStack.WrapText = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnClose);
            this.pnlButtons.Controls.Add(this.btnDetail);
            this.pnlButtons.Controls.Add(this.btnSave);
            this.pnlButtons.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(4, 289);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(413, 39);
            this.pnlButtons.TabIndex = 4;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.BackColor = System.Drawing.SystemColors.Control;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(302, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(104, 30);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Закрыть";
            this.toolTip.SetToolTip(this.btnClose, "Закрыть диалог и продолжить работу");
            this.btnClose.UseVisualStyleBackColor = false;
            // 
            // btnDetail
            // 
            this.btnDetail.BackColor = System.Drawing.SystemColors.Control;
            this.btnDetail.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnDetail.Location = new System.Drawing.Point(10, 5);
            this.btnDetail.Name = "btnDetail";
            this.btnDetail.Size = new System.Drawing.Size(105, 30);
            this.btnDetail.TabIndex = 1;
            this.btnDetail.Text = "Подробно";
            this.toolTip.SetToolTip(this.btnDetail, "Переключение между краткой и полной формой диалога");
            this.btnDetail.UseVisualStyleBackColor = false;
            this.btnDetail.Click += new System.EventHandler(this.btnDetail_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.SystemColors.Control;
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Location = new System.Drawing.Point(125, 5);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(105, 30);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Сохранить";
            this.toolTip.SetToolTip(this.btnSave, "Сохранить описание ошибки в текстовый файл для дальнейшего анализа причин возникновения ошибки");
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // ErrorBox
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(421, 332);
            this.ControlBox = false;
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.tpStack);
            this.Controls.Add(this.tpText);
            this.Controls.Add(this.tpSource);
            this.Controls.Add(this.tpAction);
            this.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(380, 300);
            this.Name = "ErrorBox";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.toolTip.SetToolTip(this, "Окно информации об ошибке");
            this.TopMost = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ErrorBox_Closing);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
