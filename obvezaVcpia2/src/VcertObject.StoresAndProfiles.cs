using System;
using System.Text;
using obveza.Vcpia2.Interop;
using System.Runtime.InteropServices;

namespace obveza.Vcpia2
{
    public partial class VcertObject
    {
        
        #region Enums

        /// <summary>
        /// Several names share a value and are aliases of one bit, so setting both names of a pair
        /// sets a single bit. InitVerifyCtx and UseVerifyContext are -2147483648, the sign bit of
        /// int (0x80000000), which is why that value is negative.
        /// </summary>
        [FlagsAttribute]
        public enum InitializeFlags : int
        {
            NoFlag = 0,
            NoCrlUpdate = 1,
            DisableCrlUpdate = 1,
            ExpiringObjectUI = 2,
            InitCheckExpired = 2,
            NoLdap = 4,
            DisableLdapUsage = 4,
            NoKeyUnload = 8,
            CheckExpiredReq = 16,
            NoSaveCash = 32,
            DisableCacheSave = 32,
            UseRegistry = 64,
            CertStoreProfile = 64,
            ForceCacheCerts = 128,
            ForceCertCaching = 128,
            AllowRAinChain = 256,
            LdapChainSearch = 512,
            UseAiaAndCdp = 1024,
            AllowAiaCdpUsage = 1024,
            SilentKeyLoad = 2048,
            UseSilentKeyLoad = 2048,
            // Used by SignProxy for a profile other than "My"; the library's value is not known.
            initCryptoProfileOverride = 4096,
            InitVerifyCtx = -2147483648,
            UseVerifyContext = -2147483648
        }

        [FlagsAttribute]
        public enum CtrlFlags : uint
        {
            NoFlag = 0,
            XmlReqForEncryption = 1,
            XmlReqGOST_R_34_10_12_256 = 2,
            XmlReqGOST_R_34_10_12_512 = 4,
            XmlReqCarrierGeneration = 8,
            ProfWizProhibitModifies = 16
        }

        /// <summary>
        /// OverwriteExisting and CreateRegistryProfileOver are two names for bit 2. Both
        /// profile-creation methods pass this value through as uint.
        /// </summary>
        [FlagsAttribute]
        public enum ProfileFlags : int
        {
            NoFlag = 0,
            OverwriteExisting = 2,
            CreateRegistryProfileOver = 2
        }
        
        /// <summary>
        /// These are distinct command values, not flags. OR-ing two of them gives another command:
        /// Ping | UpdateCRLs is 3, which is SetAuthData.
        /// </summary>
        public enum VcertCmd : uint
        {
            Ping = 1,
            UpdateCRLs = 2,
            SetAuthData = 3,
            UpdateCRLsCrit = 4,
            SetDefHwnd = 5,
            KerberosFresh = 6,
            KerberosRenew = 7,
            SignWizard = 8,
            VerifyWizard = 9,
            XmlReqWizard = 10,
            ProfileWizard = 11,
            PrivateKeyWizard = 12,
            CarrierSetPin = 13,
            CarrierFormat = 14
        }

        [FlagsAttribute]
        public enum ExportToStoreFlags : int
        {
            NoFlag = 0,
            LocalMachineStore = 2,
            IgnoreErrors = 4
        }

        [FlagsAttribute]
        public enum XmlRequestFlags : int
        {
            NoFlag = 0,
            DoNotGenerate = 4,
            GOST_R_34_10_12_256 = 32,
            GOST_R_34_10_12_512 = 64,
            CarrierGeneration = 128
        }

        /// <summary>
        /// Only NoFlag is defined for SignAttachFlags, SignDetachFlags and MsgInfFlags.
        /// </summary>
        [FlagsAttribute]
        public enum SignAttachFlags : uint
        {
            NoFlag = 0,
        }
        
        [FlagsAttribute]
        public enum SignDetachFlags : uint
        {
            NoFlag = 0,
        }

        [FlagsAttribute]
        public enum MsgInfFlags : uint
        {
            NoFlag = 0,
        }

        /// <summary>
        /// TlsSessionCreate casts these to uint and passes them unchanged. Each name is a single
        /// bit from 1 to 64.
        /// </summary>
        [FlagsAttribute]
        public enum TlsFlags : uint
        {
            NoFlag = 0,
            CreateClientSession = 1,
	        NoPeerVerification = 2,
            AcceptClientCerificate = 4,
	        RequireClientCertificate = 8,
	        NoRenegotiateResumption = 16,
	        EnableUnsafeRenegotiation = 32,
	        ProtocolVersion1_2 = 64
        }

