using System;
using System.Drawing;
using System.Windows.Forms;

namespace uarm.Common.UI
{
	/// <summary>
	/// One modeless window with a text and a progress bar for long operations. Its callers run
	/// without a message loop (shutdown, log recovery) or keep the UI thread busy, so every call
	/// repaints the window at once.
	/// </summary>
	public static class WaitBox
	{
		private static WaitForm form = null;

		/// <summary>
		/// Shows the window, or reuses the one shown, with a new text and step count. With 0 steps
		/// the bar only runs and Step changes nothing.
		/// </summary>
		public static void Show(string text, int max)
		{
			if (form == null)
			{
				form = new WaitForm();
				form.Show();
			}
			form.progressBar.Style = max > 0 ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
			form.progressBar.Maximum = Math.Max(max, 0);
			form.progressBar.Value = 0;
			form.lText.Text = text;
			Repaint();
		}

		/// <summary>
		/// Sets the text and the position (kept within the step count).
		/// </summary>
		public static void Set(string text, int pos)
		{
			if (form == null)
				return;
			form.lText.Text = text;
			form.progressBar.Value = Math.Min(Math.Max(pos, 0), form.progressBar.Maximum);
			Repaint();
		}

		public static void Step()
		{
			if (form == null)
				return;
			if (form.progressBar.Value < form.progressBar.Maximum)
				form.progressBar.Value++;
			Repaint();
		}

		public static void Step(string text)
		{
			if (form != null)
				form.lText.Text = text;
			Step();
		}

		/// <summary>
		/// Closes the window; does nothing when none is shown.
		/// </summary>
		public static void Close()
		{
			if (form == null)
				return;
			form.Close();
			form.Dispose();
			form = null;
		}

		private static void Repaint()
		{
			form.Refresh();
			Application.DoEvents();
		}

		private class WaitForm : Form
		{
			internal Label lText;
			internal ProgressBar progressBar;

			public WaitForm()
			{
				InitializeComponent();
			}

			private void InitializeComponent()
			{
				this.lText = new System.Windows.Forms.Label();
				this.progressBar = new System.Windows.Forms.ProgressBar();
				this.SuspendLayout();
				// 
				// lText
				// 
				this.lText.AutoEllipsis = true;
				this.lText.Location = new System.Drawing.Point(12, 12);
				this.lText.Name = "lText";
				this.lText.Size = new System.Drawing.Size(376, 20);
				this.lText.TabIndex = 0;
				this.lText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				// 
				// progressBar
				// 
				this.progressBar.Location = new System.Drawing.Point(12, 40);
				this.progressBar.Name = "progressBar";
				this.progressBar.Size = new System.Drawing.Size(376, 20);
				this.progressBar.TabIndex = 1;
				// 
				// WaitForm
				// 
				this.ClientSize = new System.Drawing.Size(400, 72);
				this.ControlBox = false;
				this.Controls.Add(this.progressBar);
				this.Controls.Add(this.lText);
				this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				this.Name = "WaitBox";
				this.ShowInTaskbar = false;
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				this.UseWaitCursor = true;
				this.ResumeLayout(false);
			}
		}
	}
}
