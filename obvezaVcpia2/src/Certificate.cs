using System;
using System.Runtime.InteropServices;
using System.Text;

using obveza.Vcpia2.Interop;


namespace obveza.Vcpia2
{
	/// <summary>
	/// The Certificate class holds certificate information.
	/// </summary>
	public class Certificate
	{
		private uint					_fields;
		private string					_issuer;
		private string					_serialNumber;
		private string					_subject;
		private string					_algorithm;
		private DateTime				_notBefore;
		private DateTime				_notAfter;
		private KeyUsageExtension		_keyUsage;
		private DateTime				_notBeforePrivate;
		private DateTime				_notAfterPrivate;
		private AlternativeName			_issuerAltName;
		private AlternativeName			_subjectAltName;
		private string					_keyId;
		private PolicyCollection		_policies;
		private ExtendedKeyUsageCollection	_extKeyUsage;
		private ExtensionCollection		_extensions;
		private byte[]					_certEncoded;
		private byte[]					_certHash;

		/// <summary>
		/// Constructor for the Certificate class.
		/// </summary>
		public Certificate()
		{
			_fields = 0;
			_issuerAltName = new AlternativeName();
			_subjectAltName = new AlternativeName();
			_policies = new PolicyCollection();
			_extKeyUsage = new ExtendedKeyUsageCollection();
			_extensions = new ExtensionCollection();
		}

		/// <summary>
		/// Builds a managed copy from a native structure whose strings are already marshalled.
		/// Every array and buffer is copied, so the native memory may be freed once this returns.
		/// </summary>
		internal Certificate(VcertInterop.certificate_t cert):this()
		{
			if(cert.issuer != null)
				_issuer = cert.issuer.ToString();
			if(cert.serialNumber != null)
				_serialNumber = cert.serialNumber.ToString();
			if(cert.subject != null)
				_subject = cert.subject.ToString();
			if(cert.algorithm != null)
				_algorithm = cert.algorithm.ToString();
			_notBefore = VcertInterop.Time_T2DateTime(cert.notBefore);
			_notAfter = VcertInterop.Time_T2DateTime(cert.notAfter);
			_keyUsage = new KeyUsageExtension(cert.keyUsage);
			_notBeforePrivate = VcertInterop.Time_T2DateTime(cert.notBeforePrivate);
			_notAfterPrivate = VcertInterop.Time_T2DateTime(cert.notAfterPrivate);
			_issuerAltName = new AlternativeName(ref cert.issuerAltName);
			_subjectAltName = new AlternativeName(ref cert.subjectAltName);
			if(cert.keyId != null)
				_keyId = cert.keyId.ToString();
			if(cert.policyNum > 0)
			{
				IntPtr	item = cert.policies;
				for(int i = 0; i<cert.policyNum; i++)
				{
					VcertInterop.policy_t	thisItemStruct = 
						(VcertInterop.policy_t)Marshal.PtrToStructure(item, typeof(VcertInterop.policy_t));
					_policies.Add(new Policy(thisItemStruct));
					item = (IntPtr) ( item.ToInt64() + Marshal.SizeOf(typeof(VcertInterop.policy_t))) ;
				}
			}
			if(cert.extkeyusageNum > 0)
			{
				IntPtr	item = cert.extKeyUsage;
				for(int i = 0; i<cert.extkeyusageNum; i++)
				{
					VcertInterop.extkeyusage_t	thisItemStruct = 
						(VcertInterop.extkeyusage_t)Marshal.PtrToStructure(item, typeof(VcertInterop.extkeyusage_t));
					_extKeyUsage.Add(new ExtendedKeyUsage(thisItemStruct));
					item = (IntPtr) ( item.ToInt64() + Marshal.SizeOf(typeof(VcertInterop.extkeyusage_t)) );
				}
			}
			if(cert.extensionNum > 0)
			{
				IntPtr	item = cert.extensions;
				for(int i = 0; i<cert.extensionNum; i++)
				{
					VcertInterop.extension_t	thisItemStruct = 
						(VcertInterop.extension_t)Marshal.PtrToStructure(item, typeof(VcertInterop.extension_t));
					_extensions.Add(new Extension(thisItemStruct));
					item = (IntPtr) ( item.ToInt64() + Marshal.SizeOf(typeof(VcertInterop.extension_t)) ) ;
				}
			}
			// A positive length with a null data pointer still yields a zero-filled array of that
			// length.
			if(cert.certEncoded.len>0)
			{
				_certEncoded = new byte[cert.certEncoded.len];
				if(cert.certEncoded.data != IntPtr.Zero)
					Marshal.Copy(cert.certEncoded.data, _certEncoded, 0, cert.certEncoded.len);
			}
			if(cert.certHash.len>0)
			{
				_certHash = new byte[cert.certHash.len];
				if(cert.certHash.data != IntPtr.Zero)
					Marshal.Copy(cert.certHash.data, _certHash, 0, cert.certHash.len);
			}
			// Taken last, so the native presence bits, including the two flag bits, overwrite the
			// bits the setters would have added.
			_fields = cert.fields;
		}