        #endregion

        #region Methods

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
        /// <summary>
        /// Do timestamping in the stream mode
        /// </summary>
        /// <param name="StrUrlStampCtx">TSP stream stamping context.</param>
        /// <param name="Icms"> Input CMS message.</param>
        /// <param name="IsLast"> true if this is the last part of data, false if not.</param>
        /// <returns> The received CMS, or null.</returns>  
        public byte[] TspStrUrlStampCmsMem(CmsStrUrlStampMemCtx StrUrlStampCtx, byte[] Icms, bool IsLast)
        {
            // Streaming stamp over one context object. The first call, with hStr zero, runs Init,
            // which stores the stream handle in StrUrlStampCtx.hStr. Later calls run Update with
            // that handle, and the call with IsLast also runs Final. The same context object has
            // to be passed for every chunk of one message.
            checkInitialized();

            if (StrUrlStampCtx == null)
            {
                throw new ArgumentNullException("StrUrlStampCtx");
            }
            if (StrUrlStampCtx.requestParam == null)
            {
                throw new ArgumentNullException("StrUrlStampCtx.requestParam");
            }
            // Empty chunks are rejected as well as null, so the last chunk must carry data. No
            // call only finishes a stream.
            if (Icms == null || Icms.Length == 0)
            {
                throw new ArgumentNullException("Icms");
            }

            VcertInterop.tsp_request_param_t tspR = new VcertInterop.tsp_request_param_t();

            // A _Fill failure is reported as an invalid argument before any unmanaged memory is
            // allocated.
            if (!StrUrlStampCtx.requestParam._Fill(ref tspR))
            {
                throw new ArgumentException("Invalid tsp request parameters", "Param");
            }

            byte[] cms = null;

            VcertInterop.mem_blk_t cmsIn = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t cmsRes1 = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t cmsRes = new VcertInterop.mem_blk_t();

            try
            {
                byte[] cms1 = null;
                byte[] cms2 = null;
                

                if (Icms != null)
                {
                    // cmsIn is allocated on the managed side and released with FreeHGlobal below.
                    // The result blocks are allocated by the native side and go back through
                    // VCERT_FreeMem.
                    MarshalToMemBlk(ref Icms, ref cmsIn);
                }

                uint rv;
                if (StrUrlStampCtx.hStr == IntPtr.Zero)
                {
                    // Init takes no output block, so cmsRes1 stays empty on the first chunk. Only
                    // Update and Final produce bytes.
                    rv =  VcertInterop.VCERT_TspStrUrlStampCmsInitMem(
                        _contextHandle, ref tspR, StrUrlStampCtx._url,
                        ref cmsIn, out StrUrlStampCtx.hStr);
                }
                else
                {
                    rv = VcertInterop.VCERT_TspStrUrlStampCmsUpdateMem(
                        _contextHandle, ref tspR, StrUrlStampCtx._url,
                        ref StrUrlStampCtx.hStr, ref cmsIn, out cmsRes1);
                }

                // Final is not attempted when Init or Update fails.
                if (rv !=0)
                {
                    throw new VcertException(rv);
                }

                MarshalFromMemBlk(ref cmsRes1, out cms1);

                if (IsLast)
                {
                    uint rv2 = VcertInterop.VCERT_TspStrUrlStampCmsFinalMem(_contextHandle,
                            ref tspR, StrUrlStampCtx._url,
                            ref StrUrlStampCtx.hStr, out cmsRes);
                    if (rv2 != 0)
                    {
                        throw new VcertException(rv2);
                    }
                    MarshalFromMemBlk(ref cmsRes, out cms2);
                }

                // The returned bytes are the Update output followed by the Final output. For
                // example, 100 bytes from Update and 20 from Final give 120 bytes, with the Final
                // part starting at offset 100. If only one part is non-null it is returned as is;
                // if neither is, the result is null.
                if (cms1 != null && cms2 != null)
                {
                    cms = new byte[cms1.Length + cms2.Length];
                    Array.Copy(cms1, 0, cms, 0, cms1.Length);
                    Array.Copy(cms2, 0, cms, cms1.Length, cms2.Length);
                }
                else
                {
                    cms = cms1 == null ? cms2 : cms1;
                }
            }
            finally
            {
                // Each block is freed only if its data pointer was set, so a failure at any step
                // releases just what was allocated.
                if (cmsIn.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(cmsIn.data);
                }

                if (cmsRes1.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(_contextHandle, cmsRes1.data);
                }
                if (cmsRes.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(_contextHandle, cmsRes.data);
                }
                TspRequestParameters._Free(ref tspR);
            }

            return cms;
        }

