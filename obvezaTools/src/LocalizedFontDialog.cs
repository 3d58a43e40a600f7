/*
 * Font dialog subclass that adds no behaviour of its own to FontDialog.
 */
using System.Windows.Forms;

namespace obveza.Tools
{
    public class LocalizedFontDialog : FontDialog
    {
        public LocalizedFontDialog()
        {
        }
    }
}
