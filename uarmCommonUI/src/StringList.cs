/*
 * A bordered user control with a caption bar above a single-column, headerless list of strings.
 * The caption bar is a label painted with a vertical gradient plus an edit button whose Click is
 * exposed as ButtonClick; both are built in code after the designer controls exist. Values reads
 * and writes the list items, passing each through an optional IStringListFilter that maps between
 * stored and displayed text. strValues does the same through one semicolon-separated string. The
 * gradient brush is cached and dropped on resize, so it is rebuilt at the new size.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace uarm.Common.UI
{
    /// <summary>
    /// Summary description for StringList.
    /// </summary>
    public class StringList : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader chText;
        private System.Windows.Forms.PictureBox pictureBox;

        /// <summary>
        /// Optional converter between stored and visible text; null shows items as given. Items
        /// already in the list are not reconverted when it changes, so set it before assigning
        /// Values.
        /// </summary>
        private IStringListFilter filter = null;

        /// <summary>
        /// Drawing objects created on the caption's first paint and then reused; the brush is
        /// discarded by StringList_Resize.
        /// </summary>
        private System.Drawing.StringFormat sf = null;
        private System.Drawing.Drawing2D.LinearGradientBrush br = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region controls
        /// <summary>
        /// Created in CreateControls rather than by the designer.
        /// </summary>
        private Button btnEdit = null;
        private Label labelCaption = null;

        #endregion

        /*******************************************************************************************************/
        public StringList()
        {
            // CreateControls uses panelTop and the pictureBox image, so it must run after
            // InitializeComponent.
            InitializeComponent();
            CreateControls();
        }

        /*******************************************************************************************************/
        private void CreateControls()
        {
            panelTop.SuspendLayout();

            // edit button
            btnEdit = new Button();
            // Docking to the right overrides this location; the button stays 24 pixels wide at the
            // panel's right edge.
            btnEdit.Location = new Point(panelTop.Width - 24, 0);
            btnEdit.Size = new Size(24, 24);
            btnEdit.Dock = DockStyle.Right;
            // Borrows the image of the hidden pictureBox, which holds the resource loaded by
            // InitializeComponent.
            btnEdit.Image = pictureBox.Image;

            // caption label
            labelCaption = new Label();
            labelCaption.Location = new Point(0, 0);
            // Fills the panel width to the left of the button and stretches with the panel through
            // the anchor.
            labelCaption.Size = new Size(panelTop.Width - 24, panelTop.Height);
            labelCaption.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // labelCaption_Paint draws over the label with a gradient background and the caption
            // text.
            labelCaption.Paint += new PaintEventHandler(labelCaption_Paint);

            panelTop.Controls.Add(btnEdit);
            panelTop.Controls.Add(labelCaption);

            panelTop.ResumeLayout();
        }

        /*******************************************************************************************************/
        /*******************************************************************************************************/
        public string Caption
        {
            // Stored on the label, which is where the paint handler reads it.
            get { return labelCaption.Text; }
            set { labelCaption.Text = value; }
        }

        /*******************************************************************************************************/
        public string[] Values
        {
            get {
                // Returns a new array in list order; with a filter set, each visible text is
                // converted back with FromVisibleForm.
                string[] sa = new string [listView.Items.Count];
                for(int i = 0; i < listView.Items.Count; i++)
                {
                    string s = listView.Items[i].Text;
                    if(filter != null)
                        s = filter.FromVisibleForm(s);
                    sa[i] = s;
                }
                return sa;
            }
            set 
            { 
                // Null clears the list; BeginUpdate/EndUpdate avoid a redraw for each added item.
                listView.BeginUpdate();
                listView.Items.Clear();
                if(value != null)
                    foreach(string s in value)
                    {
                        string st = filter != null ? filter.ToVisibleForm(s) : s;
                        listView.Items.Add(st);
                    }
                listView.EndUpdate();
            }
        }
        /*******************************************************************************************************/
        public string strValues
        {
            get
            {
                // Skips null or empty entries and ends every kept entry with ';', so {"a", "",
                // "b"} gives "a;b;" and an empty list gives an empty string.
                string s = "";
                string[] sa = Values;
                foreach(string s1 in sa)
                    if(!string.IsNullOrEmpty(s1))
                        s += s1 + ";";
                return s;
            }
            set
            {
                string[] sa = null;
                if(value != null)
                    sa = value.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.Values = sa;
            }
        }
        /*******************************************************************************************************/
        public event EventHandler ButtonClick
        {
            // Handlers attach directly to the edit button, so the sender they receive is the
            // button, not this control.
            add { btnEdit.Click += value; }
            remove { btnEdit.Click -= value; }
        }

        /*******************************************************************************************************/
        public IStringListFilter Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /*******************************************************************************************************/
        private void labelCaption_Paint(object sender, PaintEventArgs e)
        {
            // background
            if(br == null)
                br = new System.Drawing.Drawing2D.LinearGradientBrush(labelCaption.ClientRectangle, SystemColors.ControlLightLight, SystemColors.Control, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
            // The brush is sized to the label rectangle when created; after a resize,
            // StringList_Resize disposes it so this handler builds a matching one.
            e.Graphics.FillRectangle(br, labelCaption.ClientRectangle);

            // text
            if (sf == null)
            {
                // Caption text is left-aligned and vertically centred.
                sf = new StringFormat();
                sf.Alignment = StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Center;
            }
            e.Graphics.DrawString(labelCaption.Text, labelCaption.Font, SystemBrushes.ControlText
                , new System.Drawing.RectangleF(0.0f, 0.0f, labelCaption.Width, labelCaption.Height)
                , sf);
        }

        /*******************************************************************************************************/
        private void StringList_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The etched border is drawn in the 2-pixel DockPadding around the docked children.
            ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle, Border3DStyle.Etched);
        }

        private void StringList_Resize(object sender, System.EventArgs e)
        {
            if(br != null)
            {
                br.Dispose();
                br = null;
            }
        }

        private void listView_Resize(object sender, System.EventArgs e)
        {
            // Sizes the only column to the client width minus a scroll bar's width, so the column
            // fits whether or not the vertical scroll bar is shown.
            chText.Width = listView.ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StringList));
            this.panelTop = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.listView = new System.Windows.Forms.ListView();
            this.chText = new System.Windows.Forms.ColumnHeader();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.pictureBox);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(2, 2);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(228, 24);
            this.panelTop.TabIndex = 0;
            // 
            // pictureBox
            // 
            this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
            this.pictureBox.Location = new System.Drawing.Point(200, 8);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            this.pictureBox.Visible = false;
            // 
            // listView
            // 
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chText});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.Location = new System.Drawing.Point(2, 26);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(228, 92);
            this.listView.TabIndex = 1;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.Resize += new System.EventHandler(this.listView_Resize);
            // 
            // chText
            // 
            this.chText.Width = 100;
            // 
            // StringList
            // 
            this.Controls.Add(this.listView);
            this.Controls.Add(this.panelTop);
            this.DockPadding.All = 2;
            this.Name = "StringList";
            this.Size = new System.Drawing.Size(232, 120);
            this.Resize += new System.EventHandler(this.StringList_Resize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.StringList_Paint);
            this.panelTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