        /// <summary>
        /// Do timestamping using URL stamping in the file mode.
        /// </summary>
        /// <param name="Param"> TSP request parameters.</param>
        /// <param name="Url"> URL of the TSP server.</param>
        /// <param name="Icms"> Input CMS file name.</param> 
        /// <param name="Ocms"> Output CMS file name.</param>
        /// 
        public void TspStrUrlStampCmsFile(TspRequestParameters Param,
            string Url, string Icms, string Ocms)
        {
            // File mode runs the whole stamp in one native call. The service reads Icms and writes
            // Ocms itself, so no message bytes pass through managed memory.
            checkInitialized();

            if (Param == null)
            {
                throw new ArgumentNullException("Param");
            }
            if (String.IsNullOrEmpty(Url))
            {
                throw new ArgumentNullException("Url");
            }
            if (String.IsNullOrEmpty(Icms))
            {
                throw new ArgumentNullException("Icms");
            }
            if (String.IsNullOrEmpty(Ocms))
            {
                throw new ArgumentNullException("Ocms");
            }

            VcertInterop.tsp_request_param_t tspR = new VcertInterop.tsp_request_param_t();

            if (!Param._Fill(ref tspR))
            {
                throw new ArgumentException("Invalid tsp request parameters", "Param");
            }

            try
            {
                uint rv = VcertInterop.VCERT_TspStrUrlStampCmsFile(_contextHandle,
                    ref tspR, Url, Icms, Ocms);
                if (rv != 0)
                {
                    throw new VcertException(rv);
                }
            }
            finally
            {
                // Releases whatever _Fill attached to tspR, whether the native call succeeded or
                // failed.
                TspRequestParameters._Free(ref tspR);
            }
        }

        /// <summary>
        /// Using TSP stamp verification in the stream mode.
        /// </summary>
        /// <param name="strTspVerifyCtx"> TSP verification stream context structure.</param>
        /// <param name="Icms">CMS to verification.</param>
        /// <param name="IsLast">true for the very last subpiece of the CMS, otherwise - false.</param>
        /// <returns> Result of operation.</returns>
        public TspVerifyResult TspStrVerifyCmsMem(CmsStrTspVerifyMemCtx strTspVerifyCtx, byte[] Icms, bool IsLast)
        {
            // Same chunking scheme as TspStrUrlStampCmsMem: Init on the first chunk, Update
            // afterwards, Final on the chunk flagged IsLast. Only that last call returns a result;
            // every earlier call returns null.
            checkInitialized();

            if (strTspVerifyCtx == null)
            {
                throw new ArgumentNullException("strTspVerifyCtx");
            }

            if (strTspVerifyCtx.verifyParam == null)
            {
                throw new ArgumentNullException("strTspVerifyCtx.verifyParam");
            }

            if (Icms == null || Icms.Length == 0)
            {
                throw new ArgumentNullException("Icms");
            }

            VcertInterop.mem_blk_t cmsIn = new VcertInterop.mem_blk_t();
            VcertInterop.tsp_verify_param_t tspR = new VcertInterop.tsp_verify_param_t();
            VcertInterop.tsp_verify_result_t res = new VcertInterop.tsp_verify_result_t();

           

            if (!strTspVerifyCtx.verifyParam._Fill(ref tspR))
            {
                throw new ArgumentException("Invalid tsp verify parameters", "TspVerifyParameters");
            }
            TspVerifyResult result = null;
            try
            {
                if (Icms != null)
                {
                    MarshalToMemBlk(ref Icms, ref cmsIn);
                }

                uint rv;
                if (strTspVerifyCtx.hStr == IntPtr.Zero)
                {
                    rv = VcertInterop.VCERT_TspStrVerifyCmsInitMem(_contextHandle,
                    ref tspR, ref cmsIn, out strTspVerifyCtx.hStr);
                }
                else
                {
                    rv = VcertInterop.VCERT_TspStrVerifyCmsUpdateMem(_contextHandle,
                    ref tspR, ref strTspVerifyCtx.hStr, ref cmsIn);
                }

                if (rv!=0)
                {
                    throw new VcertException(rv);
                }

                if (IsLast)
                {
                    uint rv2 = VcertInterop.VCERT_TspStrVerifyCmsFinalMem(_contextHandle,
                    ref tspR, ref strTspVerifyCtx.hStr, out res);

                    if (rv2 != 0)
                    {
                        throw new VcertException(rv2);
                    }

                    result = new TspVerifyResult(res);
                }
               
            }
            finally
            {
                if (cmsIn.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(cmsIn.data);
                }
                // res is freed on every path. On non-final chunks it is still the zero-initialized
                // struct created above. TspVerifyResult is built before this runs, so it must not
                // keep pointers into res.
                VcertInterop.VCERT_TspFreeVerifyResult(_contextHandle, ref res);
            }

            return result;
        }

