/*
 * Implements streaming verification of detached signatures, file-level signing and verification
 * built on it, and memory, file and multi-context encryption, encrypted-info and decryption calls
 * on the native Vcert interop layer. Large-data verification is stateful: one sign_context_t
 * carries a running GOST hash and byte count across repeated VerifyMemLarge calls, and only the
 * call with IsLast set parses the signature block and checks each signature against that hash.
 * SignFileLarge and VerifyFileLarge drive that chunked protocol from a file. The other methods
 * copy managed buffers into unmanaged memory, call one native function, copy the result back, and
 * release every native allocation in a finally block.
 */
using System;
using System.IO;

namespace obveza.Vcpia2
{
    public partial class VcertObject
    {
        /// <summary>
        /// Feeds one chunk of data into the running hash in verifyContext and, when IsLast is true,
        /// checks every signature in SignIn against the complete hash. Callers must pass the same
        /// context for all chunks of one message, in order, with IsLast only on the final one.
        /// Non-final calls return false with SignOut and VerifyResult null. On any rejection of the
        /// final block the context is reset, so the next call starts a new message rather than
        /// extending a half-checked one.
        /// </summary>
        public bool VerifyMemLarge(
            sign_context_t verifyContext, 
            VerifyParameters Param,
            byte[] Data, 
            byte[] SignIn,
            bool IsLast,
            out byte[] SignOut,
            out VerifyResultCollection VerifyResult
            )
        {
            // Runs before argument checks, so an uninitialized object fails first even for bad
            // arguments.
            checkInitialized();

            if (Param == null)
            {
                throw new ArgumentNullException("Param");
            }
            // Only detached, non-PKCS#7 verification is handled; the context is cleared before
            // throwing so a later call does not reuse a hash built under this rejected call.
            if (Param.Pkcs7 || !Param.Detached)
            {
                verifyContext.nHash = 0;
                verifyContext.gostHash = null;
                throw new ArgumentException("Param:invalid flag");
            }
            if (Data == null)
            {
                throw new ArgumentNullException("Data");
            }

            // Out values are set before the try block so every return path, including non-final
            // chunks, leaves them defined.
            VerifyResult = null;
            SignOut = null;
            Interop.VcertInterop.mem_blk_t data = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.mem_blk_t SIG2 = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.verify_param_t p_param = new Interop.VcertInterop.verify_param_t();
            // The native parameter block is filled before the try, and the finally releases it
            // with VerifyParameters._Free; any failure after this point still frees it.
            if (!Param._Fill(out p_param)) throw new ArgumentException("Param._Fill error");
            bool VerifSucc = false;
            try
            {
                // A null hash marks the start of a message: the first chunk, or the first call
                // after a completed or failed verification, opens a fresh hash and zeroes the byte
                // count.
                if (verifyContext.gostHash == null)
                {
                    verifyContext.nHash = 0;
                    verifyContext.gostHash = new CryptoServerGostHash();
                    verifyContext.gostHash.ohash();
                }

                // An empty chunk is allowed and leaves both the hash and nHash unchanged, so a
                // final call may carry no data.
                if (Data.Length > 0)
                {
                    verifyContext.nHash += Data.Length;
                    verifyContext.gostHash.whash(Data, 0, Data.Length);
                }

                // SignIn is ignored until IsLast; it is a sequence of 87-byte signature records
                // followed by an 11-byte trailer, so 98 is the smallest valid block (one
                // signature).
                if (IsLast)
                {
                    //read IV values and number of included signatures
                    if (SignIn == null || 
                        SignIn.Length < 98
                        )
                    {
                        verifyContext.nHash = 0;
                        verifyContext.gostHash = null;
                        throw new VcertException(0xE0700042);
                    }
                    // The trailer's first three bytes must hold a fixed marker; any other value
                    // rejects the block with the same status as a malformed length.
                    if (SignIn[SignIn.Length - 11] != 0x9D || SignIn[SignIn.Length - 10] != 0x96 || SignIn[SignIn.Length - 9] != 0x8F)
                    {
                        verifyContext.nHash = 0;
                        verifyContext.gostHash = null;
                        throw new VcertException(0xE0700042);
                    }
                    // The signature count sits 5 bytes from the end; 0xFF is rejected, and
                    // together with the length check this means 1 to 254 records.
                    int NumSignIn = SignIn[SignIn.Length - 5] & 255;
                    if (NumSignIn == 0xFF)
                    {
                        verifyContext.nHash = 0;
                        verifyContext.gostHash = null;
                        throw new VcertException(0xE0700042);
                    }
                    // The total length must match the count exactly: 2 signatures need 87*2+11 =
                    // 185 bytes. A count of 0 would need 11 bytes, which the 98-byte minimum
                    // already rejects.
                    if (SignIn.Length != 87 * NumSignIn + 11)
                    {
                        verifyContext.nHash = 0;
                        verifyContext.gostHash = null;
                        throw new VcertException(0xE0700042);
                    }
                    // The last four bytes hold the signed data length little-endian and must equal
                    // the bytes hashed so far. For 70000 bytes (0x11170) they must read 70 11 01
                    // 00.
                    if (SignIn[SignIn.Length - 4] != (verifyContext.nHash & 255) ||
                        SignIn[SignIn.Length - 3] != (verifyContext.nHash >> 8 & 255) ||
                        SignIn[SignIn.Length - 2] != (verifyContext.nHash >> 16 & 255) ||
                        SignIn[SignIn.Length - 1] != (verifyContext.nHash >> 24 & 255))
                    {
                        verifyContext.nHash = 0;
                        verifyContext.gostHash = null;
                        throw new VcertException(0xE0700042);
                    }
                    // With flag 0x80 the block must carry at least minsigns signatures.
                    if ((p_param.flag & 0x80) != 0 && NumSignIn < p_param.minsigns)
                    {
                        //check for minimal number of signatures
                        verifyContext.nHash = 0;
                        verifyContext.gostHash = null;
                        throw new VcertException(0xE0700092);
                    }
                    // With flag 0x04 (signature removal) there must be at least nSignToDelete
                    // signatures to remove; a negative nSignToDelete skips this check.
                    if ((p_param.flag & 0x04) != 0 && p_param.nSignToDelete >= 0 && NumSignIn < p_param.nSignToDelete)
                    {
                        //check for sufficient number of signatures
                        verifyContext.nHash = 0;
                        verifyContext.gostHash = null;
                        throw new VcertException(0xE0700092);
                    }

                    //allocate array for alternative signature information (for all signatures)
                    Interop.VcertInterop.alt_sign_status_t[] SignedBy = new Interop.VcertInterop.alt_sign_status_t[NumSignIn];

                    //initialize structure defining what to search for
                    Interop.VcertInterop.find_param_t f_param = new Interop.VcertInterop.find_param_t();
                    // The certificate search is keyed by the 12-byte key id taken from each
                    // record; the template starts with only the key id field set.
                    f_param.flag = 0x4;
                    f_param.mycert = p_param.mycert;
                    f_param.certTemplate = new Interop.VcertInterop.certificate_t();
                    f_param.certTemplate.fields = 0x08000; //only KeyId
                    f_param.certTemplate.issuerAltName = new Interop.VcertInterop.altname_t();
                    f_param.certTemplate.subjectAltName = new Interop.VcertInterop.altname_t();
                    f_param.certTemplate.certEncoded = new Interop.VcertInterop.mem_blk_t();
                    f_param.certTemplate.certHash = new Interop.VcertInterop.mem_blk_t();
                    // With flag 0x10 the required policies are added to the search, so
                    // certificates without them are not found and need no later policy check.
                    if ((p_param.flag & 0x10) != 0)
                    {
                        f_param.certTemplate.fields |= 0x00800; //Policies
                        f_param.certTemplate.policies = p_param.policies;
                    }
                    // Validity dates, key usage, extended key usage and the encoded certificate
                    // are always requested because the checks below need them; they are removed
                    // again after checking unless the caller's own info bits ask for them.
                    f_param.info = p_param.info | 0x010000 | 0x002000 | 0x004000 | 0x000080 | 0x000400;//to allow for later filtering of unwanted fields

                    Interop.VcertInterop.find_result_t FoundCert = new Interop.VcertInterop.find_result_t();
                    // Two unmanaged buffers are allocated once for all signatures and reused: 32
                    // bytes for the computed hash and 64 bytes for the raw signature. The finally
                    // block frees them.
                    byte[] SignResHash = new byte[32];
                    data.len = 32;
                    data.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.len);
                    SIG2.len = 64;
                    SIG2.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(SIG2.len);

                    FoundCert.num = 0;
                    FoundCert.certs = IntPtr.Zero;

                    // Record i occupies bytes 87*i to 87*i+86: 7 bytes that are hashed, a 64-byte
                    // signature at +7, a 12-byte key id at +71 and a 4-byte time stamp at +83.
                    for (int i = 0; i < NumSignIn; i++)
                    {
                        // Releases a search result left over from the previous signature, for
                        // example when that lookup returned a result but not exactly one
                        // certificate.
                        if (FoundCert.num > 0)
                        {
                            Interop.VcertInterop.VCERT_FreeFindResult(_contextHandle, ref FoundCert);
                        }
                        SignedBy[i] = new Interop.VcertInterop.alt_sign_status_t();

                        //set time stamp in allocated structure
                        SignedBy[i].time |= (SignIn[87 * i + 86] & 0xFFu);
                        // Builds the time stamp little-endian from bytes +83 to +86; bytes 01 02
                        // 03 04 give 0x04030201.
                        SignedBy[i].time <<= 8;
                        SignedBy[i].time |= (SignIn[87 * i + 85] & 0xFFu);
                        SignedBy[i].time <<= 8;
                        SignedBy[i].time |= (SignIn[87 * i + 84] & 0xFFu);
                        SignedBy[i].time <<= 8;
                        SignedBy[i].time |= (SignIn[87 * i + 83] & 0xFFu);

                        //get key id and set it in search parameters
                        IntPtr hKeyId = System.Runtime.InteropServices.Marshal.AllocHGlobal(12);
                        // The 12 key-id bytes are staged in unmanaged memory and read back as a
                        // 12-character ANSI string, the form certTemplate.keyId holds.
                        System.Runtime.InteropServices.Marshal.Copy(SignIn, 87 * i + 71, hKeyId, 12);
                        f_param.certTemplate.keyId = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(hKeyId, 12);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(hKeyId);

                        //Searches the specified certificate within the database
                        FoundCert.num = 0;
                        FoundCert.certs = IntPtr.Zero;
                        uint _res = Interop.VcertInterop.VCERT_FindCert(
                            _contextHandle,
                            ref f_param,
                            out FoundCert);
                        // A successful search that finds zero or several certificates is still a
                        // failure, since the signer must be identified uniquely.
                        if (_res == 0 && FoundCert.num != 1)
                        {
                            _res = 0xE0720089;
                        }

                        // Without a unique certificate the entry records the error status and a
                        // certificate holding only the searched key id, so the caller can still
                        // see which key was missing.
                        if (_res != 0)
                        {
                            SignedBy[i].status = _res;
                            SignedBy[i].cert = new Interop.VcertInterop.certificate_t();
                            SignedBy[i].cert.fields = 0x08000; //only KeyId
                            SignedBy[i].cert.issuerAltName = new Interop.VcertInterop.altname_t();
                            SignedBy[i].cert.subjectAltName = new Interop.VcertInterop.altname_t();
                            SignedBy[i].cert.certEncoded = new Interop.VcertInterop.mem_blk_t();
                            SignedBy[i].cert.certHash = new Interop.VcertInterop.mem_blk_t();
                            SignedBy[i].cert.keyId = f_param.certTemplate.keyId;
                        }
                        else
                        {
                            //verify signatures - can be moved from has to verify sign only here

                            //calculate hash of data to sign
                            CryptoServerGostHash tempGostHash = new CryptoServerGostHash();
                            // Each signature gets its own hash, opened from the running context,
                            // so the shared data hash stays usable for the next signature. That
                            // hash is then extended with the record's first 7 bytes and its 4
                            // time-stamp bytes before being finished into SignResHash.
                            tempGostHash.ohash(verifyContext.gostHash);
                            tempGostHash.whash(SignIn, 87 * i + 0, 7);
                            tempGostHash.whash(SignIn, 87 * i + 83, 4);
                            tempGostHash.chash(SignResHash, 0);

                            //copy data to verify and signature to allocated memory
                            System.Runtime.InteropServices.Marshal.Copy(SignResHash, 0, data.data, data.len);
                            // The 64 signature bytes at +7 are copied into the reused SIG2 buffer,
                            // overwriting the previous record's signature.
                            System.Runtime.InteropServices.Marshal.Copy(SignIn, 87 * i + 7, SIG2.data, SIG2.len);

                            //get references
                            SignedBy[i].cert = (Interop.VcertInterop.certificate_t)System.Runtime.InteropServices.Marshal.PtrToStructure(FoundCert.certs,
                                typeof(Interop.VcertInterop.certificate_t));

                            //verify the signature
                            SignedBy[i].status = Interop.VcertInterop.VCERT_VerifyHashMem(
                                    _contextHandle,
                                    p_param.mycert,
                                    ref SignedBy[i].cert.certEncoded,
                                    ref data,
                                    ref SIG2);


                            // Further checks run only when the cryptographic check passed; each
                            // one that fails overwrites the status, so a later failing check
                            // replaces an earlier status.
                            if (SignedBy[i].status == 0)
                            {
                                //compare time stamp in signature and in certificate signer
                                if (SignedBy[i].time < SignedBy[i].cert.notBeforePrivate ||
                                    SignedBy[i].time > SignedBy[i].cert.notAfterPrivate)
                                {
                                    SignedBy[i].status = 0xE0700036;
                                }
                                //here only key usage and extended key usage are used for checking because
                                //keyid and pol are already set in the findcert function
                                if ((p_param.flag & 0x008) != 0)
                                {
                                    // With flag 0x08 every requested key-usage bit must be set in
                                    // the certificate; extra certificate bits are allowed.
                                    if ((SignedBy[i].cert.keyUsage & p_param.keyUsage) != p_param.keyUsage)
                                    {
                                        SignedBy[i].status = 0xE0700008;
                                    }
                                }
                                // With flag 0x20 each requested extended key usage must appear
                                // among the certificate's; the first missing one sets the status
                                // and ends the search.
                                if ((p_param.flag & 0x20) != 0 && p_param.extkeyusageNum > 0 && p_param.extKeyUsage != IntPtr.Zero)
                                {
                                    for (int j = 0; j < p_param.extkeyusageNum; j++)
                                    {
                                        bool found = false;
                                        if (SignedBy[i].cert.extKeyUsage != IntPtr.Zero)
                                        {
                                            //check also the extended usages in found certificate
                                            for (int k = 0; k < SignedBy[i].cert.extkeyusageNum; k++)
                                            {
                                                // The certificate's extended key usages are a native
                                                // array, so element k is read at base address plus k
                                                // times the marshaled structure size.
                                                int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Interop.VcertInterop.extkeyusage_t));
                                                Interop.VcertInterop.extkeyusage_t found_eku = new Interop.VcertInterop.extkeyusage_t();
                                                found_eku = (Interop.VcertInterop.extkeyusage_t)System.Runtime.InteropServices.Marshal.PtrToStructure(new IntPtr(((IntPtr)SignedBy[i].cert.extKeyUsage).ToInt64() + (k * iSize)), typeof(Interop.VcertInterop.extkeyusage_t));
                                                // Requested OIDs are read from Param.Ekus by the
                                                // same index j that runs to p_param.extkeyusageNum,
                                                // so both must describe the same list.
                                                if (Param.Ekus[j].Oid.CompareTo(found_eku.oid) == 0)
                                                {
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!found)
                                        {
                                            SignedBy[i].status = 0xE0700041;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (SignedBy[i].status == 0xE0700019) //this should not happen
                            {
                                // This status from the native verify call is reported as the
                                // malformed-block status instead.
                                SignedBy[i].status = 0xE0700042;
                            }

                            //filter unwanted fields
                            if ((p_param.info & 0x10000) == 0)
                            {
                                // Each field forced in at f_param.info is removed here, with its
                                // flag bit and value cleared, when the caller's info bits did not
                                // request it.
                                SignedBy[i].cert.fields &= ~0x0010000u;
                                SignedBy[i].cert.certEncoded.len = 0;
                                SignedBy[i].cert.certEncoded.data = IntPtr.Zero;
                            }
                            if ((p_param.info & 0x02000) == 0)
                            {
                                SignedBy[i].cert.fields &= ~0x0002000u;
                                SignedBy[i].cert.notBeforePrivate = 0;
                            }
                            if ((p_param.info & 0x04000) == 0)
                            {
                                SignedBy[i].cert.fields &= ~0x0004000u;
                                SignedBy[i].cert.notAfterPrivate = 0;
                            }
                            if ((p_param.info & 0x00080) == 0)
                            {
                                SignedBy[i].cert.fields &= ~0x0000080u;
                                SignedBy[i].cert.keyUsage = 0;
                            }
                            if ((p_param.info & 0x00400) == 0)
                            {
                                SignedBy[i].cert.fields &= ~0x0000400u;
                                SignedBy[i].cert.extkeyusageNum = 0;
                                SignedBy[i].cert.extKeyUsage = IntPtr.Zero;
                            }
                            // The search result is freed per signature once its certificate data
                            // has been copied into SignedBy[i].
                            if (FoundCert.num > 0)
                            {
                                Interop.VcertInterop.VCERT_FreeFindResult(_contextHandle, ref FoundCert);
                            }
                        }
                    }//for all signatures

                    // With flag 0x04 the last nSignToDelete signatures are stripped, but only when
                    // every one of them verified; the loop walks backwards over exactly those
                    // records.
                    if ((p_param.flag & 0x04) != 0)
                    {
                        //remove signatures
                        bool DoSignatureDelete = true;
                        //only if the last nSignToDelete signatures were correct
                        for (int i = NumSignIn - 1; i > NumSignIn - 1 - ((p_param.nSignToDelete >= 0) ? p_param.nSignToDelete : 0); i--)
                        {
                            if (SignedBy[i].status != 0)
                            {
                                DoSignatureDelete = false;
                                break;
                            }
                        }
                        // Removing all signatures is not done: nSignToDelete must be below
                        // NumSignIn, and otherwise SignOut stays null.
                        if (DoSignatureDelete && p_param.nSignToDelete >= 0 && p_param.nSignToDelete < NumSignIn)
                        {
                            //size should be 87 bytes for each signature_and 11 bytes for chaining
                            SignOut = new byte[87 * (NumSignIn - p_param.nSignToDelete) + 11];
                            // This copy takes the first SignOut.Length input bytes, so its last 11
                            // bytes come from the next record; the loop below overwrites them with
                            // the original trailer.
                            for (int i = 0; i < SignOut.Length; i++)
                            {
                                SignOut[i] = SignIn[i];
                            }
                            for (int i = 11; i > 0; i--)
                            {
                                SignOut[SignOut.Length - i] = SignIn[SignIn.Length - i];
                            }
                            // Only the count byte of the trailer changes; the marker and the data
                            // length stay as in the input.
                            SignOut[SignOut.Length - 5] = (byte)(NumSignIn - p_param.nSignToDelete);
                        }
                    }//sign removal

                    // The overall result is true only if every signature's status is 0.
                    VerifSucc = true;
                    for (int i = 0; i < NumSignIn; i++)
                    {
                        if (SignedBy[i].status != 0)
                        {
                            VerifSucc = false;
                        }
                    }
                    //cleanup internal GOST context handle
                    verifyContext.nHash = 0;
                    // Clearing the hash ends the message, so the next call with this context
                    // starts over.
                    verifyContext.gostHash = null;
                    // The collection receives all NumSignIn entries, including failed ones with
                    // their statuses.
                    VerifyResult = new VerifyResultCollection(NumSignIn, ref SignedBy);
                }//if isLast
            }
            finally
            {
                // The buffers are allocated only on the final call, so non-final calls reach the
                // finally with zero pointers and skip these frees.
                if (SIG2.data != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(SIG2.data);
                }
                if (data.data != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(data.data);
                }
                VerifyParameters._Free(ref p_param);
            }
            // Non-final calls return false here even though nothing failed; only the IsLast call
            // reports verification.
            return VerifSucc;
        }

        /// <summary>
        /// Signs a file in blocks of MaximumFileBlockSize through SignMemLarge with one shared
        /// context. For a 150000-byte file and a 65536-byte block size it sends two full blocks and
        /// then the remaining 18928 bytes with IsLast set.
        /// </summary>
        public byte[] SignFileLarge(SignParameters Param, string filename, byte[] SignIn)
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(fileStream))
            {
                sign_context_t sign_context = new sign_context_t();

                var data = new byte[MaximumFileBlockSize];

                // The file length is converted to int, which bounds the sizes this method and the
                // loop below can handle.
                var fileSize = (int)fileStream.Length;

                // The loop runs while more than one block remains, so a file that is an exact
                // multiple of the block size sends its last full block as the final call; an empty
                // file sends one empty final call.
                while (fileSize > MaximumFileBlockSize)
                {
                    reader.Read(data, 0, MaximumFileBlockSize);

                    // The data buffer is reused for every block, so each non-final call must have
                    // consumed it before the next read.
                    this.SignMemLarge(sign_context, Param, data, null, false);

                    fileSize -= MaximumFileBlockSize;
                }

                var lastData = new byte[fileSize];
                reader.Read(lastData, 0, fileSize);

                return this.SignMemLarge(sign_context, Param, lastData, SignIn, true);
            }
        }

        /// <summary>
        /// Verifies a file with the same block split as SignFileLarge, so the running hash and byte
        /// count match what the signature trailer records.
        /// </summary>
        public bool VerifyFileLarge(VerifyParameters Param,
            string filename,
            byte[] SignIn,
            out byte[] SignOut,
            out VerifyResultCollection VerifyResult)
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(fileStream))
            {
                sign_context_t verify_context = new sign_context_t();

                var data = new byte[MaximumFileBlockSize];

                var fileSize = (int)fileStream.Length;

                while (fileSize > MaximumFileBlockSize)
                {
                    reader.Read(data, 0, MaximumFileBlockSize);

                    // Non-final calls only extend the hash; their out values are overwritten by
                    // the final call.
                    this.VerifyMemLarge(verify_context, Param, data, null, false, out SignOut, out VerifyResult);

                    fileSize -= MaximumFileBlockSize;
                }

                var lastData = new byte[fileSize];
                reader.Read(lastData, 0, fileSize);

                // SignIn is supplied only here, with IsLast set, so signature parsing and checking
                // happen once the whole file has been hashed.
                return VerifyMemLarge(verify_context, Param, lastData, SignIn, true, out SignOut, out VerifyResult);
            }
        }

