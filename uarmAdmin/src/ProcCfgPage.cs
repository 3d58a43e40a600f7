/*
 * Edits one gateway's settings, held in gatePrm.pointInterface, through a WinForms page. LoadPage
 * copies the stored values into the controls once, then runs both interface combo handlers to fill
 * the resource boxes from the field set that matches each chosen interface type. ExitPage writes
 * the controls back, and HasChanges compares them with the stored values, reporting nothing until
 * LoadPage has run. The resource boxes are read-only and change only through code or through a
 * shared SourceEditDialog, which keeps the last edited Uri in each box's Tag. The mode buttons
 * switch between groups that overlap on the page, and the SSL checkbox rewrites amqp schemes in
 * the client boxes and marks missing credentials with the ErrorProvider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using obveza.Tools;
using obveza.Transport;
using uarm.Cfg;
using uarm.Admin.Properties;

namespace uarm.Admin
{
	/// <summary>
	/// One instance edits one gatePrm. Nothing in this class clears _loadPage, so a second LoadPage
	/// on the same instance does nothing.
	/// </summary>
	public class ProcCfgPage : ConfigPage
	{
		/// <summary>
		/// A single dialog serves every "..." button. ShowEditSourceDialog sets its interface type
		/// and its URI before each ShowDialog, so nothing from the previous box carries over.
		/// </summary>
		private readonly SourceEditDialog _editSourceDialog = new SourceEditDialog();

		/// <summary>
		/// Keys are InterfaceType values and become each combo's SelectedValue; values are the
		/// display strings. LoadPage also looks up these strings to find the index to select. Being
		/// static, the maps are shared by every page instance.
		/// </summary>
		static readonly IReadOnlyDictionary<InterfaceType, string> _clientInterfaceTypeCollection = UarmCfg.ClientInterfaceTypeCollection;
		static readonly IReadOnlyDictionary<InterfaceType, string> _coiInterfaceTypeCollection = UarmCfg.CoiInterfaceTypeCollection;

		#region Windows Form Designer generated code
		private ToolTip toolTip;
		private TextBox tbFromClient;
		private Label label2;
		private GroupBox gbFromClient;
		private Button bFromClient;
		private Button bToClient;
		private TextBox tbToClient;
		private Label label3;
		private Button bToCOI;
		private TextBox tbToCOI;
		private Label label1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Marks the resource boxes and the SSL user and password boxes; an empty error string
		/// removes a mark.
		/// </summary>
		private ErrorProvider error;
		private Label lName;
		private GroupBox gbFromCOI;
		private Button bFromCOI;
		private TextBox tbFromCOI;
		private Label label4;
		private CheckBox cbSndActive;
		private CheckBox cbRcvActive;
		private GroupBox gbError;
		private Button bErrResource;
		private TextBox tbErr;
		private Label label6;
		private GroupBox gbErrorMsg;
		private Button bMsgResource;
		private TextBox tbMsgErr;
		private Label label7;
		private CheckBox cbErrorMsg;
		private ComboBox cbInterfaceCOI;
		private ComboBox cbInterfaceClient;
		private NumericUpDown nudInterval;
		private ComboBox cbSplitOutVars;
		private CheckBox cbSplitOut;
		private CheckBox cbOverwriteOut;
		private CheckBox cbSplitRcv;
		private CheckBox cbOverwriteRcv;
		private CheckBox cbUseDIME;
		private Button bInfo;
		private Button bErrMsg;
		private Button bSndRcv;
		private GroupBox gbInfo;
		private Button bInfoResource;
		private TextBox tbInfo;
		private Label label10;
		private CheckBox cbSplitFrom;
		private Button bPerformed;
		private TextBox tbPerformed;
		private Label label11;
		private Label clientSslPasswordLabel;
		private TextBox clientSslPasswordTextBox;
		private GroupBox clientConnectionConfigGroupBox;
		private CheckBox sslEnableCheckBox;
		private Label clientSslUserLabel;
		private TextBox clientSslUserTextBox;
		/// <summary>
		/// Set by the first LoadPage. It keeps HasChanges at false before that and makes later
		/// LoadPage calls return false.
		/// </summary>
		private bool _loadPage;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				// toolTip and error were created with this container, so disposing it disposes
				// them as well.
				components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Label label;
			System.Windows.Forms.Label label8;
			System.Windows.Forms.Label label9;
			System.Windows.Forms.Label label5;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcCfgPage));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tbFromClient = new System.Windows.Forms.TextBox();
			this.tbToClient = new System.Windows.Forms.TextBox();
			this.tbToCOI = new System.Windows.Forms.TextBox();
			this.tbFromCOI = new System.Windows.Forms.TextBox();
			this.tbErr = new System.Windows.Forms.TextBox();
			this.tbMsgErr = new System.Windows.Forms.TextBox();
			this.cbOverwriteOut = new System.Windows.Forms.CheckBox();
			this.cbOverwriteRcv = new System.Windows.Forms.CheckBox();
			this.bSndRcv = new System.Windows.Forms.Button();
			this.bErrMsg = new System.Windows.Forms.Button();
			this.tbInfo = new System.Windows.Forms.TextBox();
			this.bInfo = new System.Windows.Forms.Button();
			this.tbPerformed = new System.Windows.Forms.TextBox();
			this.cbUseDIME = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.gbFromClient = new System.Windows.Forms.GroupBox();
			this.bPerformed = new System.Windows.Forms.Button();
			this.label11 = new System.Windows.Forms.Label();
			this.cbSplitOutVars = new System.Windows.Forms.ComboBox();
			this.cbSplitOut = new System.Windows.Forms.CheckBox();
			this.bToCOI = new System.Windows.Forms.Button();
			this.cbSndActive = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.bFromClient = new System.Windows.Forms.Button();
			this.bToClient = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.error = new System.Windows.Forms.ErrorProvider(this.components);
			this.lName = new System.Windows.Forms.Label();
			this.gbFromCOI = new System.Windows.Forms.GroupBox();
			this.cbSplitFrom = new System.Windows.Forms.CheckBox();
			this.cbSplitRcv = new System.Windows.Forms.CheckBox();
			this.cbRcvActive = new System.Windows.Forms.CheckBox();
			this.bFromCOI = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.gbError = new System.Windows.Forms.GroupBox();
			this.bErrResource = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.gbErrorMsg = new System.Windows.Forms.GroupBox();
			this.bMsgResource = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.cbErrorMsg = new System.Windows.Forms.CheckBox();
			this.cbInterfaceClient = new System.Windows.Forms.ComboBox();
			this.cbInterfaceCOI = new System.Windows.Forms.ComboBox();
			this.nudInterval = new System.Windows.Forms.NumericUpDown();
			this.gbInfo = new System.Windows.Forms.GroupBox();
			this.bInfoResource = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.clientConnectionConfigGroupBox = new System.Windows.Forms.GroupBox();
			this.clientSslPasswordLabel = new System.Windows.Forms.Label();
			this.clientSslPasswordTextBox = new System.Windows.Forms.TextBox();
			this.sslEnableCheckBox = new System.Windows.Forms.CheckBox();
			this.clientSslUserLabel = new System.Windows.Forms.Label();
			this.clientSslUserTextBox = new System.Windows.Forms.TextBox();
			label = new System.Windows.Forms.Label();
			label8 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			this.gbFromClient.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.error)).BeginInit();
			this.gbFromCOI.SuspendLayout();
			this.gbError.SuspendLayout();
			this.gbErrorMsg.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudInterval)).BeginInit();
			this.gbInfo.SuspendLayout();
			this.clientConnectionConfigGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// label
			// 
			label.AutoSize = true;
			label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			label.Location = new System.Drawing.Point(15, 15);
			label.Name = "label";
			label.Size = new System.Drawing.Size(32, 15);
			label.TabIndex = 0;
			label.Text = "Имя";
			// 
			// label8
			// 
			label8.AutoSize = true;
			label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			label8.Location = new System.Drawing.Point(15, 50);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(153, 15);
			label8.TabIndex = 1;
			label8.Text = "Интерфейс с АС клиента";
			// 
			// label9
			// 
			label9.AutoSize = true;
			label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			label9.Location = new System.Drawing.Point(15, 80);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(114, 15);
			label9.TabIndex = 2;
			label9.Text = "Интерфейс с ЦОИ";
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			label5.Location = new System.Drawing.Point(15, 115);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(139, 15);
			label5.TabIndex = 3;
			label5.Text = "Интервал опроса (сек)";
			// 
			// tbFromClient
			// 
			this.tbFromClient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFromClient.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbFromClient.Location = new System.Drawing.Point(210, 45);
			this.tbFromClient.Name = "tbFromClient";
			this.tbFromClient.ReadOnly = true;
			this.tbFromClient.Size = new System.Drawing.Size(321, 21);
			this.tbFromClient.TabIndex = 0;
			this.toolTip.SetToolTip(this.tbFromClient, "Ресурс из которых ПП забирает сообщения от АС клиента");
			// 
			// tbToClient
			// 
			this.tbToClient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbToClient.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbToClient.Location = new System.Drawing.Point(210, 75);
			this.tbToClient.Name = "tbToClient";
			this.tbToClient.ReadOnly = true;
			this.tbToClient.Size = new System.Drawing.Size(321, 21);
			this.tbToClient.TabIndex = 5;
			this.toolTip.SetToolTip(this.tbToClient, "Ресурс, куда выгружаются сообщения для АС клиента");
			// 
			// tbToCOI
			// 
			this.tbToCOI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbToCOI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbToCOI.Location = new System.Drawing.Point(210, 102);
			this.tbToCOI.Name = "tbToCOI";
			this.tbToCOI.ReadOnly = true;
			this.tbToCOI.Size = new System.Drawing.Size(321, 21);
			this.tbToCOI.TabIndex = 4;
			this.toolTip.SetToolTip(this.tbToCOI, "Ресурс, куда выгружаются сообщения для ЦОИ");
			// 
			// tbFromCOI
			// 
			this.tbFromCOI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFromCOI.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbFromCOI.Location = new System.Drawing.Point(210, 45);
			this.tbFromCOI.Name = "tbFromCOI";
			this.tbFromCOI.ReadOnly = true;
			this.tbFromCOI.Size = new System.Drawing.Size(321, 21);
			this.tbFromCOI.TabIndex = 2;
			this.toolTip.SetToolTip(this.tbFromCOI, "Ресурс, из которого ПП забирает сообщения от ЦОИ");
			// 
			// tbErr
			// 
			this.tbErr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbErr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbErr.Location = new System.Drawing.Point(170, 25);
			this.tbErr.Name = "tbErr";
			this.tbErr.ReadOnly = true;
			this.tbErr.Size = new System.Drawing.Size(361, 21);
			this.tbErr.TabIndex = 1;
			this.toolTip.SetToolTip(this.tbErr, "Ресурс для забракованных сообщений");
			// 
			// tbMsgErr
			// 
			this.tbMsgErr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbMsgErr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbMsgErr.Location = new System.Drawing.Point(170, 25);
			this.tbMsgErr.Name = "tbMsgErr";
			this.tbMsgErr.ReadOnly = true;
			this.tbMsgErr.Size = new System.Drawing.Size(361, 21);
			this.tbMsgErr.TabIndex = 2;
			this.toolTip.SetToolTip(this.tbMsgErr, "Ресурс для сообщений об ошибках контроля");
			// 
			// cbOverwriteOut
			// 
			this.cbOverwriteOut.AutoSize = true;
			this.cbOverwriteOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbOverwriteOut.Location = new System.Drawing.Point(15, 129);
			this.cbOverwriteOut.Name = "cbOverwriteOut";
			this.cbOverwriteOut.Size = new System.Drawing.Size(123, 19);
			this.cbOverwriteOut.TabIndex = 6;
			this.cbOverwriteOut.Text = "Перезаписывать";
			this.toolTip.SetToolTip(this.cbOverwriteOut, "Перезаписывать файлы с одинаковыми именами");
			this.cbOverwriteOut.UseVisualStyleBackColor = true;
			// 
			// cbOverwriteRcv
			// 
			this.cbOverwriteRcv.AutoSize = true;
			this.cbOverwriteRcv.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbOverwriteRcv.Location = new System.Drawing.Point(15, 110);
			this.cbOverwriteRcv.Name = "cbOverwriteRcv";
			this.cbOverwriteRcv.Size = new System.Drawing.Size(123, 19);
			this.cbOverwriteRcv.TabIndex = 7;
			this.cbOverwriteRcv.Text = "Перезаписывать";
			this.toolTip.SetToolTip(this.cbOverwriteRcv, "Перезаписывать файлы с одинаковыми именами");
			this.cbOverwriteRcv.UseVisualStyleBackColor = true;
			// 
			// bSndRcv
			// 
			this.bSndRcv.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bSndRcv.Image = ((System.Drawing.Image)(resources.GetObject("bSndRcv.Image")));
			this.bSndRcv.Location = new System.Drawing.Point(20, 145);
			this.bSndRcv.Name = "bSndRcv";
			this.bSndRcv.Size = new System.Drawing.Size(35, 30);
			this.bSndRcv.TabIndex = 16;
			this.toolTip.SetToolTip(this.bSndRcv, "Отправка/получение");
			this.bSndRcv.UseVisualStyleBackColor = true;
			this.bSndRcv.Click += new System.EventHandler(this.bMode_Click);
			// 
			// bErrMsg
			// 
			this.bErrMsg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bErrMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.bErrMsg.Location = new System.Drawing.Point(60, 145);
			this.bErrMsg.Name = "bErrMsg";
			this.bErrMsg.Size = new System.Drawing.Size(35, 30);
			this.bErrMsg.TabIndex = 17;
			this.bErrMsg.Text = "!";
			this.toolTip.SetToolTip(this.bErrMsg, "Забракованные и оповещения");
			this.bErrMsg.UseVisualStyleBackColor = true;
			this.bErrMsg.Click += new System.EventHandler(this.bMode_Click);
			// 
			// tbInfo
			// 
			this.tbInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbInfo.Location = new System.Drawing.Point(170, 25);
			this.tbInfo.Name = "tbInfo";
			this.tbInfo.ReadOnly = true;
			this.tbInfo.Size = new System.Drawing.Size(361, 21);
			this.tbInfo.TabIndex = 1;
			this.toolTip.SetToolTip(this.tbInfo, "Ресурс для информационных сообщений");
			// 
			// bInfo
			// 
			this.bInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.bInfo.Location = new System.Drawing.Point(100, 145);
			this.bInfo.Name = "bInfo";
			this.bInfo.Size = new System.Drawing.Size(35, 30);
			this.bInfo.TabIndex = 16;
			this.bInfo.Text = "i";
			this.toolTip.SetToolTip(this.bInfo, "Инфо");
			this.bInfo.UseVisualStyleBackColor = true;
			this.bInfo.Click += new System.EventHandler(this.bMode_Click);
			// 
			// tbPerformed
			// 
			this.tbPerformed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbPerformed.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbPerformed.Location = new System.Drawing.Point(210, 74);
			this.tbPerformed.Name = "tbPerformed";
			this.tbPerformed.ReadOnly = true;
			this.tbPerformed.Size = new System.Drawing.Size(321, 21);
			this.tbPerformed.TabIndex = 2;
			this.toolTip.SetToolTip(this.tbPerformed, "Ресурс, куда выгружаются сообщения для ЦОИ");
			// 
			// cbUseDIME
			// 
			this.cbUseDIME.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbUseDIME.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbUseDIME.Location = new System.Drawing.Point(300, 105);
			this.cbUseDIME.Name = "cbUseDIME";
			this.cbUseDIME.Size = new System.Drawing.Size(342, 40);
			this.cbUseDIME.TabIndex = 3;
			this.cbUseDIME.Text = "Передавать имя файла в конверте DIME";
			this.cbUseDIME.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(10, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(97, 15);
			this.label2.TabIndex = 7;
			this.label2.Text = "Входной ресурс";
			// 
			// gbFromClient
			// 
			this.gbFromClient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbFromClient.BackColor = System.Drawing.SystemColors.ControlLight;
			this.gbFromClient.Controls.Add(this.bPerformed);
			this.gbFromClient.Controls.Add(this.tbPerformed);
			this.gbFromClient.Controls.Add(this.label11);
			this.gbFromClient.Controls.Add(this.cbSplitOutVars);
			this.gbFromClient.Controls.Add(this.cbSplitOut);
			this.gbFromClient.Controls.Add(this.cbOverwriteOut);
			this.gbFromClient.Controls.Add(this.bToCOI);
			this.gbFromClient.Controls.Add(this.cbSndActive);
			this.gbFromClient.Controls.Add(this.tbToCOI);
			this.gbFromClient.Controls.Add(this.label1);
			this.gbFromClient.Controls.Add(this.bFromClient);
			this.gbFromClient.Controls.Add(this.tbFromClient);
			this.gbFromClient.Controls.Add(this.label2);
			this.gbFromClient.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbFromClient.Location = new System.Drawing.Point(10, 190);
			this.gbFromClient.Name = "gbFromClient";
			this.gbFromClient.Size = new System.Drawing.Size(628, 183);
			this.gbFromClient.TabIndex = 4;
			this.gbFromClient.TabStop = false;
			this.gbFromClient.Text = "Исходящие от АС клиента";
			// 
			// bPerformed
			// 
			this.bPerformed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPerformed.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bPerformed.Location = new System.Drawing.Point(536, 73);
			this.bPerformed.Name = "bPerformed";
			this.bPerformed.Size = new System.Drawing.Size(30, 25);
			this.bPerformed.TabIndex = 3;
			this.bPerformed.Text = "...";
			this.bPerformed.UseVisualStyleBackColor = true;
			this.bPerformed.Click += new System.EventHandler(this.bResource_Click);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(10, 79);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(167, 15);
			this.label11.TabIndex = 8;
			this.label11.Text = "Каталог для обработанных";
			// 
			// cbSplitOutVars
			// 
			this.cbSplitOutVars.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbSplitOutVars.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSplitOutVars.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbSplitOutVars.FormattingEnabled = true;
			this.cbSplitOutVars.Items.AddRange(new object[] {
            "по составителю (EDAuthor)",
            "по адресу получателя (To)"});
			this.cbSplitOutVars.Location = new System.Drawing.Point(210, 151);
			this.cbSplitOutVars.Name = "cbSplitOutVars";
			this.cbSplitOutVars.Size = new System.Drawing.Size(302, 23);
			this.cbSplitOutVars.TabIndex = 8;
			// 
			// cbSplitOut
			// 
			this.cbSplitOut.AutoSize = true;
			this.cbSplitOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbSplitOut.Location = new System.Drawing.Point(15, 152);
			this.cbSplitOut.Name = "cbSplitOut";
			this.cbSplitOut.Size = new System.Drawing.Size(166, 19);
			this.cbSplitOut.TabIndex = 7;
			this.cbSplitOut.Text = "Создавать подкаталоги ";
			this.cbSplitOut.UseVisualStyleBackColor = true;
			this.cbSplitOut.CheckedChanged += new System.EventHandler(this.cbSplitOut_CheckedChanged);
			// 
			// bToCOI
			// 
			this.bToCOI.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bToCOI.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bToCOI.Location = new System.Drawing.Point(536, 101);
			this.bToCOI.Name = "bToCOI";
			this.bToCOI.Size = new System.Drawing.Size(30, 25);
			this.bToCOI.TabIndex = 5;
			this.bToCOI.Text = "...";
			this.bToCOI.UseVisualStyleBackColor = true;
			this.bToCOI.Click += new System.EventHandler(this.bResource_Click);
			// 
			// cbSndActive
			// 
			this.cbSndActive.AutoSize = true;
			this.cbSndActive.Checked = true;
			this.cbSndActive.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbSndActive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbSndActive.Location = new System.Drawing.Point(15, 20);
			this.cbSndActive.Name = "cbSndActive";
			this.cbSndActive.Size = new System.Drawing.Size(128, 19);
			this.cbSndActive.TabIndex = 0;
			this.cbSndActive.Text = "Разрешить запуск";
			this.cbSndActive.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 107);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(106, 15);
			this.label1.TabIndex = 0;
			this.label1.Text = "Выходной ресурс";
			// 
			// bFromClient
			// 
			this.bFromClient.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bFromClient.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bFromClient.Location = new System.Drawing.Point(536, 45);
			this.bFromClient.Name = "bFromClient";
			this.bFromClient.Size = new System.Drawing.Size(30, 25);
			this.bFromClient.TabIndex = 1;
			this.bFromClient.Text = "...";
			this.bFromClient.UseVisualStyleBackColor = true;
			this.bFromClient.Click += new System.EventHandler(this.bResource_Click);
			// 
			// bToClient
			// 
			this.bToClient.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bToClient.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bToClient.Location = new System.Drawing.Point(536, 74);
			this.bToClient.Name = "bToClient";
			this.bToClient.Size = new System.Drawing.Size(30, 25);
			this.bToClient.TabIndex = 6;
			this.bToClient.Text = "...";
			this.bToClient.UseVisualStyleBackColor = true;
			this.bToClient.Click += new System.EventHandler(this.bResource_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(10, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(106, 15);
			this.label3.TabIndex = 4;
			this.label3.Text = "Выходной ресурс";
			// 
			// error
			// 
			this.error.ContainerControl = this;
			// 
			// lName
			// 
			this.lName.AutoSize = true;
			this.lName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lName.Location = new System.Drawing.Point(55, 15);
			this.lName.Name = "lName";
			this.lName.Size = new System.Drawing.Size(0, 15);
			this.lName.TabIndex = 15;
			// 
			// gbFromCOI
			// 
			this.gbFromCOI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbFromCOI.BackColor = System.Drawing.SystemColors.ControlLight;
			this.gbFromCOI.Controls.Add(this.cbSplitFrom);
			this.gbFromCOI.Controls.Add(this.cbSplitRcv);
			this.gbFromCOI.Controls.Add(this.cbOverwriteRcv);
			this.gbFromCOI.Controls.Add(this.bToClient);
			this.gbFromCOI.Controls.Add(this.cbRcvActive);
			this.gbFromCOI.Controls.Add(this.tbToClient);
			this.gbFromCOI.Controls.Add(this.label3);
			this.gbFromCOI.Controls.Add(this.bFromCOI);
			this.gbFromCOI.Controls.Add(this.tbFromCOI);
			this.gbFromCOI.Controls.Add(this.label4);
			this.gbFromCOI.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbFromCOI.Location = new System.Drawing.Point(10, 379);
			this.gbFromCOI.Name = "gbFromCOI";
			this.gbFromCOI.Size = new System.Drawing.Size(628, 190);
			this.gbFromCOI.TabIndex = 5;
			this.gbFromCOI.TabStop = false;
			this.gbFromCOI.Text = "Входящие для АС клиента";
			// 
			// cbSplitFrom
			// 
			this.cbSplitFrom.AutoSize = true;
			this.cbSplitFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbSplitFrom.Location = new System.Drawing.Point(15, 135);
			this.cbSplitFrom.Name = "cbSplitFrom";
			this.cbSplitFrom.Size = new System.Drawing.Size(289, 19);
			this.cbSplitFrom.TabIndex = 8;
			this.cbSplitFrom.Text = "Создавать подкаталоги по адресу From из СК";
			this.cbSplitFrom.UseVisualStyleBackColor = true;
			// 
			// cbSplitRcv
			// 
			this.cbSplitRcv.AutoSize = true;
			this.cbSplitRcv.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbSplitRcv.Location = new System.Drawing.Point(15, 160);
			this.cbSplitRcv.Name = "cbSplitRcv";
			this.cbSplitRcv.Size = new System.Drawing.Size(248, 19);
			this.cbSplitRcv.TabIndex = 9;
			this.cbSplitRcv.Text = "Создавать подкаталоги по EDReceiver";
			this.cbSplitRcv.UseVisualStyleBackColor = true;
			// 
			// cbRcvActive
			// 
			this.cbRcvActive.AutoSize = true;
			this.cbRcvActive.Checked = true;
			this.cbRcvActive.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbRcvActive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbRcvActive.Location = new System.Drawing.Point(15, 20);
			this.cbRcvActive.Name = "cbRcvActive";
			this.cbRcvActive.Size = new System.Drawing.Size(128, 19);
			this.cbRcvActive.TabIndex = 0;
			this.cbRcvActive.Text = "Разрешить запуск";
			this.cbRcvActive.UseVisualStyleBackColor = true;
			// 
			// bFromCOI
			// 
			this.bFromCOI.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bFromCOI.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bFromCOI.Location = new System.Drawing.Point(536, 45);
			this.bFromCOI.Name = "bFromCOI";
			this.bFromCOI.Size = new System.Drawing.Size(30, 25);
			this.bFromCOI.TabIndex = 3;
			this.bFromCOI.Text = "...";
			this.bFromCOI.UseVisualStyleBackColor = true;
			this.bFromCOI.Click += new System.EventHandler(this.bResource_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(10, 50);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(97, 15);
			this.label4.TabIndex = 1;
			this.label4.Text = "Входной ресурс";
			// 
			// gbError
			// 
			this.gbError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbError.BackColor = System.Drawing.SystemColors.ControlLight;
			this.gbError.Controls.Add(this.bErrResource);
			this.gbError.Controls.Add(this.tbErr);
			this.gbError.Controls.Add(this.label6);
			this.gbError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbError.Location = new System.Drawing.Point(10, 190);
			this.gbError.Name = "gbError";
			this.gbError.Size = new System.Drawing.Size(628, 60);
			this.gbError.TabIndex = 6;
			this.gbError.TabStop = false;
			this.gbError.Text = "Забракованные";
			// 
			// bErrResource
			// 
			this.bErrResource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bErrResource.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bErrResource.Location = new System.Drawing.Point(536, 25);
			this.bErrResource.Name = "bErrResource";
			this.bErrResource.Size = new System.Drawing.Size(30, 25);
			this.bErrResource.TabIndex = 2;
			this.bErrResource.Text = "...";
			this.bErrResource.UseVisualStyleBackColor = true;
			this.bErrResource.Click += new System.EventHandler(this.bResource_Click);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(10, 30);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(46, 15);
			this.label6.TabIndex = 0;
			this.label6.Text = "Ресурс";
			// 
			// gbErrorMsg
			// 
			this.gbErrorMsg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbErrorMsg.BackColor = System.Drawing.SystemColors.ControlLight;
			this.gbErrorMsg.Controls.Add(this.bMsgResource);
			this.gbErrorMsg.Controls.Add(this.tbMsgErr);
			this.gbErrorMsg.Controls.Add(this.label7);
			this.gbErrorMsg.Controls.Add(this.cbErrorMsg);
			this.gbErrorMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbErrorMsg.Location = new System.Drawing.Point(10, 265);
			this.gbErrorMsg.Name = "gbErrorMsg";
			this.gbErrorMsg.Size = new System.Drawing.Size(628, 60);
			this.gbErrorMsg.TabIndex = 7;
			this.gbErrorMsg.TabStop = false;
			// 
			// bMsgResource
			// 
			this.bMsgResource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bMsgResource.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bMsgResource.Location = new System.Drawing.Point(536, 25);
			this.bMsgResource.Name = "bMsgResource";
			this.bMsgResource.Size = new System.Drawing.Size(30, 25);
			this.bMsgResource.TabIndex = 3;
			this.bMsgResource.Text = "...";
			this.bMsgResource.UseVisualStyleBackColor = true;
			this.bMsgResource.Click += new System.EventHandler(this.bResource_Click);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(10, 30);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(46, 15);
			this.label7.TabIndex = 1;
			this.label7.Text = "Ресурс";
			// 
			// cbErrorMsg
			// 
			this.cbErrorMsg.AutoSize = true;
			this.cbErrorMsg.BackColor = System.Drawing.SystemColors.ControlLight;
			this.cbErrorMsg.Checked = true;
			this.cbErrorMsg.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbErrorMsg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbErrorMsg.Location = new System.Drawing.Point(15, 0);
			this.cbErrorMsg.Name = "cbErrorMsg";
			this.cbErrorMsg.Size = new System.Drawing.Size(216, 19);
			this.cbErrorMsg.TabIndex = 0;
			this.cbErrorMsg.Text = "Сообщения об ошибках контроля";
			this.cbErrorMsg.UseVisualStyleBackColor = false;
			// 
			// cbInterfaceClient
			// 
			this.cbInterfaceClient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbInterfaceClient.DisplayMember = "Value";
			this.cbInterfaceClient.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbInterfaceClient.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbInterfaceClient.FormattingEnabled = true;
			this.cbInterfaceClient.Location = new System.Drawing.Point(220, 45);
			this.cbInterfaceClient.Name = "cbInterfaceClient";
			this.cbInterfaceClient.Size = new System.Drawing.Size(406, 23);
			this.cbInterfaceClient.TabIndex = 0;
			this.cbInterfaceClient.ValueMember = "Key";
			// 
			// cbInterfaceCOI
			// 
			this.cbInterfaceCOI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbInterfaceCOI.DisplayMember = "Value";
			this.cbInterfaceCOI.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbInterfaceCOI.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbInterfaceCOI.FormattingEnabled = true;
			this.cbInterfaceCOI.Location = new System.Drawing.Point(220, 75);
			this.cbInterfaceCOI.Name = "cbInterfaceCOI";
			this.cbInterfaceCOI.Size = new System.Drawing.Size(406, 23);
			this.cbInterfaceCOI.TabIndex = 1;
			this.cbInterfaceCOI.ValueMember = "Key";
			// 
			// nudInterval
			// 
			this.nudInterval.Location = new System.Drawing.Point(220, 110);
			this.nudInterval.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudInterval.Name = "nudInterval";
			this.nudInterval.Size = new System.Drawing.Size(70, 21);
			this.nudInterval.TabIndex = 2;
			this.nudInterval.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// gbInfo
			// 
			this.gbInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbInfo.BackColor = System.Drawing.SystemColors.ControlLight;
			this.gbInfo.Controls.Add(this.bInfoResource);
			this.gbInfo.Controls.Add(this.tbInfo);
			this.gbInfo.Controls.Add(this.label10);
			this.gbInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbInfo.Location = new System.Drawing.Point(10, 190);
			this.gbInfo.Name = "gbInfo";
			this.gbInfo.Size = new System.Drawing.Size(628, 60);
			this.gbInfo.TabIndex = 18;
			this.gbInfo.TabStop = false;
			this.gbInfo.Text = "Информационные";
			// 
			// bInfoResource
			// 
			this.bInfoResource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bInfoResource.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bInfoResource.Location = new System.Drawing.Point(536, 25);
			this.bInfoResource.Name = "bInfoResource";
			this.bInfoResource.Size = new System.Drawing.Size(30, 25);
			this.bInfoResource.TabIndex = 2;
			this.bInfoResource.Text = "...";
			this.bInfoResource.UseVisualStyleBackColor = true;
			this.bInfoResource.Click += new System.EventHandler(this.bResource_Click);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(10, 30);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(46, 15);
			this.label10.TabIndex = 0;
			this.label10.Text = "Ресурс";
			// 
			// clientConnectionConfigGroupBox
			// 
			this.clientConnectionConfigGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.clientConnectionConfigGroupBox.BackColor = System.Drawing.SystemColors.ControlLight;
			this.clientConnectionConfigGroupBox.Controls.Add(this.clientSslPasswordLabel);
			this.clientConnectionConfigGroupBox.Controls.Add(this.clientSslPasswordTextBox);
			this.clientConnectionConfigGroupBox.Controls.Add(this.sslEnableCheckBox);
			this.clientConnectionConfigGroupBox.Controls.Add(this.clientSslUserLabel);
			this.clientConnectionConfigGroupBox.Controls.Add(this.clientSslUserTextBox);
			this.clientConnectionConfigGroupBox.Enabled = false;
			this.clientConnectionConfigGroupBox.Location = new System.Drawing.Point(10, 575);
			this.clientConnectionConfigGroupBox.Name = "clientConnectionConfigGroupBox";
			this.clientConnectionConfigGroupBox.Size = new System.Drawing.Size(628, 117);
			this.clientConnectionConfigGroupBox.TabIndex = 22;
			this.clientConnectionConfigGroupBox.TabStop = false;
			this.clientConnectionConfigGroupBox.Text = "Подключение к АС клиента";
			// 
			// clientSslPasswordLabel
			// 
			this.clientSslPasswordLabel.AutoSize = true;
			this.clientSslPasswordLabel.Location = new System.Drawing.Point(15, 84);
			this.clientSslPasswordLabel.Name = "clientSslPasswordLabel";
			this.clientSslPasswordLabel.Size = new System.Drawing.Size(51, 15);
			this.clientSslPasswordLabel.TabIndex = 26;
			this.clientSslPasswordLabel.Text = "Пароль";
			// 
			// clientSslPasswordTextBox
			// 
			this.clientSslPasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.clientSslPasswordTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.clientSslPasswordTextBox.Enabled = false;
			this.clientSslPasswordTextBox.Location = new System.Drawing.Point(210, 82);
			this.clientSslPasswordTextBox.Name = "clientSslPasswordTextBox";
			this.clientSslPasswordTextBox.PasswordChar = '*';
			this.clientSslPasswordTextBox.Size = new System.Drawing.Size(356, 21);
			this.clientSslPasswordTextBox.TabIndex = 25;
			this.clientSslPasswordTextBox.TextChanged += new System.EventHandler(this.UserCredentials_TextChanged);
			// 
			// sslEnableCheckBox
			// 
			this.sslEnableCheckBox.Location = new System.Drawing.Point(17, 25);
			this.sslEnableCheckBox.Name = "sslEnableCheckBox";
			this.sslEnableCheckBox.Size = new System.Drawing.Size(138, 24);
			this.sslEnableCheckBox.TabIndex = 22;
			this.sslEnableCheckBox.Text = "Использовать SSL";
			this.sslEnableCheckBox.UseVisualStyleBackColor = true;
			this.sslEnableCheckBox.CheckedChanged += new System.EventHandler(this.SslEnableCheckBox_CheckedChanged);
			// 
			// clientSslUserLabel
			// 
			this.clientSslUserLabel.AutoSize = true;
			this.clientSslUserLabel.Location = new System.Drawing.Point(15, 57);
			this.clientSslUserLabel.Name = "clientSslUserLabel";
			this.clientSslUserLabel.Size = new System.Drawing.Size(118, 15);
			this.clientSslUserLabel.TabIndex = 24;
			this.clientSslUserLabel.Text = "Имя пользователя";
			// 
			// clientSslUserTextBox
			// 
			this.clientSslUserTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.clientSslUserTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.clientSslUserTextBox.Enabled = false;
			this.clientSslUserTextBox.Location = new System.Drawing.Point(210, 55);
			this.clientSslUserTextBox.Name = "clientSslUserTextBox";
			this.clientSslUserTextBox.Size = new System.Drawing.Size(356, 21);
			this.clientSslUserTextBox.TabIndex = 23;
			this.clientSslUserTextBox.TextChanged += new System.EventHandler(this.UserCredentials_TextChanged);
			// 
			// ProcCfgPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.clientConnectionConfigGroupBox);
			this.Controls.Add(this.gbFromClient);
			this.Controls.Add(this.bInfo);
			this.Controls.Add(this.bErrMsg);
			this.Controls.Add(this.bSndRcv);
			this.Controls.Add(this.cbUseDIME);
			this.Controls.Add(this.nudInterval);
			this.Controls.Add(label5);
			this.Controls.Add(label9);
			this.Controls.Add(label8);
			this.Controls.Add(this.cbInterfaceCOI);
			this.Controls.Add(this.cbInterfaceClient);
			this.Controls.Add(this.gbFromCOI);
			this.Controls.Add(this.lName);
			this.Controls.Add(label);
			this.Controls.Add(this.gbInfo);
			this.Controls.Add(this.gbErrorMsg);
			this.Controls.Add(this.gbError);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinimumSize = new System.Drawing.Size(530, 570);
			this.Name = "ProcCfgPage";
			this.Size = new System.Drawing.Size(653, 790);
			this.Tag = "Process_default";
			this.gbFromClient.ResumeLayout(false);
			this.gbFromClient.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.error)).EndInit();
			this.gbFromCOI.ResumeLayout(false);
			this.gbFromCOI.PerformLayout();
			this.gbError.ResumeLayout(false);
			this.gbError.PerformLayout();
			this.gbErrorMsg.ResumeLayout(false);
			this.gbErrorMsg.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudInterval)).EndInit();
			this.gbInfo.ResumeLayout(false);
			this.gbInfo.PerformLayout();
			this.clientConnectionConfigGroupBox.ResumeLayout(false);
			this.clientConnectionConfigGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion

		/// <summary>
		/// Both combo handlers read gatePrm, so they must not run until a parameter object is in
		/// place; LoadPage calls them itself.
		/// </summary>
		public ProcCfgPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			AdaptFontSize();

			cbInterfaceClient.Items.Clear();
			// DataSource replaces the designer items. DisplayMember Value and ValueMember Key bind
			// to the dictionary pairs, so SelectedValue is the InterfaceType.
			cbInterfaceClient.DataSource = new BindingSource(_clientInterfaceTypeCollection, null);
			// The handlers are attached after binding, so they do not fire before gatePrm is
			// available.
			cbInterfaceClient.SelectedIndexChanged += cbInterfaceClient_SelectedIndexChanged;
			cbInterfaceCOI.Items.Clear();
			cbInterfaceCOI.DataSource = new BindingSource(_coiInterfaceTypeCollection, null);
			cbInterfaceCOI.SelectedIndexChanged += cbInterfaceCOI_SelectedIndexChanged;
		}


		/// <summary>
		/// Shared Click handler for every "..." button; the sender picks both the box to edit and
		/// the interface type the dialog uses. Both casts run before the sender tests, so both
		/// combos must hold a selection even for bPerformed, which uses neither value.
		/// </summary>
		private void bResource_Click(object sender, EventArgs e)
		{
			InterfaceType clientInterface = (InterfaceType)cbInterfaceClient.SelectedValue;
			InterfaceType coiInterface = (InterfaceType)cbInterfaceCOI.SelectedValue;

			// This branch has no return, but each later test compares against a different button,
			// so no second dialog opens.
			if (sender == bFromClient)
			{
				ShowEditSourceDialog(tbFromClient, clientInterface);
			}

			if (sender == bToCOI)
			{
				ShowEditSourceDialog(tbToCOI, coiInterface);
				return;
			}

			if (sender == bFromCOI)
			{
				ShowEditSourceDialog(tbFromCOI, coiInterface);
				return;
			}

			if (sender == bPerformed)
			{
				// The processed-files folder is always a file path, whatever interfaces are
				// chosen.
				ShowEditSourceDialog(tbPerformed, InterfaceType.it_files);
				return;
			}

			if (sender == bToClient)
			{
				ShowEditSourceDialog(tbToClient, clientInterface);
				return;
			}

			// The rejected, error-message and info resources follow the client interface, which is
			// also the field set that cbInterfaceClient_SelectedIndexChanged loads them from.
			if (sender == bErrResource)
			{
				ShowEditSourceDialog(tbErr, clientInterface);
				return;
			}

			if (sender == bMsgResource)
			{
				ShowEditSourceDialog(tbMsgErr, clientInterface);
				return;
			}

			if (sender == bInfoResource)
			{
				ShowEditSourceDialog(tbInfo, clientInterface);
				return;
			}
		}
	
		private void ShowEditSourceDialog(TextBox sourceTextBox, InterfaceType gateInterfaceType)
		{
			// Any earlier mark on this box is removed before editing, even if the dialog is then
			// cancelled.
			error.SetError(sourceTextBox, "");
			Uri uri = null;

			// Tag holds the Uri from the last dialog edit and is used while the text still matches
			// it. Other text is parsed, so an unparsable string yields a null
			// uri.
			if (sourceTextBox.Tag is Uri tagUri && tagUri.OriginalString == sourceTextBox.Text)
				uri = tagUri;
			else
				Uri.TryCreate(sourceTextBox.Text, UriKind.RelativeOrAbsolute, out uri);

			// Only AMQP passes the SSL flag, so the dialog can pick the amqp or amqps scheme.
			if (gateInterfaceType == InterfaceType.it_amqp)			
				_editSourceDialog.SetSourceInterfaceType(gateInterfaceType, sslEnableCheckBox.Checked);
			else			
				_editSourceDialog.SetSourceInterfaceType(gateInterfaceType);
			
			// uri may be null here when the text does not parse; the dialog receives it as it is.
			_editSourceDialog.ParseUriToUi(uri);

			// Modal; control returns only after the user closes the dialog.
			DialogResult res = _editSourceDialog.ShowDialog();

			// On cancel the previous text and Tag stay as they were. Only the error mark is
			// cleared.
			if (res == DialogResult.Cancel)
				return;

			Uri uriResult = _editSourceDialog.GetUriOrDefault();
			// A null result from the dialog empties the box and also clears Tag.
			sourceTextBox.Text = uriResult?.OriginalString ?? string.Empty;
			// Keeping the Uri object lets the next edit of this box reuse it without parsing the
			// text again.
			sourceTextBox.Tag = uriResult;
		}

		/// <summary>
		/// Fills the five client boxes from the stored field set for the selected type, overwriting
		/// whatever they showed. Edits made under another type are lost unless ExitPage stored them
		/// first. For example, switching files, then queues, then files again shows the stored
		/// CliDir, not the value just chosen in the dialog.
		/// </summary>
		private void cbInterfaceClient_SelectedIndexChanged(Object sender, EventArgs e)
		{
			InterfaceType interfaceClientType;
			var value = cbInterfaceClient.SelectedValue;
			// SelectedValue is not an InterfaceType while the binding is being set up in the
			// constructor, so the handler ignores those calls.
			if (value is InterfaceType type)
				interfaceClientType = type;
			else
				return;

			// The SSL group is disabled first and enabled again only in the AMQP branch, so any
			// other type leaves it disabled.
			clientConnectionConfigGroupBox.Enabled = false;

			// There is no default branch, so a type outside these three leaves the boxes showing
			// their previous text.
			switch (interfaceClientType)
			{
				case InterfaceType.it_files:
					tbFromClient.Text = gatePrm.pointInterface.CliDir;
					tbToClient.Text = gatePrm.pointInterface.RcvDir;
					tbErr.Text = gatePrm.pointInterface.ErrDir;
					tbMsgErr.Text = gatePrm.pointInterface.MsgErrDir;
					tbInfo.Text = gatePrm.pointInterface.InfoDir;
					break;

				case InterfaceType.it_queues:
					tbFromClient.Text = gatePrm.pointInterface.CliQueue;
					tbToClient.Text = gatePrm.pointInterface.RcvQueue;
					tbErr.Text = gatePrm.pointInterface.ErrQueue;
					tbMsgErr.Text = gatePrm.pointInterface.MsgErrQueue;
					tbInfo.Text = gatePrm.pointInterface.InfoQueue;
					break;

				case InterfaceType.it_amqp:
					tbFromClient.Text = gatePrm.pointInterface.AmqpFromClientQueue;
					tbToClient.Text = gatePrm.pointInterface.AmqpToClientQueue;
					tbErr.Text = gatePrm.pointInterface.AmqpErrorQueue;
					tbMsgErr.Text = gatePrm.pointInterface.AmqpErrorMessageQueue;
					tbInfo.Text = gatePrm.pointInterface.AmqpInfoQueue;
					// Setting Checked may raise SslEnableCheckBox_CheckedChanged. That handler
					// rewrites the queue schemes in the boxes filled just above and rechecks the
					// credentials.
					sslEnableCheckBox.Checked = gatePrm.pointInterface.IsAmqpSslEnabled;
					// Setting these texts raises UserCredentials_TextChanged. The credentials are
					// therefore checked again with the loaded values, after the CheckedChanged
					// check that saw the old ones.
					clientSslUserTextBox.Text = gatePrm.pointInterface.AmqpClientSslUserName;
					clientSslPasswordTextBox.Text = gatePrm.pointInterface.AmqpClientSslPassword;
					clientConnectionConfigGroupBox.Enabled = true;
					break;
			}

			// The receiving-side folder options apply only to the file interface.
			var isFileInterface = interfaceClientType == InterfaceType.it_files;
			cbOverwriteRcv.Enabled = isFileInterface;
			cbSplitFrom.Enabled = isFileInterface;
			cbSplitRcv.Enabled = isFileInterface;

			var isNetQueueInterface = interfaceClientType == InterfaceType.it_queues
				|| interfaceClientType == InterfaceType.it_amqp;
			// DIME applies only to network queue transports, both plain queues and AMQP.
			cbUseDIME.Enabled = isNetQueueInterface;
		}


		/// <summary>
		/// Fills the two COI boxes for the selected COI type. Unlike the client handler, mq and
		/// http take computed addresses from SvkParameters rather than stored fields. Types without
		/// a case keep the previous text.
		/// </summary>
		private void cbInterfaceCOI_SelectedIndexChanged(Object sender, EventArgs e)
		{
			InterfaceType interfaceCoiType;
			var value = cbInterfaceCOI.SelectedValue;
			if (value is InterfaceType type)
				interfaceCoiType = type;
			else
				return;

			switch (interfaceCoiType)
			{
				case InterfaceType.it_files:
					tbToCOI.Text = gatePrm.pointInterface.OutDir;
					tbFromCOI.Text = gatePrm.pointInterface.IncDir;
					break;

				case InterfaceType.it_mq:
					tbToCOI.Text = gatePrm.SvkParameters.mqAdrTo();
					tbFromCOI.Text = gatePrm.SvkParameters.mqAdrFrom();
					break;

				case InterfaceType.it_http:
					tbToCOI.Text = gatePrm.SvkParameters.httpAdrTo();
					tbFromCOI.Text = gatePrm.SvkParameters.httpAdrFrom();
					break;
			}

			var isFileInterface = interfaceCoiType == InterfaceType.it_files;
			// For mq and http the COI addresses come from SvkParameters, so the browse buttons and
			// folder options are disabled.
			bToCOI.Enabled = isFileInterface;
			bFromCOI.Enabled = isFileInterface;
			cbOverwriteOut.Enabled = isFileInterface;
			cbSplitOut.Enabled = isFileInterface;
			cbSplitOutVars.Enabled = isFileInterface;
		}


		#region Page IO Methods

		/// <summary>
		/// Unlike ExitPage and HasChanges, this method does not create a missing gatePrm, so one
		/// must be set before the first call.
		/// </summary>
		public override bool LoadPage()
		{
			// The page loads once per instance, and later calls return false. HasChanges reports
			// nothing until this flag is set, so unloaded controls are never compared.
			if (_loadPage)
				return false;

			_loadPage = true;

			lName.Text = gatePrm.Name;
			// Selection goes by display text, so each InterfaceType must map to a distinct string
			// in its collection; the indexer throws KeyNotFoundException if the stored type has no
			// entry.
			cbInterfaceClient.SelectedIndex = cbInterfaceClient.FindStringExact(_clientInterfaceTypeCollection[gatePrm.pointInterface.interfaceClient]);
			// SelectedIndexChanged fires only when the index actually changes. The handlers are
			// therefore also called directly below, so the boxes are filled even when the stored
			// type is already the selected one.
			cbInterfaceCOI.SelectedIndex = cbInterfaceCOI.FindStringExact(_coiInterfaceTypeCollection[gatePrm.pointInterface.interfaceCOI]);

			// Параметры для клиента
			cbInterfaceClient_SelectedIndexChanged(cbInterfaceClient, EventArgs.Empty);

			// Параметры для ЦОИ
			cbInterfaceCOI_SelectedIndexChanged(cbInterfaceCOI, EventArgs.Empty);

			// Интервал
			nudInterval.Maximum = Math.Max(nudInterval.Maximum, gatePrm.pointInterface.Interval);
			// NumericUpDown.Value throws outside Minimum..Maximum, so Maximum is raised first. A
			// stored 300 gives Maximum 300 and Value 300. A stored 5 shows 10, which then differs
			// from the stored 5 in HasChanges.
			nudInterval.Value = Math.Max(gatePrm.pointInterface.Interval, nudInterval.Minimum);
			
			// Использовать DIME
			cbUseDIME.Checked = gatePrm.pointInterface.useDIME;

			// Параметры для ошибочных сообщений
			cbSndActive.Checked = gatePrm.pointInterface.SndActive;
			cbRcvActive.Checked = gatePrm.pointInterface.RcvActive;
			cbErrorMsg.Checked = gatePrm.pointInterface.MakeErrMsg;

			// Для выкладки в каталоги ЦОИ
			cbOverwriteOut.Checked = gatePrm.pointInterface.OutOverwrite;
			// The two split flags are folded into one checkbox plus a choice. Index 0 is by
			// EDAuthor and index 1 is by To; ExitPage and HasChanges use the same order.
			cbSplitOut.Checked = gatePrm.pointInterface.OutSplitAuthor || gatePrm.pointInterface.OutSplitTo;
			// When both split flags are stored true, the author option wins: index 0.
			if (cbSplitOut.Checked)
				cbSplitOutVars.SelectedIndex = (gatePrm.pointInterface.OutSplitAuthor) ? 0 : 1;
			// This runs after the COI handler, so the split choice ends up enabled exactly when
			// splitting is checked.
			cbSplitOutVars.Enabled = cbSplitOut.Checked;

			// Параметры для выгрузки для клиента
			cbOverwriteRcv.Checked = gatePrm.pointInterface.RcvOverwrite;
			cbSplitRcv.Checked = gatePrm.pointInterface.RcvSplitReceiver;
			cbSplitFrom.Checked = gatePrm.pointInterface.RcvSplitFrom;

			if (!string.IsNullOrEmpty(gatePrm.Name))
			{
				// A default processed-files folder is derived from the gateway name only when none
				// is stored. An unnamed gateway leaves tbPerformed untouched.
				if (string.IsNullOrEmpty(gatePrm.pointInterface.SndDir))
					gatePrm.pointInterface.setDefaultSndDir(gatePrm.Name);
				
				tbPerformed.Text = gatePrm.pointInterface.SndDir;
			}

			// This opens the page on the send/receive view. It passes a null EventArgs, which
			// bMode_Click never reads.
			bMode_Click(bSndRcv, null);
			// true tells the caller that this call did the load.
			return true;
		}		


		/// <summary>
		/// Copies every control into gatePrm and always returns true; no value is validated here.
		/// Both combo casts need a selection.
		/// </summary>
		public override bool ExitPage()
		{
			// A missing parameter object is replaced with a fresh one, so the writes below always
			// have a target.
			if (gatePrm == null)
				gatePrm = new UarmCfg.GatePrm(null);

			// Written without regard to whether LoadPage filled tbPerformed, so an unnamed gateway
			// with an empty box stores an empty SndDir.
			gatePrm.pointInterface.SndDir = tbPerformed.Text;
			// The switch below reads this freshly stored value, so it saves the field set of the
			// current selection.
			gatePrm.pointInterface.interfaceClient = (InterfaceType)cbInterfaceClient.SelectedValue;
			gatePrm.pointInterface.interfaceCOI = (InterfaceType)cbInterfaceCOI.SelectedValue;
			gatePrm.pointInterface.Interval = (int)nudInterval.Value;
			gatePrm.pointInterface.useDIME = cbUseDIME.Checked;
			gatePrm.pointInterface.SndActive = cbSndActive.Checked;
			gatePrm.pointInterface.RcvActive = cbRcvActive.Checked;
			gatePrm.pointInterface.MakeErrMsg = cbErrorMsg.Checked;

			// Only the field set for the chosen client interface is written. Values of the other
			// interface types keep what they held, so switching back restores them.
			switch (gatePrm.pointInterface.interfaceClient)
			{
				case InterfaceType.it_files:
					gatePrm.pointInterface.CliDir = tbFromClient.Text;
					gatePrm.pointInterface.RcvDir = tbToClient.Text;
					gatePrm.pointInterface.ErrDir = tbErr.Text;
					gatePrm.pointInterface.MsgErrDir = tbMsgErr.Text;
					gatePrm.pointInterface.InfoDir = tbInfo.Text;
					break;

				case InterfaceType.it_queues:
					gatePrm.pointInterface.CliQueue = tbFromClient.Text;
					gatePrm.pointInterface.RcvQueue = tbToClient.Text;
					gatePrm.pointInterface.ErrQueue = tbErr.Text;
					gatePrm.pointInterface.MsgErrQueue = tbMsgErr.Text;
					gatePrm.pointInterface.InfoQueue = tbInfo.Text;
					break;

				case InterfaceType.it_amqp:
					gatePrm.pointInterface.AmqpFromClientQueue = tbFromClient.Text;
					gatePrm.pointInterface.AmqpToClientQueue = tbToClient.Text;
					gatePrm.pointInterface.AmqpErrorQueue = tbErr.Text;
					gatePrm.pointInterface.AmqpErrorMessageQueue = tbMsgErr.Text;
					gatePrm.pointInterface.AmqpInfoQueue = tbInfo.Text;
					gatePrm.pointInterface.AmqpClientSslUserName = clientSslUserTextBox.Text;
					gatePrm.pointInterface.AmqpClientSslPassword = clientSslPasswordTextBox.Text;
					gatePrm.pointInterface.IsAmqpSslEnabled = sslEnableCheckBox.Checked;
					break;
			}

			// The COI folders are saved only for the file interface. For mq and http the boxes
			// show addresses built from SvkParameters, which this page never writes.
			if ((InterfaceType)cbInterfaceCOI.SelectedValue == InterfaceType.it_files)
			{
				gatePrm.pointInterface.OutDir = tbToCOI.Text;
				gatePrm.pointInterface.IncDir = tbFromCOI.Text;
			}

			// Stored whatever the COI interface, although the checkbox is disabled for non-file
			// types.
			gatePrm.pointInterface.OutOverwrite = cbOverwriteOut.Checked;

			// Exactly one of OutSplitAuthor and OutSplitTo is set when splitting is on, and both
			// are cleared when it is off.
			if (cbSplitOut.Checked)
			{
				gatePrm.pointInterface.OutSplitAuthor = (cbSplitOutVars.SelectedIndex == 0);
				gatePrm.pointInterface.OutSplitTo = (cbSplitOutVars.SelectedIndex == 1);
			}
			else
				gatePrm.pointInterface.OutSplitAuthor = gatePrm.pointInterface.OutSplitTo = false;

			gatePrm.pointInterface.RcvOverwrite = cbOverwriteRcv.Checked;
			gatePrm.pointInterface.RcvSplitReceiver = cbSplitRcv.Checked;
			gatePrm.pointInterface.RcvSplitFrom = cbSplitFrom.Checked;

			return true;
		}


		/// <summary>
		/// Reports whether saving would change the stored values, by comparing each control with
		/// its field. It creates an empty gatePrm when none exists, as ExitPage does.
		/// </summary>
		public override bool HasChanges()
		{
			if (!_loadPage)
				return false;

			if (gatePrm == null)
				gatePrm = new UarmCfg.GatePrm(null);

			// The non-bitwise || stops at the first difference. The final result combines the
			// group flags with |, so every group is still evaluated.
			bool changes = gatePrm.pointInterface.interfaceClient != (InterfaceType)cbInterfaceClient.SelectedValue
						|| gatePrm.pointInterface.interfaceCOI != (InterfaceType)cbInterfaceCOI.SelectedValue 
						|| gatePrm.pointInterface.Interval != (int)nudInterval.Value
						|| gatePrm.pointInterface.useDIME != cbUseDIME.Checked
						|| gatePrm.pointInterface.SndActive != cbSndActive.Checked
						|| gatePrm.pointInterface.RcvActive != cbRcvActive.Checked
						|| gatePrm.pointInterface.MakeErrMsg != cbErrorMsg.Checked
						|| gatePrm.pointInterface.OutOverwrite != cbOverwriteOut.Checked
						|| gatePrm.pointInterface.RcvOverwrite != cbOverwriteRcv.Checked
						|| gatePrm.pointInterface.RcvSplitReceiver != cbSplitRcv.Checked
						|| gatePrm.pointInterface.RcvSplitFrom != cbSplitFrom.Checked
						|| gatePrm.pointInterface.SndDir != tbPerformed.Text;

			// Comparing the stored set keeps the check on the fields the boxes were loaded from,
			// as long as the interface type is unchanged.
			bool changeClient = false;
			// The comparison follows the stored client interface, not the selected one. An
			// interface change is already caught by the first test above.
			switch (gatePrm.pointInterface.interfaceClient)
			{
				case InterfaceType.it_files:
					changeClient = gatePrm.pointInterface.CliDir != tbFromClient.Text
								|| gatePrm.pointInterface.RcvDir != tbToClient.Text
								|| gatePrm.pointInterface.ErrDir != tbErr.Text
								|| gatePrm.pointInterface.MsgErrDir != tbMsgErr.Text
								|| gatePrm.pointInterface.InfoDir != tbInfo.Text;
					break;

				case InterfaceType.it_queues:
					changeClient = gatePrm.pointInterface.CliQueue != tbFromClient.Text
								|| gatePrm.pointInterface.RcvQueue != tbToClient.Text
								|| gatePrm.pointInterface.ErrQueue != tbErr.Text
								|| gatePrm.pointInterface.MsgErrQueue != tbMsgErr.Text
								|| gatePrm.pointInterface.InfoQueue != tbInfo.Text;
					break;

				case InterfaceType.it_amqp:
					// A stored null string against an empty box counts as a difference for both
					// the != tests and the Equals tests, because TextBox.Text is an empty string,
					// not null.
					changeClient = gatePrm.pointInterface.AmqpFromClientQueue != tbFromClient.Text
								|| gatePrm.pointInterface.AmqpToClientQueue != tbToClient.Text
								|| gatePrm.pointInterface.AmqpErrorQueue != tbErr.Text
								|| gatePrm.pointInterface.AmqpErrorMessageQueue != tbMsgErr.Text
								|| gatePrm.pointInterface.AmqpInfoQueue != tbInfo.Text
								|| !clientSslUserTextBox.Text.Equals(gatePrm.pointInterface.AmqpClientSslUserName)
								|| !clientSslPasswordTextBox.Text.Equals(gatePrm.pointInterface.AmqpClientSslPassword)
								|| gatePrm.pointInterface.IsAmqpSslEnabled != sslEnableCheckBox.Checked;
					break;
			}

			bool changeCOI = false;
			// This follows the selected COI type, the same condition ExitPage uses to decide
			// whether to save the folders.
			if ((InterfaceType)cbInterfaceCOI.SelectedValue == InterfaceType.it_files)
			{
				changeCOI = gatePrm.pointInterface.OutDir != tbToCOI.Text 
						|| gatePrm.pointInterface.IncDir != tbFromCOI.Text;
			}

			bool changeOut = false;
			if (cbSplitOut.Checked)
			{
				// With index 1 chosen and stored OutSplitAuthor true and OutSplitTo false, both
				// tests differ and a change is reported.
				changeOut = gatePrm.pointInterface.OutSplitAuthor != (cbSplitOutVars.SelectedIndex == 0) 
						|| gatePrm.pointInterface.OutSplitTo != (cbSplitOutVars.SelectedIndex == 1);
			}
			else
				changeOut =  gatePrm.pointInterface.OutSplitAuthor != gatePrm.pointInterface.OutSplitTo;

			// Each operand is already computed, so | and || give the same result here; | only
			// avoids short-circuiting.
			return changes | changeClient | changeCOI | changeOut;
		}

		#endregion

		/// <summary>
		/// Fixed caption, the same for every gateway.
		/// </summary>
		public override string PageName
		{
			get { return "Настройки шлюза"; }
		}



		public override string labelText
		{
			get { return "Шлюз"; }
		}

		/// <summary>
		/// Enables or disables the other controls in the error-message group to follow the
		/// checkbox. The sender test skips the checkbox itself so that it stays usable.
		/// </summary>
		private void cbErrorMsg_CheckedChanged(object sender, EventArgs e)
		{
			foreach(Control dest in gbErrorMsg.Controls)
			{
				if (dest != sender)
					dest.Enabled = cbErrorMsg.Checked;
			}
		}

		private void cbSplitOut_CheckedChanged(object sender, EventArgs e)
		{
			cbSplitOutVars.Enabled = cbSplitOut.Checked;
			// Turning splitting on with nothing chosen selects the first option, so ExitPage never
			// saves both split flags as false while splitting is checked.
			if (cbSplitOutVars.Enabled && cbSplitOutVars.SelectedIndex == -1)
				cbSplitOutVars.SelectedIndex = 0;
		}

		/// <summary>
		/// Switches which groups are visible. LoadPage calls it with bSndRcv to set the starting
		/// view.
		/// </summary>
		private void bMode_Click(object sender, EventArgs e)
		{
			// All mode buttons are reset before the sender is highlighted, so exactly one appears
			// pressed.
			bErrMsg.BackColor = bInfo.BackColor = bSndRcv.BackColor = Color.FromKnownColor(KnownColor.ControlLight);
			((Button)sender).BackColor = Color.FromKnownColor(KnownColor.ControlDark);
			bool mode_SndRcv = (sender == bSndRcv);
			gbFromClient.Visible = mode_SndRcv;
			gbFromCOI.Visible = mode_SndRcv;
			// Visibility is tied to the send/receive view, while Enabled is set separately by the
			// client interface handler.
			clientConnectionConfigGroupBox.Visible = mode_SndRcv;						
			// The error and info groups share location 10,190 with gbFromClient. Visibility keeps
			// only one set shown at a time.
			gbError.Visible = gbErrorMsg.Visible = (sender == bErrMsg);
			gbInfo.Visible = (sender == bInfo);
		}

		/// <summary>
		/// Order: enable the credential boxes, mark any that are empty, then rewrite the schemes in
		/// the five client boxes.
		/// </summary>
		private void SslEnableCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			clientSslUserTextBox.Enabled = sslEnableCheckBox.Checked;
			clientSslPasswordTextBox.Enabled = sslEnableCheckBox.Checked;
			CheckUserCredentials();
			// Schemes are rewritten even for non-AMQP text. The replacement only matches amqp
			// prefixes, so other text is left as it is.
			UpdateAmqpClientQueuesScheme();
		}

		/// <summary>
		/// Only the five client boxes are rewritten; the COI boxes and tbPerformed are left alone.
		/// </summary>
		private void UpdateAmqpClientQueuesScheme()
		{
			tbFromClient.Text = UpdateAmqpUriScheme(tbFromClient.Text);
			tbToClient.Text = UpdateAmqpUriScheme(tbToClient.Text);
			tbErr.Text = UpdateAmqpUriScheme(tbErr.Text);
			tbMsgErr.Text = UpdateAmqpUriScheme(tbMsgErr.Text);
			tbInfo.Text = UpdateAmqpUriScheme(tbInfo.Text);
		}

		private string UpdateAmqpUriScheme(string uri)
		{
			return sslEnableCheckBox.Checked 
				? uri.Replace("amqp://", "amqps://")
				: uri.Replace("amqps://", "amqp://");			
		}

		/// <summary>
		/// Both boxes are checked whenever either box changes or SSL is toggled.
		/// </summary>
		private void CheckUserCredentials()
		{
			CheckCredentialTextBox(clientSslUserTextBox, Resources.SvkUserNotDefined);
			CheckCredentialTextBox(clientSslPasswordTextBox, Resources.SvkPasswordNotDefined);
		}

		private void CheckCredentialTextBox(TextBox textBox, string errorText)
		{
			error.SetError(textBox, string.Empty);
			// The error is cleared first, so turning SSL off removes any earlier
			// missing-credential mark.
			if (sslEnableCheckBox.Checked && string.IsNullOrEmpty(textBox.Text))			
				error.SetError(textBox, errorText);			
		}
		
		/// <summary>
		/// Shared by the user box and the password box.
		/// </summary>
		private void UserCredentials_TextChanged(object sender, EventArgs e)
		{
			CheckUserCredentials();
		}
	}
}
