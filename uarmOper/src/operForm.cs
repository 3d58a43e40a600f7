/*
 * Main window of the operator workstation. On load it restores its saved position, writes a text
 * summary of every configured gate point's send and receive settings into a read-only text box,
 * initializes and starts the gate, reopens the gate monitor and log windows if they were open at
 * the last exit, and starts the integrity timer. Each tick runs
 * IntegrityChecker.checkCommonIntegrity, sends an ED997 with the result whether or not it passed,
 * and on a failed check stops the gate and closes the form. Closing saves position and window
 * visibility, then shuts the gate down behind a wait box.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Collections;

using obveza.Logs;
using obveza.Transport;
using obveza.Tools;

using uarm.Cfg;
using static uarm.Cfg.UarmCfg;
using uarm.Usr;

using uarm.Common.Tools;
using uarm.Common.UI;
using uarm.Logs.UI;
using uarm.Gate.UI;
using uarm.Gate.SAX;

using uarm.Gate;

using uarm.Oper.Properties;

namespace uarm.Oper
{
	public class operForm : Form
	{
		/// <summary>
		/// 3600000 ms is one hour between integrity checks; 180000 ms is three minutes, used only
		/// after an ED997 send fails. The log message in t1_Tick writes the literal 3 with the unit
		/// text, so it must change together with these two values.
		/// </summary>
		private const int DEFAULT_INTEGRITY_CHECK_INTERVAL = 3600000;
		private const int SENDERROR_INTEGRITY_CHECK_INTERVAL = 180000;
		private const string SENDERROR_INTEGRITY_CHECK_INTERVAL_UNIT = "минуты";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button bExit;
		private System.Windows.Forms.Button bLog;
		private System.Windows.Forms.Button bGate;
		private System.Windows.Forms.Button bRestart;
		private System.Windows.Forms.ToolTip tt1;
		private System.Windows.Forms.Label lCheckStatus;
		private System.Windows.Forms.Timer t1;
		private System.Windows.Forms.TextBox tbGatePrm;
		private System.Windows.Forms.Button bAbout;

		/// <summary>
		/// Section name under which this form's options (FormPosition, LogVisible, GateVisible) are
		/// read and saved.
		/// </summary>
		private string SectionName = "Oper";

		public operForm()
		{
			InitializeComponent();
			// The designer leaves the timer's interval unset, so it is set here before
			// operForm_Load enables the timer.
			t1.Interval = DEFAULT_INTEGRITY_CHECK_INTERVAL;
			// Lets the Log button become usable again when the log window closes, since bLog_Click
			// disables it.
			LogFormRev3.StateFormClosing += LogFormClosed;
		}
		public static void Run()
		{
			try
			{
				// Blocks until the form closes; any exception that escapes the message loop is
				// shown in a message box.
				Application.Run(new operForm());
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.ToString());
			}
		}
		private void operForm_Load(object sender, EventArgs e)
		{
			this.Text = String.Format("{0}. Оператор", uarmRes.Product);
			// Положение формы согласно настройкам пользователя
			int[] formPosition = UserOptions.ParseParamString(uarmUsr.Options.Get(SectionName, "FormPosition", "100,100, 500, 400"));
			// Applied only when exactly four numbers are parsed; the default "100,100, 500, 400"
			// gives Left 100, Top 100, Width 500, Height 400.
			if (formPosition.Length == 4)
			{
				this.SuspendLayout();
				this.Left = formPosition[0];
				this.Top = formPosition[1];
				this.Width = formPosition[2];
				this.Height = formPosition[3];
				this.ResumeLayout();
			}
			MailSender.ApplicationName = "КБР-Н";
			ArrayList gp_all = UarmCfg.GatePrmList;
			// One block of text per gate point; an inactive point gets only its name line and
			// "Точка неактивна".
			for(int i = 0; i < gp_all.Count; i++)
			{
				GatePrm gp = (GatePrm)UarmCfg.GatePrmList[i];
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(gp.Name + " - " + gp.description);
				if (gp.active)
				{
					// Шлюз отправки
					if (gp.pointInterface.SndActive)
					{
						sb.AppendLine(" Шлюз отправки:");
						sb.AppendLine("  Валидация: " + (gp.inputCheck.validateCli ? "Да" : "Нет"));
						sb.AppendLine("  Проверка КА/ЗК: " + (gp.inputCheck.checkSignCli ? "Да" : "Нет"));
						sb.AppendLine("  Проверка варианта защиты: " + (gp.inputCheck.checkModeCli ? "Да" : "Нет"));
						sb.AppendLine("  Вариант защиты: " + GateBase.GetZKMethod(gp.signatura.ZKMethodSign));
						sb.AppendLine("  ---");
						if (gp.pointInterface.interfaceClient == InterfaceType.File)
						{
							sb.AppendLine("  Входной каталог <" + gp.pointInterface.CliDir + ">");
							sb.AppendLine("  Выходной ресурс <" + getSndOutResource(gp) + ">");
							sb.AppendLine("  Каталог забракованных <" + gp.pointInterface.ErrDir + ">");
						}
						else
						{
							sb.AppendLine("  Входная очередь <" + gp.pointInterface.CliQueue + ">");
							sb.AppendLine("  Выходной ресурс <" + getSndOutResource(gp) + ">");
							sb.AppendLine("  Очередь забракованных <" + gp.pointInterface.ErrQueue + ">");
						}

						// An empty send directory is filled with the default for this point's name
						// on the configuration object itself, before it is shown.
						if(String.IsNullOrEmpty(gp.pointInterface.SndDir)) gp.pointInterface.setDefaultSndDir(gp.Name);

						sb.AppendLine("  Каталог ЭС, подготовленных к отправке в ЦОИ <" + gp.pointInterface.SndDir + ">");
						sb.AppendLine("  СК. Адрес получателя <" + gp.envelope.To + ">");
					}
					else
					{
						sb.AppendLine(" Шлюз отправки неактивен");
					}
					// Шлюз приема
					if (gp.pointInterface.RcvActive)
					{
						sb.AppendLine(" Шлюз приема:");
						sb.AppendLine("  Валидация: " + (gp.inputCheck.validateCOI ? "Да" : "Нет"));
						sb.AppendLine("  Проверка КА/ЗК: " + (gp.inputCheck.checkSignCOI ? "Да" : "Нет"));
						sb.AppendLine("  Проверка варианта защиты: " + (gp.inputCheck.checkModeCOI ? "Да" : "Нет"));
						sb.AppendLine("  Вариант защиты: " + GateBase.GetZKMethod(gp.signatura.ZKMethodCheck));
						sb.AppendLine("  Передавать квитанции: " + (gp.inputCheck.transmitKvit ? "Да" : "Нет"));
						sb.AppendLine("  ---");
						if (gp.pointInterface.interfaceClient == InterfaceType.File)
						{
							sb.AppendLine("  Входной ресурс <" + getRcvIncResource(gp) + ">");
							sb.AppendLine("  Выходной каталог <" + gp.pointInterface.RcvDir + ">");
							sb.AppendLine("  Каталог забракованных <" + gp.pointInterface.ErrDir + ">");
						}
						else
						{
							sb.AppendLine("  Входной ресурс <" + getRcvIncResource(gp) + ">");
							sb.AppendLine("  Выходная очередь <" + gp.pointInterface.RcvQueue + ">");
							sb.AppendLine("  Очередь забракованных <" + gp.pointInterface.ErrQueue + ">");
						}
					}
					else
					{
						sb.AppendLine(" Шлюз приема неактивен");
					}
				}
				else
				{
					sb.AppendLine(" Точка неактивна");
				}
				sb.AppendLine();
				tbGatePrm.Text += sb.ToString();
			}
			// Short-circuit: Start runs only if Init succeeded, and a failure of either closes the
			// form.
			if (!uarm.Gate.SAX.UarmGate.Init(this) || !uarm.Gate.SAX.UarmGate.Start(this)) Close();
			// Reopens the windows by calling the same handlers the buttons use.
			if (uarmUsr.Options.Get(SectionName, "GateVisible", "0") == "1") bGate_Click(bGate, EventArgs.Empty);
			if (uarmUsr.Options.Get(SectionName, "LogVisible", "0") == "1") bLog_Click(bLog, EventArgs.Empty);
			// The first integrity check therefore runs one interval after the gate has started.
			t1.Enabled = true;
		}
		private string getSndOutResource(GatePrm gatePrm)
		{
			// The outgoing resource depends on the interface toward the remote side
			// (interfaceCOI), not the client side; an unhandled interface type gives "??".
			switch (gatePrm.pointInterface.interfaceCOI)
			{
				case InterfaceType.File:
					return gatePrm.pointInterface.OutDir;
				case InterfaceType.SVK_MQ:
					return gatePrm.SvkParameters.mqAdrTo();
				case InterfaceType.Http:
					return gatePrm.SvkParameters.httpAdrTo();
			}
			return "??";
		}
		private string getRcvIncResource(GatePrm gatePrm)
		{
			switch (gatePrm.pointInterface.interfaceCOI)
			{
				case InterfaceType.File:
					return gatePrm.pointInterface.IncDir;
				case InterfaceType.SVK_MQ:
					return gatePrm.SvkParameters.mqAdrFrom();
				case InterfaceType.Http:
					return gatePrm.SvkParameters.httpAdrFrom();
			}
			return "??";
		}
		private void operForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			ObvezaLog.Print(LogMsgTypes.Success, Text, "Закрытие приложения");
			// Position is stored only for a normal window, so minimized or maximized bounds never
			// overwrite the saved ones.
			if ((this.WindowState != FormWindowState.Minimized) && (this.WindowState != FormWindowState.Maximized))
			{
				uarmUsr.Options.Set(SectionName, "FormPosition", UserOptions.MergeParamString(this.Left, this.Top, this.Width, this.Height));
			}
			// Visibility is read before the windows are stopped below, so it records what was open
			// when closing began.
			uarmUsr.Options.Set(SectionName, "LogVisible", (LogFormRev3.IsInited ? "1" : "0"));
			uarmUsr.Options.Set(SectionName, "GateVisible", (GateMonitorForm.IsInited ? "1" : "0"));
			if (GateMonitorForm.IsInited) GateMonitorForm.Done();
			LogFormRev3.Stop();
			this.Cursor = Cursors.Default;
			WaitBox.Show("Завершение работы АРМ", 15);
			// Fires at once and then every 1000 ms, stepping the wait box while the gate shuts
			// down.
			System.Threading.Timer wBoxStepper = new System.Threading.Timer(WaitBoxTick, null, 0, 1000);
			try
			{
				// The form is disabled while the gate stops; the finally block re-enables it and
				// removes the timer and wait box even if Done throws.
				this.Enabled = false;
				uarm.Gate.SAX.UarmGate.Done();
			}
			finally
			{
				this.Enabled = true;
				wBoxStepper.Dispose();
				WaitBox.Close();
			}
		}
		private void WaitBoxTick(Object obj)
		{
			// The timer callback runs off the UI thread, so WaitBox.Step is marshalled through
			// Invoke. Dispose does not stop a tick already queued, so one that comes after the
			// window's handle is gone is dropped.
			try
			{
				this.Invoke(new MethodInvoker(WaitBox.Step));
			}
			catch (InvalidOperationException)
			{
			}
		}
		private void bExit_Click(object sender, EventArgs e)
		{
			Close();
		}
		private void bLog_Click(object sender, EventArgs e)
		{
			// The button stays disabled while the log window is open; LogFormClosed re-enables it.
			bLog.Enabled = false;
			LogFormRev3.Start(this);
		}
		private void LogFormClosed(object sender, FormClosingEventArgs e)
		{
			bLog.Enabled = true;
		}

		private void bGate_Click(object sender, EventArgs e)
		{
			// Toggles the monitor window: opens it if not open, otherwise closes it.
			if(!GateMonitorForm.IsInited)
			{
				bGate.Enabled = false;
				GateMonitorForm.Init();
				bGate.Enabled = true;
			}
			else
			{
				GateMonitorForm.Done();
			}
		}

		private void bRestart_Click(object sender, EventArgs e)
		{
			DialogResult dr = MessageBox.Show(this, "Будет выполнен перезапуск шлюза. Продолжить?", "Перезапуск шлюза",
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
			// No is the default button, so the restart runs only on an explicit Yes.
			if (dr == DialogResult.Yes)
			{
				uarm.Gate.SAX.UarmGate.Restart();
			}
		}

		private void t1_Tick(Object sender, EventArgs e)
		{
			// The timer is stopped for the whole check so a slow check or the modal error box
			// cannot start another tick; the interval is reset to one hour every time.
			t1.Enabled = false;
			// Проверка целостности
			t1.Interval = DEFAULT_INTEGRITY_CHECK_INTERVAL;
			String error_message_box_text = null;
			IntegrityChecker integrity_checker = new IntegrityChecker();
			var integrity_checking_result = integrity_checker.checkCommonIntegrity();
			if (!integrity_checking_result.Successfully)
				error_message_box_text = "Завершение работы по нарушению целостности.";
			try
			{
				integrity_checker.sendEd997(integrity_checking_result);
			}
			catch (Exception)
			{
				// A failed send only shortens the next interval to three minutes; an integrity
				// failure still leads to shutdown below.
				t1.Interval = SENDERROR_INTEGRITY_CHECK_INTERVAL;
				ObvezaLog.Print(LogMsgTypes.Success, Text, $"Следующая попытка отправки ED997 - через {3} {SENDERROR_INTEGRITY_CHECK_INTERVAL_UNIT}");
			}

			// Информирование о нарушении целостности
			if (!String.IsNullOrEmpty(error_message_box_text))
			{
				// The gate is stopped before the error is shown; bExit_Click then closes the form,
				// whose FormClosing handler calls UarmGate.Done again.
				uarm.Gate.SAX.UarmGate.Done();
				new ErrorBox(LogMsgTypes.Error, Text, error_message_box_text).Show(this, true);
				bExit_Click(bExit, EventArgs.Empty);
			}
			else
				t1.Enabled = true;
		}

		private void bAbout_Click(object sender, EventArgs e)
		{
			AboutBox.Execute();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-generated layout; t1 gets only its Tick handler here, its interval comes from
		/// the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(operForm));
			this.lCheckStatus = new System.Windows.Forms.Label();
			this.tt1 = new System.Windows.Forms.ToolTip(this.components);
			this.bAbout = new System.Windows.Forms.Button();
			this.bRestart = new System.Windows.Forms.Button();
			this.bGate = new System.Windows.Forms.Button();
			this.bLog = new System.Windows.Forms.Button();
			this.bExit = new System.Windows.Forms.Button();
			this.t1 = new System.Windows.Forms.Timer(this.components);
			this.tbGatePrm = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lCheckStatus
			// 
			this.lCheckStatus.AutoSize = true;
			this.lCheckStatus.Location = new System.Drawing.Point(8, 45);
			this.lCheckStatus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lCheckStatus.Name = "lCheckStatus";
			this.lCheckStatus.Size = new System.Drawing.Size(0, 13);
			this.lCheckStatus.TabIndex = 5;
			// 
			// bAbout
			// 
			this.bAbout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bAbout.Image = Resources.info;
			this.bAbout.Location = new System.Drawing.Point(64, 4);
			this.bAbout.Margin = new System.Windows.Forms.Padding(2);
			this.bAbout.Name = "bAbout";
			this.bAbout.Size = new System.Drawing.Size(26, 24);
			this.bAbout.TabIndex = 7;
			this.tt1.SetToolTip(this.bAbout, "О программе");
			this.bAbout.UseVisualStyleBackColor = true;
			this.bAbout.Click += new System.EventHandler(this.bAbout_Click);
			// 
			// bRestart
			// 
			this.bRestart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bRestart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bRestart.Image = Resources.restart24;
			this.bRestart.Location = new System.Drawing.Point(230, 4);
			this.bRestart.Margin = new System.Windows.Forms.Padding(2);
			this.bRestart.Name = "bRestart";
			this.bRestart.Size = new System.Drawing.Size(26, 24);
			this.bRestart.TabIndex = 3;
			this.tt1.SetToolTip(this.bRestart, "Перезапуск шлюза");
			this.bRestart.UseVisualStyleBackColor = true;
			this.bRestart.Click += new System.EventHandler(this.bRestart_Click);
			// 
			// bGate
			// 
			this.bGate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bGate.Image = Resources.gate;
			this.bGate.Location = new System.Drawing.Point(34, 4);
			this.bGate.Margin = new System.Windows.Forms.Padding(2);
			this.bGate.Name = "bGate";
			this.bGate.Size = new System.Drawing.Size(26, 24);
			this.bGate.TabIndex = 2;
			this.tt1.SetToolTip(this.bGate, "Шлюз");
			this.bGate.UseVisualStyleBackColor = true;
			this.bGate.Click += new System.EventHandler(this.bGate_Click);
			// 
			// bLog
			// 
			this.bLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bLog.Image = Resources.log24;
			this.bLog.Location = new System.Drawing.Point(4, 4);
			this.bLog.Margin = new System.Windows.Forms.Padding(2);
			this.bLog.Name = "bLog";
			this.bLog.Size = new System.Drawing.Size(26, 24);
			this.bLog.TabIndex = 1;
			this.tt1.SetToolTip(this.bLog, "Протокол выполненных операций");
			this.bLog.UseVisualStyleBackColor = true;
			this.bLog.Click += new System.EventHandler(this.bLog_Click);
			// 
			// bExit
			// 
			this.bExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bExit.Image = Resources.exit;
			this.bExit.Location = new System.Drawing.Point(260, 4);
			this.bExit.Margin = new System.Windows.Forms.Padding(2);
			this.bExit.Name = "bExit";
			this.bExit.Size = new System.Drawing.Size(26, 24);
			this.bExit.TabIndex = 0;
			this.tt1.SetToolTip(this.bExit, "Выход");
			this.bExit.UseVisualStyleBackColor = true;
			this.bExit.Click += new System.EventHandler(this.bExit_Click);
			// 
			// t1
			// 
			this.t1.Tick += new System.EventHandler(this.t1_Tick);
			// 
			// tbGatePrm
			// 
			this.tbGatePrm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbGatePrm.Location = new System.Drawing.Point(4, 37);
			this.tbGatePrm.Margin = new System.Windows.Forms.Padding(2);
			this.tbGatePrm.Multiline = true;
			this.tbGatePrm.Name = "tbGatePrm";
			this.tbGatePrm.ReadOnly = true;
			this.tbGatePrm.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbGatePrm.Size = new System.Drawing.Size(282, 184);
			this.tbGatePrm.TabIndex = 6;
			// 
			// operForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(290, 225);
			this.Controls.Add(this.bAbout);
			this.Controls.Add(this.tbGatePrm);
			this.Controls.Add(this.lCheckStatus);
			this.Controls.Add(this.bRestart);
			this.Controls.Add(this.bGate);
			this.Controls.Add(this.bLog);
			this.Controls.Add(this.bExit);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "operForm";
			this.Text = "КБР-Н. Оператор.";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.operForm_FormClosing);
			this.Load += new System.EventHandler(this.operForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
