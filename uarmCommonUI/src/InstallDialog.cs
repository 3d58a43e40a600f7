/*
 * Collects the accounts to register at first start in a grid of account, full name and role. The
 * Users setter fills the grid from the rows handed in and locks their account and role cells. The
 * Add button appends accounts from the system's list as operators. The Users getter reads the grid
 * back and skips rows with an empty account.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using obveza.Tools;
using uarm.Usr;

namespace uarm.Common.UI
{
	/// <summary>
	/// First-start list of the personnel to register: the rows handed in (the OS user as
	/// administrator) keep their account and role; more accounts are added from the system's list
	/// and get a full name and a role.
	/// </summary>
	public class InstallDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Order matters: a role's index here is the index of its name in the combo column's items,
		/// which the constructor adds in this same order.
		/// </summary>
		private static readonly UserRole[] Roles = { UserRole.Administrator, UserRole.Administrator_IB, UserRole.Operator };

		private System.Windows.Forms.Label lInfo;
		private System.Windows.Forms.DataGridView dgvUsers;
		private System.Windows.Forms.DataGridViewTextBoxColumn colUserName;
		private System.Windows.Forms.DataGridViewTextBoxColumn colFullName;
		private System.Windows.Forms.DataGridViewComboBoxColumn colRole;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public InstallDialog()
		{
			this.InitializeComponent();
			foreach (UserRole role in Roles)
				colRole.Items.Add(uarmUsr.GetRoleName(role));
		}

		/// <summary>
		/// Rows without an account are left out.
		/// </summary>
		public UserInfo[] Users
		{
			get
			{
				List<UserInfo> users = new List<UserInfo>();
				foreach (DataGridViewRow row in dgvUsers.Rows)
				{
					// Convert.ToString turns an empty cell's null into an empty string, so Trim
					// does not fail.
					string name = Convert.ToString(row.Cells[colUserName.Index].Value).Trim();
					if (name.Length == 0)
						continue;
					UserInfo ui = new UserInfo();
					ui.UserName = name;
					ui.FullName = Convert.ToString(row.Cells[colFullName.Index].Value).Trim();
					// A role value that is not among the items gives IndexOf -1, which Math.Max
					// turns into 0, so such a row becomes Administrator.
					ui.Role = Roles[Math.Max(0, colRole.Items.IndexOf(row.Cells[colRole.Index].Value))];
					users.Add(ui);
				}
				return users.ToArray();
			}
			set
			{
				dgvUsers.Rows.Clear();
				foreach (UserInfo ui in value)
				{
					int i = AddRow(ui.UserName, ui.FullName, ui.Role);
					dgvUsers.Rows[i].Cells[colUserName.Index].ReadOnly = true;
					dgvUsers.Rows[i].Cells[colRole.Index].ReadOnly = true;
				}
			}
		}

		private int AddRow(string userName, string fullName, UserRole role)
		{
			return dgvUsers.Rows.Add(userName, fullName, uarmUsr.GetRoleName(role));
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// An empty name adds no row; otherwise the new row gets the Operator role and its
			// full-name cell takes the focus.
			string name = GetUserForm.GetSystemUserUI();
			if (name.Length > 0)
				dgvUsers.CurrentCell = dgvUsers.Rows[AddRow(name, "", UserRole.Operator)].Cells[colFullName.Index];
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lInfo = new System.Windows.Forms.Label();
			this.dgvUsers = new System.Windows.Forms.DataGridView();
			this.colUserName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colFullName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colRole = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).BeginInit();
			this.SuspendLayout();
			// 
			// lInfo
			// 
			this.lInfo.Location = new System.Drawing.Point(8, 8);
			this.lInfo.Name = "lInfo";
			this.lInfo.Size = new System.Drawing.Size(504, 36);
			this.lInfo.TabIndex = 0;
			this.lInfo.Text = "Персонал, регистрируемый в " + uarmRes.Product + ". Укажите полные имена; добавьте Администратора ИБ и операторов.";
			// 
			// dgvUsers
			// 
			this.dgvUsers.AllowUserToAddRows = false;
			this.dgvUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvUsers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colUserName,
			this.colFullName,
			this.colRole});
			this.dgvUsers.Location = new System.Drawing.Point(8, 48);
			this.dgvUsers.MultiSelect = false;
			this.dgvUsers.Name = "dgvUsers";
			this.dgvUsers.RowHeadersWidth = 24;
			this.dgvUsers.Size = new System.Drawing.Size(504, 180);
			this.dgvUsers.TabIndex = 1;
			// 
			// colUserName
			// 
			this.colUserName.HeaderText = "Учётная запись";
			this.colUserName.Name = "colUserName";
			this.colUserName.Width = 130;
			// 
			// colFullName
			// 
			this.colFullName.HeaderText = "Полное имя";
			this.colFullName.Name = "colFullName";
			this.colFullName.Width = 200;
			// 
			// colRole
			// 
			this.colRole.HeaderText = "Роль";
			this.colRole.Name = "colRole";
			this.colRole.Width = 140;
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnAdd.Location = new System.Drawing.Point(8, 236);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(100, 30);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "Добавить...";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOk.Location = new System.Drawing.Point(306, 236);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(100, 30);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "Сохранить";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(412, 236);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 30);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Отменить";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// InstallDialog
			// 
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(520, 274);
			this.Controls.Add(this.lInfo);
			this.Controls.Add(this.dgvUsers);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Icon = uarmRes.TitleIcon;
			this.MinimumSize = new System.Drawing.Size(420, 240);
			this.Name = "InstallDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Регистрация персонала";
			((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
