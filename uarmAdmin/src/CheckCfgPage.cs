/*
 * Edits one exchange point's control settings: its name, description, start permission, the
 * per-direction validation, signature, check-mode and logging flags, and its branch list. LoadPage
 * copies the shared gatePrm into the controls once, ExitPage copies the controls back, and
 * HasChanges compares the two. Adding, deleting and editing branches works directly on
 * gatePrm.inputCheck.BranchInfoList, and every such action ends by rebuilding the list view
 * through LoadBranchesList. Each check-mode box is enabled only while the signature box for the
 * same direction is checked.
 */
using System;
using System.Windows.Forms;

using uarm.Cfg;
using obveza.Tools;

namespace uarm.Admin
{
	public partial class CheckCfgPage : ConfigPage
	{
		#region название страницы в списке для Admin
		private string pageName = "Параметры контроля и мониторинга";
		private string shortPageName = "Контроль";
		#endregion

		#region признак программной загрузки страницы
		/// <summary>
		/// Set by the first LoadPage so later calls cannot overwrite the user's edits, and so
		/// HasChanges reports false for a page never shown.
		/// </summary>
		private bool loadPage = false;
		#endregion

		#region конструктор
		public CheckCfgPage() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			AdaptFontSize();
		}
		#endregion

		#region обработчики на кнопках
		/// <summary>
		/// One Click handler serves all three buttons and dispatches by comparing sender; a new
		/// button needs its own branch here.
		/// </summary>
		private void b_Click(object sender, EventArgs e)
		{
			if(sender == bAdd)
				AddUis();
			else if(sender == bDel)
				DelUis();
			else if(sender == bEdit)
				EditUis();
		}
		#endregion

		#region двойной щелчок по списку пар УИС-Адрес
		private void lvUIS_DoubleClick(object sender, EventArgs e)
		{
			EditUis();
		}
		#endregion

		#region помеченные действия над УИСом
		private void AddUis()
		{
			// A null argument opens the dialog without an existing branch; the result is read from
			// BI and added only on OK.
			BranchInfoDialog bid = new BranchInfoDialog(null);
			if(bid.ShowDialog() == DialogResult.OK)
			{
				((UarmCfg.InputCheck) gatePrm.inputCheck).addBranch(bid.BI);
				LoadBranchesList();
			}
		}

