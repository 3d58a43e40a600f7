using System;
using System.Runtime.InteropServices;
using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
	public partial class VcertObject
	{
		#region CMS Sign/Detach Methods

		#region String

		/// <summary>
		/// Passes the three paths and the flag straight to the native call. None of the paths may
		/// be null or empty, and a nonzero status becomes a VcertException carrying that code.
		/// </summary>
		public void CmsStrSignDetachFile(string Icms, string Data, string Ocms, SignDetachFlags flag)
		{
			checkInitialized();
			if (string.IsNullOrEmpty(Icms))
				throw new ArgumentNullException("Icms");
			if (string.IsNullOrEmpty(Data))
				throw new ArgumentNullException("Data");
			if (string.IsNullOrEmpty(Ocms))
				throw new ArgumentNullException("Ocms");

			uint res = VcertInterop.VCERT_CmsStrSignDetachFile(_contextHandle, Icms, Data, Ocms, (uint)flag);
			if (res != 0) {
				throw new VcertException(res);
			}
		}

		#endregion

		#endregion CMS Sign/Detach Methods

		#region CMS Encrypt Methods

		#region Binary

		/// <summary>
		/// Encrypts Data in a single native call. Data must be non-empty, and a nonzero status
		/// becomes a VcertException carrying that code.
		/// </summary>
		public byte[] CmsBlkEncryptMem(CmsEncryptParameters Param, byte[] Data)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("CmsEncryptParameters");
			if (Data == null || Data.Length == 0)
				throw new ArgumentNullException("Data");

			VcertInterop.encrypt_param_t param = new VcertInterop.encrypt_param_t();
			try {
				// An ArgumentException from _Fill is rethrown with the original as its inner
				// exception. _Fill runs before the try block, so _Free below is reached only after
				// _Fill has returned.
				Param._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", ex);
			}

			VcertInterop.mem_blk_t dataBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			byte[] result = null;
			try {
				MarshalToMemBlk(ref Data, ref dataBlk);
				uint res = VcertInterop.VCERT_CmsBlkEncryptMem(_contextHandle, ref param, ref dataBlk, out cmsBlk);
				if (res != 0) {
					throw new VcertException(res);
				}
				// The native block is freed in the finally block before returning, so result must
				// not point into cmsBlk memory.
				MarshalFromMemBlk(ref cmsBlk, out result);
			} finally {
				// dataBlk was filled by MarshalToMemBlk and goes back through FreeHGlobal. cmsBlk
				// was filled by the native side and goes back through VCERT_FreeMem with the same
				// context. Each block must stay with the release call paired with it here.
				if (dataBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(dataBlk.data);
				}
				if (cmsBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, cmsBlk.data);
				}
				// _Free runs whether the native call succeeded or threw.
				CmsEncryptParameters._Free(ref param);
			}
			return result;
		}

		public void CmsBlkEncryptFile(CmsEncryptParameters Param, string Data, string Ocms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("CmsEncryptParameters");
			if (string.IsNullOrEmpty(Data))
				throw new ArgumentNullException("Data");
			if (string.IsNullOrEmpty(Ocms))
				throw new ArgumentNullException("Ocms");

			VcertInterop.encrypt_param_t param = new VcertInterop.encrypt_param_t();
			try {
				Param._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", ex);
			}
			try {
				uint res = VcertInterop.VCERT_CmsBlkEncryptFile(_contextHandle, ref param, Data, Ocms);
				if (res != 0) {
					throw new VcertException(res);
				}
			} finally {
				CmsEncryptParameters._Free(ref param);
			}
		}

		#endregion

		#region String

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
		/// <summary>
		/// Encrypts one chunk of a stream held in strEncryptContext. Call it repeatedly with the
		/// same context and set IsLast on the final chunk to get the closing output.
		/// </summary>
		public byte[] CmsStrEncryptMem(CmsStrEncryptCtx strEncryptContext, byte[] Data, bool IsLast)
		{
			checkInitialized();
			if (strEncryptContext == null)
				throw new ArgumentNullException("CmsStrEncryptCtx");
			// Null or empty Data is accepted only on the closing call, so a stream can be finished
			// without a further chunk. A null Data leaves dataBlk zeroed.
			if ((Data == null || Data.Length == 0) && IsLast == false)
				throw new ArgumentNullException("Data");

			VcertInterop.encrypt_param_t param = new VcertInterop.encrypt_param_t();
			try {
				// Parameters are filled from the context on every chunk and freed at the end of
				// each call, so no native parameter data is kept between chunks.
				strEncryptContext.encryptParam._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", ex);
			}

			VcertInterop.mem_blk_t dataBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t updateBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t finalBlk = new VcertInterop.mem_blk_t();
			byte[] result = null;
			try {
				if (Data != null) {
					MarshalToMemBlk(ref Data, ref dataBlk);
				}

				uint res;
				// A zero hStr marks a fresh stream. The first chunk starts it and stores the
				// native handle in the context, and later chunks update through that handle. The
				// init call has no output block, so the first chunk returns data only when it is
				// also the last.
				if (strEncryptContext.hStr == IntPtr.Zero) {
					res = VcertInterop.VCERT_CmsStrEncryptInitMem(_contextHandle, ref param, ref dataBlk, out strEncryptContext.hStr);
				} else {
					res = VcertInterop.VCERT_CmsStrEncryptUpdateMem(_contextHandle, ref param, ref strEncryptContext.hStr, ref dataBlk, out updateBlk);
				}
				if (res != 0) {
					throw new VcertException(res);
				}

				byte[] updateData = null;
				byte[] finalData = null;
				MarshalFromMemBlk(ref updateBlk, out updateData);
				if (IsLast) {
					// Final takes hStr by reference, so the native side may change the stream
					// handle stored in the context.
					uint finalRes = VcertInterop.VCERT_CmsStrEncryptFinalMem(_contextHandle, ref param, ref strEncryptContext.hStr, out finalBlk);
					if (finalRes != 0) {
						throw new VcertException(finalRes);
					}
					MarshalFromMemBlk(ref finalBlk, out finalData);
				}

				// Update and final output are joined in that order. For example, 48 update bytes
				// and 16 final bytes give a 64-byte result with the final part at offset 48. If
				// only one part exists it is returned as is, and if neither does the result is
				// null.
				if (updateData != null && finalData != null) {
					result = new byte[updateData.Length + finalData.Length];
					Array.Copy(updateData, 0, result, 0, updateData.Length);
					Array.Copy(finalData, 0, result, updateData.Length, finalData.Length);
				} else {
					result = updateData ?? finalData;
				}
			} finally {
				if (dataBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(dataBlk.data);
				}
				if (updateBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, updateBlk.data);
				}
				if (finalBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, finalBlk.data);
				}
				CmsEncryptParameters._Free(ref param);
			}
			return result;
		}
