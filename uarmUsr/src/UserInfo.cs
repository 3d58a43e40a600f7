/*
 * Holds one user record and converts it to and from storage attributes, an options blob and an
 * integrity hash. Load and checkHash read the same attribute keys that the Save overloads write,
 * with timestamps in strTimeStampFormat. CalcHash turns the name, full name, role, both timestamps
 * and modifier into the bytes that Save stores as Base64 under HASH and that checkHash recomputes
 * and compares. Options travel apart from the attributes as a serialized UserOptions stream and
 * are loaded only when a blob is passed in.
 */
using System;
using System.IO;

using obveza.Sign;
using obveza.Tools;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Stg;

namespace uarm.Usr
{
    /// <summary>
    /// Represents uarm user record
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Backing field for the lazily created Options property.
        /// </summary>
        private UserOptions uoOptions;

        /// <summary>
        /// Representation of datetime in UARM database
        /// </summary>
        public const string strTimeStampFormat = "yyyyMMdd:HHmmss";

        /// <summary>
        /// HASH контрольная сумма
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public UserInfo()
        {
            // Empty strings rather than nulls let CalcHash call ToUpper on a freshly built record.
            UserName = "";
            FullName = "";

            Role = UserRole.USERROLE_NONE;

            LastChange = LastAccess = DateTime.MinValue;

            Modificator = "";
        }

        /// <summary>
        /// Load information from storage attributes
        /// </summary>
        /// <param name="attrs">Storage attributes</param>
        public static UserInfo Load(StorageAttributes attrs, byte[] options)
        {
            UserInfo ui = new UserInfo();

            ui.RecordID = attrs.RecID;

            ui.UserName     = attrs["NICKNAME"];
            ui.FullName     = attrs["FULLNAME"];

            // A non-numeric ROLE throws, and any integer is cast to UserRole without a range
            // check.
            ui.Role         = (UserRole)Convert.ToInt32(attrs["ROLE"]);

            // ParseExact accepts only text that exactly matches yyyyMMdd:HHmmss, so a malformed
            // timestamp makes the whole Load throw.
            ui.LastAccess   = DateTime.ParseExact(attrs["LASTACCESS"], strTimeStampFormat, null);
            ui.LastChange   = DateTime.ParseExact(attrs["LASTCHANGE"], strTimeStampFormat, null);

            // The storage record's own UserName field, not NICKNAME, carries who last changed the
            // record; Save writes it back from Modificator.
            ui.Modificator  = attrs.UserName;

            // With null options, Options stays unset and the getter later supplies an empty
            // UserOptions.
            if (options != null)
            {
                try
                {
                    ui.Options = new UserOptions();

                    MemoryStream ms = new MemoryStream(options);
                    ui.Options.Load(ms);
                }
                catch (ApplicationException x1)
                {
                    // After an ApplicationException, ui.Options keeps whatever the failed Load had
                    // filled in; any other exception swaps it for a fresh empty instance without
                    // logging.
                    obveza.Logs.ObvezaLog.Print(obveza.Logs.LogMsgTypes.LOGMSG_FATAL,
                                          "Загрузка опций пользователя",
                                          "Ошибка чтения опций пользователя " + ui.UserName + ": " + x1.Message);
                }
                catch (Exception)
                {
                    ui.Options = new UserOptions();
                }
            }

            return ui;
        }

        /// <summary>
        /// Save to storage attributes
        /// </summary>
        /// <param name="attrs">Storage attributes</param>
        public void Save(ref StorageAttributes attrs, out byte[] options)
        {
            options = null;
            MemoryStream msOptions = null;

            // msOptions is never null here, because the Options getter creates an instance when
            // none is set, so the other overload always produces a stream.
            Save(ref attrs, out msOptions);
            options = msOptions.ToArray();
            
        }