		/// <summary>
		/// Pointer-based variant. Strings are read as ANSI.
		/// </summary>
		internal Certificate(VcertInterop.certificate_tt cert):this()
		{
			if(IntPtr.Zero != cert.issuer)
				_issuer = Marshal.PtrToStringAnsi(cert.issuer);
			if(IntPtr.Zero != cert.serialNumber)
				_serialNumber = Marshal.PtrToStringAnsi(cert.serialNumber);
			if(IntPtr.Zero != cert.subject)
				_subject = Marshal.PtrToStringAnsi(cert.subject);
			if(IntPtr.Zero != cert.algorithm)
				_algorithm = Marshal.PtrToStringAnsi(cert.algorithm);
			_notBefore = VcertInterop.Time_T2DateTime(cert.notBefore);
			_notAfter = VcertInterop.Time_T2DateTime(cert.notAfter);
			_keyUsage = new KeyUsageExtension(cert.keyUsage);
			_notBeforePrivate = VcertInterop.Time_T2DateTime(cert.notBeforePrivate);
			_notAfterPrivate = VcertInterop.Time_T2DateTime(cert.notAfterPrivate);
			_issuerAltName = new AlternativeName(ref cert.issuerAltName);
			_subjectAltName = new AlternativeName(ref cert.subjectAltName);
			if(IntPtr.Zero != cert.keyId)
				_keyId = Marshal.PtrToStringAnsi(cert.keyId);
			if(cert.policyNum > 0)
			{
				IntPtr	item = cert.policies;
				for(int i = 0; i<cert.policyNum; i++)
				{
					VcertInterop.policy_t	thisItemStruct = 
						(VcertInterop.policy_t)Marshal.PtrToStructure(item, typeof(VcertInterop.policy_t));
					_policies.Add(new Policy(thisItemStruct));
					item = (IntPtr) ( item.ToInt64() + Marshal.SizeOf(thisItemStruct) ) ;
				}
			}
			if(cert.extkeyusageNum > 0)
			{
				IntPtr	item = cert.extKeyUsage;
				for(int i = 0; i<cert.extkeyusageNum; i++)
				{
					VcertInterop.extkeyusage_t	thisItemStruct = 
						(VcertInterop.extkeyusage_t)Marshal.PtrToStructure(item, typeof(VcertInterop.extkeyusage_t));
					_extKeyUsage.Add(new ExtendedKeyUsage(thisItemStruct));
					item = (IntPtr) ( item.ToInt64() + Marshal.SizeOf(typeof(VcertInterop.extkeyusage_t)) ) ;
				}
			}
			if(cert.extensionNum > 0)
			{
				IntPtr	item = cert.extensions;
				for(int i = 0; i<cert.extensionNum; i++)
				{
					VcertInterop.extension_t	thisItemStruct = 
						(VcertInterop.extension_t)Marshal.PtrToStructure(item, typeof(VcertInterop.extension_t));
					_extensions.Add(new Extension(thisItemStruct));
					item = (IntPtr) ( item.ToInt64() + Marshal.SizeOf(typeof(VcertInterop.extension_t)) ) ;
				}
			}
			if(cert.certEncoded.len>0)
			{
				_certEncoded = new byte[cert.certEncoded.len];
				if(cert.certEncoded.data != IntPtr.Zero)
					Marshal.Copy(cert.certEncoded.data, _certEncoded, 0, cert.certEncoded.len);
			}
			if(cert.certHash.len>0)
			{
				_certHash = new byte[cert.certHash.len];
				if(cert.certHash.data != IntPtr.Zero)
					Marshal.Copy(cert.certHash.data, _certHash, 0, cert.certHash.len);
			}
			_fields = cert.fields;
		}

