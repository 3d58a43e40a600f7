/*
 * Shows one reusable, always-on-top message window and lets code on any thread fill, show, hide or
 * dispose it. The static Alert keeps a single IAlert from the replaceable AlertProducer and builds
 * a new one whenever none exists or the old one is disposed. AlertDialog is the default
 * implementation. When the caller is on another thread, it routes each show, hide, append and
 * dispose request through Invoke to the first open application form's thread. Pressing OK only
 * hides the window, so the same instance serves the next Show.
 */
using System;
using System.Windows.Forms;

namespace obveza.Tools
{
    public static class Alert
    {
        public static IAlertProducer AlertProducer { get; set; } = new AlertProducer();
        internal static IAlert AlertForm { get; private set; }

        public static void Show(string caption, string messageText)
        {
            // Any failure while creating or showing the window is swallowed, so Show never throws
            // to its caller.
            try
            {
                // A modeless form closed by its title-bar button is disposed by WinForms, so this
                // check makes the next Show build a fresh window instead of using a dead one.
                if (AlertForm == null || AlertForm.IsDisposed)
                {
                    AlertForm = AlertProducer.CreateAlert();
                }
                AlertForm.ShowWindow(caption, messageText);
            }
            catch { }
        }


        public static void AddText(string msg)
        {
            // Does nothing until Show has created the window at least once.
            AlertForm?.AddMessageText(msg);
        }
        /// <summary>
        /// Returns a new, separate window that Alert does not keep; Show and AddText go on using
        /// their own instance.
        /// </summary>
        public static IAlert Create()
        {
            return AlertProducer.CreateAlert();
        }
    }

    public class AlertProducer : IAlertProducer
    {
        public IAlert CreateAlert()
        {
            return new AlertDialog();
        }
    }

    public class AlertDialog : Form, IAlert, IDisposable
    {
        /// <summary>
        /// Marshaling target shared by every AlertDialog: the first form in Application.OpenForms.
        /// It is looked up again only when the cached form is missing, disposing or disposed.
        /// </summary>
        private static Form _initialForm = null;
        private static Form getInitialForm()
        {
            if (_initialForm == null || _initialForm.Disposing || _initialForm.IsDisposed)
            {
                var forms = Application.OpenForms;
                if (forms != null && forms.Count > 0)
                    _initialForm = forms[0];
            }
            return _initialForm;
        }
        /// <summary>
        /// Kept as delegates so Invoke can run the same code on the owning form's thread that a
        /// direct call runs.
        /// </summary>
        private readonly Action<string, string> _showAction;
        private readonly Action _hideAction;
        private readonly Action _disposeAction;
        private System.ComponentModel.IContainer components = null;
        private Button bOK;
        private TextBox tbMsg;
        public AlertDialog() : base()
        {
            InitializeComponent();
            _showAction = (string caption, string messageText) =>
            {
                Text = caption;
                tbMsg.Text = messageText;
                Show();
            };
            _hideAction = () =>
            {
                Hide();
            };
            // base.Dispose() is the inherited Component.Dispose, which calls the Dispose(bool)
            // override below instead of re-entering the hiding Dispose method.
            _disposeAction = () =>
            {
                base.Dispose();
            };
        }

        public void AddMessageText(string text)
        {
            // Re-enters itself through Invoke. On the UI thread InvokeRequired is false, so the
            // text is appended and Update repaints at once rather than waiting for the message
            // loop.
            var mainForm = getInitialForm();
            if (mainForm != null && mainForm.InvokeRequired)
            {
                mainForm.Invoke(new Action<string>(AddMessageText), text);
                return;
            }
            tbMsg.Text += text;
            Update();
        }

        public void ShowWindow(string caption, string messageText)
        {
            try
            {
                var mainForm = getInitialForm();
                if (mainForm != null && mainForm.InvokeRequired)
                {
                    mainForm.Invoke(_showAction, caption, messageText);
                }
                else
                {
                    _showAction(caption, messageText);
                }
            }
            catch { }
        }

        public void HideWindow()
        {
            var mainForm = getInitialForm();
            if (mainForm != null && mainForm.InvokeRequired)
            {
                mainForm.Invoke(_hideAction);
            }
            else
            {
                _hideAction();
            }
        }

        bool IAlert.IsDisposed => IsDisposed;

        /// <summary>
        /// Because the class lists IDisposable again, calls through that interface reach this
        /// method rather than the inherited Dispose, and disposal moves to the UI thread. A second
        /// call returns early.
        /// </summary>
        public new void Dispose()
        {
            if (IsDisposed)
                return;
            var mainForm = getInitialForm();
            if (mainForm != null && mainForm.InvokeRequired)
            {
                mainForm.Invoke(_disposeAction);
            }
            else
            {
                _disposeAction();
            }
        }

        /// <summary>
        /// Hides rather than closes, which keeps the window undisposed so Alert can reuse it.
        /// </summary>
        private void bOK_Click(object sender, EventArgs e)
        {
            Hide();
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
            this.bOK = new System.Windows.Forms.Button();
            this.tbMsg = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOK.Location = new System.Drawing.Point(310, 235);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(100, 30);
            this.bOK.TabIndex = 2;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // tbMsg
            // 
            this.tbMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbMsg.Location = new System.Drawing.Point(6, 6);
            this.tbMsg.Multiline = true;
            this.tbMsg.Name = "tbMsg";
            this.tbMsg.ReadOnly = true;
            this.tbMsg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbMsg.Size = new System.Drawing.Size(408, 218);
            this.tbMsg.TabIndex = 3;
            // 
            // AlertFormDialog
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bOK;
            this.ClientSize = new System.Drawing.Size(417, 272);
            this.Controls.Add(this.tbMsg);
            this.Controls.Add(this.bOK);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "AlertFormDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
