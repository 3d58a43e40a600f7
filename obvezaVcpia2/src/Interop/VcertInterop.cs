/*
 * Declares the managed binding to the native library named by LIBRARYNAME. It holds flag and
 * status constants, sequential structures that mirror native records, and StdCall/ANSI P/Invoke
 * entry points for hashing, signing, verification, encryption, certificate search and parsing,
 * CMS, timestamp, OCSP, TLS and store enumeration. Most calls take a context handle from
 * VCERT_Initialize, VCERT_InitializeEx or VCERT_InitMinimal, which is later passed to
 * VCERT_Uninitialize. They return uint codes compared with the VCERT_ constants and hand data back
 * in mem_blk_t blocks or result records, many with a matching VCERT_Free entry. Several records
 * have more than one managed view over one native layout (ANSI strings or raw pointers), and
 * altname_t and certificate_t convert from the "2" views, decoding some name fields with a fixed
 * code page. Streaming operations thread a handle through Init, Update and Final calls, and two
 * helpers convert between uint second counts and DateTime.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using obveza.Vcpia2.Interop;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace obveza.Vcpia2.Interop
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity drops the runtime's per-call security stack walk for every
    /// extern in this class under .NET Framework code access security. Together with sealed and the
    /// private constructor, this makes the class a purely static container of constants, nested
    /// marshaling types, P/Invoke declarations and the two time helpers; no instance is ever
    /// created.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal sealed class VcertInterop
    {
        /// <summary>
        /// Every DllImport below names its library through this one constant, so changing it
        /// rebinds all entry points at once. The runtime resolves the name with the normal native
        /// library search on the first extern call. A missing file therefore surfaces as
        /// DllNotFoundException at that first call, not when the class loads.
        /// </summary>
        internal const string LIBRARYNAME = "spki1.dll";

        /// <summary>
        /// Key usage constants
        /// </summary>
        #region Key usage constants
        internal const int KEYUSAGE_DIGITAL_SIGNATURE = 0x0001;
        /// <summary>
        /// Each key-usage value is a single bit, so a required set is built with bitwise OR. For
        /// example, digital signature plus non-repudiation gives 0x0001 | 0x0002 = 0x0003. These
        /// constants are int while certificate_t.keyUsage and verify_param_t.keyUsage are UInt32,
        /// so a combined variable needs a cast to uint when it is stored there.
        /// </summary>
        internal const int KEYUSAGE_NON_REPUDIATION = 0x0002;
        internal const int KEYUSAGE_KEY_ENCIPHERMENT = 0x0004;
        internal const int KEYUSAGE_DATA_ENCIPHERMENT = 0x0008;
        internal const int KEYUSAGE_KEY_AGREEMENT = 0x0010;
        internal const int KEYUSAGE_KEY_CERT_SIGN = 0x0020;
        internal const int KEYUSAGE_CRL_SIGN = 0x0040;
        internal const int KEYUSAGE_ENCIPHER_ONLY = 0x0080;
        internal const int KEYUSAGE_DECIPHER_ONLY = 0x0100;
        #endregion

        /// <summary>
        /// Validate certificate value constants
        /// </summary>
        #region Validate certificate value constants

        internal const int FIELD_NO            = 0x00000000;
        /// <summary>
        /// The field bits are OR-combined into masks such as certificate_t.fields and the info
        /// members of the parameter structures, one bit per certificate member. FIELD_NO is zero
        /// and selects nothing. Each value from FIELD_SERIAL to FIELD_ALGORITHM is the next power
        /// of two, so no two members share a bit.
        /// </summary>
        internal const int FIELD_SERIAL        = 0x00000001;
        internal const int FIELD_ISSUER        = 0x00000002;
        internal const int FIELD_SUBJECT        = 0x00000004;
        internal const int FIELD_ISSUERUID    = 0x00000008;
        internal const int FIELD_SUBJECTUID    = 0x00000010;
        internal const int FIELD_NOTBEFORE    = 0x00000020;
        internal const int FIELD_NOTAFTER    = 0x00000040;
        internal const int FIELD_KEYUSAGE    = 0x00000080;
        internal const int FIELD_ISSUERALTNAME    = 0x00000100;
        internal const int FIELD_SUBJECTALTNAME    = 0x00000200;
        internal const int FIELD_EXTKEYUSAGE    = 0x00000400;
        internal const int FIELD_POLICY    = 0x00000800;
        internal const int FIELD_EXTENSIONS    = 0x00001000;
        internal const int FIELD_NOTBEFOREPRIVATE    = 0x00002000;
        internal const int FIELD_NOTAFTERPRIVATE    = 0x00004000;
        internal const int FIELD_KEYID    = 0x00008000;
        internal const int FIELD_CERTENCODED    = 0x00010000;
        internal const int FIELD_CERTHASH    = 0x00020000;
        internal const int FIELD_ALGORITHM    = 0x00040000;
        /// <summary>
        /// FIELD_ALL is the OR of the nineteen single bits from FIELD_SERIAL (0x1) up to
        /// FIELD_ALGORITHM (0x40000), which gives 0x7FFFF. A mask built from it does not include
        /// FIELD_SUBJECT_QUALIFIED or FIELD_ALGORITHM_OID_FORMAT; those are OR-ed in separately
        /// when wanted.
        /// </summary>
        internal const int FIELD_ALL        = 0x0007FFFF;
        /// <summary>
        /// This bit is bit 30, far above the FIELD_ALL range, so it never collides with a member
        /// bit and acts as a separate modifier alongside them.
        /// </summary>
        internal const int FIELD_SUBJECT_QUALIFIED    = 0x40000000;
        /// <summary>
        /// The top bit 0x80000000 does not fit in a signed int, which is why this constant alone is
        /// uint. For example, FIELD_ALGORITHM with this bit yields 0x80040000. An int mask held in
        /// a variable and OR-ed with this uint is promoted to long, so such masks are best kept as
        /// uint.
        /// </summary>
        internal const uint FIELD_ALGORITHM_OID_FORMAT        = 0x80000000;

        /// <summary>
        /// The CRL field bits restart at the same low values as the certificate field bits, so a
        /// mask is read against the structure it belongs to. For example, 0x1 means issuer in
        /// crl_t.fields but serial number in certificate_t.fields.
        /// </summary>
        internal const int FIELD_CRL_ISSUER    = 0x00000001;
        internal const int FIELD_CRL_LASTUPDATE    = 0x00000002;
        internal const int FIELD_CRL_NEXTUPDATE    = 0x00000004;
        internal const int FIELD_CRL_NUMBER    = 0x00000008;
        internal const int FIELD_CRL_REVOKED    = 0x00000010;
        internal const int FIELD_CRL_CRLENCODED    = 0x00000020;
        internal const int FIELD_CRL_CRLHASH    = 0x00000040;
        /// <summary>
        /// FIELD_CRL_ALL is the OR of the seven CRL bits 0x1 through 0x40, which gives 0x7F.
        /// </summary>
        internal const int FIELD_CRL_ALL    = 0x0000007F;
        #endregion

        /// <summary>
        /// Flags using for functions /EncryptMem/DecryptMem/EncryptFile/DecryptFile/SignMem(SignHashMem) /VerifyMem(VerifyHashMem)/SignFile/VerifyFile
        /// </summary>
        #region Flags using for sign, verify, encrypt and decrypt functions

        internal const uint FLAG_SIMPLE        = 0x00000000;
        /// <summary>
        /// The sign and verify constants in this region overlap numerically: FLAG_SIGN_SENDCERT and
        /// FLAG_VERIFY_KEYUSAGE are both 0x8, and FLAG_SIGN_SENDCHAIN and FLAG_VERIFY_POLICY are
        /// both 0x10. A bit is therefore interpreted only together with the field it is stored in,
        /// sign_param_t.flag for the sign set and verify_param_t.flag for the verify set.
        /// FLAG_SIMPLE is zero and adds no bits. FLAG_PKCS7 with FLAG_DETACHED gives 0x3.
        /// </summary>
        internal const uint FLAG_PKCS7         = 0x00000001;
        /// <summary>
        /// Detached sign
        /// </summary>
        internal const uint FLAG_DETACHED      = 0x00000002;
        /// <summary>
        /// Request certificate for PKCS#7-sign
        /// </summary>
        internal const uint FLAG_SIGN_SENDCERT = 0x00000008;
        /// <summary>
        /// Request certificate trust chain
        /// </summary>
        internal const uint FLAG_SIGN_SENDCHAIN= 0x00000010;

        // List of check flags
        /// <summary>
        /// Skip sign signatures
        /// </summary>
        internal const uint FLAG_VERIFY_DELSIGN   = 0x00000004;
        /// <summary>
        /// Verify key usage sign certificate
        /// </summary>
        internal const uint FLAG_VERIFY_KEYUSAGE  = 0x00000008;
        /// <summary>
        /// Verify policy sign certificate
        /// </summary>
        internal const uint FLAG_VERIFY_POLICY   = 0x00000010;
        /// <summary>
        /// Verify extKeyUsage sign certificate  
        /// </summary>
        internal const uint FLAG_VERIFY_EXTKEYUSAGE  = 0x00000020;
        /// <summary>
        /// Verify sign certificate extensions
        /// </summary>
        internal const uint FLAG_VERIFY_EXTENSIONS    = 0x00000040;
        /// <summary>
        /// Minimum signs quantity
        /// </summary>
        internal const uint FLAG_VERIFY_MINSIGNS    = 0x00000080;
        /// <summary>
        /// Show verification result 
        /// </summary>
        internal const uint FLAG_VERIFY_RESULTUI    = 0x00000100;
        /// <summary>
        /// Do not check CRL
        /// </summary>
        internal const uint FLAG_VERIFY_NOCRLCHECK  = 0x00000200;
        /// <summary>
        /// Do not check dates
        /// </summary>
        internal const uint FLAG_VERIFY_NOTIMECHECK = 0x00000400;
        /// <summary>
        /// Do not cache remote certificates
        /// </summary>
        internal const uint FLAG_VERIFY_NOCACHECERT  = 0x00000800;
        /// <summary>
        /// Do not  use enclosed certificates from PKCS#7/CMS
        /// </summary>
        internal const uint FLAG_VERIFY_NOATTACHEDCERT  = 0x00001000;
        /// <summary>
        /// Use revocation time
        /// </summary>
        internal const uint FLAG_VERIFY_USEREVTIME  = 0x00002000;
        #endregion

        /// <summary>
        /// Negative sentinel meant for verify_param_t.nSignToDelete, which is declared int rather
        /// than uint so that -1 can be stored in it.
        /// </summary>
        internal const int DELETE_ALL_SIGNS = -1;

        /// <summary>
        /// Verify & encryption result codes
        /// </summary>
        #region Verify & encryption result codes
        internal const uint VCERT_OK                                    = 0;
        /// <summary>
        /// Status codes returned by the extern functions; VCERT_OK is zero and every failure value
        /// listed here is nonzero. Every failure value is above int.MaxValue, since each starts
        /// with hex digit E or A, which is why the group is uint and the functions return uint.
        /// VCERT_GetErrorText takes such a code as its first argument.
        /// </summary>
        internal const uint VCERT_E_GENERIC                                = 0xE0700001;
        internal const uint VCERT_E_CERT_USAGE                            = 0xE0700008;
        internal const uint VCERT_E_VERIFY                                = 0xE0700019;
        internal const uint VCERT_E_VERIFY_CERT                            = 0xE0700034;
        internal const uint VCERT_E_CERT_MISSING                            = 0xE0700035;
        internal const uint VCERT_E_CERT_EXPIRED                            = 0xE0700036;
        internal const uint VCERT_E_CERT_DAMAGED                            = 0xE0700037;
        internal const uint VCERT_E_CERT_REVOKED                            = 0xE0700039;
        internal const uint VCERT_E_CERT_UNTRUSTED                        = 0xE070003A;
        internal const uint VCERT_E_CRL_MISSING                            = 0xE070003B;
        internal const uint VCERT_E_CRL_EXPIRED                            = 0xE070003C;
        internal const uint VCERT_E_CRL_DAMAGED                            = 0xE070003D;
        internal const uint VCERT_E_CHAIN_ERROR                            = 0xE070003F;
        internal const uint VCERT_E_INVALID_USAGE                        = 0xE0700041;
        internal const uint VCERT_E_INVALID_SIGNATURE                    = 0xE0700042;
        internal const uint VCERT_E_PUBKEY_NOT_FOUND                        = 0xE0700043;
        internal const uint VCERT_E_CERT_NOT_FOUND                        = 0xE0700046;
        internal const uint VCERT_E_ENUM_NO_MORE                            = 0xE0700051;
        internal const uint VCERT_E_FIND_SESSION                            = 0xE0700081;
        internal const uint VCERT_E_TOO_MANY_CERTS_FOUND                    = 0xE0720089;
        internal const uint VCERT_E_TOO_FEW_SIGNATURES                    = 0xE0700092;
        internal const uint VCERT_E_INVALID_CREDENTIALS                = 0xE02000A8;
        internal const uint VCERT_E_ACCESS_DENIED                        = 0xE02000A9;
        internal const uint VCERT_E_SESSION_BLOCKED                        = 0xA02000AA;
        internal const uint VCERT_E_UNSECURE_CREDENTIALS                    = 0xE02000AC;
        internal const uint VCERT_E_CMS_NOT_ENCRYPTED                    = 0xE0700083;    
        internal const uint VCERT_E_TLS_NOT_COMPLETE                     = 0xE0700184;
        #endregion

        /// <summary>
        /// Flags using for VcertVerifyPolicy function
        /// </summary>
        #region Flags using for VcertVerifyPolicy function
        internal const uint FLAG_POLICY_DONOTCHECKTIMES        = 0x00000004;
        /// <summary>
        /// Bits for verify_policy_param_t.flag, used with VCERT_VerifyCertificatePolicy and
        /// VCERT_VerifyCrlPolicy. The values 0x4, 0x20 and 0x40 are independent and can be OR-ed;
        /// for example, 0x4 | 0x20 = 0x24.
        /// </summary>
        internal const uint FLAG_POLICY_DOCRLVERIFICATION    = 0x00000020;
        internal const uint FLAG_POLICY_DONOTCHECKKEYTIME    = 0x00000040;
        #endregion

        /// <summary>
        /// Flags using for VcertEncryptMem/VcertEncryptFile/VcertDecryptMem/DecryptFile functions
        /// </summary>
        #region Flags using for VcertEncryptMem/VcertEncryptFile/VcertDecryptMem/DecryptFile functions
        internal const uint FLAG_ENCRYPT_REMOTE        = 0x00000004;
        /// <summary>
        /// The encryption bits repeat the certificate-search values one for one.
        /// FLAG_ENCRYPT_REMOTE and FLAG_FIND_REMOTE are both 0x4, and FLAG_ENCRYPT_IGNORE_LOCAL and
        /// FLAG_FIND_IGNORE_LOCAL are both 0x800. This group defines no 0x1 or 0x2 bit. The values
        /// are stored in encrypt_param_t.flag.
        /// </summary>
        internal const uint FLAG_ENCRYPT_SELECTUI    = 0x00000008;
        internal const uint FLAG_ENCRYPT_NOTIMECHECK = 0x00000010;
        internal const uint FLAG_ENCRYPT_NOVERIFY    = 0x00000020;
        internal const uint FLAG_ENCRYPT_NOCACHE    = 0x00000040;
        internal const uint FLAG_ENCRYPT_ADD_LDAP2LOCAL = 0x00000080;
        internal const uint FLAG_ENCRYPT_NOKEYTIMECHECK = 0x00000100;
        internal const uint FLAG_ENCRYPT_PARTIAL_SUBJECT = 0x00000200;
        internal const uint FLAG_ENCRYPT_IGNORE_CACHED    = 0x00000400;
        internal const uint FLAG_ENCRYPT_IGNORE_LOCAL    = 0x00000800;

        /// <summary>
        /// Decrypt bits belong to decrypt_param_t.flag and form a separate set. Here 0x4 is
        /// FLAG_DECRYPT_NOCRLCHECK, while the same value means FLAG_ENCRYPT_REMOTE in
        /// encrypt_param_t.flag. Only FLAG_DECRYPT_ADD_LDAP2LOCAL shares its 0x80 value with the
        /// like-named encrypt and find constants.
        /// </summary>
        internal const uint FLAG_DECRYPT_NOCACHE    = 0x00000002;
        internal const uint FLAG_DECRYPT_NOCRLCHECK = 0x00000004;
        internal const uint FLAG_DECRYPT_ADD_LDAP2LOCAL = 0x00000080;
        #endregion

        /// <summary>
        /// Flags using for VcertImportMem/VcertImportFile functions
        /// </summary>
        #region Flags using for VcertImportMem/VcertImportFile functions
        internal const int FLAG_IMPORT_DISPLAYOBJECTUI = 1;
        /// <summary>
        /// Import flags are int, matching the int flag member of import_param_t, so they combine
        /// without casts. Each is a distinct power of two; for example,
        /// FLAG_IMPORT_CERTDERPEMFORMAT | FLAG_IMPORT_DONOTVERIFYCHAIN = 2 | 32 = 34.
        /// </summary>
        internal const int FLAG_IMPORT_CERTDERPEMFORMAT = 2;
        internal const int FLAG_IMPORT_CRLDERPEMFORMAT = 4;
        internal const int FLAG_IMPORT_CERTWITHPRIVATE = 8;
        internal const int FLAG_IMPORT_SIGNEDCARAUPDATE = 16;
        internal const int FLAG_IMPORT_DONOTVERIFYCHAIN = 32;
        internal const int FLAG_IMPORT_FORCEREMOTESTORE = 64;
        #endregion

        /// <summary>
        /// Flags using for VcertExportMem/VcertExportFile functions
        /// </summary>
        #region Flags using for VcertExportMem/VcertExportFile functions
        internal const int FLAG_EXPORT_SHOWREQUESTUI = 1;
        /// <summary>
        /// Export flags are int, matching export_param_t.flag. The values 16 through 128 are unused
        /// here, so the GOST values 256 and 512 and the carrier value 1024 never overlap the format
        /// and request bits 1 to 8. For example, FLAG_EXPORT_PKCS10REQUEST |
        /// FLAG_EXPORT_GOST_R_34_10_12_256 = 260.
        /// </summary>
        internal const int FLAG_EXPORT_PUREDERFORMAT = 2;
        internal const int FLAG_EXPORT_PKCS10REQUEST = 4;
        internal const int FLAG_EXPORT_REVOKEREQUEST = 8;
        internal const int FLAG_EXPORT_GOST_R_34_10_12_256 = 256;
        internal const int FLAG_EXPORT_GOST_R_34_10_12_512 = 512;
        internal const int FLAG_EXPORT_CARRIER_GENERATION = 1024;
        #endregion
        
        /// <summary>
        /// Flags using for VcertFindCert function
        /// </summary>
        #region Flags using for VcertFindCert function
        internal const uint FLAG_FIND_MY               = 0x00000001;
        /// <summary>
        /// Search bits for find_param_t.flag, passed to VCERT_FindCert. Each is a distinct power of
        /// two from 0x1 to 0x800, so any subset combines with OR; for example, FLAG_FIND_MY |
        /// FLAG_FIND_NOTIMECHECK = 0x11.
        /// </summary>
        internal const uint FLAG_FIND_REMOTE           = 0x00000004;
        internal const uint FLAG_FIND_SELECTUI         = 0x00000008;
        internal const uint FLAG_FIND_NOTIMECHECK      = 0x00000010;
        internal const uint FLAG_FIND_NOVERIFY         = 0x00000020;
        internal const uint FLAG_FIND_NOCACHE          = 0x00000040;
        internal const uint FLAG_FIND_ADD_LDAP2LOCAL   = 0x00000080;
        internal const uint FLAG_FIND_NOKEYTIMECHECK   = 0x00000100;
        internal const uint FLAG_FIND_PARTIAL_SUBJECT  = 0x00000200;
        internal const uint FLAG_FIND_IGNORE_CACHED    = 0x00000400;
        internal const uint FLAG_FIND_IGNORE_LOCAL    = 0x00000800;
        
        /// <summary>
        /// This second group repeats the bit values above under other names.
        /// FLAG_FIND_CERTWITHPRIVATE equals FLAG_FIND_MY (0x1), FLAG_FIND_USEREMOTESEARCH equals
        /// FLAG_FIND_REMOTE (0x4), and so on up to FLAG_FIND_IGNORESTORELOCAL at 0x800, so either
        /// spelling gives the same mask. The 0x40 value appears only under FLAG_FIND_NOCACHE above.
        /// </summary>
        internal const uint FLAG_FIND_CERTWITHPRIVATE = 0x00000001;
        internal const uint FLAG_FIND_USEREMOTESEARCH = 0x00000004;
        internal const uint FLAG_FIND_SHOWUISELECTOR  = 0x00000008;
        internal const uint FLAG_FIND_DONOTCHECKTIMES = 0x00000010;
        internal const uint FLAG_FIND_DONOTVERIFYCHAIN = 0x00000020;
        internal const uint FLAG_FIND_ADDREMOTETOLOCAL   = 0x00000080;
        internal const uint FLAG_FIND_DONOTCHECKKEYTIME   = 0x00000100;
        internal const uint FLAG_FIND_SUBJECTISPARTIAL    = 0x00000200;
        internal const uint FLAG_FIND_IGNORESTORECACHE    = 0x00000400;
        internal const uint FLAG_FIND_IGNORESTORELOCAL = 0x00000800;
        /// <summary>
        /// FLAG_FIND_SUBJECTATTRIBUTE (0x1000) has no counterpart in the first group and sits above
        /// all the shared bits, so it can be added to any mask from either group.
        /// </summary>
        internal const uint FLAG_FIND_SUBJECTATTRIBUTE = 0x00001000;

        internal const string CryptMy = "My";
        #endregion
        
        /// <summary>
        /// Flags using for VcertCreateRegistryProfile function
        /// </summary>
        #region Flags using for VcertCreateRegistryProfile function

        internal const uint FLAG_PROFILE_OVERWRITE    = 0x00000002;
        /// <summary>
        /// Both names carry 0x2, so either can be passed as the UInt32 flag argument of
        /// VCERT_CreateRegistryProfile or VCERT_CreateRegistryProfileEx with the same effect.
        /// </summary>
        internal const uint FLAG_CREATE_REGISTRY_PROFILE_OVER = 0x00000002;

        #endregion
        
        /// <summary>
        /// Flags using for VcertInitialize/VcertInitializeEx function
        /// </summary>
        #region Flags using for VcertInitialize/VcertInitializeEx function

        internal const uint FLAG_INIT_DISABLECRLUPDATE = 0x00000001;
        /// <summary>
        /// Init flags for the UInt32 flag argument of VCERT_Initialize. This set and the one after
        /// it share values: DISABLECRLUPDATE equals NOCRLUPDATE (0x1), DISABLELDAPUSAGE equals
        /// NOLDAP (0x4), CERTSTOREPROFILE equals REGISTRY (0x40), USESILENTKEYLOAD equals
        /// SILENT_KEYLOAD (0x800), and USEVERIFYCONTEXT equals VERIFYCONTEXT (0x80000000). Names
        /// from both sets can therefore be mixed in one mask.
        /// </summary>
        internal const uint FLAG_INIT_EXPIRINGOBJECTUI = 0x00000002;
        internal const uint FLAG_INIT_DISABLELDAPUSAGE = 0x00000004;
        internal const uint FLAG_INIT_DISABLECACHESAVE = 0x00000020;
        internal const uint FLAG_INIT_CERTSTOREPROFILE = 0x00000040;
        internal const uint FLAG_INIT_FORCECERTCACHING = 0x00000080;
        internal const uint FLAG_INIT_ALLOWAIACDPUSAGE = 0x00000400;
        internal const uint FLAG_INIT_USESILENTKEYLOAD = 0x00000800;
        internal const uint FLAG_INIT_USEVERIFYCONTEXT = 0x80000000;

        /// <summary>
        /// Only this set defines 0x8 (NOKEYUNLOAD), 0x10 (CHECKEXPIRED_REQ), 0x100
        /// (ALLOW_RA_IN_CHAIN) and 0x200 (LDAP_CHAIN_SEARCH). Its remaining values repeat the set
        /// above.
        /// </summary>
        internal const uint FLAG_INIT_NOCRLUPDATE        = 0x00000001;
        internal const uint FLAG_INIT_CHECKEXPIRED       = 0x00000002;
        internal const uint FLAG_INIT_NOLDAP             = 0x00000004;
        internal const uint FLAG_INIT_NOKEYUNLOAD        = 0x00000008;
        internal const uint FLAG_INIT_CHECKEXPIRED_REQ   = 0x00000010;
        internal const uint FLAG_INIT_NOSAVECACHE        = 0x00000020;
        internal const uint FLAG_INIT_REGISTRY           = 0x00000040;
        internal const uint FLAG_INIT_FORCE_CACHE_CERTS  = 0x00000080;
        internal const uint FLAG_INIT_ALLOW_RA_IN_CHAIN  = 0x00000100;
        internal const uint FLAG_INIT_LDAP_CHAIN_SEARCH  = 0x00000200;
        internal const uint FLAG_INIT_USE_AIA_CDP        = 0x00000400;
        internal const uint FLAG_INIT_SILENT_KEYLOAD     = 0x00000800;
        /// <summary>
        /// The top bit does not fit in int; because the whole init group is uint, it combines
        /// directly. For example, FLAG_INIT_VERIFYCONTEXT | FLAG_INIT_NOLDAP = 0x80000004.
        /// </summary>
        internal const uint FLAG_INIT_VERIFYCONTEXT      = 0x80000000;

        #endregion

        /// <summary>
        /// Flags using for TSP functions
        /// </summary>
        #region Flags using for TSP functions
        internal const uint FLAG_TSP_REQUEST_ADD_NONCE      = 0x00000002;    
        /// <summary>
        /// Three of these names share 0x2 without conflict because they are written to different
        /// parameter structures: tsp_request_param_t, tsp_response_param_t and tsp_verify_param_t.
        /// The two request bits, 0x2 and 0x4, can be combined as 0x6.
        /// </summary>
        internal const uint FLAG_TSP_REQUEST_CERT_REQUEST   = 0x00000004;
        internal const uint FLAG_TSP_RESPONSE_ADD_TSA_NAME  = 0x00000002;    
        internal const uint FLAG_TSP_VERIFY_NOATTACHEDCERT  = 0x00000002;    
        #endregion


        /// <summary>
        /// Flags for PKCS#7 blobs
        /// </summary>
        #region Flags for PKCS#7 blobs
        internal const uint FLAG_PKCS7_INFO_TYPE_SIGNED   = 0x00000002;    
        /// <summary>
        /// The PKCS#7 info values 0x2, 0x4 and 0x8 are distinct bits, so each can be tested on its
        /// own with a bitwise AND. For example, a value of 0xA has the signed and detached bits set
        /// but not the enveloped bit.
        /// </summary>
        internal const uint FLAG_PKCS7_INFO_TYPE_ENVELOPED = 0x00000004;
        internal const uint FLAG_PKCS7_INFO_TYPE_DETACHED = 0x00000008;     
        #endregion


        /// <summary>
        /// Control commands for VcertControl
        /// </summary>
        #region Control commands for VcertControl
        /// <summary>
        /// Ping to library
        /// </summary>
        internal const int VCERT_CMD_PING             = 1;
        /// <summary>
        /// Update CRLs
        /// </summary>
        internal const int VCERT_CMD_UPDATECRLS       = 2;
        /// <summary>
        /// Set authentication data
        /// </summary>
        internal const int VCERT_CMD_SETAUTHDATA      = 3;
        /// <summary>
        /// Update CRLs
        /// </summary>
        internal const int VCERT_CMD_UPDATECRLSCRIT   = 4;
        /// <summary>
        /// Set default windows handle
        /// </summary>
        internal const int VCERT_CMD_SETDEFHWND       = 5;    
        /// <summary>
        /// Kerberos control commands
        /// </summary>
        internal const int VCERT_CMD_KERBEROS_FRESH      = 6;    
        internal const int VCERT_CMD_KERBEROS_RENEW   = 7;
        /// <summary>
        /// Vcert GUI
        /// </summary>
        internal const int VCERT_CMD_SIGN_WIZARD    = 8;    
        /// <summary>
        /// Command codes are consecutive integers from 1 to 14 and are passed as the cmd argument
        /// of VCERT_Ctrl (int) or VCERT_ControlEx (UInt32). They are single selectors, not bits:
        /// one is passed per call, and OR-ing two would produce a different command, for example 8
        /// | 1 = 9.
        /// </summary>
        internal const int VCERT_CMD_VERIFY_WIZARD    = 9;
        internal const int VCERT_CMD_XMLREQ_WIZARD    = 10;
        internal const int VCERT_CMD_PROFILE_WIZARD    = 11;
        internal const int VCERT_CMD_PRIVKEY_WIZARD    = 12;
        /// <summary>
        /// Карриер установка пин кода
        /// </summary>
        internal const int VCERT_CMD_CARRIER_SETPIN = 13;
        /// <summary>
        /// Карриер форматирование
        /// </summary>
        internal const int VCERT_CMD_CARRIER_FORMAT = 14;

        /// <summary>
        /// Flags using for VCERT_CMD_XMLREQ_WIZARD
        /// </summary>
        internal const int FLAG_CTRL_XMLREQ_FOR_ENCRYPTION   = 0x00000001;
        /// <summary>
        /// The GOST and carrier options here are 2, 4 and 8, while the like-named FLAG_XML_REQUEST_
        /// options are 32, 64 and 128. A value from one group therefore cannot stand in for the
        /// other. FLAG_CTRL_PROFWIZ_PROHIBIT_MODIFIES at 0x10 sits above all four.
        /// </summary>
        internal const int FLAG_CTRL_XMLREQ_GOST_R_34_10_12_256 = 2;
        internal const int FLAG_CTRL_XMLREQ_GOST_R_34_10_12_512 = 4;
        internal const int FLAG_CTRL_XMLREQ_CARRIER_GENERATION = 8;

        /// <summary>
        /// Flags using for VCERT_CMD_PROFILE_WIZARD
        /// </summary>
        internal const int FLAG_CTRL_PROFWIZ_PROHIBIT_MODIFIES      = 0x00000010;
        #endregion
        
        /// <summary>
        /// CipherRSA server function codes (CrSrv)
        /// </summary>
        #region CipherRSA server function codes (CrSrv)
        internal const int CRSRV_FUNC_NOTDEF   = 0;
        /// <summary>
        /// These function codes are consecutive values from 0 to 6, not bits, so exactly one is
        /// chosen per use. CRSRV_FUNC_NOTDEF is zero. The int func parameter of VCERT_Authorize has
        /// the same type.
        /// </summary>
        internal const int CRSRV_FUNC_ENCRYPT  = 1;
        internal const int CRSRV_FUNC_DECRYPT  = 2;
        internal const int CRSRV_FUNC_SIGN     = 3;
        internal const int CRSRV_FUNC_ADDCERT  = 4;
        internal const int CRSRV_FUNC_ADDCRL   = 5;
        internal const int CRSRV_FUNC_RESIGN   = 6;
        #endregion



        /// <summary>
        /// Request-creation bits, typed uint to match the flag argument of VCERT_CreateXmlRequest.
        /// The values 4, 32, 64 and 128 are distinct; for example, FLAG_XML_REQUEST_DO_NOT_GENERATE
        /// | FLAG_XML_REQUEST_GOST_R_34_10_12_256 = 36.
        /// </summary>
        internal const uint FLAG_XML_REQUEST_DO_NOT_GENERATE = 0x00000004;
        internal const uint FLAG_XML_REQUEST_GOST_R_34_10_12_256 = 32;
        internal const uint FLAG_XML_REQUEST_GOST_R_34_10_12_512 = 64;
        internal const uint FLAG_XML_REQUEST_CARRIER_GENERATION = 128;

        /// <summary>
        /// System-store export bits, typed uint like the flag argument of
        /// VCERT_ExportToSystemStore. FLAG_EXPORT_SYSTEM_STORE_MACHINE shares the value 0x2 with
        /// FLAG_EXPORT_PUREDERFORMAT but goes to a different call, so the two groups are not
        /// interchangeable.
        /// </summary>
        internal const uint FLAG_EXPORT_SYSTEM_STORE_MACHINE = 0x00000002;
        internal const uint FLAG_EXPORT_SYSTEM_STORE_IGNORE  = 0x00000004;

        /// <summary>
        /// CMS flags
        /// </summary>
        #region CMS flags
        internal const uint FLAG_CMS_SIGN_ADDSIGNER                       = 0x00000008;
        /// <summary>
        /// CMS signing bits for sign_param_t.flag. The value 0x8 coincides with FLAG_SIGN_SENDCERT,
        /// while 0x10000, 0x20000 and 0x40000 lie above every bit of the older sign group. For
        /// example, FLAG_CMS_SIGN_ADDSIGNER | FLAG_CMS_SIGN_CADESBES = 0x40008.
        /// </summary>
        internal const uint FLAG_CMS_SIGN_SUBJKEYID                       = 0x00010000;
        internal const uint FLAG_CMS_SIGN_ENVELOPE                        = 0x00020000;
        internal const uint FLAG_CMS_SIGN_CADESBES                        = 0x00040000;
        
        /// <summary>
        /// The CMS verify bits reuse the values of the FLAG_VERIFY_ group. DELETESIGNATURES and
        /// VERIFY_DELSIGN are 0x4, DONOTCHECKTIMES and VERIFY_NOTIMECHECK are 0x400,
        /// IGNOREATTACHEDSIGNER and VERIFY_NOATTACHEDCERT are 0x1000, and USEREVOCATIONTIME and
        /// VERIFY_USEREVTIME are 0x2000. The group then adds bits from 0x4000 to 0x20000, which the
        /// older group leaves free.
        /// </summary>
        internal const uint FLAG_CMS_VERIFY_DELETESIGNATURES              = 0x00000004;
        internal const uint FLAG_CMS_VERIFY_SIGNERKEYUSAGES               = 0x00000008;
        internal const uint FLAG_CMS_VERIFY_SIGNERPOLICIES                = 0x00000010;
        internal const uint FLAG_CMS_VERIFY_SIGNEREXTKEYUSAGES            = 0x00000020;
        internal const uint FLAG_CMS_VERIFY_MINIMUMSIGNATURES             = 0x00000080;
        internal const uint FLAG_CMS_VERIFY_DONOTCHECKTIMES               = 0x00000400;
        internal const uint FLAG_CMS_VERIFY_DONOTADDSIGNER                = 0x00000800;
        internal const uint FLAG_CMS_VERIFY_IGNOREATTACHEDSIGNER          = 0x00001000;
        internal const uint FLAG_CMS_VERIFY_USEREVOCATIONTIME             = 0x00002000;
        internal const uint FLAG_CMS_VERIFY_DONOTADDATTACHEDSIGNER        = 0x00004000;
        /// <summary>
        /// The use, require and do-not-add options for attached signers and chains are separate
        /// bits, so they are set independently. For example, the chain pair USEATTACHEDCHAIN |
        /// REQUIREATTACHEDCHAIN is 0x10000 | 0x20000 = 0x30000.
        /// </summary>
        internal const uint FLAG_CMS_VERIFY_REQUIREATTACHEDSIGNER         = 0x00008000;
        internal const uint FLAG_CMS_VERIFY_USEATTACHEDCHAIN              = 0x00010000;
        internal const uint FLAG_CMS_VERIFY_REQUIREATTACHEDCHAIN          = 0x00020000;
        
        /// <summary>
        /// The CMS encryption bits up to 0x1000 copy the second certificate-search group value for
        /// value. For example, USEREMOTESEARCH is 0x4 and SUBJECTATTRIBUTE is 0x1000 in both
        /// groups. They are written to encrypt_param_t.flag.
        /// </summary>
        internal const uint FLAG_CMS_ENCRYPT_USEREMOTESEARCH               = 0x00000004;
        internal const uint FLAG_CMS_ENCRYPT_DONOTCHECKTIMES               = 0x00000010;
        internal const uint FLAG_CMS_ENCRYPT_DONOTVERIFYCHAIN              = 0x00000020;
        internal const uint FLAG_CMS_ENCRYPT_ADDREMOTETOLOCAL              = 0x00000080;
        internal const uint FLAG_CMS_ENCRYPT_DONOTCHECKKEYTIME             = 0x00000100;
        internal const uint FLAG_CMS_ENCRYPT_SUBJECTISPARTIAL              = 0x00000200;
        internal const uint FLAG_CMS_ENCRYPT_IGNORESTORECACHE              = 0x00000400;
        internal const uint FLAG_CMS_ENCRYPT_IGNORESTORELOCAL              = 0x00000800;
        internal const uint FLAG_CMS_ENCRYPT_SUBJECTATTRIBUTE              = 0x00001000;

        /// <summary>
        /// The encryption-specific bits start at 0x10000, above the shared search bits, so both
        /// kinds combine in one mask without overlap. For example, FLAG_CMS_ENCRYPT_SUBJKEYID |
        /// FLAG_CMS_ENCRYPT_USEREMOTESEARCH = 0x10004.
        /// </summary>
        internal const uint FLAG_CMS_ENCRYPT_SUBJKEYID                    = 0x00010000;
        internal const uint FLAG_CMS_ENCRYPT_GOST_R_34_12_15MG            = 0x00020000;
        internal const uint FLAG_CMS_ENCRYPT_GOST_R_34_12_15GH            = 0x00040000;
        internal const uint FLAG_CMS_ENCRYPT_ADDOMACATTRIBUTE             = 0x00080000;
        internal const uint FLAG_CMS_ENCRYPT_RECIPKEYAGREEMENT             = 0x00100000;
        internal const uint FLAG_CMS_CERTID_TYPE_ISSN                     = 0x00000001;
        internal const uint FLAG_CMS_CERTID_TYPE_SKID                     = 0x00000002;

        /// <summary>
        /// The RECINF types, the MSGINF types and the MSGINF flags each restart at 0x1 and 0x2, so
        /// one number means different things in each pair. A value is read against the field it
        /// came from, such as cms_recinf_t.type, cms_msginf_t.type or cms_msginf_t.flags.
        /// </summary>
        internal const uint FLAG_CMS_RECINF_TYPE_KTRI                     = 0x00000001;
        internal const uint FLAG_CMS_RECINF_TYPE_KARI                     = 0x00000002;
        internal const uint FLAG_CMS_MSGINF_TYPE_SIGN                     = 0x00000001;
        internal const uint FLAG_CMS_MSGINF_TYPE_ENVL                     = 0x00000002;
        internal const uint FLAG_CMS_MSGINF_FLAG_NDEF                     = 0x00000001;
        internal const uint FLAG_CMS_MSGINF_FLAG_DTCH                     = 0x00000002;

        /// <summary>
        /// These four repeat the TSP values declared earlier under new names.
        /// FLAG_TSP_REQUEST_INCLUDENONCE equals FLAG_TSP_REQUEST_ADD_NONCE (0x2), and
        /// FLAG_TSP_REQUEST_ATTACHEDSIGNER equals FLAG_TSP_REQUEST_CERT_REQUEST (0x4), so either
        /// spelling yields the same mask.
        /// </summary>
        internal const uint FLAG_TSP_REQUEST_INCLUDENONCE                 = 0x00000002;    
        internal const uint FLAG_TSP_REQUEST_ATTACHEDSIGNER               = 0x00000004;
        internal const uint FLAG_TSP_RESPONSE_INCLUDETSANAME              = 0x00000002;    
        internal const uint FLAG_TSP_VERIFY_IGNOREATTACHEDSIGNER          = 0x00000002;    
        #endregion

        /// <summary>
        /// TLS flags
        /// </summary>
        #region TLS flags
        internal const uint FLAG_TLS_CREAT_CLIENT_SESSION                 = 0x00000001;	/* create client TLS session */
        /// <summary>
        /// The TLS session flags are distinct bits for the flag argument of VCERT_TlsSessionCreate
        /// and combine with OR. For example, FLAG_TLS_CREAT_CLIENT_SESSION |
        /// FLAG_TLS_PROTOCOL_VERSION_1_2 = 0x41.
        /// </summary>
        internal const uint FLAG_TLS_NO_PEER_VERIFICATION                 = 0x00000002;	/* don't check peer certificate */
        internal const uint FLAG_TLS_ACCEPT_CLIENT_CERTIF                 = 0x00000004;	/* accept client certificate (optional) */
        internal const uint FLAG_TLS_REQUIRE_CLIENT_CERTIF                = 0x00000008;	/* require client certificate */
        internal const uint FLAG_TLS_NO_RENEGO_RESUMPTION                 = 0x00000010;	/* prohibit TLS renegotiation, prohibit session resumptions */
        internal const uint FLAG_TLS_ENABLE_UNSAFE_RENEGO                 = 0x00000020;	/* enable unsafe renegotiation */
        internal const uint FLAG_TLS_PROTOCOL_VERSION_1_2                 = 0x00000040;	/* use TLS protocol version 1.3|1.2 */
        /// <summary>
        /// The query selectors for VCERT_TlsSessionQuery are the consecutive numbers 1 to 5, not
        /// bits. One is passed per call; OR-ing the first two (1 | 2) would give 3, which is the
        /// cipher-suite value query.
        /// </summary>
        internal const uint VCERT_TLS_QRY_PEER_CERTIF_BLOB                = 0x00000001;	/* получить BLOB-пир сертификата */
        internal const uint VCERT_TLS_QRY_PROTOCOL_VERSION                = 0x00000002;	/* получить версию TLS протокола */
        internal const uint VCERT_TLS_QRY_CIPH_SUITE_VALUE                = 0x00000003;	/* получить значение набора шифров */
        internal const uint VCERT_TLS_QRY_CIPH_SUITE_DESCR                = 0x00000004;	/* получить описание набора шифров */
        internal const uint VCERT_TLS_QRY_SESSION_SHUTDOWN                = 0x00000005;	/* ошибка на одной из сторон, после которой невозможно корректное завершение */
        #endregion

        /// <summary>
        /// Store flags
        /// </summary>
        #region Store flags
        internal const uint FLAG_ENUM_STORE_OBJECTS_STORE_PERS = 0x00000001;
        /// <summary>
        /// Store and object bits occupy separate ranges: 0x1 to 0x8 for stores, 0x100 and 0x200 for
        /// object kinds, and 0x10000 on its own. One flag word can therefore name stores, object
        /// kinds and the close request at once. For example, FLAG_ENUM_STORE_OBJECTS_STORE_PERS |
        /// FLAG_ENUM_STORE_OBJECTS_OBJECT_CER = 0x101 for the flag argument of
        /// VCERT_EnumStoreObjects.
        /// </summary>
        internal const uint FLAG_ENUM_STORE_OBJECTS_STORE_LOCL = 0x00000002;
        internal const uint FLAG_ENUM_STORE_OBJECTS_STORE_LDAP = 0x00000004;
        internal const uint FLAG_ENUM_STORE_OBJECTS_STORE_SURI = 0x00000008;    
        internal const uint FLAG_ENUM_STORE_OBJECTS_OBJECT_CER = 0x00000100;
        internal const uint FLAG_ENUM_STORE_OBJECTS_OBJECT_CRL = 0x00000200;
        internal const uint FLAG_ENUM_STORE_OBJECTS_CLOSE_ENUM = 0x00010000;
        #endregion

        private VcertInterop() { }

        /// <summary>
        /// Length-plus-pointer byte block used for most buffers crossing the boundary, both inputs
        /// and outputs. Sequential layout puts the int length first and the pointer after it. In a
        /// 64-bit process the pointer aligns to 8, so the struct is 16 bytes (4 length, 4 padding,
        /// 8 pointer); in a 32-bit process it is 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct mem_blk_t
        {
            /// <summary>
            /// Byte count for the memory at data. Being a signed int, one block can describe at
            /// most int.MaxValue bytes.
            /// </summary>
            internal int len;
            /// <summary>
            /// Raw unmanaged address of the bytes. The marshaler passes it as a plain pointer and
            /// does not track any managed array behind it. Managed input must first be pinned, or
            /// copied into native memory with Marshal.AllocHGlobal and Marshal.Copy. Output blocks
            /// filled by the library are read back with Marshal.Copy for len bytes.
            /// </summary>
            internal IntPtr data;
        }

        /// <summary>
        /// Issuer and serial-number pair embedded by value in pkcs7_signer_t and pkcs7_recipient_t.
        /// Both strings are marshaled as pointers to ANSI text. The struct has no StructLayout
        /// attribute, but C# structs default to sequential layout, which keeps the field order.
        /// </summary>
        internal struct issuer_and_serial_t
        {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuer;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string serialNumber;
        }

        /// <summary>
        /// Result record of VCERT_ParseAltnameEx, released by passing the same struct by reference
        /// to VCERT_FreeAltnameEx. othernames points at othername_num consecutive othername_t
        /// records. Entry i is read with Marshal.PtrToStructure at othernames plus i times
        /// Marshal.SizeOf(typeof(othername_t)); that size is two pointers, 16 bytes in a 64-bit
        /// process and 8 in a 32-bit one.
        /// </summary>
        internal struct altname_ex_t
        {
            internal uint othername_num;
            internal IntPtr othernames;
        }

        /// <summary>
        /// One other-name entry: an OID string and a name string, each an ANSI char pointer
        /// natively. Reading an entry with PtrToStructure creates managed copies of both strings,
        /// while the native text stays inside the altname_ex_t result it came from.
        /// </summary>
        internal struct othername_t
        {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string oid;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string name;
        }

        /// <summary>
        /// String view of the fourteen alternative-name fields, all marshaled as ANSI char
        /// pointers. Every field in altname_t, altname_t2 and altname_tt is one pointer, in the
        /// same order, so all three describe the same native record. This view is the one embedded
        /// in certificate_t and alt_certificate_t.
        /// </summary>
        internal struct altname_t
        {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string emailAddress;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string DNS;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string URI;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string IP;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string organizationName;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string registredAddress;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string surname;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string businessCategory;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string telephoneNumber;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string description;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string accountNumber;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string bankId;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string physicalDelivery;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string exchangeAddress;

            /// <summary>
            /// Builds the string view from an altname_t2. The eight fields that altname_t2 already
            /// marshals as ANSI strings are copied directly. The six fields it keeps as raw
            /// pointers (organization, registered address, surname, business category, description
            /// and physical delivery) are decoded here through marshalPtrToString with the fixed
            /// code page instead of default ANSI marshaling.
            /// </summary>
            public altname_t(altname_t2 src)
            {
                // Scratch buffer shared by all six decodes. Each call writes from index 0 and
                // decodes only its own count bytes, so leftovers from a longer earlier value never
                // show up in a later, shorter one. Its 1000-byte length caps each decoded value.
                byte[] marshalDataBuffer = new byte[1000];
                emailAddress = src.emailAddress;
                DNS = src.DNS;
                URI = src.URI;
                IP = src.IP;
                // Traced cases: organizationNamePtr equal to IntPtr.Zero gives null, a pointer to
                // a lone zero byte gives string.Empty, and a pointer to three non-zero bytes
                // followed by zero gives a three-character string.
                organizationName = marshalPtrToString(src.organizationNamePtr, marshalDataBuffer);
                registredAddress = marshalPtrToString(src.registredAddressPtr, marshalDataBuffer);
                surname = marshalPtrToString(src.surnamePtr, marshalDataBuffer);
                businessCategory = marshalPtrToString(src.businessCategoryPtr, marshalDataBuffer);
                // telephoneNumber, like accountNumber, bankId and exchangeAddress, comes from a
                // field altname_t2 already marshals as ANSI text, so it gets no code-page decoding
                // here.
                telephoneNumber = src.telephoneNumber;
                description = marshalPtrToString(src.descriptionPtr, marshalDataBuffer);
                accountNumber = src.accountNumber;
                bankId = src.bankId;
                physicalDelivery = marshalPtrToString(src.physicalDeliveryPtr, marshalDataBuffer);
                exchangeAddress = src.exchangeAddress;
            }

            /// <summary>
            /// Decodes a zero-terminated byte string at ptr through the fixed code page, copying at
            /// most dataBuffer.Length bytes. It returns null for a null pointer or when reading or
            /// decoding throws, string.Empty when the first byte is zero, and the decoded text
            /// otherwise. If no zero appears within the buffer length, the loop just ends and the
            /// first dataBuffer.Length bytes are decoded, so longer values come back cut short.
            /// </summary>
            private static string marshalPtrToString(IntPtr ptr, byte[] dataBuffer)
            {
                // A null pointer is reported as null, kept distinct from the empty string returned
                // for a pointer to a lone terminator.
                if (ptr == IntPtr.Zero)
                {
                    return null;
                }
                try
                {
                    // Reads one byte at a time and stops at the terminator, so no byte past the
                    // end of the string is read.
                    int count = 0;
                    // The buffer length bounds the scan. With the 1000-byte buffer from the
                    // constructor, a 1500-byte value stops after index 999 and yields its first
                    // 1000 bytes.
                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        byte b = Marshal.ReadByte(ptr, i);
                        if (b == 0)
                        {
                            break;
                        }
                        // Because every stored byte is counted and the loop exits at the first
                        // zero, count always equals the number of bytes copied. For example, for
                        // the bytes 0x41 0x42 0x00, two bytes are stored and count ends at 2.
                        dataBuffer[i] = b;
                        count++;
                    }

                    // A zero count means the first byte was the terminator, so the empty string is
                    // returned without calling the decoder.
                    if (count == 0)
                    {
                        return string.Empty;
                    }

                    // Decoding only the first count bytes is what keeps stale bytes from earlier
                    // calls out of the result. Code page 1251 is a single-byte encoding, so count
                    // bytes become exactly count characters.
                    return _win1251.GetString(dataBuffer, 0, count);
                }
                catch
                {
                    // Any exception from reading or decoding turns the field into null, the same
                    // result as an absent pointer, so the two cases look alike to the caller.
                    return null;
                }
            }

            /// <summary>
            /// Static, so the code page is looked up once for the type and shared by every
            /// constructor call. If Encoding.GetEncoding cannot supply it, the failure surfaces as
            /// a TypeInitializationException when the field is first needed.
            /// </summary>
            private static Encoding _win1251 = Encoding.GetEncoding(1251);
        }

        /// <summary>
        /// All-pointer view of the same fourteen fields, embedded in certificate_tt. The marshaler
        /// copies only the addresses. Each entry is turned into text later with
        /// Marshal.PtrToStringAnsi, while the native record that owns it is still allocated.
        /// </summary>
        internal struct altname_tt
        {
            internal IntPtr emailAddress;
            internal IntPtr DNS;
            internal IntPtr URI;
            internal IntPtr IP;
            internal IntPtr organizationName;
            internal IntPtr registredAddress;
            internal IntPtr surname;
            internal IntPtr businessCategory;
            internal IntPtr telephoneNumber;
            internal IntPtr description;
            internal IntPtr accountNumber;
            internal IntPtr bankId;
            internal IntPtr physicalDelivery;
            internal IntPtr exchangeAddress;
        }

        /// <summary>
        /// Output of VCERT_ParseBasicConstraintsEx. The explicit U4 and I4 marshaling fixes both
        /// fields at 4 bytes, so the struct is 8 bytes in both 32-bit and 64-bit processes.
        /// </summary>
        internal struct basic_constraints_ex_t
        {
            /// <summary>
            /// CA flag
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal uint ca;
            /// <summary>
            /// Path length constraint
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            internal int pathlen;
        }

        /// <summary>
        /// Certificate record with text marshaled as ANSI strings and lists exposed as
        /// count-and-pointer pairs. certificate_t2, certificate_tt and alt_certificate_t use the
        /// same field order and differ only in whether a member is a string, a raw pointer or
        /// another altname view, so all four describe one native layout. It is passed by reference
        /// to VCERT_CopyCert and VCERT_CreateXmlRequest, and embedded by value in find_param_t,
        /// decrypt_result_t and alt_sign_status_t.
        /// </summary>
        internal struct certificate_t
        {
            /// <summary>
            /// Show flags
            /// </summary>
            internal UInt32 fields;
            /// <summary>
            /// Issuer X.500 name 
            /// </summary>            
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuer;            
            /// <summary>
            /// Serial number
            /// </summary>            
            [MarshalAs(UnmanagedType.LPStr)]
            internal string serialNumber;            
            /// <summary>
            /// Владелец сертификата
            /// Subject name
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string subject;
            /// <summary>
            /// Algorithm OID of signature and key
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string algorithm;
            /// <summary>
            /// notBefore-date in UTC format
            /// </summary>
            internal UInt32 notBefore;
            /// <summary>
            /// notAfter-date in UTC format
            /// </summary>
            internal UInt32 notAfter;

            /// <summary>
            /// Issuer-required unique identifier for this certificate
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuerUID;
            /// <summary>
            /// SubjectUniqueIdentifier
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string subjectUID;
            /// <summary>
            /// keyUsage flags
            /// </summary>
            internal UInt32 keyUsage;
            /// <summary>
            /// notBefore subjectPrivateKey validity period in UTC format
            /// </summary>
            internal UInt32 notBeforePrivate;
            /// <summary>
            /// notAfter subjectPrivateKey validity period in UTC format
            /// </summary>
            internal UInt32 notAfterPrivate;
            /// <summary>
            /// Issuer-altName
            /// </summary>
            internal altname_t issuerAltName;
            /// <summary>
            /// Subject-altName
            /// </summary>
            internal altname_t subjectAltName;
            /// <summary>
            /// Subject public key identifier
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string keyId;
            /// <summary>
            /// Number of policies
            /// </summary>
            internal int policyNum;
            /// <summary>
            /// List of policies
            /// </summary>
            internal IntPtr policies; // Array of policy_t
            /// <summary>
            /// Number of extended keyusages
            /// </summary>
            internal int extkeyusageNum;
            /// <summary>
            /// List of extKeyUsage
            /// </summary>
            internal IntPtr extKeyUsage;
            /// <summary>
            /// Number of extensions
            /// </summary>
            internal int extensionNum;
            /// <summary>
            /// List of extensions
            /// </summary>
            internal IntPtr extensions; // Array of extension_t
            /// <summary>
            /// Encoded certificate
            /// </summary>
            internal mem_blk_t certEncoded;
            /// <summary>
            /// Certificate hash
            /// </summary>
            internal mem_blk_t certHash;

            /// <param name="fillAltNames">Maybe enalbe some leak. just don't use it!!!</param>
            internal certificate_t(certificate_t2 src, bool fillAltNames  = false)
            {
                // Member-by-member copy from the certificate_t2 view. Scalars and strings copy
                // directly. The list pointers and the two mem_blk_t values are copied as
                // addresses, so the new value points into the same native memory as src and does
                // not own it. The alternative names are decoded only when fillAltNames is true.
                this.fields = src.fields;
                this.issuer = src.issuer;
                this.serialNumber = src.serialNumber;
                this.subject = src.subject;
                this.algorithm = src.algorithm;
                this.notBefore = src.notBefore;
                this.notAfter = src.notAfter;
                this.issuerUID = src.issuerUID;
                this.subjectUID = src.subjectUID;
                this.keyUsage = src.keyUsage;
                this.notBeforePrivate = src.notBeforePrivate;
                this.notAfterPrivate = src.notAfterPrivate;
                // With fillAltNames set, each altname_t constructor decodes the six pointer fields
                // through the code page and copies the eight already-marshaled strings.
                if (fillAltNames)
                {
                    this.issuerAltName = new altname_t(src.issuerAltName);
                    this.subjectAltName = new altname_t(src.subjectAltName);
                }
                else
                {
                    // new altname_t() on a struct runs no user constructor, so all fourteen
                    // strings stay null and no native memory is read.
                    this.issuerAltName = new altname_t();
                    this.subjectAltName = new altname_t();
                }
                this.keyId = src.keyId;
                this.policyNum = src.policyNum;
                // policies, extKeyUsage and extensions are copied as bare addresses, so they can
                // be read only while src's native memory exists. The counts copied alongside give
                // the number of elements to read.
                this.policies = src.policies;
                this.extkeyusageNum = src.extkeyusageNum;
                this.extKeyUsage = src.extKeyUsage;
                this.extensionNum = src.extensionNum;
                this.extensions = src.extensions;
                // certEncoded and certHash keep their len and data pointer unchanged. The encoded
                // bytes are read with Marshal.Copy from data for len bytes, again from src's
                // native memory.
                this.certEncoded = src.certEncoded;
                this.certHash = src.certHash;
            }
        }

        /// <summary>
        /// Mixed view of the fourteen-pointer alternative-name layout. Eight fields are marshaled
        /// as ANSI strings. Organization, registered address, surname, business category,
        /// description and physical delivery stay raw pointers, which altname_t's constructor then
        /// decodes with the fixed code page.
        /// </summary>
        internal struct altname_t2
        {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string emailAddress;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string DNS;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string URI;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string IP;
            /// <summary>
            /// These pointer members sit in the same slots as the matching string members of
            /// altname_t, so a record read through this view lines up field for field with
            /// altname_t and altname_tt.
            /// </summary>
            internal IntPtr organizationNamePtr;
            internal IntPtr registredAddressPtr;
            internal IntPtr surnamePtr;
            internal IntPtr businessCategoryPtr;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string telephoneNumber;
            internal IntPtr descriptionPtr;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string accountNumber;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string bankId;
            internal IntPtr physicalDeliveryPtr;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string exchangeAddress;
        }

        /// <summary>
        /// Same layout as certificate_t but embedding altname_t2, so both alternative names keep
        /// six raw pointers each. certificate_t's constructor turns a value of this type into a
        /// certificate_t and decodes the names only when asked to.
        /// </summary>
        internal struct certificate_t2
        {
            /// <summary>
            /// Show flags
            /// </summary>
            internal UInt32 fields;
            /// <summary>
            /// Issuer X.500 name 
            /// </summary>            
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuer;            
            /// <summary>
            /// Serial number
            /// </summary>            
            [MarshalAs(UnmanagedType.LPStr)]
            internal string serialNumber;            
            /// <summary>
            /// Владелец сертификата
            /// Subject name
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string subject;
            /// <summary>
            /// Algorithm OID of signature and key
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string algorithm;
            /// <summary>
            /// notBefore-date in UTC format
            /// </summary>
            internal UInt32 notBefore;
            /// <summary>
            /// notAfter-date in UTC format
            /// </summary>
            internal UInt32 notAfter;

            /// <summary>
            /// Issuer-required unique identifier for this certificate
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuerUID;
            /// <summary>
            /// SubjectUniqueIdentifier
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string subjectUID;
            /// <summary>
            /// keyUsage flags
            /// </summary>
            internal UInt32 keyUsage;
            /// <summary>
            /// notBefore subjectPrivateKey validity period in UTC format
            /// </summary>
            internal UInt32 notBeforePrivate;
            /// <summary>
            /// notAfter subjectPrivateKey validity period in UTC format
            /// </summary>
            internal UInt32 notAfterPrivate;
            /// <summary>
            /// Issuer-altName
            /// </summary>
            internal altname_t2 issuerAltName;
            /// <summary>
            /// Subject-altName
            /// </summary>
            internal altname_t2 subjectAltName;
            /// <summary>
            /// Subject public key identifier
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string keyId;
            /// <summary>
            /// Number of policies
            /// </summary>
            internal int policyNum;
            /// <summary>
            /// List of policies
            /// </summary>
            internal IntPtr policies; // Array of policy_t
            /// <summary>
            /// Number of extended keyusages
            /// </summary>
            internal int extkeyusageNum;
            /// <summary>
            /// List of extKeyUsage
            /// </summary>
            internal IntPtr extKeyUsage;
            /// <summary>
            /// Number of extensions
            /// </summary>
            internal int extensionNum;
            /// <summary>
            /// List of extensions
            /// </summary>
            internal IntPtr extensions; // Array of extension_t
            /// <summary>
            /// Encoded certificate
            /// </summary>
            internal mem_blk_t certEncoded;
            /// <summary>
            /// Certificate hash
            /// </summary>
            internal mem_blk_t certHash;
        }

        /// <summary>
        /// All-pointer view of the certificate layout, filled through the out parameter of
        /// VCERT_CopyCert. No text is converted during marshaling. Each IntPtr is read afterwards
        /// with Marshal.PtrToStringAnsi, which returns null for IntPtr.Zero, and the native strings
        /// stay in library memory.
        /// </summary>
        internal struct certificate_tt
        {
            /// <summary>
            /// Show flags
            /// </summary>
            internal UInt32 fields;
            /// <summary>
            /// Each IntPtr slot here sits where certificate_t has an LPStr string, so the two views
            /// match byte for byte.
            /// </summary>
            internal IntPtr issuer;
            internal IntPtr serialNumber;
            internal IntPtr subject;
            internal IntPtr algorithm;
            internal UInt32 notBefore;
            internal UInt32 notAfter;
            internal IntPtr issuerUID;
            internal IntPtr subjectUID;
            internal UInt32 keyUsage;
            internal UInt32 notBeforePrivate;
            internal UInt32 notAfterPrivate;
            /// <summary>
            /// Embedded by value, so each alternative name's fourteen pointers lie inline in this
            /// structure rather than behind a further pointer.
            /// </summary>
            internal altname_tt issuerAltName;
            internal altname_tt subjectAltName;
            internal IntPtr keyId;
            internal int policyNum;
            /// <summary>
            /// Entry i of the policy array starts at policies plus i times
            /// Marshal.SizeOf(typeof(policy_tt)), and policyNum gives the entry count. policy_tt is
            /// 32 bytes in a 64-bit process and 16 in a 32-bit one.
            /// </summary>
            internal IntPtr policies; // Array of policy_tt
            internal int extkeyusageNum;
            internal IntPtr extKeyUsage;
            internal int extensionNum;
            internal IntPtr extensions; // Array of extension_t
            internal mem_blk_t certEncoded;
            internal mem_blk_t certHash;
        }
        
        /// <summary>
        /// Input to the decrypt calls. mycert is a raw pointer, so the certificate record it names
        /// must already sit in native memory, for example written with Marshal.StructureToPtr, and
        /// stay there through the call. flag takes FLAG_DECRYPT_ bits.
        /// </summary>
        internal struct decrypt_param_t
        {
            /// <summary>
            /// Control flags
            /// </summary>
            internal UInt32 flag;
            /// <summary>
            /// My certificate
            /// </summary>
            internal IntPtr mycert;
            /// <summary>
            /// Sender info retrieval mode flags
            /// </summary>
            internal UInt32 info;
        }    

        /// <summary>
        /// Holds the sender record by value. The decrypt functions take the result only as an
        /// IntPtr, so the caller supplies native memory of Marshal.SizeOf(typeof(decrypt_result_t))
        /// and reads it back with Marshal.PtrToStructure. VCERT_FreeDecryptResult takes the same
        /// kind of pointer.
        /// </summary>
        internal struct decrypt_result_t
        {
            /// <summary>
            /// Answer getting of sender's info  
            /// </summary>
            internal certificate_t sender;
        }

        /// <summary>
        /// Encryption input. receivers is a raw pointer with receiverNum as its element count, so
        /// the recipient array must be laid out in native memory before the call. flag takes
        /// FLAG_ENCRYPT_ or FLAG_CMS_ENCRYPT_ bits.
        /// </summary>
        internal struct encrypt_param_t
        {
            /// <summary>
            /// Control flags
            /// </summary>
            internal UInt32 flag;
            /// <summary>
            /// My certificate
            /// </summary>
            internal IntPtr mycert;
            /// <summary>
            /// Recipient certificates count
            /// </summary>
            internal int receiverNum;
            /// <summary>
            /// Recipient certificates
            /// </summary>
            internal IntPtr receivers;
        }

        /// <summary>
        /// Search request for VCERT_FindCert. certTemplate is embedded by value, so marshaling it
        /// copies each non-null LPStr member into a temporary native string for the length of the
        /// call; null members go across as null pointers. info is a mask built from the FIELD_
        /// constants.
        /// </summary>
        internal struct find_param_t
        {
            /// <summary>
            /// Control flags
            /// </summary>
            internal UInt32 flag;
            /// <summary>
            /// My certificate
            /// </summary>
            internal IntPtr mycert;
            /// <summary>
            /// Template of the certificate to find
            /// </summary>
            internal certificate_t certTemplate;
            /// <summary>
            /// Fields to fill in the found certificates
            /// </summary>
            internal UInt32 info;
        }

        /// <summary>
        /// Output of VCERT_FindCert, released by passing the same struct by reference to
        /// VCERT_FreeFindResult. certs points to num records in library memory, so they are read
        /// before that release call. num is unsigned, so a loop index compared with it should be
        /// uint or checked.
        /// </summary>
        internal struct find_result_t
        {
            /// <summary>
            /// Number of found certificates
            /// </summary>
            internal uint num;
            /// <summary>
            /// Found certificates
            /// </summary>
            internal IntPtr certs;
        }
    
        /// <summary>
        /// Declared as a class with sequential layout, so Marshal.PtrToStructure can fill a new
        /// instance from native memory as if it were a struct. The constructor starts with time
        /// zero and no signer identifier.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class sign_info_t
        {
            /// <summary>
            /// Time of signature
            /// </summary>
            internal UInt32 time;
            /// <summary>
            /// Information of signer certificate
            /// </summary>
            internal IntPtr signer_certid;

            /// <summary>
            /// Constructor
            /// </summary>
            public sign_info_t()
            {
                time = 0;
                signer_certid = IntPtr.Zero;                
            }

        }

        /// <summary>
        /// Per-signature verification record. status holds a VCERT_ code, time is a uint suitable
        /// for Time_T2DateTime, and cert is a raw pointer to the signer's certificate record. Being
        /// a class, each Marshal.PtrToStructure call on it produces a separate instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class sign_status_t {
            /// <summary>
            /// Verify result of each signature
            /// </summary>
            internal UInt32 status;
            /// <summary>
            /// Time of signature
            /// </summary>
            internal UInt32 time;
            /// <summary>
            /// Information of signer certificate
            /// </summary>
            internal IntPtr cert; // object of certificate_t

            /// <summary>
            /// Constructor
            /// </summary>
            public sign_status_t()
            {
                // The default status is VCERT_E_VERIFY rather than VCERT_OK (zero), so an instance
                // whose status is never written reads as a failed verification, not a pass.
                status = VCERT_E_VERIFY;
                time = 0;
                cert = IntPtr.Zero;
            }

        }

        /// <summary>
        /// Variant of sign_status_t that embeds a whole certificate_t by value instead of a
        /// pointer. Its size grows by the full certificate layout, so the same native memory cannot
        /// be read through both classes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class alt_sign_status_t
        {
            /// <summary>
            /// Verify result of each signature
            /// </summary>
            internal UInt32 status;
            /// <summary>
            /// Time of signature
            /// </summary>
            internal UInt32 time;
            /// <summary>
            /// Info of signer's certificate
            /// </summary>
            internal certificate_t cert;

            /// <summary>
            /// Constructor
            /// </summary>
            public alt_sign_status_t()
            {
                this.status = VCERT_E_VERIFY;
                this.time = 0;
                // new certificate_t() on a struct runs no constructor, so every string is null,
                // every count is zero and every pointer is IntPtr.Zero.
                this.cert = new certificate_t();
            }

        }

        /// <summary>
        /// Signing input passed by reference to the sign, sign-and-encrypt, streaming and CMS
        /// signing calls. flag takes the FLAG_ sign bits or FLAG_CMS_SIGN_ bits. mycert is a raw
        /// pointer to the signer's certificate record in native memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct sign_param_t
        {
            /// <summary>
            /// Control flags
            /// </summary>
            internal UInt32 flag;
            /// <summary>
            /// My cert for sign
            /// </summary>
            internal IntPtr mycert;
        }


        /// <summary>
        /// Same layout as certificate_t, but keyId is a raw pointer here instead of an ANSI string.
        /// Reading the key identifier therefore needs a Marshal call on the caller's side, while
        /// the other members convert as in certificate_t.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct alt_certificate_t
        {
            /// <summary>
            /// Show flags
            /// </summary>
            internal UInt32 fields;
            /// <summary>
            /// Issuer X.500 name 
            /// </summary>            
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuer;            
            /// <summary>
            /// Serial number
            /// </summary>            
            [MarshalAs(UnmanagedType.LPStr)]
            internal string serialNumber;            
            /// <summary>
            /// Владелец сертификата
            /// Subject name
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string subject;
            /// <summary>
            /// Algorithm OID of signature and key
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string algorithm;
            /// <summary>
            /// notBefore-date in UTC format
            /// </summary>
            internal UInt32 notBefore;
            /// <summary>
            /// notAfter-date in UTC format
            /// </summary>
            internal UInt32 notAfter;

            /// <summary>
            /// Issuer-required unique identifier for this certificate
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuerUID;
            /// <summary>
            /// SubjectUniqueIdentifier
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string subjectUID;
            /// <summary>
            /// keyUsage flags
            /// </summary>
            internal UInt32 keyUsage;
            /// <summary>
            /// notBefore subjectPrivateKey validity period in UTC format
            /// </summary>
            internal UInt32 notBeforePrivate;
            /// <summary>
            /// notAfter subjectPrivateKey validity period in UTC format
            /// </summary>
            internal UInt32 notAfterPrivate;
            /// <summary>
            /// Issuer-altName
            /// </summary>
            internal altname_t issuerAltName;
            /// <summary>
            /// Subject-altName
            /// </summary>
            internal altname_t subjectAltName;
            /// <summary>
            /// Subject public key identifier
            /// </summary>
            internal IntPtr keyId;
            /// <summary>
            /// Number of policies
            /// </summary>
            internal int policyNum;
            /// <summary>
            /// List of policies
            /// </summary>
            internal IntPtr policies; // Array of policy_t
            /// <summary>
            /// Number of extended keyusages
            /// </summary>
            internal int extkeyusageNum;
            /// <summary>
            /// List of extKeyUsage
            /// </summary>
            internal IntPtr extKeyUsage;
            /// <summary>
            /// Number of extensions
            /// </summary>
            internal int extensionNum;
            /// <summary>
            /// List of extensions
            /// </summary>
            internal IntPtr extensions; // Array of extension_t
            /// <summary>
            /// Encoded certificate
            /// </summary>
            internal mem_blk_t certEncoded;
            /// <summary>
            /// Certificate hash
            /// </summary>
            internal mem_blk_t certHash;

        }


        /// <summary>
        /// Selector stored in the uint type field of alt_certid_t and certid_t_hash. The values 0
        /// to 3 are consecutive choices, and one applies per identifier; the inline comments
        /// describe how fld1 and fld2 are read for each.
        /// </summary>
        [Flags]
        internal enum idchoice_t :uint
        {
            ByIssuerAndSerial = 0,  /* fld1=issuerInFormat, fld2=serial ({char *issuer; char *serialNumber;}) */
            ByKeyId = 1,            /* fld1=keyId (KeyIdentifier pointer), fld2 недоступно */
            ByCertHash = 2,         /* fld1=hashlen, fld2=hash  */
            ByAlias = 3,            /* fld1=alias string (const char *), fld2=null  */
        }


        /// <summary>
        /// Identifier whose two pointer fields are read according to type. It is also the
        /// class-typed sender member of encrypted_info_result_t. The constructor gives
        /// ByIssuerAndSerial, the zero value, with both pointers at IntPtr.Zero until they are set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class alt_certid_t
        {
            /// <summary>
            /// Certificate identity type
            /// </summary>
            internal idchoice_t type;
            /// <summary>
            /// Identity depended data
            /// </summary>
            internal IntPtr fld1;
            internal IntPtr fld2;
            public alt_certid_t()
            {
                this.type = idchoice_t.ByIssuerAndSerial;
                this.fld1 = IntPtr.Zero;
                this.fld2 = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Provider choice passed by value as the first argument of VCERT_InitializeEx. Without
        /// explicit values, CRYPT_CRSRV is 0 and CRYPT_LOCAL is 1; the enum marshals as a 4-byte
        /// int.
        /// </summary>
        internal enum crypt_prov_t
        {
            CRYPT_CRSRV,
            CRYPT_LOCAL
        }
        
        /// <summary>
        /// Settings for VCERT_InitializeEx, passed by reference, with its four strings copied into
        /// temporary ANSI buffers for the call. size is pointer-sized and holds the structure size.
        /// Marshal.SizeOf(typeof(local_param_t)) gives 48 bytes in a 64-bit process (8 size, 4
        /// flag, 4 padding, four 8-byte pointers) and 24 in a 32-bit one.
        /// </summary>
        internal struct local_param_t
        {
            internal IntPtr size; // size of structure
            internal UInt32 flag; // flags
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pse;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string localstore;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string ldap;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string pincode;
        }

        /// <summary>
        /// Parameters for VCERT_ExportMem and VCERT_ExportFile. flag is int so the int FLAG_EXPORT_
        /// constants fit without casts, and mycert points to a certificate record already in native
        /// memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct export_param_t
        {
            /// <summary>
            /// Control flags
            /// </summary>
            internal int flag;
            /// <summary>
            /// My certificate
            /// </summary>
            internal IntPtr mycert;
        }

        /// <summary>
        /// One certificate extension. data points to len content bytes, read with Marshal.Copy.
        /// critical is an int rather than bool, so it marshals as 4 bytes. Arrays of these are
        /// reached through the extensions pointer and count of the certificate and verify
        /// structures.
        /// </summary>
        internal struct extension_t
        {
            /// <summary>
            /// Certificate extension type of OID
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string oid;
            /// <summary>
            /// Certificate extension is defined by numeric (set to a value of zero) or a string (set to a value of one) data type.
            /// </summary>
            internal int type;
            /// <summary>
            /// Critical flag
            /// </summary>
            internal int critical;
            /// <summary>
            /// Content length
            /// </summary>
            internal int len;
            /// <summary>
            /// Content octets
            /// </summary>
            internal IntPtr data;
        }

        /// <summary>
        /// Wraps a single OID string pointer, so an array of these is a contiguous array of char
        /// pointers, and entry i starts IntPtr.Size times i bytes from the start.
        /// </summary>
        internal struct extkeyusage_t
        {
            /// <summary>
            /// Extended key usage as OID string
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            internal string oid;
        }

        
        /// <summary>
        /// Parameters for VCERT_ImportMem and VCERT_ImportFile. Its int flag takes the FLAG_IMPORT_
        /// values directly, and mycert is a raw pointer like the other parameter structures.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct import_param_t
        {
            /// <summary>
            /// Control flags
            /// </summary>
            internal int flag;
            /// <summary>
            /// My certificate
            /// </summary>
            internal IntPtr mycert;
        }


        /// <summary>
        /// Verification settings passed by reference to the verify, verify-and-sign,
        /// decrypt-and-verify, certificate-check and CMS verify calls. The policy, extended key
        /// usage and extension lists are count-and-pointer pairs, so each array must already be in
        /// native memory. keyUsage takes KEYUSAGE_ bits cast to uint, and flag takes FLAG_VERIFY_
        /// or FLAG_CMS_VERIFY_ bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct verify_param_t
        {
            /// <summary>
            /// Control flags
            /// </summary>
            internal UInt32 flag;
            /// <summary>
            /// My certificate
            /// </summary>
            internal IntPtr mycert;
            /// <summary>
            /// Mask for variants of the certificate use
            /// </summary>
            internal UInt32 keyUsage;
            /// <summary>
            /// Number of the certificate policies
            /// </summary>
            internal int policyNum;
            /// <summary>
            /// List of policies
            /// </summary>
            internal IntPtr policies; // Array of policy_t
            /// <summary>
            /// Number of extended keyuasage
            /// </summary>
            internal  int extkeyusageNum;
            /// <summary>
            /// List of certificate extKeyUsage
            /// </summary>
            internal IntPtr extKeyUsage;
            /// <summary>
            /// Number of certificate extensions
            /// </summary>
            internal int extensionNum;
            /// <summary>
            /// List of certificate extensions
            /// </summary>
            internal IntPtr extensions; // Array of extension_t
            /// <summary>
            /// Number of CMS signatures want to delete(for DELETE_ALL_SIGNS)
            /// </summary>
            internal int nSignToDelete;
            /// <summary>
            /// Minimum number of CMS signatures(when FLAG_VERIFY_MINSIGNS is provided)
            /// </summary>
            internal int minsigns;
            /// <summary>
            /// Verification flags
            /// </summary>
            internal UInt32 info;
        }

        /// <summary>
        /// Policy-check settings for VCERT_VerifyCertificatePolicy and VCERT_VerifyCrlPolicy.
        /// Marshal.SizeOf(typeof(verify_policy_param_t)) is 56 bytes in a 64-bit process, with 4
        /// padding bytes after eku_num and after policy_num, and 36 in a 32-bit one. check_time is
        /// a signed int, unlike the uint timestamps elsewhere.
        /// </summary>
        internal struct verify_policy_param_t
        {            
            /// <summary>
            /// Size of this structure
            /// </summary>
            internal int size;
            /// <summary>
            /// Flags
            /// </summary>
            internal UInt32 flag;
            /// <summary>
            /// My certificate
            /// </summary>
            internal IntPtr mycert;
            /// <summary>
            /// Check time
            /// </summary>
            internal int check_time;
            /// <summary>
            /// Required key usage
            /// </summary>
            internal UInt32 keyUsage;
            /// <summary>
            /// Number of extKeyUsages
            /// </summary>
            internal  int eku_num;
            /// <summary>
            /// List of required extKeyUsages (oids)
            /// </summary>
            internal IntPtr extkeyusages;
            /// <summary>
            /// Number of required policies
            /// </summary>
            internal int policy_num;
            /// <summary>
            /// List of required policies
            /// </summary>
            internal IntPtr policies;
            
        }


        /// <summary>
        /// Verification output. signs points to signNum per-signature records in library memory.
        /// Once read, the struct is passed by reference to VCERT_FreeVerifyResult.
        /// </summary>
        internal struct verify_result_t
        {
            internal int signNum;
            internal IntPtr signs;

        }
                
        /// <summary>
        /// Description of encrypted data, returned through an out parameter and released with
        /// VCERT_FreeEncryptedInfoResult. recipients is a raw array pointer with recipients_num
        /// entries. sender is a class-typed field of type alt_certid_t.
        /// </summary>
        internal struct encrypted_info_result_t {
            /// <summary>
            /// Type of encrypted format
            /// </summary>
            internal UInt32 type;
            /// <summary>
            /// Number of recipients
            /// </summary>
            internal UInt32 recipients_num;
            /// <summary>
            /// The recipient's certificates information of this data
            /// </summary>
            internal IntPtr recipients;
            /// <summary>
            /// Sender's certificate identification information if it was retrieved
            /// </summary>
            internal alt_certid_t sender;
        }

        /// <summary>
        /// Signed-data description returned through the out parameter of VCERT_SignedInfoMem or
        /// VCERT_SignedInfoFile and released with VCERT_FreeSignedInfoResult. infos points to
        /// signNum entries in library memory.
        /// </summary>
        internal struct sign_info_result_t {
            /// <summary>
            /// Type of encrypted format
            /// </summary>
            internal UInt32 type;
            /// <summary>
            /// Signature quantity of this data
            /// </summary>
            internal UInt32 signNum;
            /// <summary>
            /// The signer's certificates information of  this data
            /// </summary>
            internal IntPtr infos;
        }

        

        /// <summary>
        /// PKCS#7 summary for VCERT_GetPkcs7InfoMem and VCERT_GetPkcs7InfoFile, which take the
        /// destination only as an IntPtr. The caller supplies native memory of
        /// Marshal.SizeOf(typeof(pkcs7_info_t)), reads it with PtrToStructure, and passes the
        /// pointer to VCERT_FreePkcs7Info. Signers and recipients are count-and-pointer pairs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct pkcs7_info_t {
            internal uint type;
            internal uint signer_num;
            internal IntPtr signers;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string dataCipher;
            internal uint recipient_num;
            internal IntPtr recipients;

        }


        /// <summary>
        /// One signer: digest and encryption algorithm names as ANSI strings, the issuer and serial
        /// pair stored inline, then two attribute lists as count-and-pointer pairs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct pkcs7_signer_t {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string digest;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string encryption;
            public issuer_and_serial_t signer;
            internal uint authAttr_num;
            internal IntPtr authAttrs;
            internal uint unauthAttr_num;
            internal IntPtr unauthAttrs;
        }

        /// <summary>
        /// One recipient: a public-key string followed by the inline issuer and serial pair, three
        /// pointers in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct pkcs7_recipient_t {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string publicKey;
            public issuer_and_serial_t recipient;

        }

        /// <summary>
        /// CMS recipient description. Both identifiers are cms_certid_t values stored inline, so
        /// each record holds three uints, two full identifiers and two string pointers. Walking an
        /// array of them needs Marshal.SizeOf of this type as the stride.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct cms_recinf_t {
            internal uint type;
            internal uint index;
            internal uint version;
            internal cms_certid_t originatorId; // object of cms_certid_t
            [MarshalAs(UnmanagedType.LPStr)]
            internal string publicKeyAlg;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string cipherAlg;
            internal cms_certid_t recipientId; // object of cms_certid_t
        }   
        
        /// <summary>
        /// Filled through the out parameter of the CMS message-information calls and released with
        /// VCERT_CmsFreeMsgInf. A single count and pointer carry the message's entries, with type
        /// and flags describing the message. cipherAlg is left as a raw pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct cms_msginf_t {
            internal uint type;
            internal uint flags;
            internal uint signer_recipient_num;
            internal IntPtr signers_recipients;
            internal IntPtr cipherAlg;
            internal uint unprotAttr_num;
            internal IntPtr unprotAttrs;
        }


        /// <summary>
        /// Certificate identifier made of a uint type followed by three ANSI string pointers. It is
        /// 32 bytes in a 64-bit process (4 type, 4 padding, three 8-byte pointers) and 16 in a
        /// 32-bit one.
        /// </summary>
        internal struct cms_certid_t {
            internal uint type;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuerUnionSubjKeyId;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string serialNum;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string certHash;
        }
        
        /// <summary>
        /// One CMS signer description. Its identifier is stored inline, signingTime is a uint
        /// suitable for Time_T2DateTime, and the signed and unsigned attribute lists are
        /// count-and-pointer pairs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct cms_siginf_t {
            internal uint version;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string digestAlg;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string signatureAlg;
            internal cms_certid_t signerId; // object of cms_certid_t
            internal uint signingTime;
            internal uint authAttr_num;
            internal IntPtr authAttrs;
            internal uint unauthAttr_num;
            internal IntPtr unauthAttrs;
        }

        // RFC 5280 CRL
        [StructLayout(LayoutKind.Sequential)]
        internal struct crl_t {
            /// <summary>
            /// Mask of FIELD_CRL_ bits. revcerts points to revcert_num revcert_t entries, and
            /// crlEncoded and crlHash are byte blocks in library memory. VCERT_ParseCrl takes the
            /// destination as an IntPtr, and VCERT_FreeCrl releases it.
            /// </summary>
            internal UInt32 fields;                           
            [MarshalAs(UnmanagedType.LPStr)]
            internal string issuer;
            internal UInt32 lastUpdate;
            internal UInt32 nextUpdate;
            internal UInt32 number;
            internal UInt32 revcert_num;
            internal IntPtr revcerts; // array of revcert_t
            internal mem_blk_t crlEncoded;
            internal mem_blk_t crlHash;
        }

        /// <summary>
        /// Revoked-certificate entry: serial-number text, a uint revocation time and a signed int
        /// reason. It is 16 bytes in a 64-bit process and 12 in a 32-bit one.
        /// </summary>
        internal struct revcert_t {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string serialNumber;
            internal uint revtime;
            internal int reason;
        }

        /// <summary>
        /// Parameters passed by reference to VCERT_OcspCreateRequest and
        /// VCERT_OcspUrlObtainResponse: a flag word and a raw certificate pointer, like the other
        /// parameter structures.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct ocsp_request_param_t {
            /// <summary>
            /// Flags
            /// </summary>
            internal uint flag;
            /// <summary>
            /// My certificate for initiator authentication
            /// </summary>
            internal IntPtr mycert;
        }
        /// <summary>
        /// Input to VCERT_OcspVerifyResponse: flags, a raw certificate pointer and an info mask,
        /// the same three-field pattern as decrypt_param_t.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct ocsp_verify_param_t {
            internal uint flag;
            internal IntPtr mycert;
            internal uint info;
        }
        /// <summary>
        /// Parameters for VCERT_OcspSignResponse, with the same two-field shape as the request
        /// parameters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct ocsp_response_param_t {
            internal uint flag; // Flags
            /// <summary>
            /// My certificate for initiator authentication
            /// </summary>
            internal IntPtr mycert;
        }
        /// <summary>
        /// Output of VCERT_OcspVerifyResponse, released with VCERT_OcspFreeVerifyResult. revtime,
        /// thisupd and nextupd are uint values suitable for Time_T2DateTime, and cert points to a
        /// record in library memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct ocsp_verify_result_t {
            /// <summary>
            /// Certificate's status
            /// </summary>
            internal uint status;
            /// <summary>
            /// Revocation reason
            /// </summary>
            internal uint reason;
            /// <summary>
            /// Revocation date
            /// </summary>
            internal uint revtime;
            /// <summary>
            /// Date of update
            /// </summary>
            internal uint thisupd;
            /// <summary>
            /// Date of next update
            /// </summary>
            internal uint nextupd;
            /// <summary>
            /// Signer's certificate
            /// </summary>
            internal IntPtr cert;
        }

        /// <summary>
        /// Certificate policy entry: three ANSI strings with an int between them. The same bytes
        /// read through policy_tt keep the strings as raw pointers.
        /// </summary>
        internal struct policy_t {
            [MarshalAs(UnmanagedType.LPStr)]
            internal string oid;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string orgName;
            internal int not_num;
            [MarshalAs(UnmanagedType.LPStr)]
            internal string text;
        }

        /// <summary>
        /// Pointer view matching policy_t slot for slot. Each entry is 32 bytes in a 64-bit process
        /// (three pointers plus the int and its padding) and 16 in a 32-bit one, which is the
        /// stride for walking a policies array.
        /// </summary>
        internal struct policy_tt {
            internal IntPtr oid;
            internal IntPtr orgName;
            internal int not_num;
            internal IntPtr text;
        }
        /// <summary>
        /// Passed by reference to the timestamp request and stamping calls. It adds a uint index to
        /// the usual flag and certificate pointer.
        /// </summary>
        internal struct tsp_request_param_t {
            internal uint flag;
            internal IntPtr mycert;
            internal uint index;
        }
        /// <summary>
        /// Parameters for VCERT_TspSignResponse: a flag word and a raw certificate pointer, without
        /// an index.
        /// </summary>
        internal struct tsp_response_param_t {
            internal uint flag;
            internal IntPtr mycert;
        }
        /// <summary>
        /// Parameters for the timestamp verify calls, carrying both an index and an info mask next
        /// to the flag and certificate pointer.
        /// </summary>
        internal struct tsp_verify_param_t {
            internal uint flag;
            internal IntPtr mycert;
            internal uint index;
            internal uint info;
        }
        /// <summary>
        /// Filled by the timestamp verify calls and released with VCERT_TspFreeVerifyResult. time
        /// is a uint suitable for Time_T2DateTime, and cert points to library memory.
        /// </summary>
        internal struct tsp_verify_result_t {
            internal uint time;
            internal IntPtr cert;
        }

        /// <summary>
        /// Identifier pairing an idchoice_t selector with an inline mem_blk_t. In a 64-bit process
        /// the block starts at offset 8, so its length sits at 8 and its data pointer at 16.
        /// </summary>
        internal struct certid_t_hash {
            internal idchoice_t type;
            /// <summary>
            /// Certificate or hash binary data
            /// </summary>
            internal mem_blk_t certHash; // Hash binary data
        }

        /// <summary>
        /// Creates a library context from a profile pointer and FLAG_INIT_ bits. The handle comes
        /// back through the out parameter and is the first argument of most later calls until it is
        /// given to VCERT_Uninitialize. The returned code should equal VCERT_OK before the handle
        /// is used.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_Initialize(IntPtr profile, UInt32 flag, out IntPtr contextHandle);

        /// <summary>
        /// Supplies authentication bytes to an existing context through a mem_blk_t passed by
        /// reference; its data pointer must reference native memory while the call runs.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SetAuthData(IntPtr contextHandle, ref mem_blk_t auth);

        /// <summary>
        /// Creates a context for the chosen provider with settings from local_param_t. The
        /// marshaler copies that struct's strings into temporary ANSI buffers and releases them
        /// when the call returns.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_InitializeEx(crypt_prov_t prov, ref local_param_t param, out IntPtr contextHandle);

        /// <summary>
        /// Creates a context without profile or flag arguments; the handle returns through the out
        /// parameter, as with VCERT_Initialize.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_InitMinimal(out IntPtr contextHandle);

        /// <summary>
        /// Ends a context created by one of the initializers; the handle is not passed to any other
        /// call afterwards.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_Uninitialize(IntPtr contextHandle);

        /// <summary>
        /// Returns a context handle directly instead of a status code, unlike most functions in
        /// this class.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr VCERT_DuplicateContext(IntPtr contextHandle);

        /// <summary>
        /// Hashes the bytes of data and writes the digest into the hash block. The block is passed
        /// by reference, so the library can set its length and pointer.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_HashMem(IntPtr contextHandle,
            ref mem_blk_t data, ref mem_blk_t hash);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_HashFile(IntPtr contextHandle,
            [MarshalAs(UnmanagedType.LPStr)] string data, ref mem_blk_t hash);

        /// <summary>
        /// Same as VCERT_HashMem but names the algorithm as an ANSI string; VCERT_HashMem takes no
        /// algorithm argument.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_BlkHashMem(IntPtr contextHandle,
            [MarshalAs(UnmanagedType.LPStr)] string algorithm, ref mem_blk_t data, ref mem_blk_t hash);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_BlkHashFile(IntPtr contextHandle,
            [MarshalAs(UnmanagedType.LPStr)] string algorithm, [MarshalAs(UnmanagedType.LPStr)] string data, ref mem_blk_t hash);

        /// <summary>
        /// Starts an incremental hash. The handle returned here is passed by reference to each
        /// VCERT_StrHashUpdateMem call with the next block, then to VCERT_StrHashFinalMem, which
        /// writes the digest. Passing it by reference lets the library replace or clear the handle
        /// between steps.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrHashInitMem(IntPtr contextHandle, 
            [MarshalAs(UnmanagedType.LPStr)] string algorithm, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrHashUpdateMem(IntPtr contextHandle,
            ref IntPtr hStr, ref mem_blk_t data);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrHashFinalMem(IntPtr contextHandle,
            ref IntPtr hStr, ref mem_blk_t hash);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrHashFile(IntPtr contextHandle,
            [MarshalAs(UnmanagedType.LPStr)] string algorithm, [MarshalAs(UnmanagedType.LPStr)] string data, ref mem_blk_t hash);

        /// <summary>
        /// Takes the data, an input signature block and an output block, all by reference, plus
        /// sign_param_t for the flags and signer certificate. The file variant below takes the same
        /// three roles as ANSI path strings.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SignMem(IntPtr contextHandle, ref sign_param_t signParam,
            ref mem_blk_t data, ref mem_blk_t signIn, ref mem_blk_t signOut);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SignFile(IntPtr contextHandle, ref sign_param_t signParam,
            [MarshalAs(UnmanagedType.LPStr)] string data, [MarshalAs(UnmanagedType.LPStr)] string signIn, [MarshalAs(UnmanagedType.LPStr)] string signOut);

        /// <summary>
        /// Verifies the data against inSign under verifyParam, writes into output, and fills
        /// verifyResult. That result is later passed to VCERT_FreeVerifyResult.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyMem(IntPtr contextHandle, ref verify_param_t verifyParam,
            ref mem_blk_t data, ref mem_blk_t inSign, ref mem_blk_t output, ref verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyFile(IntPtr contextHandle, ref verify_param_t verifyParam,
            [MarshalAs(UnmanagedType.LPStr)] string data, [MarshalAs(UnmanagedType.LPStr)] string signIn, [MarshalAs(UnmanagedType.LPStr)]
                                                    string signOut, ref verify_result_t verifyResult);

        /// <summary>
        /// Reads signature information into an out struct, so no initialization is needed first;
        /// the result is released with VCERT_FreeSignedInfoResult.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SignedInfoMem(IntPtr contextHandle, ref mem_blk_t sign,
            out sign_info_result_t signInfo);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SignedInfoFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)] string FileIn,
            out sign_info_result_t signInfo);

        /// <summary>
        /// Reads encryption information into an out struct, which VCERT_FreeEncryptedInfoResult
        /// releases.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_EncryptedInfoMem(IntPtr contextHandle, ref mem_blk_t encrypted,
            out encrypted_info_result_t encryptedInfo);
     

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_EncryptedInfoFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)] string FileIn,
            out encrypted_info_result_t encryptedInfo);

        /// <summary>
        /// The [In, Out] arrays are copied to native memory before the call and back afterwards, so
        /// the library both reads and writes the caller's elements. No length is passed, so both
        /// arrays need enough elements for what the library writes.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ContainerEncryptedInfoMem(IntPtr contextHandle, ref mem_blk_t encrypted, [In, Out]encrypted_info_result_t[] encryptedInfos, [In, Out]int[] status_values);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ContainerEncryptedInfoFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)]
                                                    string encrypted, [In, Out]encrypted_info_result_t[] encryptedInfos, [In, Out]int[] status_values);

        /// <summary>
        /// Combines verification and signing in one call, taking both parameter structures and
        /// filling verifyResult as VCERT_VerifyMem does.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyAndSignMem(IntPtr contextHandle, 
            ref verify_param_t verifyParam, ref sign_param_t signParam, 
            ref mem_blk_t data, ref mem_blk_t inSign, ref mem_blk_t outSign, ref verify_result_t verifyResult);
            

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyAndSignFile(IntPtr contextHandle, 
            ref verify_param_t verifyParam, ref sign_param_t signParam, 
            [MarshalAs(UnmanagedType.LPStr)]string data, 
            [MarshalAs(UnmanagedType.LPStr)]string inSign, 
            [MarshalAs(UnmanagedType.LPStr)]string outSign,             
            ref verify_result_t verifyResult);


        /// <summary>
        /// Encrypts the data block into output using encrypt_param_t, whose receivers pointer and
        /// count name the recipients.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_EncryptMem(IntPtr contextHandle,
            ref encrypt_param_t encryptParam, ref mem_blk_t data, ref mem_blk_t output);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_EncryptFile(IntPtr contextHandle,
            ref encrypt_param_t encryptParam, [MarshalAs(UnmanagedType.LPStr)] string FileIn, [MarshalAs(UnmanagedType.LPStr)] string FileOut);

        /// <summary>
        /// Takes the per-recipient status array only as a raw IntPtr, so the caller lays it out in
        /// native memory before the call and reads it back with Marshal calls.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ContainerEncryptMem(IntPtr contextHandles,
            ref encrypt_param_t encryptParam, ref mem_blk_t data, ref mem_blk_t output, IntPtr status_values);

        /// <summary>
        /// decryptResult is a raw pointer to native memory of decrypt_result_t size; it is released
        /// through VCERT_FreeDecryptResult.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_DecryptMem(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, ref mem_blk_t input, ref mem_blk_t output, IntPtr decryptResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_DecryptFile(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, [MarshalAs(UnmanagedType.LPStr)] string FileIn, [MarshalAs(UnmanagedType.LPStr)] string FileOut, IntPtr decryptResult);

        /// <summary>
        /// Like VCERT_DecryptMem, with an extra raw status_values pointer laid out by the caller.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal extern static uint VCERT_ContainerDecryptMem(IntPtr contextHandles, ref decrypt_param_t decryptParam, ref mem_blk_t input, ref mem_blk_t output, IntPtr decryptResult, IntPtr status_values);

        /// <summary>
        /// Signs and then encrypts in one call, taking both sign_param_t and encrypt_param_t by
        /// reference.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SignAndEncryptMem(IntPtr contextHandle, ref sign_param_t signParam,
            ref encrypt_param_t encryptParam, ref mem_blk_t input, ref mem_blk_t output);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SignAndEncryptFile(IntPtr contextHandle, ref sign_param_t signParam,
            ref encrypt_param_t encryptParam, [MarshalAs(UnmanagedType.LPStr)] string input, [MarshalAs(UnmanagedType.LPStr)] string output);

        /// <summary>
        /// Decrypts and verifies in one call. The decrypt result goes to the raw decryptResult
        /// pointer and the signature results go to verifyResult; each has its own release function.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_DecryptAndVerifyMem(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, ref verify_param_t verifyParam, ref mem_blk_t input, ref mem_blk_t output,
            IntPtr decryptResult, ref verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_DecryptAndVerifyFile(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, ref verify_param_t verifyParam, [MarshalAs(UnmanagedType.LPStr)] string input, [MarshalAs(UnmanagedType.LPStr)] string output,
            IntPtr decryptResult, ref verify_result_t verifyResult);

        /// <summary>
        /// findResult is an out parameter, so it needs no initialization. Its certs array is read
        /// before the struct is passed to VCERT_FreeFindResult.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_FindCert(IntPtr contextHandle,
            ref find_param_t findParam, out find_result_t findResult);

        /// <summary>
        /// len is the requested byte count as an int; the bytes come back in the random block.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_GenRandom(IntPtr contextHandle, int len, ref mem_blk_t random);

        /// <summary>
        /// Takes separate data and signature blocks and writes one combined output block;
        /// VCERT_DetachSignMem takes one input and writes the data and signature blocks.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_AttachSignMem(IntPtr contextHandle, ref mem_blk_t data,
            ref mem_blk_t sign, ref mem_blk_t output);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_AttachSignFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)] string data,
            [MarshalAs(UnmanagedType.LPStr)] string sign, [MarshalAs(UnmanagedType.LPStr)] string output);

        /// <summary>
        /// Splits one input block into a data block and a signature block, both passed by reference
        /// so the library can fill them.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_DetachSignMem(IntPtr contextHandle, ref mem_blk_t input,
            ref mem_blk_t data, ref mem_blk_t sign);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_DetachSignFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)] string input,
            [MarshalAs(UnmanagedType.LPStr)] string data, [MarshalAs(UnmanagedType.LPStr)] string sign);

        /// <summary>
        /// Takes no context handle and returns an int, not a VCERT_ status code.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern int VCERT_Match([MarshalAs(UnmanagedType.LPStr)]string template_string, [MarshalAs(UnmanagedType.LPStr)]string string2compare);

        /// <summary>
        /// Takes the signer certificate pointer directly instead of a sign_param_t, and signs an
        /// existing hash rather than raw data.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_SignHashMem(IntPtr contextHandle, IntPtr mycert, ref mem_blk_t hash,
            ref mem_blk_t sign);

        /// <summary>
        /// Checks a signature over a precomputed hash; sender, hash and sign are byte blocks passed
        /// by reference.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyHashMem(IntPtr contextHandle, IntPtr mycert, ref mem_blk_t sender,
            ref mem_blk_t hash, ref mem_blk_t sign);

        /// <summary>
        /// certPtr is a raw pointer to native memory that the caller sets up, unlike enccert, which
        /// is a byte block.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyCert(IntPtr contextHandle,
            ref verify_param_t param, ref mem_blk_t enccert, IntPtr certPtr);

        /// <summary>
        /// Checks a certificate supplied as encoded bytes against the settings in
        /// verify_policy_param_t, whose size member is set first.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyCertificatePolicy(IntPtr contextHandle, 
            ref verify_policy_param_t param, ref mem_blk_t cert);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_VerifyCrlPolicy(IntPtr contextHandle, 
            ref verify_policy_param_t param, ref mem_blk_t crl);

        /// <summary>
        /// Takes no context handle. All sizes and the result are pointer-sized IntPtr values, and
        /// the output buffer is native memory that the caller provides.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr VCERT_EncodeMem(IntPtr outbuf, IntPtr inbuf, IntPtr inbufsiz);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr VCERT_DecodeMem(IntPtr outbuf, IntPtr inbuf, IntPtr inbufsiz);
        
        /// <summary>
        /// Takes the certificate as a byte block; the Ex variant adds a window handle as its second
        /// argument.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ShowCertificate(IntPtr contextHandle,
            ref mem_blk_t cert);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ShowCertificateEx(IntPtr contextHandle,
            IntPtr hWnd, ref mem_blk_t cert);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ShowCrl(IntPtr contextHandle,
            ref mem_blk_t crl);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ShowCrlEx(IntPtr contextHandle,
            IntPtr hWnd, ref mem_blk_t crl);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ShowRequestEx(IntPtr contextHandle,
            IntPtr hWnd, ref mem_blk_t req);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ShowRevocationEx(IntPtr contextHandle,
            IntPtr hWnd, ref mem_blk_t rev);
        

        /// <summary>
        /// Needs only the context handle and returns a VCERT_ status code.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_UpdateCRLs(IntPtr contextHandle);
        
        /// <summary>
        /// in_cert is marshaled from the string view, and out_cert comes back as the all-pointer
        /// certificate_tt view, so the copy's strings stay native until read with Marshal calls.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CopyCert(IntPtr contextHandle, ref certificate_t in_cert, out certificate_tt out_cert);
        
        /// <summary>
        /// Parses an encoded certificate into native memory at the cert pointer. info selects
        /// fields with FIELD_ bits, and VCERT_FreeCert takes a pointer of the same kind.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ParseCert(IntPtr contextHandle,
            ref mem_blk_t encCert, UInt32 info, IntPtr cert);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ParseCrl(IntPtr contextHandle,
            ref mem_blk_t encCrl, UInt32 info, IntPtr crl);
        
        /// <summary>
        /// Writes an altname_ex_t through an out parameter; that struct is later passed by
        /// reference to VCERT_FreeAltnameEx.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ParseAltnameEx(IntPtr contextHandle,
            ref mem_blk_t encAltname, out altname_ex_t altname);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ParseBasicConstraintsEx(IntPtr contextHandle,
            ref mem_blk_t encBc, out basic_constraints_ex_t bc);
        
        /// <summary>
        /// Converts the key-identifier block ikid into okid, which is returned through an out
        /// parameter.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ParseKeyIdentifierEx(IntPtr contextHandle, ref mem_blk_t ikid,
            out mem_blk_t okid);

        /// <summary>
        /// Imports the object in the obj block under import_param_t flags; the file variant below
        /// takes a path instead.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ImportMem(IntPtr contextHandle, ref import_param_t param, ref mem_blk_t obj);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ImportFile(IntPtr contextHandle, ref import_param_t param, [MarshalAs(UnmanagedType.LPStr)] string obj);

        /// <summary>
        /// Writes the exported object into the output block, which is passed by reference so the
        /// library can fill it.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ExportMem(IntPtr contextHandle, ref export_param_t param, ref mem_blk_t output);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ExportFile(IntPtr contextHandle, ref export_param_t param, [MarshalAs(UnmanagedType.LPStr)] string output);

        /// <summary>
        /// The profile argument is a raw pointer, while storepath is marshaled as ANSI text; flag
        /// takes FLAG_PROFILE_OVERWRITE.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CreateRegistryProfile(IntPtr contextHandle, 
            IntPtr profile, [MarshalAs(UnmanagedType.LPStr)]string storepath, UInt32 flag);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CreateRegistryProfileEx(IntPtr contextHandle,
            IntPtr profile, [MarshalAs(UnmanagedType.LPStr)]string psestore, 
            [MarshalAs(UnmanagedType.LPStr)]string localstore, [MarshalAs(UnmanagedType.LPStr)]string ldapstore, UInt32 flag);

        /// <summary>
        /// The StringBuilder is marshaled as a native ANSI buffer of its capacity and copied back
        /// after the call, so its capacity must cover length. index selects the profile entry.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_QueryRegistryProfile(IntPtr contextHandle,
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder profile, UInt32 length, UInt32 index);

        /// <summary>
        /// Returns the profile name and the three store strings in byte blocks rather than a
        /// StringBuilder, selected by index.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_QueryRegistryProfileEx(IntPtr contextHandle,
            ref mem_blk_t profile, ref mem_blk_t psestore, ref mem_blk_t localstore, ref mem_blk_t ldapstore,
            uint index);

        /// <summary>
        /// Release call that takes a context and a raw pointer and returns nothing.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeMem(IntPtr contextHandle, IntPtr ptr);

        /// <summary>
        /// Takes no context handle and returns an IntPtr. The StringBuilder is marshaled as a
        /// native buffer of its capacity and copied back, so its capacity should be at least the
        /// value passed as len.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr VCERT_GetErrorText(UInt32 err, [MarshalAs(UnmanagedType.LPStr)]StringBuilder str, IntPtr len);

        /// <summary>
        /// The error, file and data strings come back in byte blocks, while line is passed as a raw
        /// IntPtr that the caller sets up.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_GetErrorLineEx(IntPtr contextHandle, ref mem_blk_t error,
            ref mem_blk_t file, IntPtr line, ref mem_blk_t data);


        /// <summary>
        /// The release calls here return void, so they report no status.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeCert(IntPtr contextHandle, IntPtr cert);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeCrl(IntPtr contextHandle, IntPtr crl);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeAltnameEx(IntPtr contextHandle, ref altname_ex_t altname);

        /// <summary>
        /// Takes the same verify_result_t by reference that the verify call filled.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeVerifyResult(IntPtr contextHandle,
            ref verify_result_t result);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeSignedInfoResult(IntPtr contextHandle,
            ref sign_info_result_t result);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeEncryptedInfoResult(IntPtr contextHandle,
            ref encrypted_info_result_t result);
        
        /// <summary>
        /// Takes the same raw pointer the decrypt call wrote its result to.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeDecryptResult(IntPtr contextHandle,
            IntPtr result);


        /// <summary>
        /// Takes by reference the find_result_t filled by VCERT_FindCert.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreeFindResult(IntPtr contextHandle,
            ref find_result_t result);

        /// <summary>
        /// cmd takes a VCERT_CMD_ value as UInt32, and hWnd is a window handle. Input and output
        /// travel in idat and odat, and flag takes command-specific bits such as FLAG_CTRL_XMLREQ_.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ControlEx(IntPtr contextHandle,
            IntPtr hWnd, UInt32 cmd, ref mem_blk_t idat, ref mem_blk_t odat, UInt32 flag);

        /// <summary>
        /// Shorter control call taking the command as int and one data block by reference.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_Ctrl(IntPtr contextHandle, int cmd, ref mem_blk_t data);
     
        /// <summary>
        /// func takes one of the consecutive CRSRV_FUNC_ codes, and mycert is a raw certificate
        /// pointer.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_Authorize(IntPtr contextHandle, IntPtr mycert, int func, ref mem_blk_t data);

        /// <summary>
        /// Builds a timestamp request from a PKCS#7 block into the request block; requestPara
        /// supplies the flags and certificate.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspRequestFromPkcs7(IntPtr contextHandle, ref tsp_request_param_t requestPara,
            ref mem_blk_t pkcs7, ref mem_blk_t request);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspSignResponse(IntPtr contextHandle, ref tsp_response_param_t responsePara,
            ref mem_blk_t request, ref mem_blk_t response);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspVerifyResponse(IntPtr contextHandle, ref tsp_verify_param_t verifyPara,
            ref mem_blk_t response, ref tsp_verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_TspFreeVerifyResult(IntPtr contextHandle,
            ref tsp_verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspUrlStampPkcs7Mem(IntPtr contextHandle, 
            ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url, ref mem_blk_t inBlk, ref mem_blk_t outBlk);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspUrlStampPkcs7File(IntPtr contextHandle,
            ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url, [MarshalAs(UnmanagedType.LPStr)]string inFile, [MarshalAs(UnmanagedType.LPStr)]string outFile);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspVerifyPkcs7Mem(IntPtr contextHandle,
            ref tsp_verify_param_t verifyPara, ref mem_blk_t inBlk, ref tsp_verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspVerifyPkcs7File(IntPtr contextHandle,
            ref tsp_verify_param_t verifyPara, [MarshalAs(UnmanagedType.LPStr)] string inFile, ref tsp_verify_result_t verifyResult);

        /// <summary>
        /// Builds an OCSP request for the certificate in the cert block and writes it into the
        /// request block.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_OcspCreateRequest(IntPtr contextHandle, ref ocsp_request_param_t requestPara, ref mem_blk_t cert, ref mem_blk_t request);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_OcspSignResponse(IntPtr contextHandle,
            ref ocsp_response_param_t responsePara, ref mem_blk_t request, ref mem_blk_t response);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_OcspUrlObtainResponse(IntPtr contextHandle,
            ref ocsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)] string url, ref mem_blk_t cert, ref mem_blk_t response);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_OcspVerifyResponse(IntPtr contextHandle,
            ref ocsp_verify_param_t verifyPara, ref mem_blk_t response, ref ocsp_verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_OcspFreeVerifyResult(IntPtr contextHandle, ref ocsp_verify_result_t verifyResult);

        /// <summary>
        /// The certificate and CRL lists are raw pointers with uint counts, laid out in native
        /// memory by the caller; the two store paths are ANSI strings.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CreateCertificateStore(IntPtr contextHandle,
            IntPtr certs, UInt32 ncert, IntPtr crls, UInt32 ncrl, [MarshalAs(UnmanagedType.LPStr)]
                                                    string psestore, [MarshalAs(UnmanagedType.LPStr)]string localstore, UInt32 flag);

        /// <summary>
        /// reqtmpl is marshaled from certificate_t by reference, so its LPStr members are copied
        /// into temporary native strings during the call.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CreateXmlRequest(IntPtr contextHandle, uint flag, 
            ref certificate_t reqtmpl, ref mem_blk_t xmlreq);



        /// <summary>
        /// Takes only the context and a flag word of FLAG_EXPORT_SYSTEM_STORE_ bits.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_ExportToSystemStore(IntPtr contextHandle, uint flag);


        /// <summary>
        /// Starts a streaming signature. The out handle goes by reference, with the same
        /// sign_param_t, to each VCERT_StrSignUpdateMem call and then to VCERT_StrSignFinalMem,
        /// which writes the signature.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrSignInitMem(IntPtr contextHandle, ref sign_param_t signParam,
            ref mem_blk_t signIn, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrSignUpdateMem(IntPtr contextHandle, ref sign_param_t signParam, ref IntPtr hStr,
            ref mem_blk_t data);
                       
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrSignFinalMem(IntPtr contextHandle, ref sign_param_t signParam, ref IntPtr hStr, ref mem_blk_t sign_out);
                        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrSignFile(IntPtr contextHandle, ref sign_param_t signParam,
            [MarshalAs(UnmanagedType.LPStr)] string data, [MarshalAs(UnmanagedType.LPStr)] string signIn, [MarshalAs(UnmanagedType.LPStr)] string signOut);

        /// <summary>
        /// Starts a streaming verification. The handle then passes through VCERT_StrVerifyUpdateMem
        /// for each data block and VCERT_StrVerifyFinalMem, which fills verifyResult.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrVerifyInitMem(IntPtr contextHandle, ref verify_param_t verifyParam, ref mem_blk_t signIn,
            out IntPtr hStr);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrVerifyUpdateMem(IntPtr contextHandle, ref verify_param_t verifyParam, ref IntPtr hStr,
            ref mem_blk_t data);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrVerifyFinalMem(IntPtr contextHandle, ref verify_param_t verifyParam, ref IntPtr hStr,
            ref mem_blk_t sign_out, ref verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrVerifyFile(IntPtr contextHandle, ref verify_param_t verifyParam,
            [MarshalAs(UnmanagedType.LPStr)] string data, [MarshalAs(UnmanagedType.LPStr)] string signIn, [MarshalAs(UnmanagedType.LPStr)] string signOut, ref verify_result_t verifyResult);

        /// <summary>
        /// Starts streaming encryption. Each VCERT_StrEncryptUpdateMem call takes an input block
        /// and writes an output block, and VCERT_StrEncryptFinalMem writes the last output.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrEncryptInitMem(IntPtr contextHandle,
            ref encrypt_param_t encryptParam, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrEncryptUpdateMem(IntPtr contextHandle, ref encrypt_param_t encryptParam,
            ref IntPtr hStr, ref mem_blk_t data_in, ref mem_blk_t data_out);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrEncryptFinalMem(IntPtr contextHandle, ref encrypt_param_t encryptParam, ref IntPtr hStr,
            ref mem_blk_t data_out);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrEncryptFile(IntPtr contextHandle,
            ref encrypt_param_t encryptParam, [MarshalAs(UnmanagedType.LPStr)] string FileIn, [MarshalAs(UnmanagedType.LPStr)] string FileOut);

        /// <summary>
        /// bytes_left is passed by reference here and in VCERT_StrDecryptUpdateMem, so the library
        /// can update it on every step. VCERT_StrDecryptFinalMem writes the decrypt result to a raw
        /// pointer.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrDecryptInitMem(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, ref mem_blk_t data_in, ref UInt32 bytes_left, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrDecryptUpdateMem(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, ref IntPtr hStr, ref mem_blk_t data_in, ref UInt32 bytes_left, ref mem_blk_t data_out);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrDecryptFinalMem(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, ref IntPtr hStr, IntPtr decryptResult);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrDecryptFile(IntPtr contextHandle,
            ref decrypt_param_t decryptParam, [MarshalAs(UnmanagedType.LPStr)] string FileIn, [MarshalAs(UnmanagedType.LPStr)] string FileOut, IntPtr decryptResult);

        /// <summary>
        /// Reads information about streaming-format encrypted data through an out parameter, like
        /// VCERT_EncryptedInfoMem.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrEncryptedInfoMem(IntPtr contextHandle, ref mem_blk_t encrypted, out encrypted_info_result_t encryptedInfo);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_StrEncryptedInfoFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)]
                                                    string FileIn, out encrypted_info_result_t encryptedInfo);

        /// <summary>
        /// info is a raw pointer to native memory the caller provides; it is later passed to
        /// VCERT_FreePkcs7Info.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_GetPkcs7InfoMem(IntPtr contextHandle, ref mem_blk_t pkcs7, IntPtr info);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_GetPkcs7InfoFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)] string pkcs7, IntPtr info);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void VCERT_FreePkcs7Info(IntPtr contextHandle, IntPtr info);

        /// <summary>
        /// ocms is by reference here, so the caller initializes it, for example to default, before
        /// the call; most other CMS calls use out for their output block.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkAttSignMem(IntPtr contextHandle, ref sign_param_t signPara, ref mem_blk_t data, ref mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkAttSignFile(IntPtr contextHandle, ref sign_param_t signPara, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)] string ocms);

        /// <summary>
        /// hStr is by reference here rather than out, so the caller must assign it, for example
        /// IntPtr.Zero, before the first call; the Update and Final calls then take it by
        /// reference.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttSignInitMem(IntPtr contextHandle, ref sign_param_t signPara, ref mem_blk_t data, ref IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttSignUpdateMem(IntPtr contextHandle, ref sign_param_t signPara, ref IntPtr hStr, ref mem_blk_t data, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttSignFinalMem(IntPtr contextHandle, ref sign_param_t signPara, ref IntPtr hStr, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttSignFile(IntPtr contextHandle, ref sign_param_t signPara, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string ocms);
        

        /// <summary>
        /// Signs data into a detached CMS, taking an input CMS block and writing the output through
        /// an out parameter.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkDetSignMem(IntPtr contextHandle, ref sign_param_t signPara, ref mem_blk_t data, ref mem_blk_t icms, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkDetSignFile(IntPtr contextHandle, ref sign_param_t signPara, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string ocms);
            
        /// <summary>
        /// Starts a streaming detached signature from an input CMS; data blocks then pass through
        /// the Update call and the Final call writes the output CMS.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetSignInitMem(IntPtr contextHandle, ref sign_param_t signPara, ref mem_blk_t icms, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetSignUpdateMem(IntPtr contextHandle, ref sign_param_t signPara, ref IntPtr hStr, ref mem_blk_t data);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetSignFinalMem(IntPtr contextHandle, ref sign_param_t signPara, ref IntPtr hStr, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetSignFile(IntPtr contextHandle, ref sign_param_t signPara, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string ocms);

        /// <summary>
        /// Verifies an attached CMS. The extracted data and verifyResult both come back through out
        /// parameters, and the result is later passed to VCERT_FreeVerifyResult.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkAttVerifyMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref mem_blk_t icms, out mem_blk_t data, out verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkAttVerifyFile(IntPtr contextHandle, ref verify_param_t verifyPara, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string data, out verify_result_t verifyResult);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttVerifyInitMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref mem_blk_t icms, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttVerifyUpdateMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref IntPtr hStr, ref mem_blk_t icms, out mem_blk_t data);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttVerifyFinalMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref IntPtr hStr, out mem_blk_t data, out verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrAttVerifyFile(IntPtr contextHandle, ref verify_param_t verifyPara, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string data, out verify_result_t verifyResult);


        /// <summary>
        /// Verifies data against a detached CMS, writing an output CMS and verifyResult through out
        /// parameters.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkDetVerifyMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref mem_blk_t data, ref mem_blk_t icms, out mem_blk_t ocms, out verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkDetVerifyFile(IntPtr contextHandle, ref verify_param_t verifyPara, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string ocms, out verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetVerifyInitMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref mem_blk_t icms, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetVerifyUpdateMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref IntPtr hStr, ref mem_blk_t data);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetVerifyFinalMem(IntPtr contextHandle, ref verify_param_t verifyPara, ref IntPtr hStr, out mem_blk_t ocms, out verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDetVerifyFile(IntPtr contextHandle, ref verify_param_t verifyPara, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string ocms, out verify_result_t verifyResult);

        /// <summary>
        /// Attaches data to a CMS under a uint flag word, writing the combined CMS through an out
        /// parameter.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkSignAttachMem(IntPtr contextHandle, ref mem_blk_t data, ref mem_blk_t icms, out mem_blk_t ocms, uint flag);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkSignAttachFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string ocms, uint flag);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkSignDetachMem(IntPtr contextHandle, ref mem_blk_t icms, out mem_blk_t data, out mem_blk_t ocms, uint flag);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkSignDetachFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string ocms, uint flag);

        /// <summary>
        /// Starts streaming detachment. Update calls take CMS input and return data blocks, and the
        /// Final call returns the remaining data and the output CMS.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrSignDetachInitMem(IntPtr contextHandle, ref mem_blk_t icms, out IntPtr hStr, uint flag);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrSignDetachUpdateMem(IntPtr contextHandle, ref IntPtr hStr, ref mem_blk_t icms, out mem_blk_t data);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrSignDetachFinalMem(IntPtr contextHandle, ref IntPtr hStr, out mem_blk_t data, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrSignDetachFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string ocms, uint flag);


        /// <summary>
        /// Encrypts the data block into a CMS, returned through an out parameter, under
        /// encrypt_param_t.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkEncryptMem(IntPtr contextHandle, ref encrypt_param_t encryptParam, ref mem_blk_t data, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkEncryptFile(IntPtr contextHandle, ref encrypt_param_t encryptParam, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrEncryptInitMem(IntPtr contextHandle, ref encrypt_param_t encryptParam, ref mem_blk_t data, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrEncryptUpdateMem(IntPtr contextHandle, ref encrypt_param_t encryptParam, ref IntPtr hStr, ref mem_blk_t data, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrEncryptFinalMem(IntPtr contextHandle, ref encrypt_param_t encryptParam, ref IntPtr hStr, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrEncryptFile(IntPtr contextHandle, ref encrypt_param_t encryptParam, [MarshalAs(UnmanagedType.LPStr)]string data, [MarshalAs(UnmanagedType.LPStr)]string ocms);

        /// <summary>
        /// Decrypts a CMS into the data block. The decrypt result goes to a raw pointer, as with
        /// the non-CMS decrypt calls.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkDecryptMem(IntPtr contextHandle, ref decrypt_param_t decryptParam, ref mem_blk_t icms, ref mem_blk_t data, IntPtr decryptResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkDecryptFile(IntPtr contextHandle, ref decrypt_param_t decryptParam, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string data, IntPtr decryptResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDecryptInitMem(IntPtr contextHandle, ref decrypt_param_t decryptParam, ref mem_blk_t icms, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDecryptUpdateMem(IntPtr contextHandle, ref decrypt_param_t decryptParam, ref IntPtr hStr, ref mem_blk_t icms, out mem_blk_t data);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDecryptFinalMem(IntPtr contextHandle, ref decrypt_param_t decryptParam, ref IntPtr hStr, out mem_blk_t data, IntPtr decryptResult);

        /// <summary>
        /// EntryPoint binds this managed name to the native VCERT_CmsBlkDecryptFile export, so this
        /// method and VCERT_CmsBlkDecryptFile call the same native function with the same
        /// arguments.
        /// </summary>
        [DllImport(LIBRARYNAME, EntryPoint = "VCERT_CmsBlkDecryptFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrDecryptFile(IntPtr contextHandle, ref decrypt_param_t decryptParam, [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string data, IntPtr decryptResult);

        /// <summary>
        /// Fills a cms_msginf_t through an out parameter under a uint flag word; the struct is
        /// later passed by reference to VCERT_CmsFreeMsgInf.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkMsgInfMem(IntPtr contextHandle, ref mem_blk_t cms, out cms_msginf_t msgInf, uint flag);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsBlkMsgInfFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)]string cms, out cms_msginf_t msgInf, uint flag);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrMsgInfInitMem (IntPtr contextHandle, ref mem_blk_t cms, out IntPtr hStr, uint flag);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrMsgInfUpdateMem(IntPtr contextHandle, ref IntPtr hStr, ref mem_blk_t cms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrMsgInfFinalMem(IntPtr contextHandle, ref IntPtr hStr, out cms_msginf_t msgInf);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsStrMsgInfFile(IntPtr contextHandle, [MarshalAs(UnmanagedType.LPStr)]string cms, out cms_msginf_t msgInf, uint flag);

        /// <summary>
        /// Unlike the other release calls, this one returns a uint status code.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_CmsFreeMsgInf(IntPtr contextHandle, ref cms_msginf_t msgInf);

        /// <summary>
        /// Builds a timestamp request from a CMS block, returning it through an out parameter.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspBlkRequestFromCmsMem(IntPtr contextHandle,
                                    ref tsp_request_param_t requestPara, ref mem_blk_t icms, out mem_blk_t oreq);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspBlkRequestFromCmsFile(IntPtr contextHandle, 
                                                    ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string icms, 
                                                    out mem_blk_t oreq);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspBlkUrlStampCmsMem(IntPtr contextHandle,
                                    ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url, 
                                    ref mem_blk_t icms, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspBlkUrlStampCmsFile(IntPtr contextHandle, 
                                    ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url, 
                                    [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspBlkVerifyCmsMem(IntPtr contextHandle,
                                    ref tsp_verify_param_t verifyPara, ref mem_blk_t icms, out tsp_verify_result_t verifyResult);
        
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspBlkVerifyCmsFile(IntPtr contextHandle, 
                                    ref tsp_verify_param_t verifyPara, [MarshalAs(UnmanagedType.LPStr)]string icms, 
                                    out tsp_verify_result_t verifyResult);

        /// <summary>
        /// Starts streaming timestamping. The url string is passed again to each Update call and to
        /// the Final call, alongside the handle passed by reference.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrUrlStampCmsInitMem(IntPtr contextHandle,
                                    ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url,
                                    ref mem_blk_t icms, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrUrlStampCmsUpdateMem(IntPtr contextHandle, 
                                    ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url, ref IntPtr hStr,
                                    ref mem_blk_t icms, out mem_blk_t ocms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrUrlStampCmsFinalMem(IntPtr contextHandle, 
                                    ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url, ref IntPtr hStr,
                                    out mem_blk_t ocms);
            
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrUrlStampCmsFile(IntPtr contextHandle, 
                                    ref tsp_request_param_t requestPara, [MarshalAs(UnmanagedType.LPStr)]string url, 
                                    [MarshalAs(UnmanagedType.LPStr)]string icms, [MarshalAs(UnmanagedType.LPStr)]string ocms);

        /// <summary>
        /// Starts streaming timestamp verification. The Update call takes only CMS input, and the
        /// Final call fills tsp_verify_result_t through an out parameter.
        /// </summary>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrVerifyCmsInitMem(IntPtr contextHandle,
                                    ref tsp_verify_param_t verifyPara, ref mem_blk_t icms, out IntPtr hStr);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrVerifyCmsUpdateMem(IntPtr contextHandle,
                                    ref tsp_verify_param_t verifyPara, ref IntPtr hStr, ref mem_blk_t icms);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrVerifyCmsFinalMem(IntPtr contextHandle,
                                    ref tsp_verify_param_t verifyPara, ref IntPtr hStr, out tsp_verify_result_t verifyResult);

        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TspStrVerifyCmsFile(IntPtr contextHandle, 
                                    ref tsp_verify_param_t verifyPara, [MarshalAs(UnmanagedType.LPStr)]string icms, out tsp_verify_result_t verifyResult);


        /// <summary>
        /// Creates TLS session
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="server">Hostname on which client wants to create TLS session</param>
        /// <param name="hTls">Output TLS session identifier</param>
        /// <param name="flag">Control flags</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TlsSessionCreate(IntPtr contextHandle,
                                    [MarshalAs(UnmanagedType.LPStr)]string server, out IntPtr hTls, uint flag);

        /// <summary>
        /// Closes and releases TLS session
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="hTls">TLS session identifier</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TlsSessionDestroy(IntPtr contextHandle, IntPtr hTls);

        /// <summary>
        /// Handshake protocol round described by RFC 5246.
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="hTls">TLS session identifier</param>
        /// <param name="itls">Data from network what should be received and processed</param>
        /// <param name="otls">Data to network what should be sent.</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TlsSessionHandshake(IntPtr contextHandle, IntPtr hTls,
                                    ref mem_blk_t itls, out mem_blk_t otls);

        /// <summary>
        /// Checks whether handshake was completed
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="hTls">TLS session identifier</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TlsSessionComplete(IntPtr contextHandle, IntPtr hTls);

        /// <summary>
        /// Queries information about current TLS session
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="hTls">TLS session identifier</param>
        /// <param name="query">Type of information wanted to query</param>
        /// <param name="data">Queried data</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TlsSessionQuery(IntPtr contextHandle, IntPtr hTls, uint query, out mem_blk_t data);

        /// <summary>
        /// Writes to TLS session following to RFC 5246
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="hTls">TLS session identifier</param>
        /// <param name="itls">Data to be written - application level</param>
        /// <param name="otls">Data to network what should be sent</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TlsSessionWrite(IntPtr contextHandle, IntPtr hTls, ref mem_blk_t itls,
                                    out mem_blk_t otls);

        /// <summary>
        /// Reads from TLS session following to RFC 5246
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="hTls">TLS session identifier</param>
        /// <param name="itls">Data read from network</param>
        /// <param name="otls">Data with application level from peer</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_TlsSessionRead(IntPtr contextHandle, IntPtr hTls, ref mem_blk_t itls,
                                    out mem_blk_t otls);

        /// <summary>
        /// Enumerates & fetches certificates from stores (PSE, local, LDAP) using given listing condition.
        /// Uses for :
        ///    - certificate enumaration;
        ///    - CRL enumaration;
        ///    - checking on existence (updated certificate/CRL storages state is necessary);
        ///    - tuning certification chain with PKCS#7 SignedData or CMS SignedData envloped certificates.
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="mycert">Pointer to protection certificate (currently not in use, pass NULL)</param>
        /// <param name="hEnu">Stores enumaration context identifier. NULL - enumeration over or error occured</param>
        /// <param name="obj">Set of found/enumerated certificates/CRLs</param>
        /// <param name="flag">Control flags</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_EnumStoreObjects(IntPtr contextHandle, IntPtr mycert, out IntPtr hEnu,
                                    out mem_blk_t obj, uint flag);

        /// <summary>
        /// Enumaration of certificates with more flexible choises
        /// </summary>
        /// <param name="contextHandle">Library context returned by VCERT_Initialize or VCERT_InitializeEx</param>
        /// <param name="mycert">Pointer to protection certificate (currently not in use, pass NULL)</param>
        /// <param name="suri">URI of storage like registry profile. "PSE:CURRENT_USER\\Local" means PSE registry storage. For flexible tuning use VCERT_CreateRegistryProfile</param>
        /// <param name="lqry">LDAP Query</param>
        /// <param name="hEnu">Stores enumaration context identifier. NULL - enumeration over or error occured</param>
        /// <param name="obj">Set of found/enumerated certificates/CRLs</param>
        /// <param name="flag">Control flags</param>
        /// <returns>Function result</returns>
        [DllImport(LIBRARYNAME, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint VCERT_EnumStoreObjectsEx(IntPtr contextHandle, IntPtr mycert,
                                    [MarshalAs(UnmanagedType.LPStr)]string suri, [MarshalAs(UnmanagedType.LPStr)]string lqry, out IntPtr hEnu,
                                    out mem_blk_t obj, uint flag);

        /// <summary>
        /// Converts a uint count of whole seconds to a UTC DateTime: it scales to 100-nanosecond
        /// FILETIME ticks, adds a fixed tick offset and calls DateTime.FromFileTimeUtc. The
        /// multiplication runs in long, so even uint.MaxValue seconds (about 4.29e16 ticks) cannot
        /// overflow. The result has DateTimeKind.Utc.
        /// </summary>
        internal static DateTime Time_T2DateTime(uint time_t)
        {
            // Example: time_t = 0 passes just the offset. time_t = 86400 passes the offset plus
            // 864,000,000,000 ticks, giving a result one day later than for 0.
            return DateTime.FromFileTimeUtc(10000000L * (time_t) + 116444736000000000L);
        }

        /// <summary>
        /// Inverse of Time_T2DateTime: it takes the file time of dt, subtracts the same tick
        /// offset, divides by 10,000,000 ticks per second and narrows the quotient to uint.
        /// </summary>
        internal static uint DateTime2Time_T(DateTime dt)
        {
            // Example: a DateTime 1.9 seconds after Time_T2DateTime(0) leaves 19,000,000 ticks
            // after the subtraction, and the integer division gives 1. Sub-second parts are
            // dropped, so a round trip returns whole seconds only. The subtraction is done in long
            // before the cast to ulong.
            return (uint)((ulong)(dt.ToFileTimeUtc() - 116444736000000000L) / 10000000ul);
        }
    }
}
