/*
 * Main administration window. The user's role decides the title, the options section (Admin or
 * Aib) and which entries ConfigView lists. The constructor builds the designer controls first,
 * then the log control, then the menu. Load restores the saved bounds and the log window state
 * from the user options. FormClosing offers to save pending page changes, then writes those
 * options back and stops the log window. Run hosts the form in the message loop.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using obveza.Logs;
using obveza.Tools;
using uarm.Cfg;
using uarm.Common.UI;
using uarm.Logs.UI;
using uarm.Usr;

namespace uarm.Admin
{
    /// <summary>
    /// Общее окно АРМ.
    /// </summary>
    public class AdminForm : Form
    {
        #region Переменные

        /// <summary>
        /// Read from uarmUsr.Role on every access. Any role other than Администратор takes the
        /// information-security branch everywhere in this form.
        /// </summary>
        private bool IsAdmin { get { return uarmUsr.Role == UserRole.Администратор; } }

        /// <summary>
        /// Имя секции пользовательских настроек, соответствующее роли пользователя.
        /// </summary>
        private readonly string SectionName = "Admin";

        /// <summary>
        /// Общесистемные логи.
        /// </summary>
        private readonly LogControl logControl;

        /// <summary>
        /// Added through AddControl, so it stays hidden and acts only through LoadPage when its
        /// menu label is clicked.
        /// </summary>
        private readonly AboutControl aboutControl = new AboutControl();

        /// <summary>
        /// Used only for the non-admin role; the admin role gets exitCfgPage instead.
        /// </summary>
        private readonly ExitControl exitControl = new ExitControl();

        #endregion

        #region Компоненты формы
        /// <summary>
        /// Необходимая переменная конструктора.
        /// </summary>
        private IContainer components;
        private ConfigView configView;
        private ExitCfgPage exitCfgPage;
        private UserCfgPage userCfgPage;
        private RksCfgPage rksCfgPage;
        private IntegrityCfgPage integrityCfgPage;
        private MainCfgPage mainCfgPage;
        private LogCfgPage logCfgPage1;
        private LogPrmCfgPage logPrmCfgPage;
        #endregion

        /// <summary>
        /// Главное окно программы.
        /// </summary>
        public AdminForm()
        {
            // The designer pages must exist before CreateControls adds them. logControl needs this
            // form, so it is created right after.
            InitializeComponent();
            logControl = new LogControl(this);
            // Replaces the designer title. This title is also the source text passed to ObvezaLog
            // below.
            Text = "ПП АРМ КБР-Н. " + (IsAdmin ? "Администратор" : "Администратор информационной безопасности");
            CreateControls();
            // A readonly field may be reassigned in the constructor. It must hold the role's
            // section before Load reads the options.
            SectionName = IsAdmin ? "Admin" : "Aib";
            ObvezaLog.Print(LogMsgTypes.Вызов, Text, "Открытие приложения");
            ApplicationIcon.Icon = Icon;
        }

        /// <summary>
        /// Запуск главного окна приложения.
        /// </summary>
        public static void Run()
        {
            // Any exception escaping the form's construction or message loop is shown by ErrorBox,
            // and Run then returns normally.
            try
            {
                Application.Run(new AdminForm());
            }
            catch (Exception ex)
            {
                ErrorBox.Show(ex);
            }
        }
        #region Create Controls
        /// <summary>
        /// Создание конфигурационных страниц.
        /// </summary>
        private void CreateControls()
        {
            // Admin menu order is mainCfgPage, userCfgPage, rksCfgPage, logPrmCfgPage, gap, log,
            // about, gap, exitCfgPage. The other role gets logCfgPage1, userCfgPage,
            // integrityCfgPage, gap, log, about, gap, exitControl.
            if (IsAdmin)
            {
                configView.AddPage(mainCfgPage, null);
            }
            else
            {
                configView.AddPage(logCfgPage1, null);
            }

            configView.AddPage(userCfgPage, null);
            if (!IsAdmin)
            {
                configView.AddPage(integrityCfgPage, null);
            }
            if (IsAdmin)
            {
                configView.AddPage(rksCfgPage, null);
                configView.AddPage(logPrmCfgPage, null);
            }

            // A null entry becomes an unclickable blank label that separates menu groups.
            configView.AddPage(null, null);
            configView.AddControl(logControl);
            configView.AddControl(aboutControl);
            configView.AddPage(null, null);
            if (IsAdmin)
            {
                configView.AddPage(exitCfgPage, null);
            }
            else
            {
                configView.AddControl(exitControl);
            }
            // Must follow every AddPage/AddControl call, because it builds the labels and clicks
            // the first one. Here the first entry is always a real page.
            configView.CreateMenu();
            configView.Dock = DockStyle.Fill;
        }
        #endregion

        #region Form
        /// <summary>
        /// Загрузка формы.
        /// </summary>
        private void AdminForm_Load(object sender, EventArgs e)
        {
            // Bounds are stored as Left,Top,Width,Height. The default string is used while the
            // section has no value.
            int[] param = UserOptions.ParseParamString(uarmUsr.Options.Get(SectionName, "FormPosition", "100,100, 500, 400"));
            // Any result other than exactly four numbers leaves the designer position and size as
            // they are.
            if (param.Length == 4)
            {
                SuspendLayout();
                Left = param[0];
                Top = param[1];
                Width = param[2];
                Height = param[3];
                ResumeLayout();
            }

            // Runs the same toggle as the menu entry when the last close recorded the log window
            // as open.
            if (uarmUsr.Options.Get(SectionName, "LogVisible", "0") == "1")
            {
                logControl.LoadPage();
            }
        }

        /// <summary>
        /// Закрытие формы.
        /// </summary>
        private void AdminForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user-initiated close with pending changes asks the question. No closes
            // without saving. Yes followed by a failed SaveChanges cancels the close, and
            // SaveChanges has already selected the failing page.
            if (e.CloseReason == CloseReason.UserClosing &&
                configView.HasChanges() &&
                MessageBox.Show(this, "Данные были изменены, сохранить изменения?", "Подтверждение", MessageBoxButtons.YesNo) ==
                DialogResult.Yes && !configView.SaveChanges())
            {
                e.Cancel = true;
                return;
            }

            // Read before LogFormRev3.Stop below, so the flag reflects whether the log window was
            // open during the session.
            uarmUsr.Options.Set(SectionName, "LogVisible", LogFormRev3.IsInited ? "1" : "0");
            ObvezaLog.Print(LogMsgTypes.Вызов, Text, "Закрытие приложения");

            // Minimized or maximized bounds are not written, so the last normal-state bounds stay
            // in the options.
            if (WindowState != FormWindowState.Minimized && WindowState != FormWindowState.Maximized)
            {
                uarmUsr.Options.Set(SectionName, "FormPosition", UserOptions.MergeParamString(new int[] { Left, Top, Width, Height }));
            }

            LogFormRev3.Stop();
        }
        #endregion

        #region Код, автоматически созданный конструктором форм Windows
        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Необходимый метод для поддержки конструктора - не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminForm));
            logCfgPage1 = new uarm.Admin.LogCfgPage();
            integrityCfgPage = new uarm.Admin.IntegrityCfgPage();
            rksCfgPage = new uarm.Admin.RksCfgPage();
            userCfgPage = new uarm.Admin.UserCfgPage();
            exitCfgPage = new uarm.Admin.ExitCfgPage();
            mainCfgPage = new uarm.Admin.MainCfgPage();
            configView = new uarm.Admin.ConfigView();
            logPrmCfgPage = new uarm.Admin.LogPrmCfgPage();
            SuspendLayout();
            // 
            // logCfgPage1
            // 
            logCfgPage1.CfgSection = null;
            logCfgPage1.Location = new System.Drawing.Point(515, 355);
            logCfgPage1.Name = "logCfgPage1";
            logCfgPage1.Size = new System.Drawing.Size(675, 452);
            logCfgPage1.TabIndex = 9;
            logCfgPage1.Visible = false;
            // 
            // integrityCfgPage
            // 
            integrityCfgPage.CfgSection = null;
            integrityCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte)(204)));
            integrityCfgPage.Location = new System.Drawing.Point(445, 325);
            integrityCfgPage.MinimumSize = new System.Drawing.Size(500, 300);
            integrityCfgPage.Name = "integrityCfgPage";
            integrityCfgPage.Size = new System.Drawing.Size(500, 300);
            integrityCfgPage.TabIndex = 7;
            integrityCfgPage.Visible = false;
            // 
            // rksCfgPage
            // 
            rksCfgPage.CfgSection = null;
            rksCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte)(204)));
            rksCfgPage.Location = new System.Drawing.Point(385, 250);
            rksCfgPage.MinimumSize = new System.Drawing.Size(795, 421);
            rksCfgPage.Name = "rksCfgPage";
            rksCfgPage.Size = new System.Drawing.Size(795, 421);
            rksCfgPage.TabIndex = 6;
            rksCfgPage.Visible = false;
            // 
            // userCfgPage
            // 
            userCfgPage.AutoScroll = true;
            userCfgPage.CfgSection = null;
            userCfgPage.Location = new System.Drawing.Point(340, 180);
            userCfgPage.MinimumSize = new System.Drawing.Size(500, 300);
            userCfgPage.Name = "userCfgPage";
            userCfgPage.Size = new System.Drawing.Size(500, 335);
            userCfgPage.TabIndex = 5;
            userCfgPage.Tag = "User_default";
            userCfgPage.Visible = false;
            // 
            // exitCfgPage
            // 
            exitCfgPage.CfgSection = null;
            exitCfgPage.Location = new System.Drawing.Point(275, 125);
            exitCfgPage.MinimumSize = new System.Drawing.Size(500, 300);
            exitCfgPage.Name = "exitCfgPage";
            exitCfgPage.Size = new System.Drawing.Size(500, 345);
            exitCfgPage.TabIndex = 1;
            exitCfgPage.Visible = false;
            // 
            // mainCfgPage
            // 
            mainCfgPage.CfgSection = null;
            mainCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte)(204)));
            mainCfgPage.Location = new System.Drawing.Point(215, 75);
            mainCfgPage.MinimumSize = new System.Drawing.Size(500, 200);
            mainCfgPage.Name = "mainCfgPage";
            mainCfgPage.Size = new System.Drawing.Size(580, 345);
            mainCfgPage.TabIndex = 8;
            mainCfgPage.Visible = false;
            // 
            // configView
            // 
            configView.AutoScroll = true;
            configView.CfgSection = null;
            configView.Location = new System.Drawing.Point(20, 0);
            configView.Name = "configView";
            configView.Size = new System.Drawing.Size(760, 540);
            configView.TabIndex = 0;
            // 
            // logPrmCfgPage
            // 
            logPrmCfgPage.CfgSection = null;
            logPrmCfgPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte)(204)));
            logPrmCfgPage.Location = new System.Drawing.Point(170, 40);
            logPrmCfgPage.MinimumSize = new System.Drawing.Size(440, 200);
            logPrmCfgPage.Name = "logPrmCfgPage";
            logPrmCfgPage.Size = new System.Drawing.Size(440, 200);
            logPrmCfgPage.TabIndex = 10;
            logPrmCfgPage.Visible = false;
            // 
            // AdminForm
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(859, 553);
            Controls.Add(logCfgPage1);
            Controls.Add(integrityCfgPage);
            Controls.Add(rksCfgPage);
            Controls.Add(this.userCfgPage);
            Controls.Add(exitCfgPage);
            Controls.Add(mainCfgPage);
            Controls.Add(logPrmCfgPage);
            Controls.Add(configView);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            KeyPreview = true;
            Name = "AdminForm";
            Text = "ПП КБР-Н. Администратор.";
            FormClosing += AdminForm_FormClosing;
            Load += AdminForm_Load;
            ResumeLayout(false);
        }
        #endregion
    }
}
