using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;

namespace obveza.Print
{
	/// <summary>
	/// Base for readers that draw the prepared page file one page per call. init must run before
	/// printPageTo.
	/// </summary>
	public abstract class APreparedReportReader : IPreparedReportReader
	{
		public int LinesPerPage { get; protected set; }
		public bool IsNeedInit { get; protected set; } = true;
		/// <summary>
		/// Margins in millimetres are divided by this to get page units (hundredths of an inch): a
		/// margin of 20 becomes about 78.7.
		/// </summary>
		protected const float mmPerHundredthInch = 0.254f;
		protected readonly IEventStringPrinter StringPrinter;
		protected readonly Encoding Encoding;
		protected StreamReader Reader;
		protected float FontHeight;
		protected float TopMargin;
		protected float XPos;

		public abstract void init(float fontHeight, PageSettings pageSettings);

		public abstract bool printPageTo(Graphics graphics);

		protected APreparedReportReader(Encoding encoding, IEventStringPrinter stringPrinter)
		{
			Encoding = encoding;
			StringPrinter = stringPrinter;
		}

		/// <summary>
		/// Dropping Reader makes the next printPageTo reopen the page file and position itself
		/// again.
		/// </summary>
		public void stopPrinting()
		{
			Reader?.Close();
			Reader = null;
		}
	}
}
