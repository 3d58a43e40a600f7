/*
 * Wraps native VCERT calls on the shared _contextHandle to parse, verify, sign, Base64-convert,
 * store and display certificates, CRLs and related data. Most methods follow the same path. They
 * call checkInitialized, reject null or empty input, and copy managed bytes into an unmanaged
 * mem_blk_t, either by hand or through MarshalToMemBlk. They then call the native function, throw
 * VcertException on a nonzero result, and copy any output back into managed objects. Memory
 * allocated here with AllocHGlobal is released with FreeHGlobal in finally blocks, while output
 * the library fills in is released with VCERT_FreeMem, VCERT_FreeCert, VCERT_FreeCrl or
 * VCERT_FreeAltnameEx. Match, ToBase64 and FromBase64 do not use the context handle and skip
 * checkInitialized.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using obveza.Vcpia2.Interop;
using static obveza.Vcpia2.Interop.VcertInterop;
using HRESULT = System.UInt32;
using PVCERT_CERTGROUP = System.IntPtr;
using PVCERT_CERT = System.IntPtr;
using PVCERT_CRL = System.IntPtr;
using PVOID = System.IntPtr;
using PBYTE = System.IntPtr;
using HWND = System.IntPtr;
using Microsoft.Win32;
using static obveza.Vcpia2.VcertObject;

namespace obveza.Vcpia2
{
	/// <summary>
	/// obveza VCERT
	/// </summary>
	public partial class VcertObject
	{
		#region 내부 호출 메서드
        /// <summary>
        /// 인증서를 파싱한다.
        /// </summary>
        /// <param name="Encoded">인증서</param>
        /// <returns>인증서 파싱 정보</returns>
        public Certificate ParseCertificate(byte[] Encoded)
        {
			// Fails before anything is allocated if the context is not initialized.
			checkInitialized ();

			if (Encoded == null || Encoded.Length == 0)
			{
				throw new ArgumentNullException("Encoded");
			}

			mem_blk_t Data = new mem_blk_t ();
			// The certificate_t block is allocated before the try, so the finally can release it
			// whether parsing succeeds or throws; the native parser writes its result into this
			// block.
			IntPtr certificate = Marshal.AllocHGlobal (Marshal.SizeOf (typeof (
				certificate_t)));

			uint result = 0;

			try
			{
				// MarshalToMemBlk copies Encoded into unmanaged memory referenced by Data.data,
				// which the finally releases with FreeHGlobal.
				MarshalToMemBlk (ref Encoded, ref Data);

                // The 0x7FFFFu argument is passed to the parser unchanged; result is also read in
                // the finally to decide whether the block's native contents need VCERT_FreeCert.
                result = VCERT_ParseCert(_contextHandle, ref Data,
				             0x7FFFFu, certificate);

				if (result != 0)
				{
					throw new VcertException (result);
				}

                // The managed Certificate is built from a structure copy here, before the finally
                // calls VCERT_FreeCert on the native block.
                return new Certificate ((certificate_t)Marshal.PtrToStructure (
					certificate, typeof (certificate_t)));
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}

				if (result == 0)
				{
                    // Native contents attached by the parser are released only when result is 0;
                    // otherwise the block is only freed.
                    VCERT_FreeCert(_contextHandle, certificate);
				}
    			
				// The block is released with FreeHGlobal last, after VCERT_FreeCert has finished
				// with it.
				Marshal.FreeHGlobal (certificate);
			}
        }

        /// <summary>
        /// CRL를 파싱한다.
        /// </summary>
        /// <param name="Encoded">CRL</param>
        /// <returns>파싱하된 CRL 정보</returns>
        public CRL ParseCrl(byte[] Encoded)
        {
            checkInitialized();
            if (Encoded == null || Encoded.Length == 0)
            {
                throw new ArgumentNullException("Encoded");
            }

            mem_blk_t Data = new mem_blk_t();
            VcertInterop.crl_t _Crl = new VcertInterop.crl_t();
            // The size comes from a zeroed crl_t instance, and that same instance later tells the
            // finally whether VCERT_FreeCrl is needed.
            IntPtr Crl = Marshal.AllocHGlobal(Marshal.SizeOf(_Crl));

            try
            {
                // Encoded is copied by hand instead of through MarshalToMemBlk; Data.data is freed
                // in the finally.
                Data.len = Encoded.Length;
                Data.data = Marshal.AllocHGlobal(Encoded.Length);
                Marshal.Copy(Encoded, 0, Data.data, Encoded.Length);

                // The 0x7Fu argument is passed unchanged; the parsed CRL is written into the
                // unmanaged Crl block.
                uint result = VCERT_ParseCrl(_contextHandle, ref Data, 0x7Fu, Crl);

                if (result != 0)
                {
                    throw new VcertException(result);
                }

                // Only this line overwrites _Crl, so it can hold parsed data only after a zero
                // result.
                _Crl = (VcertInterop.crl_t)Marshal.PtrToStructure(Crl, typeof(VcertInterop.crl_t));
                return new CRL(_Crl);
            }
            finally
            {
                if (Data.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Data.data);
                }
                // VCERT_FreeCrl runs only when the copied structure has nonzero fields; a failed
                // parse leaves _Crl zeroed and skips it, and the block is then just freed.
                if (_Crl.fields != 0)
                {
                    VCERT_FreeCrl(_contextHandle, Crl);
                }
                Marshal.FreeHGlobal(Crl);
            }
        }
        #endregion

        #region Interop 메서드
		/// <summary>
		/// 인증서 스토어를 생성한다.
		/// </summary>
		/// <param name="certs">인증서 모음</param>
		/// <param name="crls">인증서폐기목록 모음</param>
		/// <param name="psestore">스토어 ID</param>
		/// <param name="localstore">스토어 PIN</param>
		/// <param name="flag">예약 기능, 0만 지원됨</param>
        public void CreateCertificateStore(memblockCollection certs, memblockCollection crls,
                                                string psestore, string localstore, uint flag)
        {
             // Both collections need at least one entry; an empty certs or crls is rejected with
             // ArgumentNullException, the same as null.
             if (certs == null || certs.Count == 0)
            {
                throw new ArgumentNullException("certs");
            }
            if (crls == null || crls.Count == 0)
            {
                throw new ArgumentNullException("crls");
            }
            if (psestore == null)
            {
                throw new ArgumentNullException("psestore");
            }
            if (localstore == null)
            {
                throw new ArgumentNullException("localstore");
            }
            // Any flag other than 0 is rejected before native memory is touched.
            if (flag != 0)
            {
                throw new ArgumentException("flag");
            }

            // Both pointers start at IntPtr.Zero and are handed to _Free in the finally whether or
            // not filling and the native call succeed.
            IntPtr cetificates = IntPtr.Zero;
            IntPtr certificateRevocationLists = IntPtr.Zero;

            try
            {
                // _Fill turns each collection into native memory referenced by the pointer passed
                // by reference.
                certs._Fill(ref cetificates);
                crls._Fill(ref certificateRevocationLists);

                // Each filled pointer is passed together with its collection's Cnt value.
                uint result = VCERT_CreateCertificateStore(_contextHandle, cetificates, certs.Cnt,
                        certificateRevocationLists, crls.Cnt, psestore, localstore, flag);

                if (result != 0)
                {
                    throw new VcertException(result);
                }
            }
            finally
            {
                certs._Free(ref cetificates);
                crls._Free(ref certificateRevocationLists);
            }
        }

		/// <summary>
		/// 선행실증에 사용할 XML 데이터를 생성한다.
		/// </summary>
		/// <param name="flag">XML 기능의 선행실증 모드</param>
		/// <param name="certTmpl">인증서 템플릿</param>
		/// <param name="xmlRequest">선행실증을 위한 XML 데이터</param>
		public void CreateXmlRequest(XmlRequestFlags flag, Certificate certTmpl,
			out byte[] xmlRequest)
		{
			checkInitialized ();

			if (certTmpl == null)
			{
				throw new ArgumentNullException("certTmpl");
			}

			certificate_t certificate = new certificate_t ();
			mem_blk_t xmlData = new mem_blk_t ();

			// The template is copied into a local certificate_t that the native call receives by
			// reference.
			certTmpl._Fill (ref certificate);

			// The enum flag is passed as its uint value; the library fills xmlData.
			uint result = VCERT_CreateXmlRequest(_contextHandle, (uint)flag, ref certificate, ref xmlData);

			if (result != 0)
			{
				throw new VcertException (result);
			}

			// The XML bytes are copied into a managed array before the library buffer is released
			// with VCERT_FreeMem.
			xmlRequest = new byte[xmlData.len];
			Marshal.Copy (xmlData.data, xmlRequest, 0, xmlData.len);

			if (xmlData.data != IntPtr.Zero)
			{
				VCERT_FreeMem(_contextHandle, xmlData.data);
			}
		}

		/// <summary>
		/// 내부 스토어에 등록된 인증서를 Windows 인증서 스토어에 등록한다.
		/// </summary>
		/// <param name="flag">Windows 인증서 스토어 구분</param>
		public void ExportToSystemStore(ExportToStoreFlags flag)
		{
			checkInitialized();

			// The enum value selects the Windows store and is passed as uint; any nonzero result
			// throws.
			uint result = VCERT_ExportToSystemStore(_contextHandle, (uint)flag);

			if (result != 0)
			{
				throw new VcertException (result);
			}
		}

		/// <summary>
		/// 주체나 발급자 대체 이름을 파싱한다.
		/// </summary>
		/// <param name="Encoded">대체 이름</param>
		/// <returns>대체 이름 파싱 정보</returns>
		public AltNameEx ParseAltnameEx(byte[] Encoded)
		{
			checkInitialized();

			if (Encoded == null || Encoded.Length == 0)
			{
				throw new ArgumentNullException("Encoded");
			}

			mem_blk_t Data = new mem_blk_t();
			altname_ex_t Altname = new altname_ex_t();
			bool parsed = false;

			try
			{
				Data.len = Encoded.Length;
				Data.data = Marshal.AllocHGlobal(Encoded.Length);
				Marshal.Copy(Encoded, 0, Data.data, Encoded.Length);

				// Altname comes back as an out value, not through an allocated block, but its
				// native contents still need VCERT_FreeAltnameEx.
				uint result = VCERT_ParseAltnameEx(_contextHandle, ref Data, out Altname);

				if (result != 0)
				{
					throw new VcertException (result);
				}

				parsed = true;

				// AltNameEx is constructed before the finally frees the native contents of
				// Altname.
				return new AltNameEx(Altname);
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}

				// VCERT_FreeAltnameEx is called only after a successful parse. An all-default
				// structure, as left by a failed call, is never passed to it.
				if (parsed)
				{
					VCERT_FreeAltnameEx(_contextHandle, ref Altname);
				}
			}
		}

		/// <summary>
		/// 기본 제약사항을 파싱한다.
		/// </summary>
		/// <param name="Encoded">기본 제약사항</param>
		/// <returns>기본 제약사항 파싱 정보</returns>
		public BasicConstraintsEx ParseBasicConstraintsEx(byte[] Encoded)
		{
			checkInitialized();

			if (Encoded == null || Encoded.Length == 0)
			{
				throw new ArgumentNullException("Encoded");
			}

			mem_blk_t Data = new mem_blk_t();
			basic_constraints_ex_t Constraints = new basic_constraints_ex_t();

			try
			{
				Data.len = Encoded.Length;
				Data.data = Marshal.AllocHGlobal(Encoded.Length);
				Marshal.Copy(Encoded, 0, Data.data, Encoded.Length);

				// Constraints comes back as an out value; only the input copy in Data is released
				// afterwards.
				uint result = VCERT_ParseBasicConstraintsEx(_contextHandle, ref Data, out Constraints);

				if (result != 0)
				{
					throw new VcertException (result);
				}

				return new BasicConstraintsEx(Constraints);
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}
			}
		}

		/// <summary>
		/// 키 식별자를 파싱한다.
		/// </summary>
		/// <param name="Ikid">키 식별자</param>
		/// <returns>키 식별자 파싱 정보</returns>
		public byte[] ParseKeyIdentifierEx(byte[] Ikid)
		{
			checkInitialized();

			if (Ikid == null || Ikid.Length == 0)
			{
				throw new ArgumentNullException("Ikid");
			}

			mem_blk_t Data = new mem_blk_t();
			mem_blk_t KeyId = new mem_blk_t();
			byte[] Out = null;

			try
			{
				// MarshalToMemBlk fills Data, which is freed with FreeHGlobal in the finally.
				MarshalToMemBlk(ref Ikid, ref Data);
				
				uint result = VCERT_ParseKeyIdentifierEx(_contextHandle,ref Data, out KeyId);

				if (result != 0)
				{
					throw new VcertException (result);
				}

				// Out is filled from KeyId before the finally releases KeyId.data with
				// VCERT_FreeMem.
				MarshalFromMemBlk(ref KeyId, out Out);
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}

				if (KeyId.data != IntPtr.Zero)
				{
					VCERT_FreeMem(_contextHandle, KeyId.data);
				}
			}
			// Out is returned after the finally has run, so the library buffer is already released
			// by then.
			return Out;
		}

		/// <summary>
		/// Base64 문자열 비교
		/// </summary>
		/// <param name="Template">낼 찾고자 하는 문자</param>
		/// <param name="StringToCompare">문자열</param>
		/// <returns>문자열 포함 여부(포함하면 TRUE, 불포함 시 FALSE)</returns>
		public bool Match(string Template, string StringToCompare)
		{
			// Both strings must be non-empty; Length <= 0 can only mean an empty string here.
			if (Template == null || Template.Length <= 0)
			{
				throw new ArgumentNullException("Template");
			}

			if (StringToCompare == null || StringToCompare.Length <= 0)
			{
				throw new ArgumentNullException("StringToCompare");
			}

			// Any nonzero native return counts as a match.
			return VCERT_Match(Template, StringToCompare)
						!= 0 ? true : false;
		}

		/// <summary>
		/// 라이브러리에서 나간 바이너리 데이터를 Base64의 문자열로 변환한다.
		/// </summary>
		/// <param name="InBuf">입력 바이너리 데이터</param>
		/// <returns>Base64 변환한 문자열</returns>
		public byte[] ToBase64(byte[] InBuf)
		{
			if (InBuf == null || InBuf.Length == 0)
			{
				throw new ArgumentNullException("InBuf");
			}

			// Output capacity is four thirds of the input plus 4; for 10 input bytes that is 40 /
			// 3 = 13, plus 4, giving 17 bytes, while Base64 of 10 bytes is 16 characters.
			int OutBufSize = (InBuf.Length * 4 / 3) + 4;
			byte[] OutBuf = null;
			IntPtr pIn_Buf = IntPtr.Zero;
			IntPtr pOut_Buf = IntPtr.Zero;

			try
			{
				// The input length travels as an IntPtr to match the native size parameter.
				IntPtr Size = (IntPtr)InBuf.Length;
				pIn_Buf = Marshal.AllocHGlobal(InBuf.Length);
				Marshal.Copy(InBuf, 0, pIn_Buf, InBuf.Length);
				pOut_Buf = Marshal.AllocHGlobal(OutBufSize);

				// The return value is used as the number of encoded bytes; a negative value is
				// thrown as a VcertException carrying the same bits read as uint.
				IntPtr resultLength = VCERT_EncodeMem(pOut_Buf, pIn_Buf, Size);
				if ((int)resultLength < 0)
				{
					throw new VcertException((uint)(int)resultLength);
				}

				// The result array is sized to the returned length, not to OutBufSize, so unused
				// capacity is dropped.
				OutBuf = new byte[((IntPtr)resultLength).ToInt32()];
				Marshal.Copy(pOut_Buf, OutBuf, 0, ((IntPtr)resultLength).ToInt32());
			}
			finally
			{
				if (pIn_Buf != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pIn_Buf);
				}

				if (pOut_Buf != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pOut_Buf);
				}
			}
			return OutBuf;
		}

		/// <summary>
		/// 라이브러리로 들어온 Base64의 문자열을 바이너리 데이터로 변환한다.
		/// </summary>
		/// <param name="InBuf">입력 Base64 문자열</param>
		/// <returns>바이너리로 변환된 데이터</returns>
		public byte[] FromBase64(byte[] InBuf)
		{
			if (InBuf == null || InBuf.Length == 0)
			{
				throw new ArgumentNullException("InBuf");
			}

			// Decoded data is never longer than its Base64 text, so the output buffer gets the
			// input length; 8 input characters decode to at most 6 bytes.
			int OutBufSize = InBuf.Length;
			byte[] OutBuf = null;
			IntPtr pIn_Buf = IntPtr.Zero;
			IntPtr pOut_Buf = IntPtr.Zero;

			try
			{
				IntPtr Size = (IntPtr)InBuf.Length;
				pIn_Buf = Marshal.AllocHGlobal(InBuf.Length);
				Marshal.Copy(InBuf, 0, pIn_Buf, InBuf.Length);
				pOut_Buf = Marshal.AllocHGlobal(OutBufSize);

				// Same convention as ToBase64: a negative return is thrown as a code, and
				// otherwise it gives the number of bytes to copy.
				IntPtr resultLength = VCERT_DecodeMem(pOut_Buf, pIn_Buf, Size);
				if ((int)resultLength < 0)
				{
					throw new VcertException((uint)(int)resultLength);
				}

				OutBuf = new byte[((IntPtr)resultLength).ToInt32()];
				Marshal.Copy(pOut_Buf, OutBuf, 0, ((IntPtr)resultLength).ToInt32());
			}
			finally
			{
				if (pIn_Buf != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pIn_Buf);
				}

				if (pOut_Buf != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pOut_Buf);
				}
			}
			return OutBuf;
		}

		/// <summary>
		/// 해쉬값을 서명한다.
		/// </summary>
		/// <param name="Hash">해쉬값</param>
		/// <returns>서명값</returns>
		public byte[] SignHash(byte[] Hash)
		{
			checkInitialized();

			if (Hash == null || Hash.Length == 0)
			{
				throw new ArgumentNullException("Hash");
			}

			// certId stays IntPtr.Zero; it is passed to the native call and then to
			// CertificateId._Free in the finally.
			IntPtr certId = IntPtr.Zero;
			byte[] Sign = null;

			mem_blk_t Data = new mem_blk_t();
			mem_blk_t Sig = new mem_blk_t();

			try
			{
				// The hash is copied by hand into Data, which is released with FreeHGlobal in the
				// finally.
				Data.len = Hash.Length;
				Data.data = Marshal.AllocHGlobal(Hash.Length);
				Marshal.Copy(Hash, 0, Data.data, Hash.Length);	

				// The library fills Sig; its bytes are copied into Sign, and Sig.data is then
				// released with VCERT_FreeMem in the finally.
				uint result = VCERT_SignHashMem(_contextHandle, certId, ref Data, ref Sig);

				if (result != 0)
				{
					throw new VcertException(result);
				}

				Sign = new byte[Sig.len];
				Marshal.Copy(Sig.data, Sign, 0, Sig.len);
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}

				CertificateId._Free(certId);

				if (Sig.data != IntPtr.Zero)
				{
					VCERT_FreeMem(_contextHandle, Sig.data);
				}
			}

			return Sign;
		}

		/// <summary>
		/// 해쉬값과 서명값을 검증한다.
		/// </summary>
		/// <param name="Signer">서명자</param>
		/// <param name="Hash">해쉬값</param>
		/// <param name="Sign">서명값</param>
		/// <returns>서명 검증 결과</returns>
		public bool VerifyHash(byte[] Signer, byte[] Hash, byte[] Sign)
		{
			checkInitialized();

			// Arguments are checked in the order Hash, Signer, Sign, which decides which name the
			// exception carries when several are empty.
			if (Hash == null || Hash.Length == 0)
			{
				throw new ArgumentNullException("Hash");
			}

			if (Signer == null || Signer.Length == 0)
			{
				throw new ArgumentNullException("Signer");
			}

			if (Sign == null || Sign.Length == 0)
			{
				throw new ArgumentNullException("Sign");
			}

			IntPtr certId = IntPtr.Zero;
			mem_blk_t Signr = new mem_blk_t();
			mem_blk_t Data = new mem_blk_t();
			mem_blk_t Sig = new mem_blk_t();

			uint result = 0xE0700001u;
			
			try
			{
				Data.len = Hash.Length;
				Data.data = Marshal.AllocHGlobal(Hash.Length);
				Marshal.Copy(Hash, 0, Data.data, Hash.Length);

				Sig.len = Sign.Length;
				Sig.data = Marshal.AllocHGlobal(Sign.Length);
				Marshal.Copy(Sign, 0, Sig.data, Sign.Length);

				Signr.len = Signer.Length;
				Signr.data = Marshal.AllocHGlobal(Signer.Length);
				Marshal.Copy(Signer, 0, Signr.data, Signer.Length);

				// Signer, hash and signature are all copied into blocks allocated here and
				// released with FreeHGlobal in the finally.
				result = VCERT_VerifyHashMem(_contextHandle,certId, ref Signr, ref Data, ref Sig);
				// 0xE0700019u is the only nonzero result that is not thrown; it makes the method
				// return false, 0 returns true, and every other code throws.
				if (result != 0 &&
					result != 0xE0700019u)
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}

				if (Sig.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Sig.data);
				}

				if (Signr.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Signr.data);
				}

				CertificateId._Free(certId);
			}

			return (result == 0) ? true : false;
		}

		/// <summary>
		/// 인증서를 복사해준다.
		/// </summary>
		/// <param name="Cert">원본 인증서</param>
		/// <returns>복제한 인증서</returns>
		public Certificate CopyCertificate(Certificate Cert)
		{
			checkInitialized();

			if (Cert == null)
			{
				throw new ArgumentNullException("Cert");
			}

			certificate_t _Src = new certificate_t();
			certificate_tt _Dest = new certificate_tt();

			// A false return from _Fill means the Certificate could not be converted to
			// certificate_t, and it is reported as ArgumentException.
			if (Cert._Fill(ref _Src) == false)
			{
				throw new ArgumentException("Cert");
			}

			// The copy comes back as a certificate_tt out value and goes straight into the
			// Certificate constructor; no native free follows here.
			uint result = VCERT_CopyCert(_contextHandle, ref _Src, out _Dest);

			if (result != 0)
			{
				throw new VcertException (result);
			}

			return new Certificate (_Dest);
		}

		/// <summary>
		/// 인증서를 검증한다.
		/// </summary>
		/// <param name="Param">인증서 검증 구조체</param>
		/// <param name="Cert">인증서</param>
		/// <returns>검증된 인증서</returns>
		public Certificate VerifyCertificate(VerifyParameters Param, byte[] Cert)
		{
			checkInitialized();

			if (Cert == null || Cert.Length == 0)
			{
				throw new ArgumentNullException("Cert");
			}

			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}

			verify_param_t Param_tt = new verify_param_t ();

			// Param._Fill produces the native verify_param_t; a false return rejects the
			// parameters before any unmanaged memory is allocated.
			if (Param._Fill(out Param_tt) == false)
			{
				throw new ArgumentException("Param");
			}

			mem_blk_t _Cert = new mem_blk_t();
			// The unmanaged certificate_t block receives the verified certificate from
			// VCERT_VerifyCert.
			IntPtr _Cert_t = Marshal.AllocHGlobal(
					Marshal.SizeOf(typeof(certificate_t)));

			Certificate _Verified_cert = null;

			try
			{
				MarshalToMemBlk(ref Cert, ref _Cert);
				uint result = VCERT_VerifyCert(_contextHandle, ref Param_tt, ref _Cert, _Cert_t);

				if (result != 0)
				{
					throw new VcertException(result);
				}

				// _Verified_cert is assigned only after a zero result, so the finally uses it as
				// the success flag for VCERT_FreeCert.
				_Verified_cert = new Certificate((certificate_t)Marshal.PtrToStructure(
					_Cert_t, typeof(certificate_t)));

				return _Verified_cert;
			}
			finally
			{
				if (_Cert.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(_Cert.data);
				}

				if (_Verified_cert != null)
				{
					VCERT_FreeCert(_contextHandle, _Cert_t);
				}

				if (_Cert_t != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(_Cert_t);
				}
			}
		}

		/// <summary>
		/// CMS 인증서를 검증한다.
		/// </summary>
		/// <param name="Param">CMS 인증서 검증 구조체</param>
		/// <param name="Cert">CMS 인증서</param>
		/// <returns>검증된 인증서</returns>
		public Certificate VerifyCert(CmsVerifyParameters Param, byte[] Cert)
		{
			checkInitialized();

			if (Cert == null || Cert.Length == 0)
			{
				throw new ArgumentNullException("Cert");
			}

			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}

			verify_param_t Param_tt = new verify_param_t();

			// The flow matches VerifyCertificate, except that CmsVerifyParameters._Fill supplies
			// the verify_param_t for the same VCERT_VerifyCert call.
			if (Param._Fill(out Param_tt) == false)
			{
				throw new ArgumentException("Param");
			}

			mem_blk_t _Cert = new mem_blk_t();
			IntPtr _Cert_t = Marshal.AllocHGlobal(
					Marshal.SizeOf(typeof(certificate_t)));

			Certificate _Verified_cert = null;

			try
			{
				MarshalToMemBlk(ref Cert, ref _Cert);
				uint result = VCERT_VerifyCert(_contextHandle, ref Param_tt, ref _Cert, _Cert_t);

				if (result != 0)
				{
					throw new VcertException(result);
				}

				_Verified_cert = new Certificate((certificate_t)Marshal.PtrToStructure(
					_Cert_t, typeof(certificate_t)));

				return _Verified_cert;
			}
			finally
			{
				if (_Cert.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(_Cert.data);
				}

				// Native contents are freed only when a Certificate was built, that is, after a
				// zero result.
				if (_Verified_cert != null)
				{
					VCERT_FreeCert(_contextHandle, _Cert_t);
				}

				if (_Cert_t != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(_Cert_t);
				}
			}
		}

		/// <summary>
		/// 인증서 정책을 검증한다.
		/// </summary>
		/// <param name="Param">인증서 정책 검증 구조체</param>
		/// <param name="Cert">인증서</param>
		/// <returns>인증서 정책 검증 결과</returns>
		public bool VerifyCertificatePolicy(VerifyPolicyParameters Param, byte[] Cert)
		{
			checkInitialized();

			if (Cert == null || Cert.Length == 0)
			{
				throw new ArgumentNullException("Cert");
			}

			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}

			verify_policy_param_t _Policy = new verify_policy_param_t ();
			mem_blk_t Data = new mem_blk_t ();

			uint result = 0xE0700001u;

			// The policy structure is filled before any unmanaged allocation, so a rejected Param
			// throws with nothing to free.
			if (Param._Fill(ref _Policy) == false)
			{
				throw new ArgumentException("Param");
			}

			try
			{
				Data.len = Cert.Length;
				Data.data = Marshal.AllocHGlobal(Cert.Length);
				Marshal.Copy(Cert, 0, Data.data, Cert.Length);	

				result = VCERT_VerifyCertificatePolicy(_contextHandle, ref _Policy, ref Data);

				// A nonzero result throws, so a caller sees either true or an exception.
				if (result != 0)
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}
			}

			return (result == 0) ? true : false;
		}

		/// <summary>
		/// CRL 정책을 검증한다.
		/// </summary>
		/// <param name="Param">CRL 정책 검증 구조체</param>
		/// <param name="Crl">CRL</param>
		/// <returns>CRL 정책 검증 결과</returns>
		public bool VerifyCrlPolicy(VerifyPolicyParameters Param, byte[] Crl)
		{
			checkInitialized();

			if (Crl == null || Crl.Length == 0)
			{
				throw new ArgumentNullException("Crl");
			}

			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}

			verify_policy_param_t _Policy = new verify_policy_param_t ();
			mem_blk_t Data = new mem_blk_t ();

			uint result = 0xE0700001u;

			// The policy is filled before allocation, as in VerifyCertificatePolicy, so a rejected
			// Param throws with nothing to free.
			if (Param._Fill(ref _Policy) == false)
			{
				throw new ArgumentException("Param");
			}

			try
			{
				Data.len = Crl.Length;
				Data.data = Marshal.AllocHGlobal(Crl.Length);
				Marshal.Copy(Crl, 0, Data.data, Crl.Length);	

				// This mirrors VerifyCertificatePolicy with VCERT_VerifyCrlPolicy; here too the
				// outcome is true or an exception.
				result = VCERT_VerifyCrlPolicy(_contextHandle, ref _Policy, ref Data);

				if (result != 0)
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Data.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data.data);
				}
			}

			return (result == 0) ? true : false;
		}

		/// <summary>
		/// 인증서를 GUI 창을 통해 보여준다.
		/// </summary>
		/// <param name="cert">인증서</param>
		public void ShowCertificate(byte[] cert)
		{
			checkInitialized();

			if (cert == null || cert.Length == 0)
			{
				throw new ArgumentNullException("Cert");
			}

			mem_blk_t	Cert = new mem_blk_t ();

			try
			{
				MarshalToMemBlk(ref cert, ref Cert);
				// The library displays the certificate from the copied bytes; nothing is returned,
				// and Cert.data is freed once the call returns or throws.
				uint result = VCERT_ShowCertificate(_contextHandle, ref Cert);

				if( result != 0 )
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Cert.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Cert.data);
				}
			}
		}

		/// <summary>
		/// 인증서를 GUI 창을 통해 보여준다.
		/// </summary>
		/// <param name="hWnd">부모 윈도우 핸들</param>
		/// <param name="cert">인증서</param>
		public void ShowCertificateEx(HWND  hWnd, byte[] cert)
		{
			checkInitialized();

			if (cert == null || cert.Length == 0)
			{
				throw new ArgumentNullException("Cert");
			}

			mem_blk_t	Cert = new mem_blk_t ();

			try
			{
				MarshalToMemBlk(ref cert, ref Cert);
				// hWnd is passed unchanged as the parent window of the display.
				uint result = VCERT_ShowCertificateEx(_contextHandle, hWnd, ref Cert);

				if( result != 0 )
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Cert.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Cert.data);
				}
			}
		}

		/// <summary>
		/// 인증서폐기목록을 GUI 창을 통해 보여준다.
		/// </summary>
		/// <param name="crl">인증서폐기목록</param>
		public void ShowCrl(byte[] crl)
		{
			checkInitialized();

			if (crl == null || crl.Length == 0)
			{
				throw new ArgumentNullException("crl");
			}

			mem_blk_t	Crl = new mem_blk_t ();
			
			try
			{
				MarshalToMemBlk(ref crl, ref Crl);
				// The CRL bytes are shown from the unmanaged copy, which the finally releases.
				uint result = VCERT_ShowCrl(_contextHandle, ref Crl);
				if (result != 0)
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Crl.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Crl.data);
				}
			}
		}

		/// <summary>
		/// 인증서폐기목록을 GUI 창을 통해 보여준다.
		/// </summary>
		/// <param name="hWnd">부모 윈도우 핸들</param>
		/// <param name="crl">인증서폐기목록</param>
		public void ShowCrlEx(HWND  hWnd, byte[] crl)
		{
			checkInitialized();

			if (crl == null || crl.Length == 0)
			{
				throw new ArgumentNullException("crl");
			}

			mem_blk_t	Crl = new mem_blk_t ();
			try
			{
				MarshalToMemBlk(ref crl, ref Crl);
				// The same as ShowCrl, with hWnd passed as the parent window.
				uint result = VCERT_ShowCrlEx(_contextHandle, hWnd, ref Crl);
				if (result != 0)
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Crl.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Crl.data);
				}
			}
		}

		/// <summary>
		/// 인증서 발급 요청이나 만료 요청을 GUI 창을 통해 보여준다.
		/// </summary>
		/// <param name="hWnd">부모 윈도우 핸들</param>
		/// <param name="req">인증서 발급 요청이나 만료 요청</param>
		public void ShowRequestEx(HWND hWnd, byte[] req)
		{
			checkInitialized();

			if (req == null || req.Length == 0)
			{
				throw new ArgumentNullException("req");
			}

			mem_blk_t Req = new mem_blk_t ();

			try
			{
				MarshalToMemBlk(ref req, ref Req);
				// The request bytes are displayed under hWnd; a nonzero result throws with its
				// code.
				uint result = VCERT_ShowRequestEx(_contextHandle, hWnd, ref Req);
				if (result != 0)
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Req.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Req.data);
				}
			}
		}

		/// <summary>
		/// 인증서 폐지 요청을 GUI 창을 통해 보여준다.
		/// </summary>
		/// <param name="hWnd">부모 윈도우 핸들</param>
		/// <param name="rev">인증서 폐지 요청</param>
		public void ShowRevocationEx(HWND  hWnd, byte[] rev)
		{
			checkInitialized();

			if (rev == null || rev.Length == 0)
			{
				throw new ArgumentNullException("rev");
			}

			mem_blk_t	Rev = new mem_blk_t ();
			
			try
			{
				MarshalToMemBlk(ref rev, ref Rev);

				// The revocation request is displayed under hWnd from the copied bytes, which are
				// freed in the finally.
				uint result = VCERT_ShowRevocationEx(_contextHandle, hWnd, ref Rev);
				if (result != 0)
				{
					throw new VcertException(result);
				}
			}
			finally
			{
				if (Rev.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Rev.data);
				}
			}
		}

		/// <summary>
		/// CRL을 갱신한다.
		/// </summary>
		public void UpdateCRLs()
		{
			checkInitialized();
			
			// Only the context handle is passed; a nonzero result throws with its code.
			uint result = VCERT_UpdateCRLs(_contextHandle);

			if( result != 0 )
			{
				throw new VcertException(result);
			}
		}

		/// <summary>
		/// 제어 기능으로 CRL을 갱신하고, 실패하면 반환된 오류 메시지로 예외를 발생시킨다.
		/// </summary>
		public void UpdateCRLsCrit()
		{
			checkInitialized();
			
			mem_blk_t	param = new mem_blk_t ();

			try
			{
				// A 4096-byte buffer allocated here is passed to the library, which may write text
				// into it; the finally releases it with FreeHGlobal.
				param.data = Marshal.AllocHGlobal(4096);
				param.len = 4096;

				// Command code 4 goes through VCERT_Ctrl; on a nonzero return the buffer is read
				// as a null-terminated ANSI string, and that string becomes the exception message
				// instead of a numeric code.
				if (VCERT_Ctrl(_contextHandle, 4, ref param) != 0)	
				{
					throw new VcertException(Marshal.PtrToStringAnsi(param.data));
				}
			}
			finally
			{
				if (param.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(param.data);
				}
			}
		}

		#endregion

		#region 제어 확장 호출 메서드
		/// <summary>
		/// 라이브러리의 제어 확장 기능 호출
		/// </summary>
		/// <param name="hWnd">부모 윈도우 핸들</param>
		/// <param name="cmd">제어 기능</param>
		/// <param name="idat">입력 데이터</param>
		/// <param name="odat">출력 데이터</param>
		/// <param name="flag">제어 기능 플래그</param>
		public void ControlEx(HWND hWnd, VcertCmd cmd, byte[] idat,
							out byte[] odat, CtrlFlags flag)
		{
			checkInitialized();

			mem_blk_t InputData = new mem_blk_t();
			mem_blk_t OutputData = new mem_blk_t();

			try
			{
				// A null idat leaves InputData zeroed, so the native call receives an empty block.
				if (idat != null)
				{
					MarshalToMemBlk(ref idat, ref InputData);
				}

				// Only for UpdateCRLsCrit is a 1024-byte output buffer allocated here; for other
				// commands OutputData starts zeroed and is filled by the library.
				if( cmd == VcertCmd.UpdateCRLsCrit )
				{
					OutputData.len = 1024;
					OutputData.data = Marshal.AllocHGlobal(OutputData.len);
				}

				uint result = VCERT_ControlEx(_contextHandle, hWnd, (uint)cmd,
												ref InputData, ref OutputData, (uint)flag);

				if (result != 0)
				{
					throw new VcertException(result);
				}

				// odat is filled from OutputData whenever the command returns 0.
				MarshalFromMemBlk (ref OutputData, out odat);

				// For UpdateCRLsCrit, a first byte of 0 is treated as no output and odat becomes
				// null; a 1024-byte buffer starting with 0 therefore yields null.
				if (cmd == VcertCmd.UpdateCRLsCrit &&
					(odat.Length > 0 && odat[0] == 0))
				{
					odat = null;
				}
			}
			finally
			{
				if (InputData.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(InputData.data);
				}

				if (OutputData.data != IntPtr.Zero)
				{
					// Ownership follows allocation: the UpdateCRLsCrit buffer came from
					// AllocHGlobal here and goes back through FreeHGlobal, while output for any
					// other command is released with VCERT_FreeMem.
					if (cmd == VcertCmd.UpdateCRLsCrit)
					{
						Marshal.FreeHGlobal(OutputData.data);
					}
					else
					{
						VCERT_FreeMem(_contextHandle, OutputData.data);
					}
				}
			}
		}
        #endregion

    }
}
