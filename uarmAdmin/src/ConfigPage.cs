/*
 * Base class for every entry in the settings menu. ConfigView relies on its virtual defaults, and
 * the font helpers apply a size picked from the screen DPI. A null PageName marks an action rather
 * than a page, and HasChanges with ExitPage drive saving on close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using uarm.Cfg;

namespace uarm.Admin
{
    public class ConfigPage : UserControl
    {
        protected UarmCfg.GatePrm gatePrm;

        public Label Label { get; set; }

        public ConfigPage()
        {
            // Maps 96, 120 and 144 DPI to 9, 8 and 7 points; any other DPI keeps the default 9.
            // For example, at 120 DPI every adapted control gets 8 pt.
            g = CreateGraphics();
            float dpiX = g.DpiX;
            if (dpiX == 96) fontSize = 9;
            else if (dpiX == 120) fontSize = 8;
            else if (dpiX == 144) fontSize = 7;
            font = new Font(f, fontSize);
        }

        virtual public bool LoadPage()
        {
            return true;
        }

        virtual public string labelText
        {
            get { return null; }
        }

        virtual public bool ExitPage()
        {
            return true;
        }

        virtual public bool HasChanges()
        {
            return false;
        }

        virtual public string PageName
        {
            get { return null; }
        }

        virtual public Object CfgSection
        {
            get { return gatePrm; }
            set
            {
                // Null is accepted, but any other value that is not a UarmCfg.GatePrm throws
                // InvalidCastException.
                gatePrm = (UarmCfg.GatePrm) value;
            }
        }

        #region Вспомогательные функции

        protected System.Drawing.Graphics g;
        protected System.Drawing.Font font;
        protected FontFamily f = new FontFamily("Microsoft Sans Serif");

        protected int fontSize = 9;

        public void AdaptFontSize()
        {
            LoopThroughControls(Controls);
        }

        public void AdaptFontSize(Label label)
        {
            label.Font = font;
        }

        #endregion

        /// <summary>
        /// Recurses into children before setting the container's font, so every nested control gets
        /// the DPI font.
        /// </summary>
        private void LoopThroughControls(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                if (c.Controls.Count > 0)
                {
                    LoopThroughControls(c.Controls);
                }
                c.Font = font;
            }
        }
    }
}