        /// <summary>
        /// Encrypts one file to another through the native library; a non-zero native status is
        /// thrown as a VcertException.
        /// </summary>
        public void EncryptFile(EncryptParameters Param, string FileIn, string FileOut)
        {
            checkInitialized();

            if (Param == null)
            {
                throw new ArgumentNullException("EncryptParameters");
            }
            if (FileIn == null || FileIn.Length == 0)
            {
                throw new ArgumentNullException("FileIn");
            }
            if (FileOut == null || FileOut.Length == 0)
            {
                throw new ArgumentNullException("FileOut");
            }
            // Paths longer than 259 characters are refused before any native call.
            if (FileIn.Length > 259)
            {
                throw new ArgumentException("file name too long", "FileIn");
            }
            if (FileOut.Length > 259)
            {
                throw new ArgumentException("file name too long", "FileOut");
            }
            if (Param.Receivers.Count <= 0)
            {
                throw new ArgumentException("number of receivers cannot be 0", "EncryptParameters");
            }

            // An ArgumentException from filling the native parameters is wrapped so the caller
            // sees it as invalid encryption parameters.
            Interop.VcertInterop.encrypt_param_t e_param = new Interop.VcertInterop.encrypt_param_t();
            try
            {
                Param._Fill(ref e_param);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", ex);
            }

            try
            {
                uint _res = Interop.VcertInterop.VCERT_EncryptFile(_contextHandle, ref e_param, FileIn, FileOut);
                if (_res != 0)
                {
                    throw new VcertException(_res);
                }
            }
            finally
            {
                // The native parameter block is released whether or not encryption succeeded.
                EncryptParameters._Free(ref e_param);
            }
        }

