using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using obveza.Tools;
using obveza.Logs;
using obveza.Print;
using uarm.Cfg;

namespace uarm.Common.UI
{
	/// <summary>
	/// About dialog; its position and short/detailed mode are static, so they carry over to the
	/// next opening.
	/// </summary>
	public class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnDetail;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.ListView lvModuleInfo;
		private System.Windows.Forms.ColumnHeader chFileName;
		private System.Windows.Forms.ColumnHeader chFileDate;
		private System.Windows.Forms.ColumnHeader chVersion;
		private System.Windows.Forms.PictureBox pbCbr;
		private uarm.Common.UI.TextPanel tpProduct;
		private uarm.Common.UI.TextPanel tpVersion;
		private uarm.Common.UI.TextPanel tpCopyright;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays Point.Empty until the first dialog closes; while empty, the constructor centers
		/// the dialog on screen instead of restoring a location.
		/// </summary>
		static private Point Position = Point.Empty;
		/// <summary>
		/// True means short mode, which is also the starting mode for the first dialog opened in
		/// the process.
		/// </summary>
		static bool bShort = true;

		/// <summary>
		/// Protected, so callers open the dialog through Execute.
		/// </summary>
		protected AboutBox()
		{
			Cursor cur = Cursor.Current;

			Cursor.Current = Cursors.WaitCursor;

			this.InitializeComponent();

			// Form position
			if (Position.IsEmpty)
				StartPosition = FormStartPosition.CenterScreen;
			else
				Location = Position;

			// initialize detail button etc.
			RepositionControls();

			tpProduct.Text = "Программный продукт\n\t" + 
				"обеспечения электронного взаимодействия" + 
				"\n\t\t\t" +
				"клиента Банка России";

			tpCopyright.Text = Application.CompanyName;

			// The date shown is the executable's last write time, not a build date.
			DateTime dt = File.GetLastWriteTime(Application.ExecutablePath);
			tpVersion.Text = "Версия " + Application.ProductVersion + " от " + dt.ToString("dd.MM.yyyy HH:mm");

			// The list is filled even in short mode and only hidden, so switching modes later
			// needs no reload.
			CreateFileList();

			Cursor.Current = cur;
		}

		private void CreateFileList()
		{
			lvModuleInfo.Items.Clear();

			string[] FileNames = null;

			try
			{
				// Reads module names under the "Bin" and "Xsd" keys and lists each file from its
				// matching directory.
				uarm.Cfg.HashMap props = new uarm.Cfg.HashMap((string)null);
				props.Load();

				FileNames = props.GetNames("Bin");
				AddFilesToList(UarmCfg.Directories.Common.Bin, FileNames);

				FileNames = props.GetNames("Xsd");
				AddFilesToList(UarmCfg.Directories.Common.Xsd, FileNames);
			}
			catch(Exception e)
			{
				// A failure reading the list is reported but does not stop the dialog from
				// opening.
				ErrorBox.Show(e, "Чтение списка модулей");
			}

		}

		private void AddFilesToList(string strPath, string[] FileNames)
		{
			// Null and empty name arrays both add nothing, so a missing key leaves that part of
			// the list empty.
			if ((FileNames == null) || (FileNames.Length == 0))
				return;

			foreach(string fn in FileNames)
				lvModuleInfo.Items.Add( new ListViewItem( getFileInfo(Path.Combine(strPath, fn)) ) );
		}

		/// <summary>
		/// Returns name, date and version; any element may stay null if its step failed.
		/// </summary>
		private string[] getFileInfo(string fileName)
		{
			// One element per list column: file name, date, version.
			string[] ar = new string[3];

			bool	bInfoObtained = false;

			try
			{
				ar[0] = Path.GetFileName(fileName);
				ar[1] = File.GetLastWriteTime(fileName).ToShortDateString();

				// A load failure after this point is not logged; the version cell just stays
				// empty.
				bInfoObtained = true;

				// Loads by simple name, so the file is found through normal assembly probing, not
				// by the path built above.
				Assembly a = Assembly.Load( Path.GetFileNameWithoutExtension(fileName) );
				string[] fullname = a.FullName.Split(",".ToCharArray());
				fullname = fullname[1].Split("=".ToCharArray());
				ar[2] = fullname[1];
			}
			catch(Exception e)
			{
				// The warning is logged under the dialog's title.
				if (!bInfoObtained)
					ObvezaLog.Print( LogMsgTypes.Warning, this.Text, e.Message);
			}

			return ar;
		}

