/*
 * Page setup dialog for the current report, driven by the static execute. execute builds one
 * shared form on its first call, copies page format, margins, mirroring, orientation and font from
 * CReportPrm into the controls, and shows the form modally. On OK it copies the controls back into
 * CReportPrm, builds the stored string with setPrm and writes the config file with save. Otherwise
 * it returns E_CANCEL and changes nothing. While the form is open, the click handlers only keep
 * the orientation pictures and the font label in step with the user's choices.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using obveza.Tools;

namespace obveza.Print
{
    public partial class PageSetup
    {
        public PageSetup()
        {
            ///  Ручная инициализация формы
            InitializeComponent();
            // Created once per form and reused by every click on the font button or the font
            // label.
            fd1 = new LocalizedFontDialog();
        }

        public void SetIcon(Icon icon)
        {
            Icon = icon;
        }

        private void CPageSetup_Load(object sender, EventArgs e)
	    {
		    this.lReportName.Text = CReportPrm.ReportName;
		    this.lFont.Text = String.Format("{0},{1}", this.lFont.Font.Name, this.lFont.Font.SizeInPoints);
		    // Load runs inside ShowDialog, after execute has already set the values. execute
		    // lowers Minimum first, because setting a Value below Minimum throws.
		    this.udTop.Minimum = this.udLeft.Minimum = this.udRight.Minimum = this.udBottom.Minimum= (decimal)CPrm.MinOffset;
	    }
	    public static ErrCodes execute()
        {
            // The form is kept in a static field and reused, so each call must overwrite every
            // control. A PageFormat other than A4 or A3 leaves the combo on its previous
            // selection, or on none at the first call.
            if (pageSetup == null) pageSetup = new PageSetup();
		    #region Инициализация параметров окна
		    switch (CReportPrm.PageFormat)
		    {
			    case PageFormat.pf_A4:
				    pageSetup.cbPageFormat.SelectedIndex = 0;
				    break;
			    case PageFormat.pf_A3:
				    pageSetup.cbPageFormat.SelectedIndex = 1;
				    break;
		    }
		    pageSetup.udTop.Minimum = pageSetup.udLeft.Minimum = pageSetup.udRight.Minimum = pageSetup.udBottom.Minimum = (decimal)CPrm.MinOffset;
		    // NumericUpDown also throws for a value above Maximum, and Maximum comes from the
		    // form's resources.
		    pageSetup.udTop.Value = (decimal)CReportPrm.Top;
		    pageSetup.udBottom.Value = (decimal)CReportPrm.Bottom;
		    pageSetup.udLeft.Value = (decimal)CReportPrm.Left;
		    pageSetup.udRight.Value = (decimal)CReportPrm.Right;
		    pageSetup.cbMirror.Checked = CReportPrm.MirrorFields;
		    switch (CReportPrm.PageOrientation)
		    {
			    case PageOrientation.po_port:
				    pageSetup.rbPort.Checked = true;
				    // The picture brought to the front shows the orientation currently chosen.
				    // rbOrient_Click and pbClick do the same when the user changes it.
				    pageSetup.pbPort.BringToFront();
				    break;
			    case PageOrientation.po_land:
				    pageSetup.rbLand.Checked = true;
				    pageSetup.pbLand.BringToFront();
				    break;
		    }
		    pageSetup.lFont.Font = CReportPrm.Font;
		    #endregion

		    #region Выполнить диалог
		    // bOK_Click sets DialogResult to OK. bCancel is the CancelButton and returns Cancel,
		    // as does closing the window.
		    if ((DialogResult.OK == pageSetup.ShowDialog()))
		    {
			    #region Запомнить выбранные параметры
			    switch (pageSetup.cbPageFormat.SelectedIndex)
			    {
				    case 0:
					    CReportPrm.PageFormat = PageFormat.pf_A4;
					    break;
				    case 1:
					    CReportPrm.PageFormat = PageFormat.pf_A3;
					    break;
			    }
			    // The decimal-to-int cast truncates toward zero, so 7.9 would become 7.
			    CReportPrm.Top = (int)pageSetup.udTop.Value;
			    CReportPrm.Bottom = (int)pageSetup.udBottom.Value;
			    CReportPrm.Left = (int)pageSetup.udLeft.Value;
			    CReportPrm.Right = (int)pageSetup.udRight.Value;
			    CReportPrm.MirrorFields = pageSetup.cbMirror.Checked;
			    // Only rbPort is read: if it is not checked, the orientation is stored as
			    // landscape.
			    CReportPrm.PageOrientation = pageSetup.rbPort.Checked ? PageOrientation.po_port : PageOrientation.po_land;
			    CReportPrm.Font = pageSetup.lFont.Font;
			    #endregion
			    // Запомнить выбранные параметры
			    CReportPrm.setPrm();
			    // save runs after setPrm, so the file gets the entry just built for this report.
			    CReportPrm.save();
			    return ErrCodes.E_SUCCESS;
		    }
		    else
			    return ErrCodes.E_CANCEL;
		    #endregion
	    }

	    private void rbOrient_Click(object sender, EventArgs e)
	    {
		    if (this.rbPort.Checked) pbPort.BringToFront(); else pbLand.BringToFront();
	    }

	    /// <summary>
	    /// Also wired to clicks on lFont. The label keeps the chosen Font and shows it as
	    /// "Name,Size", for example "Courier New,10". execute reads the font back from the label.
	    /// </summary>
	    private void bFont_Click(object sender, EventArgs e)
	    {
		    fd1.Font = this.lFont.Font;
		    if (DialogResult.OK == this.fd1.ShowDialog())
		    {
			    this.lFont.Font = this.fd1.Font;
			    this.lFont.Text = String.Format("{0},{1}", this.lFont.Font.Name, this.lFont.Font.Size);
		    }
	    }
        /// <summary>
        /// On a modal form, setting DialogResult closes it and makes ShowDialog return OK.
        /// </summary>
        private void bOK_Click(object sender, EventArgs e)
        {
          DialogResult =  DialogResult.OK;
        }

        /// <summary>
        /// Flips the orientation whichever picture was clicked. For example, with portrait checked,
        /// rbPort becomes false, rbLand becomes true, and rbOrient_Click brings pbLand forward.
        /// </summary>
        private void pbClick(object sender, EventArgs e)
	    {
		    this.rbPort.Checked = !this.rbPort.Checked;
		    this.rbLand.Checked = !this.rbPort.Checked;
		    this.rbOrient_Click(this.rbPort, new System.EventArgs());
	    }

	    private void bReset_Click(object sender, EventArgs e)
	    {
	    }
    }
}
