/*
 * Lets the user pick one account name from a list and returns it. GetSystemUserUI shows the form
 * modally, and on load refresh fills the list from UsersList. UsersList is a static cache, shared
 * by all instances, that queries UserTools on first use. F5 empties the cache and reloads the
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace uarm.Common.UI
{
    public class GetUserForm : Form
    {
        /// <summary>
        /// Filled lazily by UsersList and cleared by F5; because it is static, later forms reuse
        /// the first query.
        /// </summary>
        static List<string> names = new List<string>();

        public static string GetSystemUserUI()
        {
            GetUserForm form = new GetUserForm();
            // Cancel, whether from the cancel button or from closing the window, yields an empty
            // string; OK with no row selected also yields empty through SelectedUser.
            if (form.ShowDialog() != DialogResult.Cancel)
                return form.SelectedUser;

            return string.Empty;
        }

        private ListView listViewUsers;
        private ColumnHeader chName;
        private Button btnOk;
        private Button button2;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private GetUserForm()
        {
            // 
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private string SelectedUser
        {
            get
            {
                string ret = string.Empty;
                // Reads the name-column cell of the first selected row; empty when nothing is
                // selected.
                if (listViewUsers.SelectedIndices.Count > 0)
                    ret = listViewUsers.Items[listViewUsers.SelectedIndices[0]].SubItems[chName.Index].Text;

                return ret;
            }
        }

        public static List<string> UsersList
        {
            get
            {
                // An empty result from GetUsers leaves the cache empty, so the query runs again on
                // the next access.
                if (names.Count == 0)
                    names.AddRange(obveza.Tools.UserTools.UserTools.GetUsers());
                return names;
            }
        }

        private void refresh()
        {
            Cursor oldCursor = Cursor;
            listViewUsers.BeginUpdate();
            listViewUsers.Items.Clear();
            try
            {
                // An exception from the user query is shown in an ErrorBox instead of propagating;
                // the finally block restores the cursor and ends the list update either way.
                Cursor = Cursors.WaitCursor;
                foreach (string s in UsersList)
                {
                    listViewUsers.Items.Add(s);
                }
            }
            catch (Exception x)
            {
                ErrorBox.Show(x);
            }
            finally
            {
                this.Cursor = oldCursor;
                listViewUsers.EndUpdate();
            }
        }

        private void listViewUsers_DoubleClick(object sender, EventArgs e)
        {
            // Double-click accepts only when a row is selected, and goes through the OK button so
            // its DialogResult closes the form.
            if (listViewUsers.SelectedIndices.Count > 0)
                btnOk.PerformClick();
        }

        private void GetUserForm_Load(object sender, EventArgs e)
        {
            refresh();
        }

        private void GetUserForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see F5 whichever control has focus; clearing the cache
            // first forces a fresh query.
            if (e.KeyCode == Keys.F5)
            {
                names.Clear();
                refresh();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetUserForm));
            this.listViewUsers = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.btnOk = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewUsers
            // 
            this.listViewUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName});
            this.listViewUsers.FullRowSelect = true;
            this.listViewUsers.GridLines = true;
            this.listViewUsers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewUsers.HideSelection = false;
            this.listViewUsers.Location = new System.Drawing.Point(2, 3);
            this.listViewUsers.Name = "listViewUsers";
            this.listViewUsers.Size = new System.Drawing.Size(379, 174);
            this.listViewUsers.TabIndex = 102;
            this.listViewUsers.UseCompatibleStateImageBehavior = false;
            this.listViewUsers.View = System.Windows.Forms.View.Details;
            this.listViewUsers.DoubleClick += new System.EventHandler(this.listViewUsers_DoubleClick);
            // 
            // chName
            // 
            this.chName.Text = "Имя";
            this.chName.Width = 336;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOk.Location = new System.Drawing.Point(170, 185);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 30);
            this.btnOk.TabIndex = 103;
            this.btnOk.Text = "Выбрать";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Location = new System.Drawing.Point(275, 185);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(100, 30);
            this.button2.TabIndex = 104;
            this.button2.Text = "Отменить";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // GetUserForm
            // 
            this.ClientSize = new System.Drawing.Size(383, 217);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.listViewUsers);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(401, 262);
            this.Name = "GetUserForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Выбор учётной записи";
            this.KeyPreview = true;
            this.Load += new System.EventHandler(this.GetUserForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GetUserForm_KeyDown);
            this.ResumeLayout(false);

        }
    }
}
