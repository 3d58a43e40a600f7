/*
 * A configuration page that edits notification settings: whether a lost-connection message appears
 * on screen or goes to e-mail addresses, whether processing errors are mailed, and the SMTP
 * server, account, password and sender. LoadPage copies the values from
 * gatePrm.NotificationParameters into the controls once. HasChanges compares the controls with
 * those values, and ExitPage writes the controls back. HasChanges reports nothing until LoadPage
 * has run. cb_CheckedChanged keeps the address boxes and the mail group enabled in step with the
 * two e-mail checkboxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using uarm;
using uarm.Cfg;
using uarm.Common.UI;
using uarm.Common.Tools;
using uarm.Admin.Properties;

namespace uarm.Admin 
{
	/// <summary>
	/// Страница настроек почтовой рассылки
	/// </summary>
	public class NotifyCfgPage : ConfigPage
	{
		/// <summary>
		/// Set by the first LoadPage call and never cleared in this class; both LoadPage and
		/// HasChanges test it.
		/// </summary>
		private bool loadPage;
		private System.ComponentModel.Container components = null;

		public NotifyCfgPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			AdaptFontSize();
		}

		#region Свойства

		public override string PageName
		{
			get {return "Настройки оповещений";}
		}

		public override string labelText
		{
			get {return "Оповещения";}
		}
		#endregion


		#region Дизайнер
		private System.Windows.Forms.TextBox tbLostTo;
		private System.Windows.Forms.TextBox tbErrorTo;
		private System.Windows.Forms.TextBox tbEmailPass;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox tbEmailFrom;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label labelServerSMTP;
		private System.Windows.Forms.Label labelInfoSender;
		private System.Windows.Forms.TextBox tbEmailUser;
		private System.Windows.Forms.TextBox tbServerSMTP;
		private System.Windows.Forms.GroupBox gbSVKLost;
		private System.Windows.Forms.CheckBox cbLostTo;
		private System.Windows.Forms.CheckBox cbLostScreen;
		private System.Windows.Forms.GroupBox gbMailPrm;
		private System.Windows.Forms.GroupBox gbError;
		private System.Windows.Forms.CheckBox cbError;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			tbLostTo = new System.Windows.Forms.TextBox();
			tbErrorTo = new System.Windows.Forms.TextBox();
			tbEmailPass = new System.Windows.Forms.TextBox();
			label6 = new System.Windows.Forms.Label();
			tbEmailFrom = new System.Windows.Forms.TextBox();
			label5 = new System.Windows.Forms.Label();
			labelServerSMTP = new System.Windows.Forms.Label();
			labelInfoSender = new System.Windows.Forms.Label();
			tbEmailUser = new System.Windows.Forms.TextBox();
			tbServerSMTP = new System.Windows.Forms.TextBox();
			gbSVKLost = new System.Windows.Forms.GroupBox();
			cbLostTo = new System.Windows.Forms.CheckBox();
			cbLostScreen = new System.Windows.Forms.CheckBox();
			gbMailPrm = new System.Windows.Forms.GroupBox();
			gbError = new System.Windows.Forms.GroupBox();
			cbError = new System.Windows.Forms.CheckBox();
			gbSVKLost.SuspendLayout();
			gbMailPrm.SuspendLayout();
			gbError.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbLostTo
			// 
			tbLostTo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			tbLostTo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tbLostTo.Location = new System.Drawing.Point(130, 50);
			tbLostTo.Name = "tbLostTo";
			tbLostTo.Size = new System.Drawing.Size(328, 24);
			tbLostTo.TabIndex = 3;
			tbLostTo.Tag = "";
			// 
			// tbErrorTo
			// 
			tbErrorTo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			tbErrorTo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tbErrorTo.Location = new System.Drawing.Point(130, 30);
			tbErrorTo.Name = "tbErrorTo";
			tbErrorTo.Size = new System.Drawing.Size(328, 24);
			tbErrorTo.TabIndex = 1;
			tbErrorTo.Tag = "";
			// 
			// tbEmailPass
			// 
			tbEmailPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tbEmailPass.Location = new System.Drawing.Point(130, 85);
			tbEmailPass.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			tbEmailPass.Name = "tbEmailPass";
			tbEmailPass.PasswordChar = '*';
			tbEmailPass.Size = new System.Drawing.Size(149, 24);
			tbEmailPass.TabIndex = 2;
			// 
			// label6
			// 
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(14, 120);
			label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(103, 18);
			label6.TabIndex = 19;
			label6.Text = "Отправитель:";
			// 
			// tbEmailFrom
			// 
			tbEmailFrom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tbEmailFrom.Location = new System.Drawing.Point(130, 115);
			tbEmailFrom.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			tbEmailFrom.Name = "tbEmailFrom";
			tbEmailFrom.Size = new System.Drawing.Size(262, 24);
			tbEmailFrom.TabIndex = 3;
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(14, 90);
			label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(65, 18);
			label5.TabIndex = 18;
			label5.Text = "Пароль:";
			// 
			// labelServerSMTP
			// 
			labelServerSMTP.AutoSize = true;
			labelServerSMTP.Location = new System.Drawing.Point(14, 30);
			labelServerSMTP.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			labelServerSMTP.Name = "labelServerSMTP";
			labelServerSMTP.Size = new System.Drawing.Size(109, 18);
			labelServerSMTP.TabIndex = 12;
			labelServerSMTP.Text = "Сервер SMTP:";
			// 
			// labelInfoSender
			// 
			labelInfoSender.AutoSize = true;
			labelInfoSender.Location = new System.Drawing.Point(14, 60);
			labelInfoSender.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			labelInfoSender.Name = "labelInfoSender";
			labelInfoSender.Size = new System.Drawing.Size(42, 18);
			labelInfoSender.TabIndex = 15;
			labelInfoSender.Text = "Имя:";
			// 
			// tbEmailUser
			// 
			tbEmailUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tbEmailUser.Location = new System.Drawing.Point(130, 55);
			tbEmailUser.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			tbEmailUser.Name = "tbEmailUser";
			tbEmailUser.Size = new System.Drawing.Size(149, 24);
			tbEmailUser.TabIndex = 1;
			// 
			// tbServerSMTP
			// 
			tbServerSMTP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tbServerSMTP.Location = new System.Drawing.Point(130, 25);
			tbServerSMTP.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			tbServerSMTP.Name = "tbServerSMTP";
			tbServerSMTP.Size = new System.Drawing.Size(149, 24);
			tbServerSMTP.TabIndex = 0;
			// 
			// gbSVKLost
			// 
			gbSVKLost.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			gbSVKLost.BackColor = System.Drawing.SystemColors.ControlLight;
			gbSVKLost.Controls.Add(cbLostTo);
			gbSVKLost.Controls.Add(cbLostScreen);
			gbSVKLost.Controls.Add(tbLostTo);
			gbSVKLost.Location = new System.Drawing.Point(10, 10);
			gbSVKLost.Name = "gbSVKLost";
			gbSVKLost.Size = new System.Drawing.Size(475, 85);
			gbSVKLost.TabIndex = 3;
			gbSVKLost.TabStop = false;
			gbSVKLost.Text = uarm.Admin.Properties.Resources.NotifyCfgPage_SVKLost_Text;
			// 
			// cbLostTo
			// 
			cbLostTo.AutoSize = true;
			cbLostTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			cbLostTo.Location = new System.Drawing.Point(15, 50);
			cbLostTo.Name = "cbLostTo";
			cbLostTo.Size = new System.Drawing.Size(102, 22);
			cbLostTo.TabIndex = 2;
			cbLostTo.Tag = "";
			cbLostTo.Text = "На адреса:";
			cbLostTo.CheckedChanged += new EventHandler(cb_CheckedChanged);
			// 
			// cbLostScreen
			// 
			cbLostScreen.AutoSize = true;
			cbLostScreen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			cbLostScreen.Location = new System.Drawing.Point(15, 25);
			cbLostScreen.Name = "cbLostScreen";
			cbLostScreen.Size = new System.Drawing.Size(89, 22);
			cbLostScreen.TabIndex = 1;
			cbLostScreen.Tag = "";
			cbLostScreen.Text = "На экран";
			// 
			// gbMailPrm
			// 
			gbMailPrm.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			gbMailPrm.BackColor = System.Drawing.SystemColors.ControlLight;
			gbMailPrm.Controls.Add(tbEmailPass);
			gbMailPrm.Controls.Add(label6);
			gbMailPrm.Controls.Add(tbEmailFrom);
			gbMailPrm.Controls.Add(label5);
			gbMailPrm.Controls.Add(labelServerSMTP);
			gbMailPrm.Controls.Add(labelInfoSender);
			gbMailPrm.Controls.Add(tbEmailUser);
			gbMailPrm.Controls.Add(tbServerSMTP);
			gbMailPrm.Location = new System.Drawing.Point(10, 180);
			gbMailPrm.Name = "gbMailPrm";
			gbMailPrm.Size = new System.Drawing.Size(475, 150);
			gbMailPrm.TabIndex = 5;
			gbMailPrm.TabStop = false;
			// 
			// gbError
			// 
			gbError.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			gbError.BackColor = System.Drawing.SystemColors.ControlLight;
			gbError.Controls.Add(tbErrorTo);
			gbError.Controls.Add(cbError);
			gbError.Location = new System.Drawing.Point(10, 105);
			gbError.Name = "gbError";
			gbError.Size = new System.Drawing.Size(475, 65);
			gbError.TabIndex = 4;
			gbError.TabStop = false;
			gbError.Text = "Сообщение об ошибках обработки";
			// 
			// cbError
			// 
			cbError.AutoSize = true;
			cbError.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			cbError.Location = new System.Drawing.Point(15, 30);
			cbError.Name = "cbError";
			cbError.Size = new System.Drawing.Size(102, 22);
			cbError.TabIndex = 0;
			cbError.Tag = "";
			cbError.Text = "На адреса:";
			cbError.CheckedChanged += new EventHandler(cb_CheckedChanged);
			// 
			// NotifyCfgPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CausesValidation = false;
			this.Controls.Add(gbSVKLost);
			this.Controls.Add(gbMailPrm);
			this.Controls.Add(gbError);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinimumSize = new System.Drawing.Size(500, 340);
			this.Name = "NotifyCfgPage";
			this.Size = new System.Drawing.Size(500, 340);
			this.Tag = "";
			gbSVKLost.ResumeLayout(false);
			gbSVKLost.PerformLayout();
			gbMailPrm.ResumeLayout(false);
			gbMailPrm.PerformLayout();
			gbError.ResumeLayout(false);
			gbError.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Общие методы
		/// <summary>
		/// Wired to cbLostTo and cbError only, so toggling cbLostScreen leaves every enabled state
		/// as it is. For example, with cbLostTo off and cbError on, tbLostTo is disabled and
		/// tbErrorTo is enabled, and gbMailPrm stays enabled because one e-mail option is on.
		/// </summary>
		private void cb_CheckedChanged(object sender, EventArgs e)
		{
			// Each address box follows its own checkbox, and the mail settings group is enabled
			// only while at least one e-mail notification is on.
			tbLostTo.Enabled = cbLostTo.Checked;
			tbErrorTo.Enabled = cbError.Checked;
			gbMailPrm.Enabled = cbLostTo.Checked || cbError.Checked;
		}

		/// <summary>
		/// Перенос параметров из БД на страницу
		/// </summary>
		/// <returns>было ли реально загружено?</returns>
		public override bool LoadPage()
		{
			// The flag makes loading happen once per page instance, so a second call keeps the
			// user's unsaved edits and returns false.
			if(loadPage) return false;
			loadPage = true;
			// Each control below maps to one field of NotificationParameters, and ExitPage and
			// HasChanges use the same nine pairs, so a new field has to be added to all three
			// methods.
			cbLostScreen.Checked = gatePrm.NotificationParameters.bMsgOnScreen;
			cbLostTo.Checked = gatePrm.NotificationParameters.bMsgOnMail;
			tbLostTo.Text = gatePrm.NotificationParameters.addrConnectionTo;
			cbError.Checked = gatePrm.NotificationParameters.bSendOnError;
			tbErrorTo.Text = gatePrm.NotificationParameters.addrErrorTo;
			tbServerSMTP.Text = gatePrm.NotificationParameters.host;
			tbEmailUser.Text = gatePrm.NotificationParameters.user;
			// tbEmailPass masks this text with '*', but its Text property still holds the decoded
			// value read here.
			tbEmailPass.Text = gatePrm.NotificationParameters.DecodedPassword;
			tbEmailFrom.Text = gatePrm.NotificationParameters.from;
			// The handlers are not called when loaded values leave the boxes unchanged, so the
			// enabled state is set here explicitly; the sender is ignored.
			cb_CheckedChanged(cbLostTo, EventArgs.Empty);
			// true tells the caller that the controls were just refilled from the stored values.
			return true;
		}

		/// <summary>
		/// Перенос параметров со страницы в БД
		/// </summary>
		public override bool ExitPage()
		{
			// A missing configuration is replaced the same way as in HasChanges, so saving never
			// fails on null.
			if(gatePrm==null) gatePrm = new UarmCfg.GatePrm(null);
			// Every control is written back whether it changed or not, and text in a disabled box,
			// such as an address under an unchecked option, is kept as typed.
			gatePrm.NotificationParameters.bMsgOnScreen = cbLostScreen.Checked;
			gatePrm.NotificationParameters.bMsgOnMail = cbLostTo.Checked;
			gatePrm.NotificationParameters.addrConnectionTo = tbLostTo.Text;
			gatePrm.NotificationParameters.bSendOnError = cbError.Checked;
			gatePrm.NotificationParameters.addrErrorTo = tbErrorTo.Text;
			gatePrm.NotificationParameters.host = tbServerSMTP.Text;
			gatePrm.NotificationParameters.user = tbEmailUser.Text;
			// The password is stored through DecodedPassword; the page only ever works with the
			// plain text form.
			gatePrm.NotificationParameters.DecodedPassword = tbEmailPass.Text;
			gatePrm.NotificationParameters.from = tbEmailFrom.Text;
			// The result is always true, and the values are copied as entered, with no check of
			// their format.
			return true;
		}

		/// <summary>
		/// Нужно ли сохранять данные на этой странице в БД
		/// </summary>
		public override bool HasChanges()
		{
			// Until LoadPage has run, the controls hold no stored values, so comparing them would
			// report false changes.
			if(loadPage==false) return false;
			// A missing configuration is replaced by a fresh GatePrm, so the comparison runs
			// against its defaults and never fails on null.
			if(gatePrm==null) gatePrm = new UarmCfg.GatePrm(null);
			// Strings are compared by value, and the first difference ends the check. For example,
			// a stored host "smtp" against a box holding "smtp " counts as a change, so a trailing
			// space alone makes the page need saving.
			return gatePrm.NotificationParameters.bMsgOnScreen  != cbLostScreen.Checked
				|| gatePrm.NotificationParameters.bMsgOnMail != cbLostTo.Checked
				|| gatePrm.NotificationParameters.addrConnectionTo != tbLostTo.Text
				|| gatePrm.NotificationParameters.bSendOnError != cbError.Checked
				|| gatePrm.NotificationParameters.addrErrorTo != tbErrorTo.Text
				|| gatePrm.NotificationParameters.host != tbServerSMTP.Text
				|| gatePrm.NotificationParameters.user != tbEmailUser.Text
				|| gatePrm.NotificationParameters.DecodedPassword != tbEmailPass.Text
				|| gatePrm.NotificationParameters.from != tbEmailFrom.Text;
		}
		#endregion
}	}
