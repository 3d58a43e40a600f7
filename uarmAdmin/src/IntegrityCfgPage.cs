using System;
using System.Drawing;
using System.Windows.Forms;

using uarm.Common.Tools;
using uarm.Common.UI;

namespace uarm.Admin
{
	/// <summary>
	/// Security administrator's check of the software: every Bin and Xsd file named in the
	/// reference description, with its result, and the count of failed files. It runs each time
	/// the page is opened and on the button.
	/// </summary>
	public class IntegrityCfgPage : ConfigPage
	{
		private Button bCheck;
		private Label lResult;
		internal ListView lvFiles;

		public IntegrityCfgPage()
		{
			InitializeComponent();
			AdaptFontSize();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Size = new Size(500, 300);
			bCheck = PageControls.AddButton(this, "Проверить", 10, 10, 110, (sender, e) => CheckSoftware());
			lResult = PageControls.AddLabel(this, "", 13);
			lResult.Left = 135;

			lvFiles = new ListView();
			lvFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvFiles.BorderStyle = BorderStyle.FixedSingle;
			lvFiles.Columns.Add("Файл", 260);
			lvFiles.Columns.Add("Результат", 210);
			lvFiles.FullRowSelect = true;
			lvFiles.GridLines = true;
			lvFiles.Location = new Point(10, 50);
			lvFiles.Size = new Size(480, 240);
			lvFiles.View = View.Details;
			Controls.Add(lvFiles);

			Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			MinimumSize = new Size(500, 300);
			Name = "IntegrityCfgPage";
			ResumeLayout(false);
		}

		/// <summary>
		/// An empty result from SoftwareCheck means the file matched its reference hash.
		/// </summary>
		internal void CheckSoftware()
		{
			lvFiles.BeginUpdate();
			lvFiles.Items.Clear();
			try
			{
				int bad = SoftwareCheck.Check(delegate(string fileName, string result)
				{
					ListViewItem lvi = lvFiles.Items.Add(fileName);
					lvi.SubItems.Add(result.Length == 0 ? "OK" : result.Trim());
					if (result.Length != 0)
						lvi.ForeColor = Color.Red;
				});
				lResult.Text = string.Format("Проверено файлов: {0}, с нарушением целостности: {1}", lvFiles.Items.Count, bad);
				lResult.ForeColor = bad == 0 ? SystemColors.ControlText : Color.Red;
			}
			catch (Exception ex)
			{
				lResult.Text = "Проверка не выполнена";
				lResult.ForeColor = Color.Red;
				ErrorBox.Show(ex, "Контроль целостности ПО");
			}
			finally
			{
				lvFiles.EndUpdate();
			}
		}

		#region реализация методов ConfigPage
		public override bool LoadPage()
		{
			CheckSoftware();
			return true;
		}

		public override string PageName
		{
			get { return "Контроль целостности программного обеспечения"; }
		}

		public override string labelText
		{
			get { return "Целостность ПО"; }
		}
		#endregion
	}
}
