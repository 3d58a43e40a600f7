/*
 * Shows a parsed report in a modal print preview and lets the user page through it, zoom, print,
 * change page setup or pick fragments. preview builds a document from the producer, whose page
 * handler pd_PreviewPage creates the report reader on first use, paginates the selected fragments
 * with the Preparer to the reader's lines per page, and draws pages. The preview control's
 * StartPage is kept relative to the reader's FirstPageNumber, so navigation goes through
 * switchToPage, which moves the reader to an absolute page and returns the new relative index.
 * Zoom is kept across instances in a static value, and the window bounds are kept in the user
 * options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using obveza.Logs;
using obveza.Tools;

namespace obveza.Print
{
    //-------------------------------------------------
    public class Preview : Form, IFormsMethods
    {
        #region Controls
        private System.ComponentModel.IContainer components;
        private ToolStrip tbPreview;
        private ToolStripButton tbClose;
        private ToolStripButton tbZoomin;
        private ToolStripButton tbZoomOut;
        private ToolStripButton tbSetup;
        private ToolStripButton tbPrint;
        private ToolStripSeparator tbDiv1;
        private ToolStripSeparator tbDiv2;
        private ToolStripButton tbSelectFragment;
        private ToolStripSeparator tbDiv3;
        private ToolStripButton tbPrevPage;
        private ToolStripButton tbNextPage;
        private ToolStripButton tbFirstPage;
        private ToolStripButton tbLastPage;
        private ImageList ilPreview;
        private MenuStrip mmPreview;
        private ToolStripMenuItem miMain;
        private ToolStripMenuItem miPrint;
        private ToolStripMenuItem miClose;
        private ToolStripSeparator miDiv1;
        private ToolStripMenuItem miSetup;
        private ToolStripMenuItem miSelectFragment;
        private StatusStrip sbPreview;
        public PrintPreviewControl ppcPreview;
        private ToolStripStatusLabel slPreview;

        /// <summary>
        /// Disposes the designer container, which owns the image list, before the base form
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menus, tool strip, status strip and preview control. The order of items added
        /// to tbPreview fixes the indexes that tbPreview_ButtonClick switches on. The image list is
        /// filled with twelve blank 16x16 bitmaps before its keys are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Preview));
            this.tbPreview = new System.Windows.Forms.ToolStrip();
            this.ilPreview = new System.Windows.Forms.ImageList(this.components);
            this.tbClose = new System.Windows.Forms.ToolStripButton();
            this.tbDiv1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbPrint = new System.Windows.Forms.ToolStripButton();
            this.tbSetup = new System.Windows.Forms.ToolStripButton();
            this.tbSelectFragment = new System.Windows.Forms.ToolStripButton();
            this.tbDiv2 = new System.Windows.Forms.ToolStripSeparator();
            this.tbZoomin = new System.Windows.Forms.ToolStripButton();
            this.tbZoomOut = new System.Windows.Forms.ToolStripButton();
            this.tbDiv3 = new System.Windows.Forms.ToolStripSeparator();
            this.tbFirstPage = new System.Windows.Forms.ToolStripButton();
            this.tbPrevPage = new System.Windows.Forms.ToolStripButton();
            this.tbNextPage = new System.Windows.Forms.ToolStripButton();
            this.tbLastPage = new System.Windows.Forms.ToolStripButton();
            this.mmPreview = new System.Windows.Forms.MenuStrip();
            this.miMain = new System.Windows.Forms.ToolStripMenuItem();
            this.miPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.miSelectFragment = new System.Windows.Forms.ToolStripMenuItem();
            this.miDiv1 = new System.Windows.Forms.ToolStripSeparator();
            this.miClose = new System.Windows.Forms.ToolStripMenuItem();
            this.sbPreview = new System.Windows.Forms.StatusStrip();
            this.ppcPreview = new System.Windows.Forms.PrintPreviewControl();
            this.slPreview = new System.Windows.Forms.ToolStripStatusLabel();
            this.tbPreview.SuspendLayout();
            this.mmPreview.SuspendLayout();
            this.sbPreview.SuspendLayout();
            this.SuspendLayout();
            //
            // tbPreview
            //
            this.tbPreview.ImageList = this.ilPreview;
            this.tbPreview.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tbPreview.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbClose,
            this.tbDiv1,
            this.tbPrint,
            this.tbSetup,
            this.tbSelectFragment,
            this.tbDiv2,
            this.tbZoomin,
            this.tbZoomOut,
            this.tbDiv3,
            this.tbFirstPage,
            this.tbPrevPage,
            this.tbNextPage,
            this.tbLastPage});
            resources.ApplyResources(this.tbPreview, "tbPreview");
            this.tbPreview.Name = "tbPreview";
            this.tbPreview.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.tbPreview_ButtonClick);
            //
            // ilPreview
            //
            for (int i = 0; i < 12; i++) this.ilPreview.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок панели
            this.ilPreview.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ilPreview.Images.SetKeyName(0, "");
            this.ilPreview.Images.SetKeyName(1, "");
            this.ilPreview.Images.SetKeyName(2, "");
            this.ilPreview.Images.SetKeyName(3, "");
            this.ilPreview.Images.SetKeyName(4, "zoomIn.gif");
            this.ilPreview.Images.SetKeyName(5, "zoomOut.gif");
            this.ilPreview.Images.SetKeyName(6, "pageFirst.gif");
            this.ilPreview.Images.SetKeyName(7, "pagePrev.gif");
            this.ilPreview.Images.SetKeyName(8, "pageNext.gif");
            this.ilPreview.Images.SetKeyName(9, "pageLast.gif");
            this.ilPreview.Images.SetKeyName(10, "pageSetup.gif");
            this.ilPreview.Images.SetKeyName(11, "");
            //
            // tbClose
            //
            resources.ApplyResources(this.tbClose, "tbClose");
            this.tbClose.Name = "tbClose";
            //
            // tbDiv1
            //
            this.tbDiv1.Name = "tbDiv1";
            resources.ApplyResources(this.tbDiv1, "tbDiv1");
            //
            // tbPrint
            //
            resources.ApplyResources(this.tbPrint, "tbPrint");
            this.tbPrint.Name = "tbPrint";
            //
            // tbSetup
            //
            resources.ApplyResources(this.tbSetup, "tbSetup");
            this.tbSetup.Name = "tbSetup";
            //
            // tbSelectFragment
            //
            resources.ApplyResources(this.tbSelectFragment, "tbSelectFragment");
            this.tbSelectFragment.Name = "tbSelectFragment";
            //
            // tbDiv2
            //
            this.tbDiv2.Name = "tbDiv2";
            resources.ApplyResources(this.tbDiv2, "tbDiv2");
            //
            // tbZoomin
            //
            resources.ApplyResources(this.tbZoomin, "tbZoomin");
            this.tbZoomin.Name = "tbZoomin";
            //
            // tbZoomOut
            //
            resources.ApplyResources(this.tbZoomOut, "tbZoomOut");
            this.tbZoomOut.Name = "tbZoomOut";
            //
            // tbDiv3
            //
            this.tbDiv3.Name = "tbDiv3";
            resources.ApplyResources(this.tbDiv3, "tbDiv3");
            //
            // tbFirstPage
            //
            resources.ApplyResources(this.tbFirstPage, "tbFirstPage");
            this.tbFirstPage.Name = "tbFirstPage";
            //
            // tbPrevPage
            //
            resources.ApplyResources(this.tbPrevPage, "tbPrevPage");
            this.tbPrevPage.Name = "tbPrevPage";
            //
            // tbNextPage
            //
            resources.ApplyResources(this.tbNextPage, "tbNextPage");
            this.tbNextPage.Name = "tbNextPage";
            //
            // tbLastPage
            //
            resources.ApplyResources(this.tbLastPage, "tbLastPage");
            this.tbLastPage.Name = "tbLastPage";
            //
            // mmPreview
            //
            this.mmPreview.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.mmPreview.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miMain});
            resources.ApplyResources(this.mmPreview, "mmPreview");
            this.mmPreview.Name = "mmPreview";
            //
            // miMain
            //
            this.miMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miPrint,
            this.miSetup,
            this.miSelectFragment,
            this.miDiv1,
            this.miClose});
            this.miMain.Name = "miMain";
            resources.ApplyResources(this.miMain, "miMain");
            //
            // miPrint
            //
            this.miPrint.Name = "miPrint";
            resources.ApplyResources(this.miPrint, "miPrint");
            this.miPrint.Click += new System.EventHandler(this.miPrint_Click);
            //
            // miSetup
            //
            this.miSetup.Name = "miSetup";
            resources.ApplyResources(this.miSetup, "miSetup");
            this.miSetup.Click += new System.EventHandler(this.miSetup_Click);
            //
            // miSelectFragment
            //
            this.miSelectFragment.Name = "miSelectFragment";
            resources.ApplyResources(this.miSelectFragment, "miSelectFragment");
            this.miSelectFragment.Click += new System.EventHandler(this.miSelectFragment_Click);
            //
            // miDiv1
            //
            this.miDiv1.Name = "miDiv1";
            resources.ApplyResources(this.miDiv1, "miDiv1");
            //
            // miClose
            //
            this.miClose.Name = "miClose";
            resources.ApplyResources(this.miClose, "miClose");
            this.miClose.Click += new System.EventHandler(this.miClose_Click);
            //
            // sbPreview
            //
            this.sbPreview.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.slPreview});
            resources.ApplyResources(this.sbPreview, "sbPreview");
            this.sbPreview.Name = "sbPreview";
            this.sbPreview.SizingGrip = false;
            //
            // ppcPreview
            //
            this.ppcPreview.AutoZoom = false;
            resources.ApplyResources(this.ppcPreview, "ppcPreview");
            this.ppcPreview.Name = "ppcPreview";
            this.ppcPreview.StartPageChanged += new System.EventHandler(this.ppcPreview_StartPageChanged);
            this.ppcPreview.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ppcPreview_PreviewKeyDown);
            //
            // slPreview
            //
            this.slPreview.Name = "slPreview";
            resources.ApplyResources(this.slPreview, "slPreview");
            //
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.ppcPreview);
            this.Controls.Add(this.tbPreview);
            this.Controls.Add(this.mmPreview);
            this.Controls.Add(this.sbPreview);
            this.KeyPreview = true;
            this.MainMenuStrip = this.mmPreview;
            this.Name = "Preview";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CPreview_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CPreview_FormClosing);
            this.Load += new System.EventHandler(this.CPreview_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CPreview_KeyPress);
            this.tbPreview.ResumeLayout(false);
            this.tbPreview.PerformLayout();
            this.mmPreview.ResumeLayout(false);
            this.mmPreview.PerformLayout();
            this.sbPreview.ResumeLayout(false);
            this.sbPreview.PerformLayout();            
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        //-------------------------------------------------
        public static string PreviewText { get; set; }
        //-------------------------------------------------
        private Print Print = new Print();
        /// <summary>
        /// Paginates the report; its PagesCount is the total shown in the status bar and the upper
        /// bound for next and last page.
        /// </summary>
        private readonly Prepare Preparer = new Prepare(Encoding, true);
        /// <summary>
        /// While running at its 300 ms interval, it closes any open form titled Printing and stops
        /// itself once none are left.
        /// </summary>
        private readonly Timer _timer = new Timer();
        /// <summary>
        /// Stays null until the first page is drawn; setup and selectFragment set it to null again
        /// so the next draw builds a fresh reader.
        /// </summary>
        private PreviewReportReader ReportReader;
        private readonly UserOptions Options;
        private readonly PrintDocumentProducer DocumentProducer;
        //-------------------------------------------------
        public Preview(UserOptions options)
        {
            this.InitializeComponent();
            this.CreateControl();
            this.Options = options;
            this.Icon = ApplicationIcon.Icon;

            _timer.Interval = 300;
            _timer.Tick += this.TimerOnTick;

            // LastZoom stays 0.0 until a preview has been closed in this process, so the first
            // preview fits the page automatically. Later previews restore the last zoom, and a
            // negative stored value falls back to 1.0.
            if (LastZoom == 0.0)
            {
                ppcPreview.AutoZoom = true;
            }
            else
            {
                this.StartPosition = FormStartPosition.Manual;
                ppcPreview.AutoZoom = false;
                ppcPreview.Zoom = LastZoom < 0 ? 1.0 : LastZoom;
            }

            // The producer is given this form's page and end handlers, which draw preview pages
            // and update the status bar.
            this.DocumentProducer = new PrintDocumentProducer(this.pd_PreviewPage, this.pd_EndPreview);
        }
        //-------------------------------------------------
        private void TimerOnTick(object sender, EventArgs e)
        {
            // Matching forms are gathered first and closed afterwards, because closing a form
            // while enumerating Application.OpenForms would change the collection being
            // enumerated.
            List<Form> openForms = new List<Form>();
            foreach (Form openForm in Application.OpenForms)
            {
                if (openForm.Text == "Printing")
                {
                    openForms.Add(openForm);
                }
            }
            
            if (openForms.Count == 0)
            {
                _timer.Stop();
                return;
            }

            foreach (Form openform in openForms)
            {
                openform.Close();
            }
        }
        //-------------------------------------------------
        public void SetIcon(Icon icon)
        {
            this.Icon = icon;
        }
        //-------------------------------------------------
        public void preview()
        {
            try
            {
                // When the report has fragments and selection was requested, the fragment dialog
                // comes first; cancelling it returns without showing the preview.
                if (CReportPrm.HasFragments && CPrm.SelectFragment && ErrCodes.E_CANCEL == SelectFragment.execute())
                    return;

                this.Text = string.Format(Properties.Resources.prnPreviewString, PreviewText);
                if (!string.IsNullOrEmpty(CReportPrm.ReportName))
                {
                    this.Text += ". " + CReportPrm.ReportName;
                }

                tbSelectFragment.Enabled = CReportPrm.HasFragments;
                miSelectFragment.Enabled = CReportPrm.HasFragments;

                ppcPreview.Document = this.DocumentProducer.createDocument();
                // ShowDialog blocks until the form closes. The zoom is then saved for the next
                // Preview, and the finally block detaches the document even after an error was
                // shown.
                this.ShowDialog();
                LastZoom = ppcPreview.Zoom;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                ppcPreview.Document = null;
            }
        }
        //-------------------------------------------------
        private enum PageControlCode
        {
            pccNone = 0,
            pccCtrlHome,
            pccCtrlEnd
        }
        /// <summary>
        /// Records a Ctrl+Home or Ctrl+End key so the next StartPageChanged jumps to the first or
        /// last report page instead of moving relative to the current window.
        /// </summary>
        private PageControlCode PageControlCodeValue;
        //-------------------------------------------------
        // предварительный просмотр
        //-------------------------------------------------
        private void tbPreview_ButtonClick(object sender, ToolStripItemClickedEventArgs e)
        {
            // Dispatches on the item's index in tbPreview, so indexes 1, 5 and 8 are separators.
            // Page numbers are absolute: with FirstPageNumber 5 and StartPage 2 the shown page is
            // 7, so Previous asks for 6 and Next asks for 8, each only while the result stays
            // within 1..PagesCount.
            switch (this.tbPreview.Items.IndexOf(e.ClickedItem))
            {
                case 0: // Закрыть
                    {
                        this.Close();
                    }
                    break;
                case 2: // Печать
                    this.Print.print(false);
                    break;
                case 3: // Настройка принтера
                    this.setup();
                    break;
                case 4: // Выбор фрагментов
                    this.selectFragment();
                    break;
                case 6: // Увеличить масштаб
                    this.incZoom();
                    break;
                case 7: // Уменьшить масштаб
                    this.decZoom();
                    break;
                case 9: // Первая страница
                    ppcPreview.StartPage = switchToPage(1);
                    break;
                case 10: // Предыдущая страница
                    if (ReportReader.FirstPageNumber + ppcPreview.StartPage > 1)
                        ppcPreview.StartPage = switchToPage(ReportReader.FirstPageNumber + ppcPreview.StartPage - 1);
                    break;
                case 11: // Следующая страница
                    if (ReportReader.FirstPageNumber + ppcPreview.StartPage < this.Preparer.PagesCount)
                        ppcPreview.StartPage = switchToPage(ReportReader.FirstPageNumber + ppcPreview.StartPage + 1);
                    break;
                case 12: // Последняя страница
                    ppcPreview.StartPage = switchToPage(this.Preparer.PagesCount);
                    break;
            }
        }
        //-------------------------------------------------
        private void ppcPreview_StartPageChanged(object sender, EventArgs e)
        {
            // Raised when the control changes its start page. A pending Ctrl+Home or Ctrl+End
            // takes priority; otherwise the control's relative start page is turned into an
            // absolute page, and switchToPage moves the reader and returns the new relative index.
            switch (PageControlCodeValue)
            {
                case PageControlCode.pccCtrlHome:
                    ppcPreview.StartPage = switchToPage(1);
                    break;
                case PageControlCode.pccCtrlEnd:
                    ppcPreview.StartPage = switchToPage(this.Preparer.PagesCount);
                    break;
                default:
                    if (ReportReader != null)
                        ppcPreview.StartPage = switchToPage(ReportReader.FirstPageNumber + ppcPreview.StartPage);
                    break;
            }
            // Clearing the code keeps one key press from steering later page changes.
            PageControlCodeValue = PageControlCode.pccNone;
        }
        //-------------------------------------------------
        private void ppcPreview_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Reset on every key so that only Ctrl+Home and Ctrl+End leave a code set.
            PageControlCodeValue = PageControlCode.pccNone;
            if (e.Control && e.KeyCode == Keys.Home)
                PageControlCodeValue = PageControlCode.pccCtrlHome;
            if (e.Control && e.KeyCode == Keys.End)
                PageControlCodeValue = PageControlCode.pccCtrlEnd;
        }
        //-------------------------------------------------
        private int switchToPage(int pageNumber)
        {
            // When the reader moves to the window holding pageNumber, the preview is redrawn. The
            // status bar shows page and total, such as 7/20.
            if (ReportReader != null && ReportReader.switchToPage(pageNumber))
            {
                PageControlCodeValue = PageControlCode.pccNone;
                ppcPreview.InvalidatePreview();
            }
            slPreview.Text = string.Format("{0}/{1}", pageNumber, this.Preparer.PagesCount);

            // The result is relative to FirstPageNumber as read after the switch: with a new
            // FirstPageNumber of 6, page 7 gives 1. Without a reader, the control's current
            // StartPage is kept.
            return ReportReader != null ? pageNumber - ReportReader.FirstPageNumber : ppcPreview.StartPage;
        }
        //-------------------------------------------------
        private void miClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        //-------------------------------------------------
        private void miPrint_Click(object sender, EventArgs e)
        {
            this.Print.print(false);
        }
        //-------------------------------------------------
        private void miSetup_Click(object sender, EventArgs e)
        {
            this.setup();
        }
        //-------------------------------------------------
        private void miSelectFragment_Click(object sender, EventArgs e)
        {
            this.selectFragment();
        }
        //-------------------------------------------------
        private void CPreview_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyChar is cast to byte and compared with character codes: 27 is Escape, 43 is '+',
            // and 45 is '-'.
            switch ((byte)e.KeyChar)
            {
                case 27: // ESC
                    this.Close();
                    break;
                case 43: // '+'
                    this.incZoom();
                    break;
                case 45: // '-'
                    this.decZoom();
                    break;
            }
        }
        //-------------------------------------------------
        private void setup()
        {
            // After a successful page setup the page geometry may differ, so the reader is
            // dropped, Print is recreated, and a new document is shown from start page 0.
            if (ErrCodes.E_SUCCESS == PageSetup.execute())
            {
                ReportReader = null;
                Print = new Print();
                ppcPreview.Document = this.DocumentProducer.createDocument();
                this.RefreshPreview();
            }
        }
        //-------------------------------------------------
        private void selectFragment()
        {
            // A new fragment choice needs repagination, so the reader is dropped before the new
            // document is shown.
            if (ErrCodes.E_SUCCESS == SelectFragment.execute())
            {
                ReportReader = null;
                ppcPreview.Document = this.DocumentProducer.createDocument();
                CPrm.SelectFragment = true;
                RefreshPreview();
            }
        }
        //-------------------------------------------------
        private void incZoom()
        {
            ppcPreview.Zoom += 0.1;
        }
        //-------------------------------------------------
        private void decZoom()
        {
            // Zoom steps by 0.1 and stops once it is not above 0.11: from 0.3 it goes to 0.2, then
            // 0.1, then stays.
            if (ppcPreview.Zoom > 0.11)
                ppcPreview.Zoom -= 0.1;
        }
        //-------------------------------------------------
        internal static Encoding Encoding { get; set; } = Encoding.GetEncoding("windows-1251");
        //--- предварительный просмотр ------------------------------------
        private void pd_PreviewPage(object sender, PrintPageEventArgs ev)
        {
            // Called for each page. The reader is built on first use. While it needs init, it is
            // sized from the font's line height and the page settings, which gives LinesPerPage.
            // The Preparer then repaginates the selected fragments to that size, and the total is
            // passed back to the reader. Any error is logged and ends page drawing.
            try
            {
                if (ReportReader == null)
                {
                    ReportReader = new PreviewReportReader(Encoding, new GraphicsStringPrinter(CReportPrm.Font));
                }

                if (ReportReader.IsNeedInit)
                {
                    ReportReader.init(CReportPrm.Font.GetHeight(ev.Graphics), ev.PageSettings);
                    this.Preparer.prepare(SelectFragment.selectedFragments(), ReportReader.LinesPerPage);
                    ReportReader.setTotalPages(this.Preparer.PagesCount);
                }

                ev.HasMorePages = ReportReader.printPageTo(ev.Graphics);
            }
            catch (Exception e)
            {
                ObvezaLog.Print(LogMsgTypes.Error, "pd_PreviewPage", e.Message);
                ev.HasMorePages = false;
            }
        }
        //-------------------------------------------------
        private void pd_EndPreview(object sender, PrintEventArgs ea)
        {
            // logAction names the step in progress, so the log shows whether stopping the reader
            // or updating the status failed.
            string logAction = "pd_EndPreview sr.Close()";
            try
            {
                ReportReader.stopPrinting();

                logAction = "slPreview.Text = ...";

                // The page shown is FirstPageNumber plus the control's StartPage, over PagesCount.
                slPreview.Text = string.Format("{0}/{1}", ReportReader.FirstPageNumber + ppcPreview.StartPage, this.Preparer.PagesCount);
            }
            catch (Exception e)
            {
                ObvezaLog.Print(LogMsgTypes.Error, logAction, e.Message);
            }
        }
        //-------------------------------------------------
        private void CPreview_Closing(object sender, CancelEventArgs e)
        {
            // Detaches the document from the control when the form closes.
            if (ppcPreview.Document != null)
                ppcPreview.Document = null;
        }
        //-------------------------------------------------
        // ReSharper disable once UnusedParameter.Local
        private void CPreview_Load(object sender, EventArgs e)
        {
            // Bounds are stored as left,top,width,height. The default is used when no value is
            // saved, and any other count of numbers is ignored.
            int[] loc = parseParams(Options.Get("previewDlg", "FormPosition", "100,100,500,400"));
            if (loc.Length == 4)
            {
                this.SuspendLayout();
                this.Left = loc[0];
                this.Top = loc[1];
                this.Width = loc[2];
                this.Height = loc[3];
                this.ResumeLayout();
            }
        }
        //-------------------------------------------------
        public static int[] parseParams(string strParam)
        {
            // Splits on commas and trims each part: "10, 20,300,400" gives [10,20,300,400]. A
            // non-numeric or empty part makes Convert.ToInt32 throw.
            string[] strArr = strParam.Split(',');
            int[] res = new int[strArr.Length];
            for (int i = 0; i < res.Length; i++)
                res[i] = Convert.ToInt32(strArr[i].Trim());
            return res;
        }
        //-------------------------------------------------
        // ReSharper disable once UnusedParameter.Local
        private void CPreview_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Bounds are saved only in the normal state, so a minimized or maximized size never
            // replaces the stored one.
            if ((WindowState != FormWindowState.Minimized)
            && (WindowState != FormWindowState.Maximized))
            {
                int[] res = new[]
                {
                    Left, Top, Width, Height,
                };
                Options.Set("previewDlg", "FormPosition", mergeParams(res));
            }
        }
        //-------------------------------------------------
        public static string mergeParams(params int[] arrParam)
        {
            // Inverse of parseParams: [100,100,500,400] becomes "100,100,500,400".
            return string.Join(",", arrParam);
        }
        //-------------------------------------------------
        private void RefreshPreview()
        {
            // Forces the control to redraw and returns it to the first page of the current window.
            ppcPreview.InvalidatePreview();
            ppcPreview.StartPage = 0;
        }
        //-------------------------------------------------
        private static double LastZoom { get; set; } = 0.0;
        //-------------------------------------------------
    }
    //-------------------------------------------------
    //-------------------------------------------------
    //-------------------------------------------------
}
