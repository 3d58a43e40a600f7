using System.Windows.Forms;
namespace uarm.Logs.UI
{
    partial class LogCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                StopLogRead();
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogCtrl));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.tsbtnTraceCnt = new System.Windows.Forms.ToolStripButton();
            this.tsbtnInfoCnt = new System.Windows.Forms.ToolStripButton();
            this.tsbtnWarnCnt = new System.Windows.Forms.ToolStripButton();
            this.tsbtnErrorCnt = new System.Windows.Forms.ToolStripButton();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.terminalBox = new uarm.Logs.UI.TerminalList();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.AutoSize = false;
            this.toolStrip.BackColor = System.Drawing.SystemColors.Window;
            this.toolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel,
            this.tsbtnTraceCnt,
            this.tsbtnInfoCnt,
            this.tsbtnWarnCnt,
            this.tsbtnErrorCnt,
            this.toolStripProgressBar});
            this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip.Location = new System.Drawing.Point(2, 2);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(447, 20);
            this.toolStrip.TabIndex = 2;
            this.toolStrip.Text = "toolStrip1";
            this.toolStrip.Paint += new System.Windows.Forms.PaintEventHandler(this.toolStrip_Paint);
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripLabel.Size = new System.Drawing.Size(63, 17);
            this.toolStripLabel.Text = "Загрузка";
            this.toolStripLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsbtnTraceCnt
            // 
            this.tsbtnTraceCnt.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbtnTraceCnt.Checked = true;
            this.tsbtnTraceCnt.CheckOnClick = true;
            this.tsbtnTraceCnt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbtnTraceCnt.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tsbtnTraceCnt.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnTraceCnt.Image")));
            this.tsbtnTraceCnt.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnTraceCnt.Name = "tsbtnTraceCnt";
            this.tsbtnTraceCnt.Size = new System.Drawing.Size(55, 17);
            this.tsbtnTraceCnt.Text = ":347";
            this.tsbtnTraceCnt.ToolTipText = "Трассировки";
            this.tsbtnTraceCnt.Click += new System.EventHandler(this.tsbtnErrorCnt_CheckStateChanged);
            // 
            // tsbtnInfoCnt
            // 
            this.tsbtnInfoCnt.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbtnInfoCnt.Checked = true;
            this.tsbtnInfoCnt.CheckOnClick = true;
            this.tsbtnInfoCnt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbtnInfoCnt.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tsbtnInfoCnt.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnInfoCnt.Image")));
            this.tsbtnInfoCnt.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnInfoCnt.Name = "tsbtnInfoCnt";
            this.tsbtnInfoCnt.Size = new System.Drawing.Size(55, 17);
            this.tsbtnInfoCnt.Text = ":324";
            this.tsbtnInfoCnt.ToolTipText = "Информационные";
            this.tsbtnInfoCnt.Click += new System.EventHandler(this.tsbtnErrorCnt_CheckStateChanged);
            // 
            // tsbtnWarnCnt
            // 
            this.tsbtnWarnCnt.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbtnWarnCnt.Checked = true;
            this.tsbtnWarnCnt.CheckOnClick = true;
            this.tsbtnWarnCnt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbtnWarnCnt.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tsbtnWarnCnt.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnWarnCnt.Image")));
            this.tsbtnWarnCnt.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnWarnCnt.Name = "tsbtnWarnCnt";
            this.tsbtnWarnCnt.Size = new System.Drawing.Size(41, 17);
            this.tsbtnWarnCnt.Text = ":0";
            this.tsbtnWarnCnt.ToolTipText = "Предупреждения";
            this.tsbtnWarnCnt.Click += new System.EventHandler(this.tsbtnErrorCnt_CheckStateChanged);
            // 
            // tsbtnErrorCnt
            // 
            this.tsbtnErrorCnt.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbtnErrorCnt.Checked = true;
            this.tsbtnErrorCnt.CheckOnClick = true;
            this.tsbtnErrorCnt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbtnErrorCnt.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tsbtnErrorCnt.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnErrorCnt.Image")));
            this.tsbtnErrorCnt.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnErrorCnt.Name = "tsbtnErrorCnt";
            this.tsbtnErrorCnt.Size = new System.Drawing.Size(41, 17);
            this.tsbtnErrorCnt.Text = ":3";
            this.tsbtnErrorCnt.ToolTipText = "Ошибки";
            this.tsbtnErrorCnt.Click += new System.EventHandler(this.tsbtnErrorCnt_CheckStateChanged);
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(100, 17);
            // 
            // imageList1
            // 
            for (int i = 0; i < 4; i++) this.imageList1.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок типов записей
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "error.png");
            this.imageList1.Images.SetKeyName(1, "warning.png");
            this.imageList1.Images.SetKeyName(2, "info.png");
            this.imageList1.Images.SetKeyName(3, "trustedhidden.png");
            // 
            // terminalBox
            // 
            this.terminalBox.AllowColumnReorder = true;
            this.terminalBox.BackColor = System.Drawing.SystemColors.Window;
            this.terminalBox.Capacity = 1000;
            this.terminalBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.terminalBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.terminalBox.FullRowSelect = true;
            this.terminalBox.GridLines = true;
            this.terminalBox.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.terminalBox.ImageList = this.imageList1;
            this.terminalBox.Location = new System.Drawing.Point(2, 22);
            this.terminalBox.Name = "terminalBox";
            this.terminalBox.Size = new System.Drawing.Size(447, 250);
            this.terminalBox.SmallImageList = this.imageList1;
            this.terminalBox.TabIndex = 3;
            this.terminalBox.TipEnabled = true;
            this.terminalBox.UseCompatibleStateImageBehavior = false;
            this.terminalBox.View = System.Windows.Forms.View.Details;
            this.terminalBox.VirtualMode = true;
            // 
            // LogCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.terminalBox);
            this.Controls.Add(this.toolStrip);
            this.Name = "LogCtrl";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(451, 274);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private TerminalList terminalBox;
        private ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsbtnTraceCnt;
        private System.Windows.Forms.ToolStripButton tsbtnInfoCnt;
        private System.Windows.Forms.ToolStripButton tsbtnWarnCnt;
        private System.Windows.Forms.ToolStripButton tsbtnErrorCnt;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ImageList imageList1;
    }
}
