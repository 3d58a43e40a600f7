/*
 * Shows a splash form with a background image, a column of named startup stages each coloured by
 * its state, and a version label. Callers pass the stage names to SetStages first, then mark
 * progress with EnterStage and LeaveStage, and each change repaints at once. Calling Done starts a
 * 2-second timer and allows a click to close the form, so it closes on the first tick or click
 * after that.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using uarm.Common.UI;

namespace uarm
{
	public class SplashWnd : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Timer timer;
		private System.ComponentModel.IContainer components;

		private string[] Stages = null;
		private StageState[] States = null;

		private int Current = 0;
		/// <summary>
		/// Set only by Done, and checked before closing on a click or timer tick.
		/// </summary>
		private bool bDone = false;

		private System.Drawing.Font fntStage = new Font("Arial", 7f, FontStyle.Bold);
		private System.Drawing.Brush brDimmed = new SolidBrush(Color.Silver);
		private System.Drawing.Brush brActive = new SolidBrush(Color.Gold);
		private System.Drawing.Brush brPassed = new SolidBrush(Color.Khaki);
		private System.Drawing.Brush brSkipped = new SolidBrush(Color.LightGray);
		private System.Drawing.Brush brFailed = new SolidBrush(Color.Red);
		private System.Windows.Forms.Label lVersion;

		public SplashWnd()
		{
			this.InitializeComponent();

			BackgroundImage = uarmRes.SplashScreen;
			// The form takes the size of the splash image.
			Size = BackgroundImage.Size;
		}

		public void Done()
		{
			bDone = true;
			// The interval is 2000 ms, so the form closes about two seconds after Done unless it
			// is clicked first.
			timer.Start();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			// paint stage indicators
			PointF pos = new PointF(35f, 135f);
			
			for (int i=0; i<Stages.Length; i++)
			{
				Brush brStage = null;
				switch(States[i])
				{
					case	StageState.Dimmed: brStage = brDimmed; break;
					case	StageState.Active: brStage = brActive; break;
					case	StageState.Passed: brStage = brPassed; break;
					case	StageState.Skipped: brStage = brSkipped; break;
					case	StageState.Failed: brStage = brFailed; break;
				}
				// A black copy offset by one pixel is drawn first, which gives the coloured text a
				// shadow.
				e.Graphics.DrawString(Stages[i], fntStage, Brushes.Black, pos.X+1f, pos.Y+1f);
				e.Graphics.DrawString(Stages[i], fntStage, brStage, pos);
				// Each stage goes one font line height below the previous one, starting at (35,
				// 135).
				pos.Y += fntStage.GetHeight(e.Graphics);
			}

			// version string
			string[] ver = Application.ProductVersion.Split(new char[]{'.'});
			lVersion.Text = ver[0] + "." + ver[1] + "." + ver[2];
			lVersion.BringToFront();
			// Placed 12 pixels from the right edge and 40 from the bottom, using the label's
			// current auto-sized width.
			lVersion.Location = new Point(this.Width - lVersion.Width - 12, this.Height - 40);
		}

		public void SetStages(string[] strStages)
		{
			// initialize state
			Stages = strStages;
			States = new StageState[Stages.Length];
			
			Invalidate();
			// Update repaints right away instead of waiting for the message loop.
			Update();
		}
		public void EnterStage(int index)
		{
			// An out-of-range index is ignored and Current stays unchanged.
			if ((index<0) || (index>=Stages.Length))
				return; // play on the safe side

			Current = index;
			SetStageState(Current, StageState.Active);
		}
		public void LeaveStage(StageState state)
		{
			// Applies to the most recently entered stage, so EnterStage must be called first.
			SetStageState(Current, state);
		}
		private void SetStageState(int index, StageState state)
		{
			States[index] = state;
			Invalidate();
			Update();
		}
		private void SplashWnd_Click(object sender, System.EventArgs e)
		{
			if (bDone)
				Close();
		}
		private void timer_Tick(object sender, System.EventArgs e)
		{
			if (bDone)
				Close();

			// Stopping after the first tick means the timer fires only once per Done.
			timer.Stop();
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
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.lVersion = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// timer
			// 
			this.timer.Interval = 2000;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// lVersion
			// 
			this.lVersion.AutoSize = true;
			this.lVersion.BackColor = System.Drawing.Color.Transparent;
			this.lVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lVersion.ForeColor = System.Drawing.Color.Black;
			this.lVersion.Location = new System.Drawing.Point(420, 300);
			this.lVersion.Name = "lVersion";
			this.lVersion.Size = new System.Drawing.Size(24, 13);
			this.lVersion.TabIndex = 0;
			this.lVersion.Text = "text";
			// 
			// SplashWnd
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(478, 318);
			this.ControlBox = false;
			this.Controls.Add(this.lVersion);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashWnd";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Click += new System.EventHandler(this.SplashWnd_Click);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
