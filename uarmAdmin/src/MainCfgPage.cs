/*
 * LoadPage copies UarmCfg into the boxes, clamping numbers to each box's range, and rebuilds the
 * gate list. It then records PageControls.State as a snapshot. ExitPage writes the boxes back,
 * saves and logs, but only when the snapshot differs. The gate buttons share one handler, and each
 * gate action writes the file and rebuilds the list on its own. The ListView is not part of State,
 * so gate edits never mark the page changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Tools;
using uarm.Cfg;

namespace uarm.Admin
{
	/// <summary>
	/// Administrator's first page: the settings no other page edits (client UIS, temporary
	/// folder, key OID and the expiry warnings, degree of parallelism) and the list of exchange
	/// points, each edited in GateCfgDialog. ConfigView calls ExitPage when the page is left, so
	/// the values are saved then; gate changes are saved as soon as a dialog closes.
	/// </summary>
	public class MainCfgPage : ConfigPage
	{
		/// <summary>
		/// The UIS box accepts at most 10 characters.
		/// </summary>
		internal TextBox tbUis;
		internal TextBox tbTmp;
		/// <summary>
		/// The key OID box accepts at most 64 characters.
		/// </summary>
		internal TextBox tbKeyOID;
		internal NumericUpDown nudCertCheckPeriod;
		internal NumericUpDown nudKeyCheckPeriod;
		/// <summary>
		/// Limited to 1–64 here, but stored in UarmCfg as a string.
		/// </summary>
		internal NumericUpDown nudParallelism;
		private GroupBox gbGates;
		private Button bAdd;
		private Button bDel;
		private Button bEdit;
		/// <summary>
		/// Each item's Tag holds its UarmCfg.GatePrm, which SelectedGate reads back.
		/// </summary>
		internal ListView lvGates;
		private ToolTip toolTip;

		/// <summary>
		/// Box values as loaded; null until LoadPage, so HasChanges reports nothing before.
		/// </summary>
		private string loadedState;

		public MainCfgPage()
		{
			InitializeComponent();
			AdaptFontSize();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Size = new Size(600, 345);
			toolTip = new ToolTip();
			tbUis = PageControls.AddText(this, "УИС клиента", 350, 10, 120, 10);
			tbTmp = PageControls.AddText(this, "Каталог временных файлов", 350, 40, 200);
			PageControls.AddButton(this, "...", 555, 38, 30, bTmp_Click);
			tbKeyOID = PageControls.AddText(this, "OID ключа для загрузки", 350, 70, 200, 64);
			nudCertCheckPeriod = PageControls.AddNumber(this, "Предупреждать об истечении сертификата, дней", 350, 100, 0, 365);
			nudKeyCheckPeriod = PageControls.AddNumber(this, "Предупреждать об истечении ключа, дней", 350, 130, 0, 365);
			nudParallelism = PageControls.AddNumber(this, "Степень параллельности проверки подписей", 350, 160, 1, 64);
			toolTip.SetToolTip(nudCertCheckPeriod, "0 - не предупреждать");
			toolTip.SetToolTip(nudKeyCheckPeriod, "0 - не предупреждать");

			gbGates = PageControls.AddGroup(this, "Точки обмена", 10, 195, 580, 140);
			gbGates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			bAdd = PageControls.AddButton(gbGates, "", 10, 20, 35, b_Click);
			bAdd.Image = Properties.Resources.plus;
			toolTip.SetToolTip(bAdd, "Добавить точку обмена");
			bDel = PageControls.AddButton(gbGates, "", 50, 20, 35, b_Click);
			bDel.Image = Properties.Resources.minus;
			toolTip.SetToolTip(bDel, "Удалить точку обмена");
			bEdit = PageControls.AddButton(gbGates, "", 90, 20, 35, b_Click);
			bEdit.Image = Properties.Resources.edit;
			toolTip.SetToolTip(bEdit, "Изменить параметры точки обмена");

			lvGates = new ListView();
			lvGates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvGates.BorderStyle = BorderStyle.FixedSingle;
			lvGates.Columns.Add("Имя", 90);
			lvGates.Columns.Add("Описание", 330);
			lvGates.Columns.Add("Активна", 80);
			lvGates.FullRowSelect = true;
			lvGates.GridLines = true;
			lvGates.HideSelection = false;
			lvGates.Location = new Point(10, 55);
			lvGates.MultiSelect = false;
			lvGates.Size = new Size(560, 75);
			lvGates.View = View.Details;
			lvGates.DoubleClick += (sender, e) => EditGate();
			gbGates.Controls.Add(lvGates);

			Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			MinimumSize = new Size(600, 345);
			Name = "MainCfgPage";
			ResumeLayout(false);
		}

		/// <summary>
		/// The dialog starts at the current path, and cancelling leaves the box unchanged.
		/// </summary>
		private void bTmp_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = LocalizedFolderBrowserDialog.Create();
			fbd.SelectedPath = tbTmp.Text;
			if (fbd.ShowDialog() == DialogResult.OK)
				tbTmp.Text = fbd.SelectedPath;
		}

		#region точки обмена
		/// <summary>
		/// One handler serves all three gate buttons and dispatches on the sender.
		/// </summary>
		private void b_Click(object sender, EventArgs e)
		{
			if (sender == bAdd)
				AddGate();
			else if (sender == bDel)
				DelGate();
			else if (sender == bEdit)
				EditGate();
		}

		/// <summary>
		/// Returns null when nothing is selected; MultiSelect is off, so at most one item is.
		/// </summary>
		private UarmCfg.GatePrm SelectedGate()
		{
			return lvGates.SelectedItems.Count == 0 ? null : (UarmCfg.GatePrm)lvGates.SelectedItems[0].Tag;
		}

		/// <summary>
		/// The dialog saves the gate into the configuration when it closes; the file is written
		/// here, whatever button closed it.
		/// </summary>
		private void AddGate()
		{
			// A null gate opens the dialog for a new exchange point.
			new GateCfgDialog(null).ShowDialog(this);
			UarmCfg.SaveConfiguration();
			LoadGates();
		}

		private void EditGate()
		{
			UarmCfg.GatePrm gp = SelectedGate();
			// With no selection, a double-click or the edit button does nothing.
			if (gp == null) return;
			new GateCfgDialog(gp).ShowDialog(this);
			UarmCfg.SaveConfiguration();
			LoadGates();
		}

		private void DelGate()
		{
			UarmCfg.GatePrm gp = SelectedGate();
			if (gp == null) return;
			if (MessageBox.Show("Удалить точку обмена " + gp.Name + "?", "Подтверждение",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			// Reached only after the user confirms with Yes.
			DeleteGate(gp.Name);
			LoadGates();
		}

		/// <summary>
		/// DelGate only removes the section in memory, so the file is written at once.
		/// </summary>
		internal static void DeleteGate(string name)
		{
			UarmCfg.DelGate(name);
			UarmCfg.SaveConfiguration();
			UarmCfg.PrintToLog(string.Format("Удалена точка обмена <{0}>", name));
		}

		/// <summary>
		/// Rebuilds the list from scratch so that it matches GatePrmList after any add, edit or
		/// delete.
		/// </summary>
		private void LoadGates()
		{
			lvGates.BeginUpdate();
			lvGates.Items.Clear();
			foreach (UarmCfg.GatePrm gp in UarmCfg.GatePrmList)
			{
				ListViewItem lvi = new ListViewItem(new string[] { gp.Name, gp.description, gp.active ? "да" : "нет" });
				lvi.Tag = gp;
				lvGates.Items.Add(lvi);
			}
			lvGates.EndUpdate();
		}
		#endregion

		#region реализация методов ConfigPage
		/// <summary>
		/// Reloads on every visit: leaving the page saves it.
		/// </summary>
		public override bool LoadPage()
		{
			tbUis.Text = UarmCfg.ClientInfo.Uis;
			tbTmp.Text = UarmCfg.Directories.Common.Tmp;
			tbKeyOID.Text = UarmCfg.OIDPrm.KeyOID;
			// Out-of-range values are clamped, not rejected: 400 days shows as 365 and -5 as 0.
			nudCertCheckPeriod.Value = Math.Max(Math.Min(UarmCfg.OIDPrm.CertCheckPeriod, nudCertCheckPeriod.Maximum), nudCertCheckPeriod.Minimum);
			nudKeyCheckPeriod.Value = Math.Max(Math.Min(UarmCfg.OIDPrm.KeyCheckPeriod, nudKeyCheckPeriod.Maximum), nudKeyCheckPeriod.Minimum);
			int parallelism;
			// A failed parse leaves 0, which clamps to the minimum of 1; "128" shows as 64.
			int.TryParse(UarmCfg.MaxDegreeOfParallelism, out parallelism);
			nudParallelism.Value = Math.Max(Math.Min(parallelism, nudParallelism.Maximum), nudParallelism.Minimum);
			LoadGates();
			// Taken after the boxes are filled, so the loaded values themselves do not count as a
			// change.
			loadedState = PageControls.State(this);
			return true;
		}

		public override bool ExitPage()
		{
			// Without edits, nothing is written and no log entry is made.
			if (!HasChanges()) return true;
			UarmCfg.ClientInfo.Uis = tbUis.Text.Trim();
			UarmCfg.Directories.Common.Tmp = tbTmp.Text.Trim();
			UarmCfg.OIDPrm.KeyOID = tbKeyOID.Text.Trim();
			UarmCfg.OIDPrm.CertCheckPeriod = (int)nudCertCheckPeriod.Value;
			UarmCfg.OIDPrm.KeyCheckPeriod = (int)nudKeyCheckPeriod.Value;
			UarmCfg.MaxDegreeOfParallelism = ((int)nudParallelism.Value).ToString();
			UarmCfg.SaveConfiguration();
			UarmCfg.PrintToLog("Изменены основные параметры АРМ");
			// The new snapshot stops a second exit without edits from saving again.
			loadedState = PageControls.State(this);
			return true;
		}

		public override bool HasChanges()
		{
			// Before the first LoadPage, loadedState is null and no change is reported.
			return loadedState != null && loadedState != PageControls.State(this);
		}

		public override string PageName
		{
			get { return "Основные параметры"; }
		}

		public override string labelText
		{
			get { return "Основные"; }
		}
		#endregion
	}
}
