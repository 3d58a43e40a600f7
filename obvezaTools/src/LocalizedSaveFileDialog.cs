/*
 * Factory that returns a plain SaveFileDialog with default settings.
 */
using System.Windows.Forms;

namespace obveza.Tools
{
    public static class LocalizedSaveFileDialog
    {
        public static SaveFileDialog Create()
        {
            return new SaveFileDialog();
        }
    }
}
