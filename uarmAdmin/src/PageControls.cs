using System;
using System.Drawing;
using System.Windows.Forms;

namespace uarm.Admin
{
	/// <summary>
	/// Builds the rows of the pages and dialogs that have no designer file: a label at the left
	/// edge of the parent and the box at column x, one row per call.
	/// </summary>
	internal static class PageControls
	{
		internal static Label AddLabel(Control parent, string text, int y)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Location = new Point(12, y + 3);
			label.Text = text;
			parent.Controls.Add(label);
			return label;
		}

		internal static TextBox AddText(Control parent, string label, int x, int y, int width, int maxLength = 32767)
		{
			AddLabel(parent, label, y);
			TextBox tb = new TextBox();
			tb.BorderStyle = BorderStyle.FixedSingle;
			tb.Location = new Point(x, y);
			tb.Size = new Size(width, 24);
			tb.MaxLength = maxLength;
			parent.Controls.Add(tb);
			return tb;
		}

		internal static NumericUpDown AddNumber(Control parent, string label, int x, int y, int min, int max)
		{
			AddLabel(parent, label, y);
			NumericUpDown nud = new NumericUpDown();
			nud.BorderStyle = BorderStyle.FixedSingle;
			nud.Location = new Point(x, y);
			nud.Size = new Size(80, 24);
			nud.Minimum = min;
			nud.Maximum = max;
			parent.Controls.Add(nud);
			return nud;
		}

		/// <summary>
		/// A drop-down list: the text can only be one of the items.
		/// </summary>
		internal static ComboBox AddCombo(Control parent, string label, int x, int y, int width, params object[] items)
		{
			AddLabel(parent, label, y);
			ComboBox cb = new ComboBox();
			cb.DropDownStyle = ComboBoxStyle.DropDownList;
			cb.FlatStyle = FlatStyle.Flat;
			cb.Location = new Point(x, y);
			cb.Size = new Size(width, 24);
			cb.Items.AddRange(items);
			parent.Controls.Add(cb);
			return cb;
		}

		internal static CheckBox AddCheck(Control parent, string text, int x, int y)
		{
			CheckBox cb = new CheckBox();
			cb.AutoSize = true;
			cb.FlatStyle = FlatStyle.Flat;
			cb.Location = new Point(x, y);
			cb.Text = text;
			parent.Controls.Add(cb);
			return cb;
		}

		internal static GroupBox AddGroup(Control parent, string text, int x, int y, int width, int height)
		{
			GroupBox gb = new GroupBox();
			gb.BackColor = SystemColors.ControlLight;
			gb.Location = new Point(x, y);
			gb.Size = new Size(width, height);
			gb.Text = text;
			parent.Controls.Add(gb);
			return gb;
		}

		internal static Button AddButton(Control parent, string text, int x, int y, int width, EventHandler click)
		{
			Button b = new Button();
			b.FlatStyle = FlatStyle.Flat;
			b.Location = new Point(x, y);
			b.Size = new Size(width, 28);
			b.Text = text;
			b.UseVisualStyleBackColor = true;
			b.Click += click;
			parent.Controls.Add(b);
			return b;
		}

		/// <summary>
		/// The dialog's "Сохранить" (OK) and "Отмена" buttons at (x, y), anchored to the bottom
		/// right, and the look the dialogs share.
		/// </summary>
		internal static void SetupDialog(Form dialog, int x, int y, EventHandler ok)
		{
			Button bOK = AddButton(dialog, "Сохранить", x, y, 100, ok);
			bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Button bCancel = AddButton(dialog, "Отмена", x + 106, y, 100, null);
			bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			bCancel.DialogResult = DialogResult.Cancel;

			dialog.AcceptButton = bOK;
			dialog.CancelButton = bCancel;
			dialog.AutoScaleMode = AutoScaleMode.None;
			dialog.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			dialog.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			dialog.ShowInTaskbar = false;
			dialog.StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// The values of every box under root, in control order. A page keeps the string it had
		/// when loaded and reports changes when the string differs.
		/// </summary>
		internal static string State(Control root)
		{
			string state = "";
			foreach (Control c in root.Controls)
			{
				if (c is CheckBox)
					state += ((CheckBox)c).Checked + "\n";
				else if (c is TextBox || c is ComboBox || c is NumericUpDown)
					state += c.Text + "\n";
				state += State(c);
			}
			return state;
		}
	}
}