        /// <summary>
        /// Encrypts a byte array in memory and returns the encrypted bytes; empty input is rejected
        /// like null.
        /// </summary>
        public byte[] EncryptMemory(EncryptParameters Param, byte[] Data)
        {
            checkInitialized();

            if (Param == null)
            {
                throw new ArgumentNullException("EncryptParameters");
            }
            if (Data == null || Data.Length == 0)
            {
                throw new ArgumentNullException("Data");
            }
            if (Param.Receivers.Count <= 0)
            {
                throw new ArgumentException("number of receivers cannot be 0", "EncryptParameters");
            }

            Interop.VcertInterop.encrypt_param_t e_param = new Interop.VcertInterop.encrypt_param_t();
            try
            {
                Param._Fill(ref e_param);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", ex);
            }

            // data is allocated here and freed with FreeHGlobal; crypt is allocated by the native
            // call and must be released with VCERT_FreeMem.
            Interop.VcertInterop.mem_blk_t data = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.mem_blk_t crypt = new Interop.VcertInterop.mem_blk_t();
            byte[] result;
            try
            {
                data.len = Data.Length;
                data.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(Data.Length);
                System.Runtime.InteropServices.Marshal.Copy(Data, 0, data.data, Data.Length);

                uint _res = Interop.VcertInterop.VCERT_EncryptMem(_contextHandle, ref e_param, ref data, ref crypt);
                if (_res != 0)
                {
                    throw new VcertException(_res);
                }

                // The output is copied into managed memory before the finally releases the native
                // buffer.
                result = new byte[crypt.len];
                System.Runtime.InteropServices.Marshal.Copy(crypt.data, result, 0, crypt.len);
            }
            finally
            {
                if (data.data != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(data.data);
                }
                if (crypt.data != IntPtr.Zero)
                {
                    Interop.VcertInterop.VCERT_FreeMem(_contextHandle, crypt.data);
                }
                EncryptParameters._Free(ref e_param);
            }
            return result;
        }

