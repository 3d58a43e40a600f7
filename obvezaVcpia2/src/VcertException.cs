/*
 * Turns error codes from the native vcert library into an exception whose Message is the library's
 * own text for that code. The code itself stays in Error as a UInt32. The enum names the known
 * codes, but any value can be stored, so callers compare Error against enum members cast to uint.
 * The constructor that takes a string leaves the code at zero.
 */
using System;
using System.Text;
using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
  public class VcertException : ApplicationException
  {
      /// <summary>
      /// Message returns this field instead of the base message, so the base class never supplies
      /// the text.
      /// </summary>
      private string _errorText;
      /// <summary>
      /// Stays zero unless a constructor sets it.
      /// </summary>
      private UInt32 _errorCode;

      /// <summary>
      /// Every value here has the top bit set, which is why the enum is based on uint rather than
      /// int.
      /// </summary>
      public enum VCertErrorCode : uint
      {
          VCERT_E_SESSION_BLOCKED = 0xA02000AA,
          VCERT_E_INVALID_CREDENTIALS = 0xE02000A8,
          VCERT_E_ACCESS_DENIED = 0xE02000A9,
          VCERT_E_CLIENT_INFO = 0xE02000AB,
          VCERT_E_UNSECURE_CREDENTIALS = 0xE02000AC,
          VCERT_E_GENERIC = 0xE0700001,
          VCERT_E_INVALID_PARAMETER = 0xE0700002,
          VCERT_E_INVALID_CONTEXT = 0xE0700003,
          VCERT_E_OPERATION_NOT_SUPPORTED = 0xE0700004,
          VCERT_E_INVALID_FLAG = 0xE0700005,
          VCERT_E_NO_MEMORY = 0xE0700006,
          VCERT_E_DIGEST = 0xE0700007,
          VCERT_E_CERT_USAGE = 0xE0700008,
          VCERT_E_CERT_FIND_PRIVATE_KEY = 0xE0700009,
          VCERT_E_CMS_ADD_SIGNATURE = 0xE070000C,
          VCERT_E_CMS_ASN1_ENCODE = 0xE0700010,
          VCERT_E_SIGN_HASH = 0xE0700012,
          VCERT_E_VERIFY_POLICY = 0xE0700013,
          VCERT_E_VERIFY_EXTKEYUSAGE = 0xE0700014,
          VCERT_E_VERIFY = 0xE0700019,
          VCERT_E_CMS_INVALID_TYPE = 0xE0700022,
          VCERT_E_CMS_NO_RECIPIENTS = 0xE0700024,
          VCERT_E_CMS_NOT_RECIPIENT = 0xE0700026,
          VCERT_E_CMS_KEY_DECRYPT = 0xE0700027,
          VCERT_E_DATA_DECRYPT = 0xE0700028,
          VCERT_E_RANDOM = 0xE0700029,
          VCERT_E_OPEN_PSESTORE = 0xE070002D,
          VCERT_E_OPEN_LOCALSTORE = 0xE070002E,
          VCERT_E_VERIFY_STORE_USAGE = 0xE070002F,
          VCERT_E_VERIFY_STORE = 0xE0700030,
          VCERT_E_VERIFY_CERT = 0xE0700034,
          VCERT_E_CERT_MISSING = 0xE0700035,
          VCERT_E_CERT_EXPIRED = 0xE0700036,
          VCERT_E_CERT_DAMAGED = 0xE0700037,
          VCERT_E_CERT_BROKEN_CONSTRAINT = 0xE0700038,
          VCERT_E_CERT_REVOKED = 0xE0700039,
          VCERT_E_CERT_UNTRUSTED = 0xE070003A,
          VCERT_E_CRL_MISSING = 0xE070003B,
          VCERT_E_CRL_EXPIRED = 0xE070003C,
          VCERT_E_CRL_DAMAGED = 0xE070003D,
          VCERT_E_CERT_BROKEN_HIERARCHY = 0xE070003E,
          VCERT_E_CHAIN_ERROR = 0xE070003F,
          VCERT_E_INVALID_USAGE = 0xE0700041,
          VCERT_E_INVALID_SIGNATURE = 0xE0700042,
          VCERT_E_PUBKEY_NOT_FOUND = 0xE0700043,
          VCERT_E_UPDATECRL = 0xE0700045,
          VCERT_E_CERT_NOT_FOUND = 0xE0700046,
          VCERT_E_CERT_NOT_YET_VALID = 0xE0700047,
          VCERT_E_KEY_EXPIRED = 0xE070004C,
          VCERT_E_KEY_NOT_YET_VALID = 0xE070004D,
          VCERT_E_CRL_NOT_YET_VALID = 0xE070004E,
          VCERT_E_INIT_CSP = 0xE070004F,
          VCERT_E_FIND_SESSION = 0xE0700081,
          VCERT_E_CMS_NOT_ENCRYPTED = 0xE0700083,
          VCERT_E_ADD_OBJECT = 0xE0700087,
          VCERT_E_OPEN_INFILE = 0xE070008B,
          VCERT_E_OPEN_OUTFILE = 0xE070008C,
          VCERT_E_READ_FILE = 0xE070008D,
          VCERT_E_WRITE_FILE = 0xE070008E,
          VCERT_E_FILE_LENGTH = 0xE070008F,
          VCERT_E_DELETE_OBJECT = 0xE0700091,
          VCERT_E_TOO_FEW_SIGNATURES = 0xE0700092,
          VCERT_E_GET_PUBKEY = 0xE0700094,
          VCERT_E_PKCS10_CREATE = 0xE0700098,
          VCERT_E_PKCS10_SIGN = 0xE070009A,
          VCERT_E_REVREQ_CREATE = 0xE070009B,
          VCERT_E_REVREQ_SIGN = 0xE070009C,
          VCERT_E_LOAD_PRIVATE_KEY = 0xE070009D,
          VCERT_E_ADD_SIGNER = 0xE070009E,
          VCERT_E_OPEN_IDP = 0xE07000A1,
          VCERT_E_READ_IDP = 0xE07000A2,
          VCERT_E_OPEN_CONFIG = 0xE071002A,
          VCERT_E_READ_CONFIG = 0xE071002B,
          VCERT_E_NO_DEFAULT_CONFIG = 0xE071002C,
          VCERT_E_TOO_MANY_CERTS_FOUND = 0xE0720089,
          VCERT_E_USER_CANCEL = 0xE072008A
      }

      internal VcertException()
      {
          // Uses the generic code so that Error is not zero even when there is no native code.
          _errorCode = (UInt32)VCertErrorCode.VCERT_E_GENERIC;
          _errorText = "Unknown error";
      }

      internal VcertException(UInt32 err)
      {
          _errorCode = err;
          // The capacity and the maximum capacity are both 512, so the buffer cannot grow. That
          // same capacity is passed to the native call as the buffer size.
          StringBuilder sb = new StringBuilder(512, 512);
          VcertInterop.VCERT_GetErrorText(err, sb, (IntPtr)sb.Capacity);
          // The text is fetched once here, and Message never calls the library again.
          _errorText = sb.ToString();
      }

      internal VcertException(string message)
      {
          // _errorCode keeps its default of zero, so Error returns 0, which matches no enum value.
          _errorText = message;
      }

      public override string Message
      {
          get { return _errorText; }
      }

      /// <summary>
      /// This is the raw native code. Cast a VCertErrorCode to uint before comparing it with this
      /// value.
      /// </summary>
      public UInt32 Error
      {
          get { return _errorCode; }
      }
  }
}