		/// <summary>
		/// Applies the static mode flag to the controls; called once at construction and again
		/// after each toggle.
		/// </summary>
		private void RepositionControls()
		{
			btnDetail.Text = bShort ? "Подробно" : "Кратко";

			// allow saving information only in detailed mode
			btnSave.Visible = !bShort;

			// list view with itemized file list
			lvModuleInfo.Visible = !bShort;

			// Detailed mode adds 100 pixels of height to make room for the module list.
			ClientSize = new Size(ClientSize.Width, bShort ? 300 : 400);
		}

		public static void Execute()
		{
			AboutBox box = new AboutBox();
			box.ShowDialog();
		}

		private void btnDetail_Click(object sender, System.EventArgs e)
		{
			// switch state
			bShort = !bShort;
			
			// The flag is static, so the chosen mode also applies the next time the dialog opens.
			RepositionControls();
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fd = LocalizedSaveFileDialog.Create();
			fd.FileName = "uarm.info";
			fd.CheckPathExists = true;
			fd.DefaultExt = "info";
			fd.Filter = "Info files (*.info)|*.info|All files (*.*)|*.*";
			fd.FilterIndex = 0;
			fd.OverwritePrompt = true;

			// Cancelling the dialog writes nothing.
			if (fd.ShowDialog() == DialogResult.OK)
			{
				// save into file
				using(StreamWriter sw = new StreamWriter( fd.FileName, false, System.Text.Encoding.GetEncoding(1251) ))
				{
					// system info
					writeSysInfo(sw);

					// module information (file name + version)
					sw.WriteLine("\r\n{0}. Информация о программных модулях.\r\n", uarmRes.Product);
					// Each row yields three tab-separated columns; a null version cell is written
					// as an empty field.
					foreach(ListViewItem lvi in lvModuleInfo.Items)
						sw.WriteLine("{0}\t{1}\t{2}", lvi.SubItems[0].Text, lvi.SubItems[1].Text, lvi.SubItems[2].Text);

					// disk info
					writeDiskInfo(sw);
				}
			}
		}
		private void writeDiskInfo(StreamWriter sw)
		{
			sw.WriteLine("\r\nDisks: ");

			// Lists every drive the system reports, including removable and network drives that
			// may not be ready.
			DriveInfo[] di = DriveInfo.GetDrives();

			// Writes the number of drives found before listing them.
			sw.WriteLine( di.Length );

			foreach(DriveInfo d in di)
			{
				sw.WriteLine("\r\nDrive {0} {1}; ", d.Name, d.DriveType);

				// Label, format and sizes are read only from ready drives; for the rest only name
				// and type are written.
				if (d.IsReady)
				{
					// These properties throw IOException on a drive that is not ready, hence the
					// IsReady check above.
					sw.WriteLine("label: {0}; {1}", d.VolumeLabel, d.DriveFormat);
					sw.WriteLine("Avl space {0} bytes", d.AvailableFreeSpace);
					sw.WriteLine("Total avl space {0} bytes", d.TotalFreeSpace);
					sw.WriteLine("Total size {0} bytes ", d.TotalSize);
				}
			}

			// A lone "." closes the drive section.
			sw.WriteLine(".");
		}

		private void AboutBox_Closed(object sender, System.EventArgs e)
		{
			// Saved on close so the next AboutBox opens where this one was left.
			Position = this.Location;
		}
		
		private void writeSysInfo(StreamWriter sw)
		{
			// Both implementations write straight into the same writer, so their output lands
			// between the start of the file and the module section.
			ASystemInformation si = Environment.OSVersion.Platform == PlatformID.Unix ? (ASystemInformation)new LinuxSystemInformation(sw) : new WindowsSystemInformation(sw);

			// The sections appear in the file in the order of these calls.
			si.GetCommonInfo();
			si.GetFrameworkInfo();
			si.GetSystemInfo();
			si.GetWoW64();
			si.GetMemoryStatus();
			si.GetProcessInfo();
		}

