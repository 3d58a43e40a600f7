/*
 * Provides a single monitor window holding one status row per gate, with close and always-on-top
 * buttons. Init closes any existing instance, creates a new one, restores its saved options and
 * adds a row each time SAX.UarmGate.bindGates calls back BindComponent; Done or the close button
 * tears it down. A 200 ms timer drives each row's refresh, and closing stores position and on-top
 * state, stops every row and clears the static instance.
 */
using System;
using System.Windows.Forms;
using obveza.Logs;
using obveza.Tools;
using uarm.Common.UI;
using uarm.Usr;

namespace uarm.Gate.UI
{
  public class GateMonitorForm : Form
  {
    #region WinForms boilerplate code
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GateMonitorForm));
      this.imageListToolBar = new System.Windows.Forms.ImageList(this.components);
      this.bClose = new System.Windows.Forms.Button();
      this.bPin = new System.Windows.Forms.Button();
      this.pButtons = new System.Windows.Forms.Panel();
      this.refreshTimer = new System.Windows.Forms.Timer(this.components);
      this.pButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // imageListToolBar
      // 
      this.imageListToolBar.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) }); // blank placeholders
      this.imageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
      this.imageListToolBar.Images.SetKeyName(0, "topoFF24.gif");
      this.imageListToolBar.Images.SetKeyName(1, "topon24.gif");
      this.imageListToolBar.Images.SetKeyName(2, "exit24.gif");
      // 
      // bClose
      // 
      this.bClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.bClose.ImageIndex = 2;
      this.bClose.ImageList = this.imageListToolBar;
      this.bClose.Location = new System.Drawing.Point(4, 4);
      this.bClose.Name = "bClose";
      this.bClose.Size = new System.Drawing.Size(29, 26);
      this.bClose.TabIndex = 0;
      this.bClose.UseVisualStyleBackColor = true;
      this.bClose.Click += new System.EventHandler(this.tbbHide_Click);
      // 
      // bPin
      // 
      this.bPin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.bPin.ImageIndex = 0;
      this.bPin.ImageList = this.imageListToolBar;
      this.bPin.Location = new System.Drawing.Point(37, 4);
      this.bPin.Name = "bPin";
      this.bPin.Size = new System.Drawing.Size(30, 26);
      this.bPin.TabIndex = 0;
      this.bPin.UseVisualStyleBackColor = true;
      this.bPin.Click += new System.EventHandler(this.tbbOnTop_Click);
      // 
      // pButtons
      // 
      this.pButtons.Controls.Add(this.bClose);
      this.pButtons.Controls.Add(this.bPin);
      this.pButtons.Dock = System.Windows.Forms.DockStyle.Top;
      this.pButtons.Location = new System.Drawing.Point(0, 0);
      this.pButtons.Name = "pButtons";
      this.pButtons.Size = new System.Drawing.Size(241, 35);
      this.pButtons.TabIndex = 1;
      // 
      // refreshTimer
      // 
      this.refreshTimer.Interval = 200;
      this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
      // 
      // GateMonitorForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(241, 316);
      this.Controls.Add(this.pButtons);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "GateMonitorForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Text = " ";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.GateMonitorForm_Closing);
      this.Load += new System.EventHandler(this.GateMonitorForm_Load);
      this.pButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    private System.Windows.Forms.ImageList imageListToolBar;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button bClose;
    private System.Windows.Forms.Button bPin;
    private System.Windows.Forms.Timer refreshTimer;
    private System.Windows.Forms.Panel pButtons;
    /// <summary>
    /// Outer bounds minus client area (borders and caption), measured on load and added to the
    /// height limits.
    /// </summary>
    private System.Drawing.Size szExtra = new System.Drawing.Size(0, 0);

    #endregion

    // Init from outside
    public GateMonitorForm()
    {
      InitializeComponent();
      Text = $"{uarmRes.Product}. Шлюз";
    }
    
    private readonly System.Collections.Generic.List<GateComponentCtrl> _gateComponents = new System.Collections.Generic.List<GateComponentCtrl>();
    
    private static GateMonitorForm instance;

    public static bool IsInited
    {
      get { return instance != null; }
    }

    public static Form Init()
    {
      // Any earlier instance is closed first so the static field holds only one window.
      if (instance != null) Done();

      ObvezaLog.Print(LogMsgTypes.Info, "Панель шлюза", "Открытие");
      // Show GateMonitor
      instance = new GateMonitorForm();
      // Applied before rows exist and again on Load once szExtra is measured, so the size limits
      // set then include the frame.
      instance.ApplyOptions();
      SAX.UarmGate.bindGates(instance.BindComponent);

      instance.Show();
      return instance;
    }
    
    public static void Done()
    {
      if (instance == null) return;

      instance.Close();
      instance = null;
    }

    #region WinForm
    private void GateMonitorForm_Load(object sender, EventArgs e)
    {
      szExtra.Width = Bounds.Width - ClientRectangle.Width;
      szExtra.Height = Bounds.Height - ClientRectangle.Height;
      ApplyOptions();
      refreshTimer.Enabled = true;
    }

    private void GateMonitorForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      StoreOptions();
      ObvezaLog.Print(LogMsgTypes.Info, "Панель шлюза", "Закрытие");
      foreach(var ctl in _gateComponents)
        ctl.done();
      refreshTimer.Enabled = false;
      instance = null;
    }
    #endregion

    public void BindComponent(GateBase gate)
    {
      var ctrl = new GateComponentCtrl(gate);
      ctrl.GateName = gate.DisplayName ;
      ctrl.Dock = DockStyle.Top;
      Controls.Add(ctrl);
      _gateComponents.Add(ctrl);
      ctrl.BringToFront();
      // Requests a GateRun status update so the new row picks up its counters and background
      // colour.
      gate.OnUpdateStatus(UpdateStatusReasons.GateRun);
    }

    private void ApplyOptions()
    {
      SuspendLayout();
      var optionsString = uarmUsr.Options.Get("GateMonitor", "FormPosition", "10,10, 208, 296");
      var param = UserOptions.ParseParamString(optionsString);
      if (param.Length == 4)
      {
        Left = param[0];
        Top = param[1];
        Width = param[2];
        Height = param[3];
      }

      // The on-top state is stored as "1" or "0", and the pin button image follows it.
      TopMost = uarmUsr.Options.Get("GateMonitor", "TopMost", "0") == "1";
      bPin.ImageIndex = TopMost ? 1 : 0;
      ResumeLayout();
            
      RepositionControls();
    }
    
    private void StoreOptions()
    {
      uarmUsr.Options.Set("GateMonitor", "FormPosition", UserOptions.MergeParamString(new[] { Left, Top, Width, Height }));
      uarmUsr.Options.Set("GateMonitor", "TopMost", TopMost ? "1" : "0");
    }
    
    private void RepositionControls()
    {
      SuspendLayout();

      // Height limits are the button panel plus every row plus the frame, fixing the height: a
      // 35-pixel panel, two 65-pixel rows and a 20-pixel frame give 185 for both. Width ranges
      // from the last row's minimum plus 10 (180 with no rows) up to 300.
      int h = pButtons.Height;
      int w = 170;
      foreach (var ctrl in _gateComponents)
      {
        h += ctrl.Height;
        // The width is taken from the last row, as all rows are laid out the same way: its
        // counters' width (the docked row itself is as wide as the panel).
        w = ctrl.MinimumSize.Width;
      }
      MaximumSize = new System.Drawing.Size(300, h + szExtra.Height);
      MinimumSize = new System.Drawing.Size(w + 10, h + szExtra.Height);

      ResumeLayout();
    }

    #region Buttons handlers
    private void tbbHide_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void tbbOnTop_Click(object sender, EventArgs e)
    {
      TopMost = !TopMost;
      bPin.ImageIndex = TopMost ? 1 : 0;
    }
    #endregion

    private void refreshTimer_Tick(object sender, EventArgs e)
    {
      // Each tick lets every row apply status changes gathered since the previous tick.
      foreach(var ctrl in _gateComponents)
        ctrl.procUpdateStatusOnTimer();
    }
  }
}
