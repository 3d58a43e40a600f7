/*
 * Menu action that runs AboutBox.Execute. Its PageName is null, so ConfigView calls LoadPage
 * without leaving the current page.
 */
using uarm.Common.UI;

namespace uarm.Admin
{
    public class AboutControl : ConfigPage
    {
        override public bool LoadPage()
        {
            AboutBox.Execute();
            return true;
        }

        override public string labelText { get { return "О программе"; } }

        public bool displayed { get { return false; } }
    }
}
