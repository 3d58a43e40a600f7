/*
 * Four-digit string error codes, grouped into blocks by their leading two digits. They are
 * constants, so callers compare them with ordinary string equality.
 */
namespace uarm.Common.Tools
{
    public static class ProcessingExceptionCodes
    {
        public const string COMMON_ERROR = "0000";
        public const string UKNOWN_FORMAT = "0010";
        public const string VALIDATION_ERROR = "1200";

        //КА
        public const string INVALID_KA_FORMAT = "0101";
        public const string VALIDATION_KA_ERROR = "0102";
        public const string MISSING_OID_KA = "0109";

        //ЗК
        public const string INVALID_ZK_FORMAT = "0201";
        public const string VALIDATION_ZK_ERROR = "0202";
        public const string MISSING_OID_ZK = "0209";

        //AP
        public const string SENDER_RECEIVER_OIDS_MATCH = "0305";

        /// <summary>
        /// DEFAULT_CODE differs from COMMON_ERROR ("0000") by one digit; they are distinct values.
        /// </summary>
        public const string DEFAULT_CODE = "0001";
    }
}
