/*
 * Binds the signature settings in gatePrm.signatura to the page's controls and back. The
 * constructor builds the designer controls first, then four StringList editors, one per OID list,
 * each docked into its own panel; each list's button opens a StringListEditor dialog. LoadPage
 * fills the controls once and sets the loadPage flag, ExitPage copies every control back, and
 * HasChanges compares the two sides only after that flag is set. The two protection-variant combos
 * map their selected index directly to ZKMethod values in both directions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using uarm.Cfg;
using uarm.Common.UI;
using uarm.Common;

namespace uarm.Admin
{
    /// <summary>
    /// Settings page for the signature tool: certificate OID lists, the protection variants and the
    /// recipient key OID.
    /// </summary>
    public class SignCfgPage : ConfigPage
    {
        private Panel pCheckZK;
        private Panel pCheckKA;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.GroupBox gbZK;
        private System.Windows.Forms.ComboBox cbZKCheck;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cbZKSign;
        private Panel pSignKA;
        private Panel pSignZK;
        private Label label7;
        private TextBox tbSignProfile;
        private Label label8;
        private Label label9;
        private TextBox tbCryptOID;
        private Label labelCryptOID;
        private ComboBox cbBaseOID;
        private Label label1;
        /// <summary>
        /// Set by the first LoadPage and never cleared, so the page is filled from the settings at
        /// most once in its lifetime.
        /// </summary>
        bool loadPage;
        /// <summary>
        /// Four list editors created in code. Each Tag names the setting it stands for.
        /// </summary>
        StringList lstSignZK;
        StringList lstSignKA;
        StringList lstCheckZK;
        StringList lstCheckKA;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // True when called through Dispose rather than a finalizer; only then are the managed
            // components released, while the base call runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pCheckZK = new System.Windows.Forms.Panel();
            this.pCheckKA = new System.Windows.Forms.Panel();
            this.gbZK = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbZKSign = new System.Windows.Forms.ComboBox();
            this.cbZKCheck = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.pSignKA = new System.Windows.Forms.Panel();
            this.pSignZK = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.tbSignProfile = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.tbCryptOID = new System.Windows.Forms.TextBox();
            this.labelCryptOID = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbBaseOID = new System.Windows.Forms.ComboBox();
            this.gbZK.SuspendLayout();
            this.SuspendLayout();
            // 
            // pCheckZK
            // 
            this.pCheckZK.Location = new System.Drawing.Point(10, 165);
            this.pCheckZK.Name = "pCheckZK";
            this.pCheckZK.Size = new System.Drawing.Size(235, 90);
            this.pCheckZK.TabIndex = 2;
            // 
            // pCheckKA
            // 
            this.pCheckKA.Location = new System.Drawing.Point(250, 165);
            this.pCheckKA.Name = "pCheckKA";
            this.pCheckKA.Size = new System.Drawing.Size(235, 90);
            this.pCheckKA.TabIndex = 3;
            // 
            // gbZK
            // 
            this.gbZK.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gbZK.Controls.Add(this.label5);
            this.gbZK.Controls.Add(this.cbZKSign);
            this.gbZK.Controls.Add(this.cbZKCheck);
            this.gbZK.Controls.Add(this.label6);
            this.gbZK.Location = new System.Drawing.Point(5, 260);
            this.gbZK.Name = "gbZK";
            this.gbZK.Size = new System.Drawing.Size(480, 100);
            this.gbZK.TabIndex = 4;
            this.gbZK.TabStop = false;
            this.gbZK.Tag = "Gate_ZK_default";
            this.gbZK.Text = "Вариант защиты ЭС с помощью ЗК";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 35);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 18);
            this.label5.TabIndex = 6;
            this.label5.Text = "АС клиента";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbZKSign
            // 
            this.cbZKSign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbZKSign.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbZKSign.Items.AddRange(new object[] {
            "Вариант 1 - не формировать ЗК",
            "Вариант 2 - ЗК на весь пакет",
            "Вариант 3 - ЗК на каждое ЭС"});
            this.cbZKSign.Location = new System.Drawing.Point(180, 30);
            this.cbZKSign.Name = "cbZKSign";
            this.cbZKSign.Size = new System.Drawing.Size(290, 26);
            this.cbZKSign.TabIndex = 0;
            this.cbZKSign.Tag = "Gate_ZK_Check";
            // 
            // cbZKCheck
            // 
            this.cbZKCheck.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbZKCheck.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbZKCheck.Items.AddRange(new object[] {
            "Вариант 1 - нет ЗК",
            "Вариант 2 - ЗК на весь пакет",
            "Вариант 3 - ЗК на каждое ЭС"});
            this.cbZKCheck.Location = new System.Drawing.Point(180, 60);
            this.cbZKCheck.Name = "cbZKCheck";
            this.cbZKCheck.Size = new System.Drawing.Size(290, 26);
            this.cbZKCheck.TabIndex = 1;
            this.cbZKCheck.Tag = "Gate_ZK_Check";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 65);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(97, 18);
            this.label6.TabIndex = 4;
            this.label6.Text = "Банк России";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pSignKA
            // 
            this.pSignKA.Location = new System.Drawing.Point(250, 40);
            this.pSignKA.Name = "pSignKA";
            this.pSignKA.Size = new System.Drawing.Size(235, 90);
            this.pSignKA.TabIndex = 1;
            // 
            // pSignZK
            // 
            this.pSignZK.Location = new System.Drawing.Point(10, 40);
            this.pSignZK.Name = "pSignZK";
            this.pSignZK.Size = new System.Drawing.Size(235, 90);
            this.pSignZK.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 65);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(183, 18);
            this.label7.TabIndex = 10;
            this.label7.Text = "Имя профиля Сигнатуры";
            this.label7.Visible = false;
            // 
            // tbSignProfile
            // 
            this.tbSignProfile.Location = new System.Drawing.Point(200, 60);
            this.tbSignProfile.Name = "tbSignProfile";
            this.tbSignProfile.Size = new System.Drawing.Size(190, 24);
            this.tbSignProfile.TabIndex = 11;
            this.tbSignProfile.Visible = false;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 15);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(198, 18);
            this.label8.TabIndex = 12;
            this.label8.Text = "OID сертификатов клиента";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 140);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(176, 18);
            this.label9.TabIndex = 12;
            this.label9.Text = "OID сертификатов ЦОИ";
            // 
            // tbCryptOID
            // 
            this.tbCryptOID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbCryptOID.Location = new System.Drawing.Point(190, 370);
            this.tbCryptOID.Name = "tbCryptOID";
            this.tbCryptOID.Size = new System.Drawing.Size(290, 24);
            this.tbCryptOID.TabIndex = 5;
            this.tbCryptOID.Tag = "Sign_oid";
            // 
            // labelCryptOID
            // 
            this.labelCryptOID.AutoSize = true;
            this.labelCryptOID.Location = new System.Drawing.Point(10, 375);
            this.labelCryptOID.Name = "labelCryptOID";
            this.labelCryptOID.Size = new System.Drawing.Size(171, 18);
            this.labelCryptOID.TabIndex = 28;
            this.labelCryptOID.Text = "OID ключа получателя ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 400);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(194, 18);
            this.label1.TabIndex = 29;
            this.label1.Text = "Регламент использования";
            this.label1.Visible = false;
            // 
            // cbBaseOID
            // 
            this.cbBaseOID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBaseOID.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbBaseOID.FormattingEnabled = true;
            this.cbBaseOID.Location = new System.Drawing.Point(295, 397);
            this.cbBaseOID.Name = "cbBaseOID";
            this.cbBaseOID.Size = new System.Drawing.Size(185, 23);
            this.cbBaseOID.TabIndex = 30;
            this.cbBaseOID.Visible = false;
            // 
            // SignCfgPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CausesValidation = false;
            this.Controls.Add(this.cbBaseOID);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbCryptOID);
            this.Controls.Add(this.labelCryptOID);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.pSignZK);
            this.Controls.Add(this.pSignKA);
            this.Controls.Add(this.gbZK);
            this.Controls.Add(this.pCheckZK);
            this.Controls.Add(this.pCheckKA);
            this.Controls.Add(this.tbSignProfile);
            this.Controls.Add(this.label7);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.MinimumSize = new System.Drawing.Size(500, 430);
            this.Name = "SignCfgPage";
            this.Size = new System.Drawing.Size(500, 430);
            this.Tag = "";
            this.gbZK.ResumeLayout(false);
            this.gbZK.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        /// <summary>
        /// InitializeComponent must run first because CreateControls sets combo indexes and adds
        /// lists to panels that it creates; AdaptFontSize runs last, when all controls, including
        /// those made in code, are already on the page.
        /// </summary>
        public SignCfgPage()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            CreateControls();
            AdaptFontSize();

            

        }

        /// <summary>
        /// Each list fills its designer panel, so moving or resizing a panel in the designer moves
        /// its list; the captions tell the ZK and KA lists apart within the sign pair and the check
        /// pair.
        /// </summary>
        private void CreateControls()
        {
            // Index 0 is set before any load, so ExitPage never casts -1 when no saved value is
            // applied.
            cbZKCheck.SelectedIndex = cbZKSign.SelectedIndex = 0;
            
            lstSignZK = new StringList();
            lstSignZK.Dock = DockStyle.Fill;
            lstSignZK.Caption = "ЗК";
            lstSignZK.ButtonClick+=new EventHandler(lstSignZK_ButtonClick);
            // The Tag holds this list's setting name; LoadPage and ExitPage here read and write
            // gatePrm.signatura fields directly rather than using the Tag.
            lstSignZK.Tag = "Sign_sign_zk";
            pSignZK.Controls.Add(lstSignZK);

            lstSignKA = new StringList();
            lstSignKA.Dock = DockStyle.Fill;
            lstSignKA.Caption = "КА";
            lstSignKA.ButtonClick += new EventHandler(lstSignKA_ButtonClick);
            lstSignKA.Tag = "Sign_sign_ka";
            pSignKA.Controls.Add(lstSignKA);

            lstCheckZK = new StringList();
            lstCheckZK.Dock = DockStyle.Fill;
            lstCheckZK.Caption = "ЗК";
            lstCheckZK.ButtonClick += new EventHandler(lstCheckZK_ButtonClick);
            lstCheckZK.Tag = "Sign_check_zk";
            pCheckZK.Controls.Add(lstCheckZK);

            lstCheckKA = new StringList();
            lstCheckKA.Dock = DockStyle.Fill;
            lstCheckKA.Caption = "КА";
            lstCheckKA.ButtonClick += new EventHandler(lstCheckKA_ButtonClick);
            lstCheckKA.Tag = "Sign_check_ka";
            pCheckKA.Controls.Add(lstCheckKA);
        }

        /// <summary>
        /// The list changes only on OK, so cancelling leaves it as it was.
        /// </summary>
        private void lstSignZK_ButtonClick(object sender, EventArgs e)
        {
            StringListEditor sle = new StringListEditor();
            sle.Caption = lstSignZK.Caption;
            sle.Values = lstSignZK.Values;
            if (sle.ShowDialog() == DialogResult.OK)
            {
                lstSignZK.Values = sle.Values;
            }
        }

        /// <summary>
        /// Same flow as the handler above, for the KA signing list: the dialog is given the list's
        /// caption and values, and the list is updated only on OK.
        /// </summary>
        private void lstSignKA_ButtonClick(object sender, EventArgs e)
        {
            StringListEditor sle = new StringListEditor();
            sle.Caption = lstSignKA.Caption;
            sle.Values = lstSignKA.Values;
            if (sle.ShowDialog() == DialogResult.OK)
            {
                lstSignKA.Values = sle.Values;
            }
        }

        /// <summary>
        /// Edits the ZK check list through the same dialog flow; Cancel leaves lstCheckZK
        /// unchanged.
        /// </summary>
        private void lstCheckZK_ButtonClick(object sender, EventArgs e)
        {
            StringListEditor sle = new StringListEditor();
            sle.Caption = lstCheckZK.Caption;
            sle.Values = lstCheckZK.Values;
            if (sle.ShowDialog() == DialogResult.OK)
            {
                lstCheckZK.Values = sle.Values;
            }
        }

        /// <summary>
        /// Edits the KA check list the same way; its values are written to KACheckOIDs by ExitPage.
        /// </summary>
        private void lstCheckKA_ButtonClick(object sender, EventArgs e)
        {
            StringListEditor sle = new StringListEditor();
            sle.Caption = lstCheckKA.Caption;
            sle.Values = lstCheckKA.Values;
            if (sle.ShowDialog() == DialogResult.OK)
            {
                lstCheckKA.Values = sle.Values;
            }
        }
        #region ConfigPage members

        /// <summary>
        /// Copies each stored setting into its control and returns true on the first call. Example:
        /// a stored ZKMethodSign whose integer value is 2 selects the third item, "Вариант 3 - ЗК
        /// на каждое ЭС".
        /// </summary>
        public override bool LoadPage()
        {
            // Loads only once. Later calls return false and do not add the OidConst.ReglamentOID items
            // again.
            if (loadPage)
            {
                return false;
            }


            loadPage = true;


            tbSignProfile.Text = gatePrm.signatura.profileName;

            lstSignZK.strValues = gatePrm.signatura.ZKSignOIDs;
            lstSignKA.strValues = gatePrm.signatura.KASignOIDs;
            lstCheckZK.strValues = gatePrm.signatura.ZKCheckOIDs;
            lstCheckKA.strValues = gatePrm.signatura.KACheckOIDs;
            // The saved method's numeric value is used as an index, so the ZKMethod values must
            // match the order of the combo items.
            cbZKSign.SelectedIndex = (int)gatePrm.signatura.ZKMethodSign;
            // notshow is not an item index. The check combo then keeps its previous selection.
            if (gatePrm.signatura.ZKMethodCheck != ZKMethod.notshow)
            {
                cbZKCheck.SelectedIndex = (int)gatePrm.signatura.ZKMethodCheck;
            }

            tbCryptOID.Text = gatePrm.signatura.CryptOID;

            // The designer adds no items to this combo, so this is the only place it is filled,
            // and its selection can only be set after the items exist.
            cbBaseOID.Items.AddRange(OidConst.ReglamentOID);
            if (!string.IsNullOrEmpty(gatePrm.signatura.ReglamentOID))
            {
                // A saved OID that is not among the items also leaves no selection, so ExitPage
                // would then store an empty string.
                cbBaseOID.SelectedItem = gatePrm.signatura.ReglamentOID;
            }
            else
            {
                // Used when no OID is saved. If this value is not in OidConst.ReglamentOID, the combo
                // keeps no selection and its Text is empty.
                cbBaseOID.SelectedItem = OidConst.REGLAMENT_OID_1;
            }

            return true;
        }

        /// <summary>
        /// Writes every control back into gatePrm.signatura without validation and always returns
        /// true; it does this whether or not LoadPage has run.
        /// </summary>
        public override bool ExitPage()
        {

            gatePrm.signatura.profileName = tbSignProfile.Text;
            gatePrm.signatura.ZKSignOIDs = lstSignZK.strValues;
            gatePrm.signatura.KASignOIDs = lstSignKA.strValues;
            gatePrm.signatura.ZKCheckOIDs = lstCheckZK.strValues;
            gatePrm.signatura.KACheckOIDs = lstCheckKA.strValues;
            // Mirrors the mapping in LoadPage: item index 1 is stored as the ZKMethod whose
            // integer value is 1.
            gatePrm.signatura.ZKMethodSign = (ZKMethod)cbZKSign.SelectedIndex;
            // This overwrites a stored notshow with the shown index, which is 0 by default.
            gatePrm.signatura.ZKMethodCheck = (ZKMethod)cbZKCheck.SelectedIndex;
            gatePrm.signatura.CryptOID = tbCryptOID.Text;
            // Text of the selected item, or an empty string when the combo has no selection.
            gatePrm.signatura.ReglamentOID = cbBaseOID.Text;

            return true;
        }

        /// <summary>
        /// Before the first load the controls hold defaults rather than the settings, so comparing
        /// them would report differences nobody made; false is returned instead.
        /// </summary>
        public override bool HasChanges()
        {
            if (!loadPage)
            {
                return false;
            }


            // The OID lists are compared with '!=' as reference or operator equality. Element-wise
            // equality depends on the type of strValues.
            return
                (gatePrm.signatura.profileName != tbSignProfile.Text) ||
                (gatePrm.signatura.ZKSignOIDs != lstSignZK.strValues) ||
                (gatePrm.signatura.KASignOIDs != lstSignKA.strValues) ||
                (gatePrm.signatura.ZKCheckOIDs != lstCheckZK.strValues) ||
                (gatePrm.signatura.KACheckOIDs != lstCheckKA.strValues) ||
                ((int)gatePrm.signatura.ZKMethodSign != cbZKSign.SelectedIndex) ||
                ((int)gatePrm.signatura.ZKMethodCheck != cbZKCheck.SelectedIndex) ||
                (gatePrm.signatura.CryptOID != this.tbCryptOID.Text) ||
                (gatePrm.signatura.ReglamentOID != cbBaseOID.Text) ; 

        }

        #endregion

        /// <summary>
        /// Both names are fixed strings and do not depend on the loaded settings.
        /// </summary>
        public override string PageName
        {
            get { return "Настройки, связанные с использованием СКАД Сигнатура"; }
        }

        public override string labelText
        {
            get { return "СКАД Сигнатура"; }
        }
    }
}
