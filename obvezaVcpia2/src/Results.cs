using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
	/// <summary>
	/// Certificates found by VcertObject.FindCertificates, copied out of the native result.
	/// </summary>
	public class CertificateCollection
	{
		private readonly List<Certificate> _certs = new List<Certificate>();

		internal CertificateCollection(ref VcertInterop.find_result_t result)
		{
			int size = Marshal.SizeOf(typeof(VcertInterop.certificate_t));
			for (int i = 0; i < result.num; i++)
			{
				IntPtr item = (IntPtr)(result.certs.ToInt64() + i * size);
				_certs.Add(new Certificate((VcertInterop.certificate_t)Marshal.PtrToStructure(item, typeof(VcertInterop.certificate_t))));
			}
		}

		public int Count { get { return _certs.Count; } }

		public Certificate this[int index] { get { return _certs[index]; } }
	}

	/// <summary>
	/// The outcome for one signature: its status code and the signer's certificate.
	/// </summary>
	public class VerifyResult
	{
		internal VerifyResult(VcertInterop.sign_status_t status)
		{
			RawStatus = status.status;
			if (status.cert != IntPtr.Zero)
				SignerCertificate = new Certificate((VcertInterop.certificate_t)Marshal.PtrToStructure(status.cert, typeof(VcertInterop.certificate_t)));
		}

		public uint RawStatus { get; private set; }

		public Certificate SignerCertificate { get; private set; }

		/// <summary>
		/// The library's text for the status, preceded by the signer's subject.
		/// </summary>
		public string Description
		{
			get
			{
				string signer = SignerCertificate != null ? SignerCertificate.Subject + ": " : "";
				return signer + new VcertException(RawStatus).Message;
			}
		}
	}

	/// <summary>
	/// Results of VcertObject.VerifyMemory/VerifyFile, one per signature, copied out of the native
	/// result.
	/// </summary>
	public class VerifyResultCollection
	{
		private readonly List<VerifyResult> _results = new List<VerifyResult>();

		internal VerifyResultCollection(ref VcertInterop.verify_result_t result)
		{
			int size = Marshal.SizeOf(typeof(VcertInterop.sign_status_t));
			for (int i = 0; i < result.signNum; i++)
			{
				VcertInterop.sign_status_t status = new VcertInterop.sign_status_t();
				Marshal.PtrToStructure((IntPtr)(result.signs.ToInt64() + i * size), status);
				_results.Add(new VerifyResult(status));
			}
		}

		public int Count { get { return _results.Count; } }

		public VerifyResult this[int index] { get { return _results[index]; } }
	}
}
