/*
 * Static access to the product name, window title, help file name, title icon and splash bitmap,
 * so these fixed strings and images are read from one place. The private constructor stops
 * instances, and both images come from the project's resources.
 */
using System;

using uarm.Common.UI.Properties;

using System.Drawing;
using uarm.Common.Tools;

namespace uarm.Common.UI
{
    public class uarmRes
    {
        private uarmRes() { }

        static private readonly String strProduct       = "ПП АРМ КБР-Н";
        static private readonly String strTitle         = "АРМ КБР-Н";
        static private readonly String strHelpFile      = "uarmHelp2.chm";

        static public String Product
        {
            get { return strProduct; }
        }

        static public String Title
        {
            get { return strTitle; }
        }

        static public String HelpFile
        {
            get { return strHelpFile; }
        }

        static public Icon TitleIcon
        {
            get { return Resources.kbrn; }
        }

        static public Bitmap SplashScreen
        {
            get { return Resources.armkbrn3; }
        }
    }
}