        /// <summary>
        /// Using TSP stamp verification in the file mode.
        /// </summary>
        /// <param name="Param">TSP verification parameters.</param>
        /// <param name="Icms">CMS to verification.</param>
        /// <returns>Result of operation.</returns>
        /// 
        public TspVerifyResult TspStrVerifyCmsFile(TspVerifyParameters Param, string Icms)
        {
            checkInitialized();

            if (Param == null)
            {
                throw new ArgumentNullException("Param");
            }

            if (String.IsNullOrEmpty(Icms))
            {
                throw new ArgumentNullException("Icms");
            }

            VcertInterop.tsp_verify_param_t tspR = new VcertInterop.tsp_verify_param_t();
            VcertInterop.tsp_verify_result_t res = new VcertInterop.tsp_verify_result_t();

            if (!Param._Fill(ref tspR))
            {
                throw new ArgumentException("Invalid tsp verify parameters", "TspVerifyParameters");
            }

            try
            {
                uint rv = VcertInterop.VCERT_TspStrVerifyCmsFile(_contextHandle,
                    ref tspR, Icms, out res);
                if (rv != 0)
                {
                    throw new VcertException(rv);
                }
                // The return value is built before finally frees res, so anything TspVerifyResult
                // holds has to be copied out of res, not referenced.
                return new TspVerifyResult(res);
            }
            finally
            {
                VcertInterop.VCERT_TspFreeVerifyResult(_contextHandle, ref res);
            }
        }

        /// <summary>
        /// Some total TLS parameters
        /// </summary>
        /// <param name="Server"> If one different from empty string, than
        /// create client TLS session in other case create Server TLS session.</param>
        /// <param name="Flags"> Status of the creation of the TLS channel session 
        /// Possible values VcertObject.TlsFlags.CreateClientSession, 
        /// VcertObject.TlsFlags.NoPeerVerification.</param>
        /// <returns> An instance of a TLS SESSION object.</returns>
        public TlsSessionCtx TlsSessionCreate(string Server, TlsFlags Flags)
        {
            checkInitialized();

            TlsSessionCtx sessCtx = new TlsSessionCtx();
           
            // Server is passed through unchecked, including null or empty.
            uint rv = VcertInterop.VCERT_TlsSessionCreate(
                                           _contextHandle,
                                           Server,
                                           out sessCtx._hTls,
                                           (uint)Flags);
            if (rv != 0)
            {
                throw new VcertException(rv);
            }

            // Set only after a successful create. The session carries this object's context handle
            // value, so it depends on this context staying initialized.
            sessCtx._contextHandle = _contextHandle;

            return sessCtx;
        } 

        /// <summary>
        /// The functions Enumerate the products in the certificate container 
        /// (includes files in the MY system container on Unix)
        /// If EnumStoreCtx.handle != 0, than close the current selection and 
        /// open the new.
        /// </summary>
        /// <param name="enumStoreCtx"> The products are specified in the structure. </param>
        /// <param name="bClose"> If true and EnumStoreCtx.handle != 0, 
        /// when you open the new selection, than the current is closed. 
        /// If EnumStoreCtx.handle != 0 and bClose == false,
        /// the current selection is not opened and the procedure returns error.</param>
        /// <returns> The selected item or null, if the items are not found.</returns> 
        public byte[] EnumStoreObjects(EnumStoreCtx enumStoreCtx, bool bClose)
        {
            checkInitialized();

            if (enumStoreCtx == null)
            {
                throw new ArgumentNullException("enumStoreCtx");
            }
            // No password is passed; pwd is always IntPtr.Zero.
            IntPtr pwd = IntPtr.Zero;
            VcertInterop.mem_blk_t outBinary = new VcertInterop.mem_blk_t();
            byte[] resu = null; 
            try
            {
                // bClose adds bit 65536 to the context's own flag. For example, _flag 0 with
                // bClose true sends 65536; with false it sends 0.
                uint _flag = enumStoreCtx._flag |
                            (uint)(bClose ? 65536 : 0);
                
                // The enumeration handle is kept in enumStoreCtx._hEnu between calls, so the same
                // context object has to be used for one enumeration.
                uint rv = VcertInterop.VCERT_EnumStoreObjects(
                                            this._contextHandle, pwd, out enumStoreCtx._hEnu, 
                                            out outBinary, _flag
                                      );
                // Besides zero, one specific non-zero code is accepted. Whatever block came back
                // is copied out, so the result may be null. Any other code throws.
                if (rv == 0 || rv == 3765436497u)
                {
                    MarshalFromMemBlk(ref outBinary, out resu);
                }
                else
                {
                    throw new VcertException(rv);
                }
            }
            finally
            {
                if (outBinary.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(this._contextHandle, outBinary.data);
                }
            }
            return resu;
        }


