namespace uarm.Common.UI
{
	partial class StgControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvStorage;
		private System.Windows.Forms.ContextMenuStrip ctxMenu;
		private System.Windows.Forms.ToolStripMenuItem mIRefresh;
		private System.Windows.Forms.ToolStripMenuItem mILook;
		private System.Windows.Forms.ToolStripMenuItem mICase;
		private System.Windows.Forms.ToolStripMenuItem mISave;
		private System.Windows.Forms.ToolStripMenuItem mIDel;
		private System.Windows.Forms.ToolStripSeparator menuItem1;
		private System.Windows.Forms.ToolStripSeparator menuItem2;
		private System.Windows.Forms.ToolStripSeparator menuItem3;

		private System.Windows.Forms.ToolStripMenuItem mIToolBar;
		private System.Windows.Forms.ToolStripMenuItem mIPrint;
		private System.Windows.Forms.ToolStripSeparator menuItem5;
		private System.Windows.Forms.ToolStripMenuItem mIFilter;
		private System.Windows.Forms.ToolStripMenuItem mITT;

		private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ImageList imageListED;
		private System.Windows.Forms.ImageList imageListState;

		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Panel panel;

		System.Windows.Forms.ToolStrip toolBar;
		private System.Windows.Forms.ToolStripButton toolBarBtnRefresh;
		private System.Windows.Forms.ToolStripButton toolBarBtnCase;
		private System.Windows.Forms.ToolStripButton toolBarBtnTT;
		private System.Windows.Forms.ToolStripButton toolBarBtnLook;
		private System.Windows.Forms.ToolStripButton toolBarBtnPrint;
		private System.Windows.Forms.ToolStripButton toolBarBtnSave;
		private System.Windows.Forms.ToolStripButton toolBarBtnDel;
		private System.Windows.Forms.ToolStripButton tbSum;
		private System.Windows.Forms.ToolStripSeparator toolBarBtnSep1;
		private System.Windows.Forms.ToolStripSeparator toolBarBtnSep5;
		private System.Windows.Forms.ToolStripSeparator tbDiv;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StgControl));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.imageListED = new System.Windows.Forms.ImageList(this.components);
            this.panel = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.toolBar = new System.Windows.Forms.ToolStrip();
            this.toolBarBtnRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolBarBtnCase = new System.Windows.Forms.ToolStripButton();
            this.toolBarBtnTT = new System.Windows.Forms.ToolStripButton();
            this.toolBarBtnSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBarBtnLook = new System.Windows.Forms.ToolStripButton();
            this.toolBarBtnPrint = new System.Windows.Forms.ToolStripButton();
            this.toolBarBtnSep5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBarBtnSave = new System.Windows.Forms.ToolStripButton();
            this.tbDiv = new System.Windows.Forms.ToolStripSeparator();
            this.toolBarBtnDel = new System.Windows.Forms.ToolStripButton();
            this.tbSum = new System.Windows.Forms.ToolStripButton();
            this.labelText = new System.Windows.Forms.ToolStripLabel();
            this.labelCount = new System.Windows.Forms.ToolStripLabel();
            this.labelSel = new System.Windows.Forms.ToolStripLabel();
            this.btnBreak = new System.Windows.Forms.ToolStripButton();
            this.lvStorage = new System.Windows.Forms.ListView();
            this.imageListState = new System.Windows.Forms.ImageList(this.components);
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mIRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mILook = new System.Windows.Forms.ToolStripMenuItem();
            this.mIPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mICase = new System.Windows.Forms.ToolStripMenuItem();
            this.mITT = new System.Windows.Forms.ToolStripMenuItem();
            this.mIFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.mIToolBar = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mISave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.mIDel = new System.Windows.Forms.ToolStripMenuItem();
            this.panel.SuspendLayout();
            this.toolBar.SuspendLayout();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "sum.ico");
            this.imageList.Images.SetKeyName(11, "doc.ico");
            this.imageList.Images.SetKeyName(12, "doc_bad.ico");
            this.imageList.Images.SetKeyName(13, "doc_sel.ico");
            // 
            // imageListED
            // 
            this.imageListED.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListED.ImageStream")));
            this.imageListED.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListED.Images.SetKeyName(0, "");
            this.imageListED.Images.SetKeyName(1, "");
            this.imageListED.Images.SetKeyName(2, "");
            this.imageListED.Images.SetKeyName(3, "");
            this.imageListED.Images.SetKeyName(4, "");
            this.imageListED.Images.SetKeyName(5, "");
            this.imageListED.Images.SetKeyName(6, "");
            this.imageListED.Images.SetKeyName(7, "");
            this.imageListED.Images.SetKeyName(8, "");
            this.imageListED.Images.SetKeyName(9, "");
            this.imageListED.Images.SetKeyName(10, "");
            this.imageListED.Images.SetKeyName(11, "");
            this.imageListED.Images.SetKeyName(12, "");
            this.imageListED.Images.SetKeyName(13, "");
            this.imageListED.Images.SetKeyName(14, "");
            this.imageListED.Images.SetKeyName(15, "");
            this.imageListED.Images.SetKeyName(16, "");
            this.imageListED.Images.SetKeyName(17, "esid_part_lilac.ico");
            this.imageListED.Images.SetKeyName(18, "esid_nsi_2.ico");
            this.imageListED.Images.SetKeyName(19, "esidpack_nsi_2.ico");
            this.imageListED.Images.SetKeyName(20, "info.ico");
            this.imageListED.Images.SetKeyName(21, "filter.ico");
            this.imageListED.Images.SetKeyName(22, "sortDesc.gif");
            this.imageListED.Images.SetKeyName(23, "sortAsc.gif");
            // 
            // panel
            // 
            this.panel.Controls.Add(this.progressBar);
            this.panel.Controls.Add(this.toolBar);
            this.panel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel.Location = new System.Drawing.Point(0, 383);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(737, 23);
            this.panel.TabIndex = 17;
            // 
            // progressBar
            // 
            this.progressBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.progressBar.Location = new System.Drawing.Point(383, 1);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(191, 21);
            this.progressBar.Step = 1;
            this.progressBar.TabIndex = 16;
            this.progressBar.Visible = false;
            // 
            // toolBar
            // 
            this.toolBar.AutoSize = false;
            this.toolBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBar.ImageList = this.imageList;
            this.toolBar.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarBtnRefresh,
            this.toolBarBtnCase,
            this.toolBarBtnTT,
            this.toolBarBtnSep1,
            this.toolBarBtnLook,
            this.toolBarBtnPrint,
            this.toolBarBtnSep5,
            this.toolBarBtnSave,
            this.tbDiv,
            this.toolBarBtnDel,
            this.tbSum,
            this.labelText,
            this.labelCount,
            this.labelSel,
            this.btnBreak});
            this.toolBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.Size = new System.Drawing.Size(737, 23);
            this.toolBar.Stretch = true;
            this.toolBar.TabIndex = 14;
            this.toolBar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolBar_ButtonClick);
            this.toolBar.Resize += new System.EventHandler(this.toolBar_Resize);
            this.toolBar.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StgControl_KeyDown);
            // 
            // toolBarBtnRefresh
            // 
            this.toolBarBtnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBarBtnRefresh.ImageIndex = 0;
            this.toolBarBtnRefresh.Name = "toolBarBtnRefresh";
            this.toolBarBtnRefresh.Size = new System.Drawing.Size(24, 20);
            this.toolBarBtnRefresh.ToolTipText = "Обновить";
            // 
            // toolBarBtnCase
            // 
            this.toolBarBtnCase.ImageIndex = 1;
            this.toolBarBtnCase.Name = "toolBarBtnCase";
            this.toolBarBtnCase.Size = new System.Drawing.Size(24, 20);
            this.toolBarBtnCase.ToolTipText = "Выбрать столбцы";
            // 
            // toolBarBtnTT
            // 
            this.toolBarBtnTT.ImageIndex = 6;
            this.toolBarBtnTT.Name = "toolBarBtnTT";
            this.toolBarBtnTT.Size = new System.Drawing.Size(24, 20);
            this.toolBarBtnTT.ToolTipText = "Всплывающая подсказка";
            // 
            // toolBarBtnSep1
            // 
            this.toolBarBtnSep1.Name = "toolBarBtnSep1";
            this.toolBarBtnSep1.Size = new System.Drawing.Size(6, 23);
            // 
            // toolBarBtnLook
            // 
            this.toolBarBtnLook.ImageIndex = 3;
            this.toolBarBtnLook.Name = "toolBarBtnLook";
            this.toolBarBtnLook.Size = new System.Drawing.Size(24, 20);
            this.toolBarBtnLook.ToolTipText = "Просмотр";
            // 
            // toolBarBtnPrint
            // 
            this.toolBarBtnPrint.ImageIndex = 8;
            this.toolBarBtnPrint.Name = "toolBarBtnPrint";
            this.toolBarBtnPrint.Size = new System.Drawing.Size(24, 20);
            this.toolBarBtnPrint.ToolTipText = "Печать";
            // 
            // toolBarBtnSep5
            // 
            this.toolBarBtnSep5.Name = "toolBarBtnSep5";
            this.toolBarBtnSep5.Size = new System.Drawing.Size(6, 23);
            // 
            // toolBarBtnSave
            // 
            this.toolBarBtnSave.ImageIndex = 4;
            this.toolBarBtnSave.Name = "toolBarBtnSave";
            this.toolBarBtnSave.Size = new System.Drawing.Size(24, 20);
            this.toolBarBtnSave.ToolTipText = "Сохранить в файл";
            // 
            // tbDiv
            // 
            this.tbDiv.Name = "tbDiv";
            this.tbDiv.Size = new System.Drawing.Size(6, 23);
            // 
            // toolBarBtnDel
            // 
            this.toolBarBtnDel.ImageIndex = 5;
            this.toolBarBtnDel.Name = "toolBarBtnDel";
            this.toolBarBtnDel.Size = new System.Drawing.Size(24, 20);
            this.toolBarBtnDel.ToolTipText = "Удалить сообщение";
            // 
            // tbSum
            // 
            this.tbSum.ImageIndex = 10;
            this.tbSum.Name = "tbSum";
            this.tbSum.Size = new System.Drawing.Size(24, 20);
            this.tbSum.ToolTipText = "Сумма ЭС";
            // 
            // labelText
            // 
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(117, 20);
            this.labelText.Text = "Обновление списка";
            this.labelText.Visible = false;
            // 
            // labelCount
            // 
            this.labelCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.labelCount.AutoSize = false;
            this.labelCount.Font = new System.Drawing.Font("Tahoma", 7.5F);
            this.labelCount.Image = ((System.Drawing.Image)(resources.GetObject("labelCount.Image")));
            this.labelCount.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCount.Name = "labelCount";
            this.labelCount.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelCount.Size = new System.Drawing.Size(65, 20);
            this.labelCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCount.ToolTipText = "Всего записей";
            // 
            // labelSel
            // 
            this.labelSel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.labelSel.AutoSize = false;
            this.labelSel.Font = new System.Drawing.Font("Tahoma", 7.5F);
            this.labelSel.Image = ((System.Drawing.Image)(resources.GetObject("labelSel.Image")));
            this.labelSel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelSel.Name = "labelSel";
            this.labelSel.Size = new System.Drawing.Size(65, 20);
            this.labelSel.ToolTipText = "Количество выделенных записей";
            // 
            // btnBreak
            // 
            this.btnBreak.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnBreak.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBreak.Image = ((System.Drawing.Image)(resources.GetObject("btnBreak.Image")));
            this.btnBreak.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBreak.Name = "btnBreak";
            this.btnBreak.Size = new System.Drawing.Size(24, 20);
            this.btnBreak.ToolTipText = "Остановить";
            this.btnBreak.Visible = false;
            this.btnBreak.Click += new System.EventHandler(this.btnBreak_Click);
            // 
            // lvStorage
            // 
            this.lvStorage.BackColor = System.Drawing.SystemColors.Window;
            this.lvStorage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvStorage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvStorage.FullRowSelect = true;
            this.lvStorage.GridLines = true;
            this.lvStorage.HideSelection = false;
            this.lvStorage.Location = new System.Drawing.Point(0, 0);
            this.lvStorage.Name = "lvStorage";
            this.lvStorage.OwnerDraw = true;
            this.lvStorage.Size = new System.Drawing.Size(737, 383);
            this.lvStorage.SmallImageList = this.imageListED;
            this.lvStorage.StateImageList = this.imageListState;
            this.lvStorage.TabIndex = 4;
            this.lvStorage.UseCompatibleStateImageBehavior = false;
            this.lvStorage.View = System.Windows.Forms.View.Details;
            this.lvStorage.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.lvStorage_DrawItem);
            this.lvStorage.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvStorage_DrawSubItem);
            this.lvStorage.SelectedIndexChanged += new System.EventHandler(this.lvStorage_SelectedIndexChanged);
            this.lvStorage.MouseLeave += new System.EventHandler(this.lvStorage_MouseLeave);
            this.lvStorage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvStorage_MouseMove);
            this.lvStorage.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvStorage_ColumnClick);
            this.lvStorage.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvStorage_DrawColumnHeader);
            this.lvStorage.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvStorage_ItemSelectionChanged);
            this.lvStorage.DoubleClick += new System.EventHandler(this.lvStorage_DoubleClick);
            this.lvStorage.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lvStorage_ColumnWidthChanged);
            this.lvStorage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StgControl_KeyDown);
            this.lvStorage.KeyUp += new System.Windows.Forms.KeyEventHandler(this.StgControl_KeyUp);
            // 
            // imageListState
            // 
            this.imageListState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListState.ImageStream")));
            this.imageListState.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListState.Images.SetKeyName(0, "");
            this.imageListState.Images.SetKeyName(1, "");
            this.imageListState.Images.SetKeyName(2, "");
            this.imageListState.Images.SetKeyName(3, "");
            this.imageListState.Images.SetKeyName(4, "");
            this.imageListState.Images.SetKeyName(5, "");
            this.imageListState.Images.SetKeyName(6, "");
            this.imageListState.Images.SetKeyName(7, "");
            this.imageListState.Images.SetKeyName(8, "");
            this.imageListState.Images.SetKeyName(9, "state_indeterminate.ico");
            this.imageListState.Images.SetKeyName(10, "");
            // 
            // ctxMenu
            // 
            this.ctxMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mIRefresh,
            this.menuItem1,
            this.mILook,
            this.mIPrint,
            this.menuItem2,
            this.mICase,
            this.mITT,
            this.mIFilter,
            this.mIToolBar,
            this.menuItem3,
            this.mISave,
            this.menuItem5,
            this.mIDel});
            this.ctxMenu.Name = "contextMenu";
            this.ctxMenu.Size = new System.Drawing.Size(218, 284);
            // 
            // mIRefresh
            // 
            this.mIRefresh.Image = ((System.Drawing.Image)(resources.GetObject("mIRefresh.Image")));
            this.mIRefresh.Name = "mIRefresh";
            this.mIRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mIRefresh.Size = new System.Drawing.Size(217, 26);
            this.mIRefresh.Text = "Обновить";
            this.mIRefresh.Click += new System.EventHandler(this.mIRefresh_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Name = "menuItem1";
            this.menuItem1.Size = new System.Drawing.Size(214, 6);
            // 
            // mILook
            // 
            this.mILook.Image = ((System.Drawing.Image)(resources.GetObject("mILook.Image")));
            this.mILook.Name = "mILook";
            this.mILook.Size = new System.Drawing.Size(217, 26);
            this.mILook.Text = "Просмотр";
            this.mILook.Click += new System.EventHandler(this.mILook_Click);
            // 
            // mIPrint
            // 
            this.mIPrint.Image = ((System.Drawing.Image)(resources.GetObject("mIPrint.Image")));
            this.mIPrint.Name = "mIPrint";
            this.mIPrint.Size = new System.Drawing.Size(217, 26);
            this.mIPrint.Text = "Печать";
            this.mIPrint.Visible = false;
            // 
            // menuItem2
            // 
            this.menuItem2.Name = "menuItem2";
            this.menuItem2.Size = new System.Drawing.Size(214, 6);
            // 
            // mICase
            // 
            this.mICase.Image = ((System.Drawing.Image)(resources.GetObject("mICase.Image")));
            this.mICase.Name = "mICase";
            this.mICase.Size = new System.Drawing.Size(217, 26);
            this.mICase.Text = "Выбрать столбцы";
            this.mICase.Click += new System.EventHandler(this.mICase_Click);
            // 
            // mITT
            // 
            this.mITT.Image = ((System.Drawing.Image)(resources.GetObject("mITT.Image")));
            this.mITT.Name = "mITT";
            this.mITT.Size = new System.Drawing.Size(217, 26);
            this.mITT.Text = "Всплывающая подсказка";
            this.mITT.Click += new System.EventHandler(this.mITT_Click);
            // 
            // mIFilter
            // 
            this.mIFilter.Image = ((System.Drawing.Image)(resources.GetObject("mIFilter.Image")));
            this.mIFilter.Name = "mIFilter";
            this.mIFilter.Size = new System.Drawing.Size(217, 26);
            this.mIFilter.Text = "Фильтрация";
            this.mIFilter.Visible = false;
            // 
            // mIToolBar
            // 
            this.mIToolBar.Name = "mIToolBar";
            this.mIToolBar.Size = new System.Drawing.Size(217, 26);
            this.mIToolBar.Text = "Дополнительные кнопки";
            this.mIToolBar.Click += new System.EventHandler(this.mIToolBar_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Name = "menuItem3";
            this.menuItem3.Size = new System.Drawing.Size(214, 6);
            // 
            // mISave
            // 
            this.mISave.Image = ((System.Drawing.Image)(resources.GetObject("mISave.Image")));
            this.mISave.Name = "mISave";
            this.mISave.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.mISave.Size = new System.Drawing.Size(217, 26);
            this.mISave.Text = "Сохранить в файл";
            this.mISave.Click += new System.EventHandler(this.mISave_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Name = "menuItem5";
            this.menuItem5.Size = new System.Drawing.Size(214, 6);
            // 
            // mIDel
            // 
            this.mIDel.Image = ((System.Drawing.Image)(resources.GetObject("mIDel.Image")));
            this.mIDel.Name = "mIDel";
            this.mIDel.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.mIDel.Size = new System.Drawing.Size(217, 26);
            this.mIDel.Text = "Удалить сообщение";
            this.mIDel.Click += new System.EventHandler(this.mIDel_Click);
            // 
            // StgControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ContextMenuStrip = this.ctxMenu;
            this.Controls.Add(this.lvStorage);
            this.Controls.Add(this.panel);
            this.Name = "StgControl";
            this.Size = new System.Drawing.Size(737, 406);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StgControl_KeyDown);
            this.VisibleChanged += new System.EventHandler(this.StgControl_VisibleChanged);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.StgControl_KeyUp);
            this.panel.ResumeLayout(false);
            this.toolBar.ResumeLayout(false);
            this.toolBar.PerformLayout();
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

	}
}