		#region Windows Form Designer generated code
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
			// The base form is disposed whether or not managed components were released above.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
			this.pbCbr = new System.Windows.Forms.PictureBox();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnDetail = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.tpProduct = new uarm.Common.UI.TextPanel();
			this.tpVersion = new uarm.Common.UI.TextPanel();
			this.tpCopyright = new uarm.Common.UI.TextPanel();
			this.lvModuleInfo = new System.Windows.Forms.ListView();
			this.chFileName = new System.Windows.Forms.ColumnHeader();
			this.chFileDate = new System.Windows.Forms.ColumnHeader();
			this.chVersion = new System.Windows.Forms.ColumnHeader();
			((System.ComponentModel.ISupportInitialize)(this.pbCbr)).BeginInit();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pbCbr
			// 
			this.pbCbr.BackColor = System.Drawing.SystemColors.Control;
			this.pbCbr.Image = ((System.Drawing.Image)(resources.GetObject("pbCbr.Image")));
			this.pbCbr.Location = new System.Drawing.Point(4, 4);
			this.pbCbr.Name = "pbCbr";
			this.pbCbr.Size = new System.Drawing.Size(54, 65);
			this.pbCbr.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbCbr.TabIndex = 1;
			this.pbCbr.TabStop = false;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnClose);
			this.pnlButtons.Controls.Add(this.btnDetail);
			this.pnlButtons.Controls.Add(this.btnSave);
			this.pnlButtons.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.pnlButtons.Location = new System.Drawing.Point(0, 243);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(414, 39);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.BackColor = System.Drawing.SystemColors.Control;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Location = new System.Drawing.Point(325, 9);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(83, 26);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "Закрыть";
			this.btnClose.UseVisualStyleBackColor = false;
			// 
			// btnDetail
			// 
			this.btnDetail.BackColor = System.Drawing.SystemColors.Control;
			this.btnDetail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDetail.Location = new System.Drawing.Point(8, 9);
			this.btnDetail.Name = "btnDetail";
			this.btnDetail.Size = new System.Drawing.Size(84, 26);
			this.btnDetail.TabIndex = 0;
			this.btnDetail.Text = "Подробно";
			this.btnDetail.UseVisualStyleBackColor = false;
			this.btnDetail.Click += new System.EventHandler(this.btnDetail_Click);
			// 
			// btnSave
			// 
			this.btnSave.BackColor = System.Drawing.Color.Transparent;
			this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSave.Location = new System.Drawing.Point(96, 9);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(83, 26);
			this.btnSave.TabIndex = 1;
			this.btnSave.Text = "Сохранить";
			this.btnSave.UseVisualStyleBackColor = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// tpProduct
			// 
			this.tpProduct.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.tpProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.tpProduct.Location = new System.Drawing.Point(64, 9);
			this.tpProduct.Name = "tpProduct";
			this.tpProduct.ShadowSize = 2;
			this.tpProduct.Size = new System.Drawing.Size(342, 56);
			this.tpProduct.TabIndex = 0;
			this.tpProduct.WrapText = false;
			// 
			// tpVersion
			// 
			this.tpVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.tpVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.tpVersion.Location = new System.Drawing.Point(4, 74);
			this.tpVersion.Name = "tpVersion";
			this.tpVersion.ShadowSize = 2;
			this.tpVersion.Size = new System.Drawing.Size(402, 52);
			this.tpVersion.TabIndex = 1;
			this.tpVersion.WrapText = false;
			// 
			// tpCopyright
			// 
			this.tpCopyright.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.tpCopyright.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.tpCopyright.Location = new System.Drawing.Point(4, 130);
			this.tpCopyright.Name = "tpCopyright";
			this.tpCopyright.ShadowSize = 2;
			this.tpCopyright.Size = new System.Drawing.Size(402, 63);
			this.tpCopyright.TabIndex = 2;
			this.tpCopyright.WrapText = false;
			// 
			// lvModuleInfo
			// 
			this.lvModuleInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lvModuleInfo.BackColor = System.Drawing.SystemColors.Control;
			this.lvModuleInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvModuleInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chFileName,
            this.chFileDate,
            this.chVersion});
			this.lvModuleInfo.FullRowSelect = true;
			this.lvModuleInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvModuleInfo.HideSelection = false;
			this.lvModuleInfo.Location = new System.Drawing.Point(4, 196);
			this.lvModuleInfo.Name = "lvModuleInfo";
			this.lvModuleInfo.Size = new System.Drawing.Size(402, 41);
			this.lvModuleInfo.TabIndex = 7;
			this.lvModuleInfo.UseCompatibleStateImageBehavior = false;
			this.lvModuleInfo.View = System.Windows.Forms.View.Details;
			this.lvModuleInfo.Visible = false;
			// 
			// chFileName
			// 
			this.chFileName.Text = "";
			this.chFileName.Width = 190;
			// 
			// chFileDate
			// 
			this.chFileDate.Width = 90;
			// 
			// chVersion
			// 
			this.chVersion.Width = 110;
			// 
			// AboutBox
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(414, 282);
			this.Controls.Add(this.pbCbr);
			this.Controls.Add(this.tpCopyright);
			this.Controls.Add(this.tpVersion);
			this.Controls.Add(this.tpProduct);
			this.Controls.Add(this.pnlButtons);
			this.Controls.Add(this.lvModuleInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(358, 260);
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "О программе";
			this.Closed += new System.EventHandler(this.AboutBox_Closed);
			((System.ComponentModel.ISupportInitialize)(this.pbCbr)).EndInit();
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
