using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Logs;
using obveza.Tools;
using uarm.Cfg;
using uarm.Usr;

namespace uarm.Logs.UI
{
	/// <summary>
	/// Window of the current log: a LogCtrl that follows ObvezaLog.LogFileName. Only one is open at
	/// a time. Its position and display options are kept in the user's options, the tracing switch
	/// where the start-up code reads it.
	/// </summary>
	public class LogFormRev3 : System.Windows.Forms.Form
	{
		private const string SectionName = "LogForm";
		/// <summary>
		/// Option keys of the record types, in the order of their values.
		/// </summary>
		private static readonly string[] TypeKeys = { "Error", "Warning", "Info", "Trace" };

		private static LogFormRev3 logForm = null;

		/// <summary>
		/// Raised when the window closes, by the user or by Stop.
		/// </summary>
		public static event FormClosingEventHandler StateFormClosing;

		/// <summary>
		/// True while the window is open.
		/// </summary>
		public static bool IsInited
		{
			get { return logForm != null; }
		}

		public static void Start(Form owner)
		{
			if (logForm == null)
			{
				logForm = new LogFormRev3();
				logForm.Icon = owner.Icon;
				logForm.Show();
			}
			logForm.Activate();
		}

		/// <summary>
		/// Closes the window; does nothing when it is not open.
		/// </summary>
		public static void Stop()
		{
			if (logForm != null)
				logForm.Close();
		}

		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton tsbtnOptions;
		private System.Windows.Forms.ToolStripButton tsbtnClose;
		private uarm.Logs.UI.LogCtrl logCtrl;

		private LogFormRev3()
		{
			InitializeComponent();

			int[] pos = UserOptions.ParseParamString(uarmUsr.Options.Get(SectionName, "FormPosition", "100,100,700,300"));
			if (pos.Length == 4)
				Bounds = new Rectangle(pos[0], pos[1], pos[2], pos[3]);
			LoadOptions();

			ObvezaLog.OnLogNameChanged += ObvezaLog_OnLogNameChanged;
			logCtrl.PathToLogFile = ObvezaLog.LogFileName;
		}

		private void LoadOptions()
		{
			UserOptions opt = uarmUsr.Options;
			TopMost = opt.Get(SectionName, "TopMost", "0") == "1";
			logCtrl.Terminal.GridLines = opt.Get(SectionName, "Grid", "1") == "1";
			// A type with no stored option keeps the list's own default.
			for (int i = 0; i < TypeKeys.Length; i++)
			{
				string s = opt.Get(SectionName, TypeKeys[i], null);
				if (s != null)
					logCtrl.Terminal.SetOption((LogMsgTypes)i, LogMsgOption.FromString(s));
			}
		}

		private void tsbtnOptions_Click(object sender, EventArgs e)
		{
			TerminalList tl = logCtrl.Terminal;
			LogOptionsDialog dlg = new LogOptionsDialog();
			LogMsgOptionCtrl[] ctrls = { dlg.lmocError, dlg.lmocWarn, dlg.lmocInfo, dlg.lmocTrace };
			dlg.LogTopMost = TopMost;
			dlg.GridVisible = tl.GridLines;
			dlg.Tracing = ObvezaLog.UseTrace;
			for (int i = 0; i < ctrls.Length; i++)
				ctrls[i].Option = tl.lmoOptions[i];
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;

			UserOptions opt = uarmUsr.Options;
			opt.Set(SectionName, "TopMost", dlg.LogTopMost ? "1" : "0");
			opt.Set(SectionName, "Grid", dlg.GridVisible ? "1" : "0");
			for (int i = 0; i < ctrls.Length; i++)
				opt.Set(SectionName, TypeKeys[i], ctrls[i].Option.ToString());
			// The start-up code switches tracing on from this option.
			opt.Set(UarmCfg.LogParams.SectionName, "Tracing", dlg.Tracing ? "1" : "0");
			if (ObvezaLog.UseTrace != dlg.Tracing)
				ObvezaLog.UseTrace = dlg.Tracing;

			LoadOptions();
			// Reads the file again, so that the rows shown take the new options.
			logCtrl.PathToLogFile = logCtrl.PathToLogFile;
		}

		private void tsbtnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Raised on the log's writing thread when it starts a new file.
		/// </summary>
		private void ObvezaLog_OnLogNameChanged(object sender, EventArgs e)
		{
			BeginInvoke(new MethodInvoker(delegate { logCtrl.PathToLogFile = ObvezaLog.LogFileName; }));
		}

		private void LogFormRev3_FormClosing(object sender, FormClosingEventArgs e)
		{
			ObvezaLog.OnLogNameChanged -= ObvezaLog_OnLogNameChanged;
			if (WindowState == FormWindowState.Normal)
				uarmUsr.Options.Set(SectionName, "FormPosition", UserOptions.MergeParamString(Left, Top, Width, Height));
			// An empty path stops the reading thread.
			logCtrl.PathToLogFile = null;
			logForm = null;
			if (StateFormClosing != null)
				StateFormClosing(this, e);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.tsbtnOptions = new System.Windows.Forms.ToolStripButton();
			this.tsbtnClose = new System.Windows.Forms.ToolStripButton();
			this.logCtrl = new uarm.Logs.UI.LogCtrl();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbtnOptions,
			this.tsbtnClose});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(692, 25);
			this.toolStrip.TabIndex = 0;
			// 
			// tsbtnOptions
			// 
			this.tsbtnOptions.Image = uarm.Logs.UI.Properties.Resources.trace;
			this.tsbtnOptions.Name = "tsbtnOptions";
			this.tsbtnOptions.Text = "Настройки";
			this.tsbtnOptions.ToolTipText = "Настройки окна протокола";
			this.tsbtnOptions.Click += new System.EventHandler(this.tsbtnOptions_Click);
			// 
			// tsbtnClose
			// 
			this.tsbtnClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsbtnClose.Image = uarm.Logs.UI.Properties.Resources.ok24;
			this.tsbtnClose.Name = "tsbtnClose";
			this.tsbtnClose.Text = "Закрыть";
			this.tsbtnClose.Click += new System.EventHandler(this.tsbtnClose_Click);
			// 
			// logCtrl
			// 
			this.logCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logCtrl.Location = new System.Drawing.Point(0, 25);
			this.logCtrl.Name = "logCtrl";
			this.logCtrl.Size = new System.Drawing.Size(692, 248);
			this.logCtrl.TabIndex = 1;
			// 
			// LogFormRev3
			// 
			this.ClientSize = new System.Drawing.Size(692, 273);
			this.Controls.Add(this.logCtrl);
			this.Controls.Add(this.toolStrip);
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.Name = "LogFormRev3";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Текущий протокол выполненных операций";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LogFormRev3_FormClosing);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
