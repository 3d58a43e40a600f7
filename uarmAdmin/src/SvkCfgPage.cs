/*
 * Shows the gate's SvkParameters in the boxes and writes them back. LoadPage fills the boxes once
 * and keeps a snapshot of them for HasChanges. ExitPage checks the boxes (only for the two SVK
 * interface types) and copies them into the same config object. cb_CheckedChanged is the single
 * place that sets which groups are visible or enabled; FromConfig also calls it at its end. The
 * connection test copies the boxes into a new SvkConfig, so a test never touches gatePrm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Mq;
using obveza.Transport;
using uarm.Cfg;
using uarm.Common.UI;
using uarm.Admin.Properties;

namespace uarm.Admin
{
	/// <summary>
	/// The gate's link with the SVK (gatePrm.SvkParameters): the MQ or HTTP connection with its
	/// reserve hosts, the exchange settings, the application and proxy credentials and the
	/// network authentication. The fields are checked on saving only when the gate's COI
	/// interface is an SVK one, and always before a connection test.
	/// </summary>
	public class SvkCfgPage : ConfigPage
	{
		/// <summary>
		/// ValidatePage selects a page of this control to show the first marked field.
		/// </summary>
		private TabControl tabs;
		private GroupBox gbMq;
		private GroupBox gbHttp;
		private GroupBox gbProxy;
		/// <summary>
		/// One provider for the whole page; ValidatePage clears it on every run.
		/// </summary>
		private ErrorProvider error;

		internal ComboBox cbProtocol;
		internal TextBox tbServer, tbPort, tbChannel, tbManager, tbQueueTo, tbQueueFrom, tbManagerReply, tbQueueReply;
		internal TextBox tbHttpServer, tbHttpServerTo, tbHttpServerFrom, tbSegmentSize;
		internal CheckBox cbSegmentation;
		/// <summary>
		/// Read-only, so the text changes only through ReservedHostsForm; Cancel there keeps the
		/// old string.
		/// </summary>
		internal TextBox tbReservedHosts;

		internal TextBox tbInterval;
		internal NumericUpDown nudAttempt, nudTimeOut, nudSendCountCycle;
		internal CheckBox cbStopSendOnError, cbReceiptByPiece, cbRequestCOATickets, cbRequestCODTickets;
		internal ComboBox cbFormatMarker;

		internal CheckBox cbUseAppAuth, cbProxyUse, cbProxyDefault;
		internal TextBox tbAppUser, tbAppPsw, tbProxyAddr, tbProxyPort, tbProxyUser, tbProxyPsw, tbProxyDomain;

		internal CheckBox cbNetAuth;
		internal ComboBox cbAuthProtocol;
		internal TextBox tbNetURL, tbNetServer, tbNetPort, tbNetUser, tbNetPsw;
		internal NumericUpDown nudAuthTimeout;

		/// <summary>
		/// Box values as loaded; null until LoadPage, so HasChanges reports nothing before.
		/// </summary>
		private string loadedState;

		public SvkCfgPage()
		{
			InitializeComponent();
			AdaptFontSize();
		}

		/// <summary>
		/// Text-box length from the setting's ConfigValMaxLength, unlimited without one.
		/// </summary>
		private static int MaxLength(string property)
		{
			// The name must match a public property of SvkConfig exactly, case included (e.g.
			// "httpServer"); for an unknown name GetProperty returns null.
			ConfigValMaxLengthAttribute attr = (ConfigValMaxLengthAttribute)Attribute.GetCustomAttribute(
				typeof(SvkConfig).GetProperty(property), typeof(ConfigValMaxLengthAttribute));
			// 32767 is the TextBox's own default MaxLength, so no attribute means no extra limit.
			return attr != null ? attr.Length : 32767;
		}

		/// <summary>
		/// gbMq and gbHttp share one spot on the tab; until cb_CheckedChanged first runs, nothing
		/// picks between them.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Size = new Size(500, 420);
			error = new ErrorProvider();
			error.ContainerControl = this;
			tabs = new TabControl();
			tabs.Dock = DockStyle.Fill;
			TabPage tpConnection = new TabPage("Подключение");
			TabPage tpExchange = new TabPage("Обмен");
			TabPage tpAuth = new TabPage("Авторизация");
			TabPage tpNetAuth = new TabPage("Сетевая аутентификация");
			tabs.TabPages.AddRange(new TabPage[] { tpConnection, tpExchange, tpAuth, tpNetAuth });

			// Подключение: the combo's index is the Protocol value.
			cbProtocol = PageControls.AddCombo(tpConnection, "Протокол", 210, 10, 100, "HTTP", "MQ");
			cbProtocol.SelectedIndexChanged += cb_CheckedChanged;
			gbMq = PageControls.AddGroup(tpConnection, "MQ", 8, 40, 470, 255);
			tbServer = PageControls.AddText(gbMq, Resources.SvkServer, 200, 22, 250);
			tbPort = PageControls.AddText(gbMq, "Порт", 200, 50, 80, 5);
			tbChannel = PageControls.AddText(gbMq, "Канал", 200, 78, 250, MaxLength("Channel"));
			tbManager = PageControls.AddText(gbMq, "Менеджер очередей", 200, 106, 250, ConfigValMaxLengthAttribute.MQ_ADDR_LENGTH);
			tbQueueTo = PageControls.AddText(gbMq, "Очередь отправки", 200, 134, 250, MaxLength("QueueTo"));
			tbQueueFrom = PageControls.AddText(gbMq, "Очередь приема", 200, 162, 250, MaxLength("QueueFrom"));
			tbManagerReply = PageControls.AddText(gbMq, "Менеджер очередей ответа", 200, 190, 250, ConfigValMaxLengthAttribute.MQ_ADDR_LENGTH);
			tbQueueReply = PageControls.AddText(gbMq, "Очередь ответа", 200, 218, 250, MaxLength("QueueReply"));
			gbHttp = PageControls.AddGroup(tpConnection, "HTTP", 8, 40, 470, 175);
			tbHttpServer = PageControls.AddText(gbHttp, Resources.SvkURL, 200, 22, 250, MaxLength("httpServer"));
			tbHttpServerTo = PageControls.AddText(gbHttp, "Адрес отправки", 200, 50, 250, MaxLength("httpServerTo"));
			tbHttpServerFrom = PageControls.AddText(gbHttp, "Адрес приема", 200, 78, 250, MaxLength("httpServerFrom"));
			cbSegmentation = PageControls.AddCheck(gbHttp, "Передавать сообщения частями", 15, 108);
			cbSegmentation.CheckedChanged += cb_CheckedChanged;
			tbSegmentSize = PageControls.AddText(gbHttp, "Размер части, байт", 200, 136, 100, 10);
			tbReservedHosts = PageControls.AddText(tpConnection, "Резервные серверы", 210, 310, 225);
			tbReservedHosts.ReadOnly = true;
			PageControls.AddButton(tpConnection, "...", 440, 308, 30, bReservedHosts_Click);
			PageControls.AddButton(tpConnection, "Проверить соединение", 12, 345, 200, bCheck_Click);

			// Обмен
			tbInterval = PageControls.AddText(tpExchange, "Интервал опроса, с", 280, 10, 80, 10);
			nudAttempt = PageControls.AddNumber(tpExchange, "Число попыток соединения", 280, 40, 1, 100);
			nudTimeOut = PageControls.AddNumber(tpExchange, "Время ожидания ответа, с", 280, 70, 1, 3600);
			nudSendCountCycle = PageControls.AddNumber(tpExchange, "Число циклов отправки при ошибках", 280, 100, 0, 10000);
			cbStopSendOnError = PageControls.AddCheck(tpExchange, "Останавливать отправку при ошибках", 15, 130);
			cbReceiptByPiece = PageControls.AddCheck(tpExchange, "Принимать сообщения по одному", 15, 160);
			cbFormatMarker = PageControls.AddCombo(tpExchange, "Формат сообщений", 280, 190, 150, "XMLEPD", "ZXMLEPD", "INFO");
			cbFormatMarker.DropDownStyle = ComboBoxStyle.DropDown;
			cbRequestCOATickets = PageControls.AddCheck(tpExchange, Resources.SvkCfgPage_InitializeComponent_cbRequestCOATickets_Text, 15, 225);
			cbRequestCOATickets.CheckedChanged += cb_CheckedChanged;
			cbRequestCODTickets = PageControls.AddCheck(tpExchange, Resources.SvkCfgPage_RequestCODTickets_Text, 15, 255);
			cbRequestCODTickets.CheckedChanged += cb_CheckedChanged;

			// Авторизация
			cbUseAppAuth = PageControls.AddCheck(tpAuth, "Авторизация приложения на сервере", 15, 10);
			cbUseAppAuth.CheckedChanged += cb_CheckedChanged;
			tbAppUser = PageControls.AddText(tpAuth, "Пользователь", 210, 40, 250);
			tbAppPsw = PageControls.AddText(tpAuth, "Пароль", 210, 70, 250);
			tbAppPsw.PasswordChar = '*';
			gbProxy = PageControls.AddGroup(tpAuth, "Прокси-сервер", 8, 105, 470, 225);
			cbProxyUse = PageControls.AddCheck(gbProxy, "Использовать прокси-сервер", 15, 22);
			cbProxyUse.CheckedChanged += cb_CheckedChanged;
			cbProxyDefault = PageControls.AddCheck(gbProxy, "Системные настройки прокси-сервера", 15, 50);
			cbProxyDefault.CheckedChanged += cb_CheckedChanged;
			tbProxyAddr = PageControls.AddText(gbProxy, "Адрес", 200, 78, 250);
			tbProxyPort = PageControls.AddText(gbProxy, "Порт", 200, 106, 80, 5);
			tbProxyUser = PageControls.AddText(gbProxy, "Пользователь", 200, 134, 250);
			tbProxyPsw = PageControls.AddText(gbProxy, "Пароль", 200, 162, 250);
			tbProxyPsw.PasswordChar = '*';
			tbProxyDomain = PageControls.AddText(gbProxy, "Домен", 200, 190, 250);

			// Сетевая аутентификация: the combo's index is the AuthProtocol value.
			cbNetAuth = PageControls.AddCheck(tpNetAuth, "Выполнять сетевую аутентификацию", 15, 10);
			cbNetAuth.CheckedChanged += cb_CheckedChanged;
			cbAuthProtocol = PageControls.AddCombo(tpNetAuth, "Протокол", 210, 40, 100, "Telnet", "HTTP");
			tbNetURL = PageControls.AddText(tpNetAuth, "URL", 210, 70, 250);
			tbNetServer = PageControls.AddText(tpNetAuth, "Сервер", 210, 100, 250);
			tbNetPort = PageControls.AddText(tpNetAuth, "Порт", 210, 130, 80, 5);
			tbNetUser = PageControls.AddText(tpNetAuth, "Пользователь", 210, 160, 250);
			tbNetPsw = PageControls.AddText(tpNetAuth, "Пароль", 210, 190, 250);
			tbNetPsw.PasswordChar = '*';
			nudAuthTimeout = PageControls.AddNumber(tpNetAuth, "Время ожидания, с", 210, 220, 0, 3600);

			Controls.Add(tabs);
			Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			MinimumSize = new Size(500, 420);
			Name = "SvkCfgPage";
			ResumeLayout(false);
		}

		/// <summary>
		/// One handler for every switch: each group of boxes follows its own box.
		/// </summary>
		private void cb_CheckedChanged(object sender, EventArgs e)
		{
			// With no protocol chosen (index -1) the MQ group is hidden and the HTTP group shows.
			gbMq.Visible = cbProtocol.SelectedIndex == (int)Protocol.MQ;
			gbHttp.Visible = !gbMq.Visible;
			tbSegmentSize.Enabled = cbSegmentation.Checked;
			tbAppUser.Enabled = tbAppPsw.Enabled = cbUseAppAuth.Checked;
			cbProxyDefault.Enabled = cbProxyUse.Checked;
			// The proxy boxes are on only when a proxy is used and the system settings are not;
			// turning the proxy off disables cbProxyDefault but keeps its tick.
			tbProxyAddr.Enabled = tbProxyPort.Enabled = tbProxyUser.Enabled = tbProxyPsw.Enabled = tbProxyDomain.Enabled =
				cbProxyUse.Checked && !cbProxyDefault.Checked;
			cbAuthProtocol.Enabled = tbNetURL.Enabled = tbNetServer.Enabled = tbNetPort.Enabled = tbNetUser.Enabled =
				tbNetPsw.Enabled = nudAuthTimeout.Enabled = cbNetAuth.Checked;
		}

		private void bReservedHosts_Click(object sender, EventArgs e)
		{
			ReservedHostsForm form = new ReservedHostsForm(tbReservedHosts.Text);
			if (form.ShowDialog(this) == DialogResult.OK)
				tbReservedHosts.Text = form.HostString;
		}

		/// <summary>
		/// Tests the values as they stand on the page, saved or not.
		/// </summary>
		private void bCheck_Click(object sender, EventArgs e)
		{
			// Nothing is built or tested while a field is marked.
			if (!ValidatePage()) return;
			SvkConfig cfg = new SvkConfig();
			// Writes into a new object, so gatePrm.SvkParameters stays unchanged by a test.
			ToConfig(cfg);
			Form form;
			try
			{
				// Only building the window is guarded; errors during ShowDialog are not caught
				// here.
				form = CreateCheckForm(cfg);
			}
			catch (Exception ex)
			{
				ErrorBox.Show(ex, "Проверка соединения");
				return;
			}
			form.ShowDialog(this);
		}

		/// <summary>
		/// The test window for the chosen protocol: the HTTP one takes the send address and the
		/// application account (DOMAIN\user), the MQ one the queues of the send address.
		/// </summary>
		internal static CheckConnectionForm CreateCheckForm(SvkConfig cfg)
		{
			// Any protocol other than HTTP takes the MQ path below.
			if (cfg.Protocol == Protocol.HTTP)
			{
				string user = cfg.AppUser ?? "";
				int i = user.IndexOf('\\');
				HttpCheckParameters prm = new HttpCheckParameters();
				prm.Host = HttpUrlReserveList.GetHostFromAddress(cfg.httpServerTo);
				prm.Url = cfg.httpServerTo;
				prm.Login = user.Substring(i + 1);
				prm.Domain = i >= 0 ? user.Substring(0, i) : "";
				// Unlike the MQ branch, the account is passed whatever UseAppAuth says.
				prm.Password = cfg.DecodedAppPsw;
				prm.Timeout = cfg.TimeOut;
				prm.NetworkAuthenticationConfig = cfg.NetworkAuthenticationParameters;
				return new CheckConnectionForm(prm, cfg.ReservedHosts);
			}
			// Host, port, channel, managers and the reply queue come from the parsed send address;
			// the input and output queues are read straight from cfg.
			MqParameters mqp = new MqParameters(cfg.mqAdrTo());
			MqConnectionParameters mqPrm = new MqConnectionParameters();
			mqPrm.Host = mqp.Host;
			mqPrm.Port = mqp.Port;
			mqPrm.ChannelName = mqp.Channel;
			mqPrm.QueueManager = mqp.QM;
			mqPrm.ReplyQueueManager = mqp.QMReply;
			mqPrm.ReplyQueue = mqp.QueueReply;
			mqPrm.InputQueue = cfg.QueueFrom;
			mqPrm.OutputQueue = cfg.QueueTo;
			// Without application auth the MQ test connects with null credentials.
			mqPrm.Login = cfg.UseAppAuth ? cfg.AppUser : null;
			mqPrm.Password = cfg.UseAppAuth ? cfg.DecodedAppPsw : null;
			mqPrm.ConnectionType = MqConnectionType.HOST;
			return new CheckConnectionForm(mqPrm, cfg.ReservedHosts);
		}

		#region проверка полей
		/// <summary>
		/// First control marked in the current ValidatePage run; the order of the checks decides
		/// which tab opens.
		/// </summary>
		private Control firstError;

		private bool Required(TextBox tb, string message)
		{
			// Whitespace-only text counts as empty; the box itself is not trimmed.
			if (tb.Text.Trim().Length > 0) return true;
			SetError(tb, message);
			return false;
		}

		/// <summary>
		/// E.g. "" gets notDefined only, "0" or "70000" get notCorrect, " 8080 " passes.
		/// </summary>
		private bool PortNumber(TextBox tb, string notDefined, string notCorrect)
		{
			if (!Required(tb, notDefined)) return false;
			int port;
			if (int.TryParse(tb.Text.Trim(), out port) && port > 0 && port <= 65535) return true;
			SetError(tb, notCorrect);
			return false;
		}

		private void SetError(Control c, string message)
		{
			error.SetError(c, message);
			// Later errors are still marked but do not replace the first one.
			if (firstError == null) firstError = c;
		}

		/// <summary>
		/// Marks every missing or wrong field of the chosen protocol and of the switched-on
		/// credentials, and opens the tab of the first one. The reply queue is needed only for
		/// the COA/COD reports.
		/// </summary>
		internal bool ValidatePage()
		{
			error.Clear();
			// Reset so a field marked in an earlier run cannot choose the tab.
			firstError = null;
			if (cbProtocol.SelectedIndex == (int)Protocol.MQ)
			{
				// Results are ignored and every check runs, so all missing fields are marked in
				// one pass; the outcome comes from firstError.
				Required(tbServer, Resources.SvkServerNotDefined);
				PortNumber(tbPort, Resources.SvkMQPortNotDefined, Resources.SvkMQPortNotCorrect);
				Required(tbChannel, Resources.SvkMQChannelNotDefined);
				Required(tbManager, Resources.SvkMQManagerNotDefined);
				Required(tbQueueTo, Resources.SvkSendQueueNotDefined);
				Required(tbQueueFrom, Resources.SvkReceiveQueueNotDefined);
				if (cbRequestCOATickets.Checked || cbRequestCODTickets.Checked)
				{
					Required(tbManagerReply, Resources.SvkAnswerManagerNotDefined);
					Required(tbQueueReply, Resources.SvkAnswerQueueNotDefined);
				}
			}
			else
			{
				// The general HTTP address is not required; only the send and receive addresses
				// are.
				Required(tbHttpServerTo, Resources.SvkHTTPServerNotDefined);
				Required(tbHttpServerFrom, Resources.SvkHTTPServerNotDefined);
			}
			// The credential checks run for either protocol.
			if (cbUseAppAuth.Checked)
			{
				Required(tbAppUser, Resources.SvkUserNotDefined);
				Required(tbAppPsw, Resources.SvkPasswordNotDefined);
			}
			// Proxy user, password and domain are never required.
			if (cbProxyUse.Checked && !cbProxyDefault.Checked)
			{
				Required(tbProxyAddr, Resources.SvkProxyUrlNotDefined);
				PortNumber(tbProxyPort, Resources.SvkProxyPortNumberNotDefined, Resources.SvkProxyPortNumberNotCorrect);
			}
			// E.g. tbServer → gbMq → the Подключение page, which gets selected.
			for (Control c = firstError; c != null; c = c.Parent)
				if (c is TabPage)
					tabs.SelectedTab = (TabPage)c;
			return firstError == null;
		}
		#endregion

		#region перенос значений
		/// <summary>
		/// Clamps a stored value to the box's range, since NumericUpDown rejects a Value outside
		/// it: Attempt 0 becomes 1, TimeOut 5000 becomes 3600.
		/// </summary>
		private static decimal InRange(int value, NumericUpDown nud)
		{
			return Math.Max(Math.Min(value, nud.Maximum), nud.Minimum);
		}

		private void FromConfig(SvkConfig c)
		{
			cbProtocol.SelectedIndex = (int)c.Protocol;
			tbServer.Text = c.Server;
			tbPort.Text = c.Port;
			tbChannel.Text = c.Channel;
			tbManager.Text = c.Manager;
			tbQueueTo.Text = c.QueueTo;
			tbQueueFrom.Text = c.QueueFrom;
			tbManagerReply.Text = c.ManagerReply;
			tbQueueReply.Text = c.QueueReply;
			tbHttpServer.Text = c.httpServer;
			tbHttpServerTo.Text = c.httpServerTo;
			tbHttpServerFrom.Text = c.httpServerFrom;
			cbSegmentation.Checked = c.Segmentation;
			tbSegmentSize.Text = c.SegmentSize;
			tbReservedHosts.Text = c.ReservedHosts;

			tbInterval.Text = c.Interval;
			nudAttempt.Value = InRange(c.Attempt, nudAttempt);
			nudTimeOut.Value = InRange(c.TimeOut, nudTimeOut);
			nudSendCountCycle.Value = InRange(c.SendCountCycle, nudSendCountCycle);
			cbStopSendOnError.Checked = c.StopSendOnError;
			cbReceiptByPiece.Checked = c.ReceiptByPiece;
			// Set through Text because the combo is editable, so a marker not in the list still
			// shows.
			cbFormatMarker.Text = c.FormatMarker;
			cbRequestCOATickets.Checked = c.RequestCOATickets;
			cbRequestCODTickets.Checked = c.RequestCODTickets;

			cbUseAppAuth.Checked = c.UseAppAuth;
			tbAppUser.Text = c.AppUser;
			// Passwords are shown decoded; ToConfig writes them back untrimmed.
			tbAppPsw.Text = c.DecodedAppPsw;
			cbProxyUse.Checked = c.ProxyUse;
			cbProxyDefault.Checked = c.ProxyDefault;
			tbProxyAddr.Text = c.ProxyAddr;
			tbProxyPort.Text = c.ProxyPort;
			tbProxyUser.Text = c.ProxyUser;
			tbProxyPsw.Text = c.DecodedProxyPsw;
			tbProxyDomain.Text = c.ProxyDomain;

			NetworkAuthenticationConfig n = c.NetworkAuthenticationParameters;
			cbNetAuth.Checked = n.NetAuth;
			cbAuthProtocol.SelectedIndex = (int)n.AuthProtocol;
			tbNetURL.Text = n.NetURL;
			tbNetServer.Text = n.NetServer;
			tbNetPort.Text = n.NetPort;
			tbNetUser.Text = n.NetUser;
			tbNetPsw.Text = n.DecodedNetPsw;
			nudAuthTimeout.Value = InRange(n.AuthTimeout, nudAuthTimeout);
			// Called directly because setting a box to the value it already has raises no change
			// event, which would leave the groups in their old state.
			cb_CheckedChanged(cbProtocol, EventArgs.Empty);
		}

		private void ToConfig(SvkConfig c)
		{
			// Max maps no selection (-1) to index 0, the first item.
			c.Protocol = (Protocol)Math.Max(0, cbProtocol.SelectedIndex);
			c.Server = tbServer.Text.Trim();
			c.Port = tbPort.Text.Trim();
			c.Channel = tbChannel.Text.Trim();
			c.Manager = tbManager.Text.Trim();
			c.QueueTo = tbQueueTo.Text.Trim();
			c.QueueFrom = tbQueueFrom.Text.Trim();
			c.ManagerReply = tbManagerReply.Text.Trim();
			c.QueueReply = tbQueueReply.Text.Trim();
			c.httpServer = tbHttpServer.Text.Trim();
			c.httpServerTo = tbHttpServerTo.Text.Trim();
			c.httpServerFrom = tbHttpServerFrom.Text.Trim();
			c.Segmentation = cbSegmentation.Checked;
			c.SegmentSize = tbSegmentSize.Text.Trim();
			// Taken as ReservedHostsForm returned it, untrimmed.
			c.ReservedHosts = tbReservedHosts.Text;

			c.Interval = tbInterval.Text.Trim();
			c.Attempt = (int)nudAttempt.Value;
			c.TimeOut = (int)nudTimeOut.Value;
			c.SendCountCycle = (int)nudSendCountCycle.Value;
			c.StopSendOnError = cbStopSendOnError.Checked;
			c.ReceiptByPiece = cbReceiptByPiece.Checked;
			c.FormatMarker = cbFormatMarker.Text.Trim();
			c.RequestCOATickets = cbRequestCOATickets.Checked;
			c.RequestCODTickets = cbRequestCODTickets.Checked;

			c.UseAppAuth = cbUseAppAuth.Checked;
			c.AppUser = tbAppUser.Text.Trim();
			c.DecodedAppPsw = tbAppPsw.Text;
			c.ProxyUse = cbProxyUse.Checked;
			c.ProxyDefault = cbProxyDefault.Checked;
			c.ProxyAddr = tbProxyAddr.Text.Trim();
			c.ProxyPort = tbProxyPort.Text.Trim();
			c.ProxyUser = tbProxyUser.Text.Trim();
			c.DecodedProxyPsw = tbProxyPsw.Text;
			c.ProxyDomain = tbProxyDomain.Text.Trim();

			// Fills the object already held by c rather than replacing it.
			NetworkAuthenticationConfig n = c.NetworkAuthenticationParameters;
			n.NetAuth = cbNetAuth.Checked;
			n.AuthProtocol = (AuthProtocol)Math.Max(0, cbAuthProtocol.SelectedIndex);
			n.NetURL = tbNetURL.Text.Trim();
			n.NetServer = tbNetServer.Text.Trim();
			n.NetPort = tbNetPort.Text.Trim();
			n.NetUser = tbNetUser.Text.Trim();
			n.DecodedNetPsw = tbNetPsw.Text;
			n.AuthTimeout = (int)nudAuthTimeout.Value;
		}
		#endregion

		#region реализация методов ConfigPage
		/// <summary>
		/// Loads once per dialog, like the other gate pages.
		/// </summary>
		public override bool LoadPage()
		{
			// Later calls return false and leave the boxes alone, so edits survive leaving the
			// page and coming back.
			if (loadedState != null) return false;
			FromConfig(gatePrm.SvkParameters);
			// The snapshot is taken after filling, so the loaded values are the baseline.
			loadedState = PageControls.State(this);
			return true;
		}

		public override bool ExitPage()
		{
			// Gives the values somewhere to go when no gate was set.
			if (gatePrm == null) gatePrm = new UarmCfg.GatePrm(null);
			InterfaceType coi = gatePrm.pointInterface.interfaceCOI;
			// For any other COI type the boxes are saved unchecked, even half-filled.
			if ((coi == InterfaceType.SVK_MQ || coi == InterfaceType.SVK_HTTP) && !ValidatePage())
				return false;
			ToConfig(gatePrm.SvkParameters);
			return true;
		}

		public override bool HasChanges()
		{
			// Compares whole snapshots, so editing a box and restoring its text counts as no
			// change.
			return loadedState != null && loadedState != PageControls.State(this);
		}

		public override string PageName
		{
			get { return Resources.SvkCfgPage_pageName; }
		}

		public override string labelText
		{
			get { return Resources.SvkCfgPage_shortPageName; }
		}
		#endregion
	}
}