		/// <summary>
		/// Rebuilds the presence mask from content alone, so a field that was set and then emptied
		/// is not reported. Only the two top flag bits, 0x40000000 and 0x80000000, are carried over
		/// from _fields. For example, a non-empty subject with a NotAfter date gives 0x4 | 0x40 =
		/// 0x44.
		/// </summary>
		internal uint _CalculateFields()
		{
			uint	fields = 0;
			if(_issuer!=null && _issuer.Length>0)
				fields|= 0x2u;
			if(_serialNumber!=null && _serialNumber.Length>0)
				fields|= 0x1u;
			if(_subject!=null && _subject.Length>0)
				fields|= 0x4u;
			if(_notBefore!=DateTime.MinValue)
				fields|= 0x20u;
			if(_notAfter!=DateTime.MinValue)
				fields|= 0x40u;
			if(_keyUsage != null && _keyUsage.Value != 0)
				fields|= 0x80u;
			if(_issuerAltName != null && _issuerAltName._IsSpecified())
				fields|= 0x100u;
			if(_subjectAltName != null && _subjectAltName._IsSpecified())
				fields|= 0x200u;
			if(_notBeforePrivate!=DateTime.MinValue)
				fields|= 0x2000u;
			if(_notAfterPrivate!=DateTime.MinValue)
				fields|= 0x4000u;
			if(_keyId!=null && _keyId.Length>0)
				fields|= 0x8000u;
			if(_algorithm!=null && _algorithm.Length>0)
				fields|= 0x40000u;
			if(_extKeyUsage != null && _extKeyUsage.Count>0)
				fields|= 0x400u;
			if(_policies != null && _policies.Count>0)
				fields|= 0x800u;
			if(_extensions != null && _extensions.Count>0)
				fields|= 0x1000u;
			if(_certEncoded != null && _certEncoded.Length!=0)
				fields|= 0x10000u;
			if(_certHash != null && _certHash.Length!=0)
				fields|= 0x20000u;
			if((_fields & 0x40000000u) != 0)
				fields|= 0x40000000u;
			if((_fields & 0x80000000u) != 0)
				fields|= 0x80000000u;
			return fields;
		}

		/// <summary>
		/// Allocates unmanaged memory for the encoded bytes, the hash and the collection arrays.
		/// The caller must pass the same structure to _Free afterwards.
		/// </summary>
		internal bool _Fill(ref VcertInterop.certificate_t cert)
		{
			cert.fields = _CalculateFields();
			cert.issuer = _issuer;
			cert.serialNumber = _serialNumber;
			cert.subject = _subject;
			cert.algorithm = _algorithm;
			// Unset dates, meaning DateTime.MinValue, are left as the target already holds them.
			if(_notBefore!=DateTime.MinValue)
				cert.notBefore = VcertInterop.DateTime2Time_T(_notBefore);
			if(_notAfter!=DateTime.MinValue)
				cert.notAfter = VcertInterop.DateTime2Time_T(_notAfter);
			cert.keyUsage = (_keyUsage == null) ? 0 : _keyUsage._Get();
			if(_notBeforePrivate!=DateTime.MinValue)
				cert.notBeforePrivate = VcertInterop.DateTime2Time_T(_notBeforePrivate);
			if(_notAfterPrivate!=DateTime.MinValue)
				cert.notAfterPrivate = VcertInterop.DateTime2Time_T(_notAfterPrivate);
			_issuerAltName._Fill(ref cert.issuerAltName);
			_subjectAltName._Fill(ref cert.subjectAltName);
			cert.keyId = _keyId;
			cert.policyNum = _policies.Count;
			cert.policies = _policies._Get();
			cert.extensionNum = _extensions.Count;
			cert.extensions = _extensions._Get();
			cert.extkeyusageNum = _extKeyUsage.Count;
			cert.extKeyUsage = _extKeyUsage._Get();
			if(_certEncoded != null && _certEncoded.Length!=0)
			{
				cert.certEncoded.len = _certEncoded.Length;
				cert.certEncoded.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(_certEncoded.Length);
				System.Runtime.InteropServices.Marshal.Copy(_certEncoded, 0, cert.certEncoded.data, _certEncoded.Length);
			}
			else
			{
				cert.certEncoded.len = 0;
				cert.certEncoded.data = IntPtr.Zero;
			}
			if(_certHash != null && _certHash.Length!=0)
			{
				cert.certHash.len = _certHash.Length;
				cert.certHash.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(_certHash.Length);
				System.Runtime.InteropServices.Marshal.Copy(_certHash, 0, cert.certHash.data, _certHash.Length);
			}
			else
			{
				cert.certHash.len = 0;
				cert.certHash.data = IntPtr.Zero;
			}
			return true;
		}

