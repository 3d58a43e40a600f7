/*
 * Edits the transport envelope settings held in gatePrm.envelope: LoadPage copies them into the
 * controls once, ExitPage copies the controls back, and HasChanges compares the two. The loadPage
 * flag links these methods. It is set by the first LoadPage and makes HasChanges return false
 * before that. LoadPage may also offer a sender address built from the client's Uis. The pack,
 * crypt and numbering settings are not user-editable; both ExitPage and HasChanges treat them as
 * fixed values.
 */
namespace uarm.Admin {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using uarm.Cfg;
	using static uarm.Cfg.UarmCfg;

	/// <summary>
	/// Page for the transport envelope settings held in gatePrm.envelope. LoadPage fills the
	/// controls, ExitPage writes them back, and HasChanges compares the two.
	/// </summary>
	public class SECfgPage : ConfigPage {
		/// <summary>
		/// Owns toolTip, which is created with this container in InitializeComponent and released
		/// with it in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.CheckBox cbAckRequest;
		private System.Windows.Forms.CheckBox cbAppMsgID;
		private System.Windows.Forms.TextBox tbAddressFrom;
		private System.Windows.Forms.TextBox tbAddressTo;
		private System.Windows.Forms.CheckBox cbLegacy;
		private System.Windows.Forms.CheckBox cbPriority;
		private System.Windows.Forms.TextBox tbMessageType;
		private System.Windows.Forms.TextBox tbPriority;
		private System.Windows.Forms.CheckBox cbSeqInfo;
		private System.Windows.Forms.CheckBox cbPack;
		private System.Windows.Forms.CheckBox cbCrypt;

		/// <summary>
		/// Set true by the first LoadPage and never reset afterwards.
		/// </summary>
		private bool loadPage = false;

