/*
 * Export page for electronic messages. The user picks an XML file and UnlDoc.Preparse reads it. A
 * list then shows one bold row for the whole file and, for a package, one row per ED child
 * element, with the node in each row's Tag and KA/ZK marks in the last two columns. Selecting rows
 * enables the three export buttons, which pass UnlDoc save methods to SaveFile. processXml has to
 * run first, because the rows and SaveFile rely on the document UnlDoc holds from the last parse.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using obveza.Ufebs;
using obveza.Ufebs.Enums;
using obveza.Tools;
using uarm.Common.UI;
using uarm.Admin.Properties;
using uarm.Common.Tools;

namespace uarm.Admin
{
	/// <summary>
	/// Document info plus flags telling whether the document carries a KA or a ZK signature; these
	/// fill the last two list columns.
	/// </summary>
	public class DocInfoExt : DocInfo {
		/// <summary>
		/// Set only in the constructor below; the parameterless constructor leaves both false.
		/// </summary>
		public Boolean HasKA { get; private set;}
		public Boolean HasZK { get; private set;}
		public DocInfoExt() {}
		public DocInfoExt(DocInfo di, Boolean has_ka, Boolean has_zk) {
			// With a null source only the two flags are set and the copied fields keep their
			// defaults.
			if (di != null) {
				this.docType = di.docType;
				this.docTypeName = di.docTypeName;
				this.EDNo = di.EDNo;
				this.EDDate = di.EDDate;
				this.EDAuthor = di.EDAuthor;
				this.EDReceiver = di.EDReceiver;
				this.Sum = di.Sum;
				this.SystemCode = di.SystemCode;
				this.result = di.result;
			}
			HasKA = has_ka;
			HasZK = has_zk;
		}
	}

	public class RksCfgPage : ConfigPage
	{
		/// <summary>
		/// Used as the whole default extension for the file row and as the tail of the per-document
		/// extension in SaveFile.
		/// </summary>
		const string COMMON_EXTENSION = "es";
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bSelectFile;
		private System.Windows.Forms.ListView lv1;
		private System.Windows.Forms.ColumnHeader chType;
		private System.Windows.Forms.ColumnHeader chNum;
		private System.Windows.Forms.ColumnHeader chDate;
		private System.Windows.Forms.ColumnHeader chAuthor;
		private System.Windows.Forms.ColumnHeader chSum;
		private System.Windows.Forms.ColumnHeader chKA;
		private System.Windows.Forms.ColumnHeader chZK;
		private System.Windows.Forms.Button bWOSign;
		private System.Windows.Forms.Button bKA;
		private System.Windows.Forms.Button bZK;
		private System.Windows.Forms.TextBox tbFileName;
		private System.Windows.Forms.OpenFileDialog ofd1;
		private System.Windows.Forms.Button bProcess;

		#region Свойства
		public RksCfgPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Called once with no selection to start with all export buttons disabled.
			lv1_SelectedIndexChanged(null,null);
			AdaptFontSize();
		}

		/// <summary>
		/// Always true, since the page has no stored settings and its list is filled from a file
		/// only by the buttons below.
		/// </summary>
		public override bool LoadPage()
		{
			return true;
		}

		public override string PageName
		{
			get {return "Выгрузка ЭС в формате для проверки ЭП";}
		}

		public override string labelText
		{
			get {return "Проверка ЭП";}
		}
		#endregion


		/// <summary>
		/// The dialog starts from the text box value. On cancel neither the box nor the list
		/// changes, and on OK the file is parsed at once.
		/// </summary>
		private void bSelectFile_Click(object sender, System.EventArgs e)
		{
			ofd1.FileName = tbFileName.Text;
			if (ofd1.ShowDialog() == DialogResult.OK) {
				tbFileName.Text = ofd1.FileName;
				processXml(tbFileName.Text);
			}
		}

		/// <summary>
		/// Re-parses whatever name is typed in the box, without opening the dialog.
		/// </summary>
		private void bProcess_Click(object sender, System.EventArgs e) {
			processXml(tbFileName.Text);
		}

		private void lv1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool bKA_enabled = false;
			bool bZK_enabled = false;
			if (lv1.SelectedItems.Count==1) {
				ListViewItem i = lv1.SelectedItems[0];
				// Columns 5 and 6 hold "X" or an empty string, as set in CreateListViewItem; the
				// KA and ZK buttons need exactly one selected row.
				bKA_enabled = (i.SubItems[5].Text!="");
				bZK_enabled = (i.SubItems[6].Text!="");
			}
			bKA.Enabled = bKA_enabled;
			bZK.Enabled = bZK_enabled;
			// The plain export is allowed for any selection, but SaveFile uses only the first
			// selected entry.
			bWOSign.Enabled = (lv1.SelectedItems.Count>0);
		}

		private void bWOSign_Click(object sender, System.EventArgs e)
		{
			SaveFile(UnlDoc.SaveDocClean, false, UnlDoc.SaveItemClean);
		}

		/// <summary>
		/// No per-item saver is given, because with isKa true SaveFile never reaches the branch
		/// that calls it; a document row gets a message instead.
		/// </summary>
		private void bKA_Click(object sender, System.EventArgs e)
		{
			SaveFile(UnlDoc.SaveDocKA, true);
		}

		private void bZK_Click(object sender, System.EventArgs e)
		{
			SaveFile(UnlDoc.SaveDocZK, false, UnlDoc.SaveItemZK);
		}

		/// <summary>
		/// Chooses by the first selected row: row 0 saves the whole file through saveFile, a
		/// document row saves its one element through saveItem, and a document row under the KA
		/// export is refused. Any exception from the dialog or the save delegates is shown with
		/// ErrorBox and does not leave the click handler.
		/// </summary>
		void SaveFile(Action<string> saveFile, bool isKa, Action<string, System.Xml.XmlElement> saveItem = null) {
			try {
				if (lv1.SelectedIndices.Count==0) return;
				var sfd = LocalizedSaveFileDialog.Create();
				sfd.AddExtension = true;
				sfd.FileName = UnlDoc.Filename;
				// Row 0 is always the whole file, added first by processXml; other rows are single
				// documents inside it.
				if (lv1.SelectedIndices[0]==0) { // unl
					sfd.DefaultExt = COMMON_EXTENSION;
					if (sfd.ShowDialog() == DialogResult.OK) {
						saveFile(sfd.FileName);
					}
				} else if (!isKa) { // doc
					var elem = (XmlElement)lv1.SelectedItems[0].Tag;
					var info = UnlDoc.GetItemInfo(elem);
					// For example, EDNo 123 gives the default extension "123.es".
					sfd.DefaultExt = info.EDNo+"."+COMMON_EXTENSION;
					if (sfd.ShowDialog() == DialogResult.OK) {
						saveItem(sfd.FileName, elem);
					}
				} else {
					MessageBox.Show("Невозможно выгрузить док-т пакета с КА");
				}
			} catch (Exception x) {
				ErrorBox.Show(x);
			}
		}

		private void processXml(string fullFilename) {
			// Only the file-name part is checked for invalid characters, and the list is left
			// unchanged when it fails.
			if (System.IO.Path.GetFileName(fullFilename).IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) > -1) {
				MessageBox.Show("Некорректное имя файла");
				return;
			}
			// The old rows are removed before Preparse runs, so if parsing throws, the list stays
			// empty.
			lv1.Items.Clear();
			DocInfoExt di = UnlDoc.Preparse(fullFilename);
			ListViewItem i = CreateListViewItem(di);
			// The bold font is the only visible mark of the whole-file row.
			Font f = new Font(i.Font,FontStyle.Bold);
			i.Font = f;
			// SaveFile does not read this Tag for row 0; it saves the whole file through UnlDoc
			// directly.
			i.Tag = UnlDoc.DocumentElement;
			lv1.Items.Add(i);
			// Only type 1000 is a package; its child elements whose local name starts with "ED"
			// become extra rows after the bold file row.
			if (di.docType == DocTypes.Packet) { // валютная операция
				foreach (XmlNode nd in UnlDoc.DocumentElement.ChildNodes) {
					if (nd.LocalName.IndexOf("ED")==0) {
						di = UnlDoc.GetItemInfo(nd);
						i = CreateListViewItem(di);
						// Child rows keep the normal font, and SaveFile casts this node to
						// XmlElement when such a row is exported.
						i.Tag = nd;
						lv1.Items.Add(i);
					}
				}
			}
		}

		private ListViewItem CreateListViewItem(DocInfoExt di) {
			// The order of the values must match the seven columns: type, number, date, author,
			// sum, KA, ZK.
			return new ListViewItem(new String[] {di.docTypeName,di.EDNo,di.EDDate,di.EDAuthor,di.Sum,(di.HasKA?"X":""),(di.HasZK?"X":"")});
		}

		#region Дизайнер

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.label1 = new System.Windows.Forms.Label();
			this.bSelectFile = new System.Windows.Forms.Button();
			this.lv1 = new System.Windows.Forms.ListView();
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.chNum = new System.Windows.Forms.ColumnHeader();
			this.chDate = new System.Windows.Forms.ColumnHeader();
			this.chAuthor = new System.Windows.Forms.ColumnHeader();
			this.chSum = new System.Windows.Forms.ColumnHeader();
			this.chKA = new System.Windows.Forms.ColumnHeader();
			this.chZK = new System.Windows.Forms.ColumnHeader();
			this.bWOSign = new System.Windows.Forms.Button();
			this.bKA = new System.Windows.Forms.Button();
			this.bZK = new System.Windows.Forms.Button();
			this.tbFileName = new System.Windows.Forms.TextBox();
			this.ofd1 = new System.Windows.Forms.OpenFileDialog();
			this.bProcess = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(11, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(45, 15);
			this.label1.TabIndex = 1;
			this.label1.Text = "Файл :";
			// 
			// bSelectFile
			// 
			this.bSelectFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSelectFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bSelectFile.Location = new System.Drawing.Point(340, 15);
			this.bSelectFile.Name = "bSelectFile";
			this.bSelectFile.Size = new System.Drawing.Size(35, 30);
			this.bSelectFile.TabIndex = 1;
			this.bSelectFile.Text = "...";
			this.bSelectFile.UseVisualStyleBackColor = true;
			this.bSelectFile.Click += new System.EventHandler(this.bSelectFile_Click);
			// 
			// lv1
			// 
			this.lv1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lv1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chType,
            this.chNum,
            this.chDate,
            this.chAuthor,
            this.chSum,
            this.chKA,
            this.chZK});
			this.lv1.FullRowSelect = true;
			this.lv1.GridLines = true;
			this.lv1.HideSelection = false;
			this.lv1.Location = new System.Drawing.Point(15, 50);
			this.lv1.Name = "lv1";
			this.lv1.Size = new System.Drawing.Size(403, 232);
			this.lv1.TabIndex = 3;
			this.lv1.UseCompatibleStateImageBehavior = false;
			this.lv1.View = System.Windows.Forms.View.Details;
			this.lv1.SelectedIndexChanged += new System.EventHandler(this.lv1_SelectedIndexChanged);
			// 
			// chType
			// 
			this.chType.Text = "Тип";
			this.chType.Width = 101;
			// 
			// chNum
			// 
			this.chNum.Text = "Номер";
			this.chNum.Width = 77;
			// 
			// chDate
			// 
			this.chDate.Text = "Дата";
			this.chDate.Width = 83;
			// 
			// chAuthor
			// 
			this.chAuthor.Text = "УИС";
			this.chAuthor.Width = 93;
			// 
			// chSum
			// 
			this.chSum.Text = "Сумма";
			this.chSum.Width = 96;
			// 
			// chKA
			// 
			this.chKA.Text = "KA";
			this.chKA.Width = 48;
			// 
			// chZK
			// 
			this.chZK.Text = "ЗК";
			this.chZK.Width = 45;
			// 
			// bWOSign
			// 
			this.bWOSign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bWOSign.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bWOSign.Location = new System.Drawing.Point(428, 50);
			this.bWOSign.Name = "bWOSign";
			this.bWOSign.Size = new System.Drawing.Size(110, 30);
			this.bWOSign.TabIndex = 4;
			this.bWOSign.Text = "без подписи";
			this.bWOSign.UseVisualStyleBackColor = true;
			this.bWOSign.Click += new System.EventHandler(this.bWOSign_Click);
			// 
			// bKA
			// 
			this.bKA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bKA.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bKA.Location = new System.Drawing.Point(428, 85);
			this.bKA.Name = "bKA";
			this.bKA.Size = new System.Drawing.Size(110, 30);
			this.bKA.TabIndex = 5;
			this.bKA.Text = "с КА";
			this.bKA.UseVisualStyleBackColor = true;
			this.bKA.Click += new System.EventHandler(this.bKA_Click);
			// 
			// bZK
			// 
			this.bZK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bZK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bZK.Location = new System.Drawing.Point(428, 120);
			this.bZK.Name = "bZK";
			this.bZK.Size = new System.Drawing.Size(110, 30);
			this.bZK.TabIndex = 6;
			this.bZK.Text = "с ЗК";
			this.bZK.UseVisualStyleBackColor = true;
			this.bZK.Click += new System.EventHandler(this.bZK_Click);
			// 
			// tbFileName
			// 
			this.tbFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFileName.Location = new System.Drawing.Point(65, 15);
			this.tbFileName.Name = "tbFileName";
			this.tbFileName.Size = new System.Drawing.Size(270, 21);
			this.tbFileName.TabIndex = 0;
			// 
			// bProcess
			// 
			this.bProcess.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bProcess.BackgroundImage = global::uarm.Admin.Properties.Resources.run;
			this.bProcess.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.bProcess.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bProcess.Location = new System.Drawing.Point(380, 15);
			this.bProcess.Name = "bProcess";
			this.bProcess.Size = new System.Drawing.Size(35, 30);
			this.bProcess.TabIndex = 2;
			this.bProcess.UseVisualStyleBackColor = true;
			this.bProcess.Click += new System.EventHandler(this.bProcess_Click);
			// 
			// RksCfgPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.bProcess);
			this.Controls.Add(this.tbFileName);
			this.Controls.Add(this.bZK);
			this.Controls.Add(this.bKA);
			this.Controls.Add(this.bWOSign);
			this.Controls.Add(this.lv1);
			this.Controls.Add(this.bSelectFile);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinimumSize = new System.Drawing.Size(550, 300);
			this.Name = "RksCfgPage";
			this.Size = new System.Drawing.Size(550, 300);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
}	}
