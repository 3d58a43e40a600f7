/*
 * Defines the put-message options block that MqQueue.putMessage passes by reference to the native
 * MQPUT call. Sequential layout with single-byte packing keeps field order and sizes matched to
 * the native structure. makeDefault builds the starting value, and callers then overwrite fields
 * such as Options before the call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;


namespace obveza.MqTransport
{
    /// <summary>
    /// Структура MQPMO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct MqPutMessageOptions
    {
        /// <summary>
        /// ByValArray with SizeConst 4 marshals the identifier as exactly four inline bytes;
        /// makeDefault fills them with the ASCII bytes of "PMO ".
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private byte[] StrucId;
        public Int32 Version;
        public Int32 Options;
        public Int32 Timeout;
        public Int32 Context;
        public Int32 KnownDestCount;
        public Int32 UnknownDestCount;
        public Int32 InvalidDestCount;
        /// <summary>
        /// ByValTStr embeds the name as a fixed 48-character inline field rather than a pointer, so
        /// both resolved names take a constant amount of space in the layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        private string ResolvedQName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        private string ResolvedQMgrName;
        public Int32 RecsPresent;
        public Int32 PutMsgRecFields;
        public Int32 PutMsgRecOffset;
        public Int32 ResponseRecOffset;
        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offsets of the
        /// fields after this point depend on the process bitness.
        /// </summary>
        public IntPtr PutMsgRecPtr;
        public IntPtr ResponseRecPtr;
        public Int64 OriginalMsgHandle;
        public Int64 NewMsgHandle;
        public Int32 Action;
        public Int32 PubLevel;

        /// <summary>
        /// Версия 1.
        /// </summary>
        private const Int32 MQPMO_VERSION_1 = 1;
        /// <summary>
        /// Опции по умолчанию.
        /// </summary>
        public const Int32 MQPMO_NONE = 0;
        /// <summary>
        /// Без синхроноизации
        /// </summary>
        public const Int32 MQPMO_NO_SYNCPOINT = 4;

        private const Int32 MQPMRF_NONE = 0;
        private const Int64 MQHM_NONE = 0;
        private const Int32 MQACTP_NEW = 0;

        /// <summary>
        /// Fields not named in the initializer (Context, the three destination counts, RecsPresent
        /// and both record offsets) keep the struct default of zero.
        /// </summary>
        public static MqPutMessageOptions makeDefault()
        {
            MqPutMessageOptions put_message_options = new MqPutMessageOptions
            {
                StrucId = Encoding.ASCII.GetBytes("PMO "),
                Version = MQPMO_VERSION_1,
                Options = MQPMO_NONE,
                Timeout = -1,
                ResolvedQName = "",
                ResolvedQMgrName = "",
                PutMsgRecFields = MQPMRF_NONE,
                PutMsgRecPtr = IntPtr.Zero,
                ResponseRecPtr = IntPtr.Zero,
                OriginalMsgHandle = MQHM_NONE,
                NewMsgHandle = MQHM_NONE,
                Action = MQACTP_NEW,
                PubLevel = 9
            };

            return put_message_options;
        }
    }
}
