using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Tools;
using obveza.Tools.UserTools;
using uarm.Common.UI;
using uarm.Usr;

namespace uarm.Admin
{
	/// <summary>
	/// One staff member: the OS account (picked from the system's list, only when adding), the
	/// full name and the role. When editing, the administrator changes the full name and the
	/// security administrator the role.
	/// </summary>
	public class UserDialog : Form
	{
		private static readonly UserRole[] Roles = { UserRole.Administrator, UserRole.Administrator_IB, UserRole.Operator };

		private UserInfo ui = new UserInfo();

		internal TextBox tbUserName;
		internal TextBox tbFullName;
		internal ComboBox cbRole;
		private Button bUser;

		/// <summary>
		/// Full name before the edit (UserCfgPage logs it as the old value).
		/// </summary>
		public string OldFullName { get; private set; }

		/// <summary>
		/// Name of the role before the edit.
		/// </summary>
		public string OldRole { get; private set; }

		/// <summary>
		/// The record shown; OK writes the boxes back into it, so the account name and the other
		/// fields stay as given.
		/// </summary>
		public UserInfo UI
		{
			get { return ui; }
			set
			{
				ui = value;
				OldFullName = ui.FullName;
				OldRole = UserTools.GetUserRoleName(ui.Role);
			}
		}

		public UserDialog(bool edit, string caption)
		{
			InitializeComponent();
			Text = caption;
			bool admin = uarmUsr.Role == UserRole.Administrator;
			bUser.Enabled = !edit;
			tbFullName.Enabled = !edit || admin;
			cbRole.Enabled = !edit || !admin;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			ClientSize = new Size(392, 150);
			tbUserName = PageControls.AddText(this, "Учетная запись", 130, 10, 215);
			tbUserName.ReadOnly = true;
			bUser = PageControls.AddButton(this, "...", 350, 8, 30, bUser_Click);
			tbFullName = PageControls.AddText(this, "ФИО", 130, 40, 250, 100);
			cbRole = PageControls.AddCombo(this, "Роль", 130, 70, 250);
			foreach (UserRole role in Roles)
				cbRole.Items.Add(UserTools.GetUserRoleName(role));

			PageControls.SetupDialog(this, 174, 110, bOK_Click);
			Name = "UserDialog";
			Load += UserDialog_Load;
			ResumeLayout(false);
		}

		private void UserDialog_Load(object sender, EventArgs e)
		{
			tbUserName.Text = ui.UserName;
			tbFullName.Text = ui.FullName;
			cbRole.SelectedIndex = Array.IndexOf(Roles, ui.Role);
		}

		private void bUser_Click(object sender, EventArgs e)
		{
			string name = GetUserForm.GetSystemUserUI();
			if (name.Length > 0)
				tbUserName.Text = name;
		}

		/// <summary>
		/// A role outside the list (none chosen) is left as it was.
		/// </summary>
		internal void bOK_Click(object sender, EventArgs e)
		{
			ui.UserName = tbUserName.Text.Trim();
			ui.FullName = tbFullName.Text.Trim();
			if (cbRole.SelectedIndex >= 0)
				ui.Role = Roles[cbRole.SelectedIndex];
			DialogResult = DialogResult.OK;
		}
	}
}
