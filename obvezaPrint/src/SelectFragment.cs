/*
 * Modal dialog listing the report's fragments for the user to pick. execute fills one shared
 * static form from the FRAGMENT records of the tag file and shows it. selectedFragments later
 * reads the selection from that same instance, so it must run after execute. Toolbar buttons and
 * keys set DialogResult, which closes the modal dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace obveza.Print
{
	public partial class SelectFragment : Form, IFormsMethods
	{
		#region Ф-ии

		public void SetIcon(Icon icon)
		{
			this.Icon = icon;
		}
		#endregion

		#region Обработчики событий формы

		#region обработчики Toolbar

		private void tbSelectFragment_ButtonClick(object sender, ToolStripItemClickedEventArgs e)
		{
			// Button position decides the action: 0 cancels and 1 confirms.
			switch (tbSelectFragment.Items.IndexOf(e.ClickedItem))
			{
				case 0:
					DialogResult = DialogResult.Cancel;
					break;
				case 1:
					// OK with nothing selected asks whether to print all. Agreeing selects every
					// item; refusing keeps the dialog open.
					if (lvSelectFragment.SelectedItems.Count == 0)
					{
						if (MessageBox.Show(Properties.Resources.selSelectAllQuestion, Properties.Resources.selWarning,
							MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
						{
							for (Int32 i = 0; i < lvSelectFragment.Items.Count; i++)
								lvSelectFragment.Items[i].Selected = true;
							DialogResult = DialogResult.OK;
						};
					}
					else
					{
						DialogResult = DialogResult.OK;
					}
					break;
			}
		}
		#endregion

		/// <summary>
		/// Обработка щелчка, при выборе из списка фрагментов двойной щелчок
		/// </summary>
		private void lvSelectFragment_DoubleClick(object sender, EventArgs e)
		{
			if (lvSelectFragment.SelectedItems.Count == 0)
			{
				MessageBox.Show(Properties.Resources.selFragmentMustBeChoised);
				return;
			}

			DialogResult = DialogResult.OK;
		}

		private void lvSelectFragment_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				// A selects all, D clears and keypad * inverts the selection.
				case Keys.A:
					for (Int32 i = 0; i < lvSelectFragment.Items.Count; i++)
						lvSelectFragment.Items[i].Selected = true;
					break;
				case Keys.D:
					for (Int32 i = 0; i < lvSelectFragment.Items.Count; i++)
						lvSelectFragment.Items[i].Selected = false;
					break;
				case Keys.Multiply:
					for (Int32 i = 0; i < lvSelectFragment.Items.Count; i++)
					{
						lvSelectFragment.Items[i].Selected = !lvSelectFragment.Items[i].Selected;
					}
					break;
				case Keys.Escape:
					DialogResult = DialogResult.Cancel;
					break;
				case Keys.Enter:
					if (lvSelectFragment.SelectedItems.Count == 0)
					{
						MessageBox.Show(Properties.Resources.selFragmentMustBeChoised);
						return;
					}

					DialogResult = DialogResult.OK;
					break;
			}
		}
		#endregion

		#region методы
		/// <summary>
		/// Kept between calls, so the selection survives the dialog closing until the next execute
		/// clears the list.
		/// </summary>
		private static SelectFragment selectFragment;
		public SelectFragment()
		{
			InitializeComponent();
		}

		public static ErrCodes execute()
		{
			if (CReportPrm.HasFragments)
			{
				if (selectFragment == null)
					selectFragment = new SelectFragment();
				selectFragment.Text = CReportPrm.FragmentName;
				selectFragment.lvSelectFragment.Items.Clear();

				var td = new CTagDsc();
				using (var br = new BinaryReader(new FileStream(CPrm.TagFileName, FileMode.Open), Print.Encoding))
				{
					// Reads records until ReadTag returns anything other than E_SUCCESS; only
					// FRAGMENT records add names, duplicates included.
					while (td.ReadTag(br) == ErrCodes.E_SUCCESS)
					{
						if (td.Tag == TagTypes.FRAGMENT)
							selectFragment.lvSelectFragment.Items.Add(td.FragmentName);
					}
				}

				// A report flagged as having fragments but with no FRAGMENT records still returns
				// E_NOFRAGMENT.
				if (selectFragment.lvSelectFragment.Items.Count == 0)
				{
					MessageBox.Show(Properties.Resources.selFragmentNotFound);
					return ErrCodes.E_NOFRAGMENT;
				}

				if (selectFragment.ShowDialog() != DialogResult.OK)
					return ErrCodes.E_CANCEL;

				return ErrCodes.E_SUCCESS;
			}
			MessageBox.Show(Properties.Resources.selReportHasNoFragments);
			return ErrCodes.E_NOFRAGMENT;
		}

		public static String[] selectedFragments()
		{
			// Empty before the first execute; afterwards it holds the names selected when the
			// dialog last closed.
			if (selectFragment == null)
				return new String[] { };

			var fragments = new String[selectFragment.lvSelectFragment.SelectedItems.Count];
			for (Int32 i = 0; i < selectFragment.lvSelectFragment.SelectedItems.Count; i++)
				fragments[i] = selectFragment.lvSelectFragment.SelectedItems[i].Text;

			return fragments;
		}
		#endregion
	}
}
