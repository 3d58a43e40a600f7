/*
 * Prints every page of the prepared text. init computes margins and lines per page and runs
 * Prepare with the chosen fragments. Each printPageTo call then draws lines until the next "$p"
 * marker, and stopPrinting closes the shared Reader.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;

namespace obveza.Print
{
	internal class AllPagesReportReader : APreparedReportReader
	{
		public AllPagesReportReader(Encoding encoding, IEventStringPrinter stringPrinter) : base(encoding, stringPrinter) { }

		public override void init(float fontHeight, PageSettings pageSettings)
		{
			FontHeight = fontHeight;

			float bottomMargin = CReportPrm.Bottom / mmPerHundredthInch;
			float left_margin = CReportPrm.Left / mmPerHundredthInch;

			// Subtracting PrintableArea turns a distance from the paper edge into one from the
			// drawing origin.
			XPos = (int)(left_margin - pageSettings.PrintableArea.Left);
			TopMargin = CReportPrm.Top / mmPerHundredthInch - pageSettings.PrintableArea.Top;

			// Example: A4 portrait is 1169 high, TopMargin is 78.7, bottom 10 mm is 39.4 and the
			// font height is 15. Then (1169-78.7-39.4)/15 = 70.06, which plus 0.1 truncates to 70,
			// and minus one gives 69.
			LinesPerPage = ((int)((((pageSettings.Landscape ? pageSettings.PaperSize.Width : pageSettings.PaperSize.Height) - TopMargin - bottomMargin) / FontHeight) + 0.1f)) - 1;

			new Prepare(Encoding, false).prepare(SelectFragment.selectedFragments(), LinesPerPage);

			IsNeedInit = false;
		}

		public override bool printPageTo(Graphics graphics)
		{
			if (Reader == null)
				Reader = new StreamReader(CPrm.PrvFileName, Encoding);

			string readedLine = null;
			var yPos = TopMargin;
			while ((readedLine = Reader.ReadLine()) != null && readedLine != "$p")
			{
				StringPrinter.printForEvent(graphics, XPos, yPos, readedLine);
				yPos += FontHeight;
			}
			// True when a "$p" stopped the loop, so another page follows; false at the end of the
			// file.
			return readedLine != null;
		}
	}
}
