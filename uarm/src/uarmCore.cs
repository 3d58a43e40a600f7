/*
 * Starts the workstation application and picks one of three paths from the first command-line
 * argument. The paths are first-time setup when an install marker file exists or the argument is
 * "install", recovery of the operation logs for "logrecovery", and a normal run when there is no
 * argument. A normal run goes through Init, which opens the hashed log, loads configuration,
 * builds storage and the user list, and shows each step as a stage on a splash window; RunMainForm
 * then loads the role's form assembly by reflection. Done tears the same subsystems down in a
 * fixed order and is also wired to the Windows session-ending event. Static fields hold the splash
 * window, the single-instance registrator and ACTION, the label each log line is written under.
 * LogHash.IsAIBRecoveryState is switched on and off around log opening and checking, so the order
 * of those calls matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using obveza.Tools;
using obveza.Logs;
using obveza.Sign;

using uarm.Common.Tools;
using uarm.Common.UI;
using uarm.Usr;
using uarm.Cfg;

using uarm.Stg;
using System.Threading;
using Microsoft.Win32;

using System.IO;
using System.Text;
using uarm.Oper;
using System.Net.Mail;
using static uarm.Cfg.UarmCfg;

namespace uarm
{
    public static class UarmCore
    {
        /// <summary>
        /// Registered under "galvafen" early in Init and unregistered as the last step of Done.
        /// </summary>
        private static SingleApplicationRegistrator _applicationRegistrator = new SingleApplicationRegistrator();

        /// <summary>
        /// Created and closed inside each Init call; Init's stage calls all go through this
        /// instance.
        /// </summary>
        private static SplashWnd splash = null;
        /// <summary>
        /// Stage captions addressed by index through Init's stage counter, so their order must
        /// follow the order of the EnterStage calls in Init. For the Operator role the counter
        /// walks all eight entries, from 0 to 7.
        /// </summary>
        private static readonly string[] stages = {
            "Открытие протокола",
            "Проверка условий выполнения",
            "Загрузка конфигурации",
            "Определение профиля пользователя",
            "Инициализация криптосистемы",
            "Контроль целостности ПО",
            "Загрузка XML-схем",
            "Создание интерфейса пользователя"};

        /// <summary>
        /// Current action label passed as the source of most log lines and error boxes. Main, Init
        /// and Install overwrite it, so later messages carry the label of the phase that set it
        /// last.
        /// </summary>
        private static String ACTION = "";

        /// <summary>
        /// Windows account name of the process; recovery uses it in log lines, in the role-check
        /// message and in the archive file name.
        /// </summary>
        public static String SystemUser
        {
            get
            {
                return System.Environment.UserName;
            }
        }

        public static String ExecutablePath
        {
            get
            {
                return Application.ExecutablePath;
            }
        }

        public static String ExecutableVersion
        {
            get
            {
                return Application.ProductVersion;
            }
        }

        /// <summary>
        /// Last write time of the executable, in local time, formatted as day.month.year
        /// hours:minutes. It is used in the startup and recovery log lines.
        /// </summary>
        public static String ExecutableDateTime
        {
            get
            {
                return File.GetLastWriteTime(Application.ExecutablePath).ToString("dd.MM.yyyy HH:mm");
            }
        }

        /// <summary>
        /// Writes machine, memory, disk, executable path and version lines to the log. It must run
        /// after ObvezaLog.Init, or the lines have no open log to go to.
        /// </summary>
        private static void printMyInfo() {
            
                ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, Properties.Resource.galvafenCoreActionLaunchApp + ". " + ComputerInformation.GetPCInfoForLog());
                ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, Properties.Resource.galvafenCoreActionLaunchApp + ". " + ComputerInformation.GetRamInfoForLog());
                ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, Properties.Resource.galvafenCoreActionLaunchApp + ". " + ComputerInformation.GetHDDInfoForLog());
                // The resource string is a format string; ExecutablePath fills its placeholder,
                // and the next line fills two with version and timestamp.
                ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, Properties.Resource.galvafenCoreActionLaunchApp + ". " + Properties.Resource.galvafenCoreActionInfoStringExecutionFile, ExecutablePath);
                ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, Properties.Resource.galvafenCoreActionLaunchApp + ". " + Properties.Resource.galvafenCoreActionInfoStringVersion, ExecutableVersion, ExecutableDateTime);
        }

        /// <summary>
        /// Windows Forms dialogs and message boxes need a single-threaded apartment on the main
        /// thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            ACTION = "Исполнение";
            try
            {

                Application.EnableVisualStyles();

                // Subscribed before any branch runs, so a Windows logoff or shutdown during a
                // normal run still goes through Done.
                SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);                
                // Only the first argument is read, lowercased, so "Install" and "INSTALL" both
                // match "install". With no arguments cmd is null, which selects the normal run.
                string cmd = (args.Length > 0) ? args[0].ToLower() : null;

                string strBinDir = Path.GetDirectoryName(ExecutablePath);
                NeedInstallFile installFile = new NeedInstallFile(strBinDir);
                // The marker file takes priority over any argument. For example, "galvafen
                // logrecovery" still runs setup while the marker exists.
                if (installFile.Exists || cmd == "install")
                {
                    procInstall(strBinDir, installFile);
                }
                else if (cmd == "logrecovery")
                {
                    procLogRecovery(strBinDir);
                }
                else if (cmd == null)
                {
                    RunWithParam(cmd);
                }
                else
                {
                    // Any other argument only shows a hint; no log has been opened on this path.
                    MessageBox.Show("Начальная установка выполняется командой galvafen install", "Информация", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Reached after whichever branch returned normally, so Done also runs after setup
                // and after log recovery. An exception thrown here skips Done and goes to the
                // catch below.
                ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Завершение работы АРМ");
                Done();
            }
            catch (Exception x)
            {
                // Last-resort handler. The stack trace goes to the console, and the message goes
                // to an error box that is told not to rely on the log.
                Console.WriteLine(x.StackTrace);
                ErrorBox.Show(ACTION, x.Message, LogMsgTypes.Error, false);
            }
        }

        private static void RunWithParam(string param)
        {
            // Init returns false both when it failed (it has already shown the error) and when the
            // first-user dialog was cancelled; either way no form opens.
            if (Init())
            {
                try
                {
                    // The role was fixed during Init by the user lookup.
                    RunMainForm(uarmUsr.Role);
                }
                catch (Exception x)
                {
                    ErrorBox.Show(x);
                }
            }
        }

        /// <summary>
        /// Handles exceptions that escape Windows Forms event handlers on the UI thread. It logs
        /// and shows them, and the application keeps running.
        /// </summary>
        static void ThreadExceptionsHandler(object sender, ThreadExceptionEventArgs e)
        {
            string msg = "В АРМ КБР-Н возникло необработанное исключение.\n" + e.Exception.ToString();
            ObvezaLog.PrintArgs(LogMsgTypes.Error, "ThreadExceptionsHandler", msg);
            MessageBox.Show(msg, "В АРМ КБР-Н возникло необработанное исключение.", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Handles exceptions from any thread that nothing caught. When IsTerminating is set, the
        /// message adds a line saying the application will close.
        /// </summary>
        static void UnhandledExceptionsHandler(object sender, UnhandledExceptionEventArgs e)
        {
            string msg = "В АРМ КБР-Н возникло необработанное исключение.\n" +
                (e.IsTerminating ? "Работа АРМ КБР-Н будет завершена.\n" : "") +
                (e.ExceptionObject as Exception).ToString();
            ObvezaLog.PrintArgs(LogMsgTypes.Error, "UnhandledExceptionsHandler", msg);
            MessageBox.Show(msg, "В АРМ КБР-Н возникло необработанное исключение.", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Runs the normal shutdown sequence when the Windows session ends.
        /// </summary>
        static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            Done();
        }



        /// <summary>
        /// Returns true when the user may proceed to the main form. It returns false after showing
        /// an error, or when the first-user dialog is cancelled. The splash window is closed on
        /// every exit path by the finally block.
        /// </summary>
        private static bool Init()
        {
            ACTION = "Инициализация";
            splash = new SplashWnd();
            splash.SetStages(stages);
            splash.Show();
            int stage = 0;

            try
            {
                splash.EnterStage(stage++);
                // A failure to open the log is returned as a value rather than thrown. Startup
                // continues, and the failure is decided later per role: the security administrator
                // may still start in order to recover the logs.
                Exception openLogException = ObvezaLog.Init(new HashedMainLogsDirectory(UarmCfg.Directories.Common.Log), "galvafen", "ARM OBVEZA-N");
                // An existing damaged-file report counts as a log failure even if the log opened.
                // This sends every role except the security administrator to the failure branch.
                if ((openLogException == null) && ErrorHashFile.exists())
                {
                    openLogException = new Exception("Обнаружены протоколы с информацией о поврежденных файлах");
                }
                printMyInfo();
                ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Протокол открыт успешно");
                splash.LeaveStage(StageState.Ok);

                // Registered only after the log is open, so both handlers can write their messages
                // to it.
                Application.ThreadException += new ThreadExceptionEventHandler(ThreadExceptionsHandler);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionsHandler);
                
                splash.EnterStage(stage++);

                _applicationRegistrator.TryToRegister("galvafen");

                // The application refuses to run under an account with administrative privileges.
                if (uarmUsr.IsAdmin())
                    throw new GalvafenException("Пользователь не должен иметь административных привилегий.");
                splash.LeaveStage(StageState.Ok);

                splash.EnterStage(stage++);
                // Without the common configuration file nothing later can find its directories, so
                // startup stops here.
                if (UarmCfg.CommonFileExists)
                {
                    UarmCfg.Init();
                    ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Конфигурация определена.");
                }
                else
                {
                    throw new GalvafenException("Не найден файл конфигурации"); 
                }

                // System log forwarding is configured only once the configuration reports itself
                // initialised.
                if (UarmCfg.Inited)
                    ObvezaLog.initSystemLogs(UarmCfg.LogParams.makeObvezaLogsConfig());

                // The configured Bin directory must equal the directory of the running assembly,
                // apart from case. For example, "C:\Arm\Bin" matches "c:\arm\bin", but a
                // configured value with a trailing backslash does not, because GetDirectoryName
                // returns no trailing separator.
                String cfgBinStgDir = UarmCfg.Directories.Common.Bin.ToLower();
                String curBinStgDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.ToLower());
                if (String.Compare(cfgBinStgDir, curBinStgDir, true) != 0)
                    throw new GalvafenException("Каталог запуска программы не соответствует данным конфигурации.");

                splash.LeaveStage(StageState.Ok);

                // Storage must exist before the user list is read from it in the next steps.
                UarmStg.Create(UarmCfg.Directories.Common.Bin);
                UarmStg.InitInternalStg();
                splash.EnterStage(stage++);
                // Registers the first user when none exist. Cancelling that dialog ends startup
                // quietly; the finally block still closes the splash.
                if (!addAdminAibUser())
                    return false;

                // Returns the names of user records that failed their check; they are compared in
                // upper case, so the current name is uppercased before the lookup.
                var invalidUserNames = uarmUsr.Init(false);
                if (invalidUserNames.Contains(uarmUsr.UserName.ToUpper()))
                    throw new GalvafenException($"Нарушение целостности записи для представителя персонала {uarmUsr.UserName} дальнейшая работа невозможна");

                if (uarmUsr.Current == null)
                    throw new GalvafenException("Представитель персонала " + uarmUsr.UserName + " не зарегистрирован в АРМ");

                if (uarmUsr.Role == UserRole.Untyped)
                    throw new GalvafenException("Не определена роль пользователя " + uarmUsr.UserName);

                ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, "Определен профиль персонала '{0}'. Имя:'{1}', роль:'{2}'",
                                   uarmUsr.UserName,
                                   uarmUsr.Current.FullName,
                                   uarmUsr.GetRoleName(uarmUsr.Role));

                // Operators are stopped only when their own record is invalid (checked above).
                // Other roles are also stopped when any record is invalid.
                if (uarmUsr.Current.Role != UserRole.Operator && invalidUserNames.Count > 0)
                    throw new GalvafenException("Нарушение целостности УЗП");

                // Tracing is read from the user's options with a default of "0". Only the exact
                // value "1" turns it on.
                ObvezaLog.UseTrace = (uarmUsr.Options.Get(UarmCfg.LogParams.SectionName, "Tracing", "0") == "1");
                splash.LeaveStage(StageState.Ok);

                // The security administrator takes the reduced path in the else branch. Every
                // other role requires a cleanly opened log.
                if (uarmUsr.Role != UserRole.Administrator_IB)
                {
                    if (openLogException == null)
                    {
                        splash.EnterStage(stage++);
                        if (uarmUsr.Role == UserRole.Operator)
                        {
                            // The signature system is started only for operators. Its description
                            // lines, the key OID check and the expiry warnings all read from the
                            // loaded key and certificate.
                            SignStart();
                            foreach (string info in ObvezaSign.Sign.Description)
                                ObvezaLog.Print(LogMsgTypes.Info, ACTION, info); 
                            checkOID(UarmCfg.OIDPrm.KeyOID);
                            var crtPeriod = UarmCfg.OIDPrm.CertCheckPeriod;
                            var keyPeriod = UarmCfg.OIDPrm.KeyCheckPeriod;
                            string msg = null;
                            // A period of zero or less turns the check off. Example: a period of
                            // 30 days with a certificate ending 10 days from today gives 10 < 30,
                            // so a warning is built; an already expired certificate gives a
                            // negative day count and warns too.
                            if (crtPeriod > 0)
                            {
                                DateTime crtExpiredTime = GetSignCertTime();
                                if ((crtExpiredTime - DateTime.Today).Days < crtPeriod)
                                    msg = $"Срок действия сертификата пользователя истекает {crtExpiredTime.ToString("dd.MM.yyyy HH:mm")}. ";
                            }
                            if (keyPeriod > 0)
                            {
                                DateTime keyExpiredTime = GetSignKeyTime();
                                // If only the key check fires, msg is still null, and
                                // concatenating onto null yields just the key text.
                                if ((keyExpiredTime - DateTime.Today).Days < keyPeriod)
                                    msg += $"Срок действия ключа пользователя истекает {keyExpiredTime.ToString("dd.MM.yyyy HH:mm")}";
                            }
                            // The warning is only shown; expiry does not stop startup.
                            if (msg != null)
                            {
                                ObvezaLog.Print(LogMsgTypes.Warning, ACTION, msg);
                                MessageBox.Show(msg, "Истечение срока действия", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            splash.LeaveStage(StageState.Ok);
                        }
                        else
                            splash.LeaveStage(StageState.Skip);

                        splash.EnterStage(stage++);
                        if (uarmUsr.Role == UserRole.Operator)
                        {
                            // The client identifier must be configured before integrity checking,
                            // which the operator path depends on.
                            if (string.IsNullOrEmpty(UarmCfg.ClientInfo.Uis))
                                throw new GalvafenException("Не заполнен параметр \"УИС клиента БР (EDAuthor)\". Работа невозможна.");

                            IntegrityChecker checker = new IntegrityChecker();
                            IntegrityCheckingResult ret = checker.checkCommonIntegrity();
                            try
                            {
                                // The integrity result is sent whether it passed or failed. A
                                // sending error is only shown, so it does not stop startup.
                                checker.sendEd997(ret);
                            }
                            catch (Exception e)
                            {
                                ErrorBox.Show(e.Message, e.InnerException?.Message ?? "");

                            }

                            // A failed check stops startup only after its result has been sent.
                            if (!ret.Successfully)
                                throw new GalvafenException("Целостность нарушена: " + ret.Message);
                        }
                        else
                        {
                            // Non-operator roles run the plain software check with the flag off,
                            // instead of the full integrity check and report.
                            uarm.Common.Tools.SoftwareCheck.Check(false);
                            ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Целостность ПО проверена");
                        }
                        splash.LeaveStage(StageState.Ok);

                        if (uarmUsr.Role == UserRole.Operator)
                        {
                            splash.EnterStage(stage++);
                            // XML schemas are loaded only for operators; the schema count is
                            // logged afterwards.
                            uarm.Common.Tools.uarmVal.Init();
                            ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, "Загружено {0} XML-схем УФЭБС", uarm.Common.Tools.uarmVal.SchemaCount);
                            splash.LeaveStage(StageState.Ok);
                        }
                        else
                            splash.LeaveStage(StageState.Skip);

                        // Normal roles run with recovery state off.
                        LogHash.IsAIBRecoveryState = false;

                        // This stage only marks the end of initialisation; the form itself is
                        // created later by RunMainForm.
                        splash.EnterStage(stage++);

                        splash.LeaveStage(StageState.Ok);
                        ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Инициализация завершена успешно");
                    }
                    else
                    {
                        ObvezaLog.Print(LogMsgTypes.Error, "Инициализация", "Ошибка инициализации протокола: " + openLogException.ToString());
                        // Any role other than the security administrator cannot work with a log
                        // that failed to open or that has a damaged-file report.
                        throw new GalvafenException("Ошибка инициализации протокола", openLogException);
                    }
                }
                else
                {
                    // The security administrator runs with recovery state on. The crypto and
                    // schema stages are skipped, and only the software check runs.
                    LogHash.IsAIBRecoveryState = true;

                    splash.EnterStage(stage++);
                    splash.LeaveStage(StageState.Skip);

                    splash.EnterStage(stage++);
                    uarm.Common.Tools.SoftwareCheck.Check(false);
                    ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Целостность ПО проверена");
                    splash.LeaveStage(StageState.Ok);

                    splash.EnterStage(stage++);
                    splash.LeaveStage(StageState.Skip);

                    splash.EnterStage(stage++);
                    splash.LeaveStage(StageState.Ok);
                    ObvezaLog.Print(LogMsgTypes.Info, "Инициализация", "Инициализация завершена");
                    if (openLogException != null)
                    {
                        // After the splash finishes, the log failure is shown as a prompt to run
                        // log recovery rather than as a stop.
                        ErrorBox.Show(openLogException, "Выполните восстановление файлов лога");
                    }
                }
            }
            catch (Exception x)
            {
                // Marks whichever stage was entered last as failed.
                splash.LeaveStage(StageState.Error);
                Thread.CurrentThread.Name = "Инициализация";

                ErrorBox.Show(x);

                // Storage is told to break off only if it was created before the failure.
                if (UarmStg.Users != null)
                    UarmStg.Users.setBreak();

                return false;
            }
            finally
            {
                // About one second of message pumping (10 × 100 ms) lets the splash show its final
                // stage state before it closes, on success and on failure alike.
                for (int i = 0; i < 10; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                splash.Close();
            }

            return true;
        }

        static void procDoneStep(object sender, EventArgs e)
        {
            WaitBox.Step();
        }

        /// <summary>
        /// Shuts down in a fixed order: validator, signature, users, storage, configuration, then
        /// log, so the earlier steps can still write to the log. Configuration and log failures are
        /// shown but do not stop the remaining steps. The single-instance registration is released
        /// last.
        /// </summary>
        private static void Done()
        {
            WaitBox.Show("Завершение работы АРМ", 7);

            uarmVal.Done();
            WaitBox.Step();
            SignStop();
            WaitBox.Step();
            uarmUsr.Done();
            WaitBox.Step();
            // Storage reports its own progress through procDoneStep, which advances the same wait
            // box.
            UarmStg.Done(procDoneStep);
            WaitBox.Step();

            try
            {
                UarmCfg.Done();
            }
            catch (Exception x)
            {
                ErrorBox.Show(x);
            }

            WaitBox.Step("Завершение работы АРМ. Закрытие журнала.");

            ObvezaLog.Print(LogMsgTypes.Info, "Завершение", "Протокол закрыт");
            try
            {
                ObvezaLog.Done();
            }
            catch (Exception x)
            {
                ErrorBox.Show(x);
            }
            WaitBox.Step(); 
            _applicationRegistrator.Unregister();
            WaitBox.Close();
        }

        /// <summary>
        /// Loads the role's form assembly by name, finds the type (throwing if it is missing) and
        /// calls its public static parameterless Run. The call returns when Run returns. Both
        /// administrator roles open the same form and differ only in the thread name.
        /// </summary>
        private static void RunMainForm(UserRole role)
        {
            String assemblyName = "";
            String typeName = "";
            switch (role)
            {
                case UserRole.Administrator:
                    assemblyName = "uarmAdmin";
                    typeName = "uarm.Admin.AdminForm";
                    Thread.CurrentThread.Name = "Администратор";
                    break;
                case UserRole.Administrator_IB:
                    assemblyName = "uarmAdmin";
                    typeName = "uarm.Admin.AdminForm";
                    Thread.CurrentThread.Name = "Администратор ИБ";
                    break;
                case UserRole.Operator:
                    assemblyName = "uarmOper";
                    typeName = "uarm.Oper.operForm";
                    Thread.CurrentThread.Name = "Оператор";
                    break;
                default:
                    // A role left undefined gets its own message here.
                    if (uarmUsr.Role == UserRole.Untyped)
                        throw new GalvafenException("Не определена роль пользователя " + uarmUsr.UserName);
                    break;
            }

            Assembly assembly = Assembly.Load(new AssemblyName(assemblyName));
            Type fromType = assembly.GetType(typeName, true);
            BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod;
            fromType.InvokeMember("Run", flags, null, null, null);
        }

        private static void SignStart()
        {
            // The argument is passed as true for the operator start-up.
            ObvezaSign.Init(true);
        }

        /// <summary>
        /// Failures while stopping the signature system are shown and swallowed, so Done goes on to
        /// the remaining steps.
        /// </summary>
        private static void SignStop()
        {
            try
            {
                ObvezaSign.Done();
            }
            catch (Exception x)
            {
                ErrorBox.Show(x);
            }
        }

        private static DateTime GetSignCertTime()
        {
            return ObvezaSign.Sign.TimeCert;
        }

        private static DateTime GetSignKeyTime()
        {
            return ObvezaSign.Sign.TimeKey;
        }

        /// <summary>
        /// Two checks must pass on the loaded certificate. The configured OID must appear in its
        /// key usage list (compared case-insensitively), and its usage policy value must equal one
        /// entry of OidConst.ReglamentOID exactly. An empty configured OID is itself an error.
        /// </summary>
        private static void checkOID(String pOID)
        {
            if (!String.IsNullOrEmpty(pOID))
            {
                Boolean OIDfind = false;
                string prmOID = "";

                foreach (String oid in ObvezaSign.Sign.UserCertInfo.KeyUsage)
                    if (oid.Equals(pOID, StringComparison.InvariantCultureIgnoreCase))
                    {
                        prmOID = oid;
                        OIDfind = true;
                        break;
                    }
                if (OIDfind) ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, "Сертификат {0} проверен по OID, разрешенному для загрузки ключа. OID: {1}",
                    ObvezaSign.Sign.UserCertInfo.Name, prmOID);
                else throw new GalvafenException("Список OID загруженного сертификата не содержит значения, разрешенного в конфигурации ПП");
            }
            else throw new GalvafenException("Разрешенный OID для загрузки ключа не заполнен в конфигурации");
            if (!Array.Exists(OidConst.ReglamentOID, el => el == ObvezaSign.Sign.UserCertInfo.ReglamentKeyUsage))
                throw new GalvafenException($"Регламент использования загруженного ключа <{ObvezaSign.Sign.UserCertInfo.ReglamentKeyUsage}> не соответствует ПС БР <{string.Join(", ", OidConst.ReglamentOID)}, 1.3.6.1.4.1.3670.4.20.30>");
        }

        /// <summary>
        /// Loads configuration from a "cfg" folder beside the executable's folder, then sets the
        /// stage to BeforeInstall and saves it. Example: an assembly path of C:\Arm\Bin\x.exe gives
        /// C:\Arm\Bin, whose parent C:\Arm gives C:\Arm\cfg.
        /// </summary>
        public static void Install(IDictionary saver, string assemblypath)
        {
            ACTION = "Начальное конфигурирование";
            string sWorkDir = Path.GetDirectoryName(assemblypath);
            ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, "Запуск из каталога {0}", sWorkDir);
            string sCfgDir = Path.Combine(Directory.GetParent(sWorkDir).FullName, "cfg");
            string exceptionMsg;
            // A failed load is only reported in a message box; the stage is still set and saved
            // below.
            if (UarmCfg.Init(sCfgDir, out exceptionMsg))
                ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Конфигурация загружена");
            else
                System.Windows.Forms.MessageBox.Show("Не удалось инициализировать файл конфигурации:\n" + exceptionMsg);
            UarmCfg.Stage = ConfigStage.BeforeInstall;
            UarmCfg.SaveConfiguration();
            ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Конфигурация обновлена");
        }

        /// <summary>
        /// Returns true only for a fixed drive; for example a mapped network drive reports Network
        /// and gives false. If DriveInfo throws, the exception text is shown and the default true
        /// is returned.
        /// </summary>
        private static Boolean IsLocalStart(String startPath)
        {
            Boolean ret = true;
            try
            {
                String root = Path.GetPathRoot(startPath);
                DriveInfo di = new DriveInfo(root);
                ret = (di.DriveType == DriveType.Fixed);
            }
            catch(Exception x)
            {
                MessageBox.Show(x.Message);
            }
            return ret;
        }

        /// <summary>
        /// Runs only when the user list is empty. It seeds the dialog with the current Windows user
        /// as Administrator and adds whatever users the dialog returns on OK. Returns true when
        /// users already exist or were added, and false when the dialog is cancelled.
        /// </summary>
        public static Boolean addAdminAibUser()
        {
            // Unlike the call in Init, this one passes true.
            uarmUsr.Init(true);
            UserInfo[] userInfo = uarmUsr.GetUsers();

            if (userInfo == null || userInfo.Length == 0)
            {
                userInfo = new UserInfo[1];
                userInfo[0] = new UserInfo();
                userInfo[0].UserName = uarmUsr.UserName;
                userInfo[0].Role = UserRole.Administrator;

                MessageBox.Show(String.Format("Представитель персонала '{0}' регистрируется в ПП АРМ КБР-Н с ролью <Администратор>", uarmUsr.UserName),
                                ACTION, MessageBoxButtons.OK, MessageBoxIcon.Information);

                ObvezaLog.PrintArgs(LogMsgTypes.Info, ACTION, "Представитель персонала '{0}' регистрируется в ПП АРМ КБР-Н с ролью <Администратор>", uarmUsr.UserName);
            }
            else
                return true;

            InstallDialog dlgInstall = new InstallDialog();
            dlgInstall.Users = userInfo;
            ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Запуск диалога добавления персонала");
            DialogResult dr = dlgInstall.ShowDialog();

            if (dr == DialogResult.OK)
            {
                ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Завершён диалог добавления персонала. Сохранение списка персонала");
                userInfo = dlgInstall.Users;
                // Each user from the dialog is added one by one; the dialog may have changed or
                // extended the seeded entry.
                foreach (UserInfo usr in userInfo)
                    uarmUsr.AddUser(usr);
                return true;
            }
            else
            {
                ObvezaLog.Print(LogMsgTypes.Warning, ACTION, "Завершён диалог добавления персонала. Отказ от добавления персонала");
                return false;
            }
        }

        /// <summary>
        /// First-time setup: must run from a fixed local drive. It registers the event log source,
        /// opens the log in recovery mode, marks the configuration as installed on this machine,
        /// checks the Bin files against uarm.hash with Check(true), and removes the install marker.
        /// </summary>
        internal static void procInstall(String strBinDir, NeedInstallFile installFile)
        {
            try
            {
                // GetPathRoot is applied to a root again inside IsLocalStart, which leaves it
                // unchanged (for example "C:\" stays "C:\").
                if (!IsLocalStart(Path.GetPathRoot(strBinDir)))
                {
                    throw new GalvafenException("Конфигурирование ПП можно выполнять только на компьютере, на которой производилась его установка.");
                }

                try
                {
                    obveza.Logs.Platform.LogEvent.Install("ARM OBVEZA-N");
                    Console.WriteLine(UarmCfg.Directories.Common.Log);
                    // The log is opened with recovery state on and the state is switched back off
                    // afterwards. If opening fails, the error box shows the crash log file name
                    // and setup continues.
                    LogHash.IsAIBRecoveryState = true;
                    ObvezaLog.Init(new HashedMainLogsDirectory(UarmCfg.Directories.Common.Log), "galvafen", "ARM OBVEZA-N");
                    LogHash.IsAIBRecoveryState = false;
                }
                catch (Exception x)
                {
                    ErrorBox.Show("procInstall", "Ошибка инициализации журнала:" + x.Message + "\nВывод сообщений в файл :" + ObvezaLog.LastCrashLogFileName);
                }
                printMyInfo();

                string exceptionMsg;
                // The configuration folder is "Cfg" beside the Bin folder's parent. If loading
                // fails, setup ends after the message, but the finally block still runs.
                string sCfgDir = Path.Combine(Directory.GetParent(strBinDir).FullName, "Cfg");
                if (UarmCfg.Init(sCfgDir, out exceptionMsg))
                    ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Конфигурация загружена");
                else
                {
                    MessageBox.Show("Ошибка чтения файла конфигурации:\n" + exceptionMsg, "Начальное конфигурирование", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The machine name is recorded together with the Installed stage in the same save.
                UarmCfg.Stage = ConfigStage.Installed;
                UarmCfg.InstallMachineName = Environment.MachineName;
                UarmCfg.SaveConfiguration();

                // The marker file is deleted only after this check passes, so a failed setup
                // leaves it and the next start runs setup again.
                uarm.Common.Tools.SoftwareCheck.Check(true);
                ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Целостность ПО проверена");
                installFile.DeleteNeedInstallFile();

                MessageBox.Show("Начальное конфигурирование успешно завершено.", "Начальное конфигурирование", MessageBoxButtons.OK, MessageBoxIcon.Information);
                ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Начальное конфигурирование успешно завершено");
            }
            catch (Exception x)
            {
                ErrorBox.Show(x);
            }
            finally
            {
                // Runs on every exit from setup, including the early return after a configuration
                // error.
                UarmStg.Done(null);
            }
        }

        /// <summary>
        /// Rebuilds the operation logs for the security administrator. It checks the account and
        /// role, verifies the existing logs, and if they are damaged archives and clears them. It
        /// then opens a fresh log and copies the recovery report into it. result counts what has
        /// been initialised so that the finally block releases only those parts.
        /// </summary>
        public static void procLogRecovery(String strBinDir)
        {
            // 1 means configuration is loaded, 2 means user storage is loaded, and 3 means the new
            // log is open. Example: a failure in the software check leaves result at 1, so only
            // UarmCfg.Done runs.
            int result = 0;
            try
            {
                try 
                {
                    WaitBox.Show("Восстановление ПВО", 0);
                    // Before the new log is opened, messages go through PrintLogRecovery, whose
                    // file is named by ObvezaLog.LastCrashLogFileName.
                    ObvezaLog.PrintLogRecovery("Исполняемый файл <{0}>, версия <{1}> от <{2}>, пользователь <{3}>. Восстановление ПВО.", ExecutablePath, ExecutableVersion, ExecutableDateTime, SystemUser);
                    WaitBox.Show("Выполняется восстановление ПВО. Проверка прав для " + SystemUser, 0);
                    if (uarmUsr.IsAdmin())
                    {
                        ObvezaLog.PrintLogRecovery("Восстановление ПВО выполняет Администратор ОС");
                        throw new GalvafenException("Восстановление ПВО АРМ может выполнять пользователь с ролью АИБ, не имеющий системных привелегий");
                    }
                    WaitBox.Show("Восстановление ПВО. Чтение конфигурации...", 0);
                    UarmCfg.Init();
                    result++;
                    ObvezaLog.PrintLogRecovery("Выполнена инициализация конфигурации");

                    WaitBox.Show("Восстановление ПВО. Проверка целостности ПО...", 0);
                    uarm.Common.Tools.SoftwareCheck.Check(false);
                    ObvezaLog.Print(LogMsgTypes.Info, ACTION, "Выполнена проверка целостности ПО");

                    WaitBox.Show("Восстановление ПВО. Проверка персонала...", 0);
                    UarmStg.Create(UarmCfg.Directories.Common.Bin);
                    UarmStg.InitInternalStg();
                    uarmUsr.Init(false);
                    result++;
                    ObvezaLog.PrintLogRecovery("Выполнена инициализация хранилища персонала");

                    // Switches the log into recovery state; the role check follows this call.
                    ObvezaLog.initLogRecovery(new HashedMainLogsDirectory(UarmCfg.Directories.Common.Log));

                    if (uarmUsr.Role != UserRole.Administrator_IB)
                        throw new GalvafenException("Представитель персонала " + SystemUser + " не является <Администратором ИБ> ПП АРМ КБР-Н");

                    ObvezaLog.PrintLogRecovery("Выполнена проверка роли персонала {0}. Это АИБ", SystemUser);


                    // CheckLog returns true when anything is missing or damaged, or when the check
                    // itself failed. Only then are the logs archived and cleared.
                    if (CheckLog())
                    {
                        if (MessageBox.Show("Целостность протоколов выполненных операций нарушена.\n" +
                                            "Отчёт в файле: " + ObvezaLog.LastCrashLogFileName + "\n" +
                                            "Произвести восстановление ПВО с архивированием и очисткой?", "Восстановление ПВО",
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            throw new GalvafenException("Целостность ПВО не восстановлена. Отказ от продолжения.");

                        DirectoryInfo curDir = new DirectoryInfo(UarmCfg.Directories.Common.Log);
                        // With no log directory there is nothing to archive, so the directory is
                        // only created and the user is told to set its permissions.
                        if (!curDir.Exists)
                        {
                            ObvezaLog.PrintLogRecovery("Отсутствует каталог ПВО ПП АРМ КБР-Н " + curDir.FullName);
                            curDir.Create();
                            MessageBox.Show("При восстановлении ПВО создан корневой каталог " + curDir.FullName + "\n" +
                                            "Необходимо настроить параметры безопасности в соответствии с документацией на ПП АРМ КБР-Н", "Восстановление ПВО", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            ObvezaLog.PrintLogRecovery("Каталог ПВО ПП АРМ КБР-Н создан: " + curDir.FullName);
                        }
                        else
                        {
                            // Only subdirectories with eight-character names are collected; each
                            // becomes a HashedDateLogsDirectory below, and the same list is
                            // deleted after archiving.
                            DirectoryInfo[] subDirs = curDir.GetDirectories("????????");
                            BackupLogDialog dlg = new BackupLogDialog();
                            // Date selection is off, and clearing is forced on and cannot be
                            // unticked, so archiving here always ends with deletion.
                            dlg.DatesEnabled = false;
                            dlg.Dir = uarmUsr.Options["Aib\\LogBackup\\Directory"];
                            dlg.DoClear = true;
                            dlg.DoClearEnabled = false;
                            if (dlg.ShowDialog() != DialogResult.OK)
                                throw new GalvafenException("Целостность ПВО не восстановлена. Отказ от архивации.");
                            String archDir = dlg.Dir;
                            // The full archive path must start with the parent of the current
                            // working directory, and the comparison is case-sensitive. Example:
                            // with a working directory of C:\Arm\Bin, C:\Arm\Backup passes and
                            // D:\Backup fails.
                            if (!Path.GetFullPath(archDir).StartsWith(Directory.GetParent(Directory.GetCurrentDirectory()).FullName))
                                throw new GalvafenException("Целостность ПВО не восстановлена. Каталог для выгрузки архива должен находиться в каталоге АРМ.");
                            // The chosen folder is saved as the user's default for the next
                            // recovery.
                            uarmUsr.Options["Aib\\LogBackup\\Directory"] = archDir;
                            // The name joins "kbrsLOG", the current local time as yyyyMMddHHmmss,
                            // "by" and the Windows user name.
                            String archiveFile = Path.Combine(archDir, "kbrsLOG" + DateTime.Now.ToString("yyyyMMddHHmmss") + "by" + SystemUser + ".zip");
                            try
                            {
                                using (uarmZip archive = new uarmZip(archiveFile))
                                {
                                    // The archive keeps the log layout: the main hash file at the
                                    // root, each date folder's hash and log files under that
                                    // folder's name, and error reports under the log directory's
                                    // name.
                                    archive.WriteFile(MainLogsHashFile.FileName, "", "");

                                    foreach (DirectoryInfo subDir in subDirs)
                                    {
                                        HashedDateLogsDirectory dateDirectory = new HashedDateLogsDirectory(subDir.Name);
                                        archive.WriteFile(dateDirectory.HashName, "", "/" + dateDirectory.SubFolderName);
                                        try
                                        {
                                            String[] dateFiles = dateDirectory.getLogFiles(false);
                                            WaitBox.Show("Восстановление ПВО. Архивация " + dateDirectory.SubFolderName, dateFiles.Length);
                                            foreach (String fileName in dateFiles)
                                            {
                                                WaitBox.Step();
                                                archive.WriteFile(fileName, "", "/" + dateDirectory.SubFolderName);
                                            }
                                        }
                                        catch (Exception x)
                                        {
                                            ObvezaLog.PrintLogRecovery("Ошибка архивирования из {0}: {1}", dateDirectory.SubFolderName, x.ToString());
                                            // The box has only an OK button, so acknowledging it
                                            // throws. That aborts the whole archive, and the outer
                                            // handler deletes the partial file.
                                            if (MessageBox.Show(x.Message,
                                                "Восстановление ПВО", MessageBoxButtons.OK, MessageBoxIcon.Error) == DialogResult.OK)
                                                throw new GalvafenException("Отказ пользователя от продолжения архивирования");
                                        }
                                    }
                                    ErrorHashFile[] errorHashFiles = ErrorHashFile.getAll();
                                    if (errorHashFiles.Length > 0)
                                    {
                                        WaitBox.Show("Восстановление ПВО. Архивация " + curDir.Name, errorHashFiles.Length);
                                        foreach (ErrorHashFile hashArchFile in errorHashFiles)
                                        {
                                            WaitBox.Step();
                                            archive.WriteFile(hashArchFile.FullFileName, "", "/" + curDir.Name);
                                        }
                                    }
                                }
                                ObvezaLog.PrintLogRecovery("Создан файл архива для ПВО: " + archiveFile);
                                MessageBox.Show("Создан файл архива для ПВО: " + archiveFile, "Восстановление ПВО", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception)
                            {
                                // A partly written archive is removed before the error goes on, so
                                // no incomplete archive is left behind.
                                if (File.Exists(archiveFile)) File.Delete(archiveFile);
                                throw;
                            }

                            // Deletion happens only after the archive was written successfully.
                            foreach (DirectoryInfo subDir in subDirs)
                                if (subDir.Exists)
                                    subDir.Delete(true);
                            // Top-level files are deleted only when touchFile reports success for
                            // an exclusive open; any other file stays in place.
                            foreach (FileInfo curFile in curDir.GetFiles())
                                if (FileOperations.touchFile(curFile.FullName, true, FileShare.None, 10))
                                    curFile.Delete();
                        }
                        MessageBox.Show("Выполнена процедура восстановления целостности ПВО", "Восстановление ПВО", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }


                    WaitBox.Show("Восстановление ПВО. Открытие нового журнала...", 0);
                    // The new log is opened with recovery state on, as in setup, and the state is
                    // switched back off afterwards.
                    LogHash.IsAIBRecoveryState = true;
                    ObvezaLog.Init(new HashedMainLogsDirectory(UarmCfg.Directories.Common.Log), "galvafen", "ARM OBVEZA-N");
                    result++;
                    LogHash.IsAIBRecoveryState = false;

                    WaitBox.Show("Восстановление ПВО. Протоколирование событий...", 0);
                    // The recovery report is read in code page 1251, copied line by line into the
                    // new log, and then deleted.
                    if (File.Exists(ObvezaLog.LastCrashLogFileName))
                    {
                        String[] lines = File.ReadAllLines(ObvezaLog.LastCrashLogFileName, Encoding.GetEncoding(1251));
                        foreach (String s in lines)
                            ObvezaLog.Print(LogMsgTypes.Info, "Отчёт", s);
                        File.Delete(ObvezaLog.LastCrashLogFileName);
                    }
                    else
                        ObvezaLog.Print(LogMsgTypes.Error, "Восстановление ПВО", "Файл отчёта " + ObvezaLog.LastCrashLogFileName + " не найден");

                    ObvezaLog.Print(LogMsgTypes.Info, "Восстановление ПВО", "Процедура восстановления целостности ПВО успешно завершена");
                    ObvezaLog.Print(LogMsgTypes.Info, "Восстановление ПВО", "Завершение");
                }
                catch (Exception x)
                {
                    // Errors are written to the recovery report and shown but not rethrown, so
                    // Main still logs the end of work and calls Done.
                    ObvezaLog.PrintLogRecovery(x.ToString());
                    ErrorBox.Show("Ошибка при восстановлении ПВО:\n" + x.ToString() + "\nФайл отчёта в " + ObvezaLog.LastCrashLogFileName, LogMsgTypes.Error, false);
                }
            }
            finally
            {
                // Users are released before the log and the log before configuration. Each step
                // runs only if the matching step above was reached.
                if (result >= 2)
                    uarmUsr.Done();
                if (result >= 3)
                    ObvezaLog.Done();
                if (result >= 1)
                    UarmCfg.Done();
                WaitBox.Close();
            }
        }

        /// <summary>
        /// Returns true when the logs need recovery: the main hash file is missing, a date folder
        /// or its hash file is missing, a listed file is absent, or any file fails its check.
        /// Example: one date folder missing with 5 records, and another date with 3 listed files of
        /// which 1 is absent, give a total of 3, missing 6 and a return of true.
        /// </summary>
        public static Boolean CheckLog()
        {
            // Damage must throw here: in recovery state (set by initLogRecovery) LogWriter.Check
            // and the hash readers only log it, so the check runs outside that state.
            Boolean recoveryState = LogHash.IsAIBRecoveryState;
            LogHash.IsAIBRecoveryState = false;
            try
            {
                Int32 countAll = 0;
                Int32 countCorrupted = 0;
                Int32 countMissing = 0;

                WaitBox.Show("Выполняется проверка целостности ПВО", 0);
                if (!File.Exists(MainLogsHashFile.FileName))
                {
                    ObvezaLog.PrintLogRecovery("Не найден файл описания ПВО {0}.", MainLogsHashFile.FileName);
                    return true;
                }
                // Each entry pairs a date folder with the record count kept for it in the main
                // hash data.
                IEnumerable<LogsCounter> table = (ObvezaLog.MainLogsDirectory as HashedMainLogsDirectory).getDateRecordCounters();

                foreach (var el in table)
                {
                    String date = el.Date;
                    HashedDateLogsDirectory dirDate = el.Directory;
                    Int32 recCounter = el.Value;

                    if (!dirDate.isFolderExists())
                    {
                        ObvezaLog.PrintLogRecovery("Каталог {0} не найден. Отсутствует файлов ПВО: {1}", date, recCounter);
                        // A missing folder counts all its recorded files as missing at once.
                        countMissing += recCounter;
                    }
                    else if (!File.Exists(dirDate.HashName))
                    {
                        ObvezaLog.PrintLogRecovery("Файл описания для {0} не найден.", date);
                        // A folder without its hash file counts as one damaged entry, however many
                        // files it held.
                        countCorrupted++;
                    }
                    else
                    {
                        String[] hashedFiles = dirDate.getLogFilesFromHash();
                        WaitBox.Show("Выполняется проверка целостности ПВО за " + date, hashedFiles.Length);

                        foreach (String oneFile in hashedFiles)
                        {
                            countAll++;
                            WaitBox.Step();
                            String fileName = Path.Combine(dirDate.FolderName, oneFile);
                            if (!File.Exists(fileName))
                            {
                                ObvezaLog.PrintLogRecovery("Отсутствует файл ПВО {0}", fileName);
                                countMissing++;
                            }
                            else if (String.Compare(fileName, ObvezaLog.LogFileName, true) != 0)
                            {
                                try
                                {
                                    LogWriter.Check(fileName);
                                }
                                catch (Exception x)
                                {
                                    ObvezaLog.PrintLogRecovery(x.Message);
                                    // A damaged file ends the whole scan. The rethrow reaches the
                                    // outer catch, which returns true without writing the summary
                                    // line.
                                    throw;
                                }
                            }
                        }
                    }
                }

                Boolean ret = (countCorrupted != 0 || countMissing != 0);
                ObvezaLog.PrintLogRecovery(String.Format("Проверка целостности ПВО: Всего файлов: {0}, Нарушено файлов: {1}, Отсутствует файлов: {2}",
                                                                countAll, countCorrupted, countMissing));

                // The "no errors" box appears only when nothing was missing or damaged.
                if (!ret)
                    MessageBox.Show("Целостность ПВО проверена. Ошибок нет.", "Восстановление ПВО", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return ret;
            }
            catch (Exception x)
            {
                ObvezaLog.PrintLogRecovery("Ошибка проверки целостности ПВО: {0}", x.ToString());
                return true;
            }
            finally
            {
                // Restores whatever recovery state the caller had, on every exit path.
                LogHash.IsAIBRecoveryState = recoveryState;
                WaitBox.Close();
            }
        }
    }


}
