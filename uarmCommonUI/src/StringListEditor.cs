/*
 * A modal editor for a list of strings. The ListView shows one row per string; buttons and keys
 * add, edit, mark for removal, import and export rows, and the Values property carries data in and
 * out. Editing uses one TextBox laid over the chosen row: the row in edit is held in
 * _bufferedListViewItem, and the flags below track how the edit ends. The first column's image
 * index doubles as row state: 1 for rows added here, 2 for existing rows that were edited, and 0
 * for rows marked removed, which Values leaves out. Imported files are split into tokens, and each
 * token must pass CheckAcnt before any row is added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

using obveza.Tools;

namespace uarm.Common.UI
{
	public class StringListEditor : System.Windows.Forms.Form
	{

		/// <summary>
		/// Shared by all instances. OnClosing stores the form's position here and the next editor
		/// opens at it; while it is still empty, the form is centred on its parent.
		/// </summary>
		private static Point	   _controlLocation = Point.Empty;

		/// <summary>
		/// The row being edited. OnAdd or OnEdit sets it, and OnEnterEdit and OnLeaveEdit read it,
		/// so it must be set before the TextBox takes focus.
		/// </summary>
		private ListViewItem _bufferedListViewItem = null;
		/// <summary>
		/// True when the row in edit was created by OnAdd, so an edit ended with Escape removes
		/// that row instead of leaving an empty one.
		/// </summary>
		private bool _isNewItemAdded   = false;
		/// <summary>
		/// Set by the TextBox key handler when Escape ends an edit, and cleared in
		/// SetBufferedControlVisible each time an edit begins.
		/// </summary>
		private bool _isEditingEscaped = false;
		/// <summary>
		/// True when Enter has just closed an edit, so the key-up of that same key in the list does
		/// not open a new edit.
		/// </summary>
		private bool _isReturnKeyConsumed = false;

		#region "InitializeControl"

		public StringListEditor()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Runs after InitializeComponent because it uses panelBtn and listView, which are
			// created there.
			AddUiControls();

			if (_controlLocation.IsEmpty)
				StartPosition = FormStartPosition.CenterParent;
			else
				Location = new Point(_controlLocation.X, _controlLocation.Y);
			
			// Nothing is selected yet, so Remove and Edit start disabled.
			UpdateAvailabilityForButtons();
		}

		private System.Windows.Forms.Panel	panelBtn;
		private System.Windows.Forms.ImageList imageList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.Button importButton;
		private System.Windows.Forms.Button exportButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.TextBox editItemTextBox;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader chImage;
		private System.Windows.Forms.ColumnHeader chText;

		private void AddUiControls()
		{
			SuspendLayout();

			panelBottom			= new Panel();
			panelBottom.Location= new Point(0, this.ClientRectangle.Width-40);
			panelBottom.Size	= new Size(this.ClientRectangle.Width, 40);
			panelBottom.Dock	= DockStyle.Bottom;

			// The panel's width is set to the client width, and the Save and Cancel positions
			// below are counted back from it.
			this.Controls.Add(panelBottom);
			ResumeLayout();

			#region "panelBtn Controls"

			panelBtn.SuspendLayout();

			//addButton
			addButton				 = new Button();
			addButton.Location		 = new Point(8, 5);
			addButton.Size			 = new Size(100, 30);
			addButton.Text			 = "Добавить";
			addButton.FlatStyle		 = FlatStyle.Flat;
			addButton.Click		    += new EventHandler(OnAddButtonClick);
			panelBtn.Controls.Add(addButton);
			
			//removeButton
			removeButton			 = new Button();
			removeButton.Location	 = new Point(8, 40);
			removeButton.Size		 = new Size(100, 30);
			removeButton.Text		 = "Удалить";
			removeButton.FlatStyle	 = FlatStyle.Flat;
			removeButton.Click		+= new EventHandler(OnRemoveButtonClick);
			panelBtn.Controls.Add(removeButton);
			
			//editButton
			editButton				 = new Button();
			editButton.Location		 = new Point(8, 75);
			editButton.Size			 = new Size(100, 30);
			editButton.Text			 = "Изменить";
			editButton.FlatStyle	 = FlatStyle.Flat;
			editButton.Click		+= new EventHandler(OnEditButtonClick);
			panelBtn.Controls.Add(editButton);

			//importButton
			importButton			 = new Button();
			// Import and Export sit 70 and 35 pixels above the panel's bottom and are anchored
			// there, so they stay at the bottom when the form is resized.
			importButton.Location	 = new Point(8, panelBtn.Height-70);
			importButton.Size		 = new Size(100, 30);
			importButton.Text		 = "Импорт";
			importButton.FlatStyle	 = FlatStyle.Flat;
			importButton.Click		+= new EventHandler(OnImportButtonClick);
			importButton.Anchor		 = AnchorStyles.Left | AnchorStyles.Bottom;
			panelBtn.Controls.Add(importButton);
			
			//exportButton
			exportButton			 = new Button();
			exportButton.Location	 = new Point(8, panelBtn.Height -35);
			exportButton.Size		 = new Size(100, 30);
			exportButton.Text		 = "Экспорт";
			exportButton.FlatStyle	 = FlatStyle.Flat;
			exportButton.Click		+= new EventHandler(OnExportButtonClick);
			exportButton.Anchor		 = AnchorStyles.Left | AnchorStyles.Bottom;
			panelBtn.Controls.Add(exportButton);

			panelBtn.ResumeLayout();

			#endregion
			#region "panelBottom Controls"

			panelBottom.SuspendLayout();

			//saveButton
			saveButton					= new Button();
			// Save and Cancel are placed 210 and 105 pixels from the right edge and anchored
			// right, so they follow that edge on resize.
			saveButton.Location			= new Point(panelBottom.Width -210, 5);
			saveButton.Size				= new Size(100, 30);
			saveButton.Text				= "Сохранить";
			// A button DialogResult closes a modally shown form on click; the click handler also
			// sets the same result.
			saveButton.DialogResult		= DialogResult.OK;
			saveButton.FlatStyle		= FlatStyle.Flat;
			saveButton.Click		   += new EventHandler(OnSaveButtonClick);
			saveButton.Anchor			= AnchorStyles.Top | AnchorStyles.Right;
			panelBottom.Controls.Add(saveButton);

			//cancelButton
			cancelButton				= new Button();
			cancelButton.Location		= new Point(panelBottom.Width -105, 5);
			cancelButton.Size			= new Size(100, 30);
			cancelButton.Text			= "Отменить";
			cancelButton.DialogResult	= DialogResult.Cancel;
			cancelButton.FlatStyle		= FlatStyle.Flat;
			cancelButton.Click		   += new EventHandler(OnCancelButtonClick);
			cancelButton.Anchor			= AnchorStyles.Top | AnchorStyles.Right;
			panelBottom.Controls.Add(cancelButton);

			panelBottom.ResumeLayout();

			#endregion

			// The in-place editor. It gets its parent, bounds and focus only in
			// SetBufferedControlVisible.
			editItemTextBox				 = new System.Windows.Forms.TextBox();

			editItemTextBox.Enter		+= new EventHandler(OnEnterEditItemTextBox);
			editItemTextBox.Leave			+= new EventHandler(OnLeaveEditItemTextBox);
			editItemTextBox.KeyPress	+= new System.Windows.Forms.KeyPressEventHandler(this.OnEditItemTextBoxKeyPress);
			// KeyDown only clears _isReturnKeyConsumed; the KeyUp handler that acts on keys is
			// wired in InitializeComponent.
			listView.KeyDown			+= new System.Windows.Forms.KeyEventHandler(this.OnListViewKeyDown);
		}

		#endregion

		#region "Values"

		/// <summary>
		/// The getter returns each row's text in list order, skipping rows with image index 0 and
		/// rows with empty text. The setter replaces all rows, and null leaves the list empty.
		/// </summary>
		public string[] Values 
		{
			get
			{
				var strList = new System.Collections.Generic.List<string>(listView.Items.Count);
				foreach (ListViewItem item in listView.Items)
				{
					// Rows built by AddItemsToListView carry no image index and pass this test;
					// only OnRemove sets index 0.
					if (item.ImageIndex != 0 && item.SubItems[1].Text.Length > 0)
					{
						strList.Add(item.SubItems[1].Text);
					}
				}
				return strList.ToArray();
			}
			set 
			{
				listView.Items.Clear();
				if (value != null)
					AddItemsToListView(value);
			}
		}

		#endregion

		#region "Caption"

		/// <summary>
		/// Maps to the form's title bar text, which Import and Export also use as dialog title and
		/// message box caption.
		/// </summary>
		public string Caption
		{
			get{return base.Text;}
			set{base.Text = value;}
		}

		#endregion

		#region "PrivateMethods"

		/// <summary>
		/// Remove and Edit act on the selected row, so they are enabled only while a row is
		/// selected.
		/// </summary>
		private void UpdateAvailabilityForButtons()
		{
			bool itemSelected = (listView.SelectedItems.Count > 0);
			removeButton.Enabled = itemSelected;
			editButton.Enabled	 = itemSelected;
		}

		/// <summary>
		/// Runs when the TextBox gets focus. It loads the row's text unless the last edit ended
		/// with Escape, then selects it all so typing replaces it.
		/// </summary>
		private void OnEnterEdit()
		{
			if (!_isEditingEscaped)
			{
				this.editItemTextBox.Text = _bufferedListViewItem.SubItems[1].Text;
			}
			this.editItemTextBox.SelectAll();
		}

		/// <summary>
		/// Ends an edit. After Escape it drops a row that OnAdd created; otherwise it copies the
		/// TextBox text into the row. The finally block shrinks the box out of sight and returns
		/// focus to the list, whether the edit was kept or not.
		/// </summary>
		private void OnLeaveEdit()
		{
			try
			{
				if (!this.editItemTextBox.Visible)
					return;

				if (this._isEditingEscaped)
				{
					if (this._isNewItemAdded)
						this.listView.Items.Remove(this._bufferedListViewItem);
				}
				else
					this._bufferedListViewItem.SubItems[1].Text = this.editItemTextBox.Text;
			}
			finally
			{
				//Обеспечим невидимость кнтрола
				editItemTextBox.Size = Size.Empty;
				this.listView.Focus();
			}
		}


		/// <summary>
		/// Starts an edit on _bufferedListViewItem. It selects and scrolls to the row, lays the
		/// TextBox over the row's bounds and focuses it, which runs OnEnterEdit.
		/// </summary>
		private void SetBufferedControlVisible()
		{
			_bufferedListViewItem.Focused = true;
			_bufferedListViewItem.Selected = true;

			_bufferedListViewItem.EnsureVisible();

			// Cleared before Focus so that OnEnterEdit loads the row's current text.
			_isEditingEscaped				= false;
			editItemTextBox.Parent			= this.listView;

			Rectangle rc					= _bufferedListViewItem.GetBounds(ItemBoundsPortion.Entire);
			// Offset then Inflate move the left edge 20 pixels in and keep the right edge: a row
			// at x 0, width 200 gives a box from x 20 to 200, leaving the 20-pixel image column
			// uncovered.
			rc.Offset(10, 0);
			rc.Inflate(-10, 0);
			editItemTextBox.Location				= rc.Location;
			editItemTextBox.Size					= rc.Size;
			editItemTextBox.BorderStyle				= BorderStyle.FixedSingle;
			editItemTextBox.Font					= this.listView.Font;
			editItemTextBox.AutoSize				= false;
			editItemTextBox.Visible					= true;
			editItemTextBox.Focus();
		}

		#endregion

		#region "Event Handlers"

        #region "Buttons"

        /// <summary>
        /// Inserts an empty row with image index 1 just after the focused row, or at the top when
        /// no row is focused. A focused index of 3 gives position 4; none gives -1 + 1 = 0. The row
        /// then opens for editing, and Escape removes it again.
        /// </summary>
        private void OnAdd()
		{
			int	insertIndex = (listView.FocusedItem == null) ? -1 : listView.FocusedItem.Index;

			string[] strArray= new string[]{"",""};

			_bufferedListViewItem = new ListViewItem(strArray, 1);

			listView.Items.Insert(++insertIndex, _bufferedListViewItem);

			_isNewItemAdded = true;

			SetBufferedControlVisible();
		}

		/// <summary>
		/// Rows are not deleted. The selected row gets image index 0, which Values, and so Export,
		/// leaves out. Nothing is marked when no row is selected.
		/// </summary>
		private void OnRemove()
		{
			if (listView.SelectedItems.Count > 0)
			{
				ListViewItem item   = listView.SelectedItems[0];
				item.ImageIndex	   = 0; //Кладбище
			}

			UpdateAvailabilityForButtons();
		}

		/// <summary>
		/// Opens the selected row for editing. Rows added here keep image index 1; any other row,
		/// including one marked removed, gets 2, so editing a removed row brings it back into
		/// Values.
		/// </summary>
		private void OnEdit()
		{
			_bufferedListViewItem = (listView.SelectedItems.Count > 0) ? listView.SelectedItems[0] : null;

			if (_bufferedListViewItem == null)
				return;

			if (_bufferedListViewItem.ImageIndex != 1)
			{
				_bufferedListViewItem.ImageIndex = 2;
			}

			_isNewItemAdded = false;

			SetBufferedControlVisible();

			UpdateAvailabilityForButtons();
		}

		/// <summary>
		/// Reads the chosen file whole and splits it on commas, semicolons, tabs, CR, LF, spaces
		/// and bars. Rows are added only if CheckAcnt accepts every token. Consecutive separators
		/// give empty tokens, which CheckAcnt and AddItemsToListView skip.
		/// </summary>
		private void OnImport()
		{
			OpenFileDialog	dialog			= LocalizedOpenFileDialog.Create();
			dialog.Title					= Caption;
			dialog.Filter					= "All files (*.*)|*.*";
			dialog.Multiselect				= false;

			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			string txtContents				= null;

			using (StreamReader reader		= new StreamReader(dialog.FileName))
			{
				txtContents					= reader.ReadToEnd();
			}

			string[] strArray				= (txtContents == null) ? null : txtContents.Split(new char[]{',', ';', '\t', '\n', '\r', ' ', '|'});

			if (strArray == null || strArray.Length == 0)
			{
				MessageBox.Show("В файле не найдено ни одной записи!", Caption);
				return;
			}

			if (!CheckAcnt(strArray))
				return;

			// When rows already exist, the user chooses: Yes replaces them through the Values
			// setter, and No appends the tokens. Rows marked removed count toward this test too.
			if (listView.Items.Count > 0 && MessageBox.Show("Удалить имеющиеся в списке записи?", Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				Values						= strArray;
			else
				AddItemsToListView(strArray);
		}

		/// <summary>
		/// Accepts a trimmed token that is either 20 digits, or 25 characters where positions 5, 9,
		/// 11, 16 and 20 may hold a dot instead of a digit. Null and empty entries are skipped. It
		/// stops at the first bad token, shows it and returns false; for example, a 25-character
		/// token with a dot at position 6 fails there.
		/// </summary>
		private bool CheckAcnt(string[] arrAcnt)
		{
			bool checkresult	= true;
			bool is25			= false;
			foreach (var acnt in arrAcnt)
			{
				if (acnt != null && acnt.Length > 0)
				{
					var acnt_str = acnt.Trim();
					is25 = false;
					if (acnt_str.Length == 25)
						is25 = true;
					else if (acnt_str.Length != 20)
						checkresult = false;
					for (int i = 0; i < acnt_str.Length && checkresult; i++)
						if (!char.IsDigit(acnt_str[i]))
						{
							if (!is25)
								checkresult = false;
							else
							{
								switch (i)
								{
									case 5:
									case 9:
									case 11:
									case 16:
									case 20:
										if (acnt_str[i] != '.') checkresult = false;
										break;
									default:
										checkresult = false;
										break;
								}
							}
						}
				}
				if (!checkresult)
				{
					MessageBox.Show("Файл содержит некорректный счет: " + acnt, Caption);
					break;
				}
			}
			return checkresult;
		}

		/// <summary>
		/// Appends one row per non-empty string, with the text in the second column and no
		/// trimming. BeginUpdate and EndUpdate stop the list from redrawing after each row.
		/// </summary>
		private void AddItemsToListView(string[] strArray)
		{
			listView.BeginUpdate();

			foreach (var tar in strArray)
			{
				if (null != tar && tar.Length > 0)
				{
					var account_		= tar;
					var strArrayPart	= new string[]{"", account_};
					ListViewItem item	= new ListViewItem(strArrayPart);
					listView.Items.Add(item);
				}
			}

			listView.EndUpdate();
		}

		/// <summary>
		/// Writes Values one per line to the chosen file in code page 1251, replacing its contents,
		/// so removed and empty rows are not written.
		/// </summary>
		private void OnExport()
		{
			SaveFileDialog	dialog			= LocalizedSaveFileDialog.Create();
			dialog.Title					= Caption;
			dialog.Filter					= "All files (*.*)|*.*";
			dialog.OverwritePrompt			= true;

			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			string[] strArray				= this.Values;

			using (StreamWriter writer		= new StreamWriter(dialog.FileName, false, System.Text.Encoding.GetEncoding(1251)))
			{
				foreach (var el in strArray)
					writer.WriteLine(el);
			}
		}

        /// <summary>
        /// Remembers the position for the next editor; see _controlLocation.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            _controlLocation = Location;
        }

        #endregion
        #region "EventHadlers"

        private void OnAddButtonClick(object sender, EventArgs e)
        {
            OnAdd();
        }

        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            OnRemove();
        }

        private void OnEditButtonClick(object sender, EventArgs e)
        {
            OnEdit();
        }

        private void OnImportButtonClick(object sender, EventArgs e)
        {
            OnImport();
        }

        private void OnExportButtonClick(object sender, EventArgs e)
        {
            OnExport();
        }

        private void OnSaveButtonClick(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modally shown form with that result.
            DialogResult = saveButton.DialogResult;
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            DialogResult = cancelButton.DialogResult;
        }

        private void OnEnterEditItemTextBox(object sender, EventArgs e)
        {
            OnEnterEdit();
        }

        private void OnLeaveEditItemTextBox(object sender, EventArgs e)
        {
            OnLeaveEdit();
        }

        private void OnEditItemTextBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			// Character 27 is Escape and 13 is Enter. Both end the edit, and the flag records
			// which one, so OnLeaveEdit knows whether to keep the text.
			_isEditingEscaped = (e.KeyChar == (char)27);

			bool isVkReturn = _isEditingEscaped || (e.KeyChar == (char)13);

			if (isVkReturn)
			{
				e.Handled = true;
				// The key-up of this Enter reaches the list after focus moves there.
				_isReturnKeyConsumed = !_isEditingEscaped;
				OnLeaveEdit();
			}
		}

		private void OnListViewKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Any new key press in the list clears the flag, so only the key-up of the Enter that
			// closed the edit is skipped.
			_isReturnKeyConsumed = false;
		}

		private void OnListViewKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter edits the selected row, Insert adds a row after the focused one, and Delete
			// marks the selected row removed.
			switch (e.KeyCode)
			{
				case Keys.Return:
					if (_isReturnKeyConsumed)
						_isReturnKeyConsumed = false;
					else
						OnEdit();
					break;

				case Keys.Insert:
					OnAdd();
					break;

				case Keys.Delete:
					OnRemove();
					break;
			}
		}

		private void OnListViewResize(object sender, System.EventArgs e)
		{
			int cWidth						= listView.ClientRectangle.Width;
			int vsWidth						= SystemInformation.VerticalScrollBarWidth;

			// Lets the text column fill the remaining width. For example, a client width of 241,
			// an image column of 20 and a 17-pixel scroll bar give 241 - 20 - 17 - 1 = 203.
			listView.Columns[1].Width		= cWidth - listView.Columns[0].Width - vsWidth -1;
		}

		private void OnListViewDoubleClick(object sender, EventArgs e)
		{
			OnEdit();
		}

        private void OnListViewSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateAvailabilityForButtons();
        }

        #endregion
        #endregion

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components owns the ImageList created in InitializeComponent, so disposing it
				// also frees the images.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StringListEditor));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panelBtn = new System.Windows.Forms.Panel();
			this.listView = new System.Windows.Forms.ListView();
			this.chImage = new System.Windows.Forms.ColumnHeader();
			this.chText = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// imageList
			// 
			for (int i = 0; i < 3; i++) this.imageList.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок списка
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			// 
			// panelBtn
			// 
			this.panelBtn.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelBtn.Location = new System.Drawing.Point(243, 0);
			this.panelBtn.Name = "panelBtn";
			this.panelBtn.Size = new System.Drawing.Size(113, 322);
			this.panelBtn.TabIndex = 3;
			// 
			// listView
			// 
			this.listView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chImage,
            this.chText});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(243, 322);
			this.listView.SmallImageList = this.imageList;
			this.listView.TabIndex = 4;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.SelectedIndexChanged += new System.EventHandler(this.OnListViewSelectedIndexChanged);
			this.listView.DoubleClick += new System.EventHandler(this.OnListViewDoubleClick);
			this.listView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnListViewKeyUp);
			this.listView.Resize += new System.EventHandler(this.OnListViewResize);
			// 
			// chImage
			// 
			this.chImage.Text = "";
			this.chImage.Width = 20;
			// 
			// chText
			// 
			this.chText.Text = "";
			this.chText.Width = 200;
			// 
			// StringListEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(356, 322);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.panelBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StringListEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
