/*
 * Signs, verifies, encrypts and decrypts through a local VcertObject from the crypto SDK. Init
 * creates and initializes that object for a chosen key location. It then requires exactly one
 * currently valid certificate with a private key, whose CertInfo becomes userCertInfo. Signatures
 * are detached, and encryption builds CMS envelopes for recipients matched by an extended key
 * usage OID, with parameters cached per OID. The sign and verify parameters, the cache and the
 * lock are static and shared by every instance, while each instance has its own VcertObject. The
 * sign, check, encode and decode methods refuse to run before Init and turn VcertException into
 * SignatureProxyException.
 */
using System.Collections.Concurrent;
using obveza.Vcpia2;

namespace obveza.Sign
{
    /// <summary> Оболочка клиентского ProCrypto SDK  VipNet CSP.</summary>
    public class SignProxy : ASignProxy
    {
        /// <summary>
        /// Shared by all instances and keyed by recipient OID. Two threads asking for a new OID at
        /// once may both build parameters. TryAdd keeps the first set, and the other caller uses
        /// the set it built itself.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CmsEncryptParameters> _encryptParamsCache = new ConcurrentDictionary<string, CmsEncryptParameters>();

        /// <summary>
        /// Default decryption parameters, reused by both Decode overloads of this instance.
        /// </summary>
        private readonly CmsDecryptParameters _cmsDp = new CmsDecryptParameters();
        private static readonly SignParameters _signParameters;
        private static readonly VerifyParameters _verifyParameters;
        private VcertObject vo;
        /// <summary>
        /// Static, so Init and Done of all instances are serialized together. The signing, checking
        /// and encryption methods do not take it.
        /// </summary>
        private static object SignatureLock;

        static SignProxy()
        {
            _signParameters = new SignParameters();
            _verifyParameters = new VerifyParameters();
            SignatureLock = new object();

            // Detached mode keeps the data out of the signature, so Check must be given the data
            // and the signature separately.
            _verifyParameters.Detached = true;
            _signParameters.Detached = true;
        }

        public override int HashLength => HashProxy.HASHLEN;

        public override void Init(bool pkcs7)
        {
            InitCore();
        }

        public override void Init(string profile, bool pkcs7)
        {
            // Null and empty both lead to the same initialization as an explicit "My".
            if (string.IsNullOrEmpty(profile))
            {
                // если путь не определен - то идем туда, куда указывает HKLM\SOFTWARE\ViPNet PKI Service
                InitCore("My");
                return;
            }

            InitCore(profile);
        }

        /// <summary>
        /// Same as Init(bool): default initialization without a profile.
        /// </summary>
        public override void InitForConsole()
        {
            InitCore();
        }

        /// <summary>
        /// vo is created and given InitMinimal only once; later calls reinitialize the same object
        /// under the shared lock. A SignatureProxyException from FillMyCert passes through
        /// unchanged, while SDK exceptions are wrapped.
        /// </summary>
        private void InitCore(string profile = null)
        {
            lock (SignatureLock)
            {
                try
                {
                    if (vo == null)
                    {
                        vo = new VcertObject();
                        vo.InitMinimal();
                    }

                    // Явно указанные пути, кроме "My", инициализируем с флагом initCryptoProfileOverride
                    VcertObject.InitializeFlags initFlags = 0;

                    // A null profile calls Initialize with the flags alone. The boolean returned
                    // becomes _inited.
                    _inited = (profile == null)
                        ? vo.Initialize(initFlags)
                        : ((profile == "My")
                            ? vo.Initialize("My", initFlags)
                            : vo.Initialize(profile, initFlags | VcertObject.InitializeFlags.initCryptoProfileOverride));

                    // Runs after _inited is set. If the lookup throws, _inited keeps the value
                    // Initialize returned.
                    FillMyCert();
                }
                catch (VcertException ex)
                {
                    throw new SignatureProxyException(ex);
                }
            }
        }

        private void FillMyCert()
        {
            // Only certificates that have a private key and are valid at the current time count.
            var FindParam = new FindParameters()
            {
                Flags = FindParameters.FindFlags.PrivateKey | FindParameters.FindFlags.ValidTime
            };

            var col = vo.FindCertificates(FindParam);

            // Zero matches and more than one match both throw, so exactly one signing certificate
            // must be present.
            if (col.Count == 0)
            {
                throw new SignatureProxyException(Properties.Resource.obvezaSignatureError_0xE0700046);
            }

            if (col.Count > 1)
            {
                throw new SignatureProxyException(Properties.Resource.obvezaSignCertificateDuplicationException);
            }

            userCertInfo = new CertInfo(col[0]);
        }

        /// <summary>
        /// Clears vo after UnInitialize, so a later Init creates and initializes a new object.
        /// </summary>
        public override void Done()
        {
            lock (SignatureLock)
            {
                try
                {
                    if (vo != null)
                    {
                        vo.UnInitialize();
                        vo = null;
                    }
                }
                catch (VcertException ex)
                {
                    throw new SignatureProxyException(ex);
                }
            }
        }

        /// <summary>
        /// Counts certificates whose extended key usage matches a template built from oid. It
        /// relies on the vo created by Init and does not check Inited.
        /// </summary>
        public override int findCert(string oid)
        {
            var FindParam = new FindParameters();
            var collection = new ExtendedKeyUsageCollection { oid };
            FindParam.Template.ExtendedKeyUsage = collection;

            var col = vo.FindCertificates(FindParam);
            return col.Count;
        }

