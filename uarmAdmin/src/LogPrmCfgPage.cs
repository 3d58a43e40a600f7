using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Logs;
using uarm.Cfg;

namespace uarm.Admin
{
	/// <summary>
	/// Where the log records go besides the log files: the OS event log, a syslog server and
	/// mail (UarmCfg.LogParams). ConfigView calls ExitPage when the page is left; the new values
	/// are saved and applied to the running log at once.
	/// </summary>
	public class LogPrmCfgPage : ConfigPage
	{
		internal CheckBox cbEventLog;
		internal CheckBox cbSysLog;
		internal TextBox tbSysLogHost;
		internal NumericUpDown nudSysLogPort;
		internal ComboBox cbSysLogProtocol;
		internal CheckBox cbMail;
		internal TextBox tbMailAddress;
		private GroupBox gbSysLog;
		private GroupBox gbMail;

		/// <summary>
		/// Box values as loaded; null until LoadPage, so HasChanges reports nothing before.
		/// </summary>
		private string loadedState;

		public LogPrmCfgPage()
		{
			InitializeComponent();
			AdaptFontSize();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Size = new Size(440, 285);
			cbEventLog = PageControls.AddCheck(this, "Записывать события в журнал операционной системы", 15, 10);

			gbSysLog = PageControls.AddGroup(this, "Syslog", 10, 40, 420, 140);
			cbSysLog = PageControls.AddCheck(gbSysLog, "Передавать записи ПВО на сервер Syslog", 15, 22);
			cbSysLog.CheckedChanged += cb_CheckedChanged;
			tbSysLogHost = PageControls.AddText(gbSysLog, "Сервер", 130, 50, 270);
			nudSysLogPort = PageControls.AddNumber(gbSysLog, "Порт", 130, 78, 1, 65535);
			nudSysLogPort.Value = 514;
			// The log takes "tcp" for TCP and any other value for UDP.
			cbSysLogProtocol = PageControls.AddCombo(gbSysLog, "Протокол", 130, 106, 80, "udp", "tcp");
			cbSysLogProtocol.SelectedIndex = 0;

			gbMail = PageControls.AddGroup(this, "Почта", 10, 190, 420, 85);
			cbMail = PageControls.AddCheck(gbMail, "Отправлять записи ПВО по электронной почте", 15, 22);
			cbMail.CheckedChanged += cb_CheckedChanged;
			tbMailAddress = PageControls.AddText(gbMail, "Адрес", 130, 50, 270);

			Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			MinimumSize = new Size(440, 285);
			Name = "LogPrmCfgPage";
			ResumeLayout(false);
		}

		private void cb_CheckedChanged(object sender, EventArgs e)
		{
			tbSysLogHost.Enabled = nudSysLogPort.Enabled = cbSysLogProtocol.Enabled = cbSysLog.Checked;
			tbMailAddress.Enabled = cbMail.Checked;
		}

		#region реализация методов ConfigPage
		/// <summary>
		/// Reloads on every visit: leaving the page saves it. An unset port or protocol shows the
		/// syslog defaults, 514 over udp.
		/// </summary>
		public override bool LoadPage()
		{
			cbEventLog.Checked = UarmCfg.LogParams.useEventLog;
			cbSysLog.Checked = UarmCfg.LogParams.useSysLog;
			tbSysLogHost.Text = UarmCfg.LogParams.sysLogHost;
			int port;
			nudSysLogPort.Value = int.TryParse(UarmCfg.LogParams.sysLogPort, out port) && port >= 1 && port <= 65535 ? port : 514;
			cbSysLogProtocol.SelectedIndex = Math.Max(0, cbSysLogProtocol.FindStringExact((UarmCfg.LogParams.sysLogProtocol ?? "").Trim().ToLower()));
			cbMail.Checked = UarmCfg.LogParams.UseMail;
			tbMailAddress.Text = UarmCfg.LogParams.MailAddress;
			cb_CheckedChanged(cbSysLog, EventArgs.Empty);
			loadedState = PageControls.State(this);
			return true;
		}

		public override bool ExitPage()
		{
			if (!HasChanges()) return true;
			UarmCfg.LogParams.useEventLog = cbEventLog.Checked;
			UarmCfg.LogParams.useSysLog = cbSysLog.Checked;
			UarmCfg.LogParams.sysLogHost = tbSysLogHost.Text.Trim();
			UarmCfg.LogParams.sysLogPort = ((int)nudSysLogPort.Value).ToString();
			UarmCfg.LogParams.sysLogProtocol = cbSysLogProtocol.Text;
			UarmCfg.LogParams.UseMail = cbMail.Checked;
			UarmCfg.LogParams.MailAddress = tbMailAddress.Text.Trim();
			UarmCfg.SaveConfiguration();
			UarmCfg.PrintToLog("Изменены параметры ведения ПВО");
			ObvezaLog.initSystemLogs(UarmCfg.LogParams.makeObvezaLogsConfig());
			loadedState = PageControls.State(this);
			return true;
		}

		public override bool HasChanges()
		{
			return loadedState != null && loadedState != PageControls.State(this);
		}

		public override string PageName
		{
			get { return "Параметры ведения ПВО"; }
		}

		public override string labelText
		{
			get { return "Параметры ПВО"; }
		}
		#endregion
	}
}
