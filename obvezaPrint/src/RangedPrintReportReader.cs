/*
 * Prints the page range chosen in PrinterSettings. The constructor clamps the range, and init
 * computes the layout, runs Prepare and keeps its result as TotalPages. printPageTo first
 * positions Reader at the first requested page, then uses the shared printPage loop.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;

namespace obveza.Print
{
	public class RangedPrintReportReader : ARangedReportReader
	{
		private int TotalPages;

		public RangedPrintReportReader(Encoding encoding, IEventStringPrinter stringPrinter, PrinterSettings printerSettings) : base(encoding, stringPrinter)
		{
			// FromPage 0 and ToPage 0 give the range 1..1; a ToPage below FromPage is raised to
			// it.
			_firstPageNumber = printerSettings.FromPage;
			if (_firstPageNumber < 1)
				_firstPageNumber = 1;

			_lastPageNumber = printerSettings.ToPage;
			if (_lastPageNumber < _firstPageNumber)
				_lastPageNumber = _firstPageNumber;
		}

		public override void init(float fontHeight, PageSettings pageSettings)
		{
			FontHeight = fontHeight;

			float bottomMargin = CReportPrm.Bottom / mmPerHundredthInch;
			float left_margin = CReportPrm.Left / mmPerHundredthInch;

			XPos = (int)(left_margin - pageSettings.PrintableArea.Left);
			TopMargin = CReportPrm.Top / mmPerHundredthInch - pageSettings.PrintableArea.Top;

			LinesPerPage = ((int)((((pageSettings.Landscape ? pageSettings.PaperSize.Width : pageSettings.PaperSize.Height) - TopMargin - bottomMargin) / FontHeight) + 0.1F)) - 1;

			TotalPages = new Prepare(Encoding, true).prepare(SelectFragment.selectedFragments(), LinesPerPage);

			IsNeedInit = false;
		}

		public override bool printPageTo(Graphics graphics)
		{
			if (!prepareReader())
				return false;

			return printPage(graphics);
		}

		private bool prepareReader()
		{
			if (Reader == null)
			{
				Reader = new StreamReader(CPrm.PrvFileName, Encoding);
				_currentPageNumber = 1;
				if (_firstPageNumber > 1)
				{
					using (var pagesIndexReader = new PreparedFilePagesIndexReader(CPrm.PrvFileName + "-index"))
					{
						var pagePosition = pagesIndexReader.readPagePosition(_firstPageNumber);
						if (pagePosition != -1)
						{
							_currentPageNumber = _firstPageNumber;
							Reader.BaseStream.Seek(pagePosition, SeekOrigin.Begin);
						}
					}
				}

				// Checked only when the file is opened. A range starting past the last page prints
				// nothing, and later calls go straight to printPage.
				if (_currentPageNumber < 1 || _firstPageNumber > TotalPages)
					return false;
			}
			return true;
		}
	}
}