		// Life
		protected override void Dispose(bool disposing)
		{
			// The container is released only on explicit disposal; on the finalizer path only the
			// base class cleanup runs.
			if( disposing ) {
				if( components != null ) {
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
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SECfgPage));
			this.cbSeqInfo = new System.Windows.Forms.CheckBox();
			this.cbPack = new System.Windows.Forms.CheckBox();
			this.cbCrypt = new System.Windows.Forms.CheckBox();
			this.tbAddressTo = new System.Windows.Forms.TextBox();
			this.cbAppMsgID = new System.Windows.Forms.CheckBox();
			this.cbLegacy = new System.Windows.Forms.CheckBox();
			this.label18 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.tbAddressFrom = new System.Windows.Forms.TextBox();
			this.cbAckRequest = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.cbPriority = new System.Windows.Forms.CheckBox();
			this.tbMessageType = new System.Windows.Forms.TextBox();
			this.tbPriority = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cbSeqInfo
			// 
			this.cbSeqInfo.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbSeqInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbSeqInfo.Location = new System.Drawing.Point(120, 220);
			this.cbSeqInfo.Name = "cbSeqInfo";
			this.cbSeqInfo.Size = new System.Drawing.Size(255, 24);
			this.cbSeqInfo.TabIndex = 21;
			this.cbSeqInfo.Tag = "Transport_proc_crypt";
			this.cbSeqInfo.Text = "Использовать нумерацию";
			this.toolTip.SetToolTip(this.cbSeqInfo, "Дополнительный заголовок SequenceInfo");
			// 
			// cbPack
			// 
			this.cbPack.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbPack.Checked = true;
			this.cbPack.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbPack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbPack.Location = new System.Drawing.Point(120, 245);
			this.cbPack.Name = "cbPack";
			this.cbPack.Size = new System.Drawing.Size(255, 21);
			this.cbPack.TabIndex = 23;
			this.cbPack.Tag = "Transport_proc_pack";
			this.cbPack.Text = "Использовать упаковку";
			this.toolTip.SetToolTip(this.cbPack, "Признак упаковки тела СК");
			// 
			// cbCrypt
			// 
			this.cbCrypt.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbCrypt.Checked = true;
			this.cbCrypt.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCrypt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbCrypt.Location = new System.Drawing.Point(120, 270);
			this.cbCrypt.Name = "cbCrypt";
			this.cbCrypt.Size = new System.Drawing.Size(255, 25);
			this.cbCrypt.TabIndex = 24;
			this.cbCrypt.Tag = "Transport_proc_crypt";
			this.cbCrypt.Text = "Использовать шифрование";
			this.toolTip.SetToolTip(this.cbCrypt, "Признак шифрования тела СК");
			// 
			// tbAddressTo
			// 
			this.tbAddressTo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbAddressTo.Location = new System.Drawing.Point(255, 10);
			this.tbAddressTo.Name = "tbAddressTo";
			this.tbAddressTo.Size = new System.Drawing.Size(208, 24);
			this.tbAddressTo.TabIndex = 11;
			this.tbAddressTo.Tag = "Transport_to";
			this.toolTip.SetToolTip(this.tbAddressTo, resources.GetString("tbAddressTo.ToolTip"));
			// 
			// cbAppMsgID
			// 
			this.cbAppMsgID.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbAppMsgID.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbAppMsgID.Location = new System.Drawing.Point(15, 135);
			this.cbAppMsgID.Name = "cbAppMsgID";
			this.cbAppMsgID.Size = new System.Drawing.Size(255, 24);
			this.cbAppMsgID.TabIndex = 18;
			this.cbAppMsgID.Tag = "Transport_appid";
			this.cbAppMsgID.Text = "Прикладной идентификатор";
			this.toolTip.SetToolTip(this.cbAppMsgID, "Признак помещения в заголовок СК прикладного  идентификатора <AppMessageID>");
			// 
			// cbLegacy
			// 
			this.cbLegacy.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbLegacy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbLegacy.Location = new System.Drawing.Point(15, 165);
			this.cbLegacy.Name = "cbLegacy";
			this.cbLegacy.Size = new System.Drawing.Size(255, 24);
			this.cbLegacy.TabIndex = 19;
			this.cbLegacy.Tag = "Transport_fname";
			this.cbLegacy.Text = "Передавать имя файла";
			this.toolTip.SetToolTip(this.cbLegacy, "Признак помещения имени файла ЭС в заголовок служебного конверта");
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(15, 75);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(115, 18);
			this.label18.TabIndex = 22;
			this.label18.Text = "Тип сообщений";
			this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(15, 15);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(183, 18);
			this.label6.TabIndex = 13;
			this.label6.Text = "Адрес получателя (ЦОИ)";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(15, 45);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(188, 18);
			this.label7.TabIndex = 16;
			this.label7.Text = "Адрес отправителя (АРМ)";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbAddressFrom
			// 
			this.tbAddressFrom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbAddressFrom.Location = new System.Drawing.Point(255, 40);
			this.tbAddressFrom.Name = "tbAddressFrom";
			this.tbAddressFrom.Size = new System.Drawing.Size(208, 24);
			this.tbAddressFrom.TabIndex = 12;
			this.tbAddressFrom.Tag = "Transport_from";
			this.toolTip.SetToolTip(this.tbAddressFrom, resources.GetString("tbAddressFrom.ToolTip"));
			// 
			// cbAckRequest
			// 
			this.cbAckRequest.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbAckRequest.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbAckRequest.Location = new System.Drawing.Point(15, 195);
			this.cbAckRequest.Name = "cbAckRequest";
			this.cbAckRequest.Size = new System.Drawing.Size(255, 24);
			this.cbAckRequest.TabIndex = 20;
			this.cbAckRequest.Tag = "Transport_ack";
			this.cbAckRequest.Text = "Запрашивать квитанции";
			this.toolTip.SetToolTip(this.cbAckRequest, resources.GetString("cbAckRequest.ToolTip"));
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 15000;
			this.toolTip.InitialDelay = 500;
			this.toolTip.ReshowDelay = 100;
			// 
			// cbPriority
			// 
			this.cbPriority.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbPriority.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbPriority.Location = new System.Drawing.Point(15, 105);
			this.cbPriority.Name = "cbPriority";
			this.cbPriority.Size = new System.Drawing.Size(310, 24);
			this.cbPriority.TabIndex = 15;
			this.cbPriority.Tag = "Transport_proc_crypt";
			this.cbPriority.Text = "Приоритет сообщений фиксированный";
			this.toolTip.SetToolTip(this.cbPriority, "Вкл - использовать только одно указанное значение\r\nВыкл - 9 - срочный перевод; \r\n" +
        "            8 - несрочный перевод; \r\n            5 - по-умолчанию");
			this.cbPriority.CheckedChanged += new System.EventHandler(this.cbPriority_CheckedChanged);
			// 
			// tbMessageType
			// 
			this.tbMessageType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbMessageType.Location = new System.Drawing.Point(255, 70);
			this.tbMessageType.MaxLength = 1;
			this.tbMessageType.Name = "tbMessageType";
			this.tbMessageType.Size = new System.Drawing.Size(40, 24);
			this.tbMessageType.TabIndex = 14;
			this.tbMessageType.Text = "1";
			this.toolTip.SetToolTip(this.tbMessageType, "1 - платежные; 2 - инфо; 3 - квитанции; 5 - прочие служебные");
			// 
			// tbPriority
			// 
			this.tbPriority.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbPriority.Location = new System.Drawing.Point(340, 105);
			this.tbPriority.MaxLength = 1;
			this.tbPriority.Name = "tbPriority";
			this.tbPriority.Size = new System.Drawing.Size(40, 24);
			this.tbPriority.TabIndex = 17;
			this.tbPriority.Text = "5";
			this.toolTip.SetToolTip(this.tbPriority, "9 - срочный перевод; \r\n8 - несрочный перевод; \r\n5 - по-умолчанию ");
			// 
			// SECfgPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CausesValidation = false;
			this.Controls.Add(this.cbSeqInfo);
			this.Controls.Add(this.cbPack);
			this.Controls.Add(this.cbCrypt);
			this.Controls.Add(this.tbAddressTo);
			this.Controls.Add(this.cbAppMsgID);
			this.Controls.Add(this.cbLegacy);
			this.Controls.Add(this.label18);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.tbAddressFrom);
			this.Controls.Add(this.cbAckRequest);
			this.Controls.Add(this.cbPriority);
			this.Controls.Add(this.tbMessageType);
			this.Controls.Add(this.tbPriority);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinimumSize = new System.Drawing.Size(500, 250);
			this.Name = "SECfgPage";
			this.Size = new System.Drawing.Size(500, 322);
			this.Tag = "";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		// Life
		public SECfgPage() {
			InitializeComponent();
			// The pack, crypt and numbering boxes stay hidden. Their values are fixed instead:
			// numbering off, crypt and pack on.
			this.cbPack.Visible = this.cbCrypt.Visible = this.cbSeqInfo.Visible = false;
			AdaptFontSize();
		}

