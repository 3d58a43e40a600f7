namespace obveza.Print
{
	partial class SelectFragment
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFragment));
			this.tbSelectFragment = new System.Windows.Forms.ToolStrip();
			this.tbClose = new System.Windows.Forms.ToolStripButton();
			this.tbOK = new System.Windows.Forms.ToolStripButton();
			this.ilSelectFragment = new System.Windows.Forms.ImageList(this.components);
			this.lvSelectFragment = new System.Windows.Forms.ListView();
			this.tbSelectFragment.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbSelectFragment
			// 
			resources.ApplyResources(this.tbSelectFragment, "tbSelectFragment");
			this.tbSelectFragment.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tbSelectFragment.ImageList = this.ilSelectFragment;
			this.tbSelectFragment.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tbClose,
				this.tbOK});
			this.tbSelectFragment.Name = "tbSelectFragment";
			this.tbSelectFragment.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.tbSelectFragment_ButtonClick);
			// 
			// ilSelectFragment
			// 
			for (int i = 0; i < 4; i++) this.ilSelectFragment.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок панели
			this.ilSelectFragment.TransparentColor = System.Drawing.Color.Silver;
			this.ilSelectFragment.Images.SetKeyName(0, "");
			this.ilSelectFragment.Images.SetKeyName(1, "");
			this.ilSelectFragment.Images.SetKeyName(2, "");
			this.ilSelectFragment.Images.SetKeyName(3, "");
			// 
			// tbClose
			// 
			resources.ApplyResources(this.tbClose, "tbClose");
			this.tbClose.Name = "tbClose";
			// 
			// tbOK
			// 
			resources.ApplyResources(this.tbOK, "tbOK");
			this.tbOK.Name = "tbOK";
			// 
			// lvSelectFragment
			// 
			resources.ApplyResources(this.lvSelectFragment, "lvSelectFragment");
			this.lvSelectFragment.HideSelection = false;
			this.lvSelectFragment.Name = "lvSelectFragment";
			this.lvSelectFragment.UseCompatibleStateImageBehavior = false;
			this.lvSelectFragment.View = System.Windows.Forms.View.List;
			this.lvSelectFragment.DoubleClick += new System.EventHandler(this.lvSelectFragment_DoubleClick);
			this.lvSelectFragment.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvSelectFragment_KeyDown);
			// 
			// SelectFragment
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lvSelectFragment);
			this.Controls.Add(this.tbSelectFragment);
			this.Name = "SelectFragment";
			this.tbSelectFragment.ResumeLayout(false);
			this.tbSelectFragment.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ToolStrip tbSelectFragment;
		private System.Windows.Forms.ListView lvSelectFragment;
		private System.Windows.Forms.ToolStripButton tbClose;
		private System.Windows.Forms.ToolStripButton tbOK;
		private System.Windows.Forms.ImageList ilSelectFragment;
	}
}
