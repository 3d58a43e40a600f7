// Stand-in for the IBM MQ .NET client (IBM.WMQ in amqmdnet.dll): the constants its callers use.
namespace IBM.WMQ
{
    public static class MQC
    {
        public const string USER_ID_PROPERTY = "userID";
        public const string PASSWORD_PROPERTY = "password";

        public const int MQCC_OK = 0;
        public const int MQCC_FAILED = 2;

        public const int MQRC_NO_MSG_AVAILABLE = 2033;
        public const int MQRC_Q_MGR_NAME_ERROR = 2058;
        public const int MQRC_UNKNOWN_OBJECT_NAME = 2085;
        public const int MQRC_HOST_NOT_AVAILABLE = 2538;

        public const int MQOO_INPUT_AS_Q_DEF = 1;
        public const int MQOO_INPUT_SHARED = 2;
        public const int MQOO_BROWSE = 8;
        public const int MQOO_OUTPUT = 16;
        public const int MQOO_INQUIRE = 32;

        public const int MQGMO_BROWSE_FIRST = 16;
        public const int MQGMO_BROWSE_NEXT = 32;
        public const int MQGMO_ACCEPT_TRUNCATED_MSG = 64;

        public const int MQMD_VERSION_1 = 1;
        public const int MQMD_VERSION_2 = 2;
        public const int MQEI_UNLIMITED = -1;
        public const int MQENC_NATIVE = 0x222;
        public const int MQMF_SEGMENTATION_ALLOWED = 1;
        public const int MQMT_DATAGRAM = 8;
        public const string MQFMT_NONE = "        ";

        /// <summary>
        /// No message id (24 zero bytes): a get with it matches any message.
        /// </summary>
        public static readonly byte[] MQMI_NONE = new byte[24];
    }
}
