using System;
using System.Runtime.InteropServices;
using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
    /// <summary>
    /// This class is the main element through wich all operations with <b>VCERT</b> library take place.<br/>
    /// To perfom operation:<br/>
    /// 1. Open one or more contexts with <see cref="Open()"/> method.<br/>
    /// 2. Initialize encryption device with one of the init method: <see cref="InitForStorage"/>, <see cref="InitForSmartCard"/> or <see cref="InitForCryptoki"/>.<br/>
    /// 2.1 (optional) Initialize device for another context with <see cref="InitContextForStorageFile"/>, <see cref="InitContextForSmartCard"/> or <see cref="InitContextForCryptoki"/>.<br/>
    /// 3. Perform wanted operation.
    /// </summary>
    public partial class VcertObject
    {
        #region Decrypt operations

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
        /// <summary>
        /// Decrypt data from memory and return its content in byte array
        /// </summary>
        /// <param name="Param">Object holding decryption parameters</param>
        /// <param name="Crypt">Data to be decrypted</param>
        /// <param name="DecRes">Object holding additional info about crypted data</param>
        /// <returns>Decrypted data</returns>
        public byte[] DecryptMemory(DecryptParameters Param, byte[] Crypt, out DecryptResult DecRes)
        {
            // Every operation requires the object to be opened and a device to be initialized
            // first.
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (Crypt == null || Crypt.Length == 0) throw new ArgumentNullException("Crypt");

            VcertInterop.mem_blk_t crypt = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
            VcertInterop.decrypt_param_t decParam = new VcertInterop.decrypt_param_t();
            // The extra true argument to _Fill is used only by the decrypt-only paths. The
            // DecryptAndVerify methods call _Fill without it.
            if (!Param._Fill(out decParam, true)) throw new ArgumentException("Param");

            VcertInterop.decrypt_result_t decRes = new VcertInterop.decrypt_result_t();
            int sizeDecRes = Marshal.SizeOf(decRes);
            // The decrypt result is passed to the native side through unmanaged memory. It is
            // first set up from a zeroed structure so the library starts from empty fields.
            IntPtr pDecRes = Marshal.AllocHGlobal(sizeDecRes);
            Marshal.StructureToPtr(decRes, pDecRes, false);
            byte[] retData;
            try
            {
                crypt.len = Crypt.Length;
                crypt.data = Marshal.AllocHGlobal(Crypt.Length);
                Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);

                uint retCode = VcertInterop.VCERT_DecryptMem(_contextHandle, ref decParam, ref crypt, ref data, pDecRes);
                if (retCode != 0) throw new VcertException(retCode);

                retData = new byte[data.len];
                Marshal.Copy(data.data, retData, 0, data.len);
                // The result is read back from unmanaged memory only after a successful call,
                // because the native side writes into pDecRes.
                decRes = (VcertInterop.decrypt_result_t)(Marshal.PtrToStructure(pDecRes, typeof(VcertInterop.decrypt_result_t)));
                DecRes = new DecryptResult(ref decRes);
            }
            finally
            {
                if (crypt.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(crypt.data);

                if (data.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, data.data);

                // A nonzero sender field is taken as the sign that the library attached data which
                // must be released through VCERT_FreeDecryptResult.
                if (decRes.sender.fields != 0)
                    VcertInterop.VCERT_FreeDecryptResult(_contextHandle, pDecRes);
                Marshal.FreeHGlobal(pDecRes);

                // Parameter memory prepared by _Fill is released on every path, including when the
                // native call fails.
                DecryptParameters._Free(ref decParam);
            }

            return retData;
        }

        /// <summary>
        /// Decrypt from memory and return decrypted data in memory using contexts from array
        /// </summary>
        /// <param name="array_size">Size of index array</param>
        /// <param name="index_array">Array with indexes of contexts</param>
        /// <param name="Param">Decryption parameter object</param>
        /// <param name="Crypt">Byte array containing encrypted data</param>
        /// <param name="Data">Byte array containing decrypted data</param>
        /// <param name="DecRes">Object containing additional info about decrypted data</param>
        /// <param name="status_array">Array containing result for each decryption context that was used</param>
        public UInt32 ContainerDecryptMemory(Int32 array_size, Int32[] index_array, DecryptParameters Param, byte[] Crypt, out byte[] Data, out DecryptResult DecRes, out Int32[] status_array)
        {
            checkInitialized();

            // At most four contexts can take part: the main context plus up to three secondary
            // ones.
            if (array_size < 1 || array_size > 4) throw new ArgumentException("Values must be in range 1-4", "array_size");

            // The native call takes a zero-terminated list of context handles, so the array gets
            // one slot more than array_size and that last slot stays IntPtr.Zero. For example,
            // array_size 2 gives three slots: two handles and a closing zero.
            IntPtr[] array = new IntPtr[array_size + 1];
            for (int k = 0; k < array_size + 1; ++k)
                array[k] = IntPtr.Zero;

            // Each entry of index_array picks a context. Index 0 means the main context from
            // Open(), and indexes 1 to 3 map to _contextHandles[0..2]. Only the first array_size
            // entries are read, so index_array must hold at least that many.
            for (int k = 0; k < array_size; ++k)
            {
                if (index_array[k] == 0)
                {
                    // This check looks only at slot k, which is always still zero at this point.
                    // It does not compare against handles already placed in earlier slots.
                    if (array[k] != IntPtr.Zero) throw new ArgumentException("You can't pass the same context twice", "index_array");
                    array[k] = _contextHandle;
                }
                else
                {
                    if (index_array[k] < 0 || index_array[k] > 3) throw new ArgumentException("Values must be in range 0-3", "index_array");
                    // The index is shifted down by one because index 0 is the main context and is
                    // not stored in _contextHandles. Any secondary context picked here must
                    // already be set up before the call.
                    if (_contextHandles[index_array[k] - 1] == IntPtr.Zero) throw new ArgumentException("An index points to a context that is not initialized", "index_array");
                    if (array[k] != IntPtr.Zero) throw new ArgumentException("You can't pass the same context twice", "index_array");
                    array[k] = _contextHandles[index_array[k] - 1];
                }
            }

            // The parameters are checked after the context list is built, so an invalid index is
            // reported before a null Param.
            if (Param == null) throw new ArgumentNullException("Param");
            if (Crypt == null || Crypt.Length == 0) throw new ArgumentNullException("Crypt");

            VcertInterop.mem_blk_t crypt = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
            VcertInterop.decrypt_param_t decParam = new VcertInterop.decrypt_param_t();
            if (!Param._Fill(out decParam, true)) throw new ArgumentException("Param");

            VcertInterop.decrypt_result_t decRes = new VcertInterop.decrypt_result_t();
            int sizeDecRes = Marshal.SizeOf(decRes);
            IntPtr pDecRes = Marshal.AllocHGlobal(sizeDecRes);
            Marshal.StructureToPtr(decRes, pDecRes, false);
            IntPtr pContexts = IntPtr.Zero;
            IntPtr pResults = IntPtr.Zero;
            uint retCode;
            try
            {
                // Unmanaged copy of the handle list, including the closing zero. Each handle takes
                // IntPtr.Size bytes, so on a 64-bit process with array_size 2 this is 8 * 3 = 24
                // bytes.
                pContexts = Marshal.AllocHGlobal(IntPtr.Size * (array_size + 1));
                Marshal.Copy(array, 0, pContexts, array_size + 1);
                crypt.len = Crypt.Length;
                crypt.data = Marshal.AllocHGlobal(Crypt.Length);
                Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);
                // Holds one 4-byte status per slot. For example, array_size 2 gives 12 bytes,
                // which the native call fills for each context it uses.
                pResults = Marshal.AllocHGlobal(4 * (array_size + 1));

                // The return code is passed back to the caller instead of being checked against
                // zero here. The caller reads it together with status_array to see how each
                // context fared.
                retCode = VcertInterop.VCERT_ContainerDecryptMem(pContexts, ref decParam, ref crypt, ref data, pDecRes, pResults);
                if (retCode < 0)
                {
                    throw new VcertException(retCode);
                }

                // Decrypted output can be missing when no context succeeded. In that case Data is
                // null rather than an empty array.
                if (data.data != IntPtr.Zero)
                {
                    Data = new byte[data.len];
                    Marshal.Copy(data.data, Data, 0, data.len);
                }
                else
                {
                    Data = null;
                }

                if (pResults != IntPtr.Zero)
                {
                    // The managed status array mirrors the handle list, with one more entry than
                    // array_size. Only the first array_size entries come from native memory, and
                    // the last one is set to 0 to match the closing handle.
                    status_array = new int[array_size + 1];
                    Marshal.Copy(pResults, status_array, 0, array_size);
                    status_array[array_size] = 0;
                }
                else
                {
                    status_array = null;
                }

                decRes = (VcertInterop.decrypt_result_t)(Marshal.PtrToStructure(pDecRes, typeof(VcertInterop.decrypt_result_t)));
                DecRes = new DecryptResult(ref decRes);
            }
            finally
            {
                if (crypt.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(crypt.data);

                // All native buffers are released through the main context, whichever context in
                // the list produced them.
                if (data.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, data.data);

                if (pContexts != IntPtr.Zero)
                    Marshal.FreeHGlobal(pContexts);
                if (pResults != IntPtr.Zero)
                    Marshal.FreeHGlobal(pResults);

                if (decRes.sender.fields != 0)
                    VcertInterop.VCERT_FreeDecryptResult(_contextHandle, pDecRes);
                Marshal.FreeHGlobal(pDecRes);

                DecryptParameters._Free(ref decParam);
            }

            return retCode;
        }
#endif

        #endregion
        #region FindCertificates

        /// <summary>
        /// Search for certificates in device
        /// </summary>
        /// <param name="Param">Parameters to be used during search</param>
        /// <returns>Collection of found certificates</returns>
        public CertificateCollection FindCertificates(FindParameters Param)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");

            VcertInterop.find_param_t find_param = new VcertInterop.find_param_t();
            try
            {
                Param._Fill(ref find_param);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException("specified parameters are invalid", "Param", e);
            }

            VcertInterop.find_result_t find_result = new VcertInterop.find_result_t();
            try
            {
                uint retCode = VcertInterop.VCERT_FindCert(_contextHandle, ref find_param, out find_result);
                // This code is treated as a normal outcome and not raised as an error. The
                // collection is then built from whatever find_result holds, and num may be zero.
                if (retCode != 0 && retCode != VcertInterop.VCERT_E_CERT_NOT_FOUND)
                    throw new VcertException(retCode);

                // The collection is built before the finally block frees find_result, so it must
                // copy anything it needs from the native data.
                return (new CertificateCollection(ref find_result));
            }
            finally
            {
                // The native result is released only when it holds entries. After this point the
                // CertificateCollection built above must not depend on native memory from
                // find_result.
                if (find_result.num > 0)
                    VcertInterop.VCERT_FreeFindResult(_contextHandle, ref find_result);

                FindParameters._Free(ref find_param);
            }

        }
        #endregion
        #region VerifyAndSign
        /// <summary>
        /// Sign supplied data used in previously created detached signature
        /// </summary>
        /// <param name="VerifyParam">Verification parameters</param>
        /// <param name="SignParam">Signing parameters</param>
        /// <param name="Data">Content of data signed in detached signature. Can be null for attached signatures or not detached signatures</param>
        /// <param name="SignIn">Detached signature. Can take null value which is not necessarily a data error</param>
        /// <param name="SignOut">New signature (signature created in this method)</param>
        /// <param name="VerifyResult">Object holding verification results for supplied signatures</param>
        /// <returns>true if all verification procedures were succesfully processed</returns>
        public bool VerifyAndSignMemory(VerifyParameters VerifyParam, SignParameters SignParam, byte[] Data, byte[] SignIn, out byte[] SignOut, out VerifyResultCollection VerifyResult)
        {
            checkInitialized();

            if (SignParam == null) throw new ArgumentNullException("SignParam");
            if (VerifyParam == null) throw new ArgumentNullException("VerifyParam");
            // Data is required only for a detached signature, where the signed content is not
            // inside SignIn.
            if (SignParam.Detached) if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");
            if (SignIn == null || SignIn.Length == 0) throw new ArgumentNullException("SignIn");

            VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t signIn = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t signOut = new VcertInterop.mem_blk_t();
            VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
            // flag starts at zero before _Fill, so any flags are set only from SignParam.
            signParam.flag = 0;
            if (!SignParam._Fill(ref signParam)) throw new ArgumentException("SignParam");

            VcertInterop.verify_param_t verifyParam = new VcertInterop.verify_param_t();
            if (!VerifyParam._Fill(out verifyParam)) throw new ArgumentException("VerifyParam");

            VcertInterop.verify_result_t verifyResult = new VcertInterop.verify_result_t();
            verifyResult.signNum = 0;

            SignOut = null;
            // The starting value matches the one non-fatal code. If the native call is never
            // reached, retCode is not zero and the method would report false.
            uint retCode = CertVerifyFaultError;
            try
            {
                // When the signature is not detached, Data may be null or empty. The native call
                // then gets an empty block with a zero pointer.
                if (Data != null && Data.Length != 0)
                {
                    data.len = Data.Length;
                    data.data = Marshal.AllocHGlobal(Data.Length);
                    Marshal.Copy(Data, 0, data.data, Data.Length);
                }

                if (SignIn != null && SignIn.Length != 0)
                {
                    signIn.len = SignIn.Length;
                    signIn.data = Marshal.AllocHGlobal(SignIn.Length);
                    Marshal.Copy(SignIn, 0, signIn.data, SignIn.Length);
                }

                retCode = VcertInterop.VCERT_VerifyAndSignMem(_contextHandle, ref verifyParam, ref signParam, ref data, ref signIn, ref signOut, ref verifyResult);
                // This code from the native call does not throw. Verification results are still
                // collected and the method returns false, so a signature that fails verification
                // is reported to the caller rather than raised.
                if (retCode != 0 && retCode != CertVerifyFaultError)
                    throw new VcertException(retCode);

                // An output signature is copied only when the native side produced one. Otherwise
                // SignOut stays null.
                if (signOut.len > 0)
                {
                    SignOut = new byte[signOut.len];
                    Marshal.Copy(signOut.data, SignOut, 0, signOut.len);
                }

                VerifyResult = new VerifyResultCollection(ref verifyResult);
            }
            finally
            {
                if (data.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(data.data);

                if (signIn.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(signIn.data);

                // Buffers filled by the library are freed with VCERT_FreeMem, while buffers
                // allocated here with AllocHGlobal are freed with FreeHGlobal. Swapping the two
                // frees memory through the wrong allocator.
                if (signOut.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, signOut.data);

                // The verification result is released only when it reports at least one signature.
                // signNum is set to 0 before the call so this test is sound even if the call
                // throws.
                if (verifyResult.signNum > 0)
                    VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref verifyResult);

                VerifyParameters._Free(ref verifyParam);
                SignParameters._Free(ref signParam);
            }

            // Returns true only for a zero code. The non-fatal code still gives VerifyResult, but
            // returns false.
            return (retCode == 0);
        }

        /// <summary>
        /// Sign supplied data used in previously created detached signature
        /// </summary>
        /// <param name="VerifyParam">Verification parameters</param>
        /// <param name="SignParam">Signing parameters</param>
        /// <param name="Data">Name of file containing data signed in detached signature. Can be empty for attached signatures or not detached signatures</param>
        /// <param name="SignIn">File containing detached signature. Can be empty which is not necessarily a data error</param>
        /// <param name="SignOut">File name containing the last signature which has been created while performing this method</param>
        /// <param name="VerifyResult">Object holding verification results for supplied signatures</param>
        /// <returns>true if all verification procedures were succesfully processed</returns>
        public bool VerifyAndSignFile(VerifyParameters VerifyParam, SignParameters SignParam, string Data, string SignIn, string SignOut, out VerifyResultCollection VerifyResult)
        {
            checkInitialized();

            if (SignParam == null) throw new ArgumentNullException("SignParam");
            if (VerifyParam == null) throw new ArgumentNullException("VerifyParam");
            if (SignParam.Detached) if (Data == null || Data.Length <= 0) throw new ArgumentNullException("Data");
            // Unlike the memory variant, the file variant requires all three paths. Data may be
            // left empty only when the signature is not detached.
            if (SignIn == null || SignIn.Length <= 0) throw new ArgumentNullException("SignIn");
            if (SignOut == null || SignOut.Length <= 0) throw new ArgumentNullException("SignOut");

            VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
            signParam.flag = 0;
            if (!SignParam._Fill(ref signParam)) throw new ArgumentException("SignParam");

            VcertInterop.verify_param_t verifyParam = new VcertInterop.verify_param_t();
            if (!VerifyParam._Fill(out verifyParam)) throw new ArgumentException("VerifyParam");

            VcertInterop.verify_result_t verifyResult = new VcertInterop.verify_result_t();
            verifyResult.signNum = 0;
            uint retCode = CertVerifyFaultError;
            try
            {
                // File names are passed straight to the library, which reads and writes the files
                // itself. Nothing is buffered in managed memory here.
                retCode = VcertInterop.VCERT_VerifyAndSignFile(_contextHandle, ref verifyParam, ref signParam, Data, SignIn, SignOut, ref verifyResult);
                if (retCode != 0 && retCode != CertVerifyFaultError)
                    throw new VcertException(retCode);

                VerifyResult = new VerifyResultCollection(ref verifyResult);
            }
            finally
            {
                if (verifyResult.signNum > 0)
                    VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref verifyResult);

                VerifyParameters._Free(ref verifyParam);
                SignParameters._Free(ref signParam);
            }

            return (retCode == 0);
        }

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
        /// <summary>
        /// Sign and encrypt supplied data from memory
        /// </summary>
        /// <param name="SignParam">Signing parameters</param>
        /// <param name="EncryptParam">Encryption parameters</param>
        /// <param name="Data">Data to sign and encrypt</param>
        /// <returns>Byte array containing crypted data</returns>
        public byte[] SignAndEncryptMemory(SignParameters SignParam, EncryptParameters EncryptParam, byte[] Data)
        {
            checkInitialized();

            if (SignParam == null) throw new ArgumentNullException("SignParam");
            if (EncryptParam == null) throw new ArgumentNullException("EncryptParam");
            if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");
            // At least one receiver is required before any native memory is prepared, so this
            // argument error leaves nothing to free.
            if (EncryptParam.Receivers.Count <= 0) throw new ArgumentException("number of receivers cannot be 0", "EncryptParam");

            VcertInterop.encrypt_param_t encParam = new VcertInterop.encrypt_param_t();
            try
            {
                // _Fill reports bad encryption settings by throwing. The exception is wrapped so
                // the caller sees which argument failed.
                EncryptParam._Fill(ref encParam);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException("Invalid encryption parameters", "EncryptParam", e);
            }
            VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t signData = new VcertInterop.mem_blk_t();
            VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
            signParam.flag = 0;
            // signParam is filled after encParam. If it fails here, the memory that encParam holds
            // is not released by the later finally block, because that block has not been entered
            // yet.
            if (!SignParam._Fill(ref signParam)) throw new ArgumentException("SignParam");
            byte[] retData;
            try
            {
                data.len = Data.Length;
                data.data = Marshal.AllocHGlobal(Data.Length);
                Marshal.Copy(Data, 0, data.data, Data.Length);
                uint retCode = VcertInterop.VCERT_SignAndEncryptMem(_contextHandle, ref signParam, ref encParam, ref data, ref signData);

                if (retCode != 0)
                    throw new VcertException(retCode);

                retData = new byte[signData.len];
                Marshal.Copy(signData.data, retData, 0, signData.len);
            }
            finally
            {
                if (data.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(data.data);

                if (signData.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, signData.data);

                SignParameters._Free(ref signParam);
                EncryptParameters._Free(ref encParam);
            }

            return retData;
        }

        /// <summary>
        /// Sign and encrypt supplied data from file
        /// </summary>
        /// <param name="SignParam">Signing parameters</param>
        /// <param name="EncryptParam">Encryption parameters</param>
        /// <param name="DataIn">Input file</param>
        /// <param name="DataOut">Output file</param>
        public void SignAndEncryptFile(SignParameters SignParam, EncryptParameters EncryptParam, string DataIn, string DataOut)
        {
            checkInitialized();

            if (SignParam == null) throw new ArgumentNullException("SignParam");
            if (EncryptParam == null) throw new ArgumentNullException("EncryptParam");
            if (DataIn == null || DataIn.Length <= 0) throw new ArgumentNullException("DataIn");
            if (DataOut == null || DataOut.Length <= 0) throw new ArgumentNullException("DataOut");
            // Same receiver rule as the memory variant.
            if (EncryptParam.Receivers.Count <= 0) throw new ArgumentException("number of receivers cannot be 0", "EncryptParam");

            VcertInterop.encrypt_param_t encParam = new VcertInterop.encrypt_param_t();
            try
            {
                EncryptParam._Fill(ref encParam);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException("Invalid encryption parameters", "EncryptParam", e);
            }
            VcertInterop.sign_param_t signParam = new VcertInterop.sign_param_t();
            signParam.flag = 0;
            if (!SignParam._Fill(ref signParam)) throw new ArgumentException("SignParam");
            try
            {
                uint retCode = VcertInterop.VCERT_SignAndEncryptFile(_contextHandle, ref signParam, ref encParam, DataIn, DataOut);
                if (retCode != 0)
                    throw new VcertException(retCode);
            }
            finally
            {
                SignParameters._Free(ref signParam);
                EncryptParameters._Free(ref encParam);
            }
        }
        /// <summary>
        /// Decrypt and verify message in memory
        /// </summary>
        /// <param name="DecryptParam">Data decryption parameters</param>
        /// <param name="VerifyParam">Signature verification parameters</param>
        /// <param name="Crypt">Data to verify and decrypt</param>
        /// <param name="Data">Array of bytes holding the result of decrypt/verify operation</param>
        /// <param name="VerifyResult">Object holding results of verification procedure</param>
        /// <returns>True if all procedures were succesfully processed</returns>
        public bool DecryptAndVerifyMemory(DecryptParameters DecryptParam, VerifyParameters VerifyParam, byte[] Crypt, out byte[] Data, out VerifyResultCollection VerifyResult)
        {
            checkInitialized();

            if (DecryptParam == null) throw new ArgumentNullException("DecryptParam");
            if (VerifyParam == null) throw new ArgumentNullException("VerifyParam");
            if (Crypt == null || Crypt.Length == 0) throw new ArgumentNullException("Crypt");

            VcertInterop.decrypt_param_t decParam = new VcertInterop.decrypt_param_t();
            if (!DecryptParam._Fill(out decParam)) throw new ArgumentException("DecryptParam");
            VcertInterop.verify_param_t verParam = new VcertInterop.verify_param_t();
            if (!VerifyParam._Fill(out verParam)) throw new ArgumentException("VerifyParam");

            Data = null;
            VcertInterop.mem_blk_t crypt = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t data = new VcertInterop.mem_blk_t();

            VcertInterop.verify_result_t verResult = new VcertInterop.verify_result_t();
            verResult.signNum = 0;

            VcertInterop.decrypt_result_t decRes = new VcertInterop.decrypt_result_t();
            int sizeDecRes = Marshal.SizeOf(decRes);
            IntPtr ptrDecRes = Marshal.AllocHGlobal(sizeDecRes);
            Marshal.StructureToPtr(decRes, ptrDecRes, false);
            uint retCode = CertVerifyFaultError;
            try
            {
                crypt.len = Crypt.Length;
                crypt.data = Marshal.AllocHGlobal(Crypt.Length);
                Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);
                retCode = VcertInterop.VCERT_DecryptAndVerifyMem(_contextHandle, ref decParam, ref verParam, ref crypt, ref data, ptrDecRes, ref verResult);
                // This code from the native call does not throw. The decrypted data and
                // verification results are still returned, and the method reports false.
                if (retCode != 0 && retCode != CertVerifyFaultError)
                    throw new VcertException(retCode);

                // Data stays null when the library returns no content.
                if (data.len > 0)
                {
                    Data = new byte[data.len];
                    Marshal.Copy(data.data, Data, 0, data.len);
                }

                VerifyResult = new VerifyResultCollection(ref verResult);
            }
            finally
            {
                if (crypt.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(crypt.data);

                if (data.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, data.data);

                if (verResult.signNum > 0)
                    VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref verResult);

                // Verification parameters are released before the decrypt results. Each release
                // depends only on its own structure, so the order between them does not matter.
                VerifyParameters._Free(ref verParam);

                if (decRes.sender.fields != 0)
                    VcertInterop.VCERT_FreeDecryptResult(_contextHandle, ptrDecRes);
                Marshal.FreeHGlobal(ptrDecRes);

                DecryptParameters._Free(ref decParam);
            }

            return (retCode == 0);
        }
        /// <summary>
        /// Decrypt and verify message in file
        /// </summary>
        /// <param name="DecryptParam">Data decryption parameters</param>
        /// <param name="VerifyParam">Signature verification parameters</param>
        /// <param name="Crypt">Name of file containing crypted data</param>
        /// <param name="Data">Name of output file</param>
        /// <param name="VerifyResult">Object holding results of verification procedure</param>
        /// <returns>True if all procedures were succesfully processed</returns>
        public bool DecryptAndVerifyFile(DecryptParameters DecryptParam, VerifyParameters VerifyParam, string Crypt, string Data, out VerifyResultCollection VerifyResult)
        {
            checkInitialized();

            if (DecryptParam == null) throw new ArgumentNullException("DecryptParam");
            if (VerifyParam == null) throw new ArgumentNullException("VerifyParam");
            if (Crypt == null || Crypt.Length <= 0) throw new ArgumentNullException("Crypt");
            if (Data == null || Data.Length <= 0) throw new ArgumentNullException("Data");

            VcertInterop.decrypt_param_t decParam = new VcertInterop.decrypt_param_t();
            if (!DecryptParam._Fill(out decParam)) throw new ArgumentException("DecryptParam");
            VcertInterop.verify_param_t verParam = new VcertInterop.verify_param_t();
            if (!VerifyParam._Fill(out verParam)) throw new ArgumentException("VerifyParam");

            VcertInterop.verify_result_t verResult = new VcertInterop.verify_result_t();
            verResult.signNum = 0;

            VcertInterop.decrypt_result_t decRes = new VcertInterop.decrypt_result_t();
            int sizeDecRes = Marshal.SizeOf(decRes);
            IntPtr ptrDecRes = Marshal.AllocHGlobal(sizeDecRes);
            Marshal.StructureToPtr(decRes, ptrDecRes, false);
            uint retCode = CertVerifyFaultError;
            try
            {
                // The output file is written by the library. Only the verification results come
                // back to managed code.
                retCode = VcertInterop.VCERT_DecryptAndVerifyFile(_contextHandle, ref decParam, ref verParam, Crypt, Data, ptrDecRes, ref verResult);
                if (retCode != 0 && retCode != CertVerifyFaultError)
                    throw new VcertException(retCode);

                VerifyResult = new VerifyResultCollection(ref verResult);
            }
            finally
            {
                if (verResult.signNum > 0)
                    VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref verResult);

                VerifyParameters._Free(ref verParam);

                if (decRes.sender.fields != 0)
                    VcertInterop.VCERT_FreeDecryptResult(_contextHandle, ptrDecRes);
                Marshal.FreeHGlobal(ptrDecRes);

                DecryptParameters._Free(ref decParam);
            }

            return (retCode == 0);
        }
