/*
 * Shared page loop for readers that print only pages _firstPageNumber to _lastPageNumber of the
 * prepared text, where a line "$p" separates pages; subclasses set the range and position Reader
 * before calling printPage.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Text;

namespace obveza.Print
{
	public abstract class ARangedReportReader : APreparedReportReader
	{
		protected int _firstPageNumber;
		protected int _lastPageNumber;
		protected int _currentPageNumber;

		protected ARangedReportReader(Encoding encoding, IEventStringPrinter stringPrinter) : base(encoding, stringPrinter) { }

		protected bool printPage(Graphics graphics)
		{
			float yPos = TopMargin;
			string readLine;

			while ((readLine = Reader.ReadLine()) != null)
			{
				if (readLine == "$p")
				{
					_currentPageNumber++;
					// For the range 3..5, the "$p" after page 3 or 4 returns true, and the one
					// after page 5 makes the count 6 and returns false.
					if (_currentPageNumber > _firstPageNumber)
						return _currentPageNumber <= _lastPageNumber;
				}
				else
				{
					if (_currentPageNumber > _lastPageNumber)
						return false;

					if (_currentPageNumber >= _firstPageNumber)
					{
						StringPrinter.printForEvent(graphics, XPos, yPos, readLine);
						yPos += FontHeight;
					}
				}
			}
			return false;
		}
	}
}
