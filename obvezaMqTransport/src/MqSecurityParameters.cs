/*
 * Defines the connection security parameters block, laid out sequentially with single-byte packing
 * for a native call. CreateDefault returns a block with the ASCII identifier "CSP ", version 1, no
 * authentication, zeroed reserved arrays and null pointers. SetAppAuthData then switches to user
 * id and password authentication by copying the pointer and length from each
 * MarshallableStringPointer. The struct holds only pointers, so the memory behind them has to stay
 * valid while the block is in use.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace obveza.MqTransport
{
    /// <summary>
    /// Security parameters. 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct MqSecurityParameters
    {
        public const int MQCSP_VERSION_1 = 1;

        public const int MQCSP_AUTH_NONE = 0;
        public const int MQCSP_AUTH_USER_ID_AND_PWD = 1;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private byte[] StrucId;

        public Int32 Version;
        public Int32 AuthenticationType;

        /// <summary>
        /// The reserved arrays are allocated in CreateDefault at their declared sizes, 4 and 8
        /// bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private byte[] Reserved1;

        public IntPtr CSPUserIdPtr;
        private Int32 CSPUserIdOffset;
        private Int32 CSPUserIdLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] Reserved2;

        public IntPtr CSPPasswordPtr;
        private Int32 CSPPasswordOffset;
        private Int32 CSPPasswordLength;

        /// <summary>
        /// Alias for IntPtr.Zero, used for the two pointers while no credentials are set.
        /// </summary>
        private readonly static IntPtr NULL = IntPtr.Zero;

        public static MqSecurityParameters CreateDefault()
        {
            MqSecurityParameters val = new MqSecurityParameters {
                StrucId = Encoding.ASCII.GetBytes("CSP "),
                Version = MQCSP_VERSION_1,
                AuthenticationType = MQCSP_AUTH_NONE,
                Reserved1 = new byte[4],
                CSPUserIdPtr = NULL,
                CSPUserIdOffset = 0,
                CSPUserIdLength = 0,
                Reserved2 = new byte[8],
                CSPPasswordPtr = NULL,
                CSPPasswordOffset = 0,
                CSPPasswordLength = 0
            };
            return val;
        }

        /// <summary>
        /// This mutates the struct in place, so calling it on a copy, such as a value returned from
        /// a property, leaves the original unchanged; the offsets remain 0.
        /// </summary>
        public void SetAppAuthData(MarshallableStringPointer login, MarshallableStringPointer password)
        {
            this.AuthenticationType = MqSecurityParameters.MQCSP_AUTH_USER_ID_AND_PWD;

            this.CSPUserIdPtr = login.Pointer;
            this.CSPUserIdLength = login.Length;

            this.CSPPasswordPtr = password.Pointer;
            this.CSPPasswordLength = password.Length;
        }
    }
}
