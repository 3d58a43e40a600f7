/*
 * Factory that returns a plain OpenFileDialog with default settings.
 */
using System.Windows.Forms;

namespace obveza.Tools
{
    public static class LocalizedOpenFileDialog
    {
        public static OpenFileDialog Create()
        {
            return new OpenFileDialog();
        }
    }
}