#endif

		public void CmsStrEncryptFile(CmsEncryptParameters Param, string Data, string Ocms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("CmsEncryptParameters");
			if (string.IsNullOrEmpty(Data))
				throw new ArgumentNullException("Data");
			if (string.IsNullOrEmpty(Ocms))
				throw new ArgumentNullException("Ocms");

			VcertInterop.encrypt_param_t param = new VcertInterop.encrypt_param_t();
			try {
				Param._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", ex);
			}
			try {
				uint res = VcertInterop.VCERT_CmsStrEncryptFile(_contextHandle, ref param, Data, Ocms);
				if (res != 0) {
					throw new VcertException(res);
				}
			} finally {
				CmsEncryptParameters._Free(ref param);
			}
		}

		#endregion

		#endregion CMS Encrypt Methods

		#region CMS Decrypt Methods

		#region Binary

		/// <summary>
		/// Decrypts Icms in a single native call. Icms must be non-empty, and the plaintext is
		/// copied out before the native block is freed.
		/// </summary>
		public byte[] CmsBlkDecryptMem(CmsDecryptParameters Param, byte[] Icms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (Icms == null || Icms.Length == 0)
				throw new ArgumentNullException("Icms");

			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t dataBlk = new VcertInterop.mem_blk_t();
			VcertInterop.decrypt_param_t param = new VcertInterop.decrypt_param_t();
			Param._Fill(out param);

			byte[] result = null;
			IntPtr pDecryptResult = IntPtr.Zero;
			try {
				// The buffer is sized for decrypt_result_t and filled by the native call. It is
				// released in the finally block whether or not the call succeeds.
				pDecryptResult = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VcertInterop.decrypt_result_t)));
				MarshalToMemBlk(ref Icms, ref cmsBlk);
				uint res = VcertInterop.VCERT_CmsBlkDecryptMem(_contextHandle, ref param, ref cmsBlk, ref dataBlk, pDecryptResult);
				if (res != 0) {
					throw new VcertException(res);
				}
				MarshalFromMemBlk(ref dataBlk, out result);
			} finally {
				if (cmsBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(cmsBlk.data);
				}
				if (dataBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, dataBlk.data);
				}
				if (pDecryptResult != IntPtr.Zero) {
					// The native contents of the decrypt result are released first, and
					// FreeHGlobal then frees the buffer that held them, so this order must stay.
					VcertInterop.VCERT_FreeDecryptResult(_contextHandle, pDecryptResult);
					Marshal.FreeHGlobal(pDecryptResult);
				}
				CmsDecryptParameters._Free(ref param);
			}
			return result;
		}

		/// <summary>
		/// The file variants take paths, which the native side reads and writes directly. Only the
		/// decrypt result buffer and the parameters need releasing here.
		/// </summary>
		public void CmsBlkDecryptFile(CmsDecryptParameters Param, string Icms, string Data)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (string.IsNullOrEmpty(Icms))
				throw new ArgumentNullException("Icms");
			if (string.IsNullOrEmpty(Data))
				throw new ArgumentNullException("Data");

			VcertInterop.decrypt_param_t param = new VcertInterop.decrypt_param_t();
			Param._Fill(out param);

			IntPtr pDecryptResult = IntPtr.Zero;
			try {
				pDecryptResult = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VcertInterop.decrypt_result_t)));
				uint res = VcertInterop.VCERT_CmsBlkDecryptFile(_contextHandle, ref param, Icms, Data, pDecryptResult);
				if (res != 0) {
					throw new VcertException(res);
				}
			} finally {
				if (pDecryptResult != IntPtr.Zero) {
					VcertInterop.VCERT_FreeDecryptResult(_contextHandle, pDecryptResult);
					Marshal.FreeHGlobal(pDecryptResult);
				}
				CmsDecryptParameters._Free(ref param);
			}
		}

		#endregion

		#region String

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
		/// <summary>
		/// This streaming decrypt follows the same handle, chunk and joining rules as
		/// CmsStrEncryptMem, and also passes a decrypt result to the final call.
		/// </summary>
		public byte[] CmsStrDecryptMem(CmsStrDecryptCtx strDecryptCtx, byte[] Icms, bool IsLast)
		{
			checkInitialized();
			if (strDecryptCtx == null)
				throw new ArgumentNullException("strDecryptCtx");
			if ((Icms == null || Icms.Length == 0) && IsLast == false)
				throw new ArgumentNullException("Icms");

			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t updateBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t finalBlk = new VcertInterop.mem_blk_t();
			VcertInterop.decrypt_param_t param = new VcertInterop.decrypt_param_t();
			strDecryptCtx.decryptParam._Fill(out param);

			IntPtr pDecryptResult = IntPtr.Zero;
			byte[] result = null;
			try {
				// A null Icms is allowed only on the last call and leaves cmsBlk zeroed.
				if (Icms != null) {
					MarshalToMemBlk(ref Icms, ref cmsBlk);
				}

				uint res;
				if (strDecryptCtx.hStr == IntPtr.Zero) {
					res = VcertInterop.VCERT_CmsStrDecryptInitMem(_contextHandle, ref param, ref cmsBlk, out strDecryptCtx.hStr);
				} else {
					res = VcertInterop.VCERT_CmsStrDecryptUpdateMem(_contextHandle, ref param, ref strDecryptCtx.hStr, ref cmsBlk, out updateBlk);
				}
				if (res != 0) {
					throw new VcertException(res);
				}

				byte[] updateData = null;
				byte[] finalData = null;
				MarshalFromMemBlk(ref updateBlk, out updateData);
				if (IsLast) {
					// The decrypt result is passed only to the final call, so it is allocated only
					// for the last chunk. The finally block skips it otherwise.
					pDecryptResult = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VcertInterop.decrypt_result_t)));
					uint finalRes = VcertInterop.VCERT_CmsStrDecryptFinalMem(_contextHandle, ref param, ref strDecryptCtx.hStr, out finalBlk, pDecryptResult);
					if (finalRes != 0) {
						throw new VcertException(finalRes);
					}
					MarshalFromMemBlk(ref finalBlk, out finalData);
				}

				if (updateData != null && finalData != null) {
					result = new byte[updateData.Length + finalData.Length];
					Array.Copy(updateData, 0, result, 0, updateData.Length);
					Array.Copy(finalData, 0, result, updateData.Length, finalData.Length);
				} else {
					result = updateData ?? finalData;
				}
			} finally {
				if (cmsBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(cmsBlk.data);
				}
				if (updateBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, updateBlk.data);
				}
				if (finalBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, finalBlk.data);
				}
				if (pDecryptResult != IntPtr.Zero) {
					VcertInterop.VCERT_FreeDecryptResult(_contextHandle, pDecryptResult);
					Marshal.FreeHGlobal(pDecryptResult);
				}
				CmsDecryptParameters._Free(ref param);
			}
			return result;
		}
