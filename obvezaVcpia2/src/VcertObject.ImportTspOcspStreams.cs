using System;
using System.Runtime.InteropServices;
using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
    /// <summary>
    /// CryptoPro Validation Center. Corresponds to VCERT context.
    /// </summary>
    public partial class VcertObject
    {
#if VCERT_FULL // not reached by any job; needs types no file defines (README)
        /// <summary>
        /// Import to store from memory.
        /// </summary>
        /// <param name="Param">import parameters</param>
        /// <param name="Data">data to import</param>
        public void ImportMemory(ImportParameters Param, byte[] Data)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");

            // _Fill reports invalid parameters by returning false and not by throwing. When it
            // returns false, nothing has reached the try, so no free runs for that case.
            VcertInterop.import_param_t _param;
            if (!Param._Fill(out _param))
                throw new ArgumentException("Param");

            // data stays zero until allocation succeeds, so the finally block frees only what was
            // actually allocated.
            VcertInterop.mem_blk_t dataBlk = default(VcertInterop.mem_blk_t);
            dataBlk.data = IntPtr.Zero;

            try
            {
                dataBlk.len = Data.Length;
                dataBlk.data = Marshal.AllocHGlobal(Data.Length);
                Marshal.Copy(Data, 0, dataBlk.data, Data.Length);

                // The buffer handed to the library is unmanaged memory copied from Data. It is not
                // pinned, so it stays valid whatever the garbage collector does during the call.
                uint rval = VcertInterop.VCERT_ImportMem(_contextHandle, ref _param, ref dataBlk);
                if (rval != 0) throw new VcertException(rval);
            }
            finally
            {
                // Buffers allocated on this side are released with FreeHGlobal. Buffers returned
                // by the library go through VCERT_FreeMem instead. Mixing the two would release
                // memory with the wrong allocator.
                if (dataBlk.data != IntPtr.Zero) Marshal.FreeHGlobal(dataBlk.data);
                // Native parameter memory filled by _Fill is released whether the import succeeds
                // or throws.
                ImportParameters._Free(ref _param);
            }
        }

        /// <summary>
        /// Import to store from file.
        /// </summary>
        /// <param name="Param">import parameters</param>
        /// <param name="Data">path to data file</param>
        public void ImportFile(ImportParameters Param, string Data)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");

            VcertInterop.import_param_t _param;
            if (!Param._Fill(out _param))
                throw new ArgumentException("Param");

            try
            {
                uint rval = VcertInterop.VCERT_ImportFile(_contextHandle, ref _param, Data);
                if (rval != 0) throw new VcertException(rval);
            }
            finally
            {
                ImportParameters._Free(ref _param);
            }
        }

        /// <summary>
        /// Export from store to memory.
        /// </summary>
        /// <param name="Param">export parameters</param>
        /// <returns>sequence of bytes exported from store</returns>
        public byte[] ExportMemory(ExportParameters Param)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");

            VcertInterop.mem_blk_t data_blk = default(VcertInterop.mem_blk_t);
            data_blk.data = IntPtr.Zero;

            // The parameters are filled after data_blk is prepared but before the try block. A
            // rejected fill leaves nothing for the finally block to release.
            VcertInterop.export_param_t _param;
            if (!Param._Fill(out _param))
                throw new ArgumentException("Param");

            byte[] result;

            try
            {
                // On success the library allocates data_blk.data, and its length is in
                // data_blk.len. This side owns that memory until VCERT_FreeMem runs in the finally
                // block.
                uint rval = VcertInterop.VCERT_ExportMem(_contextHandle, ref _param, ref data_blk);
                if (rval != 0) throw new VcertException(rval);

                // The result is copied into a managed array before the native buffer is freed.
                // Nothing here keeps the native pointer past this method.
                result = new byte[data_blk.len];
                Marshal.Copy(data_blk.data, result, 0, data_blk.len);
            }
            finally
            {
                // Native output memory is released through the library's own allocator, and only
                // when a pointer was returned. A failed export may leave it zero.
                if (data_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, data_blk.data);
                ExportParameters._Free(ref _param);
            }

            return result;
        }

        /// <summary>
        /// Export from store to file.
        /// </summary>
        /// <param name="Param">export parameters</param>
        /// <param name="outfile">output file name</param>
        public void ExportFile(ExportParameters Param, string outfile)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");

            VcertInterop.export_param_t _param;

            if (!Param._Fill(out _param))
                throw new ArgumentException("Param");

            try
            {
                uint rval = VcertInterop.VCERT_ExportFile(_contextHandle, ref _param, outfile);
                if (rval != 0) throw new VcertException(rval);
            }
            finally
            {
                ExportParameters._Free(ref _param);
            }
        }

        /// <summary>
        /// Create TSP request
        /// </summary>
        /// <param name="param">request parameters</param>
        /// <param name="pkcs7">DER encoded PKCS#7 signature binary data</param>
        /// <returns>tsp request in DER encoding</returns>
        public byte[] TspRequestFromPkcs7(TspRequestParameters param, byte[] pkcs7)
        {
            this.checkInitialized();

            if (param == null) throw new ArgumentNullException("param");
            if (pkcs7 == null || pkcs7.Length == 0) throw new ArgumentNullException("pkcs7");

            // The structure starts zeroed, so a _Free in the finally block after a partial fill
            // only meets zero fields for the parts that were never filled.
            VcertInterop.tsp_request_param_t requestParam = default(VcertInterop.tsp_request_param_t);

            try
            {
                // _Fill signals bad input by throwing ArgumentException here. The Import and
                // Export methods instead check a bool return value. The exception is wrapped so
                // the caller sees which parameter object was at fault.
                param._Fill(ref requestParam);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid tsp request parameters", "param", anex);
            }
                   
            byte[] result = null;

            VcertInterop.mem_blk_t pkcs7Blk = default(VcertInterop.mem_blk_t);
            pkcs7Blk.data = IntPtr.Zero;
            VcertInterop.mem_blk_t resultBlk = default(VcertInterop.mem_blk_t);
            resultBlk.data = IntPtr.Zero;

            try
            {
                pkcs7Blk.len = pkcs7.Length;
                pkcs7Blk.data = Marshal.AllocHGlobal(pkcs7.Length);
                Marshal.Copy(pkcs7, 0, pkcs7Blk.data, pkcs7.Length);

                uint rval = VcertInterop.VCERT_TspRequestFromPkcs7(_contextHandle, ref requestParam, ref pkcs7Blk, ref resultBlk);
                if (rval != 0) throw new VcertException(rval);

                result = new byte[resultBlk.len];
                Marshal.Copy(resultBlk.data, result, 0, resultBlk.len);
            }
            finally
            {
                if (pkcs7Blk.data != IntPtr.Zero) Marshal.FreeHGlobal(pkcs7Blk.data);
                // The request produced by the library is freed with VCERT_FreeMem, while the
                // caller's PKCS#7 copy is freed with FreeHGlobal. The two blocks come from
                // different allocators.
                if (resultBlk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, resultBlk.data);

                TspRequestParameters._Free(ref requestParam);
            }

            return result;
        }

        /// <summary>
        /// Sign TSP response.
        /// </summary>
        /// <param name="Param">response parameters</param>
        /// <param name="Request">request in binary form</param>
        /// <returns>response in binary form</returns>
        public byte[] TspSignResponse(TspResponseParameters Param, byte[] Request)
        {
            this.checkInitialized();

            // The parameter name in this exception is the type name rather than the argument name.
            // The ArgumentException below uses the same name.
            if (Param == null) throw new ArgumentNullException("TspResponseParameters");
            if (Request == null || Request.Length == 0) throw new ArgumentNullException("Request");

            VcertInterop.tsp_response_param_t response_param = default(VcertInterop.tsp_response_param_t);
            
            try
            {
                Param._Fill(ref response_param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid tsp response parameters", "TspResponseParameters", anex);
            }

            VcertInterop.mem_blk_t request_blk = default(VcertInterop.mem_blk_t);
            request_blk.data = IntPtr.Zero;

            VcertInterop.mem_blk_t result_blk = default(VcertInterop.mem_blk_t);
            result_blk.data = IntPtr.Zero;
            byte[] result;

            try
            {
                request_blk.len = Request.Length;
                request_blk.data = Marshal.AllocHGlobal(Request.Length);
                Marshal.Copy(Request, 0, request_blk.data, Request.Length);

                uint rval = VcertInterop.VCERT_TspSignResponse(_contextHandle, ref response_param, ref request_blk, ref result_blk);
                if (rval != 0) throw new VcertException(rval);

                result = new byte[result_blk.len];
                Marshal.Copy(result_blk.data, result, 0, result_blk.len);
            }
            finally
            {
                if (request_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(request_blk.data);
                if (result_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, result_blk.data);
                
                TspResponseParameters._Free(ref response_param);
            }
            
            return result;
        }

        /// <summary>
        /// Verify TSP response.
        /// </summary>
        /// <param name="Param">verify parameters</param>
        /// <param name="Response">response binary data</param>
        /// <returns>verify result</returns>
        public TspVerifyResult TspVerifyResponse(TspVerifyParameters Param, byte[] Response)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (Response == null || Response.Length == 0) throw new ArgumentNullException("Response");

            VcertInterop.tsp_verify_param_t param = default(VcertInterop.tsp_verify_param_t);

            try
            {
                Param._Fill(ref param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid tsp verify parameters", "TspVerifyParameters", anex);
            }

            VcertInterop.mem_blk_t response_blk = default(VcertInterop.mem_blk_t);
            response_blk.data = IntPtr.Zero;

            VcertInterop.tsp_verify_result_t result = default(VcertInterop.tsp_verify_result_t);

            try
            {
                response_blk.len = Response.Length;
                response_blk.data = Marshal.AllocHGlobal(Response.Length);
                Marshal.Copy(Response, 0, response_blk.data, Response.Length);

                // The verify result structure may hold native allocations after this call.
                // TspVerifyResult copies what it needs before the finally block frees them.
                uint rval = VcertInterop.VCERT_TspVerifyResponse(_contextHandle, ref param, ref response_blk, ref result);
                if (rval != 0) throw new VcertException(rval);

                // The return inside try still runs the finally block, so the managed result is
                // built before the native result is freed.
                return new TspVerifyResult(result);
            }
            finally
            {
                if (response_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(response_blk.data);
                // The result is released even when verification throws. Because it starts zeroed,
                // freeing it after a failed call only sees empty fields.
                VcertInterop.VCERT_TspFreeVerifyResult(_contextHandle, ref result);
            }
        }

        /// <summary>
        /// Stamp memory.
        /// </summary>
        /// <param name="Param">request parameters</param>
        /// <param name="url">TSP service</param>
        /// <param name="signedData">PKCS#7 to stamp</param>
        /// <returns>result data</returns>
        public byte[] TspUrlStampPkcs7Mem(TspRequestParameters Param, string url, byte[] signedData)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (url == null || url.Length == 0) throw new ArgumentNullException("url");
            if (signedData == null || signedData.Length == 0) throw new ArgumentNullException("signedData");

            VcertInterop.tsp_request_param_t param = default(VcertInterop.tsp_request_param_t);
            
            try
            {
                Param._Fill(ref param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid tsp request parameters", "param", anex);
            }

            VcertInterop.mem_blk_t data_blk = default(VcertInterop.mem_blk_t);
            data_blk.data = IntPtr.Zero;

            VcertInterop.mem_blk_t result_blk = default(VcertInterop.mem_blk_t);
            result_blk.data = IntPtr.Zero;

            byte[] result = null;

            try
            {
                data_blk.len = signedData.Length;
                data_blk.data = Marshal.AllocHGlobal(signedData.Length);
                Marshal.Copy(signedData, 0, data_blk.data, signedData.Length);

                // The URL is passed as a managed string and marshalled by the interop declaration.
                // The stamped PKCS#7 returned by the service is copied out before it is freed.
                uint rval = VcertInterop.VCERT_TspUrlStampPkcs7Mem(_contextHandle, ref param, url, ref data_blk, ref result_blk);
                if (rval != 0) throw new VcertException(rval);

                result = new byte[result_blk.len];
                Marshal.Copy(result_blk.data, result, 0, result_blk.len);
            }
            finally
            {
                if (data_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(data_blk.data);
                if (result_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, result_blk.data);
                TspRequestParameters._Free(ref param);
            }

            return result;
        }

        /// <summary>
        /// Time stamp file.
        /// </summary>
        public void TspUrlStampPkcs7File(TspRequestParameters Param, string url, string inFile, string outFile)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (url == null || url.Length == 0) throw new ArgumentNullException("url");
            if (inFile == null || inFile.Length == 0) throw new ArgumentNullException("inFile");
            if (outFile == null || outFile.Length == 0) throw new ArgumentNullException("outFile");

            VcertInterop.tsp_request_param_t param = default(VcertInterop.tsp_request_param_t);
            
            try
            {
                Param._Fill(ref param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid tsp request parameters", "param", anex);
            }

            try
            {
                // Reading, stamping and writing the files all happen inside the library. Only the
                // parameter structure needs freeing here.
                uint rval = VcertInterop.VCERT_TspUrlStampPkcs7File(_contextHandle, ref param, url, inFile, outFile);
                if (rval != 0) throw new VcertException(rval);
            }
            finally
            {
                TspRequestParameters._Free(ref param);
            }
        }

        /// <summary>
        /// Verify PKCS#7 in memory
        /// </summary>
        public TspVerifyResult TspVerifyPkcs7Mem(TspVerifyParameters Param, byte[] signedData)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (signedData == null || signedData.Length == 0) throw new ArgumentNullException("signedData");

            VcertInterop.tsp_verify_param_t param = default(VcertInterop.tsp_verify_param_t);

            try
            {
                Param._Fill(ref param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid tsp verify parameters", "TspVerifyParameters", anex);
            }

            VcertInterop.mem_blk_t data_blk = default(VcertInterop.mem_blk_t);
            data_blk.data = IntPtr.Zero;

            VcertInterop.tsp_verify_result_t result = default(VcertInterop.tsp_verify_result_t);

            try
            {
                data_blk.len = signedData.Length;
                data_blk.data = Marshal.AllocHGlobal(signedData.Length);
                Marshal.Copy(signedData, 0, data_blk.data, signedData.Length);

                uint rval = VcertInterop.VCERT_TspVerifyPkcs7Mem(_contextHandle, ref param, ref data_blk, ref result);
                if (rval != 0) throw new VcertException(rval);

                return new TspVerifyResult(result);
            }
            finally
            {
                if (data_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(data_blk.data);
                // The same ownership rule applies as in TspVerifyResponse: the native verify
                // result is released after the managed copy is made, or after a failure.
                VcertInterop.VCERT_TspFreeVerifyResult(_contextHandle, ref result);
            }
        }

        /// <summary>
        /// Verify PKCS#7 from file
        /// </summary>
        public TspVerifyResult TspVerifyPkcs7File(TspVerifyParameters Param, string inFile)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (inFile == null || inFile.Length == 0) throw new ArgumentNullException("inFile");

            VcertInterop.tsp_verify_param_t param = default(VcertInterop.tsp_verify_param_t);

            try
            {
                Param._Fill(ref param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid tsp verify parameters", "TspVerifyParameters", anex);
            }

            VcertInterop.tsp_verify_result_t result = default(VcertInterop.tsp_verify_result_t);

            try
            {
                // The file path is opened by the native library, so path errors come back as
                // VcertException and not as .NET IO exceptions.
                uint rval = VcertInterop.VCERT_TspVerifyPkcs7File(_contextHandle, ref param, inFile, ref result);
                if (rval != 0) throw new VcertException(rval);

                return new TspVerifyResult(result);
            }
            finally
            {
                // The result started zeroed, so this free is also reached when the file call
                // failed before filling anything.
                VcertInterop.VCERT_TspFreeVerifyResult(_contextHandle, ref result);
            }
        }

        /// <summary>
        /// Create OCSP request
        /// </summary>
        /// <param name="Param">request parameters</param>
        /// <param name="CertDER">DER encoded certificate</param>
        /// <returns>ocsp request in DER encoding</returns>
        public byte[] OcspCreateRequest(OcspRequestParameters Param, byte[] CertDER)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (CertDER == null || CertDER.Length == 0) throw new ArgumentNullException("CertDER");

            VcertInterop.ocsp_request_param_t request_param = default(VcertInterop.ocsp_request_param_t);

            try
            {
                Param._Fill(ref request_param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid ocsp request parameters", "OcspRequestParameters", anex);
            }

            byte[] resultOcspRequest = null;

            VcertInterop.mem_blk_t request_blk = default(VcertInterop.mem_blk_t);
            request_blk.data = IntPtr.Zero;

            VcertInterop.mem_blk_t result_blk = default(VcertInterop.mem_blk_t);
            result_blk.data = IntPtr.Zero;

            try
            {
                request_blk.len = CertDER.Length;
                request_blk.data = Marshal.AllocHGlobal(CertDER.Length);
                Marshal.Copy(CertDER, 0, request_blk.data, CertDER.Length);

                // The certificate copy is input only. The DER-encoded request comes back in
                // result_blk, in memory owned by the library.
                uint rval = VcertInterop.VCERT_OcspCreateRequest(_contextHandle, ref request_param, ref request_blk, ref result_blk);
                if (rval != 0) throw new VcertException(rval);

                resultOcspRequest = new byte[result_blk.len];
                Marshal.Copy(result_blk.data, resultOcspRequest, 0, result_blk.len);
            }
            finally
            {
                if (request_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(request_blk.data);
                if (result_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, result_blk.data);
                
                OcspRequestParameters._Free(ref request_param);
            }

            return resultOcspRequest;
        }

        /// <summary>
        /// Sign OCSP response and create binary output container.
        /// </summary>
        /// <param name="Param">response parameters</param>
        /// <param name="Request">request in binary form</param>
        /// <returns>response in binary form</returns>
        public byte[] OcspSignResponse(OcspResponseParameters Param, byte[] Request)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("OcspResponseParameters");
            if (Request == null || Request.Length == 0) throw new ArgumentNullException("Request");

            VcertInterop.ocsp_response_param_t response_param = default(VcertInterop.ocsp_response_param_t);

            try
            {
                Param._Fill(ref response_param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid ocsp response parameters", "OcspResponseParameters", anex);
            }

            byte[] resultOcspResponse = null;

            VcertInterop.mem_blk_t request_blk = default(VcertInterop.mem_blk_t);
            request_blk.data = IntPtr.Zero;

            VcertInterop.mem_blk_t result_blk = default(VcertInterop.mem_blk_t);
            result_blk.data = IntPtr.Zero;

            try
            {
                request_blk.len = Request.Length;
                request_blk.data = Marshal.AllocHGlobal(Request.Length);
                Marshal.Copy(Request, 0, request_blk.data, Request.Length);

                // The signed response is returned in library memory and copied into
                // resultOcspResponse before release.
                uint rval = VcertInterop.VCERT_OcspSignResponse(_contextHandle, ref response_param, ref request_blk, ref result_blk);
                if (rval != 0) throw new VcertException(rval);

                resultOcspResponse = new byte[result_blk.len];
                Marshal.Copy(result_blk.data, resultOcspResponse, 0, result_blk.len);
            }
            finally
            {
                if (request_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(request_blk.data);
                if (result_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, result_blk.data);
                
                OcspResponseParameters._Free(ref response_param);
            }

            return resultOcspResponse;
        }

        /// <summary>
        /// Create OCSP request and post it to URL, receiving response.
        /// </summary>
        /// <param name="Param">request parameters</param>
        /// <param name="url">service location</param>
        /// <param name="CertDER">DER encoded certificate</param>
        public byte[] OcspUrlObtainResponse(OcspRequestParameters Param, string url, byte[] CertDER)
        {
            if (Param == null) throw new ArgumentNullException("Param");
            if (CertDER == null || CertDER.Length == 0) throw new ArgumentNullException("CertDER");

            VcertInterop.ocsp_request_param_t request_param = default(VcertInterop.ocsp_request_param_t);

            try
            {
                Param._Fill(ref request_param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid ocsp request parameters", "Param", anex);
            }

            byte[] resultOcspRequest = null;

            VcertInterop.mem_blk_t request_blk = default(VcertInterop.mem_blk_t);
            request_blk.data = IntPtr.Zero;

            VcertInterop.mem_blk_t result_blk = default(VcertInterop.mem_blk_t);
            result_blk.data = IntPtr.Zero;

            try
            {
                request_blk.len = CertDER.Length;
                request_blk.data = Marshal.AllocHGlobal(CertDER.Length);
                Marshal.Copy(CertDER, 0, request_blk.data, CertDER.Length);

                // This builds the request and sends it to url in one native call. Only the
                // response bytes come back. The request itself is never exposed.
                uint rval = VcertInterop.VCERT_OcspUrlObtainResponse(_contextHandle, ref request_param, url, ref request_blk, ref result_blk);
                if (rval != 0) throw new VcertException(rval);

                // Despite the variable name, this array holds the response returned from the URL.
                resultOcspRequest = new byte[result_blk.len];
                Marshal.Copy(result_blk.data, resultOcspRequest, 0, result_blk.len);
            }
            finally
            {
                if (request_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(request_blk.data);
                if (result_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, result_blk.data);
                
                OcspRequestParameters._Free(ref request_param);
            }

            return resultOcspRequest;
        }

        /// <summary>
        /// Verify OCSP response.
        /// </summary>
        /// <param name="Param">verify parameters</param>
        /// <param name="Response">response binary data</param>
        /// <returns>verify result</returns>
        public OcspVerifyResult OcspVerifyResponse(OcspVerifyParameters Param, byte[] Response)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            if (Response == null || Response.Length == 0) throw new ArgumentNullException("Response");

            VcertInterop.ocsp_verify_param_t param = default(VcertInterop.ocsp_verify_param_t);

            try
            {
                Param._Fill(ref param);
            }
            catch (ArgumentException anex)
            {
                throw new ArgumentException("Invalid ocsp verify parameters", "OcspVerifyParameters", anex);
            }

            VcertInterop.mem_blk_t response_blk = default(VcertInterop.mem_blk_t);
            response_blk.data = IntPtr.Zero;

            VcertInterop.ocsp_verify_result_t result = default(VcertInterop.ocsp_verify_result_t);

            try
            {
                response_blk.len = Response.Length;
                response_blk.data = Marshal.AllocHGlobal(Response.Length);
                Marshal.Copy(Response, 0, response_blk.data, Response.Length);

                // The native verify result must be released with VCERT_OcspFreeVerifyResult, which
                // the finally block always calls.
                uint rval = VcertInterop.VCERT_OcspVerifyResponse(_contextHandle, ref param, ref response_blk, ref result);
                if (rval != 0) throw new VcertException(rval);

                // OcspVerifyResult copies the native result before the finally block frees its
                // memory.
                return new OcspVerifyResult(result);
            }
            finally
            {
                if (response_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(response_blk.data);
                VcertInterop.VCERT_OcspFreeVerifyResult(_contextHandle, ref result);
            }
        }
#endif

        /// <summary>
        /// Process data in stream.
        /// </summary>
        /// <param name="hashContext">context</param>
        /// <param name="Data">data to process, null if no data</param>
        /// <param name="IsLast">last data flag</param>
        /// <returns>finalised hash or null</returns>
        public byte[] StreamHashMem(StreamHashCtx hashContext, byte[] Data, bool IsLast)
        {
            checkInitialized();

            if (hashContext == null) throw new ArgumentNullException("hashContext");

            byte[] result = null;

            VcertInterop.mem_blk_t data_blk = default(VcertInterop.mem_blk_t);
            data_blk.data = IntPtr.Zero;
            VcertInterop.mem_blk_t hash_blk = default(VcertInterop.mem_blk_t);
            hash_blk.data = IntPtr.Zero;

            try
            {
                // The native hash context is created only on the first call for a given
                // StreamHashCtx. Later calls reuse the stored handle, so one context object
                // carries state across every chunk of a single stream.
                if (hashContext.ctx == IntPtr.Zero)
                {
                    // The handle is written straight into the caller's context object. If this
                    // call fails, ctx stays zero, and the next call tries initialisation again.
                    uint rval = VcertInterop.VCERT_StrHashInitMem(_contextHandle, hashContext.algorithm, out hashContext.ctx);
                    if (rval != 0) throw new VcertException(rval);
                }
                
                // When Data is null, data_blk stays zero-length with a zero pointer. The update
                // call below still runs, so a caller can finish a stream with a null final chunk.
                if (Data != null) MarshalToMemBlk(ref Data, ref data_blk);

                // The context is passed by reference because the native side may replace the
                // handle during an update. The stored handle must always match what the library
                // last returned.
                uint set_result = VcertInterop.VCERT_StrHashUpdateMem(_contextHandle, ref hashContext.ctx, ref data_blk);
                if (set_result != 0) throw new VcertException(set_result);

                // A hash is produced only on the last chunk. Every earlier call returns null.
                if (IsLast)
                {
                    // The finalised digest lives in memory owned by the native library. It is
                    // copied out before the finally block releases it through VCERT_FreeMem.
                    uint final_result = VcertInterop.VCERT_StrHashFinalMem(_contextHandle, ref hashContext.ctx, ref hash_blk);
                    if (final_result != 0) throw new VcertException(final_result);

                    MarshalFromMemBlk(ref hash_blk, out result);                    
                }
            }
            finally
            {
                if (data_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(data_blk.data);
                if (hash_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, hash_blk.data);
            }

            return result;
        }

        /// <summary>
        /// Process file using stream.
        /// </summary>
        /// <param name="Algorithm">algorithm name</param>
        /// <param name="Data">path to data file</param>
        /// <returns>result hash binary data</returns>
        public byte[] StreamHashFile(string Algorithm, string Data)
        {
            checkInitialized();

            if (Algorithm == null || Algorithm.Length == 0)
                throw new ArgumentNullException("Algorithm");
            if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");

            byte[] result = null;

            VcertInterop.mem_blk_t hash_blk = default(VcertInterop.mem_blk_t);
            hash_blk.data = IntPtr.Zero;

            try
            {
                // The file is read and hashed entirely inside the library in one call. No hash
                // context persists between calls, unlike StreamHashMem.
                uint set_result = VcertInterop.VCERT_StrHashFile(_contextHandle, Algorithm, Data, ref hash_blk);
                if (set_result != 0) throw new VcertException(set_result);

                // hash_blk.len is the digest length chosen by the library for the given algorithm.
                // The managed array is sized from it.
                result = new byte[hash_blk.len];
                Marshal.Copy(hash_blk.data, result, 0, hash_blk.len);
            }
            finally
            {
                if (hash_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, hash_blk.data);
            }

            return result;
        }

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
        /// <summary>
        /// Sign stream.
        /// </summary>
        /// <param name="signContext">context</param>
        /// <param name="Data">data to sign</param>
        /// <param name="IsLast">last block flag</param>
        /// <returns>signature block</returns>
        public byte[] StreamSignMem(StreamSignCtx signContext, byte[] Data, bool IsLast)
        {
            checkInitialized();

            if (signContext == null) throw new ArgumentNullException("signContext");
            // A null or empty chunk is rejected here, unlike StreamHashMem. Every signing call,
            // including the last one, must carry at least one byte.
            if (Data == null || Data.Length == 0) throw new ArgumentNullException("Data");

            VcertInterop.sign_param_t sign_param = default(VcertInterop.sign_param_t);
            sign_param.flag = 0;
            // The sign parameters are rebuilt from signContext.sp and released on every call. They
            // must describe the same signing setup for every chunk of one stream.
            if (!signContext.sp._Fill(ref sign_param))
                throw new ArgumentException("signContext.sp");

            byte[] result = null;

            VcertInterop.mem_blk_t si_blk = default(VcertInterop.mem_blk_t);
            si_blk.data = IntPtr.Zero;
            si_blk.len = 0;

            VcertInterop.mem_blk_t data_blk = default(VcertInterop.mem_blk_t);
            data_blk.data = IntPtr.Zero;

            VcertInterop.mem_blk_t signature_blk = default(VcertInterop.mem_blk_t);
            signature_blk.data = IntPtr.Zero;

            try
            {
                // The signing context is set up once per StreamSignCtx. Any initial signer info in
                // si is read only on this first call and ignored on later chunks.
                if (signContext.ctx == IntPtr.Zero)
                {
                    // Without initial signer info, si_blk is passed with zero length and a zero
                    // pointer.
                    if (signContext.si != null && signContext.si.Length != 0)
                    {
                        si_blk.len = signContext.si.Length;
                        si_blk.data = Marshal.AllocHGlobal(signContext.si.Length);
                        Marshal.Copy(signContext.si, 0, si_blk.data, signContext.si.Length);
                    }

                    // si_blk is freed in the finally block right after this call returns. The
                    // native side is therefore expected to have taken what it needs from it during
                    // initialisation.
                    uint init_result = VcertInterop.VCERT_StrSignInitMem(_contextHandle, ref sign_param, ref si_blk, out signContext.ctx);
                    if (init_result != 0) throw new VcertException(init_result);
                }

                data_blk.len = Data.Length;
                data_blk.data = Marshal.AllocHGlobal(Data.Length);
                Marshal.Copy(Data, 0, data_blk.data, Data.Length);

                uint set_result = VcertInterop.VCERT_StrSignUpdateMem(_contextHandle, ref sign_param, ref signContext.ctx, ref data_blk);
                if (set_result != 0) throw new VcertException(set_result);

                // A signature is produced only on the last chunk. Earlier calls return null.
                if (IsLast)
                {
                    uint sig_result = VcertInterop.VCERT_StrSignFinalMem(_contextHandle, ref sign_param, ref signContext.ctx, ref signature_blk);
                    if (sig_result != 0) throw new VcertException(sig_result);

                    // The signature block is copied into managed memory, and then the native
                    // buffer is freed in the finally block.
                    result = new byte[signature_blk.len];
                    Marshal.Copy(signature_blk.data, result, 0, signature_blk.len);
                }
            }
            finally
            {
                if (data_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(data_blk.data);
                // The signer info copy is needed only for initialisation. It is freed on every
                // call where it was allocated, even if initialisation failed.
                if (si_blk.data != IntPtr.Zero) Marshal.FreeHGlobal(si_blk.data);
                if (signature_blk.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, signature_blk.data);
                
                SignParameters._Free(ref sign_param);
            }

            return result;
        }
#endif

        /// <summary>
        /// Sign stream.
        /// </summary>
        /// <param name="Param">sign parameters</param>
        /// <param name="Data">data to sign</param>
        /// <param name="SignIn">signature in not supported yet</param>
        /// <param name="SignOut">container to write signature to</param>
        public void StreamSignFile(SignParameters Param, string Data, string SignIn, string SignOut)
        {
            checkInitialized();

            if (Param == null) throw new ArgumentNullException("Param");
            // Detached signing needs the data file, because the signature does not contain the
            // data.
            if (Param.Detached) { if (Data == null || Data.Length <= 0) throw new ArgumentNullException("Data"); }

            // WARNING signIn may be null: in yet unsupported scenario it would mean data enclosed
            if (Data == null && SignIn == null) throw new ArgumentNullException("Data & SignIn can't both be null");

            // output can't be null
            if (SignOut == null || SignOut.Length == 0) throw new ArgumentNullException("SignOut");

            VcertInterop.sign_param_t sign_param = default(VcertInterop.sign_param_t);
            sign_param.flag = 0;
            if (!Param._Fill(ref sign_param))
                throw new ArgumentException("Param");

            try
            {
                // Data or SignIn may be null here and are passed to the library as such. The
                // checks above ensure they are not both null.
                uint sig_result = VcertInterop.VCERT_StrSignFile(_contextHandle, ref sign_param, Data, SignIn, SignOut);
                if (sig_result != 0) throw new VcertException(sig_result);
            }
            finally
            {
                // The signing parameters are released whether or not signing succeeds.
                SignParameters._Free(ref sign_param);
            }
        }
    }
}