        /// <summary>
        /// Reads the information stored in an encrypted message held in memory and returns it as an
        /// EncryptedInfoResult.
        /// </summary>
        public void EncryptedInfoMem(byte[] Crypt, out EncryptedInfoResult EncInfoRes)
        {
            checkInitialized();

            if (Crypt == null || Crypt.Length == 0)
            {
                throw new ArgumentNullException("Crypt");
            }

            Interop.VcertInterop.mem_blk_t crypt = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.encrypted_info_result_t infoResult = new Interop.VcertInterop.encrypted_info_result_t();
            try
            {
                crypt.len = Crypt.Length;
                crypt.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(Crypt.Length);
                System.Runtime.InteropServices.Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);

                // A non-zero status throws. The result structure is freed in either case.
                uint _res = Interop.VcertInterop.VCERT_EncryptedInfoMem(_contextHandle, ref crypt, out infoResult);
                if (_res != 0)
                {
                    throw new VcertException(_res);
                }
                // The managed result is built before the finally frees the native structure, so it
                // must hold its own copy of the data it needs.
                EncInfoRes = new EncryptedInfoResult(ref infoResult);
            }
            finally
            {
                if (crypt.data != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(crypt.data);
                }
                Interop.VcertInterop.VCERT_FreeEncryptedInfoResult(_contextHandle, ref infoResult);
            }
        }

        /// <summary>
        /// Same as EncryptedInfoMem, but the native library reads the encrypted message from the
        /// named file.
        /// </summary>
        public void EncryptedInfoFile(string EncFileName, out EncryptedInfoResult EncInfoRes)
        {
            checkInitialized();

            if (EncFileName == null || EncFileName.Equals(""))
            {
                throw new ArgumentNullException("EncFileName");
            }

            Interop.VcertInterop.encrypted_info_result_t infoResult = new Interop.VcertInterop.encrypted_info_result_t();
            try
            {
                uint _res = Interop.VcertInterop.VCERT_EncryptedInfoFile(_contextHandle, EncFileName, out infoResult);
                if (_res != 0)
                {
                    throw new VcertException(_res);
                }
                EncInfoRes = new EncryptedInfoResult(ref infoResult);
            }
            finally
            {
                Interop.VcertInterop.VCERT_FreeEncryptedInfoResult(_contextHandle, ref infoResult);
            }
        }

        /// <summary>
        /// Encrypts data through one to four contexts at once and returns the native status instead
        /// of throwing it, so callers must check the return value, Crypt and status_array
        /// themselves.
        /// </summary>
        public uint ContainerEncryptMemory(int array_size, int[] index_array, EncryptParameters Param, byte[] Data, out byte[] Crypt, out int[] status_array)
        {
            checkInitialized();

            if (array_size < 1 || array_size > 4)
            {
                throw new ArgumentException("Values must be in range 1-4", "array_size");
            }

            // One extra slot is kept as a zero terminator after the chosen contexts in the array
            // handed to native code.
            IntPtr[] contexts = new IntPtr[array_size + 1];
            for (int i = 0; i < array_size + 1; i++)
            {
                contexts[i] = IntPtr.Zero;
            }
            for (int i = 0; i < array_size; i++)
            {
                IntPtr context;
                // Index 0 selects this object's main context; 1 to 3 select entries of
                // _contextHandles, which must already be set.
                if (index_array[i] == 0)
                {
                    context = _contextHandle;
                }
                else
                {
                    if (index_array[i] < 0 || index_array[i] > 3)
                    {
                        throw new ArgumentException("Values must be in range 0-3", "index_array");
                    }
                    if (_contextHandles[index_array[i] - 1] == IntPtr.Zero)
                    {
                        throw new ArgumentException("An index points to a context that is not initialized", "index_array");
                    }
                    context = _contextHandles[index_array[i] - 1];
                }
                // A context chosen twice is refused; with indexes 0 and 0, the second lookup finds
                // the main context already in the array.
                if (Array.IndexOf(contexts, context) >= 0)
                {
                    throw new ArgumentException("You can't pass the same context twice", "index_array");
                }
                contexts[i] = context;
            }

            // Parameter and data checks come after context validation, so bad indexes are reported
            // before a null Param.
            if (Param == null)
            {
                throw new ArgumentNullException("EncryptParameters");
            }
            if (Data == null || Data.Length == 0)
            {
                throw new ArgumentNullException("Data");
            }
            if (Param.Receivers.Count <= 0)
            {
                throw new ArgumentException("number of receivers cannot be 0", "EncryptParameters");
            }

            Interop.VcertInterop.encrypt_param_t e_param = new Interop.VcertInterop.encrypt_param_t();
            try
            {
                Param._Fill(ref e_param);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Invalid encryption parameters", "EncryptParameters", ex);
            }

            Interop.VcertInterop.mem_blk_t data = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.mem_blk_t crypt = new Interop.VcertInterop.mem_blk_t();
            IntPtr hContexts = IntPtr.Zero;
            IntPtr hStatus = IntPtr.Zero;
            uint _res;
            try
            {
                hContexts = System.Runtime.InteropServices.Marshal.AllocHGlobal(IntPtr.Size * (array_size + 1));
                System.Runtime.InteropServices.Marshal.Copy(contexts, 0, hContexts, array_size + 1);

                data.len = Data.Length;
                data.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(Data.Length);
                System.Runtime.InteropServices.Marshal.Copy(Data, 0, data.data, Data.Length);

                // The status buffer holds one 4-byte value per array slot, terminator included.
                hStatus = System.Runtime.InteropServices.Marshal.AllocHGlobal(4 * (array_size + 1));

                _res = Interop.VcertInterop.VCERT_ContainerEncryptMem(hContexts, ref e_param, ref data, ref crypt, hStatus);

                // A failed call may still produce output, so Crypt is copied whenever the native
                // pointer is set and is null otherwise.
                if (crypt.data != IntPtr.Zero)
                {
                    Crypt = new byte[crypt.len];
                    System.Runtime.InteropServices.Marshal.Copy(crypt.data, Crypt, 0, crypt.len);
                }
                else
                {
                    Crypt = null;
                }

                if (hStatus != IntPtr.Zero)
                {
                    status_array = new int[array_size + 1];
                    // Only array_size statuses are read; the extra element is set to 0 to match
                    // the terminator slot.
                    System.Runtime.InteropServices.Marshal.Copy(hStatus, status_array, 0, array_size);
                    status_array[array_size] = 0;
                }
                else
                {
                    status_array = null;
                }
            }
            finally
            {
                if (e_param.receivers != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(e_param.receivers);
                }
                if (data.data != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(data.data);
                }
                if (crypt.data != IntPtr.Zero)
                {
                    Interop.VcertInterop.VCERT_FreeMem(_contextHandle, crypt.data);
                }
                if (hContexts != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(hContexts);
                }
                if (hStatus != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(hStatus);
                }
                EncryptParameters._Free(ref e_param);
            }
            return _res;
        }

        /// <summary>
        /// Reads information for up to four containers from an encrypted message in memory;
        /// status_array starts at -1 for each slot and the return value is the number of results
        /// filled in.
        /// </summary>
        public uint ContainerEncryptedInfoMem(byte[] Crypt, out EncryptedInfoResult[] EncInfoResults, out int[] status_array)
        {
            checkInitialized();

            if (Crypt == null || Crypt.Length == 0)
            {
                throw new ArgumentNullException("Crypt");
            }

            Interop.VcertInterop.mem_blk_t crypt = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.encrypted_info_result_t[] infoResults = new Interop.VcertInterop.encrypted_info_result_t[4];
            EncInfoResults = new EncryptedInfoResult[4];
            status_array = new int[] { -1, -1, -1, -1 };
            uint numResults = 0;
            try
            {
                crypt.len = Crypt.Length;
                crypt.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(Crypt.Length);
                System.Runtime.InteropServices.Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);

                numResults = Interop.VcertInterop.VCERT_ContainerEncryptedInfoMem(_contextHandle, ref crypt, infoResults, status_array);
                // Only the first numResults entries are converted and later freed; the other
                // EncInfoResults entries stay null.
                for (int i = 0; i < numResults; i++)
                {
                    EncInfoResults[i] = new EncryptedInfoResult(ref infoResults[i]);
                }
            }
            finally
            {
                if (crypt.data != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(crypt.data);
                }
                for (uint i = 0; i < numResults; i++)
                {
                    Interop.VcertInterop.VCERT_FreeEncryptedInfoResult(_contextHandle, ref infoResults[i]);
                }
            }
            return numResults;
        }

        /// <summary>
        /// Same as ContainerEncryptedInfoMem, but the native library reads the encrypted data from
        /// the file named by Crypt.
        /// </summary>
        public uint ContainerEncryptedInfoFile(string Crypt, out EncryptedInfoResult[] EncInfoResults, out int[] status_array)
        {
            checkInitialized();

            if (Crypt == null || Crypt.Length <= 0)
            {
                throw new ArgumentNullException("Crypt");
            }

            Interop.VcertInterop.encrypted_info_result_t[] infoResults = new Interop.VcertInterop.encrypted_info_result_t[4];
            EncInfoResults = new EncryptedInfoResult[4];
            status_array = new int[] { -1, -1, -1, -1 };
            uint numResults = 0;
            try
            {
                numResults = Interop.VcertInterop.VCERT_ContainerEncryptedInfoFile(_contextHandle, Crypt, infoResults, status_array);
                for (int i = 0; i < numResults; i++)
                {
                    EncInfoResults[i] = new EncryptedInfoResult(ref infoResults[i]);
                }
            }
            finally
            {
                for (uint i = 0; i < numResults; i++)
                {
                    Interop.VcertInterop.VCERT_FreeEncryptedInfoResult(_contextHandle, ref infoResults[i]);
                }
            }
            return numResults;
        }

        /// <summary>
        /// Decrypts one file to another and returns details of the decryption in DecRes; a non-zero
        /// native status is thrown as a VcertException.
        /// </summary>
        public void DecryptFile(DecryptParameters Param, string FileIn, string FileOut, out DecryptResult DecRes)
        {
            checkInitialized();

            if (Param == null)
            {
                throw new ArgumentNullException("DecryptParameters");
            }
            if (FileIn == null || FileIn.Length == 0)
            {
                throw new ArgumentNullException("FileIn");
            }
            if (FileOut == null || FileOut.Length == 0)
            {
                throw new ArgumentNullException("FileOut");
            }
            if (FileIn.Length > 259)
            {
                throw new ArgumentException("file name too long", "FileIn");
            }
            if (FileOut.Length > 259)
            {
                throw new ArgumentException("file name too long", "FileOut");
            }

            Interop.VcertInterop.decrypt_param_t d_param = new Interop.VcertInterop.decrypt_param_t();
            if (!Param._Fill(out d_param, true))
            {
                throw new ArgumentException("Param");
            }

            Interop.VcertInterop.decrypt_result_t d_result = new Interop.VcertInterop.decrypt_result_t();
            // The result structure lives in unmanaged memory the native call writes into; it is
            // first filled with a zeroed structure so its fields start at 0.
            IntPtr hResult = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(d_result));
            System.Runtime.InteropServices.Marshal.StructureToPtr(d_result, hResult, false);
            try
            {
                uint _res = Interop.VcertInterop.VCERT_DecryptFile(_contextHandle, ref d_param, FileIn, FileOut, hResult);
                if (_res != 0)
                {
                    throw new VcertException(_res);
                }
                // The structure is read back only on success, so after a failure d_result keeps
                // sender.fields at 0.
                d_result = (Interop.VcertInterop.decrypt_result_t)System.Runtime.InteropServices.Marshal.PtrToStructure(hResult,
                    typeof(Interop.VcertInterop.decrypt_result_t));
                DecRes = new DecryptResult(ref d_result);
            }
            finally
            {
                // The native result is freed only when it was read back with a sender filled in;
                // the unmanaged buffer itself is always freed.
                if (d_result.sender.fields != 0)
                {
                    Interop.VcertInterop.VCERT_FreeDecryptResult(_contextHandle, hResult);
                }
                System.Runtime.InteropServices.Marshal.FreeHGlobal(hResult);
                DecryptParameters._Free(ref d_param);
            }
        }

        /// <summary>
        /// Decrypts a byte array in memory and returns the plaintext; it uses the same
        /// result-buffer scheme as DecryptFile but fills the parameters without its extra argument.
        /// </summary>
        public byte[] DecryptMemory(DecryptParameters Param, byte[] Crypt)
        {
            checkInitialized();

            if (Param == null)
            {
                throw new ArgumentNullException("Param");
            }
            if (Crypt == null || Crypt.Length == 0)
            {
                throw new ArgumentNullException("Crypt");
            }

            Interop.VcertInterop.mem_blk_t crypt = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.mem_blk_t data = new Interop.VcertInterop.mem_blk_t();
            Interop.VcertInterop.decrypt_param_t d_param = new Interop.VcertInterop.decrypt_param_t();
            if (!Param._Fill(out d_param))
            {
                throw new ArgumentException("Param");
            }

            byte[] result;
            Interop.VcertInterop.decrypt_result_t d_result = new Interop.VcertInterop.decrypt_result_t();
            IntPtr hResult = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(d_result));
            System.Runtime.InteropServices.Marshal.StructureToPtr(d_result, hResult, false);
            try
            {
                crypt.len = Crypt.Length;
                crypt.data = System.Runtime.InteropServices.Marshal.AllocHGlobal(Crypt.Length);
                System.Runtime.InteropServices.Marshal.Copy(Crypt, 0, crypt.data, Crypt.Length);

                // The plaintext buffer is allocated by the native call and released with
                // VCERT_FreeMem after its bytes are copied out below.
                uint _res = Interop.VcertInterop.VCERT_DecryptMem(_contextHandle, ref d_param, ref crypt, ref data, hResult);
                if (_res != 0)
                {
                    throw new VcertException(_res);
                }
                d_result = (Interop.VcertInterop.decrypt_result_t)System.Runtime.InteropServices.Marshal.PtrToStructure(hResult,
                    typeof(Interop.VcertInterop.decrypt_result_t));

                result = new byte[data.len];
                System.Runtime.InteropServices.Marshal.Copy(data.data, result, 0, data.len);
            }
            finally
            {
                if (crypt.data != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(crypt.data);
                }
                if (data.data != IntPtr.Zero)
                {
                    Interop.VcertInterop.VCERT_FreeMem(_contextHandle, data.data);
                }
                // Unlike DecryptFile, d_result is read back here without building a managed result
                // from it; it is used only to decide whether the native result must be freed.
                if (d_result.sender.fields != 0)
                {
                    Interop.VcertInterop.VCERT_FreeDecryptResult(_contextHandle, hResult);
                }
                System.Runtime.InteropServices.Marshal.FreeHGlobal(hResult);
                DecryptParameters._Free(ref d_param);
            }
            return result;
        }
    }
}
