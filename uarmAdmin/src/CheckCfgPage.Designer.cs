namespace uarm.Admin
{
    using System;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using System.ComponentModel;
    using System.Drawing;

    partial class CheckCfgPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;   
        private System.Windows.Forms.GroupBox gbFromClient;
        private System.Windows.Forms.CheckBox cbMonitor1;
        private System.Windows.Forms.CheckBox cbCheckSign1;
        private System.Windows.Forms.CheckBox cbValidate1;
        private System.Windows.Forms.GroupBox gbToClient;
        private System.Windows.Forms.CheckBox cbMonitor2;
        private System.Windows.Forms.CheckBox cbCheckSign2;
        private System.Windows.Forms.CheckBox cbValidate2;
        private System.Windows.Forms.TextBox tbFullName;
        private System.Windows.Forms.CheckBox cbActive;
        private System.Windows.Forms.Button bEdit;
        private System.Windows.Forms.Button bDel;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.ListView lvUIS;
        private System.Windows.Forms.ColumnHeader chUIS;
        private System.Windows.Forms.ColumnHeader chTo;
        private System.Windows.Forms.ColumnHeader chOID;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ErrorProvider ep1;
        private System.Windows.Forms.CheckBox cbCheckMode1;
        private System.Windows.Forms.CheckBox cbCheckMode2;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbFromClient = new System.Windows.Forms.GroupBox();
            this.cbCheckMode1 = new System.Windows.Forms.CheckBox();
            this.cbMonitor1 = new System.Windows.Forms.CheckBox();
            this.cbCheckSign1 = new System.Windows.Forms.CheckBox();
            this.cbValidate1 = new System.Windows.Forms.CheckBox();
            this.gbToClient = new System.Windows.Forms.GroupBox();
            this.cbCheckMode2 = new System.Windows.Forms.CheckBox();
            this.cbTransmitKvit = new System.Windows.Forms.CheckBox();
            this.cbMonitor2 = new System.Windows.Forms.CheckBox();
            this.cbCheckSign2 = new System.Windows.Forms.CheckBox();
            this.cbValidate2 = new System.Windows.Forms.CheckBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tbFullName = new System.Windows.Forms.TextBox();
            this.cbActive = new System.Windows.Forms.CheckBox();
            this.bEdit = new System.Windows.Forms.Button();
            this.bDel = new System.Windows.Forms.Button();
            this.bAdd = new System.Windows.Forms.Button();
            this.lvUIS = new System.Windows.Forms.ListView();
            this.chUIS = new System.Windows.Forms.ColumnHeader();
            this.chTo = new System.Windows.Forms.ColumnHeader();
            this.chOID = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ep1 = new System.Windows.Forms.ErrorProvider(this.components);
            System.Windows.Forms.Label lName;
            System.Windows.Forms.Label label1;
            this.gbFromClient.SuspendLayout();
            this.gbToClient.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ep1)).BeginInit();
            this.SuspendLayout();
            // 
            // lName
            // 
            lName = new System.Windows.Forms.Label();
            lName.AutoSize = true;
            lName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            lName.Location = new System.Drawing.Point(10, 18);
            lName.Name = "lName";
            lName.Size = new System.Drawing.Size(38, 18);
            lName.TabIndex = 6;
            lName.Text = "Имя";
            // 
            // label1
            // 
            label1 = new System.Windows.Forms.Label();
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            label1.Location = new System.Drawing.Point(10, 43);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(76, 18);
            label1.TabIndex = 8;
            label1.Text = "Описание";
            // 
            // gbFromClient
            // 
            this.gbFromClient.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gbFromClient.Controls.Add(this.cbCheckMode1);
            this.gbFromClient.Controls.Add(this.cbMonitor1);
            this.gbFromClient.Controls.Add(this.cbCheckSign1);
            this.gbFromClient.Controls.Add(this.cbValidate1);
            this.gbFromClient.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.gbFromClient.Location = new System.Drawing.Point(5, 110);
            this.gbFromClient.Name = "gbFromClient";
            this.gbFromClient.Size = new System.Drawing.Size(255, 130);
            this.gbFromClient.TabIndex = 3;
            this.gbFromClient.TabStop = false;
            this.gbFromClient.Text = "Исходящие от АС клиента";
            // 
            // cbCheckMode1
            // 
            this.cbCheckMode1.AutoSize = true;
            this.cbCheckMode1.Checked = true;
            this.cbCheckMode1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCheckMode1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbCheckMode1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbCheckMode1.Location = new System.Drawing.Point(25, 75);
            this.cbCheckMode1.Name = "cbCheckMode1";
            this.cbCheckMode1.Size = new System.Drawing.Size(217, 22);
            this.cbCheckMode1.TabIndex = 2;
            this.cbCheckMode1.Text = "Проверять вариант защиты";
            this.cbCheckMode1.UseVisualStyleBackColor = true;
            this.cbMonitor1.AutoSize = true;
            this.cbMonitor1.Checked = true;
            this.cbMonitor1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbMonitor1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbMonitor1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbMonitor1.Location = new System.Drawing.Point(10, 100);
            this.cbMonitor1.Name = "cbMonitor1";
            this.cbMonitor1.Size = new System.Drawing.Size(161, 22);
            this.cbMonitor1.TabIndex = 3;
            this.cbMonitor1.Text = "Протоколирование";
            this.cbMonitor1.UseVisualStyleBackColor = true;
            this.cbMonitor1.Visible = false;
            // 
            // cbCheckSign1
            // 
            this.cbCheckSign1.AutoSize = true;
            this.cbCheckSign1.Checked = true;
            this.cbCheckSign1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCheckSign1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbCheckSign1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbCheckSign1.Location = new System.Drawing.Point(10, 50);
            this.cbCheckSign1.Name = "cbCheckSign1";
            this.cbCheckSign1.Size = new System.Drawing.Size(141, 22);
            this.cbCheckSign1.TabIndex = 1;
            this.cbCheckSign1.Text = "Проверка ЗК/КА";
            this.toolTip.SetToolTip(this.cbCheckSign1, "Проверять ЗК/КА на ЭС от клиента");
            this.cbCheckSign1.UseVisualStyleBackColor = true;
            this.cbCheckSign1.CheckedChanged += new System.EventHandler(this.cbCheckSign1_CheckedChanged);
            // 
            // cbValidate1
            // 
            this.cbValidate1.AutoSize = true;
            this.cbValidate1.Checked = true;
            this.cbValidate1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbValidate1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbValidate1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbValidate1.Location = new System.Drawing.Point(10, 25);
            this.cbValidate1.Name = "cbValidate1";
            this.cbValidate1.Size = new System.Drawing.Size(102, 22);
            this.cbValidate1.TabIndex = 0;
            this.cbValidate1.Text = "Валидация";
            this.toolTip.SetToolTip(this.cbValidate1, "Валидировать ЭС от клиента");
            this.cbValidate1.UseVisualStyleBackColor = true;
            // 
            // gbToClient
            // 
            this.gbToClient.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gbToClient.Controls.Add(this.cbCheckMode2);
            this.gbToClient.Controls.Add(this.cbTransmitKvit);
            this.gbToClient.Controls.Add(this.cbMonitor2);
            this.gbToClient.Controls.Add(this.cbCheckSign2);
            this.gbToClient.Controls.Add(this.cbValidate2);
            this.gbToClient.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.gbToClient.Location = new System.Drawing.Point(265, 110);
            this.gbToClient.Name = "gbToClient";
            this.gbToClient.Size = new System.Drawing.Size(255, 130);
            this.gbToClient.TabIndex = 4;
            this.gbToClient.TabStop = false;
            this.gbToClient.Text = "Входящие для АС клиента";
            // 
            // cbCheckMode2
            // 
            this.cbCheckMode2.AutoSize = true;
            this.cbCheckMode2.Checked = true;
            this.cbCheckMode2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCheckMode2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbCheckMode2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbCheckMode2.Location = new System.Drawing.Point(22, 75);
            this.cbCheckMode2.Name = "cbCheckMode2";
            this.cbCheckMode2.Size = new System.Drawing.Size(217, 22);
            this.cbCheckMode2.TabIndex = 2;
            this.cbCheckMode2.Text = "Проверять вариант защиты";
            this.cbCheckMode2.UseVisualStyleBackColor = true;
            // 
            // cbTransmitKvit
            // 
            this.cbTransmitKvit.AutoSize = true;
            this.cbTransmitKvit.Checked = true;
            this.cbTransmitKvit.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbTransmitKvit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbTransmitKvit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbTransmitKvit.Location = new System.Drawing.Point(10, 100);
            this.cbTransmitKvit.Name = "cbTransmitKvit";
            this.cbTransmitKvit.Size = new System.Drawing.Size(184, 22);
            this.cbTransmitKvit.TabIndex = 3;
            this.cbTransmitKvit.Text = "Передавать квитанции";
            this.toolTip.SetToolTip(this.cbTransmitKvit, "Передавать транспортные квитанции на вход АС клиента");
            this.cbTransmitKvit.UseVisualStyleBackColor = true;
            this.cbMonitor2.AutoSize = true;
            this.cbMonitor2.Checked = true;
            this.cbMonitor2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbMonitor2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbMonitor2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbMonitor2.Location = new System.Drawing.Point(40, 75);
            this.cbMonitor2.Name = "cbMonitor2";
            this.cbMonitor2.Size = new System.Drawing.Size(161, 22);
            this.cbMonitor2.TabIndex = 2;
            this.cbMonitor2.Text = "Протоколирование";
            this.cbMonitor2.UseVisualStyleBackColor = true;
            this.cbMonitor2.Visible = false;
            // 
            // cbCheckSign2
            // 
            this.cbCheckSign2.AutoSize = true;
            this.cbCheckSign2.Checked = true;
            this.cbCheckSign2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCheckSign2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbCheckSign2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbCheckSign2.Location = new System.Drawing.Point(10, 50);
            this.cbCheckSign2.Name = "cbCheckSign2";
            this.cbCheckSign2.Size = new System.Drawing.Size(141, 22);
            this.cbCheckSign2.TabIndex = 1;
            this.cbCheckSign2.Text = "Проверка ЗК/КА";
            this.toolTip.SetToolTip(this.cbCheckSign2, "Проверять ЗК/КА на ЭС из ЦОИ");
            this.cbCheckSign2.UseVisualStyleBackColor = true;
            this.cbCheckSign2.CheckedChanged += new System.EventHandler(this.cbCheckSign1_CheckedChanged);
            // 
            // cbValidate2
            // 
            this.cbValidate2.AutoSize = true;
            this.cbValidate2.Checked = true;
            this.cbValidate2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbValidate2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbValidate2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbValidate2.Location = new System.Drawing.Point(10, 25);
            this.cbValidate2.Name = "cbValidate2";
            this.cbValidate2.Size = new System.Drawing.Size(102, 22);
            this.cbValidate2.TabIndex = 0;
            this.cbValidate2.Text = "Валидация";
            this.toolTip.SetToolTip(this.cbValidate2, "Валидировать ЭС из ЦОИ");
            this.cbValidate2.UseVisualStyleBackColor = true;
            // 
            // tbName
            // 
            this.tbName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbName.Location = new System.Drawing.Point(95, 15);
            this.tbName.MaxLength = 6;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(110, 22);
            this.tbName.TabIndex = 0;
            this.tbName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbName_KeyPress);
            this.tbName.Leave += new System.EventHandler(this.tbName_Leave);
            // 
            // tbFullName
            // 
            this.tbFullName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFullName.Location = new System.Drawing.Point(95, 40);
            this.tbFullName.MaxLength = 25;
            this.tbFullName.Name = "tbFullName";
            this.tbFullName.Size = new System.Drawing.Size(315, 22);
            this.tbFullName.TabIndex = 1;
            // 
            // cbActive
            // 
            this.cbActive.AutoSize = true;
            this.cbActive.Checked = true;
            this.cbActive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbActive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbActive.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbActive.Location = new System.Drawing.Point(15, 70);
            this.cbActive.Name = "cbActive";
            this.cbActive.Size = new System.Drawing.Size(153, 22);
            this.cbActive.TabIndex = 2;
            this.cbActive.Text = "Разрешить запуск";
            this.cbActive.UseVisualStyleBackColor = true;
            // 
            // bEdit
            // 
            this.bEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bEdit.Image = global::uarm.Admin.Properties.Resources.edit;
            this.bEdit.Location = new System.Drawing.Point(90, 260);
            this.bEdit.Name = "bEdit";
            this.bEdit.Size = new System.Drawing.Size(35, 30);
            this.bEdit.TabIndex = 7;
            this.toolTip.SetToolTip(this.bEdit, "Редактировать (Enter)");
            this.bEdit.UseVisualStyleBackColor = true;
            this.bEdit.Click += new System.EventHandler(this.b_Click);
            // 
            // bDel
            // 
            this.bDel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bDel.Image = global::uarm.Admin.Properties.Resources.minus;
            this.bDel.Location = new System.Drawing.Point(50, 260);
            this.bDel.Name = "bDel";
            this.bDel.Size = new System.Drawing.Size(35, 30);
            this.bDel.TabIndex = 6;
            this.toolTip.SetToolTip(this.bDel, "Удалить (-)");
            this.bDel.UseVisualStyleBackColor = true;
            this.bDel.Click += new System.EventHandler(this.b_Click);
            // 
            // bAdd
            // 
            this.bAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bAdd.Image = global::uarm.Admin.Properties.Resources.plus;
            this.bAdd.Location = new System.Drawing.Point(10, 260);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(35, 30);
            this.bAdd.TabIndex = 5;
            this.toolTip.SetToolTip(this.bAdd, "Добавить (+)");
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.b_Click);
            // 
            // lvUIS
            // 
            this.lvUIS.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvUIS.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chUIS,
            this.chTo,
            this.chOID});
            this.lvUIS.FullRowSelect = true;
            this.lvUIS.GridLines = true;
            this.lvUIS.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvUIS.HideSelection = false;
            this.lvUIS.Location = new System.Drawing.Point(10, 295);
            this.lvUIS.MultiSelect = false;
            this.lvUIS.Name = "lvUIS";
            this.lvUIS.Size = new System.Drawing.Size(508, 91);
            this.lvUIS.TabIndex = 8;
            this.lvUIS.UseCompatibleStateImageBehavior = false;
            this.lvUIS.View = System.Windows.Forms.View.Details;
            this.lvUIS.DoubleClick += new System.EventHandler(this.lvUIS_DoubleClick);
            this.lvUIS.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvUIS_KeyDown);
            // 
            // chUIS
            // 
            this.chUIS.Text = "УИС (EDAuthor)";
            this.chUIS.Width = 110;
            // 
            // chTo
            // 
            this.chTo.Text = "Адрес получателя (To)";
            this.chTo.Width = 163;
            // 
            // chOID
            // 
            this.chOID.Text = "OID ключа получателя";
            this.chOID.Width = 166;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(140, 265);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(136, 18);
            this.label2.TabIndex = 13;
            this.label2.Text = "Список филиалов";
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 15000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            // 
            // ep1
            // 
            this.ep1.ContainerControl = this;
            // 
            // CheckCfgPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.bEdit);
            this.Controls.Add(this.bDel);
            this.Controls.Add(this.bAdd);
            this.Controls.Add(this.lvUIS);
            this.Controls.Add(this.cbActive);
            this.Controls.Add(this.tbFullName);
            this.Controls.Add(label1);
            this.Controls.Add(this.tbName);
            this.Controls.Add(lName);
            this.Controls.Add(this.gbToClient);
            this.Controls.Add(this.gbFromClient);
            this.MinimumSize = new System.Drawing.Size(530, 400);
            this.Name = "CheckCfgPage";
            this.Size = new System.Drawing.Size(530, 400);
            this.gbFromClient.ResumeLayout(false);
            this.gbFromClient.PerformLayout();
            this.gbToClient.ResumeLayout(false);
            this.gbToClient.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ep1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public TextBox tbName;
        private CheckBox cbTransmitKvit;
    }
}