        /// <summary>
        /// Enumerates objects of the certificate storage. (includes files in the system Unix store)
	    /// contains the URI parameter, which specifies the storage to search.
        /// If EnumStoreCtx.handle != 0, than close the current selection and 
        /// open the new.         
        /// </summary>
        /// <param name="enumStoreCtx">The products are specified in the structure. </param>
	    /// <param name="uri">URI of the store.</param>
	    /// <param name="qri">Temporary not used (NULL).</param>
        /// <param name="bClose"> If true and EnumStoreCtx.handle != 0, 
        /// when you open the new selection, than the current is closed. 
        /// If EnumStoreCtx.handle != 0 and bClose == false,
        /// the current selection is not opened and the procedure returns error.</param>
        /// <returns> The selected item or null, if the items are not found.</returns> 
        public byte[] EnumStoreObjectsEx(EnumStoreCtx enumStoreCtx, 
            string uri, string qri, bool bClose)
        {
            checkInitialized();

            if (enumStoreCtx == null)
            {
                throw new ArgumentNullException("enumStoreCtx");
            }
            IntPtr pwd = IntPtr.Zero;
            VcertInterop.mem_blk_t outBinary = new VcertInterop.mem_blk_t();
            byte[] resu = null;
            try
            {
                uint _flag = enumStoreCtx._flag |
                            (uint)(bClose ? 65536 
                            : 0);
                // Bit 8 is added only for a non-empty uri. uri and qri are still passed to the
                // native call unchanged when empty or null.
                if (!(String.IsNullOrEmpty(uri)))
                {
                    _flag |= 8u;
                }

                uint rv = VcertInterop.VCERT_EnumStoreObjectsEx(
                                            this._contextHandle, pwd, uri, qri ,
                                            out enumStoreCtx._hEnu, out outBinary, _flag
                                 );               
                if (rv == 0 || rv == 3765436497u)
                {
                   MarshalFromMemBlk(ref outBinary, out resu);
                }
                else
                {
                    throw new VcertException(rv);
                }
            }
            finally
            {
                if (outBinary.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(this._contextHandle, outBinary.data);
                }
            }
            return resu;
        }

#endif
        /// <summary>
        /// Create profile in registry.  
        /// </summary>
        /// <param name="profile"> Profile name.</param>
        /// <param name="storepath"> Store path.</param>
        /// <param name="flags"> One of the following values: 
        /// VCERT_PROFILE_NO_FLAG, VCERT_PROFILE_OVERWRITE_EXISTING.</param>
        /// <returns> Result of operation.</returns>
        /// 
        public bool CreateRegistryProfile(string profile, string storepath, 
            ProfileFlags flags)
        {
            if (profile == null  || profile.Length == 0)
            {
                throw new ArgumentNullException("profile");
            }
            if (storepath == null || storepath.Length == 0)
            {
                throw new ArgumentNullException("storepath");
            }

            StringIntPtr profileStringIntPtr = new StringIntPtr(profile);
            uint rv = VcertInterop.VCERT_CreateRegistryProfile(
                                this._contextHandle, profileStringIntPtr.pnt,
                                storepath, (uint) flags
                      );
            if (rv != 0)
            {
                throw new VcertException(rv);
            }

            // Failure always throws, so true is the only value ever returned.
            return true;
        }

