/*
 * Factory returning a new, unconfigured FolderBrowserDialog for the caller to own.
 */
using System.Windows.Forms;

namespace obveza.Tools
{
    public static class LocalizedFolderBrowserDialog
    {
        public static FolderBrowserDialog Create()
        {
            return new FolderBrowserDialog();
        }
    }
}
