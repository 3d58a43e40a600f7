/*
 * Puts a PrintDialog behind IFormDialogWrapper, so callers can show it and read its DialogResult
 * through that interface alone.
 */
using System.Windows.Forms;
using obveza.Tools;

namespace obveza.Print
{
    public class DialogWrapper : IFormDialogWrapper
    {
        private readonly PrintDialog dialog;

        public DialogWrapper(PrintDialog dialog)
        {
            this.dialog = dialog;
        }
        public DialogResult ShowDialog()
        {
            return dialog.ShowDialog();
        }
    }
}
