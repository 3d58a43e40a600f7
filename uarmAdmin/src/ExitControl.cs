/*
 * Exit entry whose LoadPage stops LogFormRev3 and calls Application.Exit. Its non-null PageName
 * makes ConfigView reach LoadPage through SwitchTo.
 */
using uarm.Logs.UI;
using System.Windows.Forms;

namespace uarm.Admin
{
    public class ExitControl : ConfigPage
    {
        override public bool LoadPage()
        {
            LogFormRev3.Stop();
            Application.Exit();
            return true;
        }

        override public string PageName { get { return "Выход"; } }

        override public string labelText { get { return "Выход"; } }

        public bool displayed { get { return false; } }
    }
}
