/*
 * Modal editor for a UarmCfg.BranchInfo. Load copies an existing object into the fields. The save
 * button validates the input and writes it back into that object, or into a new one when none was
 * passed, then closes with OK. Callers read the result through BI.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using uarm.Cfg;

namespace uarm.Admin
{
    public class BranchInfoDialog : Form
    {
        #region Variables

        private UarmCfg.BranchInfo bi;

        /// <summary>
        /// Stays null when the dialog was opened without an object and then cancelled.
        /// </summary>
        public UarmCfg.BranchInfo BI { get { return bi; } }

        #endregion

        private Button bOK;
        private Button bCancel;
        private TextBox tbUIS;
        private TextBox tbAddrTo;
        private TextBox tbOID;
        private Label label1;
        private Label label2;
        private Label label3;
        private CheckBox cbActive;
        private ErrorProvider error;

        private IContainer components;
        #region Windows Form Designer generated code

        public BranchInfoDialog(UarmCfg.BranchInfo pBi)
        {
            InitializeComponent();
            bi = pBi;
        }

        private void BranchInfoDialog_Load(object sender, EventArgs e)
        {
            if (bi != null)
            {
                tbUIS.Text = bi.Uis;
                tbAddrTo.Text = bi.To;
                tbOID.Text = bi.ToOID;
                cbActive.Checked = bi.IsActive;
            }
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            // The trimmed UIS must be exactly 10 characters, so a 9-character entry is rejected.
            // The untrimmed text is what gets stored.
            if (tbUIS.Text.Trim().Length != 10)
            {
                error.SetError(tbUIS, "Необходимо ввести 10 символов");
                return;
            }

            // Only an empty address is rejected; the OID field may be left empty.
            if (String.IsNullOrEmpty(tbAddrTo.Text))
            {
                error.SetError(tbAddrTo, "Необходимо ввести значение");
                return;
            }

            // An object passed to the constructor is changed in place, so the caller's reference
            // already holds the edits.
            if (bi == null) bi = new UarmCfg.BranchInfo();
            bi.Uis = tbUIS.Text;
            bi.To = tbAddrTo.Text;
            bi.ToOID = tbOID.Text;
            bi.IsActive = cbActive.Checked;

            // Setting DialogResult closes the modal dialog. The cancel button closes with Cancel
            // and leaves the object untouched.
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.tbUIS = new System.Windows.Forms.TextBox();
            this.tbAddrTo = new System.Windows.Forms.TextBox();
            this.tbOID = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbActive = new System.Windows.Forms.CheckBox();
            this.error = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.error)).BeginInit();
            this.SuspendLayout();
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOK.Location = new System.Drawing.Point(174, 139);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(100, 30);
            this.bOK.TabIndex = 4;
            this.bOK.Text = "Сохранить";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCancel.Location = new System.Drawing.Point(280, 139);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(100, 30);
            this.bCancel.TabIndex = 5;
            this.bCancel.Text = "Отмена";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // tbUIS
            // 
            this.tbUIS.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbUIS.Location = new System.Drawing.Point(200, 10);
            this.tbUIS.MaxLength = 10;
            this.tbUIS.Name = "tbUIS";
            this.tbUIS.Size = new System.Drawing.Size(180, 24);
            this.tbUIS.TabIndex = 0;
            // 
            // tbAddrTo
            // 
            this.tbAddrTo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbAddrTo.Location = new System.Drawing.Point(200, 40);
            this.tbAddrTo.MaxLength = 100;
            this.tbAddrTo.Name = "tbAddrTo";
            this.tbAddrTo.Size = new System.Drawing.Size(180, 24);
            this.tbAddrTo.TabIndex = 1;
            // 
            // tbOID
            // 
            this.tbOID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbOID.Location = new System.Drawing.Point(200, 70);
            this.tbOID.MaxLength = 50;
            this.tbOID.Name = "tbOID";
            this.tbOID.Size = new System.Drawing.Size(180, 24);
            this.tbOID.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 18);
            this.label1.TabIndex = 5;
            this.label1.Text = "УИС";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(135, 18);
            this.label2.TabIndex = 6;
            this.label2.Text = "Адрес получателя";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(167, 18);
            this.label3.TabIndex = 7;
            this.label3.Text = "OID ключа получателя";
            // 
            // cbActive
            // 
            this.cbActive.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbActive.Checked = true;
            this.cbActive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbActive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbActive.Location = new System.Drawing.Point(15, 105);
            this.cbActive.Name = "cbActive";
            this.cbActive.Size = new System.Drawing.Size(200, 21);
            this.cbActive.TabIndex = 3;
            this.cbActive.Text = "Признак активности";
            this.cbActive.UseVisualStyleBackColor = true;
            // 
            // error
            // 
            this.error.ContainerControl = this;
            // 
            // BranchInfoDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(392, 181);
            this.Controls.Add(this.cbActive);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbOID);
            this.Controls.Add(this.tbAddrTo);
            this.Controls.Add(this.tbUIS);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BranchInfoDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Информация о филиале";
            this.Load += new System.EventHandler(this.BranchInfoDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.error)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
