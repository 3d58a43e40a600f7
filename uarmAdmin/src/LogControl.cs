/*
 * Menu entry that toggles the LogFormRev3 window. Each LoadPage stops the window when it is
 * initialised, or starts it with the parent form.
 */
using System.Windows.Forms;
using obveza.Logs;

using uarm.Logs.UI;

namespace uarm.Admin
{
    public class LogControl : ConfigPage
    {
        private readonly Form _form;

        public LogControl(Form parentForm)
        {
            _form = parentForm;
        }

        /// <summary>
        /// A null PageName keeps the click from switching pages. AdminForm also calls this at
        /// startup when the log was recorded as open.
        /// </summary>
        override public bool LoadPage()
        {
            if (LogFormRev3.IsInited)
            {
                LogFormRev3.Stop();
            }
            else
            {
                LogFormRev3.Start(_form);
            }

            return true;
        }

        override public string labelText
        {
            get { return "Текущий ПВО"; }
        }

        public bool displayed { get { return false; } }
    }
}
