/*
 * Wraps native CMS operations (signing, signature verification, and attaching or detaching
 * content) for a partial class, calling the interop entry points through the instance's
 * _contextHandle. Each method first calls checkInitialized and validates its arguments. Where a
 * parameter struct is needed, it fills one from a managed parameter object. Managed byte arrays
 * are copied into unmanaged memory blocks for the native call, and native output is copied back
 * into managed arrays. Finally blocks release memory by source: buffers allocated here with
 * FreeHGlobal, native output blocks with VCERT_FreeMem, verify results with
 * VCERT_FreeVerifyResult, and parameter structs with the _Free helpers. Streaming memory methods
 * keep a native stream handle in the context's hStr field: a zero handle makes the call run Init,
 * and IsLast makes it run Final. Verification methods treat VCERT_SV_PARTIAL_INVALID as a
 * completed verification that returns false instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
    /// <summary>
    /// Vcert
    /// </summary>
    public partial class VcertObject
    {
    /// <summary>
    /// CMS detached署名付与 (メモリデータへの署名付与)
    /// </summary>
    /// <param name="signContext">署名付与コンテキスト</param>
    /// <param name="Data">署名対象データ</param>
    /// <param name="IsLast">最終データ指定フラグ</param>
    /// <returns>CMS署名済みデータ</returns>
    public byte[] CmsStrDetSignMem(CmsStrDetSignCtx signContext, byte[] Data, bool IsLast)
    {
      // Streaming detached signing: the caller reuses one signContext across calls. The first call
      // (hStr zero) opens the native stream. Every call feeds its Data chunk, and the call with
      // IsLast true finalizes and returns the signed CMS. Calls without IsLast return null.
      checkInitialized();

      if (signContext == null)
      {
        throw new ArgumentNullException("signContext");
      }
      // Empty or null Data is accepted on the opening call and on the last call, so a stream can
      // be opened or closed without a chunk. Only a middle call with no data is rejected. Example:
      // hStr nonzero, IsLast false, Data empty gives ArgumentNullException.
      if (Data == null || Data.Length == 0)
      {
        if (!IsLast && signContext.hStr != IntPtr.Zero)
        {
          throw new ArgumentNullException("Data");
        }
      }

      // The native parameter struct is rebuilt from signContext.signParam on every call, while the
      // stream handle persists across calls.
      VcertInterop.sign_param_t param = new VcertInterop.sign_param_t();

      // When _Fill reports failure the method throws before the try block, so the finally block's
      // _Free does not run for this struct.
      if (!signContext.signParam._Fill(ref param))
      {
        throw new ArgumentException("signContext.signParam");
      }

      // Stays null unless this is the last call and Final succeeds.
      byte[] OcmsData = null;
      // These blocks start with data equal to IntPtr.Zero, which the finally block uses to tell
      // which buffers were actually allocated or returned.
      VcertInterop.mem_blk_t dataBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t icmsBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t ocmsBlk = new VcertInterop.mem_blk_t();
      try
      {
        if (signContext.hStr == IntPtr.Zero)
        {
          // The optional icms from the context is copied to unmanaged memory only when opening the
          // stream. When it is absent, Init receives a zeroed block.
          if (signContext.icms != null && signContext.icms.Length > 0)
          {
            icmsBlk.len = signContext.icms.Length;
            icmsBlk.data = Marshal.AllocHGlobal(icmsBlk.len);
            Marshal.Copy(signContext.icms, 0, icmsBlk.data, icmsBlk.len);
          }

          // Init writes the new handle straight into signContext.hStr, so later calls on the same
          // context skip this branch.
          uint ret = VcertInterop.VCERT_CmsStrDetSignInitMem(_contextHandle, ref param, ref icmsBlk,
            out signContext.hStr);
          if (ret != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
          {
            throw new VcertException(ret);
          }
        }

        // Data is copied into unmanaged memory and passed to Update. When Data is empty on an
        // opening or last call, Update is skipped.
        if (Data != null && Data.Length > 0)
        {
          dataBlk.len = Data.Length;
          dataBlk.data = Marshal.AllocHGlobal(Data.Length);
          Marshal.Copy(Data, 0, dataBlk.data, Data.Length);

          // hStr is passed by reference, so the native side may replace the handle stored in the
          // context.
          uint ret = VcertInterop.VCERT_CmsStrDetSignUpdateMem(_contextHandle, ref param,
            ref signContext.hStr, ref dataBlk);
          if (ret != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
          {
            throw new VcertException(ret);
          }
        }

        // Final returns the CMS in a native-allocated block. It is copied into a managed array
        // here, before the finally block releases the block with VCERT_FreeMem.
        if (IsLast)
        {
          uint ret = VcertInterop.VCERT_CmsStrDetSignFinalMem(_contextHandle, ref param,
            ref signContext.hStr, out ocmsBlk);
          if (ret != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
          {
            throw new VcertException(ret);
          }

          OcmsData = new byte[ocmsBlk.len];
          Marshal.Copy(ocmsBlk.data, OcmsData, 0, ocmsBlk.len);
        }
      }
      finally
      {
        // Each buffer is released by the allocator that produced it: FreeHGlobal for blocks
        // allocated in this method, VCERT_FreeMem for the native output.
        if (icmsBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(icmsBlk.data);
        }
        if (dataBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(dataBlk.data);
        }
        if (ocmsBlk.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, ocmsBlk.data);
        }

        CmsSignParameters._Free(ref param);
      }

      return OcmsData;
    }

    /// <summary>
    /// CMS detached署名付与 (ファイルデータへの署名付与)
    /// </summary>
    /// <param name="Param">署名生成パラメータ</param>
    /// <param name="Data">署名対象ファイルパス</param>
    /// <param name="Icms">添付CMSファイルパス</param>
    /// <param name="Ocms">署名済みCMSファイルパス</param>
    public void CmsStrDetSignFile(CmsSignParameters Param, string Data, string Icms, string Ocms)
    {
      // Signs the file at path Data in one native call, writing the result to path Ocms. Icms is
      // not validated here and is passed to the native call as given.
      checkInitialized();

      if (Param == null)
      {
        throw new ArgumentNullException("Param");
      }
      if (string.IsNullOrEmpty(Data))
      {
        throw new ArgumentNullException("Data");
      }
      if (string.IsNullOrEmpty(Ocms))
      {
        throw new ArgumentNullException("Ocms");
      }

      VcertInterop.sign_param_t param = new VcertInterop.sign_param_t();

      // The parameter struct is filled before the try block and released in its finally block,
      // even when the native call returns an error.
      if (!Param._Fill(ref param))
      {
        throw new ArgumentException("Param");
      }

      try
      {
        // Any return code other than VCERT_SUCCESS becomes a VcertException carrying that code.
        uint ret = VcertInterop.VCERT_CmsStrDetSignFile(_contextHandle, ref param, Data, Icms, Ocms);
        if (ret != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
        {
          throw new VcertException(ret);
        }
      }
      finally
      {
        CmsSignParameters._Free(ref param);
      }
    }

    /// <summary>
    /// 署名CMS(attached)の署名検証および原データ出力（メモリ版）
    /// </summary>
    /// <param name="Param">署名検証用パラメータ</param>
    /// <param name="Icms">入力署名CMS情報</param>
    /// <param name="Data">原データ</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効/false:一部署名無効</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="VcertException"></exception>
    public bool CmsBlkAttVerifyMem(CmsVerifyParameters Param, byte[] Icms, out byte[] Data, out VerifyResultCollection VerifyResult)
    {
      // Verifies an attached CMS held in memory in one native call and returns the embedded
      // original data through Data. The bool result is true only for VCERT_SUCCESS.
      checkInitialized();

      if (Param == null)
      {
        throw new ArgumentNullException("Param");
      }
      if (Icms == null || Icms.Length == 0)
      {
        throw new ArgumentNullException("Icms");
      }

      // Outputs start as null, so a caller sees null Data when the native side returns no content
      // block.
      Data = null;
      VerifyResult = null;

      // inBlk receives a copy of Icms allocated here. outBlk is filled by the native call and
      // freed with VCERT_FreeMem.
      VcertInterop.mem_blk_t inBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlk = new VcertInterop.mem_blk_t();
      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();
      if (!Param._Fill(out param))
      {
        throw new ArgumentException("Param");
      }
      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // _Free()でのMarshalを抑制
      bool ret = false;
      try
      {
        inBlk.len = Icms.Length;
        inBlk.data = Marshal.AllocHGlobal(inBlk.len);
        Marshal.Copy(Icms, 0, inBlk.data, inBlk.len);

        uint r = VcertInterop.VCERT_CmsBlkAttVerifyMem(_contextHandle, ref param, ref inBlk, out outBlk, out result);
        // Both codes mean verification ran to completion. Example: a CMS where the native side
        // reports some signatures invalid returns VCERT_SV_PARTIAL_INVALID, so the method returns
        // false but still fills Data and VerifyResult.
        if (r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
            r == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
        {
          // 署名検証結果
          ret = r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;
          // Data is left null when the native block is empty or has no pointer.
          if (outBlk.len > 0 && outBlk.data != IntPtr.Zero)
          {
            Data = new byte[outBlk.len];
            Marshal.Copy(outBlk.data, Data, 0, outBlk.len);
          }
          // The collection is built from result inside the try block, before the finally block
          // hands result to VCERT_FreeVerifyResult.
          VerifyResult = new VerifyResultCollection(ref result);
        }
        else
        {
          // 検証処理失敗
          throw new VcertException(r);
        }
      }
      finally
      {
        if (inBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(inBlk.data);
        }
        if (outBlk.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlk.data);
        }
        // A positive signNum is the signal that the native call populated result. The struct
        // starts at zero, so an early failure skips the native free.
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }
        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// 署名CMS(attached)の署名検証および原データ出力（ファイル版）
    /// </summary>
    /// <param name="Param">署名検証用パラメータ</param>
    /// <param name="Icms">入力署名CMSパス名</param>
    /// <param name="Data">原データパス名</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効/false:一部署名無効</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="VcertException"></exception>
    public bool CmsBlkAttVerifyFile(CmsVerifyParameters Param, string Icms, string Data, out VerifyResultCollection VerifyResult)
    {
      // File form of attached verification. The native side reads the CMS from path Icms and is
      // given path Data for the original data. Data is not validated here, and only the verify
      // result comes back to the caller.
      checkInitialized();

      if (Param == null)
      {
        throw new ArgumentNullException("Param");
      }
      if (string.IsNullOrEmpty(Icms))
      {
        throw new ArgumentNullException("Icms");
      }

      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();
      if (!Param._Fill(out param))
      {
        throw new ArgumentException("Param");
      }
      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // _Free()でのMarshalを抑制
      VerifyResult = null;
      bool ret = false;
      try
      {
        // Success and partial invalid both build VerifyResult. Every other code throws.
        uint r = VcertInterop.VCERT_CmsBlkAttVerifyFile(_contextHandle, ref param, Icms, Data, out result);
        if (r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
            r == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
        {
          // 署名検証結果
          ret = r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;
          VerifyResult = new VerifyResultCollection(ref result);
        }
        else
        {
          // 検証処理失敗
          throw new VcertException(r);
        }
      }
      finally
      {
        // result is freed only if the native call set signNum above zero, mirroring the memory
        // version.
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }
        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// CMS attached署名 バイト配列を署名検証します。
    /// </summary>
    /// <param name="verifyContext">署名検証コンテキスト</param>
    /// <param name="Icms">署名検証対象データ</param>
    /// <param name="IsLast">最終データ指定フラグ</param>
    /// <param name="Data">原データ</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効</returns>
    public bool CmsStrAttVerifyMem(CmsStrAttVerifyCtx verifyContext, byte[] Icms, bool IsLast, out byte[] Data, out VerifyResultCollection VerifyResult)
    {
      // Streaming attached verification: each call passes the next chunk of signed CMS. The
      // opening call (hStr zero) runs Init with that chunk, later calls run Update, and a call
      // with IsLast also runs Final. Data holds only the original content emitted during this
      // call, so a caller assembling the full content must concatenate results across calls. The
      // method returns false on every call that is not the last.
      checkInitialized();

      if (verifyContext == null)
      {
        throw new ArgumentNullException("verifyContext");
      }
      // An empty chunk is accepted only together with IsLast. Unlike the detached paths, an
      // opening call still needs data unless it is also the last.
      if (Icms == null || Icms.Length == 0)
      {
        if (!IsLast)
        {
          throw new ArgumentNullException("Icms");
        }
      }

      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();

      if (!verifyContext.verifyParam._Fill(out param))
      {
        throw new ArgumentException("verifyContext.verifyParam");
      }

      // result is only filled by Final. On earlier calls signNum stays zero and the finally block
      // skips VCERT_FreeVerifyResult.
      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // Freeでのマーシャルを抑制

      Data = null;
      VerifyResult = null;
      VcertInterop.mem_blk_t icmsBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlkFin = new VcertInterop.mem_blk_t();

      bool ret = false;
      try
      {
        byte[] outBuffer = null;
        byte[] finBuffer = null;

        // Only a null Icms leaves icmsBlk with a zero pointer. A non-null array is copied, and its
        // block is freed in the finally block.
        if (Icms != null)
        {
          icmsBlk.len = Icms.Length;
          icmsBlk.data = Marshal.AllocHGlobal(icmsBlk.len);
          Marshal.Copy(Icms, 0, icmsBlk.data, icmsBlk.len);
        }

        uint ret1;
        // Init takes the chunk but has no output block, so outBlk stays empty on the opening call.
        // Update may return original data that can already be emitted.
        if (verifyContext.hStr == IntPtr.Zero)
        {
          ret1 = VcertInterop.VCERT_CmsStrAttVerifyInitMem(_contextHandle,
              ref param, ref icmsBlk, out verifyContext.hStr);
        }
        else
        {
          ret1 = VcertInterop.VCERT_CmsStrAttVerifyUpdateMem(_contextHandle,
              ref param, ref verifyContext.hStr, ref icmsBlk, out outBlk);
        }

        if (ret1 != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
        {
          throw new VcertException(ret1);
        }
        // Update's output is copied into outBuffer now, because Final may add more content in the
        // same call.
        if (outBlk.len > 0)
        {
          outBuffer = new byte[outBlk.len];
          Marshal.Copy(outBlk.data, outBuffer, 0, outBlk.len);
        }

        // Final returns the remaining original data in outBlkFin and fills result with the
        // per-signature outcome.
        if (IsLast)
        {
          uint ret2 = VcertInterop.VCERT_CmsStrAttVerifyFinalMem(_contextHandle,
                      ref param, ref verifyContext.hStr, out outBlkFin, out result);
          if (ret2 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
              ret2 == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
          {
            ret = ret2 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;
            if (outBlkFin.len > 0)
            {
              finBuffer = new byte[outBlkFin.len];
              Marshal.Copy(outBlkFin.data, finBuffer, 0, outBlkFin.len);
            }

            // 署名検証結果
            VerifyResult = new VerifyResultCollection(ref result);
          }
          else
          {
            // 処理失敗
            throw new VcertException(ret2);
          }
        }
        // Example: Update emits 100 bytes and Final emits 20, so Data is 120 bytes with Update's
        // part first. If only one step produced data, that array is returned as is; if neither
        // did, Data stays null.
        if (outBuffer != null && finBuffer != null)
        {
          Data = new byte[outBuffer.Length + finBuffer.Length];
          Array.Copy(outBuffer, 0, Data, 0, outBuffer.Length);
          Array.Copy(finBuffer, 0, Data, outBuffer.Length, finBuffer.Length);
        }
        else
        {
          Data = outBuffer ?? finBuffer;
        }
      }
      finally
      {
        if (icmsBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(icmsBlk.data);
        }
        // Update's output and Final's output are separate native blocks, so each one is released
        // on its own.
        if (outBlk.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlk.data);
        }
        if (outBlkFin.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlkFin.data);
        }
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }

        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// CMS attached署名 ファイルを署名検証します。
    /// </summary>
    /// <param name="Param">署名検証用パラメータ</param>
    /// <param name="Icms">署名付きデータ</param>
    /// <param name="Data">原データ</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効/false:一部署名無効</returns>
    public bool CmsStrAttVerifyFile(CmsVerifyParameters Param, string Icms,
      string Data, out VerifyResultCollection VerifyResult)
    {
      // File form of streaming attached verification: a single native call reads path Icms and is
      // given path Data, which is not validated here. No stream handle or context is involved.
      checkInitialized();

      if (Param == null)
      {
        throw new ArgumentNullException("Param");
      }
      if (string.IsNullOrEmpty(Icms))
      {
        throw new ArgumentNullException("Icms");
      }

      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();
      if (!Param._Fill(out param))
      {
        throw new ArgumentException("Param");
      }

      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // Freeでのマーシャルを抑制
      VerifyResult = null;
      bool ret = false;

      try
      {

        uint ret1 = VcertInterop.VCERT_CmsStrAttVerifyFile(_contextHandle, ref param,
                    Icms, Data, out result);
        // As in the other verifiers, partial invalid returns false with VerifyResult filled, and
        // any other error throws.
        if (ret1 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
          ret1 == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
        {
          ret = ret1 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;

          // 署名検証結果
          VerifyResult = new VerifyResultCollection(ref result);
        }
        else
        {
          // 処理失敗
          throw new VcertException(ret1);
        }
      }
      finally
      {
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }
        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// CMS detached署名の署名検証および添付CMS出力（メモリ版）
    /// </summary>
    /// <param name="Param">署名検証用パラメータ</param>
    /// <param name="Data">原データ</param>
    /// <param name="Icms">入力分離CMS情報</param>
    /// <param name="Ocms">添付CMSデータ</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効/false:一部署名無効</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="VcertException"></exception>
    public bool CmsBlkDetVerifyMem(CmsVerifyParameters Param, byte[] Data, byte[] Icms, out byte[] Ocms, out VerifyResultCollection VerifyResult)
    {
      // Verifies the detached CMS Icms against the original Data in one native call. The output
      // CMS comes back through Ocms. Both inputs must be non-empty.
      checkInitialized();

      if (Param == null)
      {
        throw new ArgumentNullException("Param");
      }
      if (Data == null || Data.Length == 0)
      {
        throw new ArgumentNullException("Data");
      }
      if (Icms == null || Icms.Length == 0)
      {
        throw new ArgumentNullException("Icms");
      }

      VerifyResult = null;
      Ocms = null;

      VcertInterop.mem_blk_t dataBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t inBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlk = new VcertInterop.mem_blk_t();
      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();
      if (!Param._Fill(out param))
      {
        throw new ArgumentException("Param");
      }
      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // _Free()でのMarshalを抑制
      bool ret = false;
      try
      {
        // Both arrays are placed in blocks that the finally block releases with FreeHGlobal.
        MarshalToMemBlk(ref Data, ref dataBlk);
        MarshalToMemBlk(ref Icms, ref inBlk);

        uint r = VcertInterop.VCERT_CmsBlkDetVerifyMem(_contextHandle, ref param, ref dataBlk, ref inBlk, out outBlk, out result);
        if (r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
            r == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
        {
          // 署名検証結果
          ret = r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;
          // Ocms is taken from the native output block before the finally block releases that
          // block with VCERT_FreeMem.
          MarshalFromMemBlk(ref outBlk, out Ocms);
          VerifyResult = new VerifyResultCollection(ref result);
        }
        else
        {
          // 検証処理失敗
          throw new VcertException(r);
        }
      }
      finally
      {
        if (dataBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(dataBlk.data);
        }
        if (inBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(inBlk.data);
        }
        if (outBlk.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlk.data);
        }
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }
        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// CMS detached署名の署名検証および添付CMS出力（ファイル版）
    /// </summary>
    /// <param name="Param">署名検証用パラメータ</param>
    /// <param name="Data">原データパス名</param>
    /// <param name="Icms">入力分離CMSパス名</param>
    /// <param name="Ocms">添付CMSパス名</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効/false:一部署名無効</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="VcertException"></exception>
    public bool CmsBlkDetVerifyFile(CmsVerifyParameters Param, string Data, string Icms, string Ocms, out VerifyResultCollection VerifyResult)
    {
      // File form of detached verification. Data and Icms paths must be non-empty. The Ocms path
      // is not validated and is passed as given.
      checkInitialized();

      if (Param == null)
      {
        throw new ArgumentNullException("Param");
      }
      if (string.IsNullOrEmpty(Data))
      {
        throw new ArgumentNullException("Data");
      }
      if (string.IsNullOrEmpty(Icms))
      {
        throw new ArgumentNullException("Icms");
      }

      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();
      if (!Param._Fill(out param))
      {
        throw new ArgumentException("Param");
      }
      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // _Free()でのMarshalを抑制
      VerifyResult = null;
      bool ret = false;
      try
      {
        // Only the result struct crosses back to managed code. All data exchange happens through
        // the named files.
        uint r = VcertInterop.VCERT_CmsBlkDetVerifyFile(_contextHandle, ref param, Data, Icms, Ocms, out result);
        if (r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
            r == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
        {
          // 署名検証結果
          ret = r == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;
          VerifyResult = new VerifyResultCollection(ref result);
        }
        else
        {
          // 検証処理失敗
          throw new VcertException(r);
        }
      }
      finally
      {
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }
        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// CMS detached署名 バイト配列を署名検証します。
    /// </summary>
    /// <param name="verifyContext">署名検証コンテキスト</param>
    /// <param name="Data">原データ</param>
    /// <param name="IsLast">最終データ指定フラグ</param>
    /// <param name="Ocms">添付CMSデータ</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効</returns>
    public bool CmsStrDetVerifyMem(CmsStrDetVerifyCtx verifyContext,
      byte[] Data, bool IsLast, out byte[] Ocms, out VerifyResultCollection VerifyResult)
    {
      // Streaming detached verification: the opening call (hStr zero) starts the stream with the
      // detached CMS stored in verifyContext.icms. Each call then feeds the next chunk of original
      // Data, and the IsLast call finalizes, filling Ocms and VerifyResult. Calls that are not
      // last return false with null outputs.
      checkInitialized();

      if (verifyContext == null)
      {
        throw new ArgumentNullException("verifyContext");
      }
      // Same rule as streaming signing: empty Data is rejected only on a middle call. An opening
      // call or a last call may carry no data.
      if (Data == null || Data.Length == 0)
      {
        if (!IsLast && verifyContext.hStr != IntPtr.Zero)
        {
          throw new ArgumentNullException("Data");
        }
      }

      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();

      if (!verifyContext.verifyParam._Fill(out param))
      {
        throw new ArgumentException("verifyContext.verifyParam");
      }

      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // Freeでのマーシャルを抑制

      Ocms = null;
      VerifyResult = null;
      VcertInterop.mem_blk_t icmsBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t dataBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlkFin = new VcertInterop.mem_blk_t();

      bool ret = false;
      try
      {
        if (verifyContext.hStr == IntPtr.Zero)
        {
          // The detached CMS is taken from the context only once, when the stream is opened. Later
          // calls do not pass it again.
          MarshalToMemBlk(ref verifyContext.icms, ref icmsBlk);
          uint r1 = VcertInterop.VCERT_CmsStrDetVerifyInitMem(_contextHandle,
              ref param, ref icmsBlk, out verifyContext.hStr);
          if (r1 != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
          {
            throw new VcertException(r1);
          }
        }

        // Only a null Data skips Update. A non-null empty array is still marshaled and passed to
        // the native update.
        if (Data != null)
        {
          MarshalToMemBlk(ref Data, ref dataBlk);
          uint r2 = VcertInterop.VCERT_CmsStrDetVerifyUpdateMem(_contextHandle,
              ref param, ref verifyContext.hStr, ref dataBlk);
          if (r2 != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
          {
            throw new VcertException(r2);
          }
        }

        if (IsLast)
        {
          // Final produces the output CMS and the verify result. Its return code is mapped the
          // same way as in the block verifiers.
          uint r3 = VcertInterop.VCERT_CmsStrDetVerifyFinalMem(_contextHandle,
                      ref param, ref verifyContext.hStr, out outBlkFin, out result);
          if (r3 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
              r3 == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
          {
            ret = r3 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;

            // Ocms is copied out before the finally block releases outBlkFin with VCERT_FreeMem.
            MarshalFromMemBlk(ref outBlkFin, out Ocms);

            // 署名検証結果
            VerifyResult = new VerifyResultCollection(ref result);
          }
          else
          {
            // 処理失敗
            throw new VcertException(r3);
          }
        }
      }
      finally
      {
        // icmsBlk is set only on the opening call and dataBlk only when Data is non-null. The zero
        // checks skip whichever was never allocated.
        if (icmsBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(icmsBlk.data);
        }
        if (dataBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(dataBlk.data);
        }
        if (outBlkFin.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlkFin.data);
        }
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }

        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// CMS detached署名 ファイルを署名検証します。
    /// </summary>
    /// <param name="Param">署名検証用パラメータ</param>
    /// <param name="Data">原データファイル名</param>
    /// <param name="Icms">分離CMSファイル名</param>
    /// <param name="Ocms">添付CMSファイル名</param>
    /// <param name="VerifyResult">署名検証結果</param>
    /// <returns>true:全署名有効/false:一部署名無効</returns>
    public bool CmsStrDetVerifyFile(CmsVerifyParameters Param, string Data, string Icms,
      string Ocms, out VerifyResultCollection VerifyResult)
    {
      // File form of detached verification using the streaming native entry point, done in one
      // call with no context. Data and Icms paths are required. Ocms is passed as given.
      checkInitialized();

      if (Param == null)
      {
        throw new ArgumentNullException("Param");
      }
      if (string.IsNullOrEmpty(Data))
      {
        throw new ArgumentNullException("Data");
      }
      if (string.IsNullOrEmpty(Icms))
      {
        throw new ArgumentNullException("Icms");
      }

      VcertInterop.verify_param_t param = new VcertInterop.verify_param_t();
      if (!Param._Fill(out param))
      {
        throw new ArgumentException("Param");
      }

      VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();
      result.signNum = 0;         // Freeでのマーシャルを抑制
      VerifyResult = null;
      bool ret = false;

      try
      {
        // Success and partial invalid return VerifyResult. Other codes throw with the native code.
        uint ret1 = VcertInterop.VCERT_CmsStrDetVerifyFile(_contextHandle, ref param,
                    Data, Icms, Ocms, out result);
        if (ret1 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS ||
          ret1 == (uint)VcertInterop.VcertReturn.VCERT_SV_PARTIAL_INVALID)
        {
          ret = ret1 == (uint)VcertInterop.VcertReturn.VCERT_SUCCESS;

          // 署名検証結果
          VerifyResult = new VerifyResultCollection(ref result);
        }
        else
        {
          // 処理失敗
          throw new VcertException(ret1);
        }
      }
      finally
      {
        if (result.signNum > 0)
        {
          VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
        }
        CmsVerifyParameters._Free(ref param);
      }

      return ret;
    }

    /// <summary>
    /// Blob CMS構造を属性結合する
    /// </summary>
    /// <param name="Data">原データ</param>
    /// <param name="Icms">分離CMS（ASN.1形式）</param>
    /// <param name="flag">属性結合を行うかどうか</param>
    /// <returns>CMS構造バイト配列（ASN.1形式）</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="VcertException"></exception>
    public byte[] CmsBlkSignAttachMem(byte[] Data, byte[] Icms, SignAttachFlags flag)
    {
      // Combines the original Data with the detached CMS Icms in one native call. The action is
      // selected by flag, which is cast to uint for the native side. No parameter struct is
      // involved. Both inputs must be non-empty.
      checkInitialized();

      if (Data == null || Data.Length == 0)
      {
        throw new ArgumentNullException("Data");
      }
      if (Icms == null || Icms.Length == 0)
      {
        throw new ArgumentNullException("Icms");
      }

      VcertInterop.mem_blk_t dataBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t icmsBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlk = new VcertInterop.mem_blk_t();

      byte[] Ocms = null;
      try
      {
        MarshalToMemBlk(ref Data, ref dataBlk);
        MarshalToMemBlk(ref Icms, ref icmsBlk);

        // On any code other than VCERT_SUCCESS the method throws, and Ocms is never returned.
        uint r = VcertInterop.VCERT_CmsBlkSignAttachMem(
                  _contextHandle, ref dataBlk, ref icmsBlk, out outBlk, (uint)flag);
        if (r != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
        {
          throw new VcertException(r);
        }

        // The result is copied out before the finally block releases the native output block.
        MarshalFromMemBlk(ref outBlk, out Ocms);
      }
      finally
      {
        if (dataBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(dataBlk.data);
        }
        if (icmsBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(icmsBlk.data);
        }
        if (outBlk.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlk.data);
        }
      }

      return Ocms;
    }

    /// <summary>
    /// ファイル指定によるBlob CMS構造を属性結合する
    /// </summary>
    /// <param name="Data">属性結合対象分離CMSデータ</param>
    /// <param name="Icms">分離CMS</param>
    /// <param name="Ocms">
    /// 属性結合データ (flag = VCERT_SA_ATTACH)
    /// 属性を含まない認証子と一致する認証子情報を削除したCMS(flag = VCERT_SA_DETACH_SAME_SIGNER)
    /// 属性を含まない認証子情報を削除したCMS(flag = VCERT_SA_DETACH_UNKNOWN_SIGNER)
    /// </param>
    /// <param name="flag">0x00:属性結合、0x01:属性を含まない認証子と一致する認証子情報を削除したCMS構造出力、0x02：属性を含まない認証子情報を削除したCMS構造出力</param>
    public void CmsBlkSignAttachFile(string Data, string Icms, string Ocms, SignAttachFlags flag)
    {
      // File form of the attach operation. All three paths must be non-empty, and they are passed
      // to the native call in the order Data, Icms, Ocms together with the flag.
      checkInitialized();

      if (string.IsNullOrEmpty(Data))
      {
        throw new ArgumentNullException("Data");
      }
      if (string.IsNullOrEmpty(Icms))
      {
        throw new ArgumentNullException("Icms");
      }
      if (string.IsNullOrEmpty(Ocms))
      {
        throw new ArgumentNullException("Ocms");
      }

      uint r = VcertInterop.VCERT_CmsBlkSignAttachFile(_contextHandle, Data, Icms, Ocms, (uint)flag);
      if (r != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
      {
        throw new VcertException(r);
      }
    }

    /// <summary>
    /// Blob形式のCMSを属性切り離し（メモリ版）
    /// </summary>
    /// <param name="Icms">分離CMS（ASN.1形式）</param>
    /// <param name="Data">Ocmsに含まれる原データ</param>
    /// <param name="Ocms">Blob CMS構造体（ASN.1形式）</param>
    /// <param name="flag">属性結合を行うかどうか</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="VcertException"></exception>
    public void CmsBlkSignDetachMem(byte[] Icms, out byte[] Data, out byte[] Ocms, SignDetachFlags flag)
    {
      // Splits the CMS Icms in one native call, controlled by flag. The first native output block
      // becomes Data and the second becomes Ocms, so the order of the out arguments decides which
      // array receives which result.
      checkInitialized();

      if (Icms == null || Icms.Length == 0)
      {
        throw new ArgumentNullException("Icms");
      }

      VcertInterop.mem_blk_t inBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlk2 = new VcertInterop.mem_blk_t();

      Data = null;
      Ocms = null;

      try
      {
        MarshalToMemBlk(ref Icms, ref inBlk);

        // Both output blocks are native-allocated and are released separately in the finally
        // block.
        uint r = VcertInterop.VCERT_CmsBlkSignDetachMem(
                  _contextHandle, ref inBlk, out outBlk, out outBlk2, (uint)flag);
        if (r != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
        {
          throw new VcertException(r);
        }

        MarshalFromMemBlk(ref outBlk, out Data);

        MarshalFromMemBlk(ref outBlk2, out Ocms);
      }
      finally
      {
        if (inBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(inBlk.data);
        }
        if (outBlk.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlk.data);
        }
        if (outBlk2.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlk2.data);
        }
      }
    }

    /// <summary>
    /// Blob形式のCMS構造を属性切り離し（ファイル版）
    /// </summary>
    /// <param name="Icms">入力:ファイル指定による分離CMS（ASN.1形式）</param>
    /// <param name="Data">入力:ファイル指定によるOcmsに含まれる原データ</param>
    /// <param name="Ocms">出力:ファイル指定によるBlob CMS構造体（ASN.1形式）</param>
    /// <param name="flag">属性結合を行うかどうか</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="VcertException"></exception>
    public void CmsBlkSignDetachFile(string Icms, string Data, string Ocms, SignDetachFlags flag)
    {
      // File form of the detach operation. All three paths must be non-empty and are passed in the
      // order Icms, Data, Ocms with the flag.
      checkInitialized();

      if (string.IsNullOrEmpty(Icms))
      {
        throw new ArgumentNullException("Icms");
      }
      if (string.IsNullOrEmpty(Data))
      {
        throw new ArgumentNullException("Data");
      }
      if (string.IsNullOrEmpty(Ocms))
      {
        throw new ArgumentNullException("Ocms");
      }

      uint r = VcertInterop.VCERT_CmsBlkSignDetachFile(_contextHandle, Icms, Data, Ocms, (uint)flag);
      if (r != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
      {
        throw new VcertException(r);
      }
    }

    /// <summary>
    /// CMS署名バイト配列から原データを分離し、CMSを生成します。
    /// </summary>
    /// <param name="signDetachContext">署名分離コンテキスト</param>
    /// <param name="Icms">署名データ（ASN.1形式）</param>
    /// <param name="IsLast">最終データ指定フラグ</param>
    /// <param name="Data">分離された原データ</param>
    /// <param name="Ocms">CMS署名構造（ASN.1形式）</param>
    public void CmsStrSignDetachMem(CmsStrSignDetachCtx signDetachContext, byte[] Icms,
      bool IsLast, out byte[] Data, out byte[] Ocms)
    {
      // Streaming detach: each call passes the next chunk of signed CMS. The opening call (hStr
      // zero) runs Init with signDetachContext.flag, later calls run Update and may emit separated
      // original data, and the IsLast call runs Final, which returns the remaining data and the
      // resulting CMS in Ocms. Data holds only this call's share of the original content.
      checkInitialized();

      // An empty chunk is accepted only on the last call. A null Icms leaves inBlk zeroed.
      if (Icms == null || Icms.Length == 0)
      {
        if (!IsLast)
        {
          throw new ArgumentNullException("Icms");
        }
      }

      VcertInterop.mem_blk_t inBlk = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlkData = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t outBlkFin = new VcertInterop.mem_blk_t();

      Data = null;
      Ocms = null;

      try
      {
        if (Icms != null)
        {
          MarshalToMemBlk(ref Icms, ref inBlk);
        }

        uint ret1;
        // Init writes the stream handle into the context and gives no output block, so outBlkData
        // stays zeroed on the opening call.
        if (signDetachContext.hStr == IntPtr.Zero)
        {
          ret1 = VcertInterop.VCERT_CmsStrSignDetachInitMem(_contextHandle,
              ref inBlk, out signDetachContext.hStr, signDetachContext.flag);
        }
        else
        {
          ret1 = VcertInterop.VCERT_CmsStrSignDetachUpdateMem(_contextHandle,
              ref signDetachContext.hStr, ref inBlk, out outBlkData);
        }

        if (ret1 != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
        {
          throw new VcertException(ret1);
        }
        // Update's output is copied into Data and freed immediately. The block is then reset,
        // because outBlkData is reused as Final's out argument. Without the reset, the finally
        // block would free the same pointer a second time on calls that are not last.
        MarshalFromMemBlk(ref outBlkData, out Data);
        if (outBlkData.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlkData.data);
          outBlkData = new VcertInterop.mem_blk_t();
        }

        if (IsLast)
        {
          uint ret2 = VcertInterop.VCERT_CmsStrSignDetachFinalMem(_contextHandle,
                      ref signDetachContext.hStr, out outBlkData, out outBlkFin);
          if (ret2 != (uint)VcertInterop.VcertReturn.VCERT_SUCCESS)
          {
            throw new VcertException(ret2);
          }

          byte[] finData;
          MarshalFromMemBlk(ref outBlkData, out finData);
          // Example: Update emits 64 bytes and Final emits 16, so Data becomes 80 bytes with
          // Update's part first. If only one step produced data, that array is used; if neither
          // did, Data stays null.
          if (Data != null && finData != null)
          {
            byte[] joined = new byte[Data.Length + finData.Length];
            Array.Copy(Data, 0, joined, 0, Data.Length);
            Array.Copy(finData, 0, joined, Data.Length, finData.Length);
            Data = joined;
          }
          else
          {
            Data = Data ?? finData;
          }

          // Ocms is filled only on the last call. Earlier calls leave it null.
          MarshalFromMemBlk(ref outBlkFin, out Ocms);
        }
      }
      finally
      {
        if (inBlk.data != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(inBlk.data);
        }
        // After the reset, outBlkData here holds only Final's data block, if any, so each native
        // block is released exactly once.
        if (outBlkData.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlkData.data);
        }
        if (outBlkFin.data != IntPtr.Zero)
        {
          VcertInterop.VCERT_FreeMem(_contextHandle, outBlkFin.data);
        }
      }
    }
  }
}
