/*
 * Shows an editing dialog for one gateway's parameters, with several config pages hosted in a
 * ConfigView. The constructor either fills a fresh GatePrm with defaults or takes the caller's
 * object. It then registers every page against that same object, so all pages edit one shared
 * GatePrm. Load restores the window bounds saved under the "GateCfgDlg" options key. FormClosing
 * saves the page edits to GatePrm, writes the gateway and a log line, and then stores the current
 * bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using uarm.Cfg;
using uarm.Usr;

using obveza.Tools;

namespace uarm.Admin
{
    /// <summary>
    /// Edits one gateway. With null it creates a new gateway with defaults and allows the name to
    /// be edited; otherwise it edits the given object in place.
    /// </summary>
    public class GateCfgDialog : Form
    {
        /// <summary>
        /// The single object that every page is bound to. It is assigned once in the constructor,
        /// before CreateControls hands it to the pages.
        /// </summary>
        public readonly UarmCfg.GatePrm GatePrm;

        private System.ComponentModel.IContainer components = null;
        private CheckCfgPage checkCfgPage;
        private ProcCfgPage procCfgPage;
        private SvkCfgPage svkCfgPage;
        private ConfigView configView;
        private SignCfgPage signCfgPage;
        private NotifyCfgPage notifyCfgPage;
        private SECfgPage seCfgPage1;

        OKControl okControl = new OKControl();
        CancelControl cancelControl = new CancelControl();

        public GateCfgDialog(UarmCfg.GatePrm pGatePrm)
        {
            // This must run first, because it creates checkCfgPage and the other page fields that
            // the next lines and CreateControls use.
            InitializeComponent();

            // The name can only be changed for a new gateway.
            checkCfgPage.tbName.Enabled = pGatePrm == null;

            if (pGatePrm == null)
            {
                GatePrm = new UarmCfg.GatePrm(null);

                // This chained assignment sets all three flags to true in one statement.
                GatePrm.active = GatePrm.pointInterface.RcvActive = GatePrm.pointInterface.SndActive = true;
                GatePrm.pointInterface.interfaceClient = InterfaceType.FS;
                GatePrm.pointInterface.Interval = 30; // интервал по умолчаншю

                GatePrm.envelope.UsePack = GatePrm.envelope.UseCrypt = true;
                GatePrm.envelope.MessageType = "1"; //ПСС2000, ЭД или РД  (3=Отписки от НСИ) message_type="1"
                GatePrm.envelope.Priority = "5";
            }
            else
            {
                GatePrm = pGatePrm;
                // Only an existing gateway gets its name in the title. A new one keeps the form's
                // default caption.
                Text = "Настройки точки обмена - " + GatePrm.Name;
            }

            // This runs after GatePrm is set in both branches, so no page receives a null object.
            CreateControls();
        }

        void CreateControls()
        {
            // Every page gets the same GatePrm instance, so an edit on one page is visible to the
            // others through that object.
            configView.AddPage(checkCfgPage, GatePrm);
            configView.AddPage(procCfgPage, GatePrm);
            configView.AddPage(signCfgPage, GatePrm);
            configView.AddPage(seCfgPage1, GatePrm);
            configView.AddPage(svkCfgPage, GatePrm);
            configView.AddPage(notifyCfgPage, GatePrm);
            // This null page goes between the real pages and the Cancel/OK controls.
            configView.AddPage(null, null);
            configView.AddControl(cancelControl);
            configView.AddControl(okControl);
            // This is called only after all pages and controls are added, including the null
            // separator.
            configView.CreateMenu();
            // Filling the client area replaces the designer's location and size for configView.
            configView.Dock = DockStyle.Fill;
        }


        private void GateCfgDialog_Load(object sender, EventArgs e)
        {
            // Saved as "left, top, width, height". Negative values are set to 0, and the position
            // is applied only if exactly four numbers parse; otherwise the designer size stays.
            int[] prm = obveza.Tools.UserOptions.ParseParamString(uarmUsr.Options.Get("GateCfgDlg", "FormPosition", "100, 100, 500, 400"));

            // For example, a saved "-5, 20, 600, 400" becomes 0, 20, 600, 400.
            for (int i = 0; i < prm.Length; i++)
                if (prm[i] < 0)
                    prm[i] = 0;

            if (prm.Length == 4)
            {
                // This suspends layout so the four bound changes don't each trigger a separate
                // layout pass.
                SuspendLayout();
                Left = prm[0];
                Top = prm[1];
                Width = prm[2];
                Height = prm[3];
                ResumeLayout();
            }
        }

        private void GateCfgDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (configView.HasChanges())
            {
                // OK from OKControl saves without asking. Any other close with changes, including
                // Abort from Cancel, asks first.
                bool ok = (DialogResult == DialogResult.OK);
                if (!ok) // нажали Х на форме
                    ok = MessageBox.Show(this, "Данные были изменены, сохранить изменения?", 
                        "Подтверждение", MessageBoxButtons.YesNo) == DialogResult.Yes;

                if (ok)
                {
                    // If a page fails to save, closing is cancelled so the user can correct it,
                    // and nothing is written to GatePrm storage or the log.
                    if (!configView.SaveChanges())
                    {
                        e.Cancel = true;
                        return;
                    }

                    // The gateway is written only after every page has accepted its values into
                    // GatePrm.
                    GatePrm.Save(null);
                    UarmCfg.PrintToLog(string.Format("Изменены параметры шлюза <{0}>", GatePrm.Name));
                }
            }

            // A minimized or maximized window's bounds are not stored, so the saved normal
            // position is kept.
            if (WindowState != FormWindowState.Minimized && WindowState != FormWindowState.Maximized)
                uarmUsr.Options.Set("GateCfgDlg", "FormPosition", UserOptions.MergeParamString(new int[] { Left, Top, Width, Height }));
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components container is disposed only on an explicit Dispose, not from
            // a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GateCfgDialog));
            this.checkCfgPage = new CheckCfgPage();
            this.procCfgPage = new ProcCfgPage();
            this.svkCfgPage = new SvkCfgPage();
            this.configView = new ConfigView();
            this.signCfgPage = new SignCfgPage();
            this.notifyCfgPage = new NotifyCfgPage();
            this.seCfgPage1 = new SECfgPage();
            this.SuspendLayout();
            // 
            // checkCfgPage
            // 
            this.checkCfgPage.CfgSection = null;
            this.checkCfgPage.Location = new System.Drawing.Point(215, 80);
            this.checkCfgPage.MinimumSize = new System.Drawing.Size(530, 400);
            this.checkCfgPage.Name = "checkCfgPage";
            this.checkCfgPage.Size = new System.Drawing.Size(530, 400);
            this.checkCfgPage.TabIndex = 0;
            // 
            // procCfgPage
            // 
            this.procCfgPage.AutoScroll = true;
            this.procCfgPage.CfgSection = null;
            this.procCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.procCfgPage.Location = new System.Drawing.Point(105, 80);
            this.procCfgPage.MinimumSize = new System.Drawing.Size(530, 570);
            this.procCfgPage.Name = "procCfgPage";
            this.procCfgPage.Size = new System.Drawing.Size(530, 570);
            this.procCfgPage.TabIndex = 2;
            this.procCfgPage.Tag = "Process_default";
            // 
            // svkCfgPage
            // 
            this.svkCfgPage.CfgSection = null;
            this.svkCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.svkCfgPage.Location = new System.Drawing.Point(60, 30);
            this.svkCfgPage.MinimumSize = new System.Drawing.Size(500, 500);
            this.svkCfgPage.Name = "svkCfgPage";
            this.svkCfgPage.Size = new System.Drawing.Size(500, 500);
            this.svkCfgPage.TabIndex = 3;
            // 
            // configView
            // 
            this.configView.AutoScroll = true;
            this.configView.CfgSection = null;
            this.configView.Location = new System.Drawing.Point(25, 15);
            this.configView.Name = "configView";
            this.configView.Size = new System.Drawing.Size(170, 150);
            this.configView.TabIndex = 4;
            // 
            // signCfgPage
            // 
            this.signCfgPage.AutoScroll = true;
            this.signCfgPage.CausesValidation = false;
            this.signCfgPage.CfgSection = null;
            this.signCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.signCfgPage.Location = new System.Drawing.Point(145, 130);
            this.signCfgPage.MinimumSize = new System.Drawing.Size(500, 430);
            this.signCfgPage.Name = "signCfgPage";
            this.signCfgPage.Size = new System.Drawing.Size(500, 430);
            this.signCfgPage.TabIndex = 5;
            this.signCfgPage.Tag = "Sign_default";
            // 
            // notifyCfgPage
            // 
            this.notifyCfgPage.CausesValidation = false;
            this.notifyCfgPage.CfgSection = null;
            this.notifyCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.notifyCfgPage.Location = new System.Drawing.Point(270, 240);
            this.notifyCfgPage.MinimumSize = new System.Drawing.Size(500, 400);
            this.notifyCfgPage.Name = "notifyCfgPage";
            this.notifyCfgPage.Size = new System.Drawing.Size(500, 400);
            this.notifyCfgPage.TabIndex = 7;
            this.notifyCfgPage.Tag = "";
            // 
            // seCfgPage1
            // 
            this.seCfgPage1.CausesValidation = false;
            this.seCfgPage1.CfgSection = null;
            this.seCfgPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.seCfgPage1.Location = new System.Drawing.Point(200, 190);
            this.seCfgPage1.MinimumSize = new System.Drawing.Size(500, 250);
            this.seCfgPage1.Name = "seCfgPage1";
            this.seCfgPage1.Size = new System.Drawing.Size(500, 322);
            this.seCfgPage1.TabIndex = 8;
            this.seCfgPage1.Tag = "";
            // 
            // GateCfgDialog
            // 
            this.ClientSize = new System.Drawing.Size(772, 484);
            this.Controls.Add(this.notifyCfgPage);
            this.Controls.Add(this.seCfgPage1);
            this.Controls.Add(this.signCfgPage);
            this.Controls.Add(this.procCfgPage);
            this.Controls.Add(this.checkCfgPage);
            this.Controls.Add(this.svkCfgPage);
            this.Controls.Add(this.configView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GateCfgDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GateCfgDialog_FormClosing);
            this.Load += new System.EventHandler(this.GateCfgDialog_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