        /// <summary>
        /// Create profile in registry.  
        /// </summary>
        /// <param name="profile"> Profile name.</param>
        /// <param name="psestore"> PSE store path.</param>
        /// <param name="localstore"> Local store path.</param>
        /// <param name="ldapstore"> LDAP store path.</param>
        /// <param name="flags">  One of the following values: 
        /// VCERT_PROFILE_NO_FLAG, VCERT_PROFILE_OVERWRITE_EXISTING.</param>
        /// <returns> Result of operation.</returns>
        /// 
        public bool CreateRegistryProfileEx(string profile, string psestore, 
            string localstore, string ldapstore, ProfileFlags flags)
        {
            // Only profile is required. psestore, localstore and ldapstore may be null or empty
            // and are passed on as given.
            if (profile == null || profile.Length == 0)
            {
                throw new ArgumentNullException("profile");
            }

            StringIntPtr profileStringIntPtr = new StringIntPtr(profile);
            uint rv = VcertInterop.VCERT_CreateRegistryProfileEx(
                                this._contextHandle, profileStringIntPtr.pnt,
                                psestore, localstore, ldapstore, (uint)flags
                        );
            if (rv != 0)
            {
                throw new VcertException(rv);
            }

            // Failure always throws, so true is the only value ever returned.
            return true;
        }

        /// <summary>
        /// Return profile name, by index in registry.
        /// </summary>
        /// <param name="index"> Index.</param>
        /// <returns> Profile name.</returns>
        /// 
        public string QueryRegistryProfile(uint index)
        {
            // Capacity and maximum capacity are both 260, so the size handed to the native call is
            // fixed at 260 characters.
            StringBuilder buff = new StringBuilder(260, 260);
            uint rv = VcertInterop.VCERT_QueryRegistryProfile(
                this._contextHandle, buff, (uint)buff.Capacity, index
            );
            if (rv != 0)
            {
                throw new VcertException(rv);
            }

            return buff.ToString();
        }
        
