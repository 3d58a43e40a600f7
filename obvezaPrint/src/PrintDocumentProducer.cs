/*
 * Builds a PrintDocument for the current report. It loads report settings and switches to an
 * installed valid printer if the configured one is not valid. It then applies paper size and
 * orientation from CReportPrm and attaches the page and end handlers given to the constructor.
 * PrintingException carries print failures with an optional inner exception.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.Serialization;

namespace obveza.Print
{
	public class PrintDocumentProducer
	{
		private readonly PrintPageEventHandler PrintPageHandler;
		private readonly PrintEventHandler EndPrintHandler;

		public PrintDocumentProducer(PrintPageEventHandler printPageHandler, PrintEventHandler endPrintHandler)
		{
			this.PrintPageHandler = printPageHandler;
			this.EndPrintHandler = endPrintHandler;
		}

		public PrintDocument createDocument()
		{
			CReportPrm.getPrm();
			var printDocument = new PrintDocument();
			if (!printDocument.PrinterSettings.IsValid)
				setValidPrinterFor(printDocument);
			setDocumentPageSettings(printDocument);
			printDocument.PrintPage += this.PrintPageHandler;
			printDocument.EndPrint += this.EndPrintHandler;

			return printDocument;
		}

		private void setDocumentPageSettings(PrintDocument printDocument)
		{
			switch (CReportPrm.PageFormat)
			{
				case PageFormat.pf_A4:
					// PaperSize is in hundredths of an inch, so 827 x 1169 is 8.27 x 11.69 in;
					// other PageFormat values keep the default paper.
					printDocument.DefaultPageSettings.PaperSize = new PaperSize("A4", 827, 1169);
					break;
				case PageFormat.pf_A3:
					printDocument.DefaultPageSettings.PaperSize = new PaperSize("A3", 1169, 1653);
					break;
			}
			printDocument.DefaultPageSettings.Landscape = CReportPrm.PageOrientation == PageOrientation.po_land;
		}

		/// <summary>
		/// Tries each installed printer, remembers the first valid one and stops early on a valid
		/// default printer.
		/// </summary>
		private void setValidPrinterFor(PrintDocument print_document)
		{
			string validPrinter = null;
			foreach (string printerName in PrinterSettings.InstalledPrinters)
			{
				print_document.PrinterSettings.PrinterName = printerName;
				if (print_document.PrinterSettings.IsValid)
				{
					if (validPrinter == null)
						validPrinter = printerName;
					if (print_document.PrinterSettings.IsDefaultPrinter)
						break;
				}
			}
			// If the loop ended on an invalid printer, the first valid one is restored; with none
			// valid, the last name tried stays.
			if (!print_document.PrinterSettings.IsValid && validPrinter != null)
				print_document.PrinterSettings.PrinterName = validPrinter;
		}
	}

	[Serializable]
	public sealed class PrintingException : Exception
	{
		public PrintingException(string message) : base(message) { }
		public PrintingException(string message, Exception inner_exception) : base(message, inner_exception) { }
		private PrintingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
