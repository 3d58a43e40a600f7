/*
 * Lets the caller set and read the archive options through properties that read and write the
 * controls directly. OK stays off until the folder box holds text, and since its DialogResult is
 * OK it closes the dialog itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Tools;

namespace uarm.Common.UI
{
	/// <summary>
	/// Asks for the period, the archive folder and whether the archived logs are cleared. The caller
	/// fills the values before ShowDialog and reads them after OK.
	/// </summary>
	public class BackupLogDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox gbDates;
		private System.Windows.Forms.Label lFrom;
		private System.Windows.Forms.DateTimePicker dtpFrom;
		private System.Windows.Forms.Label lTo;
		private System.Windows.Forms.DateTimePicker dtpTo;
		private System.Windows.Forms.Label lDir;
		private System.Windows.Forms.TextBox tbDir;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.CheckBox cbClear;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public BackupLogDialog()
		{
			this.InitializeComponent();
			// Setting Dir to a non-empty value raises TextChanged and turns OK on; leaving Dir
			// empty keeps it off.
			btnOk.Enabled = false;
		}

		public DateTime DateFrom
		{
			// Drops the time part: 14:30 on a day reads as midnight of that day.
			get { return dtpFrom.Value.Date; }
			set { dtpFrom.Value = value; }
		}

		public DateTime DateTo
		{
			get { return dtpTo.Value.Date; }
			set { dtpTo.Value = value; }
		}

		/// <summary>
		/// Disabling the group locks both pickers, but DateFrom and DateTo still return their
		/// values.
		/// </summary>
		public bool DatesEnabled
		{
			get { return gbDates.Enabled; }
			set { gbDates.Enabled = value; }
		}

		public bool DoClear
		{
			get { return cbClear.Checked; }
			set { cbClear.Checked = value; }
		}

		/// <summary>
		/// Disabling keeps the tick, and DoClear still reports it.
		/// </summary>
		public bool DoClearEnabled
		{
			get { return cbClear.Enabled; }
			set { cbClear.Enabled = value; }
		}

		/// <summary>
		/// Archive folder; null empties the box.
		/// </summary>
		public string Dir
		{
			get { return tbDir.Text; }
			set { tbDir.Text = value; }
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog fbd = LocalizedFolderBrowserDialog.Create();
			fbd.SelectedPath = tbDir.Text;
			if (fbd.ShowDialog(this) == DialogResult.OK)
				tbDir.Text = fbd.SelectedPath;
		}

		/// <summary>
		/// Whitespace-only text keeps OK off, yet Dir returns the text untrimmed.
		/// </summary>
		private void tbDir_TextChanged(object sender, System.EventArgs e)
		{
			// Nothing can be archived without a folder.
			btnOk.Enabled = tbDir.Text.Trim().Length > 0;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbDates = new System.Windows.Forms.GroupBox();
			this.lFrom = new System.Windows.Forms.Label();
			this.dtpFrom = new System.Windows.Forms.DateTimePicker();
			this.lTo = new System.Windows.Forms.Label();
			this.dtpTo = new System.Windows.Forms.DateTimePicker();
			this.lDir = new System.Windows.Forms.Label();
			this.tbDir = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.cbClear = new System.Windows.Forms.CheckBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.gbDates.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbDates
			// 
			this.gbDates.Controls.Add(this.lFrom);
			this.gbDates.Controls.Add(this.dtpFrom);
			this.gbDates.Controls.Add(this.lTo);
			this.gbDates.Controls.Add(this.dtpTo);
			this.gbDates.Location = new System.Drawing.Point(8, 8);
			this.gbDates.Name = "gbDates";
			this.gbDates.Size = new System.Drawing.Size(384, 56);
			this.gbDates.TabIndex = 0;
			this.gbDates.TabStop = false;
			this.gbDates.Text = "Период";
			// 
			// lFrom
			// 
			this.lFrom.Location = new System.Drawing.Point(10, 24);
			this.lFrom.Name = "lFrom";
			this.lFrom.Size = new System.Drawing.Size(20, 20);
			this.lFrom.TabIndex = 0;
			this.lFrom.Text = "с";
			// 
			// dtpFrom
			// 
			this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpFrom.Location = new System.Drawing.Point(34, 21);
			this.dtpFrom.Name = "dtpFrom";
			this.dtpFrom.Size = new System.Drawing.Size(140, 22);
			this.dtpFrom.TabIndex = 1;
			// 
			// lTo
			// 
			this.lTo.Location = new System.Drawing.Point(196, 24);
			this.lTo.Name = "lTo";
			this.lTo.Size = new System.Drawing.Size(26, 20);
			this.lTo.TabIndex = 2;
			this.lTo.Text = "по";
			// 
			// dtpTo
			// 
			this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpTo.Location = new System.Drawing.Point(226, 21);
			this.dtpTo.Name = "dtpTo";
			this.dtpTo.Size = new System.Drawing.Size(140, 22);
			this.dtpTo.TabIndex = 3;
			// 
			// lDir
			// 
			this.lDir.Location = new System.Drawing.Point(8, 74);
			this.lDir.Name = "lDir";
			this.lDir.Size = new System.Drawing.Size(384, 18);
			this.lDir.TabIndex = 1;
			this.lDir.Text = "Каталог для архива:";
			// 
			// tbDir
			// 
			this.tbDir.Location = new System.Drawing.Point(8, 94);
			this.tbDir.Name = "tbDir";
			this.tbDir.Size = new System.Drawing.Size(352, 22);
			this.tbDir.TabIndex = 2;
			this.tbDir.TextChanged += new System.EventHandler(this.tbDir_TextChanged);
			// 
			// btnBrowse
			// 
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBrowse.Location = new System.Drawing.Point(364, 93);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(28, 24);
			this.btnBrowse.TabIndex = 3;
			this.btnBrowse.Text = "...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// cbClear
			// 
			this.cbClear.Location = new System.Drawing.Point(8, 126);
			this.cbClear.Name = "cbClear";
			this.cbClear.Size = new System.Drawing.Size(384, 22);
			this.cbClear.TabIndex = 4;
			this.cbClear.Text = "Удалить заархивированные ПВО";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOk.Location = new System.Drawing.Point(186, 160);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(100, 30);
			this.btnOk.TabIndex = 5;
			this.btnOk.Text = "Архивировать";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(292, 160);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 30);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Отменить";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// BackupLogDialog
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 198);
			this.Controls.Add(this.gbDates);
			this.Controls.Add(this.lDir);
			this.Controls.Add(this.tbDir);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.cbClear);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BackupLogDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Архивация ПВО";
			this.gbDates.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
