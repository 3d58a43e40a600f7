/*
 * Provides static access to the user records kept in UarmStg.Users: the record of the OS user who
 * runs the program, lookups, inserts, updates and deletes, and integrity checks based on
 * UserInfo.CalcHash. Init must run after storage is ready; it caches the current user's record,
 * and Done later writes that user's access time and options back. Integrity is checked in two
 * ways: checkUserIntegrity recomputes hashes through the storage API, and checkUserFileIntegrity
 * parses the usr.rec file directly. The checked mutations refuse to act and call setBreak when the
 * file check fails. Windows identity checks and a directory ACL check matched to the current role
 * complete the class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.AccessControl;
using obveza.Logs;
using obveza.Tools;
using uarm.Common.Tools;
using uarm.Cfg;
using uarm.Stg;
using System.Security.Principal;
using System.IO;

namespace uarm.Usr
{
    /// <summary>
    /// Represents UARM user
    /// </summary>
    public class uarmUsr
    {
        /// <summary>
        /// Rights directory 
        /// </summary>
        private static class DirectoryRights
        {
            /// <summary>
            /// Required rights sets used by CheckFileSystemRight. A directory passes only if the
            /// current user's effective rights hold every bit of the required set.
            /// </summary>
            public static readonly FileSystemRights FULL =
                                                        FileSystemRights.FullControl;

            public static readonly FileSystemRights R    =
                                                        FileSystemRights.Read;

            public static readonly FileSystemRights RX   =
                                                        FileSystemRights.ReadAndExecute;

            /// <summary>
            /// RW and RWD differ only in Delete; neither includes execute or permission-changing
            /// bits.
            /// </summary>
            public static readonly FileSystemRights RW   =
                                                        FileSystemRights.ReadData   |
                                                        FileSystemRights.WriteData  |
                                                        FileSystemRights.AppendData |
                                                        FileSystemRights.ReadExtendedAttributes |
                                                        FileSystemRights.WriteExtendedAttributes|
                                                        FileSystemRights.ReadAttributes |
                                                        FileSystemRights.WriteAttributes | 
                                                        FileSystemRights.ReadPermissions;

            public static readonly FileSystemRights RWD  =
                                                        FileSystemRights.ReadData   |
                                                        FileSystemRights.WriteData  |
                                                        FileSystemRights.AppendData |
                                                        FileSystemRights.ReadExtendedAttributes |
                                                        FileSystemRights.WriteExtendedAttributes|
                                                        FileSystemRights.ReadAttributes |
                                                        FileSystemRights.WriteAttributes |
                                                        FileSystemRights.Delete | 
                                                        FileSystemRights.ReadPermissions;

        }

        /// <summary>
        /// Set only by Init; it stays null when the OS login name has no matching record.
        /// </summary>
        private static UserInfo uiCurrent;

        /// <summary>
        /// Username that started UARM
        /// </summary>
        public static string UserName
        {
            // The OS login name of the process, which SelectUser matches against NICKNAME ignoring
            // case.
            get { return Environment.UserName; }
        }

        /// <summary>
        /// Current user that started UARM
        /// </summary>
        public static UserInfo Current
        {
            get { return uiCurrent; }
        }

        /// <summary>
        /// Role of current user
        /// </summary>
        public static UserRole Role
        {
            // With no record, the role is USERROLE_NONE, so CheckFileSystemRight then checks no
            // directories.
            get { return Current != null ? Current.Role : UserRole.USERROLE_NONE; }
        }

        /// <summary>
        /// Options of current user
        /// </summary>
        public static UserOptions Options
        {
            // Requires Init to have found a record; with Current null, this getter throws
            // NullReferenceException.
            get { return Current.Options; }
        }

        /// <summary>
        /// Init UARM user
        /// This function should be called on each startup after UARM_Stg
        /// </summary>
        /// <param name="bPermitEmpty">Permit to run with no users registered</param>
        public static List<string> Init(bool bPermitEmpty)
        {
            if (UarmStg.Users == null)
                throw new GalvafenException("Хранилище пользователей не инициализировано");

            // An empty user list is only an error when bPermitEmpty is false.
            if (!bPermitEmpty && UarmStg.Users.count == 0)
                throw new GalvafenException("Список пользователей не содержит ни одной записи");

            // A missing record is not an error here; uiCurrent simply stays null.
            uiCurrent = SelectUser(UserName);

            // Returns the uppercased nicknames whose stored HASH does not match; an empty list
            // means every record passed.
            return checkUserIntegrity();
            
        }

        /// <summary>
        /// Termitate UARM user
        /// This function should be called on each startup before UARM_Stg
        /// </summary>
        public static void Done()
        {
            if (uiCurrent != null)
            {
                try
                {
                    // The record is read fresh instead of saving uiCurrent, so attributes changed
                    // in storage during the session are kept. Only LastAccess and the in-memory
                    // options come from this session. If the record is gone, the resulting
                    // exception is caught and logged below.
                    UserInfo ui = SelectUser(UserName);
                    StorageAttributes attrs = UarmStg.Users.CreateAttributes();
                    byte[] props = null;

                    ui.LastAccess = DateTime.Now;
                    ui.Options = uiCurrent.Options;

                    // Save recomputes HASH for the new LastAccess, and Modificator stays as
                    // stored, so the last-change author is preserved.
                    ui.Save(ref attrs,out props);
                    UarmStg.Users.update(ui.RecordID.ToString(), props, attrs);
                }
                catch (Exception x)
                {
                    // Joins the message, any inner exception's message and stack, and the outer
                    // stack into one fatal log entry.
                    string smsg;
                    smsg = x.Message;
                    if (x.InnerException != null)
                        smsg = smsg + "\n " + x.InnerException.Message + "\n" + x.InnerException.StackTrace;
                    smsg = smsg + "\r\n" + x.StackTrace;
                    ObvezaLog.Print(LogMsgTypes.LOGMSG_FATAL,
                                "Сохранение настроек пользователя",
                                smsg);
                }
            }
        }
        /// <summary>
        /// Загрузка списка пользователей из XML файла
        /// </summary>
        /// <param name="filename">Имя XML файла</param>
        private static List<UserInfo> LoadXml(string filename)
        {
            // Collects every element named user at any depth, reading the username, fullname and
            // role attributes. A missing role attribute converts to 0, and a non-decimal one
            // throws.
            List<UserInfo> _users = new List<UserInfo>();
            using (FileStream fin = System.IO.File.OpenRead(filename))
            {
                XmlTextReader xtr = new XmlTextReader(fin);
                // A null resolver stops the reader from fetching external DTDs or entities.
                xtr.XmlResolver = null;

                while (xtr.Read())
                {
                    if (xtr.NodeType == XmlNodeType.Element)
                    {
                        if (xtr.LocalName == "user")
                        {
                            string username = xtr.GetAttribute("username");
                            string fullname = xtr.GetAttribute("fullname");
                            UserRole role = (UserRole)Convert.ToInt32(xtr.GetAttribute("role"), 10);

                            UserInfo ui = new UserInfo();
                            ui.UserName = username;
                            ui.FullName = fullname;
                            ui.Role = role;

                            _users.Add(ui);
                        }
                    }
                }
            }
            return _users;
        }

        /// <summary>
        /// Импорт списка пользователей из XML файла
        /// </summary>
        /// <param name="filename">Имя XML файла</param>
        public static UserInfo[] Import(string filename)
        {
            List<UserInfo> _users = LoadXml(filename);

            // Returns null rather than an empty array when the file holds no user elements.
            if ((_users != null) && (_users.Count > 0))
                return _users.ToArray();

            return null;
        }

        /// <summary>
        /// Загрузка записей пользователей с контрольными суммами из XML файла хранилища
        /// </summary>
        /// <param name="filename">Имя XML файла</param>
        private static List<UserInfo> LoadStoredRecords(string filename)
        {
            // Reads Record elements with the same attribute names the storage uses, plus USERNAME
            // for the modifier and HASH for the stored checksum. Missing attributes get defaults,
            // so every record can still be hashed.
            List<UserInfo> _users = new List<UserInfo>();

                // Any read or parse error is logged and yields an empty list, which
                // checkUserFileIntegrity treats as an integrity failure.
                try
                {
                    using (FileStream fin = System.IO.File.OpenRead(filename))
                    {
                        XmlTextReader xtr = new XmlTextReader(fin);
                        xtr.XmlResolver = null;
                        while (xtr.Read())
                        {
                            if (xtr.NodeType == XmlNodeType.Element)
                            {
                                if (xtr.LocalName == "Record")
                                {
                                    UserInfo ui = new UserInfo();

                                    ui.UserName = xtr.GetAttribute("NICKNAME") ?? "";
                                    ui.FullName = xtr.GetAttribute("FULLNAME") ?? "";

                                    ui.Role = (UserRole)Convert.ToInt32(xtr.GetAttribute("ROLE") ?? "0", 10);

                                    // The default text and this format string must match
                                    // UserInfo.strTimeStampFormat. The default parses to
                                    // DateTime.MinValue, the same value UserInfo's constructor
                                    // sets.
                                    ui.LastChange = DateTime.ParseExact(xtr.GetAttribute("LASTCHANGE") ?? "00010101:000000", "yyyyMMdd:HHmmss", null);
                                    ui.LastAccess = DateTime.ParseExact(xtr.GetAttribute("LASTACCESS") ?? "00010101:000000", "yyyyMMdd:HHmmss", null);

                                    ui.Modificator = xtr.GetAttribute("USERNAME")??"";
                                    ui.Hash = xtr.GetAttribute("HASH")??"";

                                    _users.Add(ui);

                                }
                            }
                        }
                    }

                }
                catch (Exception x)
                {
                    // Clearing discards records parsed before the error, so a partly readable file
                    // can never pass checkUserFileIntegrity.
                    _users.Clear();
                    ObvezaLog.Print(LogMsgTypes.LOGMSG_ERROR, "Проверка целостности УЗП", x.Message);
                }
                return _users;
        }

        /// <summary>
        /// Returns userrole name
        /// </summary>
        /// <param name="role">User role</param>
        /// <returns>User role name</returns>
        public static string GetRoleName(UserRole role)
        {
            switch (role)
            {
                case UserRole.USERROLE_ADMIN:      return "Администратор";
                case UserRole.USERROLE_ADMINSEC:    return "Администратор ИБ";
                case UserRole.USERROLE_OPERATOR:   return "Оператор";
                case UserRole.USERROLE_CONTROLLER: return "Контролер";
            }

            // USERROLE_NONE and any value not listed above fall through to this name.
            return "Не определена";
        }

        public static bool IsCurrent(string username)
        {
            // Uses current-culture uppercasing on both sides, the same comparison SelectUser
            // applies to nicknames.
            return (username.ToUpper() == UserName.ToUpper());
        }
        
        /// <summary>
        /// Returns 1 when inserted and 2 when the name already exists. No integrity check or
        /// empty-name check is done, unlike AddUserChecked.
        /// </summary>
        public static int AddUser(UserInfo ui)
        {
            UserInfo ui_tocheck = SelectUser(ui.UserName);
            if (ui_tocheck == null)
            {
                StorageAttributes attrs = UarmStg.Users.CreateAttributes();

                // LastChange and Modificator are set on the caller's object before Save, so the
                // stored HASH covers them and the caller sees the new values.
                ui.LastChange = DateTime.Now;
                ui.Modificator = uarmUsr.UserName;

                MemoryStream options = null;

                ui.Save(ref attrs, out options);

                UarmStg.Users.insert(options, attrs);
                

                return 1;
            }
            else
                return 2;
        }
        /// <summary>
        /// Returns 0 when the file integrity check fails, 3 for a blank name, 2 when the name
        /// already exists (case-insensitive) and 1 after inserting.
        /// </summary>
        public static int AddUserChecked(UserInfo ui)
        {
            if (!checkUserFileIntegrity())
            {
  
                ObvezaLog.Print(LogMsgTypes.LOGMSG_ERROR, "Добавление УЗП", "Нарушение целостности списка зарегистрированных пользователей");
                // Marks the storage through setBreak and returns 0 without inserting.
                UarmStg.Users.setBreak();
                return 0;
            }

            // Whitespace-only names count as blank; for example, "  " trims to "" and yields 3.
            if (String.IsNullOrEmpty(ui.UserName.Trim()))
                return 3;

            UserInfo ui_tocheck = SelectUser(ui.UserName);
            if (ui_tocheck == null)
            {
                StorageAttributes attrs = UarmStg.Users.CreateAttributes();

                ui.LastChange = DateTime.Now;
                ui.Modificator = uarmUsr.UserName;

                MemoryStream options = null;

                ui.Save(ref attrs, out options);

                UarmStg.Users.insert(options, attrs);

                return 1;
            }
            else
                return 2;
        }
        /// <summary>
        /// With check, AddUserChecked (integrity and blank-name checks, its result codes); else AddUser.
        /// </summary>
        public static int AddUser(UserInfo ui, bool check)
        {
            return check ? AddUserChecked(ui) : AddUser(ui);
        }
        /// <summary>
        /// Returns false only when the integrity check fails. An unknown name still returns true
        /// without deleting anything.
        /// </summary>
        public static bool DelUser(string strUserName)
        {
            if (!checkUserFileIntegrity())
            {
             
                ObvezaLog.Print(LogMsgTypes.LOGMSG_ERROR, "Удаление УЗП", "Нарушение целостности списка зарегистрированных пользователей");
                UarmStg.Users.setBreak();
                return false;
            }
            UserInfo ui = SelectUser(strUserName);
            if (ui != null)
                UarmStg.Users.delete(ui.RecordID.ToString());
            return true;
        }
        public static bool UpdUser(UserInfo ui)
        {
            if (!checkUserFileIntegrity())
            {
              
                ObvezaLog.Print(LogMsgTypes.LOGMSG_ERROR, "Изменение УЗП", "Нарушение целостности списка зарегистрированных пользователей");
                UarmStg.Users.setBreak();
                return false;
            }
            // The record is found by ui.UserName, so the nickname itself cannot be changed here;
            // only FullName and Role are copied over. It is loaded without options, and
            // updateAttributes rewrites only the attributes.
            UserInfo original = SelectUser(ui.UserName, false);
            if (original != null)
            {
                original.FullName = ui.FullName;
                original.Role = ui.Role;
                original.LastChange = DateTime.Now;
                original.Modificator = uarmUsr.UserName;

                StorageAttributes attrs = UarmStg.Users.CreateAttributes();
                byte[] props = null;

                // Save is called to recompute HASH for the changed fields; the serialized options
                // in props are not used.
                original.Save(ref attrs, out props);

                UarmStg.Users.updateAttributes(original.RecordID.ToString(), attrs);
            }
            // Returns true also when no record matches the name.
            return true;
           
        }

        public static void SetUserRole(string strUserName, UserRole role)
        {
            // Unlike UpdUser, this method runs no file integrity check before writing.
            UserInfo original = SelectUser(strUserName, false);
            if (original != null)
            {
                StorageAttributes attrs = UarmStg.Users.CreateAttributes();
                byte[] props = null;

                original.LastChange = DateTime.Now;
                original.Modificator = uarmUsr.UserName;
                original.Role = role;

                original.Save(ref attrs, out props);
                
                UarmStg.Users.updateAttributes(original.RecordID.ToString(), attrs);
            }
        }

        public static UserInfo GetUser(string strUserName)
        {
            // Loads the options blob as well; use the two-argument overload to skip it.
            return SelectUser(strUserName, true);
        }

        public static UserInfo GetUser(string strUserName, bool withOptions)
        {
            return SelectUser(strUserName, withOptions);
        }

        public static UserInfo[] GetUsers()
        {
            return GetUsers(true);
        }

        public static UserInfo[] GetUsers(bool withOptionsFlag)
        {
            return SelectUsers(withOptionsFlag);
        }

        private static UserInfo[] SelectUsers(bool withOptionsFlag)
        {
            // find(null) returns every record id; each record is then read once, with or without
            // its options blob.
            string[] ids = UarmStg.Users.find(null);

            if ((ids != null) && (ids.Length != 0))
            {
                List<UserInfo> ui = new List<UserInfo>(ids.Length);

                foreach (string recid in ids)
                {
                    StorageAttributes attrs = null;
                    byte[] options = null;

                    if (withOptionsFlag)
                        UarmStg.Users.select(recid, out options, out attrs);
                    else
                        UarmStg.Users.selectAttributes(recid, out attrs);

                    // When options are not requested, options stays null and Load leaves Options
                    // to be created empty on first use.
                    UserInfo ui_temp = UserInfo.Load(attrs,options);

                    ui.Add(ui_temp);
                }

                return ui.ToArray();
            }

            // Returns null rather than an empty array when storage has no records.
            return null;
        }

        private static UserInfo SelectUser(string strUserName)
        {
            return SelectUser(strUserName, true);
        }

        private static UserInfo SelectUser(string strUserName, bool withOptionsFlag)
        {
            // A linear scan that reads the attributes of every record until the first nickname
            // match, so the cost grows with the number of users.
            string[] ids = UarmStg.Users.find(null);

            if ((ids != null) && (ids.Length != 0))
            {
                foreach (string recid in ids)
                {
                    StorageAttributes attrs = null;
                    byte[] options = null;

                    UarmStg.Users.selectAttributes(recid, out attrs);

                    if (attrs["NICKNAME"].ToUpper() == strUserName.ToUpper())
                    {
                        if (withOptionsFlag)
                        {
                            // Reads the matched record again, this time with its options blob;
                            // attrs is replaced by the same record's attributes.
                            UarmStg.Users.select(recid, out options, out attrs);
                        }


                        UserInfo ui = UserInfo.Load(attrs, options);

                        return ui;
                    }
                }
            }

            return null;
        }
        public static List<string> checkUserIntegrity()
        {
            List<string> lp = new List<string>(); //список пользователей с нарушенной контрольной суммой
            string[] ids = UarmStg.Users.find(null);

            if ((ids != null) && (ids.Length != 0))
            {
                foreach (string recid in ids)
                {
                    StorageAttributes attrs = null;

                    // Hashes are recomputed from what the storage API returns, not from the
                    // usr.rec file that checkUserFileIntegrity reads.
                    UarmStg.Users.selectAttributes(recid, out attrs);
                    if (!UserInfo.checkHash(attrs))
                        lp.Add(attrs["NICKNAME"].ToUpper());
                    
                }
            }
             return lp;
        }
        public static  bool checkUserFileIntegrity()
        //Правильность целостности УЗП из файла
        {
            bool ret = true;
            // The file is located under the UsrStg directory as usr/usr.rec and parsed directly,
            // bypassing UarmStg.
            string filename = Path.Combine( UarmCfg.Directories.Common.UsrStg, "usr", "usr.rec");
       
            List<UserInfo> _users = LoadStoredRecords(filename);
            // A file with no readable Record elements fails, so the checked add, delete and update
            // operations refuse to run against an empty or unreadable file.
            if (_users.Count == 0)
                return false;

            foreach (UserInfo ui in _users)
            {
               
                // Each record is checked even after a mismatch, and any single mismatch makes the
                // result false.
                byte[] byShaHash = Convert.FromBase64String(ui.Hash);
                byte[] b1 = UserInfo.CalcHash(ui);
                if (!Comparator.CompareHash(b1, byShaHash))
                    ret = false;
                
            }
            return ret;
                
    }
        /// <summary>
        /// Check that current user is admin
        /// </summary>
        /// <returns>true if suxcessful</returns>
        public static bool IsAdmin()
        {
            WindowsIdentity identity  = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            // The check is made against the Windows token of the running process.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Check that current user is user
        /// </summary>
        /// <returns>true if suxcessful</returns>
        public static bool IsUser()
        {
            WindowsIdentity identity  = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            // computer restriction
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                return false;

            // user role
            return principal.IsInRole(WindowsBuiltInRole.User) ||
                   principal.IsInRole(WindowsBuiltInRole.PowerUser);
        }

        /// <summary>
        /// Check that user is present in OS
        /// </summary>
        /// <param name="strUser">user name</param>
        /// <returns>true if successful</returns>
        public static bool IsUserPresent(string strUser)
        {
            string [] users = uarmSec.ListUser();

            // Names are compared ignoring case; a null or empty list from uarmSec.ListUser gives
            // false.
            if ((users != null) && users.Length > 0)
            {
                foreach (string us in users)
                {
                    if (String.Compare(strUser, us, true) == 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check access rights to directories
        /// </summary>
        /// <returns>true if successful</returns>
        public static bool CheckFileSystemRight()
        {
            // Maps each directory to the rights it must grant under the current role.
            // Dictionary.Add throws if two configured directories are the same string; only UsrStg
            // is guarded with ContainsKey.
            Dictionary<string, FileSystemRights> dirs =
                new Dictionary<string, FileSystemRights>();

            switch (uarmUsr.Role)
            {
                case UserRole.USERROLE_ADMIN   : 
                    dirs.Add(UarmCfg.Directories.Common.Bin, DirectoryRights.FULL);
                    dirs.Add(UarmCfg.Directories.Common.Cfg, DirectoryRights.RWD );
                    dirs.Add(UarmCfg.Directories.Common.Log, DirectoryRights.RW  );

                    dirs.Add(UarmCfg.Directories.Common.Xsd, DirectoryRights.RWD );
                    dirs.Add(UarmCfg.Directories.Common.Tmp, DirectoryRights.RWD );
                    dirs.Add(UarmCfg.Directories.Common.Hlp, DirectoryRights.RWD );

                    if (!dirs.ContainsKey(UarmCfg.Directories.Common.UsrStg))
                        dirs.Add(UarmCfg.Directories.Common.UsrStg, DirectoryRights.RWD);


                    break;
                case UserRole.USERROLE_ADMINSEC: 
                    dirs.Add(UarmCfg.Directories.Common.Bin, DirectoryRights.FULL);
                    dirs.Add(UarmCfg.Directories.Common.Cfg, DirectoryRights.RWD );
                    dirs.Add(UarmCfg.Directories.Common.Log, DirectoryRights.RWD );

                    dirs.Add(UarmCfg.Directories.Common.Xsd, DirectoryRights.R   );
                    dirs.Add(UarmCfg.Directories.Common.Tmp, DirectoryRights.RWD );
                    dirs.Add(UarmCfg.Directories.Common.Hlp, DirectoryRights.R   );

                    if (!dirs.ContainsKey(UarmCfg.Directories.Common.UsrStg))
                        dirs.Add(UarmCfg.Directories.Common.UsrStg, DirectoryRights.RW);

                    break;
                case UserRole.USERROLE_OPERATOR :
                    dirs.Add(UarmCfg.Directories.Common.Bin, DirectoryRights.RX  );
                    dirs.Add(UarmCfg.Directories.Common.Cfg, DirectoryRights.RW  );
                    dirs.Add(UarmCfg.Directories.Common.Log, DirectoryRights.RW  );

                    dirs.Add(UarmCfg.Directories.Common.Xsd, DirectoryRights.R   );
                    dirs.Add(UarmCfg.Directories.Common.Tmp, DirectoryRights.RWD );
                    dirs.Add(UarmCfg.Directories.Common.Hlp, DirectoryRights.R   );

                   if (!dirs.ContainsKey(UarmCfg.Directories.Common.UsrStg))
                       dirs.Add(UarmCfg.Directories.Common.UsrStg, DirectoryRights.RW);
                    
                    break;
                // USERROLE_NONE and any unlisted role check no directories, so the method returns
                // true.
                case UserRole.USERROLE_NONE: 
                    break;
            }

            foreach(string curdir in dirs.Keys)
            {
                FileSystemRights rCurrent;

                Console.Write("Проверка доступа к {0} ({1})...", curdir, dirs[curdir].ToString());

                // The first directory that fails throws, and directories checked earlier have
                // already printed OK. A missing directory fails with current rights 0.
                if (CheckDirSecurity(curdir, dirs[curdir], out rCurrent) == false)
                {
                    Console.WriteLine("ERROR.({0})",rCurrent);

                    throw new
                        GalvafenException("Ошибка проверки доступа к каталогу "+curdir+
                                        "\nТекущие права: "+rCurrent.ToString()+
                                        "\nНеобходимые права: "+dirs[curdir].ToString());
                }

                // Only successful checks are written to the log.
                UarmCfg.PrintToLog(string.Format("Проверка доступа успешна "+
                                "для {0} ( Имеющиеся:{1}; Необходимые:{2} )",
                                curdir, rCurrent.ToString(), dirs[curdir].ToString()));

                Console.WriteLine("OK.({0})",rCurrent);
            }

            return true;
        }

        /// <summary>
        /// Check access rights to directory
        /// </summary>
        /// <param name="strDir">directory</param>
        /// <param name="rights">checked rights</param>
        /// <param name="rightsCurr">current rights</param>
        /// <returns>true if successful</returns>
        private static bool CheckDirSecurity(string strDir, FileSystemRights rights, out FileSystemRights rightsCurr)
        {
            // Stays 0 when the directory is missing or has no security descriptor.
            rightsCurr = 0;

            DirectoryInfo diTmp = new DirectoryInfo(strDir);
            if (diTmp.Exists == false)
                return false;

            DirectorySecurity dsTmp = diTmp.GetAccessControl();
            if (dsTmp != null)
            {
                AuthorizationRuleCollection arc =
                    dsTmp.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));

                WindowsIdentity wiCur = WindowsIdentity.GetCurrent();
                FileSystemRights rAllow = 0;
                FileSystemRights rDeny = 0;

                // Rules include inherited ones and are resolved to security identifiers. Only rules
                // for the current user or one of its groups that apply to the directory itself count.
                foreach (AuthorizationRule ar in arc)
                {
                    if (ar is FileSystemAccessRule)
                    {
                        FileSystemAccessRule fsarTmp = (FileSystemAccessRule)ar;

                        // InheritOnly rules apply only to children, not to this directory.
                        if ((fsarTmp.PropagationFlags & PropagationFlags.InheritOnly) != 0)
                            continue;

                        // Rules were fetched as SecurityIdentifier, so they compare directly with
                        // the user's SID and the group SIDs of the process token.
                        if (!ar.IdentityReference.Equals(wiCur.User) &&
                            (wiCur.Groups == null || !wiCur.Groups.Contains(ar.IdentityReference)))
                            continue;

                        if (fsarTmp.AccessControlType == AccessControlType.Deny)
                            rDeny |= fsarTmp.FileSystemRights;
                        else
                            rAllow |= fsarTmp.FileSystemRights;
                    }
                }

                // Deny wins regardless of rule order. For example, allowing FullControl and
                // denying Delete leaves FullControl without Delete, which then fails RWD.
                rightsCurr = rAllow & ~rDeny;

                // It passes when the effective rights contain every required bit. For example,
                // FullControl contains RWD, so it passes, while Read lacks WriteData, so it fails.
                return ((rightsCurr | rights) == rightsCurr);
            }

            // A null security descriptor is treated as a failed check.
            return false;
        }
    }
}