#endif

		public void CmsStrDecryptFile(CmsDecryptParameters Param, string Icms, string Data)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (string.IsNullOrEmpty(Icms))
				throw new ArgumentNullException("Icms");
			if (string.IsNullOrEmpty(Data))
				throw new ArgumentNullException("Data");

			VcertInterop.decrypt_param_t param = new VcertInterop.decrypt_param_t();
			Param._Fill(out param);

			IntPtr pDecryptResult = IntPtr.Zero;
			try {
				pDecryptResult = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VcertInterop.decrypt_result_t)));
				uint res = VcertInterop.VCERT_CmsStrDecryptFile(_contextHandle, ref param, Icms, Data, pDecryptResult);
				if (res != 0) {
					throw new VcertException(res);
				}
			} finally {
				if (pDecryptResult != IntPtr.Zero) {
					VcertInterop.VCERT_FreeDecryptResult(_contextHandle, pDecryptResult);
					Marshal.FreeHGlobal(pDecryptResult);
				}
				CmsDecryptParameters._Free(ref param);
			}
		}

		#endregion

		#endregion CMS Decrypt Methods

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
		#region CMSINF Methods

		#region Binary

		/// <summary>
		/// Reads message details from the CMS bytes in one call. Flag is passed to the native side
		/// as its unsigned value.
		/// </summary>
		public CmsMsgInfo CmsBlkMsgInfMem(byte[] Cms, MsgInfFlags Flag)
		{
			checkInitialized();
			if (Cms == null || Cms.Length == 0)
				throw new ArgumentNullException("Cms");

			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			VcertInterop.cms_msginf_t msgInf = new VcertInterop.cms_msginf_t();
			try {
				MarshalToMemBlk(ref Cms, ref cmsBlk);
				uint res = VcertInterop.VCERT_CmsBlkMsgInfMem(_contextHandle, ref cmsBlk, out msgInf, (uint)Flag);
				if (res != 0) {
					throw new VcertException(res);
				}
				// CmsMsgInfo is built before the finally block frees msgInf, so it must copy
				// whatever it needs out of the native structure.
				return new CmsMsgInfo(ref msgInf);
			} finally {
				if (cmsBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(cmsBlk.data);
				}
				VcertInterop.VCERT_CmsFreeMsgInf(_contextHandle, ref msgInf);
			}
		}

		public CmsMsgInfo CmsBlkMsgInfFile(string Cms, MsgInfFlags Flag)
		{
			checkInitialized();
			if (string.IsNullOrEmpty(Cms))
				throw new ArgumentNullException("Cms");

			VcertInterop.cms_msginf_t msgInf = new VcertInterop.cms_msginf_t();
			try {
				uint res = VcertInterop.VCERT_CmsBlkMsgInfFile(_contextHandle, Cms, out msgInf, (uint)Flag);
				if (res != 0) {
					throw new VcertException(res);
				}
				return new CmsMsgInfo(ref msgInf);
			} finally {
				VcertInterop.VCERT_CmsFreeMsgInf(_contextHandle, ref msgInf);
			}
		}

		#endregion

		#region String

		/// <summary>
		/// Feeds one chunk of a CMS message to a streaming info reader held in strMsgInfoCtx. Only
		/// the call with IsLast set returns the collected info.
		/// </summary>
		public CmsMsgInfo CmsStrMsgInfMem(CmsStrMsgInfoCtx strMsgInfoCtx, byte[] Cms, bool IsLast)
		{
			checkInitialized();
			if (strMsgInfoCtx == null)
				throw new ArgumentNullException("strMsgInfoCtx");
			if ((Cms == null || Cms.Length == 0) && IsLast == false)
				throw new ArgumentNullException("Cms");

			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			VcertInterop.cms_msginf_t msgInf = new VcertInterop.cms_msginf_t();
			CmsMsgInfo result = null;
			try {
				if (Cms != null) {
					MarshalToMemBlk(ref Cms, ref cmsBlk);
				}

				uint res;
				if (strMsgInfoCtx.hStr == IntPtr.Zero) {
					// The context's flag takes effect only here, when the stream starts, because
					// the update call does not take it.
					res = VcertInterop.VCERT_CmsStrMsgInfInitMem(_contextHandle, ref cmsBlk, out strMsgInfoCtx.hStr, strMsgInfoCtx.flag);
				} else {
					res = VcertInterop.VCERT_CmsStrMsgInfUpdateMem(_contextHandle, ref strMsgInfoCtx.hStr, ref cmsBlk);
				}
				if (res != 0) {
					throw new VcertException(res);
				}

				// Message info is produced only at the end of the stream, so earlier calls return
				// null.
				if (IsLast) {
					uint finalRes = VcertInterop.VCERT_CmsStrMsgInfFinalMem(_contextHandle, ref strMsgInfoCtx.hStr, out msgInf);
					if (finalRes != 0) {
						throw new VcertException(finalRes);
					}
					result = new CmsMsgInfo(ref msgInf);
				}
			} finally {
				if (cmsBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(cmsBlk.data);
				}
				// This runs on every exit, including when no final call filled msgInf and it is
				// still zero-initialized.
				VcertInterop.VCERT_CmsFreeMsgInf(_contextHandle, ref msgInf);
			}
			return result;
		}

		public CmsMsgInfo CmsStrMsgInfFile(string Cms, MsgInfFlags Flag)
		{
			checkInitialized();
			if (string.IsNullOrEmpty(Cms))
				throw new ArgumentNullException("Cms");

			VcertInterop.cms_msginf_t msgInf = new VcertInterop.cms_msginf_t();
			try {
				uint res = VcertInterop.VCERT_CmsStrMsgInfFile(_contextHandle, Cms, out msgInf, (uint)Flag);
				if (res != 0) {
					throw new VcertException(res);
				}
				return new CmsMsgInfo(ref msgInf);
			} finally {
				VcertInterop.VCERT_CmsFreeMsgInf(_contextHandle, ref msgInf);
			}
		}

		#endregion

		#endregion CMS Message info Methods

		#region TSP Methods

		#region Binary

		/// <summary>
		/// Builds a TSP request from the CMS in memory and returns the bytes the native call
		/// produced, copied before the native block is freed.
		/// </summary>
		public byte[] TspBlkRequestFromCmsMem(TspRequestParameters Param, byte[] Icms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (Icms == null || Icms.Length == 0)
				throw new ArgumentNullException("Icms");

			VcertInterop.tsp_request_param_t param = new VcertInterop.tsp_request_param_t();
			try {
				Param._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid tsp request parameters", "Param", ex);
			}

			byte[] result = null;
			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t requestBlk = new VcertInterop.mem_blk_t();
			try {
				MarshalToMemBlk(ref Icms, ref cmsBlk);
				uint res = VcertInterop.VCERT_TspBlkRequestFromCmsMem(_contextHandle, ref param, ref cmsBlk, out requestBlk);
				if (res != 0) {
					throw new VcertException(res);
				}
				MarshalFromMemBlk(ref requestBlk, out result);
			} finally {
				if (cmsBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(cmsBlk.data);
				}
				if (requestBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, requestBlk.data);
				}
				TspRequestParameters._Free(ref param);
			}
			return result;
		}

		public byte[] TspBlkRequestFromCmsFile(TspRequestParameters Param, string Icms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (string.IsNullOrEmpty(Icms))
				throw new ArgumentNullException("Icms");

			VcertInterop.tsp_request_param_t param = new VcertInterop.tsp_request_param_t();
			try {
				Param._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid tsp request parameters", "Param", ex);
			}

			VcertInterop.mem_blk_t requestBlk = new VcertInterop.mem_blk_t();
			byte[] result = null;
			try {
				uint res = VcertInterop.VCERT_TspBlkRequestFromCmsFile(_contextHandle, ref param, Icms, out requestBlk);
				if (res != 0) {
					throw new VcertException(res);
				}
				MarshalFromMemBlk(ref requestBlk, out result);
			} finally {
				if (requestBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, requestBlk.data);
				}
				TspRequestParameters._Free(ref param);
			}
			return result;
		}

		/// <summary>
		/// Url is passed to the native call unchanged. The output it returns is copied into a
		/// managed array before the native block is freed.
		/// </summary>
		public byte[] TspBlkUrlStampCmsMem(TspRequestParameters Param, string Url, byte[] Icms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (string.IsNullOrEmpty(Url))
				throw new ArgumentNullException("Url");
			if (Icms == null || Icms.Length == 0)
				throw new ArgumentNullException("Icms");

			VcertInterop.tsp_request_param_t param = new VcertInterop.tsp_request_param_t();
			try {
				Param._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid tsp request parameters", "Param", ex);
			}

			byte[] result = null;
			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t stampedBlk = new VcertInterop.mem_blk_t();
			try {
				MarshalToMemBlk(ref Icms, ref cmsBlk);
				uint res = VcertInterop.VCERT_TspBlkUrlStampCmsMem(_contextHandle, ref param, Url, ref cmsBlk, out stampedBlk);
				if (res != 0) {
					throw new VcertException(res);
				}
				MarshalFromMemBlk(ref stampedBlk, out result);
			} finally {
				if (cmsBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(cmsBlk.data);
				}
				if (stampedBlk.data != IntPtr.Zero) {
					VcertInterop.VCERT_FreeMem(_contextHandle, stampedBlk.data);
				}
				TspRequestParameters._Free(ref param);
			}
			return result;
		}

		/// <summary>
		/// All four arguments must be present, and the output goes to the Ocms path rather than
		/// being returned.
		/// </summary>
		public void TspBlkUrlStampCmsFile(TspRequestParameters Param, string Url, string Icms, string Ocms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (string.IsNullOrEmpty(Url))
				throw new ArgumentNullException("Url");
			if (string.IsNullOrEmpty(Icms))
				throw new ArgumentNullException("Icms");
			if (string.IsNullOrEmpty(Ocms))
				throw new ArgumentNullException("Ocms");

			VcertInterop.tsp_request_param_t param = new VcertInterop.tsp_request_param_t();
			try {
				Param._Fill(ref param);
			} catch (ArgumentException ex) {
				throw new ArgumentException("Invalid tsp request parameters", "Param", ex);
			}

			try {
				uint res = VcertInterop.VCERT_TspBlkUrlStampCmsFile(_contextHandle, ref param, Url, Icms, Ocms);
				if (res != 0) {
					throw new VcertException(res);
				}
			} finally {
				TspRequestParameters._Free(ref param);
			}
		}

		#endregion

		#region Verify

		#region Binary

		public TspVerifyResult TspBlkVerifyCmsMem(TspVerifyParameters Param, byte[] Icms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (Icms == null || Icms.Length == 0)
				throw new ArgumentNullException("Icms");

			VcertInterop.tsp_verify_param_t param = new VcertInterop.tsp_verify_param_t();
			// Unlike the encrypt and TSP request parameters, this _Fill reports bad input by
			// returning false instead of throwing.
			if (Param._Fill(ref param) == false)
				throw new ArgumentException("Invalid tsp verify parameters", "TspVerifyParameters");

			VcertInterop.mem_blk_t cmsBlk = new VcertInterop.mem_blk_t();
			VcertInterop.tsp_verify_result_t result = new VcertInterop.tsp_verify_result_t();
			try {
				MarshalToMemBlk(ref Icms, ref cmsBlk);
				uint res = VcertInterop.VCERT_TspBlkVerifyCmsMem(_contextHandle, ref param, ref cmsBlk, out result);
				if (res != 0) {
					throw new VcertException(res);
				}
				// TspVerifyResult is built before the finally block frees result, so it must copy
				// out what it needs.
				return new TspVerifyResult(result);
			} finally {
				if (cmsBlk.data != IntPtr.Zero) {
					Marshal.FreeHGlobal(cmsBlk.data);
				}
				VcertInterop.VCERT_TspFreeVerifyResult(_contextHandle, ref result);
			}
		}

		public TspVerifyResult TspBlkVerifyCmsFile(TspVerifyParameters Param, string Icms)
		{
			checkInitialized();
			if (Param == null)
				throw new ArgumentNullException("Param");
			if (string.IsNullOrEmpty(Icms))
				throw new ArgumentNullException("Icms");

			VcertInterop.tsp_verify_param_t param = new VcertInterop.tsp_verify_param_t();
			VcertInterop.tsp_verify_result_t result = new VcertInterop.tsp_verify_result_t();

			// The result struct is created before this check, so the finally block below can
			// release it on every path once the try is entered.
			if (Param._Fill(ref param) == false)
				throw new ArgumentException("Invalid tsp verify parameters", "TspVerifyParameters");

			try {
				uint res = VcertInterop.VCERT_TspBlkVerifyCmsFile(_contextHandle, ref param, Icms, out result);
				if (res != 0) {
					throw new VcertException(res);
				}
				return new TspVerifyResult(result);
			} finally {
				VcertInterop.VCERT_TspFreeVerifyResult(_contextHandle, ref result);
			}
		}

		#endregion

		#endregion Verify

		#endregion >> TSP methods
#endif
	}
}
