/*
 * Shows one gate as a row with incoming, outgoing, rejected and pending counters, a remaining-time
 * label and busy and error indicators, and toggles a log window when the name is clicked. Status
 * notifications arrive on another thread: UpdateStatus buffers log entries under _fileListLock and
 * marshals to the UI thread, where procUpdateStatus copies the gate's counters into
 * Inc/Out/Err/Perf, tracks items in process and accumulates run/stop reasons. The owning form's
 * timer then calls procUpdateStatusOnTimer, which pushes changed values into labels and
 * indicators, flushes the buffered entries and repaints only when something changed. done
 * unsubscribes from the gate and closes the log window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace uarm.Gate.UI
{
  public class GateComponentCtrl : UserControl
  {

    private const string DEFAULT_TIME_VALUE = "0";
    private GateBase ownGate;
    /// <summary>
    /// Read on the notification thread; set once construction is complete and cleared by done, so
    /// Invoke is attempted only in between.
    /// </summary>
    private volatile bool bInited;

    #region Properties

    private string strName;

    /// <summary>
    /// Last values written to the labels; refreshCounters compares the public counters with these
    /// so only changed labels are touched.
    /// </summary>
    private int nInc;
    private int nOut;
    private int nPerf;
    private int nErr;
    /// <summary>
    /// Items announced as waiting but not yet received, changed with Interlocked; above zero it
    /// lights the busy indicator.
    /// </summary>
    private int nInProcess;
    #endregion

    private FFileList ffileList;

    private readonly object _fileListLock = new object();
    /// <summary>
    /// Entries collected on the notification thread and handed to the log window on a later timer
    /// tick.
    /// </summary>
    private readonly List<ItemInfo> _infos= new List<ItemInfo>();

    #region Component Designer generated code
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if (components != null) {
            components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GateComponentCtrl));
      this.il1 = new System.Windows.Forms.ImageList(this.components);
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.pbGreen = new System.Windows.Forms.PictureBox();
      this.pbRed = new System.Windows.Forms.PictureBox();
      this.lInc = new System.Windows.Forms.Label();
      this.lOut = new System.Windows.Forms.Label();
      this.lErr = new System.Windows.Forms.Label();
      this.lPerf = new System.Windows.Forms.Label();
      this.lName = new System.Windows.Forms.Label();
      this.lTime = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.pbGreen)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbRed)).BeginInit();
      this.SuspendLayout();
      // 
      // il1
      // 
      this.il1.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16) }); // idle, green, red: blank placeholders
      this.il1.TransparentColor = System.Drawing.Color.Transparent;
      this.il1.Images.SetKeyName(0, "");
      this.il1.Images.SetKeyName(1, "");
      this.il1.Images.SetKeyName(2, "");
      // 
      // toolTip
      // 
      this.toolTip.ShowAlways = true;
      // 
      // pbGreen
      // 
      this.pbGreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pbGreen.BackColor = System.Drawing.Color.Transparent;
      this.pbGreen.Location = new System.Drawing.Point(172, 5);
      this.pbGreen.Name = "pbGreen";
      this.pbGreen.Size = new System.Drawing.Size(16, 16);
      this.pbGreen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbGreen.TabIndex = 0;
      this.pbGreen.TabStop = false;
      this.toolTip.SetToolTip(this.pbGreen, "Индикатор выполнения обработки сообщения");
      // 
      // pbRed
      // 
      this.pbRed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pbRed.BackColor = System.Drawing.Color.Transparent;
      this.pbRed.Location = new System.Drawing.Point(193, 5);
      this.pbRed.Name = "pbRed";
      this.pbRed.Size = new System.Drawing.Size(16, 16);
      this.pbRed.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbRed.TabIndex = 0;
      this.pbRed.TabStop = false;
      this.toolTip.SetToolTip(this.pbRed, "Индикатор ошибки");
      this.pbRed.DoubleClick += new System.EventHandler(this.pbRed_DoubleClick);
      // 
      // lInc
      // 
      this.lInc.AutoSize = true;
      this.lInc.BackColor = System.Drawing.SystemColors.ControlLight;
      this.lInc.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lInc.Location = new System.Drawing.Point(5, 30);
      this.lInc.Name = "lInc";
      this.lInc.Size = new System.Drawing.Size(20, 24);
      this.lInc.TabIndex = 4;
      this.lInc.Text = "0";
      this.lInc.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.toolTip.SetToolTip(this.lInc, "Сообщений на входе");
      // 
      // lOut
      // 
      this.lOut.AutoSize = true;
      this.lOut.BackColor = System.Drawing.SystemColors.ControlLight;
      this.lOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lOut.Location = new System.Drawing.Point(60, 30);
      this.lOut.Name = "lOut";
      this.lOut.Size = new System.Drawing.Size(20, 24);
      this.lOut.TabIndex = 5;
      this.lOut.Text = "0";
      this.lOut.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.toolTip.SetToolTip(this.lOut, "Сообщений на выходе");
      // 
      // lErr
      // 
      this.lErr.AutoSize = true;
      this.lErr.BackColor = System.Drawing.SystemColors.ControlLight;
      this.lErr.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lErr.Location = new System.Drawing.Point(170, 30);
      this.lErr.Name = "lErr";
      this.lErr.Size = new System.Drawing.Size(20, 24);
      this.lErr.TabIndex = 6;
      this.lErr.Text = "0";
      this.lErr.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.toolTip.SetToolTip(this.lErr, "Забраковано");
      // 
      // lPerf
      // 
      this.lPerf.AutoSize = true;
      this.lPerf.BackColor = System.Drawing.SystemColors.ControlLight;
      this.lPerf.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lPerf.Location = new System.Drawing.Point(115, 30);
      this.lPerf.Name = "lPerf";
      this.lPerf.Size = new System.Drawing.Size(20, 24);
      this.lPerf.TabIndex = 8;
      this.lPerf.Text = "0";
      this.lPerf.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.toolTip.SetToolTip(this.lPerf, "Готово к обработке");
      this.lPerf.Visible = false;
      // 
      // lName
      // 
      this.lName.AutoSize = true;
      this.lName.BackColor = System.Drawing.Color.Transparent;
      this.lName.Location = new System.Drawing.Point(0, 5);
      this.lName.Name = "lName";
      this.lName.Size = new System.Drawing.Size(44, 15);
      this.lName.TabIndex = 3;
      this.lName.Text = "lName";
      this.lName.Click += new System.EventHandler(this.lName_Click);
      // 
      // lTime
      // 
      this.lTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lTime.BackColor = System.Drawing.Color.Transparent;
      this.lTime.Location = new System.Drawing.Point(134, 5);
      this.lTime.Name = "lTime";
      this.lTime.Size = new System.Drawing.Size(36, 17);
      this.lTime.TabIndex = 7;
      this.lTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // GateComponentCtrl
      // 
      this.Controls.Add(this.lPerf);
      this.Controls.Add(this.lTime);
      this.Controls.Add(this.pbGreen);
      this.Controls.Add(this.pbRed);
      this.Controls.Add(this.lErr);
      this.Controls.Add(this.lOut);
      this.Controls.Add(this.lInc);
      this.Controls.Add(this.lName);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.MaximumSize = new System.Drawing.Size(300, 65);
      this.MinimumSize = new System.Drawing.Size(170, 65);
      this.Name = "GateComponentCtrl";
      this.Size = new System.Drawing.Size(215, 65);
      ((System.ComponentModel.ISupportInitialize)(this.pbGreen)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbRed)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    private System.Windows.Forms.ImageList il1;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.PictureBox pbGreen;
    private System.Windows.Forms.PictureBox pbRed;
    private System.Windows.Forms.Label lName;
    private System.Windows.Forms.Label lInc;
    private System.Windows.Forms.Label lOut;
    private System.Windows.Forms.Label lErr;
    private System.Windows.Forms.Label lTime;
    private System.Windows.Forms.Label lPerf;
    private System.ComponentModel.IContainer components;
    #endregion

    private readonly object _updateStatusReasonLock = new object();
    /// <summary>
    /// Run/stop flags accumulated since the last tick with |=, so a run and a stop within one
    /// interval are both seen.
    /// </summary>
    private UpdateStatusReasons _updateStatusReason;

    /// <summary>
    /// Tooltip last applied to the error icon, so SetToolTip is called only when the text changes.
    /// </summary>
    private string _lastToolTip = string.Empty;

    private readonly GateBase Gate;
    private readonly GateComponentCtrlUpdateStatus dlgUpdateStatus;

    public GateComponentCtrl(GateBase gate)
    {
      Gate = gate;
      InitializeComponent();
      // Forcing the handle makes IsHandleCreated true, so Invoke can marshal notifications before
      // the control is shown.
      CreateHandle();
      Debug.Assert(il1 != null, "il1 shouldn't be null");
      Debug.Assert(il1.Images != null, "il1.Images shouldn't be null");
      // Both indicators start on image 0 (idle); updateControls switches green to image 1 while
      // items are in process and red to image 2 on error.
      pbRed.Image = il1.Images[0];
      pbGreen.Image = il1.Images[0];
      dlgUpdateStatus = procUpdateStatus;
      Gate.UpdateStatus += UpdateStatus;
      bInited = true;
      lPerf.Visible = Gate.IsPerformedVisible();
    }


    #region properties

    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Количество файлов на вход")]
    [System.ComponentModel.Category("Counters")]
    public int Inc { get;set; }
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Количество файлов на выход")]
    [System.ComponentModel.Category("Counters")]
    public int Out { get;set; }
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Количество необработанных")]
    [System.ComponentModel.Category("Counters")]
    public int Perf { get;set; }
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Количество забракованных")]
    [System.ComponentModel.Category("Counters")]
    public int Err { get;set; }

    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Название шлюза")]
    [System.ComponentModel.Category("Names")]
    public string GateName
    {
      get{ return strName; }
      set{ lName.Text = strName = value; }
    }

    public bool GateInited
    {
      // ownGate is assigned on the first status update, so this reports false until one has
      // arrived.
      get { return ownGate != null && ownGate.Status.Inited; }
    }

    #endregion

    #region public methods
    public void done()
    {
      if (!bInited) return;

      // Cleared before unsubscribing so notifications that check it afterwards skip Invoke;
      // DoEvents then processes pending UI messages before the log window is closed.
      bInited = false;
      Gate.UpdateStatus -= UpdateStatus;
      System.Windows.Forms.Application.DoEvents();

      if (ffileList != null)
      {
        ffileList.Close();
        ffileList = null;
      }
    }
    #endregion

    #region local methods

    // note: this function is invoked from another thread
    private void UpdateStatus(UpdateStatusReasons reason, string filename=null)
    {
      // logging
      if(reason == UpdateStatusReasons.ItemRecieved)
      {
        lock (_fileListLock)
        {
          // Without a name the entry keeps the name taken from the gate's status.
          if (string.IsNullOrEmpty(filename)) _infos.Add(new ItemInfo(Gate.Status));
          else _infos.Add(new ItemInfo(Gate.Status, filename));
        }
      }

      if (bInited && IsHandleCreated)
        // ReSharper disable InconsistentlySynchronizedField
        Invoke(dlgUpdateStatus, new object[] {reason});
      // ReSharper restore InconsistentlySynchronizedField
    }

    private void procUpdateStatus(UpdateStatusReasons reason)
    {
      if (Gate == null) return;

      // Captured lazily; GateInited, the error tooltip and the double-click reset all depend on
      // it.
      if (ownGate == null) ownGate = Gate;
      Inc = Gate.Status.Inc;
      Out = Gate.Status.Out;
      Err = Gate.Status.Bad;
      Perf = Gate.Status.NotPerformed.get();

      // Run/stop reasons are only recorded and applied on the next tick; waiting and received
      // adjust the in-process count, e.g. two waiting then one received leaves 1 and the busy
      // light stays on. Every case but UpdateTime resets the time label to "0".
      switch (reason)
      {
        case UpdateStatusReasons.GateStopped:
        case UpdateStatusReasons.GateRun:
        {
          lock (_updateStatusReasonLock) 
            _updateStatusReason |= reason;
          lTime.Text = DEFAULT_TIME_VALUE;
          break;
        }
        case UpdateStatusReasons.ItemWaiting:
        {
          Interlocked.Increment(ref nInProcess);
          lTime.Text = DEFAULT_TIME_VALUE;
          break;
        }
        case UpdateStatusReasons.ItemRecieved:
        {
          Interlocked.Decrement(ref nInProcess);
          lTime.Text = DEFAULT_TIME_VALUE;
          break;
        }
        case UpdateStatusReasons.UpdateTime:
        {
          lTime.Text = Gate.Status.RemainingTime.ToString();
          break;
        }
      }
      
    }
    /// <summary>
    /// Returns false without flushing or repainting when no counter changed and no run/stop flag is
    /// pending, so buffered log entries wait for a tick that passes this check. Otherwise it takes
    /// and clears the flags, hands the entries to the log window if open and discards them either
    /// way, updates indicators and tooltip, and repaints only if anything changed.
    /// </summary>
    internal bool procUpdateStatusOnTimer()
    {
      bool refresh = refreshCounters();
      if (!refresh && _updateStatusReason == UpdateStatusReasons.None)
        return false;
      UpdateStatusReasons reason; 
      lock (_updateStatusReasonLock)
      {
        reason = _updateStatusReason;
        _updateStatusReason = UpdateStatusReasons.None;
      }
      // add new items to the log window
      lock (_fileListLock)
      {
        if (_infos.Count > 0)
        {
          ffileList?.AddRecord(_infos);
          _infos.Clear();
        }
      }

      bool result = updateControls(reason);
      if (result) refresh = true;
      
      // Set the correct tooltip for the error icon
      string tooltip = ownGate != null && ownGate.Status.Error ? ownGate.Status.LastError : "Индикатор ошибки";
      if (tooltip != _lastToolTip)
      {
        toolTip.SetToolTip(pbRed, tooltip);
        _lastToolTip = tooltip;
        refresh = true;
      }
      
      // Update repaints invalidated areas immediately instead of waiting for the message loop.
      if(refresh) Update();

      return true;
    }


    /// <summary>
    /// Copies each counter that differs from its cache into the cache and its label, returning true
    /// if any label changed.
    /// </summary>
    private bool refreshCounters()
    {
      bool result = false;
      // ------------------------
      // Counters
      if (Inc != nInc)
      {
        nInc = Inc;
        lInc.Text = nInc.ToString();
        result = true;
      }

      if (Out != nOut)
      {
        nOut = Out;
        lOut.Text = nOut.ToString();
        result = true;
      }

      if (Err != nErr)
      {
        nErr = Err;
        lErr.Text = nErr.ToString();
        result = true;
      }

      if (Perf != nPerf)
      {
        nPerf = Perf;
        lPerf.Text = nPerf.ToString();
        result = true;
      }
      return result;
    }

    private bool updateControls(UpdateStatusReasons reason)
    {
      bool result = false;
      // ------------------------
      // Indicators
      Debug.Assert(il1 != null, "il1 shouldn't be null");
      Debug.Assert(il1.Images != null, "il1.Images shouldn't be null");

      Image imGreen = nInProcess > 0 ? il1.Images[1] : il1.Images[0];
      Image imRed = Gate.Status.Error ? il1.Images[2] : il1.Images[0];

      Color color = BackColor;
      // GateStopped is checked after GateRun, so when both flags arrived in one interval the row
      // ends pink with the busy light off; GateRun alone gives pink only if the gate reports Stop,
      // else the normal control colour.
      if (reason.HasFlag(UpdateStatusReasons.GateRun))
      {
        color = Gate.Status.Stop ? Color.Pink : SystemColors.Control;
      }
      if (reason.HasFlag(UpdateStatusReasons.GateStopped))
      {
        color = Color.Pink;
        imGreen = il1.Images[0];
      }

      // Images are assigned only when different so an unchanged row reports false and is not
      // repainted.
      if (pbGreen.Image != imGreen)
      {
        pbGreen.Image = imGreen;
        result = true;
      }
      if (pbRed.Image != imRed)
      {
        pbRed.Image = imRed;
        result = true;
      }
      
      if (BackColor != color)
      {
        BackColor = color;
        result = true;
      }
      return result;
    }

    #endregion

    #region WinForms handlers

    private void pbRed_DoubleClick(object sender, EventArgs e)
    {
      // Double-clicking the error icon clears the gate's error flag and blanks the icon
      // immediately; the next tick restores the default tooltip.
      if (ownGate == null) return;
      ownGate.Status.Error = false;
      pbRed.Image = il1.Images[0];
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      // Counters flow left to right, each pushed 5 pixels past its neighbour when that overflows a
      // slot: with lInc 40 wide lOut sits at 60, lOut 30 wide ends at 90 so lPerf sits at 115,
      // lPerf 20 wide ends at 135 so lErr sits at 170, and a 20-wide lErr gives a minimum width of
      // 205.
      if (lInc.Width > 55) lOut.Left = lInc.Left+lInc.Width+5;
      else lOut.Left = 60;

      if (lOut.Left+lOut.Width > 110) lPerf.Left = lOut.Left + lOut.Width + 5;
      else lPerf.Left = 115;

      if (lPerf.Left + lPerf.Width > 165) lErr.Left = lOut.Left + lOut.Width + 5;
      else lErr.Left = 170;

      // The row is docked, so the panel sets its width; the counters' width is its minimum, so the
      // row cannot shrink over its counters (setting Width here fights the docking, and under Mono
      // the layout never settles).
      MinimumSize = new Size(lErr.Left + lErr.Width + 15, Height);

      // The indicators and time label hang off the right edge: with Width 215, pbRed.Left is 194,
      // pbGreen 174 and lTime 174 - 36 - 1 = 137.
      pbRed.Left = Width - pbRed.Width - 5;
      pbGreen.Left = pbRed.Left - 20;
      lTime.Left = pbGreen.Left - lTime.Width - 1;
    }

    private void lName_Click(object sender, EventArgs e)
    {
      // Clicking the name alternately opens a new log window titled with the gate name and closes
      // it; while closed, flushed entries are discarded.
      if (ffileList == null)
      {
        ffileList = new FFileList(strName);
        ffileList.Show();
      }
      else
      {
        ffileList.Close();
        ffileList = null;
      }
    }

    #endregion

  }
}
