using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
	/// <summary>
	/// Signing settings that _Fill converts into a native sign_param_t.
	/// </summary>
	public class SignParameters
	{
		public SignParameters()
		{
			// Same defaults as VerifyParameters: Pkcs7 on, Detached off.
			Pkcs7 = true;
			Detached = false;
		}

		public bool Pkcs7 { get; set; }

		public bool Detached { get; set; }

		internal bool _Fill(ref VcertInterop.sign_param_t param)
		{
			param.flag = 0;
			if (Pkcs7)
				param.flag |= VcertInterop.FLAG_PKCS7;
			if (Detached)
				param.flag |= VcertInterop.FLAG_DETACHED;
			param.mycert = IntPtr.Zero;
			return true;
		}

		internal static void _Free(ref VcertInterop.sign_param_t param)
		{
			CertificateId._Free(param.mycert);
			param.mycert = IntPtr.Zero;
		}
	}

	/// <summary>
	/// Certificate search settings: the flags and a template whose filled fields must match.
	/// </summary>
	public class FindParameters
	{
		[FlagsAttribute]
		public enum FindFlags : int
		{
			NoFlag = 0,
			/// <summary>Only certificates with a private key (FLAG_FIND_MY).</summary>
			PrivateKey = 1,
			/// <summary>Only certificates valid now; without it the search sends FLAG_FIND_NOTIMECHECK.</summary>
			ValidTime = 2
		}

		private readonly Certificate _template = new Certificate();

		public FindFlags Flags { get; set; }

		public Certificate Template
		{
			get { return _template; }
		}

		internal bool _Fill(ref VcertInterop.find_param_t param)
		{
			param.flag = 0;
			if ((Flags & FindFlags.PrivateKey) != 0)
				param.flag |= VcertInterop.FLAG_FIND_MY;
			if ((Flags & FindFlags.ValidTime) == 0)
				param.flag |= VcertInterop.FLAG_FIND_NOTIMECHECK;
			param.mycert = IntPtr.Zero;
			_template._Fill(ref param.certTemplate);
			param.info = (uint)VcertInterop.FIELD_ALL;
			return true;
		}

		internal static void _Free(ref VcertInterop.find_param_t param)
		{
			Certificate._Free(ref param.certTemplate);
		}
	}

	/// <summary>
	/// CMS encryption settings: the flags and the recipients' certificates (or templates that
	/// identify them).
	/// </summary>
	public class CmsEncryptParameters
	{
		/// <summary>
		/// The library's values for these are not known; they use bits that no FLAG_CMS_ENCRYPT_
		/// constant takes.
		/// </summary>
		[FlagsAttribute]
		public enum CmsEncryptFlags : uint
		{
			NoFlag = 0,
			Timestamp = 1,
			Timestamper = 2
		}

		private readonly List<Certificate> _receivers = new List<Certificate>();

		public CmsEncryptFlags Flags { get; set; }

		public void AddReceiver(Certificate receiver)
		{
			if (receiver == null)
				throw new ArgumentNullException("receiver");
			_receivers.Add(receiver);
		}

		internal bool _Fill(ref VcertInterop.encrypt_param_t param)
		{
			param.flag = (uint)Flags;
			param.mycert = IntPtr.Zero;
			param.receiverNum = _receivers.Count;
			param.receivers = IntPtr.Zero;
			if (_receivers.Count == 0)
				return true;
			int size = Marshal.SizeOf(typeof(VcertInterop.certificate_t));
			param.receivers = Marshal.AllocHGlobal(size * _receivers.Count);
			for (int i = 0; i < _receivers.Count; i++)
			{
				VcertInterop.certificate_t cert = new VcertInterop.certificate_t();
				_receivers[i]._Fill(ref cert);
				Marshal.StructureToPtr(cert, (IntPtr)(param.receivers.ToInt64() + i * size), false);
			}
			return true;
		}

		internal static void _Free(ref VcertInterop.encrypt_param_t param)
		{
			if (param.receivers != IntPtr.Zero)
			{
				int size = Marshal.SizeOf(typeof(VcertInterop.certificate_t));
				for (int i = 0; i < param.receiverNum; i++)
				{
					IntPtr item = (IntPtr)(param.receivers.ToInt64() + i * size);
					VcertInterop.certificate_t cert = (VcertInterop.certificate_t)Marshal.PtrToStructure(item, typeof(VcertInterop.certificate_t));
					Certificate._Free(ref cert);
					Marshal.DestroyStructure(item, typeof(VcertInterop.certificate_t));
				}
				Marshal.FreeHGlobal(param.receivers);
			}
			param.receivers = IntPtr.Zero;
			param.receiverNum = 0;
			CertificateId._Free(param.mycert);
			param.mycert = IntPtr.Zero;
		}
	}

	/// <summary>
	/// CMS decryption settings; the library picks the own certificate that the message names.
	/// </summary>
	public class CmsDecryptParameters
	{
		internal bool _Fill(out VcertInterop.decrypt_param_t param)
		{
			param.flag = 0;
			param.mycert = IntPtr.Zero;
			param.info = 0;
			return true;
		}

		internal static void _Free(ref VcertInterop.decrypt_param_t param)
		{
			CertificateId._Free(param.mycert);
			param.mycert = IntPtr.Zero;
		}
	}

	/// <summary>
	/// State of a streamed hash: the algorithm OID and the library's handle (zero before the first
	/// chunk and after the last). Fields, because they are passed to the library by reference.
	/// </summary>
	public class StreamHashCtx
	{
		internal IntPtr ctx;
		internal string algorithm;

		public StreamHashCtx(string algorithm)
		{
			this.algorithm = algorithm;
			ctx = IntPtr.Zero;
		}
	}
}
