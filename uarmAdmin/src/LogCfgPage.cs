/*
 * Shows the program's operation logs as a tree of date folders, machines and log files, and checks
 * each file's integrity in the background. RefreshLogTree rebuilds the tree and then starts the
 * background worker. The worker walks the same nodes, using the file path in each level-2 node's
 * Tag and the machine map in each date node's Tag, and marks every node valid or faulty through
 * its image index. Selecting a file node loads that file's records into the list, filtered by the
 * record-type menu. The selected file can then be searched, or printed as a report built in a
 * temporary file. Whole date ranges and any error-hash files can be archived to zip, and
 * optionally removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using obveza.Logs;
using obveza.Tools;
using uarm.Admin.Properties;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Common.UI;
using uarm.Logs.UI;
using uarm.Usr;

namespace uarm.Admin
{
    /// <summary>
    /// страница списка протоколов
    /// </summary>
    public class LogCfgPage : ConfigPage
    {
        /// <summary>
        /// Owns the image lists, the filter menu and the tooltip, so disposing it releases them
        /// together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ImageList imageListLog;
        private Panel panel2;
        private Button bFind;
        private Button bFilter;
        private Button bSave;
        private Button bPrint;
        private Button bRefresh;
        private ImageList imageListFilter;
        private System.Windows.Forms.Label lLogName;
        private System.Windows.Forms.Panel panelLog;
        private System.Windows.Forms.SplitContainer split;
        private System.Windows.Forms.TreeView treeViewProtocols;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView listViewProtocols;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.TextBox textBoxProtocolDetail;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusLog;
        private System.Windows.Forms.ToolStripProgressBar statusLogProgress;
        private System.Windows.Forms.ToolStripStatusLabel stopLabel;
        private System.ComponentModel.BackgroundWorker integrityCheckBackgroundWorker;
        private System.Windows.Forms.TextBox tbTextToFind;
        private System.Windows.Forms.ImageList imageListTreeLog;
        private System.Windows.Forms.ContextMenuStrip cmsFilter;
        private ToolStripMenuItem tsmiError;
        private ToolStripMenuItem tsmiWarning;
        private ToolStripMenuItem tsmiInfo;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem tsmiTrace;
        /// <summary>
        /// File node (tree level 2) whose records are shown in the list. It is null after every
        /// tree rebuild, and SelectBranch draws it and its two ancestors in bold.
        /// </summary>
        private TreeNode nodeCurrent;
        /// <summary>
        /// Bold copy of the tree font, used by SelectBranch to mark the path to nodeCurrent.
        /// </summary>
        private Font fontBold;
        /// <summary>
        /// Number of files the worker has checked so far in the current run. It is reported as the
        /// progress value and compared with statusLogProgress.Maximum, which addFilesToNode sets to
        /// the number of file nodes.
        /// </summary>
        private int checkedFiles;
        /// <summary>
        /// Last search hit in the list. Searching continues after it, and it becomes null once the
        /// end of the list is reached.
        /// </summary>
        private ListViewItem itemFind;
        /// <summary>
        /// Temporary report path written by GenerateRepLog; PrintLog previews this file and then
        /// deletes it.
        /// </summary>
        private string strLogReportFileName;

        /// <summary>
        /// Disposes the component container only on an explicit dispose, never from the finalizer
        /// path, and then lets the base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The image lists are filled with blank 16x16 placeholders, and the code
        /// relies only on their indexes. In the tree list, 0, 1 and 2 are unchecked date, machine
        /// and file nodes; 3, 4 and 5 are the same nodes after a successful check; 6, 7 and 8 are
        /// the same nodes after a failed one.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogCfgPage));
            this.imageListLog = new System.Windows.Forms.ImageList(this.components);
            this.imageListFilter = new System.Windows.Forms.ImageList(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.bFind = new System.Windows.Forms.Button();
            this.bFilter = new System.Windows.Forms.Button();
            this.cmsFilter = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiError = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiWarning = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiTrace = new System.Windows.Forms.ToolStripMenuItem();
            this.bSave = new System.Windows.Forms.Button();
            this.bPrint = new System.Windows.Forms.Button();
            this.bRefresh = new System.Windows.Forms.Button();
            this.panelLog = new System.Windows.Forms.Panel();
            this.split = new System.Windows.Forms.SplitContainer();
            this.treeViewProtocols = new System.Windows.Forms.TreeView();
            this.imageListTreeLog = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.listViewProtocols = new System.Windows.Forms.ListView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.textBoxProtocolDetail = new System.Windows.Forms.TextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLog = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLogProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.stopLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.integrityCheckBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.tbTextToFind = new System.Windows.Forms.TextBox();
            this.lLogName = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            System.Windows.Forms.ColumnHeader columnCurrentMark = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeaderDate = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeaderComp = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeaderUser = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeaderType = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeaderText = new System.Windows.Forms.ColumnHeader();
            this.panel2.SuspendLayout();
            this.cmsFilter.SuspendLayout();
            this.panelLog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.split)).BeginInit();
            this.split.Panel1.SuspendLayout();
            this.split.Panel2.SuspendLayout();
            this.split.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // columnCurrentMark
            // 
            columnCurrentMark.Text = "";
            columnCurrentMark.Width = 20;
            // 
            // columnHeaderDate
            // 
            columnHeaderDate.Text = "Дата и время";
            columnHeaderDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            columnHeaderDate.Width = 150;
            // 
            // columnHeaderComp
            // 
            columnHeaderComp.Text = "Компьютер";
            columnHeaderComp.Width = 100;
            // 
            // columnHeaderUser
            // 
            columnHeaderUser.Text = "Персонал";
            columnHeaderUser.Width = 120;
            // 
            // columnHeaderType
            // 
            columnHeaderType.Text = "Действие";
            columnHeaderType.Width = 100;
            // 
            // columnHeaderText
            // 
            columnHeaderText.Text = "Текст";
            columnHeaderText.Width = 141;
            // 
            // imageListLog
            // 
            for (int i = 0; i < 4; i++) this.imageListLog.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок типов записей
            this.imageListLog.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLog.Images.SetKeyName(0, "");
            this.imageListLog.Images.SetKeyName(1, "");
            this.imageListLog.Images.SetKeyName(2, "");
            this.imageListLog.Images.SetKeyName(3, "");
            // 
            // imageListFilter
            // 
            for (int i = 0; i < 6; i++) this.imageListFilter.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок кнопок
            this.imageListFilter.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListFilter.Images.SetKeyName(0, "filter.ico");
            this.imageListFilter.Images.SetKeyName(1, "filter_on.ico");
            this.imageListFilter.Images.SetKeyName(2, "restart.gif");
            this.imageListFilter.Images.SetKeyName(3, "print.ico");
            this.imageListFilter.Images.SetKeyName(4, "save.ico");
            this.imageListFilter.Images.SetKeyName(5, "search.ico");
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tbTextToFind);
            this.panel2.Controls.Add(this.lLogName);
            this.panel2.Controls.Add(this.bFind);
            this.panel2.Controls.Add(this.bFilter);
            this.panel2.Controls.Add(this.bSave);
            this.panel2.Controls.Add(this.bPrint);
            this.panel2.Controls.Add(this.bRefresh);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(816, 50);
            this.panel2.TabIndex = 13;
            // 
            // bFind
            // 
            this.bFind.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bFind.ImageIndex = 5;
            this.bFind.ImageList = this.imageListFilter;
            this.bFind.Location = new System.Drawing.Point(355, 10);
            this.bFind.Name = "bFind";
            this.bFind.Size = new System.Drawing.Size(35, 30);
            this.bFind.TabIndex = 4;
            this.toolTip.SetToolTip(this.bFind, "Поиск записей ПВО");
            this.bFind.UseVisualStyleBackColor = true;
            this.bFind.Click += new System.EventHandler(this.bClick);
            // 
            // bFilter
            // 
            this.bFilter.ContextMenuStrip = this.cmsFilter;
            this.bFilter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bFilter.ImageIndex = 0;
            this.bFilter.ImageList = this.imageListFilter;
            this.bFilter.Location = new System.Drawing.Point(130, 10);
            this.bFilter.Name = "bFilter";
            this.bFilter.Size = new System.Drawing.Size(35, 30);
            this.bFilter.TabIndex = 3;
            this.toolTip.SetToolTip(this.bFilter, "Фильтр записей ПВО");
            this.bFilter.UseVisualStyleBackColor = true;
            this.bFilter.Click += new System.EventHandler(this.bClick);
            // 
            // cmsFilter
            // 
            this.cmsFilter.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cmsFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiError,
            this.tsmiWarning,
            this.tsmiInfo,
            this.tsmiTrace});
            this.cmsFilter.Name = "cmsFilter";
            this.cmsFilter.Size = new System.Drawing.Size(170, 92);
            // 
            // tsmiError
            // 
            this.tsmiError.Checked = true;
            this.tsmiError.CheckOnClick = true;
            this.tsmiError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiError.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiError.Name = "tsmiError";
            this.tsmiError.Size = new System.Drawing.Size(169, 22);
            this.tsmiError.Text = "Ошибки";
            this.tsmiError.CheckedChanged += new System.EventHandler(this.tsmiError_CheckedChanged);
            // 
            // tsmiWarning
            // 
            this.tsmiWarning.Checked = true;
            this.tsmiWarning.CheckOnClick = true;
            this.tsmiWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiWarning.Name = "tsmiWarning";
            this.tsmiWarning.Size = new System.Drawing.Size(169, 22);
            this.tsmiWarning.Text = "Предупреждения";
            this.tsmiWarning.CheckedChanged += new System.EventHandler(this.tsmiError_CheckedChanged);
            // 
            // tsmiInfo
            // 
            this.tsmiInfo.Checked = true;
            this.tsmiInfo.CheckOnClick = true;
            this.tsmiInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiInfo.Name = "tsmiInfo";
            this.tsmiInfo.Size = new System.Drawing.Size(169, 22);
            this.tsmiInfo.Text = "Информация";
            this.tsmiInfo.CheckedChanged += new System.EventHandler(this.tsmiError_CheckedChanged);
            // 
            // tsmiTrace
            // 
            this.tsmiTrace.Checked = true;
            this.tsmiTrace.CheckOnClick = true;
            this.tsmiTrace.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiTrace.Name = "tsmiTrace";
            this.tsmiTrace.Size = new System.Drawing.Size(169, 22);
            this.tsmiTrace.Text = "Трассировка";
            this.tsmiTrace.CheckedChanged += new System.EventHandler(this.tsmiError_CheckedChanged);
            // 
            // bSave
            // 
            this.bSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bSave.ImageIndex = 4;
            this.bSave.ImageList = this.imageListFilter;
            this.bSave.Location = new System.Drawing.Point(90, 10);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(35, 30);
            this.bSave.TabIndex = 2;
            this.toolTip.SetToolTip(this.bSave, "Выгрузка ПВО в файл");
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bClick);
            // 
            // bPrint
            // 
            this.bPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bPrint.ImageIndex = 3;
            this.bPrint.ImageList = this.imageListFilter;
            this.bPrint.Location = new System.Drawing.Point(50, 10);
            this.bPrint.Name = "bPrint";
            this.bPrint.Size = new System.Drawing.Size(35, 30);
            this.bPrint.TabIndex = 1;
            this.toolTip.SetToolTip(this.bPrint, "Печать ПВО");
            this.bPrint.UseVisualStyleBackColor = true;
            this.bPrint.Click += new System.EventHandler(this.bClick);
            // 
            // bRefresh
            // 
            this.bRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bRefresh.ImageIndex = 2;
            this.bRefresh.ImageList = this.imageListFilter;
            this.bRefresh.Location = new System.Drawing.Point(10, 10);
            this.bRefresh.Name = "bRefresh";
            this.bRefresh.Size = new System.Drawing.Size(35, 30);
            this.bRefresh.TabIndex = 0;
            this.toolTip.SetToolTip(this.bRefresh, "Обновить список и проверить целостность ПВО ");
            this.bRefresh.UseVisualStyleBackColor = true;
            this.bRefresh.Click += new System.EventHandler(this.bClick);
            // 
            // panelLog
            // 
            this.panelLog.Controls.Add(this.split);
            this.panelLog.Controls.Add(this.statusStrip1);
            this.panelLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLog.Location = new System.Drawing.Point(0, 50);
            this.panelLog.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelLog.Name = "panelLog";
            this.panelLog.Size = new System.Drawing.Size(816, 552);
            this.panelLog.TabIndex = 14;
            // 
            // split
            // 
            this.split.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split.Location = new System.Drawing.Point(0, 0);
            this.split.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.split.Name = "split";
            // 
            // split.Panel1
            // 
            this.split.Panel1.Controls.Add(this.treeViewProtocols);
            // 
            // split.Panel2
            // 
            this.split.Panel2.Controls.Add(this.splitContainer1);
            this.split.Panel2.Padding = new System.Windows.Forms.Padding(1);
            this.split.Size = new System.Drawing.Size(816, 530);
            this.split.SplitterDistance = 218;
            this.split.TabIndex = 9;
            // 
            // treeViewProtocols
            // 
            this.treeViewProtocols.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeViewProtocols.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewProtocols.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.treeViewProtocols.HideSelection = false;
            this.treeViewProtocols.ImageIndex = 0;
            this.treeViewProtocols.ImageList = this.imageListTreeLog;
            this.treeViewProtocols.Location = new System.Drawing.Point(0, 0);
            this.treeViewProtocols.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.treeViewProtocols.Name = "treeViewProtocols";
            this.treeViewProtocols.SelectedImageIndex = 0;
            this.treeViewProtocols.Size = new System.Drawing.Size(216, 528);
            this.treeViewProtocols.TabIndex = 0;
            this.treeViewProtocols.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewProtocols_AfterSelect);
            // 
            // imageListTreeLog
            // 
            for (int i = 0; i < 12; i++) this.imageListTreeLog.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок дерева
            this.imageListTreeLog.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTreeLog.Images.SetKeyName(0, "folder_dis.gif");
            this.imageListTreeLog.Images.SetKeyName(1, "progs_dis.png");
            this.imageListTreeLog.Images.SetKeyName(2, "doc.ico");
            this.imageListTreeLog.Images.SetKeyName(3, "folder.ico");
            this.imageListTreeLog.Images.SetKeyName(4, "progs.ico");
            this.imageListTreeLog.Images.SetKeyName(5, "doc.gif");
            this.imageListTreeLog.Images.SetKeyName(6, "folder_err.gif");
            this.imageListTreeLog.Images.SetKeyName(7, "progs_err.gif");
            this.imageListTreeLog.Images.SetKeyName(8, "doc_bad.ico");
            this.imageListTreeLog.Images.SetKeyName(9, "warning.png");
            this.imageListTreeLog.Images.SetKeyName(10, "doc_dis.gif");
            this.imageListTreeLog.Images.SetKeyName(11, "window10e.gif");
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.splitContainer1.Location = new System.Drawing.Point(1, 1);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listViewProtocols);
            this.splitContainer1.Panel1.Controls.Add(this.splitter1);
            this.splitContainer1.Panel1.Controls.Add(this.textBoxProtocolDetail);
            this.splitContainer1.Panel2Collapsed = true;
            this.splitContainer1.Size = new System.Drawing.Size(590, 526);
            this.splitContainer1.SplitterDistance = 161;
            this.splitContainer1.TabIndex = 0;
            // 
            // listViewProtocols
            // 
            this.listViewProtocols.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewProtocols.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnCurrentMark,
            columnHeaderDate,
            columnHeaderComp,
            columnHeaderUser,
            columnHeaderType,
            columnHeaderText});
            this.listViewProtocols.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewProtocols.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.listViewProtocols.FullRowSelect = true;
            this.listViewProtocols.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewProtocols.Location = new System.Drawing.Point(0, 0);
            this.listViewProtocols.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.listViewProtocols.MultiSelect = false;
            this.listViewProtocols.Name = "listViewProtocols";
            this.listViewProtocols.Size = new System.Drawing.Size(590, 448);
            this.listViewProtocols.SmallImageList = this.imageListLog;
            this.listViewProtocols.TabIndex = 1;
            this.listViewProtocols.UseCompatibleStateImageBehavior = false;
            this.listViewProtocols.View = System.Windows.Forms.View.Details;
            this.listViewProtocols.SelectedIndexChanged += new System.EventHandler(this.OnListViewLogSelectedIndexChanged);
            this.listViewProtocols.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewProtocols_KeyDown);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 448);
            this.splitter1.Margin = new System.Windows.Forms.Padding(4);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(590, 4);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // textBoxProtocolDetail
            // 
            this.textBoxProtocolDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBoxProtocolDetail.Location = new System.Drawing.Point(0, 452);
            this.textBoxProtocolDetail.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxProtocolDetail.Multiline = true;
            this.textBoxProtocolDetail.Name = "textBoxProtocolDetail";
            this.textBoxProtocolDetail.Size = new System.Drawing.Size(590, 74);
            this.textBoxProtocolDetail.TabIndex = 2;
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLog,
            this.statusLogProgress,
            this.stopLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 530);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(816, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 10;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLog
            // 
            this.statusLog.Name = "statusLog";
            this.statusLog.Size = new System.Drawing.Size(796, 17);
            this.statusLog.Spring = true;
            this.statusLog.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statusLogProgress
            // 
            this.statusLogProgress.Name = "statusLogProgress";
            this.statusLogProgress.Size = new System.Drawing.Size(133, 23);
            this.statusLogProgress.ToolTipText = "Выполняется проверка ПВО";
            this.statusLogProgress.Value = 30;
            this.statusLogProgress.Visible = false;
            // 
            // stopLabel
            // 
            this.stopLabel.Name = "stopLabel";
            this.stopLabel.Size = new System.Drawing.Size(0, 17);
            this.stopLabel.ToolTipText = "Прервать проверку ПВО";
            // 
            // integrityCheckBackgroundWorker
            // 
            this.integrityCheckBackgroundWorker.WorkerReportsProgress = true;
            this.integrityCheckBackgroundWorker.WorkerSupportsCancellation = true;
            this.integrityCheckBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bckGrnd_DoWork);
            this.integrityCheckBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bckGrnd_ProgressChanged);
            this.integrityCheckBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bckGrnd_RunWorkerCompleted);
            // 
            // tbTextToFind
            // 
            this.tbTextToFind.Location = new System.Drawing.Point(170, 15);
            this.tbTextToFind.Name = "tbTextToFind";
            this.tbTextToFind.Size = new System.Drawing.Size(180, 20);
            this.tbTextToFind.TabIndex = 7;
            // 
            // lLogName
            // 
            this.lLogName.AutoSize = true;
            this.lLogName.Location = new System.Drawing.Point(220, 17);
            this.lLogName.Name = "lLogName";
            this.lLogName.Size = new System.Drawing.Size(0, 13);
            this.lLogName.TabIndex = 5;
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 15000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            // 
            // LogCfgPage
            // 
            this.Controls.Add(this.panelLog);
            this.Controls.Add(this.panel2);
            this.Name = "LogCfgPage";
            this.Size = new System.Drawing.Size(816, 602);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.cmsFilter.ResumeLayout(false);
            this.panelLog.ResumeLayout(false);
            this.panelLog.PerformLayout();
            this.split.Panel1.ResumeLayout(false);
            this.split.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.split)).EndInit();
            this.split.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);

        }


        /// <summary>
        /// fontBold is copied from the tree font after AdaptFontSize has run, so the bold font uses
        /// whatever size that call leaves.
        /// </summary>
        public LogCfgPage()
        {
            InitializeComponent();
            AdaptFontSize();
            fontBold = new Font(treeViewProtocols.Font, FontStyle.Bold);
        }

        #region Overrides
        /// <summary>
        /// Every time the page is loaded, the tree is rebuilt and a new integrity check starts. The
        /// method always reports success.
        /// </summary>
        public override bool LoadPage()
        {
            RefreshLogTree();
            return true;
        }
        #endregion // Overrides
        #region Обработчики событий компонент

        /// <summary>
        /// One handler serves all five toolbar buttons and picks the action by comparing the
        /// sender's reference.
        /// </summary>
        private void bClick(object sender, EventArgs e)
        {
            if (sender == bRefresh)
            {
                RefreshLogTree();
                return;
            }
            if (sender == bPrint)
            {
                PrintLog();
                return;
            }
            if (sender == bSave)
            {
                backupLogs();
                return;
            }
            if (sender == bFind)
            {
                FindInLog();
                return;
            }
            if (sender == bFilter)
            {
                LogFilterList();
            }
        }

        /// <summary>
        /// обработчик события "изменилось выделение в списке логов"
        /// </summary>
        private void OnListViewLogSelectedIndexChanged(object sender, EventArgs e)
        {
            // The last sub-item holds the record text column. With nothing selected, the detail
            // box is cleared.
            ListViewItem selectedLogItem = GetLogSelectedItem();
            string strDetail = "";
            if (selectedLogItem != null)
                strDetail = selectedLogItem.SubItems[selectedLogItem.SubItems.Count - 1].Text;
            textBoxProtocolDetail.Text = strDetail;


        }

        private void treeViewProtocols_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The list is reloaded before the print button state is computed, because that state
            // depends on how many items are in the list.
            SwitchViewLog();
            OnUpdateProtocolUI();
        }

        private void treeViewProtocols_DoubleClick(object sender, EventArgs e)
        {
            SwitchViewLog();
        }

        private void treeViewProtocols_Click(object sender, EventArgs e)
        {
            SwitchViewLog();
        }

        /// <summary>
        /// эксперимент: обработка событий от других компонент для обновления состоявния данной
        /// обработчик можно располагать где угодно, здесь он для прзрачности обработки
        /// </summary>
        private void OnUpdateProtocolUI()
        {
            // Printing needs a file node with at least one visible record. GenerateRepLog reads
            // Items[0], so an empty list must not reach it.
            bool bEnableForReport = false;
            TreeNode selectedNode = treeViewProtocols.SelectedNode;
            if (selectedNode != null)
                bEnableForReport = (selectedNode.Level == 2);
            bPrint.Enabled = bEnableForReport && listViewProtocols.Items.Count > 0;
            splitContainer1.Panel2Collapsed = true;

        }

        /// <summary>
        /// выбор другой ветви
        /// </summary>
        private void SwitchViewLog()
        {
            // Only level-2 file nodes switch the view. The old path is un-bolded before
            // nodeCurrent changes, and the new path is bolded inside one BeginUpdate/EndUpdate
            // pair.
            TreeNode lognode = GetSelectedNode();
            if (lognode != null && lognode != nodeCurrent) // совпадения не бывает, но для прозрачности
            {
                treeViewProtocols.BeginUpdate();
                SelectBranch(nodeCurrent, false);
                nodeCurrent = lognode;
                SelectBranch(nodeCurrent, true);
                treeViewProtocols.EndUpdate();
                // The records of the new file are loaded only after nodeCurrent has been set,
                // because RefreshProtocolList reads the path from its Tag.
                RefreshProtocolList();
            }
        }


        #endregion // Обработчики событий компонент


        #region // private и protected методы

        /// <summary>
        /// выделенный в списке лог документ
        /// </summary>
        private ListViewItem GetLogSelectedItem()
        {
            if (listViewProtocols.SelectedItems != null && listViewProtocols.SelectedItems.Count > 0)
                return listViewProtocols.SelectedItems[0];
            return null;
        }

        /// <summary>
        /// выделенный в дереве узел или null
        /// </summary>
        private TreeNode GetSelectedNode()
        {
            // Date and machine nodes (levels 0 and 1) give null, so only nodes that carry a file
            // path in their Tag are returned.
            TreeNode lognode = treeViewProtocols.SelectedNode;
            if (lognode != null && lognode.Level == 2)
                return lognode;
            return null;
        }

        /// <summary>
        /// полное обновление перед показом страницы
        /// </summary>
        private void RefreshLogTree()
        {
            // The background check enumerates the tree's nodes, so a rebuild is refused while it
            // runs. In that case the request is silently ignored.
            if (integrityCheckBackgroundWorker.IsBusy)
                return;
            // Clearing nodeCurrent makes the following RefreshProtocolList empty the list without
            // loading any file.
            nodeCurrent = null;
            WaitBox.Show("Чтение списка ПВО", 0);
            // Reset here because addFilesToNode increments Maximum once for each file node it
            // adds.
            statusLogProgress.Maximum = 0;
            RefreshProtocolList();
            treeViewProtocols.BeginUpdate();
            treeViewProtocols.Nodes.Clear();
            // Each date counter produces one root node, in the order the counters are returned.
            foreach (LogsCounter logsCounter in (ObvezaLog.MainLogsDirectory as HashedMainLogsDirectory).getDateRecordCounters())
            {
                ReadDirLogs(logsCounter.Directory);
            }
            // The ErrorHash root, when present, is added after all date roots.
            if (ErrorHashFile.exists())
            {
                ReadErrorHashesLogs();
            }
            treeViewProtocols.EndUpdate();
            OnUpdateProtocolUI();
            WaitBox.Close();
            // Started only after the tree is complete, because the worker reads the finished nodes
            // and their Tags.
            integrityCheckBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Turns an eight-character yyyyMMdd name into yyyy.MM.dd; for example "ABCDEFGH" gives
        /// "ABCD.EF.GH". Shorter input makes Substring throw. backupLogs parses this same format
        /// with ParseExact.
        /// </summary>
        private string ToDateFormat(string str)
        {
            return string.Format("{0}.{1}.{2}", str.Substring(0, 4), str.Substring(4, 2), str.Substring(6, 2));
        }

        private void ReadDirLogs(HashedDateLogsDirectory dir)
        {
            TreeNode datenode = null;
            List<string> listFiles = new List<string>();
            LogHash.IsAIBRecoveryState = true;
            listFiles.AddRange(dir.getLogFilesFromHash());
            // The date node is added even when the folder lists no files, so that the date still
            // appears in the tree.
            datenode = treeViewProtocols.Nodes.Add(ToDateFormat(dir.SubFolderName));
            if (listFiles.Count == 0)
            {
                // A date with no files gets the error icon and keeps a null Tag. bckGrnd_DoWork
                // treats such a node as lost records and takes the count from the date's counter.
                datenode.SelectedImageIndex = datenode.ImageIndex = 6;
                return;
            }
            datenode.SelectedImageIndex = datenode.ImageIndex = 0;
            // This string Tag is temporary: addFilesToNode replaces it with the machine map at its
            // end.
            datenode.Tag = dir.SubFolderName;
            addFilesToNode(datenode, listFiles, dir.FolderName);
        }

        /// <summary>
        /// Builds one extra root named "ErrorHash" from the error-hash files. It is built only when
        /// at least one such file is listed, and it uses the main log folder as its base.
        /// </summary>
        private void ReadErrorHashesLogs()
        {
            TreeNode originalNode = null;
            List<string> listFiles = new List<string>();
            IEnumerable<string> errorHashFiles = ErrorHashFile.getAll().Select(hash => hash.FullFileName);
            if (errorHashFiles.Any())
            {
                listFiles.AddRange(errorHashFiles);
                originalNode = treeViewProtocols.Nodes.Add("ErrorHash");
                originalNode.SelectedImageIndex = originalNode.ImageIndex = 1;
                originalNode.Tag = ObvezaLog.MainLogsDirectory.FolderName;
                addFilesToNode(originalNode, listFiles, ObvezaLog.MainLogsDirectory.FolderName);
            }
        }

        /// <summary>
        /// Sorts the files under machine nodes, keyed by name within this one date node. The file
        /// name without its extension is split on '_'. With exactly three parts, the machine is
        /// part 1 and the node text is part 2, so "a_M1_x" gives machine "M1" and node "x". With
        /// four or more parts, the machine is part 2 and the node shows the whole name. Names with
        /// fewer than three parts are skipped and are not counted in the progress maximum.
        /// </summary>
        private void addFilesToNode(TreeNode node, List<string> files, string folder_name)
        {
            Dictionary<string, TreeNode> mapLog = new Dictionary<string, TreeNode>();

            // Creates the machine node the first time a machine name appears, so repeated names
            // share one node.
            TreeNode createNode(TreeNode parentNode, string machineName, string nodeText)
            {
                if (!mapLog.ContainsKey(machineName))
                {
                    TreeNode nodeMachine = parentNode.Nodes.Add(machineName);
                    nodeMachine.SelectedImageIndex = nodeMachine.ImageIndex = 1;
                    mapLog.Add(machineName, nodeMachine);
                }

                return mapLog[machineName].Nodes.Add(nodeText);
            }

            foreach (string file in files)
            {
                string nameWithMachine = Path.GetFileNameWithoutExtension(file);
                string[] arrNamePartOnly = nameWithMachine.Split('_');

                if (arrNamePartOnly != null && arrNamePartOnly.Length > 2)
                {
                    TreeNode lognode = arrNamePartOnly.Length < 4 ? createNode(node, arrNamePartOnly[1], arrNamePartOnly[2]) : createNode(node, arrNamePartOnly[2], nameWithMachine);
                    // If file is already a rooted path, Path.Combine returns it unchanged;
                    // otherwise it is placed under folder_name.
                    lognode.Tag = Path.Combine(folder_name, file);
                    lognode.ImageIndex = lognode.SelectedImageIndex = 2;
                    WaitBox.Set("Чтение ПВО: "+nameWithMachine, 0);
                    // Counts only files that received a node, so Maximum matches the number of
                    // files the worker will check.
                    statusLogProgress.Maximum++;
                }
            }

            // The worker recognises a date node that has files by this Dictionary Tag.
            node.Tag = mapLog;
        }

        /// <summary>
        /// Ignores null and any node that is not at level 2, so the first switch, which starts with
        /// nodeCurrent null, is harmless. For a file node, it sets the font on the file, its
        /// machine and its date.
        /// </summary>
        private void SelectBranch(TreeNode lognode, bool bold)
        {
            if (lognode != null && lognode.Level == 2)
            {
                Font f = bold ? fontBold : treeViewProtocols.Font;
                lognode.NodeFont = f;
                lognode.Parent.NodeFont = f;
                lognode.Parent.Parent.NodeFont = f;
            }
        }

        private void stopLabel_Click(object sender, EventArgs e)
        {
            integrityCheckBackgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Runs on the worker thread and walks the tree built by RefreshLogTree. A date node
        /// without a machine map adds its counter value as lost records. That value is found by
        /// turning the node text back into yyyyMMdd, and Single throws unless exactly one counter
        /// matches; the exception then arrives as e.Error in bckGrnd_RunWorkerCompleted.
        /// </summary>
        private void bckGrnd_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            IntegrityCheckingResult result = new IntegrityCheckingResult();
            checkedFiles = 0;
            foreach (TreeNode nodeDate in treeViewProtocols.Nodes)
            {
                if (!(nodeDate.Tag is Dictionary<string, TreeNode> mapLog))
                {
                    int lossCount = (ObvezaLog.MainLogsDirectory as HashedMainLogsDirectory).getDateRecordCounters()
                        .Where(counter => counter.Date == DateTime.Parse(nodeDate.Text).ToString("yyyyMMdd"))
                        .Select(counter => counter.Value)
                        .Single();
                    result.addLoss(lossCount);
                    continue;
                }
                foreach (string key in mapLog.Keys)
                {
                    // checkMachineNode returns true only when cancellation is pending. The break
                    // skips the remaining machines, and the check below then ends the whole run.
                    if (checkMachineNode(nodeDate, mapLog[key], result, worker))
                        break;
                }

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
            }
            // Progress 0 hides the progress bar and the stop label, because setVisible shows them
            // only for values strictly greater than 0.
            worker.ReportProgress(0);
            e.Result = result;
        }

        /// <summary>
        /// For each file it increments All. A missing file counts as lost, and a hash mismatch
        /// counts as a fault. The log file currently being written is treated as valid without
        /// checking its hash.
        /// </summary>
        private bool checkMachineNode(TreeNode dateNode, TreeNode machineNode, IntegrityCheckingResult result, BackgroundWorker worker)
        {
            foreach (TreeNode node in machineNode.Nodes)
            {
                result.incAll();
                bool bValid;
                string path_to_log = (string)node.Tag;
                if (!File.Exists(path_to_log))
                {
                    ObvezaLog.PrintArgs(LogMsgTypes.fault, "Проверка ПВО", "Отсутствует файл ПВО {0}", path_to_log);
                    result.incLoss();
                    bValid = false;
                }
                else
                {
                    bValid = path_to_log == ObvezaLog.LogFileName || LogHashes.checkHash((string)node.Tag);
                    if (!bValid)
                    {
                        ObvezaLog.PrintArgs(LogMsgTypes.fault, "Проверка ПВО", "Нарушена целостность файла ПВО {0}", path_to_log);
                        result.incFault();
                    }

                }
                UpdateTreeNode(dateNode, machineNode, node, bValid);
                // Cancellation is checked after each file, so the file in progress is always
                // counted and drawn first.
                if (worker.CancellationPending)
                    return true;
                checkedFiles++;
                // The value reported is a file count, not a percentage. setVisible compares it
                // with the number of file nodes.
                worker.ReportProgress(checkedFiles);
            }
            return false;
        }

        private delegate void onUpdateTreeNodeHandler(TreeNode datenode, TreeNode machinenode, TreeNode lognode, bool bValid);

        /// <summary>
        /// Node icons and the status label belong to the UI thread, so calls from the worker are
        /// re-sent through Invoke. The machine and date icons stick at their error values, 7 and 6.
        /// For example, a machine whose files check valid, invalid, valid ends at 7 and not at 4.
        /// </summary>
        private void UpdateTreeNode(TreeNode datenode, TreeNode machinenode, TreeNode lognode, bool bValid)
        {
            if (InvokeRequired)
            {
                Invoke(new onUpdateTreeNodeHandler(UpdateTreeNode), datenode, machinenode, lognode, bValid);
                return;
            }
            lognode.SelectedImageIndex = lognode.ImageIndex = bValid ? 5 : 8;
            if (machinenode.ImageIndex != 7)
            {
                machinenode.ImageIndex = machinenode.SelectedImageIndex = !bValid ? 7 : 4;
            }
            if (datenode.ImageIndex != 6)
            {
                datenode.ImageIndex = datenode.SelectedImageIndex = !bValid ? 6 : 3;
            }
            statusLog.Text = "Проверка ПВО: " + (lognode.Tag != null ? lognode.Tag.ToString() : (datenode.Text + machinenode.Text + lognode.Text));
            statusLog.ForeColor = bValid ? SystemColors.ControlText : Color.Red;
        }

        private delegate void SetVisibleDelegate(int percent);
        /// <summary>
        /// Progress is visible only strictly between 0 and Maximum. With Maximum 10, values 1 to 9
        /// show the bar, while 0 and 10 hide it together with the stop label.
        /// </summary>
        private void setVisible(int percent)
        {
            statusLogProgress.Value = percent;
            stopLabel.Visible = statusLogProgress.Visible = statusLogProgress.Value > 0 && statusLogProgress.Value < statusLogProgress.Maximum;
        }

        private void bckGrnd_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Normally raised on the UI thread; the Invoke path covers any other thread.
            if (InvokeRequired)
            {
                Invoke(new SetVisibleDelegate(setVisible), e.ProgressPercentage);
                return;
            }
            setVisible(e.ProgressPercentage);
        }

        private delegate void setTextDelegate(string text, Color color);

        private void setText(string text, Color color)
        {
            statusLog.Text = text;
            statusLog.ForeColor = color;
        }

        /// <summary>
        /// On an error, the message goes both into a message box and into the status bar. A
        /// cancelled run shows "Прервано", and a run that completes is summarised by reportResult.
        /// </summary>
        private void bckGrnd_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string text = "";
            Color color = SystemColors.ControlText;

            if (e.Error != null)
            {
                text = e.Error.Message;
                MessageBox.Show(e.Error.Message);
            }
            else
            {
                text = e.Cancelled ? "Прервано" : reportResult(e.Result as IntegrityCheckingResult, ref color);
            }

            if (InvokeRequired)
            {
                Invoke(new setTextDelegate(setText), text, color);
                return;
            }
            setText(text, color);
        }

        /// <summary>
        /// The text turns red if any file was faulty or lost. For example, All 10, Fault 1, Loss 0
        /// gives "с ошибками" in red. The same summary goes to the tooltip and to the program's own
        /// log, with fault or info level to match.
        /// </summary>
        private string reportResult(IntegrityCheckingResult result, ref Color color)
        {
            bool hasErrors = result.Fault != 0 || result.Loss != 0;
            if (hasErrors)
                color = Color.Red;
            string strText = string.Format("Проверка целостности ПВО завершена {0}.\n Всего файлов: {1}\n Нарушено файлов: {2}\n Отсутствует файлов: {3}",
                !hasErrors ? "успешно" : "с ошибками", result.All, result.Fault, result.Loss);
            statusLog.ToolTipText = strText;
            ObvezaLog.Print(hasErrors ? LogMsgTypes.fault : LogMsgTypes.info, "Проверка ПВО", strText);

            return strText;
        }

        /// <summary>
        /// реализация поиска в logview.итем.текст всех полей
        /// </summary>
        void FindInLog()
        {
            string stringToFind = tbTextToFind.Text;
            if (listViewProtocols.Items.Count <= 0 || string.IsNullOrEmpty(stringToFind))
                return;

            listViewProtocols.Select();
            if (itemFind == null)
            {
                itemFind = listViewProtocols.Items[0];
            }
            do
            {
                if (itemFind.Index + 1 >= listViewProtocols.Items.Count)
                {
                    itemFind = null;
                    break;
                }
                itemFind = listViewProtocols.Items[itemFind.Index + 1];
            } while ((!findInItem(stringToFind)) && itemFind != null);

            if (itemFind == null)
                MessageBox.Show("Поиск <" + stringToFind + "> в протоколе завершен", "Поиск", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// The match is case-insensitive in every column. ListViewItem.Text is the first sub-item,
        /// so the loop over SubItems covers all the columns. A hit is scrolled into view, selected
        /// and focused.
        /// </summary>
        private bool findInItem(string stringToFind)
        {
            if (itemFind.Text.IndexOf(stringToFind, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                itemFind.EnsureVisible();
                itemFind.Focused = itemFind.Selected = true;
                return true;
            }
            foreach (ListViewItem.ListViewSubItem subItem in itemFind.SubItems)
            {
                if (!string.IsNullOrEmpty(subItem.Text))
                {
                    if (subItem.Text.IndexOf(stringToFind, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        itemFind.EnsureVisible();
                        itemFind.Focused = itemFind.Selected = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// фильтрация ошибок, предупреждений, тарссировок
        /// </summary>
        private void LogFilterList()
        {
            // Opens the filter menu at the button's bottom-right corner. Each item's CheckOnClick
            // toggles its own type.
            cmsFilter.Show(bFilter, new Point(bFilter.Width, bFilter.Height));
        }

        /// <summary>
        /// All four filter items share this handler, and every toggle re-reads the whole file.
        /// </summary>
        private void tsmiError_CheckedChanged(object sender, EventArgs e)
        {
            RefreshProtocolList();
        }

        /// <summary>
        /// Each of the four known types passes only if its menu item is checked. Any other type
        /// always passes.
        /// </summary>
        private bool CheckFilter(LogRecord rec)
        {
            switch (rec.Type)
            {
                case LogMsgTypes.fault:   if (!tsmiError.Checked) return false; break;
                case LogMsgTypes.warning: if (!tsmiWarning.Checked) return false; break;
                case LogMsgTypes.info:    if (!tsmiInfo.Checked) return false; break;
                case LogMsgTypes.trace:   if (!tsmiTrace.Checked) return false; break;
            }
            return true;
        }

        /// <summary>
        /// смена отображаемого протокола
        /// </summary>
        void RefreshProtocolList()
        {
            try
            {
                // The background is reset first, so red from a previously shown faulty file does
                // not carry over.
                split.Panel2.BackColor = SystemColors.Window;
                listViewProtocols.BeginUpdate();
                listViewProtocols.Items.Clear();
                textBoxProtocolDetail.Text = null;
                // Records load only for a file node whose Tag is a path to an existing file.
                // Otherwise the list stays empty.
                if (nodeCurrent != null && nodeCurrent.Tag != null && nodeCurrent.Tag is string && File.Exists((string)nodeCurrent.Tag))
                {
                    foreach (LogRecord record in LogWriter.ReadLog((string)nodeCurrent.Tag, 0L, false))
                    {
                        ListViewItem recitem = new ListViewItem(new string[]
                        {
                            "",record.Time,record.Comp,record.User,record.Prog,record.Text
                        });
                        // The numeric record type is used directly as the icon index.
                        // printProtocolItemLines casts it back to the type when printing.
                        recitem.ImageIndex = (int)record.Type;
                        if (CheckFilter(record))
                            listViewProtocols.Items.Add(recitem);
                    }
                    // Index 8 is the icon set by UpdateTreeNode for a file that failed its check,
                    // so the panel turns red while that file is viewed.
                    if (nodeCurrent.ImageIndex == 8)
                        split.Panel2.BackColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                // Any read error is shown to the user, and the finally block still balances
                // BeginUpdate.
                ErrorBox.Show(ex);
            }
            finally
            {
                listViewProtocols.EndUpdate();
            }
        }

        private void listViewProtocols_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F3)
            {
                FindInLog();
            }
        }

        private void PrintLog()
        {
            try
            {
                // The report is generated from the rows currently in the list, so the active
                // filter also limits what is printed.
                GenerateRepLog();
                uarm.Common.UI.UarmPrint.preview(strLogReportFileName, false);
                // The temporary file is removed after the preview returns. If an exception occurs
                // before that line, the file is left in place.
                if (File.Exists(strLogReportFileName))
                    File.Delete(strLogReportFileName);
            }
            catch (Exception error)
            {
                ErrorBox.Show(error);
            }
        }

        private void GenerateRepLog()
        {
            // A random file name in the common temporary folder.
            strLogReportFileName = Path.Combine(uarm.Cfg.UarmCfg.Directories.Common.Tmp, Path.GetRandomFileName() + ".tmp");
            // Written in code page 1251, matching the encoding named in the XML declaration below.
            StreamWriter w = new StreamWriter(strLogReportFileName, false, System.Text.Encoding.GetEncoding(1251));
            w.WriteLine("<?xml version=\"1.0\" encoding=\"WINDOWS-1251\"?>");
            w.WriteLine("<report>");
            w.WriteLine("<header>");
            w.WriteLine("<parameters>");
            w.WriteLine("<reportId>{0}</reportId>", "reportLog");
            w.WriteLine("<media>A4</media>");
            w.WriteLine("<orientation>land</orientation>");
            w.WriteLine("<fontsize>9</fontsize>");
            w.WriteLine("<top>10</top>");
            w.WriteLine("<bottom>10</bottom>");
            w.WriteLine("<left>10</left>");
            w.WriteLine("<right>5</right>");
            w.WriteLine("<repname>{0}</repname>", "Файл протокола");
            w.WriteLine("</parameters>");

            w.WriteLine("<pagetitle>");
            w.WriteLine("<![CDATA[");
            // The first visible row provides the date, computer and user for the page title and
            // for the data header.
            ListViewItem row = listViewProtocols.Items[0];
            printPageHeader(w, row);
            w.WriteLine("]]>");
            w.WriteLine("</pagetitle>");
            w.WriteLine("</header>");
            w.WriteLine("<data>");
            w.WriteLine("<![CDATA[");
            printPageHeader(w, row);
            w.WriteLine();
            // Column widths for the type, time, computer, user, action and text columns. A width
            // of 0 leaves the computer and user columns blank, because printPageHeader already
            // prints them once.
            int[] widthColumns = new int[] { 7, 12, 0, 0, 30, 75 };
            string[][] textColumns = new string[widthColumns.Length][];
            foreach (ListViewItem record in listViewProtocols.Items)
            {
                printProtocolItemLines(w, record, textColumns, widthColumns);
            }

            w.WriteLine("]]>");
            w.WriteLine("</data>");
            w.WriteLine("</report>");

            w.Flush();
            w.Close();
        }

        /// <summary>
        /// печать всех строк одной записи протокола
        /// </summary>
        private void printProtocolItemLines(StreamWriter sw, ListViewItem lr, string[][] columnText, int[] columnWidth)
        {
            // Column 0 is the readable type name, and column 1 is the date-time text split on
            // spaces. Only its second piece, the time, is printed.
            columnText[0] = new string[] { LogRecord.Translate((LogMsgTypes)lr.ImageIndex) };
            columnText[1] = lr.SubItems[1].Text.Split(' ');
            int nRowsTotal = 1;
            for (int col = 2; col < columnWidth.Length; col++)
            {
                if (string.IsNullOrEmpty(lr.SubItems[col].Text) || columnWidth[col] == 0)
                {
                    columnText[col] = new string[] { "" };
                }
                else
                {
                    // A long value is broken into lines no wider than its column, as returned by
                    // StrSplit200.
                    columnText[col] = GenerateReportsHelper.StrSplit200(lr.SubItems[col].Text, columnWidth[col]);
                }
                // A record takes as many lines as its longest wrapped column. For example, action
                // in 2 lines and text in 3 gives 3 lines, and type and time appear only on the
                // first.
                if (nRowsTotal < columnText[col].Length)
                    nRowsTotal = columnText[col].Length;
            }
            for (int i = 0; i < nRowsTotal; i++)
            {
                printProtocolItemLine(sw, columnText, i);
            }
        }

        /// <summary>
        /// печать одной строки записи протокола
        /// </summary>
        private void printProtocolItemLine(StreamWriter sw, string[][] columnText, int rowIndex)
        {
            // These field widths match the header row written by printPageHeader.
            sw.WriteLine("{0,7}|{1,12}| {2,-30}| {3,-75}", rowIndex == 0 ? columnText[0][0] : "",
                                                         rowIndex == 0 ? columnText[1][1] : "",
                                                         rowIndex < columnText[4].Length ? columnText[4][rowIndex] : "",
                                                         rowIndex < columnText[5].Length ? columnText[5][rowIndex] : "");
        }

        /// <summary>
        /// печать заголовков каждой страницы протокола по данным первой записи
        /// </summary>
        private void printPageHeader(StreamWriter sw, ListViewItem row)
        {
            // The date is the part of the first row's date-time text before its first space.
            sw.Write(Resources.aibRepLogHeaderDate + ": " + row.SubItems[1].Text.Split(' ')[0] + ", ");
            sw.Write(Resources.aibRepLogHeaderComputer + ": " + row.SubItems[2].Text + ", ");
            sw.WriteLine(Resources.aibRepLogHeaderUser + ": " + row.SubItems[3].Text);
            sw.WriteLine();
            sw.WriteLine("{0,-7}| {1,-11}| {2,-30}| {3,-75}", Resources.aibRepLogHeaderType, Resources.aibRepLogHeaderTime,
                Resources.aibRepLogHeaderOperation, Resources.aibRepLogHeaderMessage);
            // Written without a newline; the caller's next WriteLine ends the line.
            sw.Write("----------------------------------------------------------------------------------------------------------------------------------");
        }

        /// <summary>
        /// выгрузка в zip
        /// </summary>
        void backupLogs()
        {
            try
            {
                bool bErrorHashExists = ErrorHashFile.exists();
                TreeNode selectedNode = treeViewProtocols.SelectedNode;
                DateTime dateTime = DateTime.Now;
                // The ErrorHash root exists only when ErrorHashFile.exists() was true at the last
                // refresh, and in that case the date is not parsed. The "ErrorHash" text therefore
                // never reaches ParseExact.
                if (selectedNode != null && selectedNode.Level == 0 && !bErrorHashExists)
                {
                    dateTime = DateTime.ParseExact(selectedNode.Text, "yyyy.MM.dd", null);
                }
                string bckdir = "";
                bool bClear = false;
                DateTime dtFrom = dateTime;
                DateTime dtTo = dateTime;
                uarm.Common.UI.BackupLogDialog dialog = new uarm.Common.UI.BackupLogDialog();
                dialog.DateFrom = dtFrom;
                dialog.DateTo = dtTo;
                if (bErrorHashExists)
                {
                    // With error-hash files present, the dialog's date range and clear option
                    // cannot be changed, so the range stays the default single day and nothing is
                    // cleared.
                    dialog.DatesEnabled = false;
                    dialog.DoClearEnabled = false;
                }
                dialog.Dir = uarmUsr.Options["Aib\\LogBackup\\Directory"];
                dialog.DoClear = uarmUsr.Options["Aib\\LogBackup\\Clear"] == "1";
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                bckdir = dialog.Dir;
                bClear = dialog.DoClear;
                dtFrom = dialog.DateFrom;
                dtTo = dialog.DateTo;
                // The chosen folder and clear flag are stored in the user options and offered
                // again next time.
                uarmUsr.Options["Aib\\LogBackup\\Directory"] = bckdir;
                uarmUsr.Options["Aib\\LogBackup\\Clear"] = bClear ? "1" : "0";

                IEnumerable<HashedDateLogsDirectory> logs_directories = (ObvezaLog.MainLogsDirectory as HashedMainLogsDirectory).getDateRecordCounters().Select(counter => counter.Directory);

                // This stays false when there are no date directories. In that case
                // performErrorHashes also deletes log.hash.
                LogHash.IsAIBRecoveryState = false;
                bool wasHaveAnyBadDirs = false;
                if (logs_directories.Any())
                {
                    LogHash.IsAIBRecoveryState = true;
                    // Walks one day at a time and includes both ends. For example, a range of
                    // three consecutive days runs three times. The body always runs at least once,
                    // even if DateTo comes before DateFrom.
                    do
                    {
                        if (archiveHashedLogsDirectory(logs_directories, bckdir, dtFrom, bClear))
                            wasHaveAnyBadDirs = true;
                        dtFrom = dtFrom.AddDays(1);
                    } while (dtTo.Subtract(dtFrom).Days >= 0);

                    // A date that is listed but has a missing folder or a missing hash file is
                    // removed from the index afterwards.
                    if (wasHaveAnyBadDirs)
                        removeNonExistingDirectories(logs_directories, bErrorHashExists);

                }

                if (bErrorHashExists)
                    performErrorHashes(bckdir, wasHaveAnyBadDirs, bClear);

            }
            catch (Exception error)
            {
                ErrorBox.Show(error);
            }

            // The tree is rebuilt after an error as well, but not when the dialog is cancelled.
            RefreshLogTree();
            WaitBox.Close();
        }

        /// <summary>
        /// Returns true only for a date that is listed in the index but whose folder is missing or
        /// lacks exactly one matching .hash file. A date with no index entry returns false and
        /// archives nothing.
        /// </summary>
        private bool archiveHashedLogsDirectory(IEnumerable<HashedDateLogsDirectory> logs_directories, string bckdir, DateTime dtFrom, bool bClear)
        {
            bool wasBadDirectory = false;
            string dateString = dtFrom.ToString("yyyyMMdd");
            HashedDateLogsDirectory date_logs_directory = logs_directories.FirstOrDefault(directory => directory.SubFolderName == dateString);
            if (date_logs_directory != null)
            {
                if (date_logs_directory.isFolderExists() && Directory.GetFiles(date_logs_directory.FolderName, date_logs_directory.SubFolderName + ".hash").Length == 1)

                {
                    // For today's folder a new log is started first, so the log file currently
                    // being written is not the one archived.
                    if (HashedDateLogsDirectory.isTodaySubFolderName(dateString))
                        ObvezaLog.startNewLog();

                    archiveNormalHashedLogsDirectory(date_logs_directory, bckdir, dtFrom.ToString("dd.MM.yyyy"), bClear);
                }
                else
                {
                    wasBadDirectory = true;
                }
            }
            return wasBadDirectory;
            
        }

        /// <summary>
        /// Chooses the first free archive number from 001 upwards. For example, if 001 and 002
        /// exist, 003 is used. The hash file goes in first, then every log file.
        /// </summary>
        private void archiveNormalHashedLogsDirectory(HashedDateLogsDirectory date_logs_directory, string bckdir, string date, bool bClear)
        {
            int i = 0;
            string zipfilename;
            do
            {
                zipfilename = Path.Combine(bckdir, "kbrn_log_" + date_logs_directory.SubFolderName + (++i).ToString("D3") + ".zip");
            }
            while (File.Exists(zipfilename));
            string[] lognames = date_logs_directory.getLogFiles(true);
            WaitBox.Show("Выполняется архивация из " + date_logs_directory.FolderName, lognames.Length + 1);
            int numToClear = 0;
            using (uarmZip arch = new uarmZip(zipfilename))
            {
                WaitBox.Step();
                if (File.Exists(date_logs_directory.HashName))
                {
                    arch.WriteFile(date_logs_directory.HashName, "", "");
                }
                foreach (string logname in lognames)
                {
                    WaitBox.Step();
                    try
                    {
                        // A failed check on a file is shown to the user, but that file is still
                        // added to the archive.
                        LogWriter.Check(logname);
                    }
                    catch (Exception error)
                    {
                        ErrorBox.Show(error);
                    }

                    arch.WriteFile(logname, "", "");
                    numToClear++;
                }
            }
            ObvezaLog.PrintArgs(LogMsgTypes.info, "Выгрузка протоколов", "Протокол за {0} в количестве {1} файлов успешно выгружен в архив {2} пользователем {3}", date, numToClear, zipfilename, uarmUsr.UserName);
            // Only when clearing was requested: today's folder is truncated because it is still in
            // use, and any other date folder is deleted, with the deletion noted in the log.
            if (bClear)
            {
                if (date_logs_directory.IsTodaySubFolder)
                {
                    ObvezaLog.MainLogsDirectory.truncateDateFolderForToday(date_logs_directory);
                }
                else
                {
                    ObvezaLog.MainLogsDirectory.deleteDateFolder(date_logs_directory);
                    ObvezaLog.PrintArgs(LogMsgTypes.info, "Удаление протокола", "Протокол выполненных операций за {0} удален", date);
                }
            }
        }

        /// <summary>
        /// Keeps only the eight-character folders that are both listed in the index and contain
        /// exactly one 20??????.hash file, and rebuilds the index from those names.
        /// </summary>
        private void removeNonExistingDirectories(IEnumerable<HashedDateLogsDirectory> logs_directories, bool error_hashes_exists)
        {
            DirectoryInfo sourcedir = new DirectoryInfo(uarm.Cfg.UarmCfg.Directories.Common.Log);
            DirectoryInfo[] sourcesubdirs = sourcedir.GetDirectories("????????");

            List<DirectoryInfo> dirs = new List<DirectoryInfo>(sourcesubdirs);
            List<DirectoryInfo> existingDirs = new List<DirectoryInfo>(sourcesubdirs);

            foreach (DirectoryInfo diritem in dirs)
            {
                if (!logs_directories.Any(record => record.SubFolderName == diritem.Name))
                {
                    existingDirs.Remove(diritem);
                    continue;
                }
                FileInfo[] arrHashes = diritem.GetFiles("20??????.hash");
                if (arrHashes.Length != 1)
                    existingDirs.Remove(diritem);
            }

            List<string> lsFolders = new List<string>();
            foreach (DirectoryInfo diritem in existingDirs)
            {
                lsFolders.Add(diritem.Name);
            }
            (ObvezaLog.MainLogsDirectory as HashedMainLogsDirectory).HealLogHash(lsFolders);
            // When error-hash files exist, performErrorHashes starts the new log and records the
            // repair itself.
            if (!error_hashes_exists)
            {
                ObvezaLog.startNewLog();
                ObvezaLog.Print(LogMsgTypes.info, "Восстановление описателя ПВО", "Из описателя ПВО удалены ссылки на несуществующие каталоги, целостность восстановлена");
            }
        }

        /// <summary>
        /// Archives every file in the log folder whose name starts with "Error" into a zip named by
        /// the current time. The files are deleted only if clearing was requested. The recovery
        /// flag is left false at the end.
        /// </summary>
        private void performErrorHashes(string bckdir, bool badDirs, bool bClear)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(uarm.Cfg.UarmCfg.Directories.Common.Log);
            FileInfo[] fis = sourceDir.GetFiles("Error*");

            // Reaches here false only when backupLogs found no date directories; log.hash is then
            // deleted.
            if (!LogHash.IsAIBRecoveryState)
            {
                FileInfo[] arrFisLogHash = sourceDir.GetFiles("log.hash");
                if (arrFisLogHash.Length > 0)
                    arrFisLogHash[0].Delete();
            }

            string zipfilename;
            LogHash.IsAIBRecoveryState = true;
            ObvezaLog.startNewLog();
            if (badDirs)
                ObvezaLog.Print(LogMsgTypes.info, "Восстановление описателя ПВО", "Из описателя ПВО удалены ссылки на несуществующие каталоги");
            zipfilename = Path.Combine(bckdir, "kbrn_ErrorHash_log_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
            using (uarmZip arch = new uarmZip(zipfilename))
            {
                WaitBox.Step();
                WaitBox.Show("Выполняется архивация " + sourceDir.Name, fis.Length);
                foreach (FileInfo fi in fis)
                {
                    WaitBox.Step();
                    arch.WriteFile(fi.FullName, "", "");
                }
            }
            ObvezaLog.PrintArgs(LogMsgTypes.info, "Выгрузка протоколов", "Протокол(ы) с ошибками хеширования в количестве {0} файлов успешно выгружен(ы) в архив {1} пользователем {2}", fis.Length, zipfilename, uarmUsr.UserName);
            if (bClear)
            {
                foreach (FileInfo fi in fis)
                    fi.Delete();
                ObvezaLog.Print(LogMsgTypes.info, "Удаление протоколов", "Протокол(ы) с ошибками хеширования удален(ы)");
            }
            LogHash.IsAIBRecoveryState = false;
        }

        #endregion

        #region override copy-paste from base uarmCfg
        public override string PageName
        {
            get
            {
                return "Работа с протоколом выполненных операций";
            }
        }

        public override string labelText
        {
            get
            {
                return "Работа с ПВО";
            }
        }

        /// <summary>
        /// Counts for one check run. All counts every file checked plus any lost records added with
        /// addLoss. Loss counts missing files and those lost records, and Fault counts hash
        /// mismatches. For example, 8 files with 1 missing, plus an empty date whose counter holds
        /// 3, gives All 11 and Loss 4.
        /// </summary>
        private class IntegrityCheckingResult
        {
            public void addLoss(int value)
            {
                Loss += value;
                All += value;
            }
            public void incLoss() { Loss++; }
            public void incFault() { Fault++; }
            public void incAll() { All++; }
            public int All { get; private set; }
            public int Fault { get; private set; }
            public int Loss { get; private set; }

        }
        #endregion // override

    }
}
