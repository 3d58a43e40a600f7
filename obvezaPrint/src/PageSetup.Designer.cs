using System;
using obveza.Tools;


namespace obveza.Print
{
	public partial class PageSetup : System.Windows.Forms.Form, IFormsMethods
    {
        // статич. для -> A - переменные
        private static PageSetup pageSetup;
        // диалог выбора шрифта
        private readonly System.Windows.Forms.FontDialog fd1;

		#region Windows Form Designer generated code
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lReportName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox cbMirror;
        private System.Windows.Forms.Label lPageSize;
        private System.Windows.Forms.RadioButton rbPort;
		   private System.Windows.Forms.RadioButton rbLand;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.PictureBox pbPort;
        private System.Windows.Forms.PictureBox pbLand;
        /// <summary>
        /// Required designer 
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ComboBox cbPageFormat;
        private System.Windows.Forms.NumericUpDown udTop;
        private System.Windows.Forms.NumericUpDown udBottom;
        private System.Windows.Forms.NumericUpDown udLeft;
        private System.Windows.Forms.NumericUpDown udRight;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label lFont;
        private System.Windows.Forms.Button bFont;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button bReset;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Дизайн формы
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSetup));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lReportName = new System.Windows.Forms.Label();
			this.cbPageFormat = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.udTop = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.udBottom = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.udLeft = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.udRight = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.cbMirror = new System.Windows.Forms.CheckBox();
			this.lPageSize = new System.Windows.Forms.Label();
			this.rbPort = new System.Windows.Forms.RadioButton();
			this.rbLand = new System.Windows.Forms.RadioButton();
			this.pbPort = new System.Windows.Forms.PictureBox();
			this.label11 = new System.Windows.Forms.Label();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.pbLand = new System.Windows.Forms.PictureBox();
			this.label12 = new System.Windows.Forms.Label();
			this.lFont = new System.Windows.Forms.Label();
			this.bFont = new System.Windows.Forms.Button();
			this.label13 = new System.Windows.Forms.Label();
			this.bReset = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.udTop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udBottom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLand)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// lReportName
			// 
			resources.ApplyResources(this.lReportName, "lReportName");
			this.lReportName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lReportName.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lReportName.Name = "lReportName";
			// 
			// cbPageFormat
			// 
			resources.ApplyResources(this.cbPageFormat, "cbPageFormat");
			this.cbPageFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPageFormat.Items.AddRange(new object[] {
            resources.GetString("cbPageFormat.Items"),
            resources.GetString("cbPageFormat.Items1")});
			this.cbPageFormat.Name = "cbPageFormat";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label4.Name = "label4";
			// 
			// udTop
			// 
			resources.ApplyResources(this.udTop, "udTop");
			this.udTop.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.udTop.Name = "udTop";
			this.udTop.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// udBottom
			// 
			resources.ApplyResources(this.udBottom, "udBottom");
			this.udBottom.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.udBottom.Name = "udBottom";
			this.udBottom.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// udLeft
			// 
			resources.ApplyResources(this.udLeft, "udLeft");
			this.udLeft.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.udLeft.Name = "udLeft";
			this.udLeft.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// udRight
			// 
			resources.ApplyResources(this.udRight, "udRight");
			this.udRight.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.udRight.Name = "udRight";
			this.udRight.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label10.Name = "label10";
			// 
			// cbMirror
			// 
			resources.ApplyResources(this.cbMirror, "cbMirror");
			this.cbMirror.Name = "cbMirror";
			// 
			// lPageSize
			// 
			resources.ApplyResources(this.lPageSize, "lPageSize");
			this.lPageSize.Name = "lPageSize";
			// 
			// rbPort
			// 
			resources.ApplyResources(this.rbPort, "rbPort");
			this.rbPort.Checked = true;
			this.rbPort.Name = "rbPort";
			this.rbPort.TabStop = true;
			this.rbPort.Click += new System.EventHandler(this.rbOrient_Click);
			// 
			// rbLand
			// 
			resources.ApplyResources(this.rbLand, "rbLand");
			this.rbLand.Name = "rbLand";
			this.rbLand.Click += new System.EventHandler(this.rbOrient_Click);
			// 
			// pbPort
			// 
			resources.ApplyResources(this.pbPort, "pbPort");
			this.pbPort.Name = "pbPort";
			this.pbPort.TabStop = false;
			this.pbPort.Click += new System.EventHandler(this.pbClick);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label11.ForeColor = System.Drawing.Color.Silver;
			this.label11.Name = "label11";
			// 
			// bOK
			// 
			resources.ApplyResources(this.bOK, "bOK");
			this.bOK.Name = "bOK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bCancel
			// 
			resources.ApplyResources(this.bCancel, "bCancel");
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Name = "bCancel";
			// 
			// pbLand
			// 
			resources.ApplyResources(this.pbLand, "pbLand");
			this.pbLand.Name = "pbLand";
			this.pbLand.TabStop = false;
			this.pbLand.Click += new System.EventHandler(this.pbClick);
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// lFont
			// 
			resources.ApplyResources(this.lFont, "lFont");
			this.lFont.Name = "lFont";
			this.lFont.Click += new System.EventHandler(this.bFont_Click);
			// 
			// bFont
			// 
			resources.ApplyResources(this.bFont, "bFont");
			this.bFont.Name = "bFont";
			this.bFont.Click += new System.EventHandler(this.bFont_Click);
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label13.ForeColor = System.Drawing.Color.Silver;
			this.label13.Name = "label13";
			// 
			// bReset
			// 
			resources.ApplyResources(this.bReset, "bReset");
			this.bReset.Name = "bReset";
			this.bReset.Click += new System.EventHandler(this.bReset_Click);
			// 
			// CPageSetup
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.bCancel;
			this.Controls.Add(this.bReset);
			this.Controls.Add(this.bFont);
			this.Controls.Add(this.lFont);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.rbLand);
			this.Controls.Add(this.rbPort);
			this.Controls.Add(this.lPageSize);
			this.Controls.Add(this.cbMirror);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.udRight);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.udLeft);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.udBottom);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.udTop);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cbPageFormat);
			this.Controls.Add(this.lReportName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pbLand);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.pbPort);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CPageSetup";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.CPageSetup_Load);
			((System.ComponentModel.ISupportInitialize)(this.udTop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udBottom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLand)).EndInit();
			this.ResumeLayout(false);

		}
        #endregion
    }
}