#endif
        #endregion
        #region Detached signatures operations
        /// <summary>
        /// Separate embedded signature into data and detached signature
        /// </summary>
        /// <param name="Input">Data with embedded signature (with attached signature)</param>
        /// <param name="Sign">Signature part of detach procedure</param>
        /// <returns>Part of the data without signature</returns>
        public byte[] DetachSignature(byte[] Input, out byte[] Sign)
        {
            checkInitialized();

            if (Input == null || Input.Length == 0) throw new ArgumentNullException("Input");

            byte[] data = null;
            Sign = null;

            VcertInterop.mem_blk_t input = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t output = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t sign = new VcertInterop.mem_blk_t();
            try
            {
                input.len = Input.Length;
                input.data = Marshal.AllocHGlobal(Input.Length);
                Marshal.Copy(Input, 0, input.data, Input.Length);

                uint retCode = VcertInterop.VCERT_DetachSignMem(_contextHandle, ref input, ref output, ref sign);
                if (retCode != 0)
                    throw new VcertException(retCode);

                // The two output blocks are copied into managed arrays before the finally block
                // releases them through the library.
                data = new byte[output.len];
                Marshal.Copy(output.data, data, 0, output.len);

                Sign = new byte[sign.len];
                Marshal.Copy(sign.data, Sign, 0, sign.len);
            }
            finally
            {
                if (input.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(input.data);

                // Both output blocks come from the library and must go back through VCERT_FreeMem,
                // even when the call failed partway.
                if (sign.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, sign.data);

                if (output.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, output.data);
            }

            return data;
        }

        /// <summary>
        /// Separate embedded signature from data and create detached signature in separate file
        /// </summary>
        /// <param name="With">Input file containing embedded signature</param>
        /// <param name="Without">Data part of detach procedure</param>
        /// <param name="Sign">Signature part of detach procedure</param>
        public void DetachSignatureFile(string With, string Without, string Sign)
        {
            checkInitialized();

            if (With == null || With.Length <= 0) throw new ArgumentNullException("With");
            if (Without == null || Without.Length <= 0) throw new ArgumentNullException("Without");
            if (Sign == null || Sign.Length <= 0) throw new ArgumentNullException("Sign");

            // Any nonzero code is raised as an exception. Unlike the verify methods, the detach
            // and attach methods have no non-fatal code.
            uint retCode = VcertInterop.VCERT_DetachSignFile(_contextHandle, With, Without, Sign);
            if (retCode != 0)
                throw new VcertException(retCode);
        }

        /// <summary>
        /// Attach detached signature to supplied data
        /// </summary>
        /// <param name="Data">Data without signature</param>
        /// <param name="Sign">Signature part of data</param>
        /// <returns>Data with embedded signature</returns>
        public byte[] AttachSignature(byte[] Data, byte[] Sign)
        {
            checkInitialized();

            if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");
            if (Sign == null || Sign.Length == 0) throw new ArgumentNullException("Sign");

            byte[] ret = null;

            VcertInterop.mem_blk_t in_data = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t sign = new VcertInterop.mem_blk_t();
            VcertInterop.mem_blk_t out_data = new VcertInterop.mem_blk_t();
            try
            {
                in_data.len = Data.Length;
                in_data.data = Marshal.AllocHGlobal(Data.Length);
                Marshal.Copy(Data, 0, in_data.data, Data.Length);

                sign.len = Sign.Length;
                sign.data = Marshal.AllocHGlobal(Sign.Length);
                Marshal.Copy(Sign, 0, sign.data, Sign.Length);

                uint retCode = VcertInterop.VCERT_AttachSignMem(_contextHandle, ref in_data, ref sign, ref out_data);
                if (retCode != 0)
                    throw new VcertException(retCode);

                ret = new byte[out_data.len];
                Marshal.Copy(out_data.data, ret, 0, out_data.len);
            }
            finally
            {
                if (in_data.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(in_data.data);

                if (sign.data != IntPtr.Zero)
                    Marshal.FreeHGlobal(sign.data);

                if (out_data.data != IntPtr.Zero)
                    VcertInterop.VCERT_FreeMem(_contextHandle, out_data.data);
            }

            return (ret);
        }
        /// <summary>
        /// Attach detached signature to supplied data
        /// </summary>
        /// <param name="Data">Data file</param>
        /// <param name="Sign">Signature file</param>
        /// <param name="Out">Output file</param>
        public void AttachSignatureFile(string Data, string Sign, string Out)
        {
            checkInitialized();

            if (Data == null || Data.Length <= 0) throw new ArgumentNullException("Data");
            if (Sign == null || Sign.Length <= 0) throw new ArgumentNullException("Sign");
            if (Out == null || Out.Length <= 0) throw new ArgumentNullException("Out");

            uint retCode = VcertInterop.VCERT_AttachSignFile(_contextHandle, Data, Sign, Out);
            if (retCode != 0) throw new VcertException(retCode);
        }

        /// <summary>
        /// Generate array of random bytes
        /// </summary>
        /// <param name="Random">Output array of random bytes</param>
        public void GetRandom(byte[] Random)
        {
            checkInitialized();

            if (Random == null || Random.Length == 0) throw new ArgumentNullException("Random");

            VcertInterop.mem_blk_t rnd = new VcertInterop.mem_blk_t();
            try
            {
                // The library allocates its own buffer of the requested length, and this is copied
                // into the caller's array. Random must therefore already be sized to the number of
                // bytes wanted; for example, a 32-byte array receives 32 random bytes.
                uint retCode = VcertInterop.VCERT_GenRandom(_contextHandle, Random.Length, ref rnd);
                if (retCode != 0)
                    throw new VcertException(retCode);

                // Exactly Random.Length bytes are copied, on the assumption that the library
                // returned at least that many.
                Marshal.Copy(rnd.data, Random, 0, Random.Length);
            }
            finally
            {
                // The library buffer is released even when the copy fails.
                if (rnd.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, rnd.data);
            }
        }
        #endregion
    }
}
