using System;
using System.Runtime.InteropServices;
using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
  public partial class VcertObject
  {
    /// <summary>
    /// Процедура проверки подписи под FRAGMENTOM сообщения в потоковом режиме
    /// </summary>
    /// <param name="verifyContext">Контекст проверки подписи под FRAGMENTOM сообщения</param>
    /// <param name="Data">Фрагмент встроенной ЭП сообщения помещаемой в МЕМ для проверки подписи</param>
    /// <param name="IsLast">Признак, указывающий является ли данный фрагмент заключительным или нет</param>
    /// <param name="SignOut">Возможно null или извлеченная из подписи ЭП в случае <c>verifyContext.vp.DeleteSignature = true</c></param>
    /// <param name="VerifyResult">Возможно null или результат проверки каждой ЭП из подписи</param>
    /// <returns>True если проверка прошла успешно или False</returns>
    public bool StreamVerifyMem(StreamVerifyCtx verifyContext, Byte[] Data,
      bool IsLast, out Byte[] SignOut, out VerifyResultCollection VerifyResult)
    {
      checkInitialized();
      if (verifyContext == null) throw new ArgumentNullException("verifyContext");
      if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");

      SignOut = null;

      VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t sign = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t out_data = new VcertInterop.mem_blk_t();

      VcertInterop.verify_param_t verifyParam = new VcertInterop.verify_param_t();
      if (!verifyContext.vp._Fill(out verifyParam)) throw new ArgumentException("verifyContext.vp");

      // The stream flag is OR-ed in after _Fill so that it is kept whatever the caller's
      // parameters contain.
      verifyParam.flag |= (uint)VcertInterop.VCERT_VERIFY_FLAGS.VCTV_STREAM;

      VcertInterop.verify_result_t verifyResult = new VcertInterop.verify_result_t();
      verifyResult.signNum = 0;

      VerifyResult = null;
      // The initial value only matters if an exception leaves the try block. On normal paths res
      // is always overwritten by the native calls.
      uint res = 0xE0700019;

      try
      {        
        // A zero ctx means the first fragment. The native stream context is created once and kept
        // in verifyContext for the later fragments.
        if (verifyContext.ctx == IntPtr.Zero)
        {
          // The stored signature si is passed to init only when present. Otherwise an empty block
          // is passed.
          if (verifyContext.si != null && verifyContext.si.Length > 0)
          {
            sign.len = verifyContext.si.Length;
            sign.data = Marshal.AllocHGlobal(verifyContext.si.Length);
            Marshal.Copy(verifyContext.si, 0, sign.data, verifyContext.si.Length);
          }
          res = VcertInterop.VCERT_StrVerifyInitMem(_contextHandle, ref verifyParam, ref sign,
            out verifyContext.ctx);
          if (res > 0) throw new VcertException(res);
        }

        data.len = Data.Length;
        data.data = Marshal.AllocHGlobal(Data.Length);
        Marshal.Copy(Data, 0, data.data, Data.Length);

        res = VcertInterop.VCERT_StrVerifyUpdateMem(_contextHandle, ref verifyParam,
            ref verifyContext.ctx, ref data);
        if (res > 0) throw new VcertException(res);

        if (IsLast)
        {
          res = VcertInterop.VCERT_StrVerifyFinalMem(_contextHandle, ref verifyParam,
            ref verifyContext.ctx, ref out_data, ref verifyResult);
          // This code is accepted like success, so VerifyResult is still built from the
          // per-signature results. The method then returns false, because only 0 yields true.
          if (res == 0 || res == 0xE0700019)
          {
            // Stripped signature bytes are copied out only when DeleteSignature was requested and
            // the library produced them. Otherwise SignOut stays null.
            if (verifyContext.vp.DeleteSignature && out_data.len > 0)
            {
              SignOut = new Byte[out_data.len];
              Marshal.Copy(out_data.data, SignOut, 0, out_data.len);
            }

            VerifyResult = new VerifyResultCollection(ref verifyResult);
          }
          else throw new VcertException(res);
        }
      }
      finally
      {
        if (data.data != IntPtr.Zero) Marshal.FreeHGlobal(data.data);
        if (sign.data != IntPtr.Zero) Marshal.FreeHGlobal(sign.data);
        if (out_data.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, out_data.data);
        // The native verify result is freed only when it holds signatures. With signNum still 0
        // nothing was allocated for it.
        if (verifyResult.signNum > 0)
          VcertInterop.VCERT_FreeVerifyResult(this._contextHandle, ref verifyResult);

        VerifyParameters._Free(ref verifyParam);
      }

      // A non-final fragment returns true once its update succeeds. No VerifyResult is produced
      // until IsLast.
      return (res == 0);
    }

    /// <summary>
    /// Процедура проверки подписи под FRAGMENTOM сообщения
    /// </summary>
    /// <param name="Param">Параметры проверки подписи под FRAGMENTOM сообщения. Обязательно должен быть установлен признак открепленной ЭП.</param>
    /// <param name="Data">Путь к файлу данных</param>
    /// <param name="SignIn">Путь к файлу подписи под данными</param>
    /// <param name="SignOut">Поле игнорируется для откреплённой подписи</param>    
    /// <param name="VerifyResult">Возможно null или результат проверки каждой ЭП из подписи</param>
    /// <returns>True если проверка прошла успешно или False</returns>
    public bool StreamVerifyFile(VerifyParameters Param, string Data, string SignIn,
      string SignOut, out VerifyResultCollection VerifyResult)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("Param");
      if (SignIn == null || SignIn.Length <= 0) throw new ArgumentNullException("SignIn");
      // Only detached PKCS7 signatures are accepted here, so Data names the content file and
      // SignIn the separate signature file.
      if (!Param.Detached) throw new ArgumentException("Attached signatures not supported");
      if (!Param.Pkcs7) throw new ArgumentException("Pkcs7 property must be set");      
      if (Data == null || Data.Length <= 0) throw new ArgumentNullException("Data");
      // SignOut is required only when the signature is to be removed.
      if (Param.DeleteSignature && SignOut == null) throw new ArgumentNullException("SignOut");

      VcertInterop.verify_param_t verifyParam = new VcertInterop.verify_param_t();
      if (!Param._Fill(out verifyParam)) throw new ArgumentException("Param");

      verifyParam.flag |= (uint)VcertInterop.VCERT_VERIFY_FLAGS.VCTV_STREAM;

      VcertInterop.verify_result_t verifyResult = new VcertInterop.verify_result_t();
      verifyResult.signNum = 0;

      uint res = 0xE0700019;

      try
      {
        res = VcertInterop.VCERT_StrVerifyFile(_contextHandle, ref verifyParam, Data,
      SignIn, SignOut, ref verifyResult);
        // As in the memory variant, this code still yields a VerifyResult but makes the method
        // return false.
        if (res == 0 || res == 0xE0700019)
          VerifyResult = new VerifyResultCollection(ref verifyResult);
        else
          throw new VcertException(res);        
      }
      finally
      {
        if (verifyResult.signNum > 0)
          VcertInterop.VCERT_FreeVerifyResult(this._contextHandle, ref verifyResult);

        VerifyParameters._Free(ref verifyParam);
      }

      return (res == 0);
    }

    /// <summary>
    /// Процедура зашифрования FRAGMENTA сообщения в потоковом режиме
    /// </summary>
    /// <param name="encrContext">Контекст зашифрования FRAGMENTA сообщения. Поле <c>ep.Detach</c> игнорируется и всегда равно <c>true</c> т.к. более одного внутреннего блока создаваемого сообщения невозможно в этом режиме.</param>
    /// <param name="Data">Фрагмент содержимого сообщения возможно нулевой длины, помещаемый в МЕМ для подписи.</param>
    /// <param name="IsLast">Признак, указывающий является ли данный фрагмент заключительным или нет</param>
    /// <returns>Фрагмент в виде массива байт созданного сообщения</returns>
    public Byte[] StreamEncrMem(StreamEncrCtx encrContext, byte[] Data, bool IsLast)
    {
      checkInitialized();
      if (encrContext == null) throw new ArgumentNullException("encrContext");
      if (Data == null) throw new ArgumentNullException("Data");

      Byte[] Crypt = null;

      VcertInterop.encrypt_param_t encrParam = new VcertInterop.encrypt_param_t();
      try
      {
        encrContext.ep._Fill(ref encrParam);
      }
      catch (ArgumentException e)
      {
        // _Fill failures are rewrapped so the caller sees a single parameter name, with the
        // original exception kept as the inner one.
        throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", e);
      }

      VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t crypt = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t last_block = new VcertInterop.mem_blk_t();

      try
      {        
        // The first call creates the native encryption context and stores it in encrContext for
        // the following fragments.
        if (encrContext.ctx == IntPtr.Zero)
        {
          uint res = VcertInterop.VCERT_StrEncryptInitMem(_contextHandle, ref encrParam,
            out encrContext.ctx);
          if (res > 0) throw new VcertException(res);
        }

        data.len = Data.Length;
        data.data = Marshal.AllocHGlobal(Data.Length);
        Marshal.Copy(Data, 0, data.data, Data.Length);

        uint res2 = VcertInterop.VCERT_StrEncryptUpdateMem(_contextHandle, ref encrParam,
            ref encrContext.ctx, ref data, ref crypt);
        if (res2 > 0) throw new VcertException(res2);

        if (IsLast)
        {
          uint res3 = VcertInterop.VCERT_StrEncryptFinalMem(_contextHandle, ref encrParam,
            ref encrContext.ctx, ref last_block);
          if (res3 > 0) throw new VcertException(res3);

          // On the last fragment the update output comes first and the final block is appended
          // after it. For example, 64 bytes plus 16 bytes give an 80-byte array with the final
          // block at offset 64.
          if (crypt.len > 0 || last_block.len > 0)
          {
            Crypt = new Byte[crypt.len + last_block.len];
            if (crypt.len > 0) Marshal.Copy(crypt.data, Crypt, 0, crypt.len);
            if (last_block.len > 0) Marshal.Copy(last_block.data, Crypt, crypt.len, last_block.len);
          }
        }
        else
        {
          // An intermediate fragment may produce no output. In that case null is returned and the
          // caller must allow for it.
          if (crypt.len > 0)
          {
            Crypt = new Byte[crypt.len];
            Marshal.Copy(crypt.data, Crypt, 0, crypt.len);
          }
        }
      }
      finally
      {
        if (data.data != IntPtr.Zero) Marshal.FreeHGlobal(data.data);
        // Output blocks are allocated by the library and must go back through VCERT_FreeMem, not
        // FreeHGlobal.
        if (crypt.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, crypt.data);
        if (last_block.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, last_block.data);

        EncryptParameters._Free(ref encrParam);
      }

      return Crypt;
    }

    /// <summary>
    /// Процедура зашифрования файла
    /// </summary>
    /// <param name="Param">Параметры зашифорвания FRAGMENTA сообщения. Поле <c>ep.Detach</c> игнорируется и всегда равно <c>true</c> т.к. более одного внутреннего блока создаваемого сообщения невозможно в этом режиме.</param>
    /// <param name="FileIn">Полный путь к файлу открытого текста</param>
    /// <param name="FileOut">Полный путь к файлу создаваемого сообщения</param>
    public void StreamEncryptFile(EncryptParameters Param, string FileIn, string FileOut)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("EncryptParameters");
      if (FileIn == null || FileIn.Length == 0) throw new ArgumentNullException("FileIn");
      if (FileOut == null || FileOut.Length == 0) throw new ArgumentNullException("FileOut");
      // Paths longer than 259 characters are rejected before the native call.
      if (FileIn.Length > 259) throw new ArgumentException("file name too long", "FileIn");
      if (FileOut.Length > 259) throw new ArgumentException("file name too long", "FileOut");
      // At least one receiver is required before any native work is done.
      if (Param.Receivers.Count <= 0)
        throw new ArgumentException("number of receivers cannot be 0", "EncryptParameters");

      VcertInterop.encrypt_param_t encrParam = new VcertInterop.encrypt_param_t();
      try
      {
        Param._Fill(ref encrParam);
      }
      catch (ArgumentException e)
      {
        throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", e);
      }

      try
      {
        uint res = VcertInterop.VCERT_StrEncryptFile(_contextHandle, ref encrParam,
              FileIn, FileOut);
        if (res != 0) throw new VcertException(res);
      }
      finally
      {
        EncryptParameters._Free(ref encrParam);
      }
    }

    /// <summary>
    /// Процедура расшифрования FRAGMENTA сообщения в пототковом режиме.
    /// </summary>
    /// <param name="decrContext">Контекст расшифрования FRAGMENTA сообщения</param>
    /// <param name="Crypt">Фрагмент сообщения возможно нулевой длины, помещаемый в МЕМ для расшифрования.</param>
    /// <param name="IsLast">Признак, указывающий является ли данный фрагмент заключительным или нет</param>
    /// <param name="DecRes">Возможно null или информация об отправителе, атрибутах защиты и параметрах безопасности EnvelopedData PKCS7 сообщения.</param>
    /// <returns>Фрагмент расшифрованного сообщения в виде массива байт или null.</returns>
    public Byte[] StreamDecrMem(StreamDecrCtx decrContext, byte[] Crypt, bool IsLast, out DecryptResult DecRes)
    {
      checkInitialized();
      if (decrContext == null) throw new ArgumentNullException("decrContext");
      if (Crypt == null || Crypt.Length == 0) throw new ArgumentNullException("Crypt");

      VcertInterop.decrypt_param_t decParam = new VcertInterop.decrypt_param_t();
      if(!decrContext.dp._Fill(out decParam, true)) throw new ArgumentException("decryptParam");

      // The stream flag is added on top of whatever the parameters set, so every call of this
      // method runs in streaming mode.
      decParam.flag |= (uint)VcertInterop.VCERT_DECRYPT_FLAGS.VCRD_STREAM;

      Byte[] Data = null;

      VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t crypt = new VcertInterop.mem_blk_t();
      VcertInterop.decrypt_result_t decrResult = new VcertInterop.decrypt_result_t();

      UInt32 last_block_len = 0;
      IntPtr decr_res_ptr = IntPtr.Zero;
      DecRes = null;

      try
      {        
        // A zero ctx marks the first call of a stream. The init step creates the native context
        // and stores it back into decrContext for the later calls.
        if (decrContext.ctx == IntPtr.Zero)
        {
          crypt.len = Crypt.Length;
          crypt.data = Marshal.AllocHGlobal(Crypt.Length);
          Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);

          uint res = VcertInterop.VCERT_StrDecryptInitMem(_contextHandle, ref decParam, ref crypt, ref last_block_len, out decrContext.ctx);
          // Before the last fragment, a block that is too short is reported as a caller format
          // error. On the last fragment the same code falls through and is thrown as a
          // VcertException.
          if (!IsLast && res == 0xE0700083) throw new ArgumentException("Слишком короткий блок для корректной обработки фрагмента данных возможно неправильный формат PKCS7");
          if (res > 0) throw new VcertException(res);

          // When the first fragment holds too little for the library to report a trailing block,
          // nothing is decrypted yet and the call returns null without touching the context's
          // carried block.
          if (last_block_len == 0) return null;

          decrContext.last_block = new Byte[last_block_len];
          // Keep the trailing last_block_len bytes of this first fragment. The library did not
          // consume them, so they are fed again below. For example, a 100-byte fragment with a
          // 12-byte tail stores bytes 88..99.
          Array.ConstrainedCopy(Crypt, Crypt.Length - (int)last_block_len, decrContext.last_block, 0, (int)last_block_len);
        }

        // The first-call buffer is released here so the branches below can reallocate crypt
        // without leaking it.
        if (crypt.data != IntPtr.Zero) Marshal.FreeHGlobal(crypt.data);
        crypt.data = IntPtr.Zero;

        if (decrContext.last_block.Length > 0)
        {
          // last_block_len is still non-zero only on the call that ran the init step. Then the
          // update gets just the unconsumed tail, because the rest of this fragment was already
          // consumed.
          if (last_block_len > 0)
          {
            crypt.len = decrContext.last_block.Length;
            crypt.data = Marshal.AllocHGlobal(decrContext.last_block.Length);
            Marshal.Copy(decrContext.last_block, 0, crypt.data, decrContext.last_block.Length);
          }
          else
          {
            // On later calls the carried tail goes in front of the new fragment so the library
            // sees a continuous byte stream. For example, a 12-byte carry plus a 100-byte fragment
            // gives a 112-byte buffer, with the new data starting at offset 12.
            crypt.len = decrContext.last_block.Length + Crypt.Length;
            crypt.data = Marshal.AllocHGlobal(crypt.len);
            Marshal.Copy(decrContext.last_block, 0, crypt.data, decrContext.last_block.Length);
            Marshal.Copy(Crypt, 0, (IntPtr)((long)crypt.data + decrContext.last_block.Length), Crypt.Length);
          }
        }
        else
        {
          crypt.len = Crypt.Length;
          crypt.data = Marshal.AllocHGlobal(Crypt.Length);
          Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);
        }

        uint res2 = VcertInterop.VCERT_StrDecryptUpdateMem(_contextHandle, ref decParam, ref decrContext.ctx, ref crypt,
          ref last_block_len, ref data);
        if (res2 > 0) throw new VcertException(res2);

        if (last_block_len > 0)
        {
          decrContext.last_block = new Byte[last_block_len];
          // The new tail is taken from the end of the combined native buffer, not from Crypt,
          // because it may include carried bytes as well as new ones.
          Marshal.Copy((IntPtr)((long)crypt.data + crypt.len - (int)last_block_len), decrContext.last_block, 0, (int)last_block_len);
        }
        else
          decrContext.last_block = new Byte[0];

        if (data.len > 0)
        {
          Data = new Byte[data.len];
          Marshal.Copy(data.data, Data, 0, data.len);
        }

        if (IsLast)
        {
          // Leftover unconsumed bytes after the final fragment mean the message was cut short.
          // This reports the same code that init uses for a block that is too short.
          if (last_block_len > 0) throw new VcertException(0xE0700083);

          // The result struct is passed through unmanaged memory so the library can fill it, and
          // it is read back into decrResult only after a successful final call.
          decr_res_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(decrResult));
          Marshal.StructureToPtr(decrResult, decr_res_ptr, false);

          uint res3 = VcertInterop.VCERT_StrDecryptFinalMem(_contextHandle, ref decParam, ref decrContext.ctx, decr_res_ptr);
          if (res3 > 0) throw new VcertException(res3);

          decrResult = (VcertInterop.decrypt_result_t)Marshal.PtrToStructure(decr_res_ptr, typeof(VcertInterop.decrypt_result_t));
          DecRes = new DecryptResult(ref decrResult);
        }
      }
      finally
      {
        if (crypt.data != IntPtr.Zero) Marshal.FreeHGlobal(crypt.data);
        if (data.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, data.data);
        // decrResult is refreshed from native memory only after success. On any failure
        // sender.fields stays at its default, so the native result is not freed.
        if (decrResult.sender.fields > 0)
          VcertInterop.VCERT_FreeDecryptResult(this._contextHandle, decr_res_ptr);
        if (decr_res_ptr != IntPtr.Zero) Marshal.FreeHGlobal(decr_res_ptr);

        DecryptParameters._Free(ref decParam);
      }

      return Data;
    }

    /// <summary>
    /// Процедура расшифрования файла.
    /// </summary>
    /// <param name="Param">Параметры расшифровывания FRAGMENTA сообщения</param>
    /// <param name="FileIn">Полный путь к файлу создаваемого сообщения</param>
    /// <param name="FileOut">Полный путь к файлу восстанавливаемого открытого текста</param>
    /// <param name="DecRes">Информация об отправителе, атрибутах защиты и параметрах безопасности EnvelopedData PKCS7 сообщения</param>
    public void StreamDecryptFile(DecryptParameters Param, string FileIn, string FileOut,
      out DecryptResult DecRes)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("DecryptParameters");
      if (FileIn == null || FileIn.Length == 0) throw new ArgumentNullException("FileIn");
      if (FileOut == null || FileOut.Length == 0) throw new ArgumentNullException("FileOut");
      if (FileIn.Length > 259) throw new ArgumentException("file name too long", "FileIn");
      if (FileOut.Length > 259) throw new ArgumentException("file name too long", "FileOut");
      if (!Param.Pkcs7) throw new ArgumentException("Pkcs7 property must be set");

      VcertInterop.decrypt_param_t decParam = new VcertInterop.decrypt_param_t();
      // The stream flag is added after _Fill, as in the memory variant.
      if (!Param._Fill(out decParam, true)) throw new ArgumentException("Param");
      decParam.flag |= (uint)VcertInterop.VCERT_DECRYPT_FLAGS.VCRD_STREAM;

      VcertInterop.decrypt_result_t decrResult = new VcertInterop.decrypt_result_t();
      // The unmanaged result buffer is created before the try block, and the result is read back
      // only after the call reports 0.
      IntPtr decr_res_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(decrResult));
      Marshal.StructureToPtr(decrResult, decr_res_ptr, false);
      
      try
      {
        uint res = VcertInterop.VCERT_StrDecryptFile(_contextHandle, ref decParam,
          FileIn, FileOut, decr_res_ptr);
        if (res != 0) throw new VcertException(res);

        decrResult = (VcertInterop.decrypt_result_t)Marshal.PtrToStructure(decr_res_ptr,
          typeof(VcertInterop.decrypt_result_t));
        DecRes = new DecryptResult(ref decrResult);
      }
      finally
      {
        // A failed call leaves decrResult at its default, so the native result is freed only after
        // a successful read-back.
        if (decrResult.sender.fields > 0)
          VcertInterop.VCERT_FreeDecryptResult(this._contextHandle, decr_res_ptr);
        Marshal.FreeHGlobal(decr_res_ptr);

        DecryptParameters._Free(ref decParam);
      }
    }

    /// <summary>
    /// Процедура получить информацию о сообщении, находящемся в МЕМ
    /// </summary>
    /// <param name="Crypt">Фрагмент EnvelopedData сообщения</param>
    /// <param name="EncInfoRes">Информация об отправителе, атрибутах защиты и параметрах безопасности EnvelopedData PKCS7 сообщения.</param>
    public void StreamEncryptedInfoMem(Byte[] Crypt, out EncryptedInfoResult EncInfoRes)
    {
      checkInitialized();
      if (Crypt == null || Crypt.Length == 0) throw new ArgumentNullException("Crypt");

      VcertInterop.mem_blk_t crypt = new VcertInterop.mem_blk_t();
      VcertInterop.encrypted_info_result_t encrInfoRes = new VcertInterop.encrypted_info_result_t();

      try
      {
        crypt.len = Crypt.Length;
        crypt.data = Marshal.AllocHGlobal(Crypt.Length);
        Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);

        // A non-zero return code is thrown as a VcertException before any conversion.
        uint res = VcertInterop.VCERT_StrEncryptedInfoMem(this._contextHandle, ref crypt,
          out encrInfoRes);
        if (res > 0) throw new VcertException(res);

        EncInfoRes = new EncryptedInfoResult(ref encrInfoRes);
      }
      finally
      {
        if (crypt.data != IntPtr.Zero) Marshal.FreeHGlobal(crypt.data);
        // The native info result is always released, even when building EncInfoRes throws.
        VcertInterop.VCERT_FreeEncryptedInfoResult(_contextHandle, ref encrInfoRes);
      }
    }

    /// <summary>
    /// Процедура получить информацию о сообщении, находящемся в файле
    /// </summary>    
    /// <param name="EncFileName">Полный путь к файлу EnvelopedData сообщения</param>
    /// <param name="EncInfoRes">Информация об отправителе, атрибутах защиты и параметрах безопасности EnvelopedData PKCS7 сообщения.</param>
    public void StreamEncryptedInfoFile(String EncFileName, out EncryptedInfoResult EncInfoRes)
    {
      checkInitialized();
      if (EncFileName == null || EncFileName.Equals(""))
        throw new ArgumentNullException("EncFileName");

      VcertInterop.encrypted_info_result_t encrInfoRes = new VcertInterop.encrypted_info_result_t();

      try
      {
        // A non-zero return code is thrown here too, and the free in finally always runs.
        uint res = VcertInterop.VCERT_StrEncryptedInfoFile(_contextHandle, EncFileName, out encrInfoRes);
        if (res > 0) throw new VcertException(res);

        EncInfoRes = new EncryptedInfoResult(ref encrInfoRes);
      }
      finally
      {
        VcertInterop.VCERT_FreeEncryptedInfoResult(_contextHandle, ref encrInfoRes);
      }
    }

    /// <summary>
    /// Процедура создания блочной CMS ЧСП SignedData в виде присоединенной подписи в памяти.
    /// Отправитель в результате выполнения процедуры уже вычислен. Также помещается в сообщение в атрибутах подписчика продолжительность действия ключа.
    /// </summary>
    /// <param name="Param">Параметры подписи сообщения.</param>
    /// <param name="Data">Данные c памяти, на которые формируется ЭП SignedData</param> 
    /// <returns>Формируемая ЭП</returns>    
    public Byte[] CmsBlkAttSignMem(CmsSignParameters Param, Byte[] Data)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("Param");
      if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");

      Byte[] Ocms;
      VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t ocms = new VcertInterop.mem_blk_t();

      VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
      // VCTS_NO_CONTEXT is set before _Fill so the filled parameters build on this flag.
      signParam.flag = (uint)VcertInterop.VCERT_SIGN_FLAGS.VCTS_NO_CONTEXT;
      if (!Param._Fill(ref signParam)) throw new ArgumentException("Param");

      try
      {
        data.len = Data.Length;
        data.data = Marshal.AllocHGlobal(Data.Length);
        Marshal.Copy(Data, 0, data.data, Data.Length);

        uint res = VcertInterop.VCERT_CmsBlkAttSignMem(_contextHandle, ref signParam,
          ref data, ref ocms);
        if (res > 0) throw new VcertException(res);

        // The whole native signature is copied into a managed array before the native block is
        // freed in finally.
        Ocms = new Byte[ocms.len];
        Marshal.Copy(ocms.data, Ocms, 0, ocms.len);
      }
      finally
      {
        if (data.data != IntPtr.Zero) Marshal.FreeHGlobal(data.data);
        if (ocms.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, ocms.data);

        CmsSignParameters._Free(ref signParam);
      }

      return Ocms;
    }

    /// <summary>
    /// Процедура создания блочной CMS ЧСП SignedData в виде присоединенной подписи в файле.
    /// Отправитель в результате выполнения процедуры уже вычислен. Также помещается в сообщение в атрибутах подписчика продолжительность действия ключа.
    /// </summary> 
    /// <param name="Param">Параметры подписи сообщения.</param>
    /// <param name="Data">Файл, на который формируется подпись SignedData</param> 
    /// <param name="Ocms">Формируемый файл с ЭП SignedData</param>
    public void CmsBlkAttSignFile(CmsSignParameters Param, string Data, string Ocms)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("Param");
      if (String.IsNullOrEmpty(Data)) throw new ArgumentNullException("Data");
      if (String.IsNullOrEmpty(Ocms)) throw new ArgumentNullException("Ocms");

      VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
      if (!Param._Fill(ref signParam)) throw new ArgumentException("Param");

      try
      {
        uint res = VcertInterop.VCERT_CmsBlkAttSignFile(_contextHandle, ref signParam,
          Data, Ocms);
        if (res > 0) throw new VcertException(res);
      }
      finally
      {
        CmsSignParameters._Free(ref signParam);
      }
    }

    /// <summary>
    /// Процедура создания потоковой CMS ЧСП SignedData в виде присоединенной подписи в памяти, при этом отправитель в результате выполнения процедуры уже вычислен, также помещается в
    /// сообщение в атрибутах подписчика продолжительность действия ключа.
    /// </summary>
    /// <param name="Data">Массив байт подписываемых данных возможно пустой если IsLast = false.</param>    
    /// <param name="IsLast">Признак указывающий является ли данный фрагмент заключительным или нет.</param> 
    /// <param name="signContext">Контекст потокового формирования CMS подписи.</param> 
    /// <returns>Часть формируемой присоединенной SignedData подписи.</returns>   
    public Byte[] CmsStrAttSignMem(CmsStrAttSignCtx signContext, Byte[] Data, bool IsLast)
    {
      checkInitialized();
      if (signContext == null) throw new ArgumentNullException("signContext");
      // Empty or null data is allowed only on the last call, which then just finishes the
      // signature.
      if ((Data == null || Data.Length == 0) && !IsLast) throw new ArgumentNullException("Data");

      Byte[] Ocms = null;
      VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t ocms_intermediate = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t ocms_last = new VcertInterop.mem_blk_t();

      VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
      if (!signContext.signParam._Fill(ref signParam)) throw new ArgumentException("signContext.signParam");

      try
      {
        Byte[] ocms_intermediate_bytes = null;
        Byte[] ocms_last_bytes = null;
        
        // With null Data the block stays empty, and only the final step produces output.
        if(Data != null)
        {
          data.len = Data.Length;
          data.data = Marshal.AllocHGlobal(Data.Length);
          Marshal.Copy(Data, 0, data.data, Data.Length);
        }

        // The first call only initialises the native context from the data and yields no output
        // block. Later calls update the context and may return an intermediate block.
        uint res = signContext.hStr == IntPtr.Zero ?
          VcertInterop.VCERT_CmsStrAttSignInitMem(_contextHandle, ref signParam,
          ref data, ref signContext.hStr) :
          VcertInterop.VCERT_CmsStrAttSignUpdateMem(_contextHandle, ref signParam,
          ref signContext.hStr, ref data, out ocms_intermediate);
        if (res > 0) throw new VcertException(res);

        if (ocms_intermediate.len > 0)
        {
          ocms_intermediate_bytes = new Byte[ocms_intermediate.len];
          Marshal.Copy(ocms_intermediate.data, ocms_intermediate_bytes, 0, ocms_intermediate.len);
        }

        if (IsLast)
        { 
          res = VcertInterop.VCERT_CmsStrAttSignFinalMem(_contextHandle, ref signParam,
            ref signContext.hStr, out ocms_last);
          if (res > 0)
            throw new VcertException(res);

          // The final call always yields a block, which is appended after any intermediate output
          // of the same call.
          ocms_last_bytes = new Byte[ocms_last.len];
          Marshal.Copy(ocms_last.data, ocms_last_bytes, 0, ocms_last.len);
        }

        // When only one of the two parts exists it is returned as it is. Null is returned when a
        // non-final call yields nothing.
        if (ocms_intermediate_bytes != null && ocms_last_bytes != null)
        {
          Ocms = new Byte[ocms_intermediate_bytes.Length + ocms_last_bytes.Length];
          Array.Copy(ocms_intermediate_bytes, 0, Ocms, 0, ocms_intermediate_bytes.Length);
          Array.Copy(ocms_last_bytes, 0, Ocms, ocms_intermediate_bytes.Length, ocms_last_bytes.Length);
        }
        else
          Ocms = ocms_intermediate_bytes ?? ocms_last_bytes;        
      }
      finally
      {
        if (data.data != IntPtr.Zero) Marshal.FreeHGlobal(data.data);
        if (ocms_intermediate.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, ocms_intermediate.data);
        if (ocms_last.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, ocms_last.data);

        CmsSignParameters._Free(ref signParam);
      }

      return Ocms;
    }

    /// <summary>
    /// Процедура создания потоковой присоединенной CMS ЧСП SignedData в виде присоединенной подписи в файле.
    /// </summary>     
    /// <param name="Param">Параметры подписи сообщения.</param>
    /// <param name="Data">Подписываемые данные.</param>
    /// <param name="Ocms">Формируемая подпись.</param>
    public void CmsStrAttSignFile(CmsSignParameters Param, String Data, String Ocms)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("Param");
      if (String.IsNullOrEmpty(Data)) throw new ArgumentNullException("Data");
      if (String.IsNullOrEmpty(Ocms)) throw new ArgumentNullException("Ocms");

      VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
      if (!Param._Fill(ref signParam)) throw new ArgumentException("Param");

      try
      {
        uint res = VcertInterop.VCERT_CmsStrAttSignFile(_contextHandle, ref signParam,
          Data, Ocms);
        if (res > 0) throw new VcertException(res);
      }
      finally
      {
        CmsSignParameters._Free(ref signParam);
      }
    }

    /// <summary>
    /// Процедура создания/добавления блочной CMS ЧСП SignedData в виде открепленной подписи в памяти.
    /// Отправитель в результате выполнения процедуры уже вычислен. Также помещается в сообщение в атрибутах подписчика продолжительность действия ключа.
    /// </summary>
    /// <param name="Param">Параметры подписи сообщения.</param>
    /// <param name="Data">Данные c памяти, на которые формируется ЭП SignedData</param> 
    /// <param name="Icms">Существующая ЭП в памяти.Если ЭП нет,то равно null.</param>
    /// <returns>Новая или дополненная исходная ЭП.</returns> 
    public Byte[] CmsBlkDetSignMem(CmsSignParameters Param, Byte[] Data, Byte[] Icms)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("Param");
      if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");

      Byte[] Ocms;
      VcertInterop.mem_blk_t in_data = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t icms = new VcertInterop.mem_blk_t();
      VcertInterop.mem_blk_t ocms = new VcertInterop.mem_blk_t();

      VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
      // VCTS_NO_CONTEXT is set before _Fill so the filled parameters build on this flag.
      signParam.flag = (uint)VcertInterop.VCERT_SIGN_FLAGS.VCTS_NO_CONTEXT;
      if (!Param._Fill(ref signParam)) throw new ArgumentException("Param");

      try
      {
        in_data.len = Data.Length;
        in_data.data = Marshal.AllocHGlobal(Data.Length);
        Marshal.Copy(Data, 0, in_data.data, Data.Length);

        // A null or empty existing signature leaves icms empty, so a new signature is created
        // instead of extending one.
        if (Icms != null && Icms.Length > 0)
        {
          icms.len = Icms.Length;
          icms.data = Marshal.AllocHGlobal(Icms.Length);
          Marshal.Copy(Icms, 0, icms.data, Icms.Length);
        }

        uint res = VcertInterop.VCERT_CmsBlkDetSignMem(_contextHandle, ref signParam,
          ref in_data, ref icms, out ocms);
        if (res > 0) throw new VcertException(res);

        Ocms = new Byte[ocms.len];
        Marshal.Copy(ocms.data, Ocms, 0, ocms.len);
      }
      finally
      {
        if (in_data.data != IntPtr.Zero) Marshal.FreeHGlobal(in_data.data);
        // icms was allocated here, so it is released with FreeHGlobal. The library's output block
        // goes through VCERT_FreeMem.
        if (icms.data != IntPtr.Zero) Marshal.FreeHGlobal(icms.data);
        if (ocms.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(this._contextHandle, ocms.data);

        CmsSignParameters._Free(ref signParam);
      }

      return Ocms;
    }

    /// <summary>
    /// Процедура создания/добавления блочной CMS ЧСП SignedData в виде открепленной подписи в файле.
    /// Отправитель в результате выполнения процедуры уже вычислен. Также помещается в сообщение в атрибутах подписчика продолжительность действия ключа.
    /// </summary>
    /// <param name="Param">Параметры подписи сообщения.</param>
    /// <param name="Data">Файл, на который формируется ЭП SignedData</param> 
    /// <param name="Icms">Существующая ЭП в файле.Если ЭП нет,то равно null.</param>
    /// <param name="Ocms">Новая или дополненная исходная ЭП.</param>
    public void CmsBlkDetSignFile(CmsSignParameters Param, string Data, string Icms,
      string Ocms)
    {
      checkInitialized();
      if (Param == null) throw new ArgumentNullException("Param");
      if (String.IsNullOrEmpty(Data)) throw new ArgumentNullException("Data");
      if (String.IsNullOrEmpty(Ocms)) throw new ArgumentNullException("Ocms");

      VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
      if (!Param._Fill(ref signParam)) throw new ArgumentException("Param");

      try
      {
        // Icms is passed as given and may be null when no existing signature file is to be
        // extended.
        uint res = VcertInterop.VCERT_CmsBlkDetSignFile(_contextHandle, ref signParam,
          Data, Icms, Ocms);
        if (res > 0) throw new VcertException(res);
      }
      finally
      {
        CmsSignParameters._Free(ref signParam);
      }
    }
  }
}
