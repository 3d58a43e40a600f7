/*
 * Shows the staff accounts in a details list and lets the operator add, delete and edit them
 * through a UserDialog. The constructor builds the controls and enables adding and deleting only
 * when the current user's role is uarmADMIN. LoadPage fills the list from uarmUsr.GetUsers. The
 * three buttons share one click handler, and a double-click on a row also opens editing. Changes
 * are saved through uarmUsr and logged, and the list is then refreshed; when the store reports a
 * failure, the page shows an error and exits the application.
 */
namespace uarm.Admin {

using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Tools;
using obveza.Tools.UserTools;
using obveza.Logs;
using uarm.Usr;

public class UserCfgPage : ConfigPage {
	private System.Windows.Forms.Button bEdit;
	private System.Windows.Forms.Button bDel;
	private System.Windows.Forms.Button bAdd;
	private System.Windows.Forms.ImageList imageListToolbar;
	private System.Windows.Forms.ColumnHeader chImage;
	private System.Windows.Forms.ColumnHeader chName;
	private System.Windows.Forms.ColumnHeader chFullName;
	private System.Windows.Forms.ColumnHeader chRole;
	private System.Windows.Forms.ListView lvUsers;
	private System.Windows.Forms.ToolTip toolTip;
	private System.ComponentModel.IContainer components;

	// Data
	private bool isAdmin;