        /// <summary>
        /// Return profile name and store paths for it, by index in registry.
        /// </summary>
        /// <param name="profile"> Profile name.</param>
        /// <param name="psestore"> PSE store path.</param>
        /// <param name="localstore"> Local store path.</param>
        /// <param name="ldapstore"> LDAP store path.</param>
        /// <param name="index"> Index.</param>
        /// 
        public void QueryRegistryProfileEx(out string profile, 
            out string psestore, out string localstore, out string ldapstore, 
            uint index)
        {
            VcertInterop.mem_blk_t profileTmp = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t psestoreTmp = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t localstoreTmp = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t ldapstoreTmp = new VcertInterop.mem_blk_t();
            uint rv = 0;

            try
            {
                rv = VcertInterop.VCERT_QueryRegistryProfileEx(
                    this._contextHandle, ref profileTmp, ref psestoreTmp, 
                    ref localstoreTmp, ref ldapstoreTmp, index);
                    // Strings are copied before the finally block frees the native buffers. A
                    // block left with a zero data pointer gives a null string, because
                    // PtrToStringAnsi returns null for IntPtr.Zero.
                    profile = Marshal.PtrToStringAnsi(profileTmp.data);
                    psestore = Marshal.PtrToStringAnsi(psestoreTmp.data);
                    localstore = Marshal.PtrToStringAnsi(localstoreTmp.data);
                    ldapstore = Marshal.PtrToStringAnsi(ldapstoreTmp.data);
            }
            finally
            {
                if (profileTmp.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(this._contextHandle, profileTmp.data);
                }
                if (psestoreTmp.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(this._contextHandle, psestoreTmp.data);
                }
                if (localstoreTmp.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(this._contextHandle, localstoreTmp.data);
                }
                if (ldapstoreTmp.data != IntPtr.Zero)
                {
                    VcertInterop.VCERT_FreeMem(this._contextHandle, ldapstoreTmp.data);
                }
            }
            // rv is checked only after all four buffers are released, so a failed query still
            // frees whatever the native side returned before throwing.
            if (rv != 0)
            {
                throw new VcertException(rv);
            }
        }

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
        /// <summary>
        ///  Getting cert's info from PKCS#7 blob. 
        /// </summary>
        /// <param name="Pkcs7"> PKCS#7 in binary DER.</param>
        /// <param name="Pkcs7InfoRes"> Out parameter. Received information about certificate</param>        
        public void Pkcs7InfoMem(byte[] Pkcs7, out Pkcs7InfoResult Pkcs7InfoRes)
        {
            checkInitialized();            
            if (Pkcs7 == null || Pkcs7.Length == 0)
            {
                throw new ArgumentNullException("Pkcs7");
            }
            
            VcertInterop.mem_blk_t Pkcs7MemBlk = new VcertInterop.mem_blk_t();
            VcertInterop.pkcs7_info_t pkcs7infoTmp = new VcertInterop.pkcs7_info_t();
            IntPtr ptrpkcs7info  = IntPtr.Zero;
            
            try
            {

                // The native call fills a pkcs7_info_t at ptrpkcs7info. A zeroed struct is copied
                // there first so the unmanaged memory starts zeroed rather than uninitialized.
                ptrpkcs7info = Marshal.AllocHGlobal(Marshal.SizeOf(pkcs7infoTmp));
                Marshal.StructureToPtr(pkcs7infoTmp, ptrpkcs7info, false);

                Pkcs7MemBlk.len  = Pkcs7.Length;
                // The DER bytes are copied into unmanaged memory owned here and freed with
                // FreeHGlobal in finally.
                Pkcs7MemBlk.data = Marshal.AllocHGlobal(Pkcs7.Length); //dynamically allocated memory
                Marshal.Copy(Pkcs7, 0, Pkcs7MemBlk.data, Pkcs7.Length); 
               
                //Getting status and result of the work
                uint rv = VcertInterop.VCERT_GetPkcs7InfoMem(this._contextHandle, ref Pkcs7MemBlk, ptrpkcs7info);
                if (rv != 0)
                {
                    throw new VcertException(rv);
                }
            
                // Read back only after success. Pkcs7InfoResult is built before finally calls
                // VCERT_FreePkcs7Info, so it must copy what it needs instead of keeping native
                // pointers.
                VcertInterop.pkcs7_info_t tmpRes = (VcertInterop.pkcs7_info_t)(Marshal.PtrToStructure(ptrpkcs7info,
                    typeof(VcertInterop.pkcs7_info_t)));

                //Copying information about certificate
                Pkcs7InfoRes = new Pkcs7InfoResult(ref tmpRes);
            }
            finally
            {
                if (Pkcs7MemBlk.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Pkcs7MemBlk.data);
                }

                VcertInterop.VCERT_FreePkcs7Info(this._contextHandle, ptrpkcs7info);
                if (ptrpkcs7info != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrpkcs7info);
                }
            }
        }

        /// <summary>
        ///  Getting cert's info from PKCS#7 file. 
        /// </summary>
        /// <param name="Pkcs7FileName"> PKCS#7 file path in DER.</param>
        /// <param name="Pkcs7InfoRes"> Out parameter. Received information about certificate</param>
        public void Pkcs7InfoFile(string Pkcs7FileName, out Pkcs7InfoResult Pkcs7InfoRes)
        {
            checkInitialized();
            if (Pkcs7FileName == null || Pkcs7FileName.Equals(""))
            {
                throw new ArgumentNullException("Pkcs7FileName");
            }
                      
            VcertInterop.pkcs7_info_t pkcs7infoTmp = new VcertInterop.pkcs7_info_t();
            IntPtr ptrpkcs7info = IntPtr.Zero;
            
            try
            {
                ptrpkcs7info = Marshal.AllocHGlobal(Marshal.SizeOf(pkcs7infoTmp));
                Marshal.StructureToPtr(pkcs7infoTmp, ptrpkcs7info, false);

                // The path is passed directly; the native side opens and reads the file.
                uint rv = VcertInterop.VCERT_GetPkcs7InfoFile(this._contextHandle, Pkcs7FileName, ptrpkcs7info);
                
                if (rv != 0)
                {
                    throw new VcertException(rv);
                }
            
                VcertInterop.pkcs7_info_t tmpRes = (VcertInterop.pkcs7_info_t)(Marshal.PtrToStructure(ptrpkcs7info,
                    typeof(VcertInterop.pkcs7_info_t)));
   
                // Built before finally calls VCERT_FreePkcs7Info, so the result must not keep
                // pointers into the native info.
                Pkcs7InfoRes = new Pkcs7InfoResult(ref tmpRes);
            }
            finally
            {
                VcertInterop.VCERT_FreePkcs7Info(this._contextHandle, ptrpkcs7info);
                if (ptrpkcs7info != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrpkcs7info);
                }
            }
        }
