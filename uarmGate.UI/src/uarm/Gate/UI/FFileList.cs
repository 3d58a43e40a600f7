/*
 * Shows a gate's processing log as a three-column list (time, name, result) and remembers the
 * window's position between runs. AddRecord appends a batch of entries under MainLock, marks
 * failures in red, keeps only the latest 100 rows and scrolls to the newest. On load the saved
 * bounds are read under a "gate-" prefixed key, falling back to the bare title, and on closing
 * they are written back under the prefixed key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using obveza.Tools;
using uarm.Usr;

namespace uarm.Gate.UI
{
  public class FFileList : Form
  {
    private ListView lv1;
    private ColumnHeader chFilename;
    private ColumnHeader chResult;
    private ColumnHeader chTime;
    protected object MainLock = new object();

    public FFileList(string title) {
      InitializeComponent();
      Text = title;
    }

    public void AddRecord(List<ItemInfo> iInfo) {
      lock (MainLock) {
        foreach (ItemInfo info in iInfo) {
          var lvi = new ListViewItem(info.Time);
          lvi.SubItems.Add(info.Filename);
          lvi.SubItems.Add(info.Result);
          if (!info.IsOK) lvi.ForeColor = System.Drawing.Color.Red;
          lv1.BeginUpdate();
          lv1.Items.Add(lvi);
          lvi.Selected = true;
          // The list is capped at 100 rows: adding the 101st drops the oldest at index 0, so a
          // batch of 5 into a full list removes 5 old rows one by one.
          if (lv1.Items.Count > 100) lv1.Items.RemoveAt(0);
          lvi.EnsureVisible();
          lv1.EndUpdate();
        }
      }
    }

    private void ApplyOptions()
    {
      SuspendLayout();
      var optionsString = uarmUsr.Options.Get("gate-" + Text, "FormPosition", "10,10, 208, 296"); // try to find gate position param
      // The plain title key is tried only when the prefixed lookup yields null or an empty string.
      if (string.IsNullOrEmpty(optionsString))
      {
        optionsString = uarmUsr.Options.Get(Text, "FormPosition", "10,10, 208, 296");
      }

      var param = UserOptions.ParseParamString(optionsString);
      // Bounds apply only when exactly four numbers are parsed; negative left/top clamp to 0 and
      // negative width/height become 200, e.g. -5,10,-1,300 gives 0,10,200,300.
      if (param.Length == 4)
      {
        Left = param[0] < 0 ? 0 : param[0];
        Top = param[1] < 0 ? 0 : param[1];
        Width = param[2] < 0 ? 200 : param[2];
        Height = param[3] < 0 ? 200 : param[3];
      }
      ResumeLayout();
    }

    private void StoreOptions()
    {
      // Minimized or maximized bounds are not written, so the previously stored normal-size
      // position stays in the options.
      if (WindowState != FormWindowState.Minimized && WindowState != FormWindowState.Maximized)
        uarmUsr.Options.Set("gate-" + Text, "FormPosition",
          UserOptions.MergeParamString(new int[] {Left, Top, Width, Height}));
    }

    #region WinForm handlers

    private void FFileList_Load(object sender, EventArgs e)
    {
      ApplyOptions();
    }

    private void FFileList_FormClosing(object sender, FormClosingEventArgs e)
    {
      StoreOptions();
    }
    #endregion

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null ) {
        components.Dispose();
      }

      base.Dispose( disposing );
    }

    #region Component Designer generated code
    private void InitializeComponent() {
      this.lv1 = new System.Windows.Forms.ListView();
      this.chTime = new System.Windows.Forms.ColumnHeader();
      this.chFilename = new System.Windows.Forms.ColumnHeader();
      this.chResult = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();
      // 
      // lv1
      // 
      this.lv1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lv1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chTime,
        this.chFilename,
        this.chResult});
      this.lv1.FullRowSelect = true;
      this.lv1.GridLines = true;
      this.lv1.HideSelection = false;
      this.lv1.Location = new System.Drawing.Point(5, 5);
      this.lv1.MultiSelect = false;
      this.lv1.Name = "lv1";
      this.lv1.Size = new System.Drawing.Size(350, 215);
      this.lv1.TabIndex = 0;
      this.lv1.UseCompatibleStateImageBehavior = false;
      this.lv1.View = System.Windows.Forms.View.Details;
      // 
      // chTime
      // 
      this.chTime.Text = "Время";
      this.chTime.Width = 70;
      // 
      // chFilename
      // 
      this.chFilename.Text = "Сообщение";
      this.chFilename.Width = 160;
      // 
      // chResult
      // 
      this.chResult.Text = "Результат";
      this.chResult.Width = 100;
      // 
      // FFileList
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(360, 225);
      this.Controls.Add(this.lv1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "FFileList";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FFileList_FormClosing);
      this.Load += new System.EventHandler(this.FFileList_Load);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
