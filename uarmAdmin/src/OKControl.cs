/*
 * Acts as pseudo-pages that end the settings dialog when selected. Each LoadPage sets the owning
 * form's DialogResult, OK for Apply and Abort for Cancel. For a modal form, setting it closes the
 * dialog.
 */
using System.Windows.Forms;

namespace uarm.Admin
{
    public class OKControl : ConfigPage
    {
        public override bool LoadPage()
        {
            // The form is found through the parent control. If none is found, nothing changes and
            // the page still reports success.
            Form fm = this.Parent.FindForm();
            if (fm != null)
                fm.DialogResult = DialogResult.OK;

            return true;
        }

        public override string PageName
        {
            get { return "Применить"; }
        }

        public override string labelText
        {
            get { return "Применить"; }
        }
    }

    public class CancelControl : ConfigPage
    {
        public override bool LoadPage()
        {
            Form fm = this.Parent.FindForm();
            // Abort, not Cancel, is the result the caller sees for this choice.
            if (fm != null)
                fm.DialogResult = DialogResult.Abort;

            return true;
        }

        public override string PageName
        {
            get { return "Отменить"; }
        }

        public override string labelText
        {
            get { return "Отменить"; }
        }

    }
}