        /// <summary>
        /// Save to storage attributes
        /// </summary>
        /// <param name="attrs">Storage attributes</param>
        public void Save(ref StorageAttributes attrs, out MemoryStream options)
        {
            options = null;

            attrs["NICKNAME"] = UserName;
            attrs["FULLNAME"] = FullName;
            attrs["ROLE"] = ((int)Role).ToString();
            attrs["LASTACCESS"] = LastAccess.ToString(strTimeStampFormat);
            attrs["LASTCHANGE"] = LastChange.ToString(strTimeStampFormat);

            attrs.UserName = Modificator;

            // The hash comes from the properties just written, so HASH matches these attributes; a
            // field later changed in attrs alone fails checkHash.
            byte[] byShaHash = CalcHash(this);
            attrs["HASH"] = System.Convert.ToBase64String(byShaHash);

            if (Options != null)
            {
                MemoryStream ms = new MemoryStream();
                Options.Save(ms);
                // Rewinds the stream so the caller's insert reads the serialized options from the
                // start.
                ms.Seek(0, SeekOrigin.Begin);
                options = ms;
            }
           
        }
        /// <summary>
        /// Save to storage attributes
        /// </summary>
        /// <param name="attrs">Storage attributes</param>
        public void Save1(ref StorageAttributes attrs)
        {
            attrs["NICKNAME"] = UserName;
            attrs["FULLNAME"] = FullName;
            attrs["ROLE"] = ((int)Role).ToString();
            attrs["LASTACCESS"] = LastAccess.ToString(strTimeStampFormat);
            attrs["LASTCHANGE"] = LastChange.ToString(strTimeStampFormat);

            attrs.UserName = Modificator;
            byte[] byShaHash = CalcHash(this);
            attrs["HASH"] = System.Convert.ToBase64String(byShaHash);
        }

        /// <summary>
        /// Расчет контрольной суммы 
        /// </summary>
        /// <param name="ui">Запись УБ</param>
        /// <returns>Контрольная сумма</returns>
        public static byte[] CalcHash(UserInfo ui)
        {
            MemoryStream ms = new MemoryStream();
            byte[] byStreamData;
            byte[] byShaHash;

            // StreamWriter(Stream) writes UTF-8 without a byte-order mark, and disposing it
            // flushes and closes ms; ToArray still works on a closed MemoryStream.
            using (StreamWriter sw = new StreamWriter(ms))
            {
                // Fields are joined by NUL characters and the names are uppercased, so "ivanov"
                // and "IVANOV" hash the same. LastChange comes before LastAccess here, and this
                // order must stay fixed or stored hashes stop matching. Timestamps keep whole
                // seconds only.
                string strWrite = string.Format("{0}\0{1}\0{2}\0{3}\0{4}\0{5}",
                ui.UserName.ToUpper(), ui.FullName.ToUpper(), (int)ui.Role, 
                ui.LastChange.ToString(strTimeStampFormat),
                ui.LastAccess.ToString(strTimeStampFormat), 
                ui.Modificator.ToUpper());
                sw.Write(strWrite);
            }
            byStreamData = ms.ToArray();
            byShaHash = HashProxy.HashMem(byStreamData);
            return byShaHash;
        }
        /// <summary>
        /// Rebuilds the hashed fields from attrs as Load does, without options, and compares them
        /// with the decoded HASH. A malformed ROLE, timestamp or Base64 value throws instead of
        /// returning false.
        /// </summary>
        public static bool checkHash(StorageAttributes attrs)
        {
            UserInfo ui = new UserInfo();

            ui.RecordID = attrs.RecID;

            ui.UserName = attrs["NICKNAME"];
            ui.FullName = attrs["FULLNAME"];

            ui.Role = (UserRole)Convert.ToInt32(attrs["ROLE"]);

            ui.LastAccess = DateTime.ParseExact(attrs["LASTACCESS"], strTimeStampFormat, null);
            ui.LastChange = DateTime.ParseExact(attrs["LASTCHANGE"], strTimeStampFormat, null);

            ui.Modificator = attrs.UserName;


            byte[] byShaHash = System.Convert.FromBase64String(attrs["HASH"]);
            byte[] b1 = UserInfo.CalcHash(ui);
            return Comparator.CompareHash(b1, byShaHash);
        }

        /// <summary>
        /// Username
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// User full name
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// User role
        /// </summary>
        public UserRole Role { get; set; }

        /// <summary>
        /// Time of last change
        /// </summary>
        public DateTime LastChange { get; set; }

        /// <summary>
        /// Time of last access
        /// </summary>
        public DateTime LastAccess { get; set; }

        /// <summary>
        /// Name of user who changed record
        /// </summary>
        public string Modificator { get; set; }

        /// <summary>
        /// User options
        /// </summary>
        public UserOptions Options
        {
            get
            {
                // Because the getter creates the instance on first read, it never returns null;
                // assigning null only makes the next read create a new empty instance.
                if (uoOptions == null)
                    uoOptions = new UserOptions();
                return uoOptions;
            }
            set
            {
                uoOptions = value;
            }
        }

        /// <summary>
        /// Record ID
        /// </summary>
        public int RecordID { get; private set;}
    }
}