		internal static void _Free(ref VcertInterop.certificate_t cert)
		{
			// Zeroes each pointer and count after freeing, so a second call does nothing for these
			// buffers.
			if(cert.certEncoded.data != IntPtr.Zero)
        		System.Runtime.InteropServices.Marshal.FreeHGlobal(cert.certEncoded.data);
			cert.certEncoded.data = IntPtr.Zero;
			cert.certEncoded.len = 0;
			if(cert.certHash.data != IntPtr.Zero)
        		System.Runtime.InteropServices.Marshal.FreeHGlobal(cert.certHash.data);
			cert.certHash.data = IntPtr.Zero;
			cert.certHash.len = 0;
			PolicyCollection._Free(cert.policyNum, cert.policies);
			cert.policyNum = 0;
			cert.policies = IntPtr.Zero;
			ExtendedKeyUsageCollection._Free(cert.extkeyusageNum, cert.extKeyUsage);
			cert.extkeyusageNum = 0;
			cert.extKeyUsage = IntPtr.Zero;
			ExtensionCollection._Free(cert.extensionNum, cert.extensions);
			cert.extensionNum = 0;
			cert.extensions = IntPtr.Zero;
		}

		/// <summary>
		/// Gets or sets the issuer.
		/// </summary>
		/// <value>The issuer.</value>
		public string Issuer
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("Issuer"); 
				_issuer=value; 
				_fields|=0x2u;
			}
			get	{ return _issuer; }
		}

		/// <summary>
		/// Gets or sets the serial number.
		/// </summary>
		/// <value>The serial number.</value>
		public string SerialNumber
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("SerialNumber"); 
				_serialNumber=value;
				_fields|=0x1u;
			}
			get	{ return _serialNumber; }
		}

		/// <summary>
		/// Gets or sets the certificate subject.
		/// </summary>
		/// <value>The subject.</value>
		public string Subject
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("Subject"); 
				_subject=value;
				_fields|=0x4u;
			}
			get	{ return _subject; }
		}
		
		/// <summary>
		/// Gets or sets the certificate signature algorithm.
		/// </summary>
		/// <value>The algorithm.</value>
		public string Algorithm
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("Algorithm"); 
				_algorithm=value;
				_fields|=0x40000u;
			}
			get	{ return _algorithm; }
		}
		
		/// <summary>
		/// Gets or sets the date the certificate is valid from.
		/// </summary>
		/// <value>The date the certificate is valid from.</value>
		public DateTime NotBefore
		{
			set	
			{
				if (value<DateTime.MinValue || value > DateTime.MaxValue) 
					throw new System.ArgumentNullException("NotBefore"); 
				_notBefore=value;
				_fields|=0x20u;
			}
			get	{ return _notBefore; }
		}

		/// <summary>
		/// Gets or sets the date the certificate is valid to.
		/// </summary>
		/// <value>The date the certificate is valid to.</value>
		public DateTime NotAfter
		{
			set	
			{
				if (value<DateTime.MinValue || value > DateTime.MaxValue) 
					throw new System.ArgumentNullException("NotAfter"); 
				_notAfter=value;
				_fields|=0x40u;
			}
			get	{ return _notAfter; }
		}

		/// <summary>
		/// Gets or sets the certificate key usage.
		/// </summary>
		/// <value>The key usage.</value>
		public KeyUsageExtension KeyUsage
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("KeyUsage"); 
				_keyUsage=value;
				_fields|=0x80u;
			}
			// Creates an empty usage with value 0 on first read. That value does not set the 0x80
			// bit in _CalculateFields.
			get
			{
				if(_keyUsage==null)
					_keyUsage = new KeyUsageExtension(0);
				return _keyUsage;
			}
		}
		
		/// <summary>
		/// Gets or sets the date the certificate is valid from as embedded into the certificate.
		/// </summary>
		/// <value>The date the certificate is valid from as embedded into the certificate.</value>
		public DateTime NotBeforePrivate
		{
			set	
			{	
				if (value<DateTime.MinValue || value > DateTime.MaxValue) 
					throw new System.ArgumentNullException("NotBeforePrivate"); 
				_notBeforePrivate=value;
				_fields|=0x2000u;
			}
			get	{ return _notBeforePrivate; }
		}

		/// <summary>
		/// Gets or sets the date the certificate is valid to as embedded into the certificate.
		/// </summary>
		/// <value>The date the certificate is valid to as embedded into the certificate.</value>
		public DateTime NotAfterPrivate
		{
			set	
			{
				if (value<DateTime.MinValue || value > DateTime.MaxValue) 
					throw new System.ArgumentNullException("NotAfterPrivate");
				_notAfterPrivate=value;
				_fields|=0x4000u;
			}
			get	{ return _notAfterPrivate; }
		}

		/// <summary>
		/// Gets or sets the alternative name of the certificate issuer.
		/// </summary>
		/// <value>The alternative name of the certificate issuer.</value>
		public AlternativeName IssuerAlternativeName
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("IssuerAlternativeName"); 
				_issuerAltName=value;
				_fields |= 0x100u;
			}
			get	{ return _issuerAltName; }
		}

		/// <summary>
		/// Gets or sets the alternative name of the certificate subject.
		/// </summary>
		/// <value>The alternative name of the certificate subject.</value>
		public AlternativeName SubjectAlternativeName
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("SubjectAlternativeName");
				_subjectAltName=value;
				_fields |= 0x200u;
			}
			get	{ return _subjectAltName; }
		}

		/// <summary>
		/// Gets or sets the key Identifier.
		/// </summary>
		/// <value>The key identifier.</value>
		public string KeyIdentifier
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("KeyIdentifier");
				_keyId=value;
				_fields |= 0x8000u;
			}
			get	{ return _keyId; }
		}

		/// <summary>
		/// Gets or sets the collection of policies.
		/// </summary>
		/// <value>The collection of policies.</value>
		public PolicyCollection Policies
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("Policies"); _policies=value;
				_fields |= 0x800u;
			}
			get	{ return _policies; }
		}

		/// <summary>
		/// Gets or sets the collection of extended key usage.
		/// </summary>
		/// <value>The collection of extended key usage.</value>
		public ExtendedKeyUsageCollection ExtendedKeyUsage
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("ExtendedKeyUsage"); _extKeyUsage=value;
				_fields |= 0x400u;
			}
			get	{ return _extKeyUsage; }
		}

		/// <summary>
		/// Gets or sets the collection of extensions.
		/// </summary>
		/// <value>The collection of extensions.</value>
		public ExtensionCollection Extensions
		{
			set	
			{	
				if (value==null) 
					throw new System.ArgumentNullException("Extensions");
				_extensions=value;
				_fields |= 0x1000u;
			}
			get	{ return _extensions; }
		}

		/// <summary>
		/// Gets or sets the encoded certice.
		/// </summary>
		/// <value>The encoded certificate.</value>
		public byte[] EncodedCertificate
		{
			set	
			{
				if(value==null) 
					throw new System.ArgumentNullException("EncodedCertificate");
				// The array is cloned on the way in and on the way out, so callers can never
				// change the stored bytes.
				_certEncoded = (byte[])value.Clone();
				_fields |= 0x10000u;
			}
			get	
			{
				if(_certEncoded==null)
					return null;
				return (byte[]) _certEncoded.Clone(); 
			}
		}

		/// <summary>
		/// Gets or sets the certificate hash.
		/// </summary>
		/// <value>The certificate hash.</value>
		public byte[] CertificateHash
		{
			set	
			{
				if (value==null) 
					throw new System.ArgumentNullException("CertificateHash");
				// Same copy-in and copy-out rule as EncodedCertificate.
				_certHash = (byte[])value.Clone();
				_fields |= 0x20000u;
			}
			get
			{
				if(_certHash==null)
					return null;
				return (byte[]) _certHash.Clone();
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the certificate subject 
		/// is has qualified subject.
		/// </summary>
		/// <value><c>true</c> if qualified subject; otherwise, <c>false</c>.</value>
		public bool QualifiedSubject
		{
			// Bit 0x40000000 is a flag rather than a content field. It survives _CalculateFields
			// unchanged.
			set	
			{
				if(value)
					_fields |= 0x40000000u;
				else
					_fields &= ~0x40000000u;
			}
			get	
			{
				return (_fields & 0x40000000u) != 0;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the certificate key 
		/// algorithm are to be handle by OID and not name.
		/// </summary>
		/// <value><c>true</c> if algorithm as oid; otherwise, <c>false</c>.</value>
		public bool AlgorithmAsOid
		{
			// Bit 0x80000000 follows the same carry-over rule as QualifiedSubject.
			set	
			{
				if(value)
					_fields |= 0x80000000u;
				else
					_fields &= ~0x80000000u;
			}
			get	
			{
				return (_fields & 0x80000000u) != 0;
			}
		}
		
		/// <summary>
		/// Determines if the certificate time is valid right now.
		/// </summary>
		/// <returns><c>true</c> if the certificate time is valid right now; otherwise, <c>false</c>.</returns>
		public bool IsTimeValid
		{
			get	
			{
				// Compares against UTC now, so the stored dates are expected in UTC.
				return WasTimeValid(DateTime.UtcNow);
			}
		}

		/// <summary>
		/// Checks if the cerificate time was valid at some specific instant.
		/// </summary>
		/// <param name="instant">The instant.</param>
		/// <returns><c>true</c> if the instant is greater that the field NotBefore and less that the field NotAfter.</returns>
		public bool WasTimeValid(DateTime instant)
		{
			// The window is open at NotBefore and closed at NotAfter: an instant equal to
			// NotBefore is rejected, while one equal to NotAfter is accepted. With both dates
			// unset (MinValue), every instant fails.
			return instant > NotBefore && instant <= NotAfter;
		}

		/// <summary>
		/// Determines if the embedded certificate time is valid right now.
		/// </summary>
		/// <returns><c>true</c> if if the embedded certificate time is valid right now; otherwise, <c>false</c>.</returns>
		public bool IsTimeValidPrivate
		{
			get	
			{
				return WasTimeValidPrivate(DateTime.UtcNow);
			}
		}

		/// <summary>
		/// Checks if the embedded cerificate time was valid at some specific instant.
		/// </summary>
		/// <param name="instant">The instant.</param>
		/// <returns><c>true</c> the instant is greater that the field NotBeforePrivate and less that the field NotAfterPrivate.</returns>
		public bool WasTimeValidPrivate(DateTime instant)
		{
			// Same bounds rule as WasTimeValid, applied to the embedded dates.
			return instant > NotBeforePrivate && instant <= NotAfterPrivate;
		}

		/// <summary>
		/// Get a string representation of the certificate.
		/// </summary>
		/// <returns>A string containing information about subject, issuer and serial number.</returns>
		public override string ToString()
		{
			// Null fields print as empty text after their labels.
			StringBuilder	sb = new StringBuilder();
			sb.AppendFormat("Subject: {0}{1}", _subject, System.Environment.NewLine);
			sb.AppendFormat("Issuer: {0}{1}", _issuer, System.Environment.NewLine);
			sb.AppendFormat("Serial: {0}{1}", _serialNumber, System.Environment.NewLine);
			return sb.ToString();
		}
	}
}