#endif

        /// <summary>
        /// The function gets an information about the contents of the error stack as a string.
        /// If lines are ended, the empty string is obtained.
        /// </summary>
        public string GetErrorLineEx()
        {
            // Drains the native error stack. Each successful VCERT_GetErrorLineEx returns one
            // entry, and the loop stops at the first non-zero code. With no entries the result is
            // string.Empty.
            string getError = string.Empty;
            VcertInterop.mem_blk_t errorLine = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t errorFile = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t errorReasonData = new VcertInterop.mem_blk_t();
            IntPtr errorIntegerPtr = IntPtr.Zero;

            try
            {
                // Three 4096-byte buffers and one int are allocated once and reused for every
                // entry.
                errorLine.data = Marshal.AllocHGlobal(4096);
                errorFile.data = Marshal.AllocHGlobal(4096);
                errorReasonData.data = Marshal.AllocHGlobal(4096);
                errorIntegerPtr = Marshal.AllocHGlobal(sizeof(int));
                
                while (true)
                {
                    // len is passed by ref and may be changed by the call, so all three are reset
                    // to 4096 before each call.
                    errorLine.len = 4096;
                    errorFile.len = 4096;
                    errorReasonData.len = 4096;

                    uint resultVcertGetErrorLineEx = VcertInterop.VCERT_GetErrorLineEx(this._contextHandle, ref errorLine, ref errorFile, errorIntegerPtr, ref errorReasonData);

                    if (resultVcertGetErrorLineEx != 0)
                    {
                        break;
                    }
                    
                    string errorLineString = Marshal.PtrToStringAnsi(errorLine.data);
                    string errorFileString = Marshal.PtrToStringAnsi(errorFile.data);
                    string errorReasonDataString = Marshal.PtrToStringAnsi(errorReasonData.data);
                    // The line number is read as a 32-bit int and reinterpreted as uint.
                    uint uiline = (uint)Marshal.ReadInt32(errorIntegerPtr);

                    getError = getError + errorLineString + "\n File: " + errorFileString + "\n Line: " 
                                        + uiline.ToString() + "\n Data: " + errorReasonDataString 
                                        + ";\n";
                }
            }
            catch (Exception e)
            {
                // Any exception in the loop becomes the returned text and replaces entries already
                // collected, so the method reports errors in its return value instead of throwing.
                getError = "Inner exception: " + e.Message;
            }
            finally
            {
                if (errorLine.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(errorLine.data);
                }
                if (errorFile.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(errorFile.data);
                }
                if (errorReasonData.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(errorReasonData.data);
                }
                if (errorIntegerPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(errorIntegerPtr);
                }
            }

            return getError;
        }

        #endregion

        #region Private methods

        /// <summary>
        ///  internal use. Throw ApplicationException, if context is not initialized.
        /// </summary>
        void checkInitialized()
        {
            if (!_initialized)
            {
                throw new System.ApplicationException(
                    "Context is not initialized");
            }
        }

        /// <summary>
        ///  internal use. Throw ApplicationException, if context is initialized.
        /// </summary>
        void checkNotInitialized()
        {
            if (_initialized)
            {
                throw new System.ApplicationException(
                    "Context is already initialized");
            }
        }
                
        #endregion

        #region Uninitialization

        /// <summary>
        /// Realization of UnInitialize() method
        /// </summary>
        public void UnInitialize()
        {
            // The three auxiliary handles are released first and their return codes ignored. Each
            // is zeroed, so a repeated call skips it.
            for (int i = 0; i < 3; ++i)
            {
                if (_contextHandles[i] != IntPtr.Zero)
                {
                    VcertInterop.VCERT_Uninitialize(_contextHandles[i]);
                    _contextHandles[i] = IntPtr.Zero;
                }
            }
            // Only a failure on the main context throws. It throws before _contextMin is released
            // and before _initialized is cleared, leaving both for a later call.
            if (_initialized && _contextHandle != IntPtr.Zero)
            {
                uint ec = VcertInterop.VCERT_Uninitialize(_contextHandle);
                if (ec != 0)
                {
                    throw new VcertException(ec);
                }

                _contextHandle = IntPtr.Zero;
                _initialized = false;
            }
            if (_contextMin != IntPtr.Zero)
            {
                VcertInterop.VCERT_Uninitialize(_contextMin);
                _contextMin = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Protected destructor.
        /// </summary>
        ~VcertObject()
        {
            // Runs UnInitialize from the finalizer. A VcertException from releasing the main
            // context is discarded; other exception types are not caught here.
            try
            {
                UnInitialize();
            }
            catch (VcertException e)
            {
                _ = e.Message;
            }
        }

        #endregion

    }
}
