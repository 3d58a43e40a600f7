using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace obveza.Sign
{
    public class ChooseProfile : Form
    {
        private readonly List<string> _profiles;

        private IContainer components;
        private ComboBox cboxProfiles;
        private Button butOk;
        private Button butCancel;
        private Label label1;

        public ChooseProfile(List<String> profiles)
        {
            InitializeComponent();
            _profiles = profiles;
            applyProfiles();
        }

        private void applyProfiles()
        {
            if (_profiles != null && _profiles.Count > 0)
            {
                cboxProfiles.Items.AddRange(_profiles.ToArray());
                cboxProfiles.SelectedIndex = 0;
                butOk.Enabled = true;
            }
            else
                butOk.Enabled = false;
        }

        public string SelectedProfile
        {
            get
            {
                if (_profiles != null && _profiles.Count > 0)
                {
                    return _profiles[cboxProfiles.SelectedIndex];
                }

                return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChooseProfile));
            this.cboxProfiles = new ComboBox();
            this.butOk = new Button();
            this.butCancel = new Button();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // cboxProfiles
            // 
            this.cboxProfiles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboxProfiles.FormattingEnabled = true;
            resources.ApplyResources(this.cboxProfiles, "cboxProfiles");
            // Sizes and positions are set here: the form resources hold only the texts.
            this.cboxProfiles.Location = new Point(12, 28);
            this.cboxProfiles.Size = new Size(300, 21);
            this.cboxProfiles.Name = "cboxProfiles";
            // 
            // butOk
            // 
            this.butOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.butOk, "butOk");
            this.butOk.Location = new Point(156, 62);
            this.butOk.Size = new Size(75, 23);
            this.butOk.Name = "butOk";
            this.butOk.UseVisualStyleBackColor = true;
            // 
            // butCancel
            // 
            this.butCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.butCancel, "butCancel");
            this.butCancel.Location = new Point(237, 62);
            this.butCancel.Size = new Size(75, 23);
            this.butCancel.Name = "butCancel";
            this.butCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            // 
            // ChooseProfile
            // 
            resources.ApplyResources(this, "$this");
            this.ClientSize = new Size(324, 97);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.cboxProfiles);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseProfile";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