	// Life
	protected override void Dispose(bool disposing) {
		if (disposing) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserCfgPage));
		this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
		this.lvUsers = new System.Windows.Forms.ListView();
		this.chImage = new System.Windows.Forms.ColumnHeader();
		this.chName = new System.Windows.Forms.ColumnHeader();
		this.chFullName = new System.Windows.Forms.ColumnHeader();
		this.chRole = new System.Windows.Forms.ColumnHeader();
		this.bEdit = new System.Windows.Forms.Button();
		this.bDel = new System.Windows.Forms.Button();
		this.bAdd = new System.Windows.Forms.Button();
		this.toolTip = new System.Windows.Forms.ToolTip(this.components);
		this.SuspendLayout();
		// 
		// imageListToolbar
		// 
		for (int i = 0; i < 3; i++) this.imageListToolbar.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок ролей
		this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
		this.imageListToolbar.Images.SetKeyName(0, "");
		this.imageListToolbar.Images.SetKeyName(1, "");
		this.imageListToolbar.Images.SetKeyName(2, "");
		// 
		// lvUsers
		// 
		this.lvUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this.lvUsers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.lvUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chImage,
            this.chName,
            this.chFullName,
            this.chRole});
		this.lvUsers.FullRowSelect = true;
		this.lvUsers.GridLines = true;
		this.lvUsers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
		this.lvUsers.HideSelection = false;
		this.lvUsers.LabelWrap = false;
		this.lvUsers.Location = new System.Drawing.Point(10, 50);
		this.lvUsers.MultiSelect = false;
		this.lvUsers.Name = "lvUsers";
		this.lvUsers.Size = new System.Drawing.Size(480, 241);
		this.lvUsers.TabIndex = 3;
		this.lvUsers.Tag = "User_default";
		this.lvUsers.UseCompatibleStateImageBehavior = false;
		this.lvUsers.View = System.Windows.Forms.View.Details;
		this.lvUsers.DoubleClick += new System.EventHandler(this.lvUsers_DoubleClick);
		// 
		// chImage
		// 
		this.chImage.Text = "";
		this.chImage.Width = 20;
		// 
		// chName
		// 
		this.chName.Text = "Учетная запись";
		this.chName.Width = 120;
		// 
		// chFullName
		// 
		this.chFullName.Text = "ФИО";
		this.chFullName.Width = 198;
		// 
		// chRole
		// 
		this.chRole.Text = "Роль";
		this.chRole.Width = 176;
		// 
		// bEdit
		// 
		this.bEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.bEdit.Image = global::uarm.Admin.Properties.Resources.edit;
		this.bEdit.Location = new System.Drawing.Point(90, 10);
		this.bEdit.Name = "bEdit";
		this.bEdit.Size = new System.Drawing.Size(35, 30);
		this.bEdit.TabIndex = 2;
		this.toolTip.SetToolTip(this.bEdit, "Изменить данные представителя персонала");
		this.bEdit.UseVisualStyleBackColor = true;
		this.bEdit.Click += new System.EventHandler(this.b_Click);
		// 
		// bDel
		// 
		this.bDel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.bDel.Image = global::uarm.Admin.Properties.Resources.minus;
		this.bDel.Location = new System.Drawing.Point(50, 10);
		this.bDel.Name = "bDel";
		this.bDel.Size = new System.Drawing.Size(35, 30);
		this.bDel.TabIndex = 1;
		this.toolTip.SetToolTip(this.bDel, "Удалить представителя персонала");
		this.bDel.UseVisualStyleBackColor = true;
		this.bDel.Click += new System.EventHandler(this.b_Click);
		// 
		// bAdd
		// 
		this.bAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.bAdd.Image = global::uarm.Admin.Properties.Resources.plus;
		this.bAdd.Location = new System.Drawing.Point(10, 10);
		this.bAdd.Name = "bAdd";
		this.bAdd.Size = new System.Drawing.Size(35, 30);
		this.bAdd.TabIndex = 0;
		this.toolTip.SetToolTip(this.bAdd, "Добавить представителя персонала");
		this.bAdd.UseVisualStyleBackColor = true;
		this.bAdd.Click += new System.EventHandler(this.b_Click);
		// 
		// toolTip
		// 
		this.toolTip.AutoPopDelay = 15000;
		this.toolTip.InitialDelay = 500;
		this.toolTip.ReshowDelay = 100;
		// 
		// UserCfgPage
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		this.Controls.Add(this.bEdit);
		this.Controls.Add(this.bDel);
		this.Controls.Add(this.bAdd);
		this.Controls.Add(this.lvUsers);
		this.MinimumSize = new System.Drawing.Size(500, 300);
		this.Name = "UserCfgPage";
		this.Size = new System.Drawing.Size(500, 300);
		this.Tag = "User_default";
		this.ResumeLayout(false);

	}
	#endregion

	// Life
	public UserCfgPage() {
		InitializeComponent();
		// The role is read once, at construction, so later role changes do not affect this page
		// until it is rebuilt.
		this.isAdmin = uarmUsr.Role == UserRole.uarmADMIN;
		// bEdit stays enabled for every role, so non-admins can still open the edit dialog.
		bAdd.Enabled = bDel.Enabled = isAdmin;
		this.AdaptFontSize();
	}

	private void RefreshList() {
		lvUsers.BeginUpdate();
		lvUsers.Items.Clear();

		UserInfo[] users = uarmUsr.GetUsers();
		if (users != null) {
			foreach (UserInfo ui in users) {
				// The first, null cell sits under the image column, and cell 1 holds the account
				// name that GetSelectedUserName reads back. The list has only four columns, so the
				// two date cells are stored but not shown.
				ListViewItem item = new ListViewItem(new string[] {
                    null,
                    ui.UserName,
					ui.FullName,
					UserTools.GetUserRoleName(ui.Role),
					ui.LastAccess.ToString("dd.MM.yyyy HH:mm:ss"),
					ui.LastChange.ToString("dd.MM.yyyy HH:mm:ss")
				});
				// The role's numeric value is used directly as an index into the image list, which
				// holds three images.
				item.ImageIndex = (int)ui.Role;
				lvUsers.Items.Add(item);
			}
		}
		lvUsers.EndUpdate();
	}

	/// <summary>
	/// A single handler serves all three buttons and picks the action by comparing the sender with
	/// each button.
	/// </summary>
	private void b_Click(object sender, System.EventArgs e) {
		if (sender == bAdd) {
			AddUser();
		} else if (sender == bDel) {
			DelUser();
		} else if (sender == bEdit) {
			EditUser();
		}
	}

	private void lvUsers_DoubleClick(object sender, System.EventArgs e) {
		EditUser();
	}

	private void AddUser() {
		// The default role depends on who already exists: when no AIB account is present, the new
		// user is offered uarmAIB; otherwise the default is uarmOPER.
		UserDialog ud = new UserDialog(false, "Добавление");
		if (IsAIBPresent()) {
			ud.UI.Role = UserRole.uarmOPER;
		} else {
			ud.UI.Role = UserRole.uarmAIB;
		}

		// A fresh UserInfo replaces the dialog's one, so only the chosen role carries over into
		// the empty form.
		UserInfo tmp_ui = new UserInfo();
		tmp_ui.Role = ud.UI.Role;
		ud.UI = tmp_ui;
		if (ud.ShowDialog() != DialogResult.OK) return;

		tmp_ui = ud.UI;
		// The result code selects the outcome. 0 means an integrity error and closes the
		// application. 1 refreshes the list and logs the addition. 2, an existing name, is only
		// logged, with no refresh. 3, an empty name, shows a message.
		switch (uarmUsr.AddUser(tmp_ui, true)) {
		case 0: // UZ integrity error
			MessageBox.Show("Нарушение целостности УЗП.\r\nДобавление невозможно.\r\nЗавершение работы АРМ.",
				"Редактирование", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Application.Exit();
			break;
		case 1:
			RefreshList();
			ObvezaLog.PrintArgs(LogMsgTypes.Information, "Добавление персонала", "Представитель персонала '{0}' добавлен успешно", tmp_ui.UserName);
			break;
		case 2:
			ObvezaLog.PrintArgs(LogMsgTypes.Information, "Добавление персонала", "Представитель персонала '{0}' уже есть в списке", tmp_ui.UserName);
			break;
		case 3:
			MessageBox.Show("Не заполнено имя УЗП. Невозможно добавить пользователя",
				"Добавление персонала", MessageBoxButtons.OK, MessageBoxIcon.Error);
			break;
		}
	}

	private void DelUser() {
		string userName = GetSelectedUserName();
		if (userName == null) return;

		// The comparison ignores case, so the signed-in user cannot delete their own account under
		// any spelling.
		if (userName.ToUpper() == uarmUsr.UserName.ToUpper()) {
			MessageBox.Show("Удаление персонала невозможно.",
				"Удаление персонала", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return;
		}

		UserInfo ui = uarmUsr.GetUser(userName);
		// Only accounts with the uarmOPER role pass this check; any other role stops the deletion
		// here.
		if (ui.Role != UserRole.uarmOPER) {
			MessageBox.Show("Удаление персонала с назначенной ролью невозможно.",
				"Удаление персонала", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return;
		}

		if (ui.Role == UserRole.uarmAIB) {
			int cnt = 0;
			UserInfo[] ud_all = uarmUsr.GetUsers(false);
			foreach (UserInfo itr in ud_all) {
				if (itr.Role == UserRole.uarmAIB && itr.UserName.ToUpper() != ui.UserName.ToUpper()) {
					cnt += 1;
					break;
				}
			}
			if (cnt == 0) {
				MessageBox.Show("Удаление единственного АИБ невозможно.",
					"Удаление персонала", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}

		// Deletion happens only after a Yes answer. A false result from DelUser is treated as an
		// integrity failure and ends the application.
		if (MessageBox.Show("Вы действительно желаете удалить из списка представителя персонала " + userName + "?",
			"Удаление персонала", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
			if (!uarmUsr.DelUser(userName)) {
				MessageBox.Show("Нарушение целостности УЗП.\r\nУдаление невозможно.\r\nЗавершение работы АРМ.",
					"Редактирование", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
				return;
			}
			ObvezaLog.PrintArgs(LogMsgTypes.Information, "Удаление персонала", "Представитель персонала '{0}' удалён из списка", userName);
			RefreshList();
		}
	}

	private void EditUser() {
		string userName = GetSelectedUserName();
		if (userName == null) return;

		UserDialog ud = new UserDialog(true, "Редактирование");
		ud.UI = uarmUsr.GetUser(userName, false);

		// An AIB account cannot edit its own record; the name comparison ignores case.
		if (ud.UI.Role == UserRole.uarmAIB && userName.ToUpper() == uarmUsr.UserName.ToUpper()) {
			MessageBox.Show("Редактирование невозможно.",
				"Редактирование", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return;
		}

		if (ud.ShowDialog(this) == DialogResult.OK) {
			if (!uarmUsr.UpdUser(ud.UI)) {
				MessageBox.Show("Нарушение целостности УЗП.\r\nРедактирование невозможно.\r\nЗавершение работы АРМ.",
					"Редактирование", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
				return;
			}
			// The log entry depends on the page's mode. Admins record a full-name change from
			// OldFullName, and other users record a role change from OldRole.
			if (isAdmin) {
				ObvezaLog.PrintArgs(LogMsgTypes.Information, "Изменение данных персонала",
					"Представитель персонала '{0}': полное имя - <{1}> замено на <{2}>",
					ud.UI.UserName, ud.OldFullName, ud.UI.FullName);
			} else {
				ObvezaLog.PrintArgs(LogMsgTypes.Information, "Изменение данных персонала",
					"Представитель персонала '{0}': роль - <{1}> заменена на <{2}>",
					ud.UI.UserName, ud.OldRole, UserTools.GetUserRoleName(ud.UI.Role));
			}
			RefreshList();
		}
	}

	private string GetSelectedUserName() {
		string name = null;

		// Returns null unless exactly one row is selected, so every caller treats null as "nothing
		// to do".
		if (lvUsers.SelectedItems != null && lvUsers.SelectedItems.Count == 1) {
			name = lvUsers.Items[lvUsers.SelectedItems[0].Index].SubItems[1].Text;
		}

		return name;
	}

	/// <summary>
	/// Scans the current user list for any uarmAIB account; a null list counts as no AIB.
	/// </summary>
	public static bool IsAIBPresent() {
		UserInfo[] users = uarmUsr.GetUsers();
		if (users != null) {
			foreach (UserInfo ui in users) {
				if (ui.Role == UserRole.uarmAIB) {
					return true;
				}
			}
		}
		return false;
	}

	// ConfigPage
	public override bool LoadPage() {
		// Loading always rebuilds the list and reports success.
		this.RefreshList();
		return true;
	}

	public override string PageName {
        get {
            return "Список персонала";
        }
    }

    public override string labelText {
        get {
            return "Персонал";
        }
    }

} // UserCfgPage
}