		/// <summary>
		/// Also called directly from LoadPage. Until then cbPriority starts unchecked while
		/// tbPriority keeps its default Enabled state.
		/// </summary>
		private void cbPriority_CheckedChanged(object sender, System.EventArgs e) {
			tbPriority.Enabled = cbPriority.Checked;
		}

		// ConfigPage
		public override bool LoadPage() {
			// Only the first call fills the controls. Later calls return false so that edits
			// already made on the page are kept.
			if (loadPage) {
				return false;
			}
			loadPage = true;

			// Values are copied as stored. MaxLength 1 on tbMessageType and tbPriority limits
			// typing, not these assignments, so a longer stored value still appears in full.
			this.tbAddressTo.Text = this.gatePrm.envelope.To;
			this.tbAddressFrom.Text = this.gatePrm.envelope.From;
			this.tbMessageType.Text = this.gatePrm.envelope.MessageType;
			this.tbPriority.Text = this.gatePrm.envelope.Priority;
			this.cbPriority.Checked = this.gatePrm.envelope.PriorityFixed;
			// Setting Checked raises CheckedChanged only when the value actually changes. This
			// direct call sets tbPriority.Enabled even when the stored flag equals the box's
			// current state.
			this.cbPriority_CheckedChanged(this.cbPriority, EventArgs.Empty);
			this.cbAppMsgID.Checked = this.gatePrm.envelope.UseAppMsgID;
			this.cbLegacy.Checked = this.gatePrm.envelope.UseLegacyName;
			this.cbAckRequest.Checked = this.gatePrm.envelope.UseAckRequest;
			// The stored UseSequence is not read; the hidden box always shows off, matching what
			// ExitPage writes.
			this.cbSeqInfo.Checked = false;

			// Same fixed values that ExitPage writes, so the hidden boxes never disagree with it.
			this.cbCrypt.Checked = this.cbPack.Checked = true;

			string new_from = string.Empty;
			// A sender address is offered only when the field is empty and Uis is known. For
			// example, Uis "1234" gives "uic:123400".
			if (string.IsNullOrEmpty(this.tbAddressFrom.Text) && !string.IsNullOrEmpty(UarmCfg.ClientInfo.Uis)) {
				new_from = "uic:" + UarmCfg.ClientInfo.Uis + "00";
			}

			// With nothing to offer, the page loads without asking.
			if (string.IsNullOrEmpty(new_from)) return true;

			// The field is filled only on Yes. The value reaches the envelope only in ExitPage, so
			// HasChanges reports it as a change until then.
			if (MessageBox.Show("Поле логического адреса отправителя не заполнено. "
				+ "Заполнить значением <" + new_from + ">?", "Настройка ПП",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					tbAddressFrom.Text = new_from;
			}

			// Returns true whether the prompt was answered Yes or No.
			return true;
		}

		public override bool ExitPage() {
			if (this.gatePrm == null) {
				// With no parameters loaded, a new GatePrm(null) is created so the writes below
				// have a target.
				this.gatePrm = new GatePrm(null);
			}
			this.gatePrm.envelope.To = this.tbAddressTo.Text;
			this.gatePrm.envelope.From = this.tbAddressFrom.Text;
			this.gatePrm.envelope.Priority = this.tbPriority.Text;
			this.gatePrm.envelope.MessageType = this.tbMessageType.Text;
			this.gatePrm.envelope.PriorityFixed = this.cbPriority.Checked;
			if (!this.cbPriority.Checked) {
				this.gatePrm.envelope.Priority = this.tbPriority.Text;
			}
			this.gatePrm.envelope.UseAppMsgID = this.cbAppMsgID.Checked;
			this.gatePrm.envelope.UseLegacyName = this.cbLegacy.Checked;
			this.gatePrm.envelope.UseAckRequest = this.cbAckRequest.Checked;

			// The hidden flags are always written with their fixed values, whatever the hidden
			// boxes hold.
			this.gatePrm.envelope.UseSequence = false;
			this.gatePrm.envelope.UseCrypt = this.gatePrm.envelope.UsePack = true;
			// Nothing is validated, so an empty or non-digit priority or message type is stored
			// exactly as typed.
			return true;
		}

		public override bool HasChanges() {
			// Before LoadPage the controls hold nothing from the envelope, so there is nothing to
			// compare.
			if (!loadPage) {
				return false;
			}

			// As in ExitPage, a missing gatePrm is replaced here. Asking for changes can therefore
			// assign the page's gatePrm as a side effect.
			if (this.gatePrm == null) {
				this.gatePrm = new GatePrm(null);
			}

			// A stored envelope whose hidden flags differ from the fixed values also counts as
			// changed: UseSequence set, or crypt and pack not both true. Saving the page then
			// brings them back to the fixed values.
			if (this.gatePrm.envelope.To != this.tbAddressTo.Text ||
				this.gatePrm.envelope.From != this.tbAddressFrom.Text ||
				this.gatePrm.envelope.Priority != this.tbPriority.Text ||
				this.gatePrm.envelope.MessageType != this.tbMessageType.Text ||
				this.gatePrm.envelope.PriorityFixed != this.cbPriority.Checked ||
				this.gatePrm.envelope.UseAppMsgID != this.cbAppMsgID.Checked ||
				this.gatePrm.envelope.UseLegacyName != this.cbLegacy.Checked ||
				this.gatePrm.envelope.UseAckRequest != this.cbAckRequest.Checked ||
				this.gatePrm.envelope.UseSequence ||
				((this.gatePrm.envelope.UseCrypt != this.gatePrm.envelope.UsePack) ||
				!this.gatePrm.envelope.UsePack)) {
					// Trace of the last clause: crypt true with pack false gives a mismatch and
					// returns true; both false fails the !UsePack test and returns true. Only both
					// true, with UseSequence false and all fields equal, reaches return false.
					return true;
			}
			return false;
		}

		/// <summary>
		/// Fixed title for the page; labelText below gives the shorter label.
		/// </summary>
		public override string PageName {
			get {
				return "Реквизиты служебного конверта";
			}
		}

		public override string labelText {
			get {
				return "Cлужебный конверт";
			}
		}
	} // SECfgPage
}
