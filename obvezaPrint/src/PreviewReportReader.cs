/*
 * On-screen preview reader that shows a window of at most 21 pages, from first to last, of the
 * prepared text. init sets margins without subtracting a printable area. printPageTo opens the
 * file once and jumps to the window's first page through the page index. switchToPage moves the
 * window around a requested page.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;

namespace obveza.Print
{
	public class PreviewReportReader : ARangedReportReader
	{
		private const int MAX_PREVIEWING_PAGES_QUANTITY = 20;
		public int FirstPageNumber => _firstPageNumber;
		public int LastPageNumber => _lastPageNumber;
		private int TotalPages;

		public PreviewReportReader(Encoding encoding, IEventStringPrinter stringPrinter) : base(encoding, stringPrinter)
		{
			_firstPageNumber = 1;
			_lastPageNumber = MAX_PREVIEWING_PAGES_QUANTITY + 1;
		}

		public void setTotalPages(int totalPages)
		{
			// Reports of up to 21 pages show in full; longer ones keep the window end set by the
			// constructor or by switchToPage.
			if (totalPages <= MAX_PREVIEWING_PAGES_QUANTITY + 1)
				_lastPageNumber = totalPages;
			TotalPages = totalPages;
		}

		public override void init(float fontHeight, PageSettings pageSettings)
		{
			FontHeight = fontHeight;

			TopMargin = CReportPrm.Top / mmPerHundredthInch;
			float bottomMargin = CReportPrm.Bottom / mmPerHundredthInch;
			float left_margin = CReportPrm.Left / mmPerHundredthInch;

			XPos = (int)left_margin;
			LinesPerPage = ((int)((((pageSettings.Landscape ? pageSettings.PaperSize.Width : pageSettings.PaperSize.Height) - TopMargin - bottomMargin) / FontHeight) + 0.1F)) - 1;

			IsNeedInit = false;
		}

		public override bool printPageTo(Graphics graphics)
		{
			if (Reader == null)
			{
				Reader = new StreamReader(CPrm.PrvFileName, Encoding);
				_currentPageNumber = 1;
				// If the index has no position (-1), reading starts at page 1 and printPage skips
				// forward.
				if (FirstPageNumber > 1)
				{
					using (var pagesIndexReader = new PreparedFilePagesIndexReader(CPrm.PrvFileName + "-index"))
					{
						var pagePosition = pagesIndexReader.readPagePosition(FirstPageNumber);
						if (pagePosition != -1)
						{
							_currentPageNumber = FirstPageNumber;
							Reader.BaseStream.Seek(pagePosition, SeekOrigin.Begin);
						}
					}
				}
			}

			return printPage(graphics);
		}

		public bool switchToPage(int pageNumber)
		{
			// Only pages at the window edge or outside it move the window. printPageTo seeks only
			// while Reader is null, so stopPrinting must close the reader for a new window to take
			// effect.
			if (pageNumber < FirstPageNumber + 1 || pageNumber > LastPageNumber - 1)
			{
				int newFirstPage = pageNumber - 10;
				if (newFirstPage < 1)
					newFirstPage = 1;
				// With 100 pages: page 50 gives 40..60, page 95 gives 80..100 and page 3 gives
				// 1..21.
				if (TotalPages > MAX_PREVIEWING_PAGES_QUANTITY && newFirstPage > TotalPages - MAX_PREVIEWING_PAGES_QUANTITY)
					newFirstPage = TotalPages - MAX_PREVIEWING_PAGES_QUANTITY;

				int newLastPage = pageNumber + 10;
				if (newLastPage < MAX_PREVIEWING_PAGES_QUANTITY + 1)
					newLastPage = MAX_PREVIEWING_PAGES_QUANTITY + 1;
				if (newLastPage > TotalPages)
					newLastPage = TotalPages;

				if (newFirstPage != FirstPageNumber || newLastPage != LastPageNumber)
				{
					_firstPageNumber = newFirstPage;
					_lastPageNumber = newLastPage;
					return true;
				}
			}
			return false;
		}
	}
}
