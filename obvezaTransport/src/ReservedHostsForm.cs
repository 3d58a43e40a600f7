/*
 * Dialog for editing an ordered list of server addresses kept as one ';'-separated string. The
 * constructor splits HostString into a BindingList bound to the list box. Add, remove, move and
 * inline edit change only that list. HostString is rebuilt with ';' only when Save, or a Yes
 * answer after Cancel, closes the dialog with DialogResult.OK. Inline editing lays tbEdit over the
 * selected row; _isInEditMode and _selectedIndex track that state. Selecting another row or
 * clicking the address box ends the edit without saving. Every new or edited address must pass the
 * format and duplicate checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using obveza.Transport.Properties;

namespace obveza.Transport {
    public partial class ReservedHostsForm : Form
    {
        /// <summary>
        /// Holds the string given to the constructor until a save replaces it; IsDataChanged
        /// compares the list against it.
        /// </summary>
        public string HostString { get; private set; }

        private readonly BindingList<string> hostsStore = new BindingList<string>();

        public ReservedHostsForm(string hosts)
        {
            InitializeComponent();
            // Making tbEdit a child of the list box puts it in the list's coordinates, so a row
            // rectangle from GetItemRectangle can place it directly.
            reservedServersListBox.Controls.Add(tbEdit);
            HostString = hosts ?? string.Empty;
            UpdateWidthSize();
            ParseHosts();
            reservedServersListBox.DataSource = hostsStore;
            Icon = Tools.ApplicationIcon.Icon;
        }

        private void upButton_Click(object sender, EventArgs e)
        {
            MoveItem(-1);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            MoveItem(+1);
        }

        private void addServerButton_Click(object sender, EventArgs e)
        {
            if (!ProcessAddress(serverAddressTextBox))
                return;
            serverAddressTextBox.Text = string.Empty;
        }
        
        private void removeServerButton_Click(object sender, EventArgs e)
        {
            int index = reservedServersListBox.SelectedIndex;
            // Keeps a nearby row selected. Removing the last of three rows (index 2) selects index
            // 1; removing index 0 selects index 0, which now holds the former second row.
            int newIndex = index == reservedServersListBox.Items.Count - 1 && index > 0 ? index - 1 : index;
            hostsStore.Remove(((string)reservedServersListBox.SelectedItem));
            if (hostsStore.Count > 0)            
                reservedServersListBox.SetSelected(newIndex, true);
        }

        private void serverAddressTextBox_TextChanged(object sender, EventArgs e)
        {
            btnAddServer.Enabled = !string.IsNullOrEmpty(serverAddressTextBox.Text);
        }

        private void hostsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A selection change during an inline edit abandons the edit, and the typed text is
            // discarded.
            if (_isInEditMode)
            {
                LeaveTextBox();
                return;
            }
            // Remove and Edit are enabled only while a row is selected.
            btnRemoveServer.Enabled = btnEdit.Enabled = reservedServersListBox.SelectedIndex >= 0;
        }

        private void serverAddressTextBox_Click(object sender, EventArgs e)
        {
            if (_isInEditMode)
            {
                LeaveTextBox();
                return;
            }
            btnRemoveServer.Enabled = btnEdit.Enabled = reservedServersListBox.SelectedItem != null;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            HostString = string.Join(";", hostsStore);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            var result = DialogResult.Cancel;
            // Unchanged data closes as Cancel without asking. Otherwise Yes keeps the changes as a
            // save would, and No discards them.
            if (IsDataChanged())
                result = MessageBox.Show(Resources.confirmMessageText,
                                         Resources.messageBoxHeaderText,
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (result == DialogResult.Yes)
            {
                HostString = string.Join(";", hostsStore);
                DialogResult = DialogResult.OK;
            }
            else
                DialogResult = DialogResult.Cancel;

            Close();
        }

        private void serverAddressTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 13 is Enter. Unlike the Add button, this path leaves the text in the box after a
            // successful add.
            if (!serverAddressTextBox.Focused || e.KeyChar != 13) 
                return;
            e.Handled = true;
            ProcessAddress(serverAddressTextBox);
        }

        private int _selectedIndex;

        private bool _isInEditMode;
        
        private void btnEdit_Click(object sender, EventArgs e)
        {
            _isInEditMode = true;
            btnAccept.Visible = _isInEditMode;
            // Reordering, removal and a second edit stay disabled until LeaveTextBox runs.
            btnUp.Enabled = btnDown.Enabled = btnRemoveServer.Enabled = btnEdit.Enabled = !_isInEditMode;
            // Stored so the commit writes back to the row that was opened for editing.
            _selectedIndex = reservedServersListBox.SelectedIndex;
            ShowEditTextBoxAndFocus();
        }


        private void ShowEditTextBoxAndFocus()
        {
            var itemRect = reservedServersListBox.GetItemRectangle(_selectedIndex);
            tbEdit.Location = new Point(itemRect.Location.X, itemRect.Location.Y);
            tbEdit.Size = new Size(itemRect.Width, itemRect.Height);
            tbEdit.Font = reservedServersListBox.Font;
            tbEdit.Text = reservedServersListBox.Items[_selectedIndex].ToString();
            tbEdit.Visible = true;
            tbEdit.Focus();
        }

        private void tbEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!tbEdit.Focused) return;
            // Enter (13) and Escape (27) both validate and commit the text.
            if (e.KeyChar != 13 && e.KeyChar != 27) return;
            e.Handled = true;
            ProcessEditActions();
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            ProcessEditActions();
        }

        private void LeaveTextBox()
        {
            _isInEditMode = false;
            tbEdit.Visible = btnAccept.Visible = _isInEditMode;
            btnUp.Enabled = btnDown.Enabled = btnRemoveServer.Enabled = btnEdit.Enabled = !_isInEditMode;
            tbEdit.Text = string.Empty;
        }

        private void ProcessEditActions()
        {
            if (!ProcessAddress(tbEdit))
                return;
            // If validation fails, the edit box stays open so the text can be corrected.
            LeaveTextBox();
        }

        private void UpdateWidthSize()
        {
            // When the label is wider than 169, the address box gets a fixed size and position.
            if (label1.Size.Width <= 169)
                return;
            serverAddressTextBox.Size = new Size(183, 21);
            serverAddressTextBox.Location = new Point(225, 12);
        }

        private void ParseHosts () {
            if (string.IsNullOrEmpty(HostString))
                return;
            
            // Empty parts are kept: "a;;b" gives three entries, the middle one empty.
            string[] hosts = HostString.Split(new [] {';'});
            foreach (string host in hosts)
                hostsStore.Add(host);
        }

        private void MoveItem(int direction)
        {
            if (reservedServersListBox.SelectedIndex == -1) 
                return;
            // A move past either end of the list does nothing.
            if ((direction == -1) && (reservedServersListBox.SelectedIndex == 0))
                return;
            if ((direction == 1) && (reservedServersListBox.SelectedIndex == hostsStore.Count - 1))
                return;
            // The host is removed and reinserted at the new index; with index 2 selected,
            // direction -1 moves it to index 1 and keeps it selected.
            int newIndex = reservedServersListBox.SelectedIndex + direction;
            string host = (string)reservedServersListBox.SelectedItem;
            hostsStore.Remove(host);
            hostsStore.Insert(newIndex, host);
            reservedServersListBox.SelectedIndex = newIndex;
        }


        private bool ValidateServerAddress(string address)
        {
            string host = address;
            // Only an exact host:port pair is split. "srv:8080" checks port 8080 (0-65535) and
            // host srv, and "srv:" passes with no port. A string with more colons, such as IPv6
            // "::1", goes to CheckHostName whole.
            string[] hostAndPort = address.Split(new[]{ ':' });
            if (hostAndPort.Length == 2) 
            {
                string port = hostAndPort[1];
                if (!string.IsNullOrEmpty(port) && !ushort.TryParse(port, out ushort _)) 
                {
                    ShowMessage(Resources.portFormatError);
                    return false;
                }
                host = hostAndPort[0];
            }

            // Empty input fails here, because CheckHostName returns Unknown for it.
            if (Uri.CheckHostName(host) == UriHostNameType.Unknown)
            {
                ShowMessage(Resources.addressFormatError);
                return false;
            }
            return true;
        }

        private bool ProcessAddress(TextBox textBox)
        {
            string address = textBox.Text.Trim();
            if (!ValidateServerAddress(address)) 
                return false;

            // Returns true when the address already exists. When the edit box is processed, the
            // edited row is skipped, so keeping its own value is allowed. The comparison is exact and
            // case-sensitive after Trim.
            if (UniqueValidation(address, _isInEditMode && textBox == tbEdit ? _selectedIndex : -1)) {
                ShowMessage(Resources.duplicateAddressError);
                return false;
            }

            // In edit mode the row is replaced in place; otherwise the address is appended and
            // selected.
            if (_isInEditMode && textBox == tbEdit)
                hostsStore[_selectedIndex] = address;
            else
            {
                hostsStore.Add(address);
                reservedServersListBox.SelectedIndex = hostsStore.Count - 1;
            }
            return true;
        }

        private bool IsDataChanged()
        {
            // Splitting the same way as ParseHosts keeps the counts and positions aligned with the
            // list.
            int originalDataCounter = HostString.Length > 0 ? HostString.Split(new [] {';'}).Length : 0;
            if (originalDataCounter == 0 && hostsStore.Count == 0)
                return false;
            if (originalDataCounter != hostsStore.Count) return true;

            var originalData = HostString.Split(new [] {';'}).ToArray();
            // The comparison is by position, so a reordering counts as a change: "a;b" against [b,
            // a] returns true.
            var itemsChanged = originalData.Where((item, index) => item != hostsStore[index]);
            return itemsChanged.Any();
        }

        private bool UniqueValidation(string address, int index) {
            return index != -1 ? hostsStore.Where((host, i) => i != index).Contains(address) : hostsStore.Contains(address);
        }
        
        private void ShowMessage(string message)
        {
            MessageBox.Show(message, Resources.messageBoxHeaderText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
