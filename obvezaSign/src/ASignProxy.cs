/*
 * Defines the base for signing and encryption back ends. Subclasses implement initialization,
 * certificate lookup, signing, signature checks, encoding and decoding, each over byte arrays or
 * file names. They also fill the shared userCertInfo field, which the base reads for its name,
 * time and description properties. The base never sets _inited; it only exposes it through Inited.
 */
using obveza.Sign.Properties;
using System;

namespace obveza.Sign
{
    public abstract class ASignProxy
    {
        #region Variables

        /// <summary>
        /// Holds the user's certificate once a subclass sets it. While it is null, UserName and
        /// UserUis return null, and TimeKey and TimeCert return DateTime.MinValue.
        /// </summary>
        protected CertInfo userCertInfo;

        protected bool _inited;

        #endregion

        #region Methods

        #region V
        /// <summary>
        /// Calls the one-argument Init with pkcs7 set to true. Subclasses may override this.
        /// </summary>
        public virtual void InitForConsole()
        {
            Init(true);
        }
        public abstract void Init(bool pkcs7);
        public abstract void Init(string profile, bool pkcs7);
        public abstract void Done();

        public abstract int findCert(string oid);
        public abstract void Sign(byte[] data, out byte[] sign);
        public abstract void Sign(string data_filename, string sign_filename);

        public abstract void Check(byte[] data, byte[] sign, out CertInfo info);
        public abstract void Check(string data_filename, string sign_filename, out CertInfo info);


        public abstract byte[] Encode(byte[] data);
        public abstract byte[] Encode(byte[] data, string oid);
        public abstract void Encode(string data_filename, string encoded_filename);
        public abstract void Encode(string data_filename, string encoded_filename, string oid);

        public abstract byte[] Decode(byte[] data);
        public abstract void Decode(string encoded_filename, string data_filename);

        public abstract int HashLength { get; }



        #endregion

        #endregion

        #region Properties

        public CertInfo UserCertInfo
        {
            get
            {
                return userCertInfo;
            }
        }
        public string UserName
        {
            get
            {
                if (null != userCertInfo)
                    return userCertInfo.Name;
                else
                    return null;
            }
        }
        /// <summary>
        /// This is private and is only read by Description, where it fills the second placeholder
        /// of the first line's template.
        /// </summary>
        private string UserUis
        {
            get
            {
                if (null != userCertInfo)
                    return userCertInfo.Uis;
                else
                    return null;
            }
        }
        public DateTime TimeKey
        {
            get
            {
                if (null != userCertInfo)
                    return userCertInfo.TimeKey;
                else
                    return DateTime.MinValue;
            }
        }
        public DateTime TimeCert
        {
            get
            {
                if (null != userCertInfo)
                    return userCertInfo.TimeCert;
                else
                    return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Reflects whatever a subclass has stored in _inited. It is false until a subclass sets
        /// it.
        /// </summary>
        internal bool Inited
        {
            get
            {
                return _inited;
            }
        }

        public string Oid { get; set; }

        /// <summary>
        /// Builds two lines from resource format templates. Unlike UserName, it reads UserCertInfo
        /// members directly, so userCertInfo must be set before this is read, or a
        /// NullReferenceException follows.
        /// </summary>
        public string[] Description
        {
            get
            {
                return new string[]
                {
                    string.Format(
                        Resource.obvezaSignProxyDescriptionLine1,
                        UserName,
                        UserUis,
                        UserCertInfo.KeySignNum,
                        UserCertInfo.KeySerialNum),
                    string.Format(
                        Resource.obvezaSignProxyDescriptionLine2, 
                        UserCertInfo.OwnerOrganizationName)
                };
            }
        }


        #endregion
    }
}