		private void DelUis()
		{
			if(lvUIS.SelectedItems.Count == 0) return;
			// The selected row's position is used as the position in BranchInfoList; MultiSelect
			// is off, so at most one row is selected.
			UarmCfg.BranchInfo bi = (UarmCfg.BranchInfo) gatePrm.inputCheck.BranchInfoList[lvUIS.SelectedIndices[0]];
			if(MessageBox.Show("Удалить информацию для УИС=" + bi.Uis + "?","Подтверждение",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
				return;
			gatePrm.inputCheck.delBranch(bi);
			LoadBranchesList();
		}

		private void EditUis()
		{
			if(lvUIS.SelectedItems.Count == 0) return;
			// The dialog gets the stored BranchInfo object itself, so on OK only the list is
			// redrawn and nothing is added again.
			BranchInfoDialog bid = new BranchInfoDialog((UarmCfg.BranchInfo) gatePrm.inputCheck.BranchInfoList[lvUIS.SelectedIndices[0]]);
			if(bid.ShowDialog() == DialogResult.OK)
			{
				LoadBranchesList();
			}
		}
		#endregion

		#region работа со списком филиалов
		/// <summary>
		/// Returns null for a missing branch or an empty Uis, and LoadBranchesList skips those; the
		/// values fill the UIS, To and OID columns in that order, and Tag keeps the BranchInfo for
		/// the row.
		/// </summary>
		private ListViewItem CreateLVI(UarmCfg.BranchInfo bi)
		{
			if(bi == null || bi.Uis == null || bi.Uis == "")
				return null;
			string[] items = { bi.Uis, bi.To, bi.ToOID };
			ListViewItem lvi = new ListViewItem(items);
			lvi.Tag = bi;
			return lvi;
		}

		private void LoadBranchesList()
		{
			lvUIS.Items.Clear();
			foreach(UarmCfg.BranchInfo bi in gatePrm.inputCheck.BranchInfoList)
			{
				ListViewItem lvi = CreateLVI(bi);
				if(lvi != null)
					lvUIS.Items.Add(lvi);
			}
		}
		#endregion

		#region обработчики на событиях события ключ-значение и кнопки
		/// <summary>
		/// Any key other than a letter, digit, Tab, Backspace or Enter is marked handled and never
		/// reaches the box, so '-' or a space is dropped; every key press also clears the error set
		/// by tbName_Leave.
		/// </summary>
		private void tbName_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = !(Char.IsLetterOrDigit(e.KeyChar)
				|| (e.KeyChar == '\t') || (e.KeyChar == (char) (Keys.Back)) || (e.KeyChar == (char)(Keys.Enter)));
			ep1.Clear();
		}

		private void lvUIS_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Insert || e.KeyCode == Keys.Add) AddUis();
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Subtract) DelUis();
			if (e.KeyCode == Keys.Return) EditUis();
		}

		/// <summary>
		/// Both checks run; for an empty name the loop still runs, and a matching point replaces
		/// the required-field message with the duplicate one.
		/// </summary>
		private void tbName_Leave(object sender, EventArgs e)
		{
			// проверить обязательность имени точки обмена
			if (String.IsNullOrEmpty(tbName.Text))
			{
				ep1.SetError(tbName, "Поле обязательно для заполнения");
			}
			// GateCfgDialog enables the name box only for a new point, so the current point is not
			// in GatePrmList yet.
			foreach(UarmCfg.GatePrm gp in UarmCfg.GatePrmList)
				if (gp.Name == tbName.Text)
				{
					ep1.SetError(tbName, "Точка обмена с таким именем уже существует");
					return;
				}
		}

		/// <summary>
		/// Called directly from LoadPage for both boxes, because assigning an unchanged Checked
		/// value raises no CheckedChanged.
		/// </summary>
		private void cbCheckSign1_CheckedChanged(object sender, EventArgs e)
		{
			if (sender == cbCheckSign1)
				cbCheckMode1.Enabled = cbCheckSign1.Checked;
			else
				cbCheckMode2.Enabled = cbCheckSign2.Checked;
		}
		#endregion

		#region реализация методов ConfigPage
		public override bool LoadPage()
		{
			if(loadPage) return false;
			loadPage = true;
			// отобразить текущие данные
			if (gatePrm.Name != null)
			{
				tbName.Text = gatePrm.Name;
				tbFullName.Text = gatePrm.description;
				cbActive.Checked = gatePrm.active;

				cbValidate1.Checked = gatePrm.inputCheck.validateCli;
				cbCheckSign1.Checked = gatePrm.inputCheck.checkSignCli;
				cbCheckMode1.Checked = gatePrm.inputCheck.checkModeCli;
				cbMonitor1.Checked = gatePrm.inputCheck.monitorFromCli;

				cbValidate2.Checked = gatePrm.inputCheck.validateCOI;
				cbCheckSign2.Checked = gatePrm.inputCheck.checkSignCOI;
				cbCheckMode2.Checked = gatePrm.inputCheck.checkModeCOI;
				cbMonitor2.Checked = gatePrm.inputCheck.monitorFromCOI;

				cbTransmitKvit.Checked = gatePrm.inputCheck.transmitKvit;

				cbCheckSign1_CheckedChanged(cbCheckSign1, EventArgs.Empty);
				cbCheckSign1_CheckedChanged(cbCheckSign2, EventArgs.Empty);
			}

			LoadBranchesList();
			tbName.Focus();
			return true;
		}

		/// <summary>
		/// Copies every control into gatePrm without checking whether it changed, creating a
		/// GatePrm when none exists, and always returns true.
		/// </summary>
		public override bool ExitPage()
		{
			// перенести данные из формы в объекты для редактирования
			if (gatePrm == null)
				gatePrm = new UarmCfg.GatePrm(null);

			gatePrm.Name = tbName.Text;
			gatePrm.description = tbFullName.Text;
			gatePrm.active = cbActive.Checked;

			gatePrm.inputCheck.validateCli = cbValidate1.Checked;
			gatePrm.inputCheck.checkSignCli = cbCheckSign1.Checked;
			gatePrm.inputCheck.checkModeCli = cbCheckMode1.Checked;
			gatePrm.inputCheck.monitorFromCli = cbMonitor1.Checked;

			gatePrm.inputCheck.validateCOI = cbValidate2.Checked;
			gatePrm.inputCheck.checkSignCOI = cbCheckSign2.Checked;
			gatePrm.inputCheck.checkModeCOI = cbCheckMode2.Checked;
			gatePrm.inputCheck.monitorFromCOI = cbMonitor2.Checked;

			gatePrm.inputCheck.transmitKvit = cbTransmitKvit.Checked;

			return true;
		}

		/// <summary>
		/// Branch edits are not compared here, since they are written into gatePrm.inputCheck as
		/// soon as they are made.
		/// </summary>
		public override bool HasChanges()
		{
			if(!loadPage) return false;
			if (gatePrm == null) gatePrm = new UarmCfg.GatePrm(null);
			if (
				(gatePrm.Name != tbName.Text) ||
				(gatePrm.description != tbFullName.Text) ||
				(gatePrm.active != cbActive.Checked) ||
				(gatePrm.inputCheck.validateCli != cbValidate1.Checked) ||
				(gatePrm.inputCheck.checkSignCli != cbCheckSign1.Checked) ||
				(gatePrm.inputCheck.checkModeCli != cbCheckMode1.Checked) ||
				(gatePrm.inputCheck.monitorFromCli != cbMonitor1.Checked) ||
				(gatePrm.inputCheck.validateCOI != cbValidate2.Checked) ||
				(gatePrm.inputCheck.checkSignCOI != cbCheckSign2.Checked) ||
				(gatePrm.inputCheck.checkModeCOI != cbCheckMode2.Checked) ||
				(gatePrm.inputCheck.monitorFromCOI != cbMonitor2.Checked) ||
				(gatePrm.inputCheck.transmitKvit != cbTransmitKvit.Checked))
				return true;
			return false;
		}

		public override string PageName
		{
			get{ return pageName; }
		}
		public override string labelText
		{
			get{ return shortPageName; }
		}
		#endregion
	}
}
