/*
 * Prints the parsed report on a chosen printer. print may run fragment selection, then creates a
 * document from the producer and shows the shared print dialog; on OK it picks a reader by the
 * chosen page range and prints. The handlers given to the producer do the work: pd_PrintPage
 * initializes the reader on the first page and draws each page through it, and pd_EndPrint stops
 * the reader.
 */
using System;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using obveza.Print.Properties;

namespace obveza.Print
{
    //-------------------------------------------------
    // объект печати
    //-------------------------------------------------
    public class Print
    {
        /// <summary>
        /// Static, so the dialog and its printer settings are shared by every Print instance.
        /// </summary>
        private static readonly PrintDialog PrintDialog = new PrintDialog();
        private static readonly IFormDialogWrapper PrintDialogWrapper = new DialogWrapper(PrintDialog);
        //-------------------------------------------------
        private APreparedReportReader ReportReader;
        //-------------------------------------------------
        private readonly PrintDocumentProducer DocumentProducer;
        //-------------------------------------------------
        public Print()
        {
            // UseEXDialog is set from PrintConfig.Isx64 each time an instance is made.
            PrintDialog.UseEXDialog = PrintConfig.Isx64;
            this.DocumentProducer = new PrintDocumentProducer(this.pd_PrintPage, this.pd_EndPrint);
        }//Print
        //-------------------------------------------------
        // вызывается кнопкой на панели или из меню
        //-------------------------------------------------
        public ErrCodes print(bool fragmentSelection = true)
        {
            try
            {
                // Preview calls with false, so no fragment dialog appears from there; cancelling
                // the dialog here returns E_CANCEL.
                if (fragmentSelection && CReportPrm.HasFragments && CPrm.SelectFragment && ErrCodes.E_CANCEL == SelectFragment.execute())
                    return ErrCodes.E_CANCEL;
                using (PrintDocument pd = this.DocumentProducer.createDocument())
                {
                    PrintDialog.Document = pd;
                    PrintDialog.AllowSomePages = true;
                    if (PrintDialogWrapper.ShowDialog() == DialogResult.OK)
                    {
                        var strPrinter = new GraphicsStringPrinter(CReportPrm.Font);
                        
                        // Any range other than all pages, such as some pages, a selection or the
                        // current page, gets a reader bounded by the dialog's printer settings.
                        // Otherwise the all-pages reader is used.
                        ReportReader = ((PrintDialog.PrinterSettings.PrintRange != PrintRange.AllPages) ?
                            (APreparedReportReader)new RangedPrintReportReader(Encoding, strPrinter, PrintDialog.PrinterSettings) :
                            new AllPagesReportReader(Encoding, strPrinter));
                        // Print raises PrintPage until HasMorePages is false, then EndPrint,
                        // before returning.
                        pd.Print();
                    }
                    PrintDialog.Document = null;
                }
                // Success is returned whether the user confirmed or cancelled the print dialog.
                return ErrCodes.E_SUCCESS;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return ErrCodes.E_ERROR;
            }
        }//print
        //-------------------------------------------------

    
        // переменные для передачи их в PrintPage -------------------------
        //-------------------------------------------------
        internal static Encoding Encoding { get; set; } = Encoding.GetEncoding("windows-1251");
        //-------------------------------------------------
  
        // ReSharper disable once CyclomaticComplexity
        // ReSharper disable once UnusedParameter.Local
        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            try
            {
                // Initialization happens once, on the first page, using the printer's line height
                // and page settings.
                if (ReportReader.IsNeedInit)
                {
                    ReportReader.init(CReportPrm.Font.GetHeight(ev.Graphics), ev.PageSettings);
                }
                ev.HasMorePages = ReportReader.printPageTo(ev.Graphics);
            }
            catch (Exception e)
            {
                // Errors are logged and stop the page loop instead of propagating.
                obveza.Logs.ObvezaLog.Print(Logs.LogMsgTypes.Error, "pd_PrintPage", e.Message);
                ev.HasMorePages = false;
            }
        }//pd_PrintPage
        //-------------------------------------------------
        
        //-------------------------------------------------
        // ReSharper disable once UnusedParameter.Local
        // ReSharper disable UnusedParameter.Local
        private void pd_EndPrint(object sender, PrintEventArgs ea)
        {
            try
            {
                ReportReader.stopPrinting();
            }
            catch (Exception e)
            {
                obveza.Logs.ObvezaLog.Print(Logs.LogMsgTypes.Error, "pd_EndPrint", e.Message);
            }
        }//pd_EndPrint
        //-------------------------------------------------
    }//Print
    //-------------------------------------------------
}//obveza.Print
