/*
 * Shows the records of a TStorage as rows in a details ListView, with a status toolbar, a context
 * menu, column layout kept in user options, column sorting, tooltips for clipped cells, saving
 * records to files and deleting records. Rows are built from the storage in RefreshList. Storage
 * Changed notifications arrive through OnRefreshStorage, are marshalled to the UI thread with
 * Invoke, and are then applied row by row by procOnStorageChanged. The checked entries of
 * alColumns, in list order, define both the headers made by procDrawColumns and the subitems
 * filled by UpdateLVI, so both must read the same list. lockThis serialises rebuilds and
 * incremental updates. The expected order is to set Storage, then call ApplyOptionsControl to
 * build the columns, then call LoadData.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using uarm.Stg;
using uarm.Usr;
using obveza.Logs;
using obveza.Tools;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;
using uarm.Common.Tools;

namespace uarm.Common.UI
{
	/// <summary>
	/// Displays storage records in a list.
	/// </summary>
	public partial class StgControl : System.Windows.Forms.UserControl
	{
		#region delegate & event & private
		/// <summary>
		/// Signature of the storage notification, used to pass OnRefreshStorage's arguments to the
		/// UI thread through Invoke.
		/// </summary>
		private delegate void OnStorageChangedDelegate(string[] keys, char[] states);
		/// <summary>
		/// Created on the first notification and reused for each later Invoke.
		/// </summary>
		private StgControl.OnStorageChangedDelegate dlgStgChanged = null;
		/// <summary>
		/// One handler instance built in the constructor; the Storage setter needs this same
		/// instance so it can unsubscribe it from the old storage.
		/// </summary>
		uarm.Stg.notifyEventHandler stgDelegate = null;
		private System.Windows.Forms.ToolStripLabel labelText;
		private System.Windows.Forms.ToolStripLabel labelCount;
		private System.Windows.Forms.ToolStripButton btnBreak;
		#endregion

		#region Fields, Properties
		/// <summary>
		/// Column layout entries in display order; unchecked entries stay in the list but get no
		/// header and no subitem.
		/// </summary>
		ArrayList alColumns = new ArrayList();
		/// <summary>
		/// Guards rebuilds and storage-driven updates; Monitor locks are reentrant, so a nested
		/// RefreshList on the UI thread reached through Application.DoEvents still enters.
		/// </summary>
		private object lockThis = new object();	

		/// <summary>
		/// Client-side conditions tested by procTestRecord after the storage query; while empty,
		/// every record with attributes passes.
		/// </summary>
		ArrayList alFilterRecords = new ArrayList();
		/// <summary>
		/// Sent to Storage.find and StorageAttributes.Contains, and checked for EDDATE and EDAUTHOR
		/// when header filter icons are chosen.
		/// </summary>
		private Attributes attrFilter = null;

		uarm.Stg.TStorage Stg = null;

		/// <summary>
		/// Left edge of the progress bar inside the status toolbar, computed in the constructor.
		/// </summary>
		int left = 0;
		/// <summary>
		/// Width taken by the other toolbar items; toolBar_Resize gives the progress bar what
		/// remains.
		/// </summary>
		int width = 0;

		/// <summary>
		/// Last folder chosen for a multi-record save; stored and restored with the other options.
		/// </summary>
		string folderDialogPath = "";

		private ToolStripLabel labelSel;

		public TStorage Storage
		{ 
			get { return Stg; } 
			// Moves stgDelegate from the old storage's Changed event to the new one, so only the
			// current storage drives list updates; null detaches without attaching.
			set 
			{
				lock (lockThis)
				{
					if (Stg!=null)
						Stg.Changed -= stgDelegate;

					Stg = value;

					if (Stg!=null)
						Stg.Changed += stgDelegate;
				}
			} 
		}

		bool bVisibleDopBtn = false;
		/// <summary>
		/// Setting it also shows or hides the whole bottom panel, toolbar and progress bar
		/// included, and syncs the menu check mark.
		/// </summary>
		public bool ToolBarVisible { get { return bVisibleDopBtn; } set { bVisibleDopBtn = value; panel.Visible = bVisibleDopBtn; mIToolBar.Checked = value; } }

		public string StatusBarText { get { return labelText.Text; } set { labelText.Text = value; } }
		public bool ViewEnabled { get { return toolBarBtnLook.Enabled; } set { toolBarBtnLook.Enabled = value; mILook.Enabled = value; } }
		public bool PrintEnabled { get { return toolBarBtnPrint.Enabled; } set { toolBarBtnPrint.Enabled = value; mIPrint.Enabled = value; } }
		public bool SaveEnabled { get { return toolBarBtnSave.Enabled; } set { toolBarBtnSave.Enabled = value; mISave.Enabled = value; } }
		public bool DelEnabled { get { return toolBarBtnDel.Enabled; } set { toolBarBtnDel.Enabled = value; mIDel.Enabled = value; } }
		public string FocusedKey 
		{
			get 
			{
				// The key comes from the item's Tag, where UpdateLVI stores the record key; null
				// when no row is focused.
				string key = null;
				if (lvStorage.FocusedItem!=null)
					key = (string)lvStorage.FocusedItem.Tag;

				return key;
			} 
			set 
			{
				lock (lockThis)
				{
					// Focus is cleared first, so a null or unknown key leaves no row focused.
					string key1 = value;

					lvStorage.BeginUpdate();
					if (lvStorage.FocusedItem!=null)
						lvStorage.FocusedItem.Focused = false;
					if (key1!=null)
					{
						ListViewItem lvi = FindItem(key1);
						if (lvi!=null)
							lvi.Focused = true;
					}
					lvStorage.EndUpdate();
				}
			} 
		}

		public string[] SelectedKeys
		{ 
			get 
			{
				// Returns null instead of waiting when another thread holds a lock on this control
				// object.
				if (!Monitor.TryEnter(this))
					return null;
					// Keys follow SelectedItems order; null when nothing is selected.
					string[] keys = null;
					if (lvStorage.SelectedItems!=null && lvStorage.SelectedItems.Count>0)
					{
						keys = new string[lvStorage.SelectedItems.Count];


						int i = 0;
						foreach (ListViewItem lvi in lvStorage.SelectedItems)
						{
							keys[i] = (string)lvi.Tag; 
							i++;
						}
					}

				Monitor.Exit(this);

					return keys;
			} 
			set 
			{ 
				lock (lockThis)
				{
					// The selection is replaced, not extended: everything is cleared before the
					// given keys are selected.
					ListViewItem lviEnsureVisible = null; 
					string[] keys1 = value;

					lvStorage.BeginUpdate();
					if (lvStorage.SelectedItems!=null)
						lvStorage.SelectedItems.Clear();

					if (keys1!=null && keys1.Length>0)
					{
						foreach (string key1 in keys1)
						{
							ListViewItem lvi = FindItem(key1);
							if (lvi!=null)
								lvi.Selected = true;
							// The last key in the array decides which row gets focus and is
							// scrolled into view; if that last key is not listed, nothing is
							// scrolled, even when earlier keys were selected.
							lviEnsureVisible = lvi;
						}
					}
					if (lviEnsureVisible!=null)
					{
						lviEnsureVisible.Focused = true;
						lvStorage.EnsureVisible(lviEnsureVisible.Index);
					}
					lvStorage.EndUpdate();

					// Raises SelectedRecordsChanged when the selection size differs from the
					// number of keys requested; for example, two keys with only one found gives 1
					// against 2, so it fires. A null request also fires it.
					if (!(lvStorage.SelectedItems!=null && keys1!=null && lvStorage.SelectedItems.Count==keys1.Length))
						fireChanged();
				}
			} 
		}
		public int RecordsCount { get { return lvStorage.Items.Count; } }
		public Attributes Filter 
		{ 
			get 
			{ 
				return this.attrFilter; 
			} 
			set 
			{ 
				// Only the header icons change here; rows are filtered again on the next
				// RefreshList.
				this.attrFilter = value; 
				for (int i=0; i<lvStorage.Columns.Count; i++)
					SetFilterIcon(lvStorage.Columns[i]);
			} 
		}
		public bool MultiSelect { get { return lvStorage.MultiSelect; } set { lvStorage.MultiSelect = value; } }

		public ContextMenuStrip contextMenu { get { return this.ContextMenuStrip; } }
		#endregion

		#region SelectedRecordsChanged event
		/// <summary>
		/// Called from the list's selection handler and from the SelectedKeys setter.
		/// </summary>
		public void fireChanged()
		{
			// Ищем список подписчиков
			// Если он не равен null, вызываем делегат
			if(SelectedRecordsChanged != null)
				SelectedRecordsChanged(this, EventArgs.Empty);
		}
		[Category("Misc"), 
		Description("Indicated change of selected items collection"), Browsable(true) ]
		public event EventHandler SelectedRecordsChanged = null;
		#endregion

		#region DeleteRecord Event
		/// <summary>
		/// When subscribed, it replaces the built-in Stg.delete call in procDelete.
		/// </summary>
		public event OnDeleteHandler DeleteRecord = null;
		#endregion

		#region AfterDeleteRecord Event
		/// <summary>
		/// Raised for each 'd' notification before the row is removed from the list.
		/// </summary>
		public event OnAfterDeleteHandler AfterDeleteRecord = null;
		#endregion

		#region BeforeDeleteRecord Event
		/// <summary>
		/// Consulted for each selected record before it is deleted; returning false skips that
		/// record only.
		/// </summary>
		public event OnBeforeDeleteHandler BeforeDeleteRecord = null;
		#endregion
		#region ViewHandler Event
		/// <summary>
		/// Receives the storage and the focused record key from procLookDoc1.
		/// </summary>
		public event OnViewHandler ViewHandler = null;
		#endregion
		#region InsertRecord Event
		/// <summary>
		/// Raised for each created record that passes the attrFilter check, after procIns has run.
		/// </summary>
		public event OnInsert InsertRecord = null;
		#endregion

		#region TerminateRefresh
		/// <summary>
		/// Written by Esc, the stop button or callers while RefreshList spins through
		/// Application.DoEvents; volatile makes the loop read the current value.
		/// </summary>
		volatile bool bTerminateRefresh = false;
		public bool TerminateRefresh { get { return this.bTerminateRefresh; } set { this.bTerminateRefresh = value; } }
		#endregion

		#region Constructors
		public StgControl()
		{
			InitializeComponent();
			// Forces the handle to exist; RefreshList and OnRefreshStorage stop early while
			// IsHandleCreated is false.
			this.CreateControl();

			lvStorage.HideSelection = false;
			// lvStorage_ColumnClick casts this instance back to change the sort column and
			// direction.
			lvStorage.ListViewItemSorter = new ListViewItemSorting();
			stgDelegate = new uarm.Stg.notifyEventHandler(this.OnRefreshStorage);
			// With the designer sizes (tbSum 24, tbDiv 6, labelText 117) this gives 24*9 + 6*4 +
			// 117 = 357.
			left = tbSum.Size.Width * 9  + tbDiv.Size.Width*4 + labelText.Size.Width;
			// With the same sizes plus two 65-wide labels this gives 24*10 + 6*6 + 117 + 65 + 65 =
			// 523, so a 737-wide toolbar leaves 214 pixels for the progress bar.
			width = tbSum.Size.Width * 10  + tbDiv.Size.Width*6 + labelText.Size.Width + labelCount.Size.Width + labelSel.Size.Width;
		}
		#endregion


		#region LoadData
		public void LoadData()
		{
			// Needs Storage set and headers built, for example by ApplyOptionsControl; without a
			// storage RefreshList returns at once.
			RefreshList();
		}
		#endregion

		#region StoreOption, ApplyOption
		public void StoreOptionsControl(string section, string stg)
		{
			// Starts at 1 because header 0 is the fixed icon column; j advances only for checked
			// entries because only they have headers.
			int j=1;
			foreach (Column c in alColumns)
			{
				if (c.bChecked)
				{
					c.widthCol = lvStorage.Columns[j].Width;
					j++;
				}
			}
			// Values are named by prefixing stg; columns are saved as
			// "check;field;description;width" entries joined by '|'.
			uarmUsr.Options.Set(section, stg + "Columns", ArrayListToString(alColumns));
			uarmUsr.Options.Set(section, stg +"Toolbar", ToolBarVisible ? "1" : "0");
	

			uarmUsr.Options.Set(section, stg + "FolderDialogPath", folderDialogPath);
		}

		public void ApplyOptionsControl(string section, string stg)
		{
			// The stored layout wins, and storage columns it lacks are appended unchecked; with
			// nothing stored, every typed column is shown at width 70. Storage must already be
			// set.
			string value1 = uarmUsr.Options.Get(section, stg + "Columns", "");
			if (value1!="")
			{
				alColumns = ArrayListFromString(value1);
				GetNewColumns(alColumns);
			}
			else
				procFillArrayList();

			// Rebuilding the headers also clears all rows, so a RefreshList has to follow.
			procDrawColumns();

			value1 = uarmUsr.Options.Get(section, stg + "Toolbar", "1");
			// The toolbar is shown when nothing has been stored.
			ToolBarVisible = (value1=="1");
			
			folderDialogPath = uarmUsr.Options.Get(section, stg + "FolderDialogPath", "");
		}

		void GetNewColumns(ArrayList al)
		{
			// Appends each storage column whose name is missing from al and whose type is not
			// None, unchecked at width 70, so a saved layout learns about new columns without
			// showing them.
			StorageDescription.StorageColumnDescription[] columns =  this.Storage.Description.Columns;
			foreach (StorageDescription.StorageColumnDescription col in columns)
			{
				int isExist = 0;
				foreach (StgControl.Column c in al)
				{
					if (col.Name == c.strField)
						isExist = 1;
				}
				if ((isExist==0)&&(StorageAttributes.GetFieldType(col.Name) != FieldType.None))
					al.Add(new StgControl.Column(false, col.Name, StorageAttributes.GetFieldDescription(col.Name), 70));
			}
		}
		#endregion

		#region Clear, Refresh List 
		public void ClearList()
		{
			// Also resets both counters; the selection change caused by clearing goes through
			// lvStorage_SelectedIndexChanged.
			lock (lockThis)
			{
				lvStorage.BeginUpdate();
				lvStorage.Items.Clear();
				lvStorage.EndUpdate();

				labelCount.Text = "0";
				labelSel.Text = "0";
			}
		}

		bool bLastRefresh = false;
		public void RefreshList()
		{
			// Set before taking the lock. A nested refresh started through DoEvents sets it again
			// and clears it in its finally, so the outer loop then sees false and stops as an
			// outdated request.
			bLastRefresh = true;
			lock (lockThis)
			{
				try
				{
					if (Storage ==null)
						return;

					bTerminateRefresh = false;

					// The selection is saved by key before clearing and restored by key after the
					// reload.
					string[] keysTmp = SelectedKeys;

					this.Cursor = Cursors.WaitCursor;
					lvStorage.BeginUpdate();
					lvStorage.Items.Clear();


					// attrFilter is applied by the storage query; each row must also pass
					// procFilter.
					string[] keys = Storage.find(this.attrFilter);
					if (keys!=null && keys.Length!=0)
					{
						labelText.Visible = labelText.Enabled = true;
						progressBar.Visible = progressBar.Enabled = true;
						progressBar.Left = left;
						progressBar.Value = 0;
						// One PerformStep per key with Step 1, so the bar fills after the last
						// key.
						progressBar.Maximum = keys.Length;

						btnBreak.Visible = btnBreak.Enabled = true;


						StorageAttributes attrs= null;
						foreach (string key in keys)
						{
							// Pumping messages keeps the stop button, Esc, resizing and closing
							// working during a long load; the three checks below react to those
							// events.
							Application.DoEvents();
							if (!this.IsHandleCreated)
								return; // Нас закрыли

							if (!bLastRefresh)
								return; // это устаревший запрос

							if (bTerminateRefresh)
							{
								break;
							}

							Storage.selectAttributes(key, out attrs);
							if (procFilter(alFilterRecords, attrs))
							{
								ListViewItem lvi = GetRecordInfo(key, attrs); 
								if (lvi!=null)
									lvStorage.Items.Add(lvi);
							}
							progressBar.PerformStep();
						}

						// 12 is doc_bad.ico for a list cut short by the stop request, 11 is
						// doc.ico for a complete one.
						labelCount.ImageIndex = bTerminateRefresh ? 12 : 11;
						bTerminateRefresh = false;
					}
					else
					{
						this.labelCount.Text = "0";
						this.labelSel.Text = "0";
					}

					// Restoring the selection can raise SelectedRecordsChanged through the setter.
					this.SelectedKeys = keysTmp;

					if (keysTmp !=null)
					{
						// Scrolls to the first of the previously selected keys if it is still
						// listed.
						ListViewItem lviEnsureVisible = FindItem(keysTmp[0]);
						if (lviEnsureVisible !=null )
							lvStorage.EnsureVisible(lviEnsureVisible.Index);
					}

					this.labelCount.Text = lvStorage.Items.Count.ToString();
					this.labelSel.Text = lvStorage.SelectedItems.Count.ToString();

					// The early returns above skip this cleanup; the finally below still restores
					// the cursor and redraws.
					progressBar.Value = 0;
					labelText.Visible = labelText.Enabled = false;
					progressBar.Visible = progressBar.Enabled = false;
					btnBreak.Visible = btnBreak.Enabled = false;
				}
				finally
				{
					this.Cursor = Cursors.Default;
					lvStorage.EndUpdate();
					bLastRefresh = false;
				}
			}
		}

		void procFillArrayList()
		{
			// Default layout: every storage column with a known field type, all checked, width 70;
			// nothing happens without a storage.
			if ( Storage != null )
			{
				alColumns.Clear();
				StorageDescription.StorageColumnDescription[] columns =  this.Storage.Description.Columns;
				foreach (StorageDescription.StorageColumnDescription col in columns)
				{
					if (StorageAttributes.GetFieldType(col.Name) != FieldType.None)
					{
						Column c = new Column( true, col.Name, StorageAttributes.GetFieldDescription(col.Name), 70);
						alColumns.Add(c);
					}
				}
			}
		}
		
		void SetFilterIcon(ColumnHeader ch)
		{
			// Header Tag must hold a FieldType, as procDrawColumns sets it. Icon 21 (filter.ico)
			// goes on date columns when the filter has EDDATE and on string columns whose text
			// contains "УИС" when it has EDAUTHOR; other headers keep their icon.
			if ((FieldType)ch.Tag == FieldType.Date)
				ch.ImageIndex = (attrFilter!=null && attrFilter["EDDATE"]!=null) ? 21 : -1;
			else if ((FieldType)ch.Tag == FieldType.String && ch.Text.Contains("УИС"))
				ch.ImageIndex = (attrFilter!=null && attrFilter["EDAUTHOR"]!=null) ? 21 : -1; 

		}

		public void procDrawColumns()
		{
			if ( Storage != null )
			{
				lock(lockThis)
				{
					// Rows are cleared because existing items would not line up with the new set
					// of headers.
					lvStorage.Items.Clear();
					lvStorage.Columns.Clear();

					// Header 0 is a blank 40-pixel column under the row icon, tagged None so it
					// matches no filter icon and sorts as text.
					System.Windows.Forms.ColumnHeader col = new System.Windows.Forms.ColumnHeader();
					col.Text = "";
					col.Width = 40;
					col.Tag = FieldType.None;
					col.TextAlign = HorizontalAlignment.Left;
					lvStorage.Columns.Add(col);

					foreach (Column c in alColumns)
					{
						if (c.bChecked)
						{
							col = new System.Windows.Forms.ColumnHeader();
							// Text, alignment and Tag type come from StorageAttributes for the
							// field, and the width from the saved entry.
							col.Text = StorageAttributes.GetFieldDescription(c.strField);
							col.TextAlign = StorageAttributes.GetFieldAlignment(c.strField);
							col.Tag = StorageAttributes.GetFieldType(c.strField);
							col.Width = c.widthCol;
							lvStorage.Columns.Add(col);
						}
					}
				}
			}
		}

		private ListViewItem GetRecordInfo(string key, StorageAttributes attrs)
		{
			string[] arrPrintRow;
			int i = 0;
			ListViewItem lvi = null;

			// Counts checked columns; with 3 checked the item gets 4 texts, index 0 staying empty
			// under the icon column.
			foreach (Column c in alColumns)
				if (c.bChecked) i++;

			arrPrintRow = new string[i + 1];
			lvi = new ListViewItem(arrPrintRow);

			UpdateLVI(lvi, key, attrs);
            return lvi;
		}

		void UpdateLVI(ListViewItem lvi, string key, StorageAttributes attrs)
		{
			// Null attributes leave the item untouched, Tag included.
			if (attrs == null)
				return;
			// Subitem positions start at 1 and advance only for checked columns, matching the
			// header order built by procDrawColumns.
			int counter = 1;
			foreach (Column c in alColumns)
			{
				if (!c.bChecked)
					continue;

				// These fields get special formatting; any other field shows its raw attribute
				// text.
				if (c.strField == "EDSUM")
					lvi.SubItems[counter].Text = attrs["EDSUM"]!="" ? attrs.EDSumText : "";
				else if (c.strField == "TIMESTAMP")
					lvi.SubItems[counter].Text = attrs.TimeStamp.ToString("HH:mm:ss");
				else if (c.strField == "ACPTIME")
					lvi.SubItems[counter].Text = GetDateTimeFieldValue(attrs["ACPTIME"]);
				else if (c.strField == "RCVTIME")
					lvi.SubItems[counter].Text = GetDateTimeFieldValue(attrs["RCVTIME"]);
				else if (c.strField == "SNDTIME")
					lvi.SubItems[counter].Text = GetDateTimeFieldValue(attrs["SNDTIME"]);
				else if (c.strField == "EDDATE")
					lvi.SubItems[counter].Text = attrs["EDDATE"]!="" ? Convertor.ConvertDate(attrs.EDDate) : "";
				else if (c.strField == "CONTROL")
					lvi.SubItems[counter].Text = attrs["CONTROL"] == "1" ? "Передано на контроль" : "";
				else if (c.strField == "USERNAME")
					lvi.SubItems[counter].Text = attrs.UserName;
				else
					lvi.SubItems[counter].Text = attrs[c.strField];
				counter++;

			}
			// The record key in Tag is what FindItem, SelectedKeys, FocusedKey, delete and save
			// rely on.
			lvi.Tag = key;
            return;
		}

		private string GetDateTimeFieldValue(string strDateTime)
		{
			// Expects "dd.MM.yyyy HH:mm:ss" and keeps only "HH:mm:ss"; null or empty gives "", and
			// text that fails to parse, such as "abc", is shown as "[? abc ?]".
			string res="";
			if (!string.IsNullOrEmpty(strDateTime))
			{
				try
				{
					res = DateTime.ParseExact(strDateTime, "dd.MM.yyyy HH:mm:ss", null).ToString("HH:mm:ss");
				}
				catch (Exception)
				{
					res = string.Format("[? {0} ?]", strDateTime);
				}
			}

			return res;
		}
		#endregion

		#region Handlers
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			// Actions are chosen by the clicked item's position in toolBar.Items, separators
			// counted, so adding, removing or reordering toolbar items changes which positions
			// reach which action; other positions do nothing.
			switch (toolBar.Items.IndexOf(e.ClickedItem))
			{
				case 0: // refresh 
					procRefresh(); break;
				case 1: // cases column
					procWinCaseColumns(); break;
				case 2: // tool tip
					procShowToolTip(); break;
				case 5: // look
					procLookDoc1(); break;
				case 8: // save
					procSave(); break;
				case 10: //delete
					procDelete(); break;

				default:
					break;
			}
		}

		public void procRefresh()
		{
			// Only brackets an update on the storage; this control's rows are not touched here.
			if (Storage != null)
            {
				Storage.BeginUpdate();
				Storage.EndUpdate();
            }
		}

		public void procLookDoc1()
		{
			// Does nothing unless viewing is enabled, a ViewHandler is subscribed and a row is
			// focused; reached by double-click, Enter, the menu and the toolbar.
			string key = FocusedKey;
			if (ViewEnabled && ViewHandler!=null && key != null)
			{
				ViewHandler(this.Stg, key);
			}
		}
	
		private void procWinCaseColumns()
		{
			if (Storage==null)
				return;
			
			// Copies current header widths back into the checked entries, with the same 1-based
			// header indexing as StoreOptionsControl; no dialog is shown.
			int i = 1;
			foreach (Column c in alColumns)
			{
				if (c.bChecked)
				{
					c.widthCol = lvStorage.Columns[i].Width;
					i++;
				}
			}
		}

		private void procShowToolTip()
		{
			// The button and the menu item are flipped separately; lvStorage_MouseMove reads only
			// the button's state.
			toolBarBtnTT.Checked = !toolBarBtnTT.Checked;

			mITT.Checked = !mITT.Checked;
		}

		private void procSave()
		{
			// One selected record goes through a file dialog, several through a folder dialog;
			// with none nothing happens.
			if (lvStorage.SelectedItems.Count == 1)
			{
				SaveFileDialog saveFileDialog = LocalizedSaveFileDialog.Create();
				string fileName = GetFileName(lvStorage.SelectedItems[0]);
				// When the record has no FileName attribute, the name is EDNo + ".xml".
				if (fileName == "")
				{
					string key = (string)lvStorage.SelectedItems[0].Tag;
					StorageAttributes attr = null;
					Storage.selectAttributes(key, out attr);
					fileName = attr.EDNo + ".xml";
				}
				saveFileDialog.FileName = fileName;
				if ((saveFileDialog.ShowDialog() == DialogResult.OK)&&(saveFileDialog.FileName != ""))
				{
					SaveRecord(lvStorage.SelectedItems[0], saveFileDialog.FileName);
				}
				return;
			}
			if (lvStorage.SelectedItems.Count > 1)
			{
				FolderBrowserDialog dialog = LocalizedFolderBrowserDialog.Create();
				// Starts the folder dialog at the last folder used and remembers the new choice.
				if (folderDialogPath != "")
					dialog.SelectedPath = folderDialogPath;

				if (dialog.ShowDialog() == DialogResult.OK)
				{
					if ( dialog.SelectedPath == "" )
						return;
					folderDialogPath = dialog.SelectedPath;

					for (int i = 0; i < lvStorage.SelectedItems.Count; i++)
					{
						// Stops at the first record for which SaveRecords returns false, either
						// because the user cancelled on an existing file or because writing
						// failed.
						if ( !SaveRecords(lvStorage.SelectedItems[i], dialog.SelectedPath, GetFileName(lvStorage.SelectedItems[i])) )
							return;
					}
					return;
				}
				return;
			}
		}

		private void procDelete()
		{
			// Checking the button's state makes the Delete shortcut follow DelEnabled as well.
			if ( !toolBarBtnDel.Enabled )
				return;
			ListView.SelectedListViewItemCollection lvsic = lvStorage.SelectedItems;
			if (lvsic != null && lvsic.Count > 0)
			{
				DialogResult dr;
				if (lvsic.Count == 1)
					dr = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Удаление записи", MessageBoxButtons.YesNo, MessageBoxIcon.Question);				
				else
					dr = MessageBox.Show("Вы действительно хотите удалить выбранные записи?", "Удаление записей", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (dr==DialogResult.Yes)
				{
					foreach (ListViewItem lvi in lvsic)
					{
						// No BeforeDeleteRecord subscriber means every record is deleted.
						bool isContinued = BeforeDeleteRecord == null ? true : BeforeDeleteRecord(this.Stg, (string)lvi.Tag);

						if (isContinued)
							if (DeleteRecord != null)
								DeleteRecord(this.Stg, (string)lvi.Tag);
							else
								this.Stg.delete((string)lvi.Tag);
					}

					// The whole list is reloaded after deleting instead of removing rows one by
					// one.
					RefreshList();
				}
			}
		}

		/// <summary>
		/// Фильтр. TRUE - запись отображается, FALSE - нет.
		/// </summary>
		/// <param name="alFilterRecords"></param>
		/// <param name="attr"></param>
		/// <returns></returns>
		private bool procFilter(ArrayList alFilterRecords, StorageAttributes attr)
		{
			// True keeps the record in the list.
			return procTestRecord(alFilterRecords, attr);
		}

		private bool procTestRecord(ArrayList alFilterRecords, StorageAttributes attr)
		{
			// Every entry must pass; records without attributes are rejected, and entries whose
			// field type has no branch below always pass.
			if (attr == null)
				return false;
			foreach (FilterRecord fr in alFilterRecords)
			{
				if (StorageAttributes.GetFieldType(fr.FieldName) == FieldType.String)
				{
					// String: case-insensitive substring match; an empty pattern keeps only
					// records whose value is missing or empty.
					string minValue = ((string)fr.minValue).ToUpper();
					string strValue = attr[fr.FieldName] != null ? attr[fr.FieldName].ToUpper() : "";
					if ((minValue == "") && (attr[fr.FieldName] != null) && (attr[fr.FieldName] != ""))
						return false;
					if (strValue.IndexOf(minValue) == -1)
						return false;
				}
				else if (StorageAttributes.GetFieldType(fr.FieldName) == FieldType.Int)
				{
					// An entry with both bounds empty is skipped for a record with an empty value;
					// with both bounds empty and a value present, the range becomes
					// MaxValue..MinValue, so the record is rejected.
					if (((string)fr.minValue == "")&&((string)fr.maxValue == "")&&((attr[fr.FieldName] == "") || (attr[fr.FieldName] == null)))
						continue;
					Int32 minValue;
					Int32 maxValue;
					if (((string)fr.minValue == "")&&((string)fr.maxValue == ""))
					{
						minValue = int.MaxValue;
						maxValue = int.MinValue;
					}
					else
					{
						minValue = ((string)fr.minValue) != "" ? Convert.ToInt32((string)fr.minValue,10) : -1;
						// A missing lower bound becomes -1 and a missing upper one int.MaxValue;
						// for example, min "10" and max "" keep "12" and reject "5", and an empty
						// record value becomes -1 and is rejected.
						maxValue = ((string)fr.maxValue) != "" ? Convert.ToInt32((string)fr.maxValue,10) : int.MaxValue;
					}
					Int32 intValue = ((attr[fr.FieldName] != null) && (attr[fr.FieldName] != "")) ? Convert.ToInt32(attr[fr.FieldName], 10) : -1;
					if (((intValue == -1)||(intValue < minValue))||(intValue > maxValue))
						return false;
				}
				else if (StorageAttributes.GetFieldType(fr.FieldName) == FieldType.Long)
				{
					if (((string)fr.minValue == "")&&((string)fr.maxValue == "")&&((attr[fr.FieldName] == "") || (attr[fr.FieldName] == null)))
						continue;
					Int64 minValue;
					Int64 maxValue;
					if (((string)fr.minValue == "")&&((string)fr.maxValue == ""))
					{
						minValue = long.MaxValue;
						maxValue = long.MinValue;
					}
					else
					{
						minValue = ((string)fr.minValue) != "" ? Convert.ToInt64((string)fr.minValue,10) : -1;
						maxValue = ((string)fr.maxValue) != "" ? Convert.ToInt64((string)fr.maxValue,10) : long.MaxValue;
					}
					// Same rules as the Int branch using 64-bit values.
					Int64 longValue = ((attr[fr.FieldName] != null) && (attr[fr.FieldName] != "")) ? Convert.ToInt64(attr[fr.FieldName], 10) : -1;
					if (((longValue == -1)||(longValue < minValue))||(longValue > maxValue))
						return false;
				}
				else if (StorageAttributes.GetFieldType(fr.FieldName) == FieldType.Date)
				{
					if (((string)fr.minValue == "")&&((string)fr.maxValue == "")&&((attr[fr.FieldName] == "") || (attr[fr.FieldName] == null)))
						continue;
					DateTime maxValue;
					DateTime minValue;
					if (((string)fr.minValue == "")&&((string)fr.maxValue == ""))
					{
						maxValue = DateTime.MaxValue;
						minValue = DateTime.MinValue;
					}
					else
					{
						// Bounds use "dd.MM.yyyy"; here maxValue holds the lower bound from
						// fr.minValue and minValue the upper bound from fr.maxValue, so the test
						// keeps dates from lower to upper inclusive, and a missing record date is
						// rejected.
						maxValue = ((string)fr.minValue != "") ? DateTime.Parse(DateTime.ParseExact((string)fr.minValue, "dd.MM.yyyy", null).ToString("yyyy-MM-dd")) : DateTime.MinValue;
						minValue = ((string)fr.maxValue != "") ? DateTime.Parse(DateTime.ParseExact((string)fr.maxValue, "dd.MM.yyyy", null).ToString("yyyy-MM-dd")) : DateTime.MaxValue;
					}
					DateTime dateValue = ((attr[fr.FieldName] != null) && (attr[fr.FieldName] != "")) ? DateTime.Parse(attr[fr.FieldName]) : DateTime.MinValue;
					if (((dateValue == DateTime.MinValue)||(DateTime.Compare(dateValue, maxValue) == -1))||(DateTime.Compare(minValue, dateValue) == -1))
						return false;
				}
				else if (StorageAttributes.GetFieldType(fr.FieldName) == FieldType.Time)
				{
					if (((string)fr.minValue == "")&&((string)fr.maxValue == "")&&((attr[fr.FieldName] == "") || (attr[fr.FieldName] == null)))
						continue;
					string maxValue;
					string minValue;
					if (((string)fr.minValue == "")&&((string)fr.maxValue == ""))
					{
						minValue = DateTime.MaxValue.ToLongTimeString();
						maxValue = DateTime.MinValue.ToLongTimeString();
					}
					else
					{
						minValue = ((string)fr.minValue != "") ? (string)fr.minValue : DateTime.MinValue.ToLongTimeString();
						maxValue = ((string)fr.maxValue != "") ? (string)fr.maxValue : DateTime.MaxValue.ToLongTimeString();
					}
					// TIMESTAMP is parsed as "yyyyMMdd:HHmmss" and other fields as "dd.MM.yyyy
					// HH:mm:ss"; only "HH:mm:ss" is then compared as text against the bounds, and
					// a missing value is rejected.
					string strValue = ((attr[fr.FieldName] != null) && (attr[fr.FieldName] != "") && (fr.FieldName == "TIMESTAMP")) ? DateTime.ParseExact(attr[fr.FieldName], "yyyyMMdd:HHmmss", null).ToString("HH:mm:ss") : ((attr[fr.FieldName] != null) && (attr[fr.FieldName] != "") && (fr.FieldName != "TIMESTAMP")) ? DateTime.ParseExact(attr[fr.FieldName], "dd.MM.yyyy HH:mm:ss", null).ToString("HH:mm:ss") : DateTime.MinValue.ToLongTimeString();
					if (((strValue == DateTime.MinValue.ToLongTimeString())||(string.Compare(strValue, minValue) == -1))||(string.Compare(maxValue, strValue) == -1))
						return false;
				}
				else if (StorageAttributes.GetFieldType(fr.FieldName) == FieldType.TypeDoc)
				{
					string mask = (string)fr.minValue;
					// The mask is a comma list, and the record's DocType text must equal one item
					// exactly; for example, "1,5" keeps types 1 and 5, but "1, 5" would not match
					// 5 because of the space.
					string[] arrDocTypes = procParseString(mask);
					string attr_DocType = attr.DocType.ToString();
					bool bEDType = false;
					foreach (string s in arrDocTypes)
					{
						if (string.Equals(attr_DocType, s))
							bEDType = true;
					}
					if (!bEDType)
						return false;
				}
				else if (FieldType.TypeDictionary == StorageAttributes.GetFieldType(fr.FieldName))
				{
					string mask = null;
					if ((string)fr.minValue != "")
					{
						// The one listed text maps to "0" and any other non-empty text to "1"; the
						// raw attribute is compared, with a missing attribute taken as "-1".
						mask = (string)fr.minValue == "АС клиента" ? "0" : "1";
					}
					string attr_Dictionary = attr[fr.FieldName] != null ? attr[fr.FieldName] : "-1";
					if (!string.Equals(attr_Dictionary, mask))
						return false;

				}
				else if (FieldType.Control == StorageAttributes.GetFieldType(fr.FieldName))
				{
					string mask = null;
					// "Передано на контроль" maps to "1" and empty text to "0"; any other text
					// leaves the mask null, which no attribute equals.
					if ((string)fr.minValue == "Передано на контроль") 
						mask = "1";
					else if ((string)fr.minValue == "")
						mask = "0";
					string attr_Control_Value = attr[fr.FieldName] != null ? attr[fr.FieldName] : "-1";
					if (!string.Equals(attr_Control_Value, mask))
						return false;

				}
				else if (FieldType.UserName == StorageAttributes.GetFieldType(fr.FieldName))
				{
					string mask = (string)fr.minValue;
					// The record's UserName must equal the mask exactly; an empty mask keeps only
					// records without the field set.
					string attr_Author = attr[fr.FieldName] != null ? attr.UserName : "-1";
					if (((mask=="") && (attr[fr.FieldName] != null) && (attr[fr.FieldName] != "")) || !string.Equals(attr_Author, mask))
						return false;

				}
			}
			return true;
		}

		string[] procParseString(string str)
		{
			// Splits on commas without trimming the parts.
			string[] arr = str.Split(new char[] { ',' });
			return arr;
		}
		#endregion

		#region Process Notify Messages 
		private void OnRefreshStorage(string[] keys, char[] states)
		{
			// Storage notifications enter here; Invoke runs procOnStorageChanged on the thread
			// that owns the handle and blocks the caller until it finishes.
			if (!this.IsHandleCreated)
				return;// Нас закрыли

			if (dlgStgChanged == null)
				dlgStgChanged = new OnStorageChangedDelegate(this.procOnStorageChanged);
			this.Invoke(dlgStgChanged, new object[]{keys, states});
		}

		private void procOnStorageChanged(string[] keys, char[] states)
		{
			// Не совсем ясный момент. Есть ли сразу в этом методе необходимость блокировки ?
			lock (lockThis)
			{
				StorageAttributes attrs=null;
				try
				{
                    lvStorage.BeginUpdate();
                    // keys and states are parallel arrays; any 'r' state reloads everything and
                    // ignores the other entries.
                    if (Input.IsCharContain(states, 'r'))	
					    RefreshList();
				    else
				    {
					    for (int i=0; i<keys.Length; i++)
					    {
						    if ((states[i]=='c')||(states[i]=='u'))
						    {
							    attrs = null;
							    this.Stg.selectAttributes(keys[i], out attrs);
							    // Created or updated records outside attrFilter are skipped; 'd'
							    // entries are handled without reading attributes.
							    if ((attrs==null)||(!attrs.Contains(attrFilter)))
								    continue;
						    }
						    switch (states[i])
						    {
							    case 'c':
								    procIns(keys[i]);
								    if ( InsertRecord != null )
									    InsertRecord( attrs );
								    break;
							    case 'u':
								    procUpd(keys[i]);
								    break;
							    case 'd':
									// Subscribers see the row still listed when this fires.
									if (AfterDeleteRecord != null)
										AfterDeleteRecord(this.Stg, keys[i]);
								    procDel(keys[i]);
								    break;
						    }
					    }
				    }
                }
				finally
				{
					lvStorage.EndUpdate();
					// Only the total is refreshed here; the selected count is updated by the
					// selection handler.
					labelCount.Text = lvStorage.Items.Count.ToString();
				}
			}
		}

		private void procIns(string key)
		{
			try
			{
				// Keys already listed are ignored, so a repeated 'c' adds no second row; errors
				// are shown in an ErrorBox instead of being thrown.
				ListViewItem lvi = FindItem(key);
				if (lvi == null)
				{
					StorageAttributes attrs =null;
					Storage.selectAttributes(key, out attrs);
					if (procFilter(alFilterRecords, attrs))
					{
						lvi = GetRecordInfo(key, attrs);
						lvStorage.Items.Add(lvi);
					}
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show(ex, "Получение информации о новой записи в хранилище", LogMsgTypes.Error);
			}
		}

		private void procUpd(string key)
		{
			try
			{
				ListViewItem lvi = FindItem(key);
				{
					StorageAttributes attrs = null;
					try
					{
						// A failed attribute read ends the update silently, leaving the row as it
						// was.
						Storage.selectAttributes(key, out attrs);
					}
					catch
					{
						return;
					}
					// Only rows already listed are rewritten; an updated record is neither added
					// nor re-checked against the client filter.
					if (lvi != null)
						UpdateLVI(lvi, key, attrs);
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show(ex, "Получение информации об изменной записи в хранилище", LogMsgTypes.Error);
			}
		}

		private void procDel(string key)
		{		
			try
			{
				// A key that is not listed is ignored.
				ListViewItem lvi = FindItem(key);
				if (lvi != null)
					this.lvStorage.Items.Remove(lvi);
			}
			catch (Exception ex)
			{
				ErrorBox.Show(ex, "Поиск в хранилище удаляемой записи", LogMsgTypes.Error);
			}
		}

		private ListViewItem FindItem (string key)
		{
			// Linear scan by Tag, so each lookup costs one pass over all rows.
			foreach (ListViewItem lvi in lvStorage.Items)
				if ((string)lvi.Tag == key)
					return lvi;
			return null;
		}
        #endregion
		#region Save file
		private string GetFileName(ListViewItem lvi)
		{
			string key = (string)lvi.Tag;
			StorageAttributes attr = null;
			Storage.selectAttributes(key, out attr);

			// Returns "" when the record has no FileName attribute, which makes callers fall back
			// to EDNo + ".xml".
			string strFileName = (attr.FileName!=null) ? attr.FileName : "";          
			return strFileName;
		}

		private void SaveRecord(ListViewItem lvi, string fileName)
		{
			try
			{
				string key = (string)lvi.Tag;
				byte[] data = null;
				// The record's raw bytes go to the file, replacing any existing file; errors are
				// reported, not rethrown.
				Storage.selectData(key, out data);
				using(System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
				{		
					fs.Write(data, 0, data.Length);
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show(ex, "Сохранение записи в файл", LogMsgTypes.Error);
			}
		}

		private bool SaveRecords(ListViewItem lvi, string path, string fileName)
		{
			try
			{
				string key = null;
				string fileNameRes = null;
				// Returns true to continue the batch when the file was written or the user chose
				// No, and false on Cancel or error.
				if (fileName == "")
				{
					key = (string)lvi.Tag;
					StorageAttributes attr = null;
					Storage.selectAttributes(key, out attr);
					fileName = attr.EDNo + ".xml";
				}

				// Only an existing file triggers the Yes/No/Cancel prompt; Yes falls through and
				// overwrites it.
				if (File.Exists(Path.Combine(path, fileName)))
				{
					DialogResult dr;
					string strMessage = string.Format("Файл с именем {0} уже существует. Перезаписать его?", fileName);						
					string strCaption = "Сохранение записей";
					dr = MessageBox.Show(strMessage, strCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (dr == DialogResult.No) return true;
					if (dr == DialogResult.Cancel) 
						return false;
				}

				key = (string)lvi.Tag;
				byte[] data = null;
				Storage.selectData(key, out data);
				using(System.IO.FileStream fs = new System.IO.FileStream(Path.Combine(path, fileName), System.IO.FileMode.Create, System.IO.FileAccess.Write))
				{		
					fs.Write(data, 0, data.Length);
				}
			
				return true;
			}
			catch (Exception ex)
			{
				ErrorBox.Show(ex, "Сохранение записей в файл", LogMsgTypes.Error);
				return false;
			}			
		}
		#endregion
		#region Filter
		public string ArrayListToString(ArrayList arrList)
		{
			// Each entry is written as its ToString plus '|', for example
			// "1;EDNO;No;70|0;EDSUM;Sum;70|" with a trailing bar.
			StringBuilder sb = new StringBuilder();
			foreach (Column c in arrList)
				sb.Append(c + "|");
			return sb.ToString();
		}
		private ArrayList ArrayListFromString(string str)
		{
			ArrayList ar = new ArrayList();
			// Outer bars are trimmed before splitting, which undoes the trailing '|' written by
			// ArrayListToString.
			str = str.Trim(new char[]{'|'});
			string[] arr = str.Split(new char[]{'|'});
			foreach(string s in arr)
			{
				Column col = new Column(s);
				ar.Add(col);
			}
			return ar;
		}
		/// <summary>
		/// One column layout entry; bChecked decides whether it gets a header and subitem, and
		/// widthCol is the saved header width.
		/// </summary>
		internal class Column
		{
			internal bool bChecked;
			internal string strField;
			internal string strDescription;
			internal int widthCol;

			internal Column(bool check, string field, string description, int width)
			{
				bChecked = check;
				strField = field;
				strDescription = description;
				widthCol = width;
			}

			internal Column(Column c)
			{
				bChecked = c.bChecked;
				strField = c.strField;
				strDescription = c.strDescription;
				widthCol = c.widthCol;
			}

			internal Column(string str)
			{
				// Parses the "check;field;description;width" form; any check text other than "0"
				// counts as checked, and the field name is upper-cased here but not in FromString.
				string[] arr = str.Split(new char[]{';'});
				this.bChecked = arr[0] != "0";
				this.strField = arr[1].ToUpper();
				this.strDescription = arr[2];
				this.widthCol = Convert.ToInt32(arr[3]);
			}

			internal static ArrayList CopyColumnArray(ArrayList arrCols)
			{
				// Deep copy: each entry is cloned, so edits to the copy leave the original list
				// unchanged.
				ArrayList al = new ArrayList();
				foreach (Column c in arrCols)
					al.Add(new Column(c));
				return al;
			}

			public override string ToString()
			{
				string ret = string.Format("{0};{1};{2};{3}", bChecked ? "1" : "0", strField, strDescription, widthCol); 
				return ret;
			}
			internal void FromString(string str)
			{
				string[] arr = str.Split(new char[]{';'});
				this.bChecked = arr[0] != "0";
				this.strField = arr[1];
				this.strDescription = arr[2];
				this.widthCol = Convert.ToInt32(arr[3]);
			}
		}



		/// <summary>
		/// One filter condition; String, TypeDoc, Dictionary, Control and UserName conditions use
		/// only minValue, and procTestRecord casts both bounds to string.
		/// </summary>
		internal class FilterRecord
		{
			internal FieldType Type;
			internal string FieldName;
			internal object minValue;
			internal object maxValue;

			internal FilterRecord(FieldType type, string fieldName, object o1, object o2)
			{
				Type = type;
				FieldName = fieldName;
				minValue = o1;
				maxValue = o2;
			}

			internal FilterRecord(FilterRecord fr)
			{
				Type = fr.Type;
				FieldName = fr.FieldName;
				minValue = fr.minValue;
				maxValue = fr.maxValue;
			}

			internal FilterRecord(string str)
			{
				// Parses the "type;field;min;max" form written by ToString; both bounds stay
				// strings.
				string[] arr = str.Split(new char[]{';'});
				this.Type = StorageAttributes.GetFieldType(arr[0]);
				this.FieldName = arr[1];
				this.minValue = arr[2];
				this.maxValue = arr[3];
			}

			internal static ArrayList CopyArray(ArrayList arrFilterRec)
			{
				ArrayList al = new ArrayList();
				foreach (FilterRecord fr in arrFilterRec)
					al.Add(new FilterRecord(fr));
				return al;
			}

			public override string ToString()
			{
				string ret = string.Format("{0};{1};{2};{3}", Type.ToString(), this.FieldName, this.minValue.ToString(), this.maxValue.ToString());
				return ret;
			}
			internal void FromString(string str)
			{
				string[] arr = str.Split(new char[]{';'});
				this.Type = StorageAttributes.GetFieldType(arr[0]);
				this.FieldName = arr[1];
				this.minValue = arr[2];
				this.maxValue = arr[3];
			}
		}

		#endregion

		#region ListView events 
		private void lvStorage_DoubleClick(object sender, System.EventArgs e)
		{
			procLookDoc1();
		}
		private void mIRefresh_Click(object sender, System.EventArgs e)
		{
			procRefresh();
		}
		private void mILook_Click(object sender, System.EventArgs e)
		{
			procLookDoc1();
		}
		private void mICase_Click(object sender, System.EventArgs e)
		{
			procWinCaseColumns();
		}
		private void mISave_Click(object sender, System.EventArgs e)
		{
			procSave();
		}
		private void mIDel_Click(object sender, System.EventArgs e)
		{
			procDelete();
		}
		
        //https://www.codeproject.com/Questions/1378019/VB-Net-how-to-sort-ListView-by-Header-without-Head
        //https://www.codeproject.com/Questions/6194/Sort-listview-on-column-header-and-indicate-sort

		internal class ListViewItemSorting : IComparer
		{
			/// <summary>
			/// Sort state changed by lvStorage_ColumnClick; Column -1 means key order.
			/// </summary>
			internal bool Acsending = true;
			internal int Column = 0;
			internal int type = 0; // 0 - none 1 - int 2 - decimal 3 - dateTime 4 - string

			/// <summary>
			/// Compare colection items
			/// </summary>
			/// <param name="x"></param>
			/// <param name="y"></param>
			/// <returns></returns>
			public int Compare(object x, object y)
			{
				// A non-zero ret means x sorts before (-1) or after (1) y in ascending order;
				// Acsending false reverses the sign.
				int ret=0;
                try
                {
                    string str1;
                    string str2;
                    if ((this.Column < 0) || (this.Column >= ((ListViewItem)x).SubItems.Count))
                    {
                        // A column out of range, such as -1 after a third click, compares the Tag
                        // keys as integers ascending and writes type and Acsending to match.
                        if ((((ListViewItem)x).Tag == null) || (((ListViewItem)y).Tag == null))
                            return 0;
                        str1 = ((ListViewItem)x).Tag as string;
                        str2 = ((ListViewItem)y).Tag as string;
                        type = 1;
                        Acsending = true;
                    }
                    else
                    {
                        str1 = ((ListViewItem)x).SubItems[this.Column].Text;
                        str2 = ((ListViewItem)y).SubItems[this.Column].Text;
                    }
                    switch (type)
                    {
                        case 0: // none
                            break;
                        case 1: // int
                            // Empty text counts as 0; text that is not an integer throws, and the
                            // catch below treats the pair as equal.
                            int iVal1 = (str1 == "") ? 0 : Convert.ToInt32(str1, 10);
                            int iVal2 = (str2 == "") ? 0 : Convert.ToInt32(str2, 10);

                            if (iVal1 < iVal2)
                                ret = -1;
                            else if (iVal1 > iVal2)
                                ret = 1;
                            break;
                        case 2:	// decimal .NET complient
                            // Dashes are removed before conversion, so "-5" against "3" compares 5
                            // with 3.
                            str1 = str1.Replace("-", "");
                            str2 = str2.Replace("-", "");
                            decimal dlVal1 = (str1 == "") ? 0 : System.Convert.ToDecimal(str1);
                            decimal dlVal2 = (str2 == "") ? 0 : System.Convert.ToDecimal(str2);

                            if (dlVal1 < dlVal2)
                                ret = -1;
                            else if (dlVal1 > dlVal2)
                                ret = 1;
                            break;
                        case 3:	// dateTime
                            // Dates are compared as their displayed text.
                            ret = string.Compare(str1, str2);
                            break;
                        default: // string
                            ret = string.Compare(str1, str2);
                            break;
                    }

                    return Acsending ? ret : -ret;
                }
                catch (Exception ex)
                {
                    // Any conversion error is logged and the pair is treated as equal.
                    ObvezaLog.Print(LogMsgTypes.Info, "Сортировка списка NoVirtual", ex.Message);
                    return 0;
                }
			}
		}

		private void lvStorage_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Columns showing the filter icon do not sort.
			if (lvStorage.Columns[e.Column].ImageIndex == 21/*filter.ico*/)
				return;
			ListViewItemSorting lvis = (ListViewItemSorting)lvStorage.ListViewItemSorter;
			// Clicks cycle per column: a new column sorts ascending, a second click descending,
			// and a third returns to key order through Column -1.
			if (lvis.Column != e.Column)
			{
				switch ((FieldType)lvStorage.Columns[e.Column].Tag)
				{
					case FieldType.Int:
						lvis.type = 1;
						break;
					case FieldType.Long:
						lvis.type = 2;
						break;
					case FieldType.Date:
						lvis.type = 3;
						break;
					default:
						lvis.type = 4;
						break;
				}
				lvis.Column = e.Column;
				lvis.Acsending = true;
			}
			else if (lvis.Acsending)
				lvis.Acsending = false;
			else
				lvis.Column = -1;

			lvStorage.Sort();

			// Filter icons are left in place; the clicked column gets 23 (sortAsc.gif) or 22
			// (sortDesc.gif), and every other column, or all of them in key order, loses its sort
			// icon.
			foreach (ColumnHeader ch in lvStorage.Columns)
			{
				if (ch.ImageIndex == 21/*filter.ico*/)
					continue;
				if (ch.Index != e.Column || lvis.Column == -1)
					ch.ImageIndex = -1;
				else
					ch.ImageIndex = lvis.Acsending ? 23/*sortAsc.gif*/ : 22/*sortDesc.gif*/;
			}
		}

		private void lvStorage_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			// OwnerDraw is on for the sake of custom headers, so rows and cells fall back to
			// default drawing.
			e.DrawDefault = true;
		}

		private void lvStorage_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;                        
		}

		private void lvStorage_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			Rectangle rc = e.Bounds;

			// The header image comes from imageListED by ImageIndex, vertically centred; the text
			// area then starts after it.
			e.DrawBackground();
			// Draw image in the bounding rectangle
			if ( e.Header.ImageIndex >= 0 && e.Header.ImageIndex < imageListED.Images.Count )
			{
				Image img = imageListED.Images[e.Header.ImageIndex];
				e.Graphics.DrawImage(img, rc.Left, rc.Top + rc.Height / 2 - img.Height / 2);
				rc.Offset(img.Width, 0);
				rc.Width -= img.Width;
			}
			//Draw string
			using (System.Drawing.StringFormat sf_01 = new System.Drawing.StringFormat())
			{
				sf_01.LineAlignment = System.Drawing.StringAlignment.Center;
				sf_01.Alignment = System.Drawing.StringAlignment.Near;
				sf_01.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
				sf_01.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;

				e.Graphics.DrawString(e.Header.Text, e.Font, new SolidBrush(e.ForeColor), rc, sf_01);
			}
		}

		/// <summary>
		/// Last mouse position handled, used to ignore MouseMove events that report no real move.
		/// </summary>
		Point pnt = Point.Empty; 
		private void lvStorage_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (pnt == lvStorage.PointToClient(Cursor.Position))
				return;

			// Tooltips work only while the toolbar toggle is checked; text is shown only for a
			// cell too narrow for it.
			if (toolBarBtnTT.Checked)
			{
				pnt = lvStorage.PointToClient(Cursor.Position);
				string strWinTipText = "";
				ListViewItem lvi = lvStorage.GetItemAt(pnt.X, pnt.Y);
				if (lvi != null)
				{

					ListViewHitTestInfo lvht = lvStorage.HitTest(pnt);
					string text = lvht.SubItem?.Text;
					if (text != null && !TestWidth(text, lvht.SubItem.Bounds.Width))
					strWinTipText = text;
				}
				if (strWinTipText!="")
				{
					WinToolTip.ShowTip(Cursor.Position, strWinTipText);
				}
				else
					WinToolTip.HideTip();
			}
		}

		/// <summary>
		/// True means the text fits: its measured width plus 13 pixels of padding must not exceed
		/// the column; for example, 100-pixel text in a 110-pixel column needs 113, so the tooltip
		/// is shown.
		/// </summary>
		private bool TestWidth(string text, int widthColumn)
		{
			using (Graphics gr = lvStorage.CreateGraphics ()) 
			{
				SizeF sf = gr.MeasureString(text,lvStorage.Font);
				return (sf.Width + 13f) <= (float)widthColumn;
			}
		}

		private void lvStorage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Every selection change is forwarded to SelectedRecordsChanged and updates the
			// selected count.
			fireChanged();
			labelSel.Text = lvStorage.SelectedItems.Count.ToString();
		}
		#endregion
		#region Toolbar BUTTONS


		private void mIToolBar_Click(object sender, System.EventArgs e)
		{
			ToolBarVisible = !ToolBarVisible;
		}
		#endregion
		#region MENU 
		private void mITT_Click(object sender, System.EventArgs e)
		{
			procShowToolTip();
		}
		#endregion

		#region StgControl KeyDown 
		private void StgControl_VisibleChanged(object sender, System.EventArgs e)
		{
			// Re-applies the saved toolbar visibility whenever the control becomes visible again.
			if (this.Visible)
				panel.Visible = bVisibleDopBtn;
		}

		private void btnBreak_Click(object sender, System.EventArgs e)
		{
			// Read by the RefreshList loop on its next pass after DoEvents.
			bTerminateRefresh = true;
		}

		private void StgControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Attached to the control, the list and the toolbar; any key clears the pending
			// select-all, so only Ctrl+A followed by releasing Ctrl selects everything.
			bSelectedAll = false;
			if (e.KeyCode == Keys.Escape)
			{
				bTerminateRefresh = true;
			}
			else if (e.KeyCode == Keys.Return)
			{
				procLookDoc1();
			}
			else if (e.KeyCode == Keys.A && e.Control)
			{
				bSelectedAll = true;
			}
			else if (e.KeyCode == Keys.D && e.Control)
				SelectAll(false);
		}

		private void SelectAll(bool bAll)
		{
			// Detaching the handler stops a notification for each row changed; one call is made at
			// the end instead.
			lvStorage.SelectedIndexChanged -= new System.EventHandler(lvStorage_SelectedIndexChanged);
			if (bAll)
			{
				// Sends Home and then Shift+End keystrokes to the focused window, which selects
				// every row when the list has focus.
				SendKeys.SendWait("{HOME}");
				SendKeys.SendWait("+{END}");
			}
			else
			{
				foreach (ListViewItem lvi in lvStorage.Items)
					lvi.Selected = false;
			}
			lvStorage.SelectedIndexChanged += new System.EventHandler(lvStorage_SelectedIndexChanged);

			lvStorage_SelectedIndexChanged(null, null);
		}

		bool bSelectedAll = false;

		private void StgControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Select-all runs on releasing Ctrl after Ctrl+A, so the sent keystrokes do not
			// combine with a held Ctrl.
			if (bSelectedAll && e.KeyCode == Keys.ControlKey)
				SelectAll(true);
		}
		#endregion
		private void lvStorage_MouseLeave(object sender, System.EventArgs e)
		{
			WinToolTip.HideTip();
		}

		private void toolBar_Resize(object sender, System.EventArgs e)
		{
			// Gives the progress bar the toolbar width minus the space taken by the other items,
			// 523 pixels with the designer sizes.
			progressBar.Width = toolBar.Width - width;
		}

		private void lvStorage_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Keeps focus on a selected row: a newly selected row takes focus, and when a row is
			// deselected focus moves to the first row still selected.
			if (e.IsSelected)
			{
				e.Item.Focused = true;
			}
			else
			{
				e.Item.Focused = false;

				if (lvStorage.SelectedItems != null && lvStorage.SelectedItems.Count>0)
				{
					lvStorage.SelectedItems[0].Focused = true;
					lvStorage.FocusedItem = lvStorage.SelectedItems[0];
				}

			}
		}

		private void lvStorage_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
            // Keeps each column at least 10 pixels wide so it cannot be dragged out of reach.
            if (lvStorage.Columns[e.ColumnIndex].Width < 10)
                lvStorage.Columns[e.ColumnIndex].Width = 10;
		}

	}
}
