using System.Windows.Forms;

namespace obveza.Tools
{
    /// <summary>
    /// Интерфейс диалога .NET FrameWork для выбора цвета
    /// </summary>
    public class LocalizedColorDialog : ColorDialog
    {
        /// <summary>
        /// Adds nothing to ColorDialog; it behaves exactly like the base dialog.
        /// </summary>
        public LocalizedColorDialog()
        {
        }
    }
}
