/*
 * Two-pane settings view. The left panel holds one label per entry added through AddPage or
 * AddControl, and the right panel stacks the page controls. Entries with a PageName are pages that
 * become current on click; entries without one are actions that only run LoadPage. HasChanges and
 * SaveChanges walk all entries so the owning form can check and save them on close.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace uarm.Admin
{
    public class ConfigView : ConfigPage
    {
        /// <summary>
        /// Entries in menu order, with null for separators. Index i matches the label at
        /// pSelectCfg.Controls[i].
        /// </summary>
        private readonly ArrayList _pages = new ArrayList();

        private Label labelTop;
        private Panel panel1;
        private Panel panelConfig;
        private Panel pSelectCfg;
        private SplitContainer splitContainer;
        private UserControl _currentPage;

        /// <summary>
        /// Необходимая переменная конструктора.
        /// </summary>
        private IContainer components;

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
            this.labelTop = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelConfig = new System.Windows.Forms.Panel();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.pSelectCfg = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTop
            // 
            this.labelTop.BackColor = System.Drawing.Color.Transparent;
            this.labelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelTop.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.labelTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelTop.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelTop.Location = new System.Drawing.Point(1, 1);
            this.labelTop.Name = "labelTop";
            this.labelTop.Size = new System.Drawing.Size(562, 42);
            this.labelTop.TabIndex = 0;
            this.labelTop.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.panelConfig);
            this.panel1.Controls.Add(this.labelTop);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(1);
            this.panel1.Size = new System.Drawing.Size(564, 475);
            this.panel1.TabIndex = 3;
            // 
            // panelConfig
            // 
            this.panelConfig.AutoScroll = true;
            this.panelConfig.AutoScrollMinSize = new System.Drawing.Size(530, 0);
            this.panelConfig.BackColor = System.Drawing.Color.Transparent;
            this.panelConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelConfig.Location = new System.Drawing.Point(1, 43);
            this.panelConfig.Name = "panelConfig";
            this.panelConfig.Size = new System.Drawing.Size(562, 431);
            this.panelConfig.TabIndex = 1;
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(6, 5);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.pSelectCfg);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.panel1);
            this.splitContainer.Size = new System.Drawing.Size(776, 475);
            this.splitContainer.SplitterDistance = 208;
            this.splitContainer.TabIndex = 5;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // pSelectCfg
            // 
            this.pSelectCfg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pSelectCfg.Location = new System.Drawing.Point(0, 0);
            this.pSelectCfg.Name = "pSelectCfg";
            this.pSelectCfg.Size = new System.Drawing.Size(208, 475);
            this.pSelectCfg.TabIndex = 0;
            // 
            // ConfigView
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.splitContainer);
            this.Name = "ConfigView";
            this.Size = new System.Drawing.Size(788, 488);
            this.panel1.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public ConfigView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every ConfigPage added here stays visible and docked, and only the one SwitchTo brought
        /// to front is seen. Its CfgSection is overwritten with configSection.
        /// </summary>
        public void AddPage(UserControl userControl, Object configSection)
        {
            _pages.Add(userControl);
            var configPage = userControl as ConfigPage;
            if (configPage != null)
            {
                panelConfig.Controls.Add(configPage);
                configPage.Dock = DockStyle.Fill;
                configPage.Visible = true;
                configPage.CfgSection = configSection;
            }
        }

        /// <summary>
        /// Action entries are added hidden, so selecting one never uncovers its own surface.
        /// </summary>
        public void AddControl(UserControl userControl)
        {
            _pages.Add(userControl);

            if (userControl is ConfigPage)
            {
                panelConfig.Controls.Add(userControl);
                userControl.Visible = false;
            }
        }

        public void CreateMenu()
        {
            for (int i = 0; i < _pages.Count; i++)
            {
                AddLabel((UserControl) _pages[i], i);
            }
            // Clicks the first label, so _pages[0] must be a non-null ConfigPage. A separator
            // there has no Tag, and the handler would fail.
            lCfg_Click(pSelectCfg.Controls[0], EventArgs.Empty);
        }

        private void AddLabel(UserControl uc, int index)
        {
            var label = new Label();
            const int h = 35;
            label.Width = pSelectCfg.Width - 20;
            label.Height = h;
            // Labels are 35 px tall with 3 px gaps starting at y=10, so index 3 sits at 3*38+10 =
            // 124.
            label.Top = index*(h + 3) + 10;
            label.Left = 10;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label.Font = new Font(label.Font.FontFamily, 10);
            label.TextAlign = ContentAlignment.MiddleCenter;
            // A separator gets no Tag and no click handler, leaving a blank gap in the menu.
            if (uc == null)
            {
                label.BackColor = Color.FromKnownColor(KnownColor.Control);
            }
            else
            {
                var configPage = uc as ConfigPage;
                if (configPage != null)
                {
                    label.Text = configPage.labelText;
                    // SaveChanges uses this back reference to select a page whose save failed.
                    configPage.Label = label;
                }
                label.BorderStyle = BorderStyle.FixedSingle;
                label.BackColor = Color.FromKnownColor(KnownColor.ControlLight);
                label.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
                label.Tag = uc;
                label.Click += lCfg_Click;
            }
            // Replaces the 10 pt font set above with the DPI-based font from ConfigPage.
            AdaptFontSize(label);
            pSelectCfg.Controls.Add(label);
        }

        private void SwitchTo(UserControl control)
        {
            Cursor = Cursors.WaitCursor;
            panelConfig.SuspendLayout();
            if (_currentPage != null)
            {
                // Only these two page types get ExitPage when the user leaves them, and its result
                // is ignored.
                if (_currentPage is MainCfgPage || _currentPage is LogPrmCfgPage)
                {
                    ((ConfigPage) _currentPage).ExitPage();
                }
            }
            _currentPage = control;
            ((ConfigPage) _currentPage).LoadPage();
            _currentPage.BringToFront();
            labelTop.Text = ((ConfigPage) _currentPage).PageName;
            // Scrollbars appear once the panel is smaller than the page's MinimumSize, for example
            // 795x421 for rksCfgPage.
            panelConfig.AutoScrollMinSize = _currentPage.MinimumSize;
            panelConfig.ResumeLayout();
            Cursor = Cursors.Default;
        }

        private void lCfg_Click(object sender, EventArgs e)
        {
            // A non-null PageName marks a page: all page labels are reset, the clicked one is
            // highlighted and the view switches. Otherwise only LoadPage runs, so the about and
            // log entries act without leaving the current page.
            if (((ConfigPage) ((Control) sender).Tag).PageName != null)
            {
                for (int i = 0; i < pSelectCfg.Controls.Count; i++)
                {
                    var c = pSelectCfg.Controls[i];
                    if (c is Label && c.Tag != null)
                    {
                        c.BackColor = Color.FromKnownColor(KnownColor.ControlLight);
                        c.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
                    }
                }
                ((Control) sender).BackColor = Color.FromKnownColor(KnownColor.ControlDark);
                ((Control) sender).ForeColor = Color.FromKnownColor(KnownColor.ControlLight);
                SwitchTo((UserControl) ((Label) sender).Tag);
            }
            else
            {
                ((ConfigPage) ((Control) sender).Tag).LoadPage();
            }
        }
        
        /// <summary>
        /// Проверка на несохраненные изменения.
        /// </summary>
        /// <returns>истинно, если есть несохраненные изменения</returns>
        public override bool HasChanges()
        {
            foreach (var page in _pages)
            {
                // Every non-null entry must be a ConfigPage for this cast.
                if (page != null && ((ConfigPage)page).HasChanges()) return true;
            }
            return false;
        } 

        public bool SaveChanges()
        {
            foreach (var page in _pages)
            {
                var configPage = page as ConfigPage;
                // ExitPage is called only on pages with changes. The first false result stops the
                // loop, after earlier pages have already run ExitPage.
                if (configPage != null && configPage.HasChanges() && !configPage.ExitPage())
                {
                    // Переход на страницу с ошибкой
                    lCfg_Click(configPage.Label, EventArgs.Empty);
                    return false;
                }
            }
            return true;
        }
    }
}
