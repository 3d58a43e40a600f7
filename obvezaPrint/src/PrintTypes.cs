using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using obveza.Logs;
using obveza.Tools;

namespace obveza.Print
{
    public interface IFormDialogWrapper
    {
        DialogResult ShowDialog();
    }
    internal interface IFormsMethods
    {
        void SetIcon(Icon icon);
    }
    public enum ParseMode { pm_header, pm_data, pm_all } /* pm_header - посмотреть что отпарсил в шапке, pm_data - посмотреть что отпарсил в строках, pm_all - посмотреть всё */
    /// <summary>
    /// Each member's value is a character code, and NONE and NUMBER both hold 'N', so the two
    /// compare equal as enum values.
    /// </summary>
    public enum TagTypes {NONE='N', PAGE='P', BLOCK='B', FRAGMENT='F', NUMBER='N', END='E' }
    public enum PrintMode { pm_preview, pm_print }
    public enum PageOrientation { po_port,po_land }
    public enum PageFormat { pf_A4, pf_A3 }
    /// <summary>
    /// Reads a prepared report and draws it page by page; IsNeedInit tells whether init must be
    /// called with the font height and page settings.
    /// </summary>
    public interface IPreparedReportReader
    {
        int LinesPerPage { get; }
        bool IsNeedInit { get; }
        void init(float fontHeight, PageSettings pageSettings);
        void stopPrinting();
        /// <summary>
        /// Draws onto the Graphics it is given and returns a bool result.
        /// </summary>
        bool printPageTo(Graphics graphics);
    }
    public interface IEventStringPrinter
    {
        /// <summary>
        /// Draws the text at the given x and y position on the supplied Graphics.
        /// </summary>
        void printForEvent(Graphics graphics, float xPos, float yPos, string text);
    }
}
