/*
 * Holds the application's configuration behind static accessors over one shared UarmCfgData
 * instance, which an Init overload creates and loads and Done saves and drops. Plain settings read
 * and write strings through cfgData.Get/Set, with flags stored as "1"/"0", while each gate lives
 * in its own section named "GatePrm-" plus the gate name and is built by GatePrm from InputCheck,
 * PointInterface, Signatura and envelope parts saved under that same section. Anything that
 * touches cfgData needs a successful Init first; before that, or after Done, cfgData is null and
 * the accessors throw NullReferenceException. The Init(string, out string) overload also writes a
 * default configuration with one gate when the file is missing or cannot be loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using obveza.Tools;
using obveza.Logs;
using obveza.Transport;

namespace uarm.Cfg
{
	public static class UarmCfg
	{
		/// <summary>
		/// Becomes true only once a load has succeeded and false again in Done; volatile so a
		/// thread reading Inited sees the latest write.
		/// </summary>
		private static volatile bool bInited = false;
		/// <summary>
		/// The single store behind every accessor in this class; null until Init creates it and
		/// again after Done.
		/// </summary>
		private static UarmCfgData cfgData = null;

		/// <summary>
		/// Static field initialisers run in declaration order, so this table must stay above the
		/// two collections below that index into it, or they would read null. MQ and SVK_MQ share
		/// one display text.
		/// </summary>
		public static readonly IReadOnlyDictionary<InterfaceType, string> InterfaceTypes = new Dictionary<InterfaceType, string>
		{
			{ InterfaceType.File, "Файловая система" },
			{ InterfaceType.MQ, "IBM WebSphere MQ" },
			{ InterfaceType.SVK_MQ, "IBM WebSphere MQ" },
            { InterfaceType.SVK_HTTP, "HTTP"}
        };

        // Combo box lists of the gate page: the client side and the CBR (COI) side.
        public static readonly IReadOnlyDictionary<InterfaceType, string> ClientInterfaceTypeCollection = new Dictionary<InterfaceType, string>
        {
            { InterfaceType.File, InterfaceTypes[InterfaceType.File] },
            { InterfaceType.MQ, InterfaceTypes[InterfaceType.MQ] },
            { InterfaceType.Amqp, "AMQP" }
        };

        /// <summary>
        /// Built from InterfaceTypes entries, so a text changed there changes here too; Amqp is
        /// offered only on the client side.
        /// </summary>
        public static readonly IReadOnlyDictionary<InterfaceType, string> CoiInterfaceTypeCollection = new Dictionary<InterfaceType, string>
        {
            { InterfaceType.File, InterfaceTypes[InterfaceType.File] },
            { InterfaceType.SVK_MQ, InterfaceTypes[InterfaceType.SVK_MQ] },
            { InterfaceType.SVK_HTTP, InterfaceTypes[InterfaceType.SVK_HTTP] }
        };

        #region LogParams
        /// <summary>
        /// Flags here read true only for the stored text "1"; a missing key or any other text reads
        /// as false.
        /// </summary>
        public static class LogParams
        {
            public static string SectionName { get => @"LogParams";}
            public static bool useEventLog// настройки eventlog
            {
                get { return cfgData.Get(SectionName, @"useEventLog") == "1"; }
                set { cfgData.Set(SectionName, @"useEventLog", value ? @"1" : @"0"); }
            }
            public static bool useSysLog// настройки syslog
            {
                get { return cfgData.Get(SectionName, @"useSysLog") == "1"; }
                set { cfgData.Set(SectionName, @"useSysLog", value ? @"1" : @"0"); }
            }
            public static string sysLogHost
            {
                get { return cfgData.Get(SectionName, @"sysLogHost"); }
                set { cfgData.Set(SectionName, @"sysLogHost", value); }
            }
            /// <summary>
            /// Kept as text and passed on unparsed to ObvezaLogsConfig.
            /// </summary>
            public static string sysLogPort
            {
                get { return cfgData.Get(SectionName, @"sysLogPort"); }
                set { cfgData.Set(SectionName, @"sysLogPort", value); }
            }
            public static string sysLogProtocol
            {
                get { return cfgData.Get(SectionName, @"sysLogProtocol"); }
                set { cfgData.Set(SectionName, @"sysLogProtocol", value); }
            }
            public static bool UseMail
            {
                get { return cfgData.Get(SectionName, @"UseMail") == "1"; }
                set { cfgData.Set(SectionName, @"UseMail", value ? @"1" : @"0"); }
            }
            public static string MailAddress
            {
                get { return cfgData.Get(SectionName, @"MailAddress"); }
                set { cfgData.Set(SectionName, @"MailAddress", value); }
            }
            /// <summary>
            /// Генерим настройки ObvezaLog для всех компонентов КП
            /// </summary>
            /// <returns></returns>
            public static ObvezaLogsConfig makeObvezaLogsConfig()
            {
                // A snapshot taken at call time: each property is read once here, so later changes
                // to these settings need a new call. SysLogSource is fixed, not configured.
                var res = new ObvezaLogsConfig()
                {
                    UseEventLog = useEventLog,
                    UseMail = UseMail,
                    MailAddress = MailAddress,
                    UseSysLog = useSysLog,
                    SysLogHost = sysLogHost,
                    SysLogPort = sysLogPort,
                    SysLogProtocol = sysLogProtocol,
                    SysLogSource = @"ARM OBVEZA-N"
                };

                return res;
            }
        }
        #endregion LogParams

        /// <summary>
        /// Always logs at debug level.
        /// </summary>
        public static void PrintToLog(string strValue)
		{
			PrintToLog(LogMsgTypes.LOG_MSG_TYPE_DBG, strValue);
		}

		private static void PrintToLog(LogMsgTypes msg_type, string strValue)
		{
			// Logging failures are swallowed so that callers such as Init's catch block, which log
			// before rethrowing, are not interrupted by an error from the log itself.
			try
			{
                ObvezaLog.Print(msg_type, @"Конфигурация", strValue);
			}
			catch(System.Exception){}
        }

        /// <summary>
        /// Delegates to the store, so it throws before Init.
        /// </summary>
        public static bool Modified { get { return  cfgData.Modified; } }

        #region Common
        /// <summary>
        /// SetCommonDefaults fills this with Environment.MachineName.
        /// </summary>
        public static string InstallMachineName
        {
            get { return cfgData.Get("Common", "InstallMachineName"); }
            set { cfgData.Set("Common", "InstallMachineName", value); }
        }

        public static string MaxDegreeOfParallelism//степень параллельности при проверке подписей в архивах
        {
            get
            {
                string strValue = cfgData.Get("Common", "MaxDegreeOfParallelism");
                // An unset value or "0" reads as "1", so callers always get at least one degree of
                // parallelism.
                return strValue == "0" || string.IsNullOrEmpty(strValue) ? "1" : strValue;
            }
            set { cfgData.Set("Common", "MaxDegreeOfParallelism", value); }
        }

        /// <summary>
        /// Needs cfgData, unlike CommonFileExists below.
        /// </summary>
        public static string CommonFileName
        {
            get { return cfgData.GetCfgFileName(); }
        }

        /// <summary>
        /// Only tells whether the file exists, not whether it can be loaded.
        /// </summary>
        public static bool CommonFileExists
        {
            get
            {
                // Uses a fresh instance so it works before Init has created cfgData.
                UarmCfgData cfg_data = new UarmCfgData();
                return File.Exists(cfg_data.GetCfgFileName());
            }
        }

        public static ConfigStage Stage
        {
            get
            {
                string strValue = cfgData.Get("Common", "ConfigStage");
                // An unset stage reads as 0; a non-numeric value throws FormatException.
                return (ConfigStage)(string.IsNullOrEmpty(strValue) ? 0 : int.Parse(strValue));
            }
            // Stored as the enum's integer value in decimal text.
            set { cfgData.Set("Common", "ConfigStage", ((int)value).ToString()); }
        }

        /// <summary>
        /// A failed Init(bool) leaves this as it was before the call.
        /// </summary>
        public static bool Inited
        {
            get { return bInited; }
        }

        #region Directories
        public static class Directories
        {
            /// <summary>
            /// Computed from the entry assembly's location on every read, not stored in the
            /// configuration.
            /// </summary>
            public static string Root
            {
                get
                {
                    // Root is the parent of the executable's folder, so for an exe under X\Bin,
                    // Root is X.
                    string strExecutablePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    DirectoryInfo dir = new DirectoryInfo(strExecutablePath);
                    // If the executable sits in a drive root, Parent is null and this throws
                    // NullReferenceException.
                    return dir.Parent.FullName;
                }
            }
            public static class Common
            {
                private const string SECTION_NAME = "Common";
                /// <summary>
                /// These folders are fixed under Root and cannot be configured; Tmp is the only
                /// stored directory.
                /// </summary>
                public static string Bin { get { return Path.Combine(Root, "Bin"); } }
                public static string Cfg { get { return Path.Combine(Root, "Cfg"); } }
                public static string UsrStg { get { return Path.Combine(Root, "Stg"); } }
                public static string Xsd { get { return Path.Combine(Root, "Xsd"); } }
                public static string Log { get { return Path.Combine(Root, "Log"); } }
                public static string Hlp { get { return Path.Combine(Root, "Hlp"); } }
                /// <summary>
                /// Stored in the Common section under TmpDirectory; SetCommonDefaults sets it to
                /// Root\Tmp.
                /// </summary>
                public static string Tmp
                {
                    get { return cfgData.Get(SECTION_NAME, @"TmpDirectory"); }
                    set { cfgData.Set(SECTION_NAME, @"TmpDirectory", value); }
                }
                /// <summary>
                /// SetCommonDefaults and getDefaultSndDir build this same Root\Exg path themselves
                /// rather than reading it here.
                /// </summary>
                public static string Exg { get { return Path.Combine( Root, "Exg" ); } }
            }
        }
        #endregion Directories

        public static class ClientInfo
        {
            private const string SECTION_NAME = "ClientInfo";
            /// <summary>
            /// Stored under the key "UIS" in the ClientInfo section.
            /// </summary>
            public static string Uis
            {
                get { return cfgData.Get(SECTION_NAME, "UIS"); }
                set { cfgData.Set(SECTION_NAME, "UIS", value); }
            }
        }

        public class OIDPrm
        {
            /// <summary>
            /// This section is separate from the per-gate signature settings, which live inside
            /// each "GatePrm-" section.
            /// </summary>
            private const string SECTION_NAME = "Signatura";
            public static string KeyOID
            {
                get { return cfgData.Get(SECTION_NAME, "KeyOID"); }
                set { cfgData.Set(SECTION_NAME, "KeyOID", value); }
            }
            /// <summary>
            /// Stored as decimal text; SetCommonDefaults sets both periods to 30.
            /// </summary>
            public static int CertCheckPeriod
            {
                get
                {
                    string strValue = cfgData.Get(SECTION_NAME, "CertCheckPeriod");
                    // An unset period reads as 0; a non-numeric value throws.
                    return String.IsNullOrEmpty(strValue) ? 0 : Convert.ToInt32(strValue);
                }
                set
                {
                    cfgData.Set(SECTION_NAME, "CertCheckPeriod", value.ToString());
                }
            }

            public static int KeyCheckPeriod
            {
                get
                {
                    string strValue = cfgData.Get(SECTION_NAME, "KeyCheckPeriod");
                    // Same rule as CertCheckPeriod: unset reads as 0 and non-numeric text throws.
                    return String.IsNullOrEmpty(strValue) ? 0 : Convert.ToInt32(strValue);
                }
                set
                {
                    cfgData.Set(SECTION_NAME, "KeyCheckPeriod", value.ToString());
                }
            }
        }
        /// <summary>
        /// One branch entry of InputCheck, stored as a single text line; a new instance is active
        /// until set otherwise.
        /// </summary>
        public class BranchInfo
        {
            public string Uis { get; set; }
            public string To { get; set; }
            public string ToOID { get; set; }
            public bool IsActive { get; set; } = true;
            public override string ToString()
            {
                // For Uis "123", To "x", ToOID "1.2" and active, this gives "123;x;1.2;True"; bool
                // prints as True/False, which Convert.ToBoolean reads back.
                return string.Format("{0};{1};{2};{3}", Uis, To, ToOID, IsActive);
            }
            public void FromString(string str)
            {
                // An empty entry becomes an inactive branch with empty fields.
                if (string.IsNullOrEmpty(str))
                {
                    ToOID = To = Uis = "";
                    IsActive = false;
                    return;
                }

                // A malformed entry is kept with whatever fields parsed before the failure; with
                // fewer than four parts, IsActive keeps its previous value.
                try {
                    var strs = str.Split(';');
                    // For "123;x" Uis and To are set, strs[2] throws IndexOutOfRangeException, and
                    // ToOID keeps its old value (null on a fresh instance).
                    Uis = strs[0]; To = strs[1]; ToOID = strs[2];
                    IsActive = Convert.ToBoolean(strs[3]);
                }
                catch (Exception) { }
            }
        }
        
        /// <summary>
        /// Input-control settings for the client and COI sides plus the branch list; only
        /// BranchInfoList gets custom storage, every other property goes to ConfigSection's
        /// handling.
        /// </summary>
        public class InputCheck : ConfigSection
        {
            /// <summary>
            /// Added in front of key names in the gate section, giving for example the key
            /// "chk-BranchInfoList".
            /// </summary>
            const string subSectionPrefix = "chk-";

            public bool validateCli { get; set; }
            public bool checkSignCli { get; set; }
            public bool checkModeCli { get; set; }
            public bool monitorFromCli { get; set; }
            public bool validateCOI { get; set; }
            public bool checkSignCOI { get; set; }
            public bool checkModeCOI { get; set; }
            public bool monitorFromCOI { get; set; }
            public bool transmitKvit { get; set; }
            /// <summary>
            /// Holds BranchInfo items only: the other members cast each item to BranchInfo, so any
            /// other type added here throws InvalidCastException there.
            /// </summary>
            public ArrayList BranchInfoList { get; set; } = new ArrayList();
            /// <summary>
            /// Does not check for duplicates; with two entries of the same Uis, getBranchInfo
            /// returns the first and delBranch(BranchInfo) removes both.
            /// </summary>
            public void addBranch(BranchInfo bi)
            {
                BranchInfoList.Add(bi);
            }
            public void delBranch(BranchInfo bi)
            {
                // Walks backwards so RemoveAt does not skip entries; removes all branches with the
                // same Uis.
                for (int i = BranchInfoList.Count - 1; i >= 0; i--)
                    if (((BranchInfo)BranchInfoList[i]).Uis == bi.Uis)
                        BranchInfoList.RemoveAt(i);
            }
            /// <summary>
            /// An index out of range is ignored without error.
            /// </summary>
            public void delBranch(int index)
            {
                if (index >= 0 && index < BranchInfoList.Count)
                    BranchInfoList.RemoveAt(index);
            }
            /// <summary>
            /// Linear search with case-sensitive ordinal comparison; returns null when no branch
            /// has this Uis.
            /// </summary>
            public BranchInfo getBranchInfo(string uis)
            {
                foreach (BranchInfo bi in BranchInfoList)
                {
                    if (bi.Uis == uis)
                        return bi;
                }
                return null;
            }
            protected override string getSubSectionPrefix()
            {
                return subSectionPrefix;
            }
            /// <summary>
            /// The branch list cannot be stored as a plain property, so it is written as an array
            /// of "Uis;To;ToOID;IsActive" strings.
            /// </summary>
            protected override void savePropertyValue(CfgData cfg_data, PropertyInfo fi, string section_name)
            {
                if (fi.Name == @"BranchInfoList")
                    saveBranchesInfo(cfg_data, fi, section_name);
                else base.savePropertyValue(cfg_data, fi, section_name);
            }
            private void saveBranchesInfo(CfgData cfg_data, PropertyInfo fi, string section_name)
            {
                // With branches "123;x;1.2;True" and "456;y;1.3;False" this writes a two-element
                // array under "chk-BranchInfoList"; an empty list writes an empty array.
                List<string> branches_list = new List<string>(BranchInfoList.Count);
                foreach (BranchInfo bi in BranchInfoList)
                    branches_list.Add(bi.ToString());
                // write the branches string in the config file
                cfg_data.SetArray(section_name, getSubSectionPrefix() + fi.Name, branches_list.ToArray());
            }
            protected override void loadPropertyValue(CfgData cfg_data, PropertyInfo fi, string section_name)
            {
                if (fi.Name == @"BranchInfoList")
                    loadBranchesInfo(cfg_data, fi, section_name);
                else base.loadPropertyValue(cfg_data, fi, section_name);
            }
            private void loadBranchesInfo(CfgData cfg_data, PropertyInfo fi, string section_name)
            {
                // load from the config file the branches string
                string[] strBranchInfo = cfg_data.GetArray(section_name, getSubSectionPrefix() + fi.Name);
                // Clears first so reloading does not duplicate branches.
                BranchInfoList.Clear();
                // form branches information from strings
                foreach (string str_bi in strBranchInfo)
                {
                    // An empty stored element still adds an entry, as an inactive branch with
                    // empty fields.
                    BranchInfo bi = new BranchInfo();
                    bi.FromString(str_bi);
                    addBranch(bi);
                }
            }
        }

        public class PointInterface : ConfigSection
        {
            const string subSectionPrefix = "int-";
            public InterfaceType interfaceClient { get; set; } = InterfaceType.File;
            public InterfaceType interfaceCOI { get; set; } = InterfaceType.File;
            public bool SndActive { get; set; }
            public bool RcvActive { get; set; }
            public string CliDir { get; set; }
            public string SndDir { get; set; }
            public string OutDir { get; set; }
            public string IncDir { get; set; }
            public string RcvDir { get; set; }
            public string ErrDir { get; set; }
            public string MsgErrDir { get; set; }
            public string InfoDir { get; set; }
            public string CliQueue { get; set; }
            public string RcvQueue { get; set; }
            public string ErrQueue { get; set; }
            public string MsgErrQueue { get; set; }
            public string InfoQueue { get; set; }
            public int Interval { get; set; }
            public bool RcvOverwrite { get; set; }
            public bool RcvSplitReceiver { get; set; }
            public bool RcvSplitFrom { get; set; }
            public bool OutOverwrite { get; set; }
            public bool OutSplitAuthor { get; set; }
            public bool OutSplitTo { get; set; }
            public bool useDIME { get; set; }
            public bool MakeErrMsg { get; set; }
            public string AmqpFromClientQueue { get; set; }
            public string AmqpToClientQueue { get; set; }
            public string AmqpErrorQueue { get; set; }
            public string AmqpErrorMessageQueue { get; set; }
            public string AmqpInfoQueue { get; set; }
            public bool IsAmqpSslEnabled { get; set; }
            public string AmqpClientSslUserName { get; set; }
            public string AmqpClientSslPassword { get; set; }
            public void setDefaultSndDir(string gp_name)
            {
                SndDir = getDefaultSndDir(gp_name);
            }
            public string getDefaultSndDir(string gp_name)
            {
                string strExgDir = Path.Combine(Directories.Root, "Exg");
                return @"file://" + Path.Combine(Path.Combine(strExgDir, "snd"), gp_name);
            }
            protected override string getSubSectionPrefix()
            {
                return subSectionPrefix;
            }

        }

        /// <summary>
        /// Signature settings of one gate, stored by ConfigSection under the "sgn-" prefix;
        /// SetCommonDefaults gives the defaults.
        /// </summary>
        public class Signatura : ConfigSection
        {
            const string subSectionPrefix = "sgn-";
            public string profileName { get; set; }
            public ZKMethod ZKMethodSign { get; set; }
            public ZKMethod ZKMethodCheck { get; set; }
            public string KASignOIDs { get; set; }
            public string ZKSignOIDs { get; set; }
            public string KACheckOIDs { get; set; }
            public string ZKCheckOIDs { get; set; }
            public string CryptOID { get; set; }
            public string ReglamentOID { get; set; }

            protected override string getSubSectionPrefix()
            {
                return subSectionPrefix;
            }
        }

        /// <summary>
        /// One gate, kept in the section gatePrmPrefix + Name, for example "GatePrm-obveza"; Name,
        /// SvkParameters and NotificationParameters are not declared here and come from
        /// GateParameters.
        /// </summary>
        public class GatePrm : GateParameters
        {
            public const string gatePrmPrefix = "GatePrm-";

            /// <summary>
            /// Creates every part up front so Save and Load never meet a null child.
            /// </summary>
            public GatePrm(string name = null) : base(name)
            {
                inputCheck = new UarmCfg.InputCheck();
                pointInterface = new UarmCfg.PointInterface();
                signatura = new UarmCfg.Signatura();
                envelope = new EnvelopeConfig();
            }
            public string description { get; set; }
            public bool active { get; set; }
            public UarmCfg.InputCheck inputCheck { get; set; }
            public UarmCfg.PointInterface pointInterface { get; set; }
            public UarmCfg.Signatura signatura { get; set; }
            public EnvelopeConfig envelope { get; set; }
            public static void AddGate(UarmCfg.GatePrm gatePrm)
            {
                // GatePrmList is rebuilt from the file on every get, so this Add only changes a
                // temporary list; the gate is stored by Save.
                GatePrmList.Add(gatePrm);
            }

            /// <summary>
            /// Saves this gate into an empty, non-logging instance and compares that section with
            /// the loaded one; an unnamed gate always reports false.
            /// </summary>
            public bool Changed()
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    UarmCfgData new_cfg_data = new UarmCfgData(false);
                    this.Save(new_cfg_data);
                    // The comparison is against the shared cfgData, so it needs Init to have run.
                    return !new_cfg_data.hasEqualSection(cfgData, gatePrmPrefix + Name);
                }
                return false;
            }

            public void Save(UarmCfgData cfg_data = null)
            {
                // Null means write into the shared configuration.
                if (cfg_data == null)
                    cfg_data = cfgData;
                try
                {
                    // An unnamed gate is not written at all; errors are logged and not rethrown.
                    if (!string.IsNullOrEmpty(Name))
                    {
                        // Writes the fixed keys first, then lets each part add its own prefixed
                        // keys to the same section; active is stored as "1" or "0".
                        cfg_data.Set(gatePrmPrefix + Name, @"name", Name);
                        cfg_data.Set(gatePrmPrefix + Name, @"fullName", description);
                        cfg_data.Set(gatePrmPrefix + Name, @"active", active ? @"1" : @"0");
                        inputCheck.Save(cfg_data, gatePrmPrefix + Name);
                        pointInterface.Save(cfg_data, gatePrmPrefix + Name);
                        signatura.Save(cfg_data, gatePrmPrefix + Name);
                        envelope.Save(cfg_data, gatePrmPrefix + Name);
                        // SvkParameters and NotificationParameters are written like the four local
                        // parts, under the same section.
                        this.SvkParameters.Save(cfg_data, gatePrmPrefix + Name);
                        this.NotificationParameters.Save(cfg_data, gatePrmPrefix + Name);
                    }//if
                }
                catch (Exception e)
                {
                    ObvezaLog.Print(LogMsgTypes.LOG_MSG_TYPE_ERR, Properties.Resources.actionConfigDataWriting, e.Message);
                    ObvezaLog.Print(LogMsgTypes.LOG_MSG_TYPE_TRACE, Properties.Resources.actionConfigDataWriting, e.ToString());
                }
            }//Save
            /// <summary>
            /// Takes the full section name including the "GatePrm-" prefix, not the bare gate name.
            /// </summary>
            public void Load(string pGateName)
            {
                try
                {
                    string conf_name = pGateName;

                    // Name comes from the stored "name" key, not from the section name, so both
                    // must agree for Save to write back to the same section.
                    Name = cfgData.Get(conf_name, @"name");
                    description = cfgData.Get(conf_name, @"fullName");
                    // A missing active key reads as false.
                    active = cfgData.Get(conf_name, @"active") == @"1";

                    inputCheck.Load(cfgData, conf_name);
                    pointInterface.Load(cfgData, conf_name);
                    signatura.Load(cfgData, conf_name);
                    envelope.Load(cfgData, conf_name);
                    this.SvkParameters.Load(cfgData, conf_name);
                    // An exception from any part is logged and swallowed, leaving the gate partly
                    // loaded with no error for the caller.
                    this.NotificationParameters.Load(cfgData, conf_name);
                }
                catch (Exception e)
                {
                    ObvezaLog.Print(LogMsgTypes.LOG_MSG_TYPE_ERR, Properties.Resources.actionConfigDataReading, e.Message);
                    ObvezaLog.Print(LogMsgTypes.LOG_MSG_TYPE_TRACE, Properties.Resources.actionConfigDataReading, e.ToString());
                }
            }
        }
        #endregion Common

        #region GatePrmList
        /// <summary>
        /// Builds new GatePrm objects on every call, so edits to the returned items are not written
        /// until their Save is called.
        /// </summary>
        public static ArrayList GatePrmList
		{
			// Loads every gate from the store on each read, in the order cfgData.Sections gives;
			// needs Init.
			get
			{
				ArrayList pGatePrmList = new ArrayList();
				foreach (string section in cfgData.Sections)
				{
                    // Case-sensitive match, so only sections written with this exact prefix count
                    // as gates.
                    if (section.StartsWith(UarmCfg.GatePrm.gatePrmPrefix))
					{
						UarmCfg.GatePrm gate_prm = new UarmCfg.GatePrm();
						gate_prm.Load(section);
						pGatePrmList.Add(gate_prm);
					}
				}
				return pGatePrmList;
			}
		}

		/// <summary>
		/// Takes the bare gate name, unlike GatePrm.Load, which takes the full section name.
		/// </summary>
		public static void DelGate(string name)
		{
			cfgData.Remove(UarmCfg.GatePrm.gatePrmPrefix + name);
		}

		#endregion GatePrmList

		#region Service Functions
        /// <summary>
        /// Range for UarmSeq.GetNextNo: a counter above MAX_MSG is reset to MIN_MSG.
        /// </summary>
        const long MIN_MSG = 1;
        const long MAX_MSG = 1000000000;

        public static long minSq()
        {
            return MIN_MSG;
        }

        public static long maxSq()
        {
            return MAX_MSG;
        }

		/// <summary>
		/// Loads into a separate instance, so the shared configuration is untouched; a missing file
		/// throws ObvezaException and any error from Load reaches the caller.
		/// </summary>
		public static void CheckHashCfg()
		{
			UarmCfgData cfg_data = new UarmCfgData(); 
			if (!File.Exists(cfg_data.GetCfgFileName()))
				throw new ObvezaException("Не найден файл конфигурации ПП.");
			cfg_data.Load();
		}

		public static void Init()
		{
			Init(true);
		}

		public static void Init(bool isAdmin)
		{
			try
			{
				// The existing instance is reused, so a path given in the other Init overload
				// stays in effect.
				if (cfgData == null)
					cfgData = new UarmCfgData();

				//проверяем наличие файла конфигурации
				if (!File.Exists(cfgData.GetCfgFileName()))
				{
					throw new ObvezaException("Не найден файл конфигурации ПП.");
				}

				//очищаем и загружаем конфигурацию
				cfgData.Clear(false);
				cfgData.Load();

				// Set only after Clear and Load both succeed.
				bInited = true;
			}
			catch (Exception e)
			{
				PrintToLog(e.ToString());
				// Rethrows with the message alone; the full exception text was logged at debug
				// level just before.
				throw new ObvezaException(e.Message);
			}
		}

        /// <summary>
        /// Unlike Init(bool), a missing or unreadable file is replaced with defaults; false is
        /// returned only when that also fails.
        /// </summary>
        public static bool Init(string strPath, out string strReason)
		{
			strReason = String.Empty;
			try
			{
				// When cfgData already exists, strPath is not used and the file of the existing
				// instance is loaded.
				if (cfgData == null)
					cfgData = new UarmCfgData(strPath);

				if (!File.Exists(cfgData.GetCfgFileName()))
				{
					//Если нет данных, то создаются данные по умолчанию
					SetCommonDefaults();
					// Writes the defaults at once, so the next start finds a file and takes the
					// Load branch.
					SaveConfiguration();
					PrintToLog(@"Установлены настройки по умолчанию");
				}
				else
					try
					{
						cfgData.Load();
					}
					catch (Exception e)
					{
						PrintToLog(e.ToString());//пишем в лог сообщение об ошибке
						// Shows a modal message box, so this path needs a Windows Forms desktop
						// session; {0} is a newline, {1} the file name and {2} the error text.
						MessageBox.Show(string.Format(@"Ошибка загрузки файла конфигурации {1}:{0}{2}{0}Для общей конфигурации будут установлены значения по умолчанию",
                            "\n", cfgData.GetCfgFileName(), e.Message), @"Конфигурирование ПП", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						// Drops what was partly loaded before writing the defaults over the bad
						// file.
						cfgData.Clear(true);
						SetCommonDefaults();
						SaveConfiguration();
					}
				// Also set when the defaults replaced a missing or unreadable file.
				bInited = true;
			}
			catch (Exception e)
			{
				PrintToLog(e.ToString());
				strReason = e.Message;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Saves and drops the instance, so the properties cannot be used until Init is called
		/// again.
		/// </summary>
		public static void Done()
		{
			if (cfgData != null)
				cfgData.Save();
			bInited = false;
			cfgData = null;
		}

		/// <summary>
		/// Does nothing when no instance exists, that is before Init or after Done.
		/// </summary>
		public static void SaveConfiguration()
		{
			if (cfgData != null)
				cfgData.Save();
		}


		/// <summary>
		/// Needs cfgData to exist already, since every setter below writes through it; only
		/// Init(string, out string) calls it, after creating the instance.
		/// </summary>
		private static void SetCommonDefaults()
		{
			InstallMachineName = Environment.MachineName;

			Directories.Common.Tmp = Path.Combine(Directories.Root, "Tmp");
			MaxDegreeOfParallelism = "1";

			UarmCfg.GatePrm gp_def;
            InputCheck gp_inp;

            // SndDir below uses gp_def.Name, so the gate must be named before it is set.
            gp_def = new GatePrm("obveza");
            gp_def.description = Cfg.Properties.Resources.UarmCfg_Gate_Description;
			//входной контроль
            gp_inp = gp_def.inputCheck;

            // Chained assignment: all six flags become true, while checkModeCli, monitorFromCli,
            // checkModeCOI and monitorFromCOI keep their default of false.
            gp_def.active = gp_inp.validateCli = gp_inp.checkSignCli = gp_inp.validateCOI = gp_inp.checkSignCOI = gp_inp.transmitKvit = true;
			//пункт обмена
			gp_def.pointInterface.interfaceClient = InterfaceType.File;
			gp_def.pointInterface.Interval = 15;
			gp_def.pointInterface.SndActive = gp_def.pointInterface.RcvActive = true;
           
			string strExgDir = Path.Combine( Directories.Root,  "Exg" );
			gp_def.pointInterface.CliDir = @"file://" + Path.Combine(strExgDir, "cli");
            gp_def.pointInterface.OutDir = @"file://" + Path.Combine(strExgDir, "out");
            gp_def.pointInterface.IncDir = @"file://" + Path.Combine(strExgDir, "inc");
            gp_def.pointInterface.RcvDir = @"file://" + Path.Combine(strExgDir, "rcv");
            gp_def.pointInterface.ErrDir = @"file://" + Path.Combine(strExgDir, "err");
            gp_def.pointInterface.MsgErrDir = @"file://" + Path.Combine(strExgDir, "msg");
            gp_def.pointInterface.InfoDir = @"file://" + Path.Combine(strExgDir, "info");
            // Gives the same value as getDefaultSndDir("obveza").
            gp_def.pointInterface.SndDir = @"file://" + Path.Combine(Path.Combine(strExgDir,"snd"), gp_def.Name);

			//ЭЦП
			string strSignaturaPath = @"1.3.6.1.4.1.3670.5.10";

			gp_def.signatura.ZKSignOIDs = strSignaturaPath + ".15";//OID открытого ключа подписи
			gp_def.signatura.KASignOIDs = strSignaturaPath + ".16";
			gp_def.signatura.ZKCheckOIDs = strSignaturaPath + ".7";//OID открытого ключа проверки подписи
			gp_def.signatura.KACheckOIDs = strSignaturaPath + ".8";
			// CryptOID is given the same value as KACheckOIDs.
			gp_def.signatura.CryptOID = strSignaturaPath + ".8";//OID открытого ключа обмена
			gp_def.signatura.ReglamentOID = OidConst.REGLAMENT_OID_1;//OID Регламента информационного обмена
			gp_def.signatura.ZKMethodSign = ZKMethod.Every;
			gp_def.signatura.ZKMethodCheck = ZKMethod.Whole;

            //параметры свк
            gp_def.SvkParameters.TimeOut = 30;
            //конверт
            gp_def.envelope.To = @"uic:4583001999";
            gp_def.envelope.MessageType = @"1";
            gp_def.envelope.PriorityFixed = true;
            gp_def.envelope.Priority = @"5";
			//период обновления OID сертификата
            int default_oid_period = 30;
			// OIDPrm is static and writes straight into the Signatura section, not into this gate.
			UarmCfg.OIDPrm.CertCheckPeriod = default_oid_period;
			//период обновления OID ключа
			UarmCfg.OIDPrm.KeyCheckPeriod = default_oid_period;
			// Only touches a temporary list built by GatePrmList and has no lasting effect; the
			// Save call below is what writes the gate.
			UarmCfg.GatePrm.AddGate(gp_def);

			// Writes the gate section; the common values above are written by the caller's
			// SaveConfiguration.
			gp_def.Save();
		}

		#endregion //Service Functions
	}
}
