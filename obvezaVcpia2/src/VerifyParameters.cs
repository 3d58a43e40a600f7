/*
 * Holds signature-verification settings and turns them into the native verify_param_t struct.
 * Callers set the booleans, the requested checks, the key usage and the policy and
 * extended-key-usage lists. _Fill then builds one native flag word and stores the collections'
 * native arrays in the struct. _Free later releases the policy and extended-key-usage arrays that
 * _Fill attached and passes mycert to CertificateId._Free.
 */
using System;
using obveza.Vcpia2.Interop;


namespace obveza.Vcpia2
{
	public class VerifyParameters
	{
        #region Enums

        [FlagsAttribute]
        public enum VerifyFlags : int
        {
            NoFlag = 0,
            VerifyKeyUsage = 8,
            VerifyPolicy = 16,
            VerifyExtendedKeyUsage = 32,
            VerifyMinimumSigns = 128,
            NoCrlCheck = 512,
            NoTimeCheck = 1024,
            NoCacheCertificate = 2048,
            NoAttachedCertificate = 4096,
            UseRevocationTime = 8192
        }

        #endregion

		#region Members
        /// <summary>
        /// Holds the caller's requested checks. _Fill does not pass this value through; it tests
        /// each bit and adds the matching VcertInterop flag constant.
        /// </summary>
        VerifyFlags _flags;
		bool _pkcs7;
		bool _detached;
		bool _deleteSign;
        KeyUsageExtension _keyUsage;
        PolicyCollection _policies;
        ExtendedKeyUsageCollection _ekus;
        ExtensionCollection _exts;
        int _signToDelete;
        int _minSigns;
		#endregion
		#region Constructor and destructor
		/// <summary>
		/// Constructor
		/// </summary>
        
		public VerifyParameters()
		{
			// Defaults are PKCS#7 on, attached mode, no checks, no minimum and _signToDelete -1.
			// Each of these reaches the native struct unchanged through _Fill.
			_pkcs7 = true;
			_flags = VerifyFlags.NoFlag;
			_detached = false;
			_deleteSign = false;
            _keyUsage = new KeyUsageExtension(0);
            _policies = new PolicyCollection();
            _ekus = new ExtendedKeyUsageCollection();
            _exts = new ExtensionCollection();
			_signToDelete = -1;
			_minSigns = 0;
		}
		#endregion
		#region Properties

        public ExtendedKeyUsageCollection Ekus
		{
            get { return _ekus; }
		}
		
		public bool Pkcs7
		{
			get { return _pkcs7; }
			set { _pkcs7 = value; }
		}

		public bool Detached
		{
			get { return _detached; }
			set { _detached = value; }
		}

		public bool DeleteSignature
		{
			get { return _deleteSign; }
			set { _deleteSign = value; }
		}

        /// <summary>
        /// Flags, SignToDelete and MinimumSignNumber have setters only. Their values are read back
        /// only by _Fill.
        /// </summary>
        public VerifyFlags Flags
		{
            set { 
                    _flags = value;
                }
		}
        
		public int SignToDelete
		{
			set { _signToDelete = value; }
		}

		public int MinimumSignNumber
		{
			set { _minSigns = value; }
		}

		#endregion

        #region Methods

        public void AddPolicy(string pol)
        {
            if (pol == null)
            {
                throw new ArgumentNullException("pol");
            }
            _policies.Add(new Policy(pol));
        }

        public void AddExtendedKeyUsage(string eku)
        {
            _ekus.Add(new ExtendedKeyUsage(eku));
        }


        /// <summary>
        /// Both accessors rebuild _keyUsage with value 0 if it is null, so neither ever
        /// dereferences null.
        /// </summary>
        public KeyUsages KeyUsage
        {
            get
            {
                if (_keyUsage == null)
                {
                    _keyUsage = new KeyUsageExtension(0);
                }
                return _keyUsage.Value;
            }

            set
            {

                if (_keyUsage == null)
                {
                    _keyUsage = new KeyUsageExtension(0);
                }
                _keyUsage.Value = value;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// _Fill always returns true. It starts the flag word at 0, so earlier contents of
        /// param.flag are discarded.
        /// </summary>
        internal bool _Fill(out VcertInterop.verify_param_t param)
        {
			param.flag = 0;
			if (_detached)
			{
				param.flag |= VcertInterop.FLAG_DETACHED;
			}
			if (_deleteSign)
			{
				param.flag |= VcertInterop.FLAG_VERIFY_DELSIGN;
			}
			if((_flags & VerifyFlags.VerifyKeyUsage) != 0)
			{
				param.flag |= VcertInterop.FLAG_VERIFY_KEYUSAGE;
			}
            // The policy and extended-key-usage checks are requested only if their lists are
            // non-empty. For example, VerifyPolicy | NoCrlCheck with no policies added yields only
            // FLAG_VERIFY_NOCRLCHECK.
            if ((_flags & VerifyFlags.VerifyPolicy) != 0 && _policies.Count > 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_POLICY;
            }
            if ((_flags & VerifyFlags.VerifyExtendedKeyUsage) != 0 && _ekus.Count > 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_EXTKEYUSAGE;
            }
            if ((_flags & VerifyFlags.VerifyMinimumSigns) != 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_MINSIGNS;
            }
            if ((_flags & VerifyFlags.NoCrlCheck) != 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_NOCRLCHECK;
            }
            if ((_flags & VerifyFlags.NoTimeCheck) != 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_NOTIMECHECK;
            }
            if ((_flags & VerifyFlags.NoCacheCertificate) != 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_NOCACHECERT;
            }
            if ((_flags & VerifyFlags.NoAttachedCertificate) != 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_NOATTACHEDCERT;
            }
            if ((_flags & VerifyFlags.UseRevocationTime) != 0)
            {
                param.flag |= VcertInterop.FLAG_VERIFY_USEREVTIME;
            }

			// Each count is written next to its array from _Get, and _Free relies on that pairing.
			// No extensions and no mycert are sent, and info asks for FIELD_ALL.
			param.keyUsage = _keyUsage._Get();
            param.policyNum = _policies.Count;
            param.policies = _policies._Get();
			param.extkeyusageNum = _ekus.Count;
			param.extKeyUsage = _ekus._Get();
            param.extensionNum = 0;
            param.extensions = IntPtr.Zero;
			param.nSignToDelete = _signToDelete;
			param.minsigns = _minSigns;
            param.info = (uint)VcertInterop.FIELD_ALL;   // all information are needed
            param.mycert = IntPtr.Zero;
			return true;
        }

        /// <summary>
        /// Each array is freed only when its count is positive. The count and pointer are then
        /// zeroed, so calling _Free a second time frees nothing more from them.
        /// </summary>
        internal static void _Free(ref VcertInterop.verify_param_t param)
        {
            if (param.policyNum > 0)
            {
                PolicyCollection._Free(param.policyNum, param.policies);
            }
            param.policyNum = 0;
            param.policies = IntPtr.Zero;

            if (param.extkeyusageNum > 0)
            {
                ExtendedKeyUsageCollection._Free(param.extkeyusageNum, param.extKeyUsage);
            }
            param.extkeyusageNum = 0;
            param.extKeyUsage = IntPtr.Zero;

            // mycert is passed on whatever its value, including the IntPtr.Zero that _Fill sets.
            CertificateId._Free(param.mycert);
        }

		#endregion
		
	}
}