        public override void Sign(byte[] data, out byte[] sign)
        {
            try
            {
                // The init check comes first, so an uninitialized proxy reports that even for
                // empty data. Empty data are rejected with ArgumentNullException like null. That
                // exception is not wrapped, because only VcertException is caught.
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data == null || data.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data));
                }

                // The static parameters make this a detached signature.
                sign = vo.SignMemory(_signParameters, data, null);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }

        public override void Sign(string data_filename, string sign_filename)
        {
            try
            {
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data_filename == null || data_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data_filename));
                }
                if (sign_filename == null || sign_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(sign_filename));
                }

                // The SDK reads the data file and writes the signature file itself.
                vo.SignFile(_signParameters, data_filename, null, sign_filename);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }

        public override void Check(byte[] data, byte[] sign, out CertInfo info)
        {
            // Gives info a value on every path, because it is set from the results only when there
            // are any.
            info = null;

            try
            {
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data == null || data.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data));
                }
                // An empty signature is not rejected here and goes to the SDK.
                if (sign == null)
                {
                    throw new System.ArgumentNullException(nameof(sign));
                }

                VerifyResultCollection col = null;
                byte[] Message;
                bool check_result = vo.VerifyMemory(_verifyParameters, data, sign, out Message, out col);
                if (col != null && col.Count > 0)
                {
                    // The signer of the first result is reported; verifyResult then requires that
                    // there be exactly one result.
                    info = new CertInfo(col[0].SignerCertificate);
                }

                // Runs after info is set. It throws unless exactly one result came back and the
                // SDK reported success.
                verifyResult(check_result, col);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }

        public override void Check(string data_filename, string sign_filename, out CertInfo info)
        {
            info = null;

            try
            {
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data_filename == null || data_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data_filename));
                }
                if (sign_filename == null || sign_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(sign_filename));
                }

                VerifyResultCollection col;
                // Same flow as the memory overload, with the SDK reading both files.
                bool check_result = vo.VerifyFile(_verifyParameters, data_filename, sign_filename,
                    null, out col);

                if (col != null && col.Count > 0)
                {
                    info = new CertInfo(col[0].SignerCertificate);
                }

                verifyResult(check_result, col);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }

        /// <summary>
        /// Checks run in order: no results, then several results, then a false result. A signature
        /// with two results raises the duplication error whatever the overall result. A false
        /// result throws an exception built from the single result's description and raw status
        /// code.
        /// </summary>
        private void verifyResult(bool result, VerifyResultCollection vrc)
        {
            if ((vrc == null) || (vrc.Count == 0))
            {
                throw new SignatureProxyException(Properties.Resource.obvezaSignVerifyErrorException);
            }

            if (vrc.Count > 1)
            {
                throw new SignatureProxyException(Properties.Resource.obvezaSignDigitalSignatureDuplicationException);
            }

            if (result == false)
            {
                throw new SignatureProxyException(vrc[0]);
            }
        }

        public override byte[] Encode(byte[] data)
        {
            return Encode(data, Oid);
        }

        public override byte[] Encode(byte[] data, string oid)
        {
            try
            {
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data == null || data.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data));
                }

                // Parameters for this OID come from the shared cache.
                return vo.CmsBlkEncryptMem(GetEncryptParameters(oid), data);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }

        public override void Encode(string data_filename, string encoded_filename)
        {
            Encode(data_filename, encoded_filename, Oid);
        }

        public override void Encode(string data_filename, string encoded_filename, string oid)
        {
            try
            {
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data_filename == null || data_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data_filename));
                }
                if (encoded_filename == null || encoded_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(encoded_filename));
                }

                vo.CmsBlkEncryptFile(GetEncryptParameters(oid), data_filename, encoded_filename);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }

        /// <summary>
        /// Builds a template recipient certificate that carries only the OID as its extended key
        /// usage, with the timestamp flags set. A null oid makes the dictionary throw
        /// ArgumentNullException, which the callers do not wrap.
        /// </summary>
        private static CmsEncryptParameters GetEncryptParameters(string oid)
        {
            if (!_encryptParamsCache.TryGetValue(oid, out var ep))
            {
                ep = new CmsEncryptParameters
                {
                    Flags = CmsEncryptParameters.CmsEncryptFlags.Timestamp |
                    CmsEncryptParameters.CmsEncryptFlags.Timestamper
                };
                var receiver = new Certificate();
                receiver.ExtendedKeyUsage.Add(oid);
                ep.AddReceiver(receiver);
                // Parameters stored here are reused by every later Encode with the same OID,
                // across all instances.
                _encryptParamsCache.TryAdd(oid, ep);
            }
            
            return ep;
        }

        public override byte[] Decode(byte[] data)
        {
            try
            {
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data == null || data.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data));
                }
                return vo.CmsBlkDecryptMem(_cmsDp, data);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }

        /// <summary>
        /// The envelope file comes first and the output file second, but the output name is
        /// validated first.
        /// </summary>
        public override void Decode(string encoded_filename, string data_filename)
        {
            try
            {
                if (vo == null || !Inited)
                {
                    throw new SignatureProxyException(Properties.Resource.obvezaSignCryptoSystemNotInitializedException);
                }

                if (data_filename == null || data_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(data_filename));
                }
                if (encoded_filename == null || encoded_filename.Length == 0)
                {
                    throw new System.ArgumentNullException(nameof(encoded_filename));
                }

                // The SDK reads the envelope file and writes the decrypted data to data_filename.
                vo.CmsBlkDecryptFile(_cmsDp, encoded_filename, data_filename);
            }
            catch (VcertException ex)
            {
                throw new SignatureProxyException(ex);
            }
        }
    }
}
