using System;
using System.Runtime.InteropServices;

using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
	/// <summary>
	/// Provides VCPKIClientAPI functionality.
	/// </summary>
	/// <remarks>
	/// You can use VcertObject.Initialize or VcertObject.InitMinimal methods to
	/// initialize access to smart cards. To release access information, use
	/// VcertObject.UnInitialize method.
	///
	/// To generate hash value for a block of data, use VcertObject.HashMemory. Use
	/// VcertObject.BlkHashMem if you want to set block hash, or VcertObject.HashFile
	/// if source data is contained in a file.
	/// 
	/// To sign data generate sign using VcertObject.SignMemory or VcertObject.SignFile methods.
	/// 
	/// To verify signed data use VcertObject.VerifyMemory or VcertObject.VerifyFile methods.
	/// 
	/// To receive information about signed data use VcertObject.SignedInfoMem or 
	/// VcertObject.SignedInfoFile methods.
	/// </remarks>
	public partial class VcertObject
	{
		/// <summary>
		/// Personal store where certificates and associated keys are stored on your computer.
		/// </summary>
		/// <remarks>
		/// This constant is used when initializing VCPKIClientAPI access.
		/// </remarks>
		public const string CryptMy = "My";

		private const int MaximumFileBlockSize = 4194304; 

		private const uint CertVerifyFaultError = 0xE0700019;
		private const uint CertDatesError = 0xE0700036;
		private const uint ConformationError = 0xE0700042;
		private const uint ContextFieldValueError = 0xE0720089;
		private const uint FindCertInfoFlags = 0xE000;
		private const int FragmentLength = 87;
		private const int TailLength = 11;
		private const int HashLength = 32;
      
		private IntPtr _contextHandle;
		private IntPtr _contextMin;
		private bool _initialized;

		private IntPtr[] _contextHandles= new System.IntPtr[3];

		/// <summary>
		/// Initializes a new instance of VcertObject.
		/// </summary>
		/// <remarks>
		/// Before initialization, you cannot use and VcertObject methods, 
		/// except for VcertObject.InitMinimal
		/// </remarks>
		public VcertObject()
		{
			
			_initialized = false;
			_contextHandle = System.IntPtr.Zero;
			_contextMin = System.IntPtr.Zero;
			// A minimal context is opened at construction into _contextMin. Its return code is not
			// checked and it is separate from _contextHandle, so the object still counts as
			// uninitialized.
			VcertInterop.VCERT_InitMinimal(out _contextMin);
			for ( int i = 0; i < 3; i++ )
				_contextHandles[i] = IntPtr.Zero;

		}

		/// <summary>
		/// Copies a managed array into a block allocated with AllocHGlobal. The caller owns it and
		/// must release it with FreeHGlobal. An empty array yields len 0 with a zero pointer, so no
		/// allocation is made.
		/// </summary>
		internal static void MarshalToMemBlk( ref byte[] data, ref VcertInterop.mem_blk_t data_blk) 
		{
			if ( data.Length > 0 )
			{
				data_blk.len = data.Length;
				data_blk.data = Marshal.AllocHGlobal(data_blk.len);
				Marshal.Copy(data, 0, data_blk.data, data_blk.len);
			}
			else
			{
				data_blk.len = 0;
				data_blk.data = System.IntPtr.Zero;
			}
		}

		/// <summary>
		/// Returns null when the native block is empty or has no pointer. Does not free the native
		/// block; the caller releases it with VCERT_FreeMem.
		/// </summary>
		internal static void MarshalFromMemBlk(ref VcertInterop.mem_blk_t data_blk, out byte[] out_data) 
		{
			out_data = null;
			if ((data_blk.len > 0)&&(data_blk.data != System.IntPtr.Zero))
			{
				out_data=new byte[data_blk.len];
				Marshal.Copy(data_blk.data, out_data, 0, data_blk.len);
			}
		}

		/// <summary>
		/// Initializes access to certificates and associated keys located in the personal store
		/// of your computer. 
		/// </summary>
		public bool Initialize ()
		{
			return Initialize(CryptMy, InitializeFlags.NoFlag);
		}

		/// <summary>
		/// Initializes access to certificates and associated keys located in profile
		/// </summary>
		public bool Initialize (string profile)
		{
			return Initialize(profile, InitializeFlags.NoFlag);
		}

		/// <summary>
		/// Initializes access to certificates and associated keys located in the personal store
		/// of your computer. 
		/// </summary>
		public bool Initialize (InitializeFlags flags)
		{
			return Initialize(CryptMy, flags);
		}

		/// <summary>
		/// Initializes access to certificates and associated keys located in profile
		/// </summary>
		public bool Initialize (string profile, InitializeFlags flags)
		{
			// A null or empty profile falls back to the personal store "My".
			IntPtr profilePtr = new StringIntPtr( profile == null || profile.Length == 0 ? CryptMy : profile ).pnt;
			uint err = VcertInterop.VCERT_Initialize(profilePtr, (uint)flags, out _contextHandle);
			if (err != 0)
			{
				_contextHandle = System.IntPtr.Zero;
				throw new VcertException(err);
			}
			_initialized = true;
			return _initialized;
		}

		/// <summary>
		/// Initializes access to certificates and associated keys located on smartcard reader
		/// </summary>
		public bool Initialize (string pse, string localstore, string ldap, InitializeFlags flags)
		{
			VcertInterop.local_param_t lp = new VcertInterop.local_param_t();
			// Passes the struct size minus one pointer size. The overload taking a PIN code passes
			// the full size.
			lp.size = (IntPtr)(Marshal.SizeOf(typeof(VcertInterop.local_param_t)) - IntPtr.Size);
			lp.flag = (uint)flags;
			lp.pse = pse;
			lp.localstore = localstore;
			lp.ldap = ldap;
			// This overload always passes an empty PIN code.
			lp.pincode = "";
			var lprov = VcertInterop.crypt_prov_t.CRYPT_LOCAL;
			uint err = VcertInterop.VCERT_InitializeEx(lprov, ref lp, out _contextHandle);
			if (err != 0)
			{
				_contextHandle = System.IntPtr.Zero;
				throw new VcertException(err);
			}
			_initialized = true;
			return _initialized;
		}

		/// <summary>
		/// Initializes access to certificates and associated keys located on smartcard reader
		/// </summary>
		public bool Initialize (string pse, string localstore, string ldap, string pincode, InitializeFlags flags)
		{
			VcertInterop.local_param_t lp = new VcertInterop.local_param_t();
			lp.size = (IntPtr)Marshal.SizeOf(typeof(VcertInterop.local_param_t));
			lp.flag = (uint)flags;
			lp.pse = pse;
			lp.localstore = localstore;
			lp.ldap = ldap;
			lp.pincode = pincode;
			var lprov = VcertInterop.crypt_prov_t.CRYPT_LOCAL;
			uint err = VcertInterop.VCERT_InitializeEx(lprov, ref lp, out _contextHandle);
			if (err != 0)
			{
				_contextHandle = System.IntPtr.Zero;
				throw new VcertException(err);
			}
			_initialized = true;
			return _initialized;
		}

		/// <summary>
		/// Initializes access to certificates and associated keys located in the personal store
		/// with some context
		/// </summary>
		/// <param name="profile">
		/// VcertObject.CryptMy 
		/// </param>
		/// <param name="flags">
		/// InitializeFlags.NoFlag 
		/// </param>
		/// <param name="index">
		///  index: [1..3]
		/// </param>
		/// <returns>true or exception</returns>
		public bool Initialize (string profile, InitializeFlags flags, int index)
		{
			// Indexed contexts are stored in _contextHandles[index - 1]. An index outside 1..3
			// returns false instead of throwing, and it does not set _initialized.
			if(index<1||index>3)
				return false;
			IntPtr profilePtr = new StringIntPtr( profile == null || profile.Length == 0 ? CryptMy : profile ).pnt;
			uint err = VcertInterop.VCERT_Initialize(profilePtr, (uint)flags, out _contextHandles[index-1]);
			if (err != 0)
			{
				throw new VcertException(err);
			}			
		    return true;
		}

		public bool InitMinimal()
		{
			uint err = VcertInterop.VCERT_InitMinimal(out _contextHandle);
			if (err != 0)
			{
				throw new VcertException(err);
			}
			_initialized = true;
			return _initialized;
		}

		public bool UnInitialize(int index)
		{
			if(index<1||index>3)
				return false;
			// Releasing an index that is already empty is a no-op that still returns true.
			if(_contextHandles[index-1] != IntPtr.Zero)
			{
				VcertInterop.VCERT_Uninitialize(_contextHandles[index - 1]);
				_contextHandles[index - 1] = System.IntPtr.Zero;
			}
			return true;
		}

		/// <summary>
		/// Provides data hash calculation for any number of bytes. 
		/// </summary>
		public byte[] HashMemory(byte[] Data)
		{
			checkInitialized();
			if (Data == null ||Data.Length <= 0)
			{
				throw new ArgumentNullException("Data");
			}
			VcertInterop.mem_blk_t Data_blk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t Hash_blk = new VcertInterop.mem_blk_t();
			byte[] Hash;
			try
			{
				Data_blk.len = Data.Length;
				Data_blk.data = Marshal.AllocHGlobal(Data.Length);
				Marshal.Copy(Data, 0, Data_blk.data, Data.Length);
				// Input buffers are freed with FreeHGlobal, and buffers the native side returns
				// are freed with VCERT_FreeMem on the same context. Mixing the two allocators is
				// not allowed.
				uint err = VcertInterop.VCERT_HashMem(_contextHandle, ref Data_blk, ref Hash_blk);
				if (err != 0)
				{
					throw new VcertException(err);
				}
				Hash = new byte[Hash_blk.len];
				Marshal.Copy(Hash_blk.data, Hash, 0, Hash_blk.len);
			}
			finally 
			{
				if (Data_blk.data != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data_blk.data);
				}
				if (Hash_blk.data != System.IntPtr.Zero)
				{
					VcertInterop.VCERT_FreeMem(_contextHandle, Hash_blk.data);
				}
			}
			return Hash;
		}

		/// <summary>
		/// Provides data hash calculation using creator/user selectable hashing algorithm.
		/// </summary>
		public byte[] BlkHashMem (string Algorithm, byte[] Data)
		{
			checkInitialized();
			if (Algorithm == null || Algorithm.Length <= 0)
			{
				throw new ArgumentNullException("Algorithm");
			}
			VcertInterop.mem_blk_t data_blk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t result_blk = new VcertInterop.mem_blk_t();
			byte[] result = null;

			try
			{
				// A null Data is passed as an empty block, so the native call hashes zero bytes.
				if (Data != null)
					MarshalToMemBlk(ref Data, ref data_blk);
				uint err = VcertInterop.VCERT_BlkHashMem(_contextHandle, Algorithm, ref data_blk, ref result_blk);
				if (err != 0)
				{
					throw new VcertException(err);
				}
				MarshalFromMemBlk(ref result_blk, out result);
			}
			finally 
			{
				if (data_blk.data != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(data_blk.data);
				}
				if (result_blk.data != System.IntPtr.Zero)
				{
					VcertInterop.VCERT_FreeMem(_contextHandle, result_blk.data);
				}
			}
			return result;
		}

		/// <summary>
		/// Provides data hash calculation for the contents of a file. 
		/// </summary>
		public byte[] HashFile(string Data)
		{
			checkInitialized();
			if (Data ==null ||Data.Length <= 0)
			{
				throw new ArgumentNullException("Data");
			}
			VcertInterop.mem_blk_t Hash_blk = new VcertInterop.mem_blk_t();
			byte[] Hash;
			try
			{
				uint err = VcertInterop.VCERT_HashFile(_contextHandle, Data, ref Hash_blk);
				if (err != 0)
				{
					throw new VcertException(err);
				}
				Hash = new byte[Hash_blk.len];
				Marshal.Copy(Hash_blk.data, Hash, 0, Hash_blk.len);
			}
			finally 
			{
				if (Hash_blk.data!=System.IntPtr.Zero)
				{
					VcertInterop.VCERT_FreeMem(_contextHandle, Hash_blk.data);
				}
			}
			return Hash;
		}

		/// <summary>
		/// Provides data hash calculation using creator/user selectable hashing algorithm.
		/// </summary>
		public byte[] BlkHashFile(string Algorithm, string Data)
		{
			checkInitialized();
			
			if(Algorithm == null || Algorithm.Length <= 0)
			{
				throw new ArgumentNullException("Algorithm");
			}
			if(Data ==null ||Data.Length <= 0)
			{
				throw new ArgumentNullException("Data");
			}
			VcertInterop.mem_blk_t Hash_blk = new VcertInterop.mem_blk_t();
			byte[] Hash = null;
			try
			{
				uint err = VcertInterop.VCERT_BlkHashFile(_contextHandle, Algorithm, Data, ref Hash_blk);
				if (err != 0)
				{
					throw new VcertException(err);
				}
				MarshalFromMemBlk(ref Hash_blk, out Hash);
			}
			finally 
			{
				if (Hash_blk.data != System.IntPtr.Zero)
				{
					VcertInterop.VCERT_FreeMem(_contextHandle, Hash_blk.data);
				}
			}
			return Hash;
		}

		/// <summary>
		/// Generates CMS signature for a block of data. 
		/// </summary>
		/// <param name="Param">Signing parameters</param>
		/// <param name="Data">The source user data in memory which is to be signed</param>
		/// <param name="SignIn">The source signature</param>
		public byte[] SignMemory (SignParameters Param, byte[] Data, byte[] SignIn)
		{
			checkInitialized();
			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}
			// Data is mandatory only for detached signatures. An attached signature can be built
			// from SignIn alone.
			if(Param.Detached)
			{
				if (Data == null ||Data.Length <= 0)
				{
					throw new ArgumentNullException("Data");
				}
			}

			VcertInterop.mem_blk_t Data_blk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t SignIn_blk = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t SignOut_blk = new VcertInterop.mem_blk_t();
			VcertInterop.sign_param_t invoke_param = new VcertInterop.sign_param_t();
			invoke_param.flag = 0;
			if (!Param._Fill(ref invoke_param))
			{
				throw new ArgumentException("Param");
			}
			byte[] result;
			try
			{
				if (Data != null && Data.Length > 0)
				{
					Data_blk.len = Data.Length;
					Data_blk.data = Marshal.AllocHGlobal(Data.Length);
					Marshal.Copy(Data, 0, Data_blk.data, Data.Length);
				}
				if (SignIn != null && SignIn.Length > 0)
				{
					SignIn_blk.len = SignIn.Length;
					SignIn_blk.data = Marshal.AllocHGlobal(SignIn.Length);
					Marshal.Copy(SignIn, 0, SignIn_blk.data, SignIn.Length);
				}
				uint err = VcertInterop.VCERT_SignMem(_contextHandle, ref invoke_param, ref Data_blk, ref SignIn_blk, ref SignOut_blk);
				if (err != 0)
				{
					throw new VcertException(err);
				}
				result = new byte[SignOut_blk.len];
				Marshal.Copy(SignOut_blk.data,result,0,SignOut_blk.len);
			}
			finally 
			{
				if (Data_blk.data != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data_blk.data);
				}
				if (SignIn_blk.data != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(SignIn_blk.data);
				}
				if (SignOut_blk.data != System.IntPtr.Zero)
				{
					VcertInterop.VCERT_FreeMem(_contextHandle, SignOut_blk.data);
				}
				// Parameter buffers allocated by _Fill are released even when signing throws.
				SignParameters._Free(ref invoke_param);
			}
			return result;
			
		}

		/// <summary>
		/// Generates CMS signature for a file.
		/// </summary>
		/// <param name="Data">The source user data in file which is to be signed</param>
		/// <param name="SignIn">The source signature</param>
		/// <param name="SignOut">The result signature </param>
		public void SignFile(SignParameters Param, string Data, string SignIn, string SignOut)
		{
			checkInitialized();
			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}
			if(Param.Detached)
			{
				if (Data == null || Data.Length <= 0)
				{
					throw new ArgumentNullException("Data");
				}
			}
			// At least one input must exist, either new data or an existing signature to extend.
			if (Data == null && SignIn == null)
			{
				throw new ArgumentNullException("Data & SignIn can't both be null");
			}
			if (SignOut == null || SignOut.Length <= 0)
			{
				throw new ArgumentNullException("SignOut");
			}
			VcertInterop.sign_param_t invoke_param = new VcertInterop.sign_param_t();
			invoke_param.flag = 0;
			if (!Param._Fill(ref invoke_param))
			{
				throw new ArgumentException("Param");
			}
			try
			{
				uint err = VcertInterop.VCERT_SignFile(_contextHandle, ref invoke_param, Data, SignIn, SignOut);
				if (err != 0)
				{
					throw new VcertException(err);
				}
			}
			finally 
			{
				obveza.Vcpia2.SignParameters._Free(ref invoke_param);
			}
			return;
		}

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
		/// <summary>
		/// Returns the information about the content saved in CMS-signed PKCS#7 memory.
		/// </summary>
		public void SignedInfoMem(byte[] SignedData, out SignedInfoResult SigInfoRes)
		{
			checkInitialized();
			if (SignedData == null ||SignedData.Length <= 0)
			{
				throw new ArgumentNullException("SignedData");
			}
			VcertInterop.mem_blk_t SData_blk = new VcertInterop.mem_blk_t();
			VcertInterop.sign_info_result_t InfoRes = new VcertInterop.sign_info_result_t();
			try 
			{
				SData_blk.len = SignedData.Length;
				SData_blk.data = Marshal.AllocHGlobal(SignedData.Length);
				Marshal.Copy(SignedData, 0, SData_blk.data, SignedData.Length);
				// A non-zero return code of VCERT_SignedInfoMem throws. The result struct is
				// freed regardless.
				uint err = VcertInterop.VCERT_SignedInfoMem(_contextHandle, ref SData_blk, out InfoRes);
				if (err != 0)
				{
					throw new VcertException(err);
				}
				SigInfoRes = new SignedInfoResult(ref InfoRes);
			}
			finally 
			{
				if (SData_blk.data != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(SData_blk.data);
				}
				VcertInterop.VCERT_FreeSignedInfoResult(_contextHandle, ref InfoRes);
			}
		}

		/// <summary>
		/// Returns the information about the content saved in CMS-signed PKCS#7.
		/// </summary>
		public void SignedInfoFile(string SignedFileName, out SignedInfoResult SigInfoRes)
		{
			checkInitialized();
			if (SignedFileName == null ||SignedFileName.Equals(""))
			{
				throw new ArgumentNullException("SignedFileName");
			}
			
			VcertInterop.sign_info_result_t InfoRes = new VcertInterop.sign_info_result_t();
			try 
			{
				uint err = VcertInterop.VCERT_SignedInfoFile(_contextHandle, SignedFileName, out InfoRes);
				if (err != 0)
				{
					throw new VcertException(err);
				}
				SigInfoRes = new SignedInfoResult(ref InfoRes);
			}
			finally 
			{
				VcertInterop.VCERT_FreeSignedInfoResult(_contextHandle, ref InfoRes);
			}
		}
#endif

		/// <summary>
		/// Verifies the file using signature file. Returns collection of results for each
		/// signature.
		/// </summary>
		/// <param name="Data">Absolute file name of file for which the signature is to be checked.
		/// </param>
		/// <param name="SignIn">signed data from file</param>
		/// <param name="SignOut">compound signed data (can be omitted)</param>
		public bool VerifyFile (VerifyParameters Param, string Data, string SignIn, string SignOut, out VerifyResultCollection VerifyResult)
		{
			checkInitialized();
			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}

			if (SignIn == null || SignIn.Length <= 0)
			{
				throw new ArgumentNullException("SignIn");
			}
			if(Param.Detached)
			{
				if (Data == null || Data.Length <= 0)
				{
					throw new ArgumentNullException("Data");
				}
			}
			if(Param.DeleteSignature && SignOut==null)
			{
				throw new ArgumentNullException("SignOut");
			}
			VcertInterop.verify_param_t invoke_param = new VcertInterop.verify_param_t();
			if (!Param._Fill(out invoke_param))
			{
				throw new ArgumentException("Param");
			}
			VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();//initialized at unmanaged code
			result.signNum = 0;
			// CertVerifyFaultError is treated as a completed verification with failed signatures:
			// results are still returned, but the method returns false. Any other non-zero code
			// throws.
			uint err = CertVerifyFaultError;
			try
			{
				err = VcertInterop.VCERT_VerifyFile(_contextHandle, ref invoke_param, Data, SignIn, SignOut, ref result);
				if ((err == 0 || err == CertVerifyFaultError) )
				{
					VerifyResult  = new VerifyResultCollection(ref result);
				}
				else
				{
					throw new VcertException(err);
				}
			}
			finally 
			{
				// The native results are freed only when at least one signature was reported.
				// signNum is preset to 0 so that a failed call skips the free.
				if (result.signNum > 0)
				{
					VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
				}
				VerifyParameters._Free(ref invoke_param);
			}
			return err==0;
		}

		/// <summary>
		/// Verifies the data in memory using signature in memory. The signature can be either
		/// compound or detached. Returns collection of results for each signed data
		/// </summary>
		/// <param name="Data">signed data in memory</param>
		/// <param name="Sign">signed data / compound signed data stored in memory</param>
		/// <param name="SignOut">compound signed data in memory, or only detached
		/// signature when checking detached signatures (can be omitted)</param>
		public bool VerifyMemory(VerifyParameters Param, byte[] Data, byte[] Sign, out byte[] SignOut, out VerifyResultCollection VerifyResult) 
		{
			checkInitialized();
			if (Param == null)
			{
				throw new ArgumentNullException("Param");
			}
			if(Param.Detached)
			{
				if (Data == null || Data.Length <= 0)
				{
					throw new ArgumentNullException("Data");
				}
			}
			// SignOut is an empty array, never null, unless DeleteSignature is set and the native
			// side returned data.
			SignOut = new byte[0] ;
			VcertInterop.mem_blk_t Data_blk  = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t SignIn_blk  = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t SignOut_blk = new VcertInterop.mem_blk_t();
			VcertInterop.verify_param_t invoke_param = new VcertInterop.verify_param_t();
			if (!Param._Fill(out invoke_param))
			{
				throw new ArgumentException("Param");
			}
			VcertInterop.verify_result_t result = new VcertInterop.verify_result_t();//initialized at unmanaged code
			result.signNum = 0;
			uint err = CertVerifyFaultError;
			try
			{
				if (Data != null && Data.Length > 0)
				{
					Data_blk.len = Data.Length;
					Data_blk.data = Marshal.AllocHGlobal(Data.Length);
					Marshal.Copy(Data, 0, Data_blk.data, Data.Length);
				}
				if (Sign != null && Sign.Length > 0)
				{
					SignIn_blk.len = Sign.Length;
					SignIn_blk.data = Marshal.AllocHGlobal(Sign.Length);
					Marshal.Copy(Sign, 0, SignIn_blk.data, Sign.Length);
				}
				err = VcertInterop.VCERT_VerifyMem(_contextHandle, ref invoke_param, ref Data_blk, ref SignIn_blk, ref SignOut_blk, ref result);
				if (err == 0 || err == CertVerifyFaultError)
				{
					if (Param.DeleteSignature)
					{
						if (SignOut_blk.len > 0)
						{
							SignOut = new byte[SignOut_blk.len];
							Marshal.Copy(SignOut_blk.data, SignOut, 0, SignOut_blk.len);
						}
					}
					VerifyResult = new VerifyResultCollection(ref result);
				}
				else 
				{
					throw new VcertException(err);
				}
			}
			finally 
			{
				if (Data_blk.data != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Data_blk.data);
				}
				if (SignIn_blk.data != System.IntPtr.Zero)
				{
					Marshal.FreeHGlobal(SignIn_blk.data);
				}
				if (SignOut_blk.data != System.IntPtr.Zero)
				{
					VcertInterop.VCERT_FreeMem(_contextHandle, SignOut_blk.data);
				}
				if (result.signNum > 0)
				{
					VcertInterop.VCERT_FreeVerifyResult(_contextHandle, ref result);
				}
				VerifyParameters._Free(ref invoke_param);
			}
			return err == 0;
		}

#if VCERT_FULL // not reached by any job; needs types no file defines (README)
		/// <summary>
		/// Signs very large data using Hash-then-sign model.
		/// </summary>
		/// <param name="signContext">
		/// signing stream context (current hashing result), must be zero-initialized at first call
		/// of SignMemLarge and should be left intact during multi-stage signing process
		/// </param>
		/// <param name="Param">
		/// signing settings. Param.Detached should be <c>true</c> and Param.Pkcs7 should be <c>false</c>,
		/// otherwise the signing process is cancelled and <c>signContext</c> is cleared.
		/// </param>
		/// <param name="Data">
		/// Data block for hashing and further signing. Must not be <c>null</c>, may be empty.
		/// </param>
		/// <param name="SignIn">
		/// existing signature to which the new fragment is appended on the last call, can be <c>null</c>
		/// (equals to empty array).
		/// </param>
		/// <param name="IsLast">
		/// indicates whether the supplied Data block is the last data fragment or not. When <c>IsLast</c>
		/// is <c>true</c> then the existent signature in <c>SignIn</c> is checked and a concatenation of
		/// SignIn and the new signature fragment is returned
		/// </param>
		/// <returns>
		/// signature on the last call, otherwise <c>null</c>.
		/// </returns>
		/// <exception cref="VcertException"></exception>
		public byte[] SignMemLarge(sign_context_t signContext, SignParameters Param,
			byte[] Data, byte[] SignIn, bool IsLast)
		{
			checkInitialized();
			byte[] outp = null;
			VcertInterop.sign_param_t signargs = new VcertInterop.sign_param_t();
			VcertInterop.mem_blk_t tdata = new VcertInterop.mem_blk_t();
			VcertInterop.mem_blk_t signres = new VcertInterop.mem_blk_t();
			VcertInterop.find_param_t findargs = new VcertInterop.find_param_t();
			VcertInterop.find_result_t findres = new VcertInterop.find_result_t();
			tdata.data = IntPtr.Zero;
			signres.data = IntPtr.Zero;
			findres.num = 0;
			findres.certs = IntPtr.Zero;

			if (Param == null)
				throw new ArgumentNullException("Param");

			// Large signing only supports detached, non-PKCS#7 output. On a bad flag the context
			// is reset before throwing, so the caller cannot continue a half-hashed stream with
			// it.
			if (Param.Pkcs7  || ! Param.Detached)
			{
				signContext.nHash = 0;
				signContext.gostHash=null;//Release GostHash
				throw new ArgumentException("Param:invalid flag");
			}
				
			if (Data == null)
			{
				throw new ArgumentNullException("invalid Data");
			}

			signargs.flag = 0;
			if (! Param._Fill(ref signargs))
				throw new ArgumentException("Param._Fill error");
			try
			{
				// A null gostHash marks the first call of a stream. The length counter and the
				// hash state start together here, so nHash always counts exactly the bytes fed to
				// this hash.
				if(signContext.gostHash == null)
				{
					signContext.nHash = 0;
					signContext.gostHash = new CryptoServerGostHash();
					signContext.gostHash.ohash();
				}

				if (Data.Length != 0)
				{
					// nHash is an int and only its low 32 bits are written into the tail, so
					// streams of 4 GiB or more wrap in the stored length.
					signContext.nHash += Data.Length;
					signContext.gostHash.whash(Data, 0, Data.Length);
				}
				// Hashing happens on every call, but the certificate lookup, signing and output
				// happen only on the last call. Until then the method returns null.
				if (IsLast)
				{
					//==========
					//  searching own certificate for last part
					//==========
					findargs.flag = 1;
					findargs.mycert = signargs.mycert;
					findargs.certTemplate = new VcertInterop.certificate_t();
					findargs.certTemplate.issuerAltName = new VcertInterop.altname_t();
					findargs.certTemplate.subjectAltName = new VcertInterop.altname_t();
					findargs.certTemplate.certEncoded = new VcertInterop.mem_blk_t();
					findargs.certTemplate.certHash = new VcertInterop.mem_blk_t();
					findargs.info = FindCertInfoFlags;
					// Every failure below resets signContext (nHash = 0, gostHash = null). A
					// failed last call leaves a context that starts a new stream rather than one
					// that resumes the old one.
					uint rescode = VcertInterop.VCERT_FindCert(_contextHandle, ref findargs, out findres);
					if (rescode != 0)
					{
						signContext.nHash = 0;
						signContext.gostHash = null;
						throw new VcertException(rescode);
					}
					// The signer must resolve to exactly one certificate. Zero or several matches
					// abort with ContextFieldValueError.
					if (findres.num != 1)
					{
						// not exactly one certificate found
						signContext.nHash = 0;
						signContext.gostHash = null;
						throw new VcertException(ContextFieldValueError);
					}
					VcertInterop.alt_certificate_t mycert = (VcertInterop.alt_certificate_t)Marshal.PtrToStructure(findres.certs, typeof(VcertInterop.alt_certificate_t));
					//checking validity time
					int currtime = (int)VcertInterop.DateTime2Time_T(DateTime.UtcNow);
					if (currtime < (long)mycert.notBeforePrivate || currtime > (long)mycert.notAfterPrivate)
					{
						signContext.nHash = 0;
						signContext.gostHash = null;
						throw new VcertException(CertDatesError);
					}
					const int restag = 0;//default value
					int i;//number of fragments
					int n;//result array length
					byte[] j; //result array
					//==========
					// setting the prefix
					//==========
					if (SignIn != null && SignIn.Length != 0)
					{
						// An existing signature must hold at least one fragment plus the tail, so
						// 98 bytes or more. Shorter input fails before any tail byte is indexed.
						if (SignIn.Length < FragmentLength + TailLength)
						{
							signContext.nHash = 0;
							signContext.gostHash = null;
							throw new VcertException(ConformationError);
						}
						// The first three tail bytes must equal the marker this method writes at n
						// - 11 .. n - 9 below.
						if ((SignIn[SignIn.Length - 11] != (byte)'\x9D') ||
							(SignIn[SignIn.Length - 10] != (byte)'\x96') ||
							(SignIn[SignIn.Length - 9] != (byte)'\x8F')
							)
						{
							signContext.nHash = 0;
							signContext.gostHash = null;
							throw new VcertException(ConformationError);
						}
						// The tail byte at Length - 5 is the fragment count written as i below.
						// The value 0xFF is refused, so a new count of signTag + 1 still fits in
						// one byte.
						int signTag = (SignIn[SignIn.Length - 5] & 0xFF);
						if (signTag == 0xFF)
						{
							signContext.nHash = 0;
							signContext.gostHash = null;
							throw new VcertException(ConformationError);
						}
						// The total length must match the stored count exactly. For example, count
						// 2 requires 2 * 87 + 11 = 185 bytes.
						if (SignIn.Length != FragmentLength * signTag + TailLength)
						{
							signContext.nHash = 0;
							signContext.gostHash = null;
							throw new VcertException(ConformationError);
						}
						//check tail of signData for equality signContext.nHash
						if (SignIn[SignIn.Length - 4] != (byte)(signContext.nHash & 0xFF) ||
							SignIn[SignIn.Length - 3] != (byte)((signContext.nHash >> 8) & 0xFF) ||
							SignIn[SignIn.Length - 2] != (byte)((signContext.nHash >> 16) & 0xFF) ||
							SignIn[SignIn.Length - 1] != (byte)((signContext.nHash >> 24) & 0xFF))
						{
							signContext.nHash = 0;
							signContext.gostHash = null;
							throw new VcertException(ConformationError);
						}
						i = signTag + 1;
						n = i * FragmentLength + TailLength;
						j = new byte[n];
						// Copies only the old fragments, n - 98 bytes, and drops the old tail,
						// because a fresh tail is written after the new fragment.
						for (int a = 0; a < (n - FragmentLength - TailLength); a++)
							j[a] = SignIn[a];
					}
					else
					{
						// With no previous signature, the output holds a single fragment: n = 98,
						// and the fragment starts at offset 0.
						i = restag + 1;
						n = i * FragmentLength + TailLength;
						j = new byte[n];
					}

					//==========
					// adding this fragment
					//==========

					j[n - FragmentLength - TailLength + 0] = (byte)'o';
					j[n - FragmentLength - TailLength + 1] = (byte)'0';
					j[n - FragmentLength - TailLength + 2] = (byte)'0';
					j[n - FragmentLength - TailLength + 3] = (byte)'0';
					j[n - FragmentLength - TailLength + 4] = (byte)'0';
					j[n - FragmentLength - TailLength + 5] = (byte)'0';
					j[n - FragmentLength - TailLength + 6] = (byte)'0';

					// Fragment layout relative to its start s = n - 98: header at s + 0..6,
					// signature at s + 7 (n - 91), key id at s + 71..82 (n - 27, 12 bytes), time
					// at s + 83..86 (n - 15, little-endian).
					Marshal.Copy(mycert.keyId, j, n - 27, 12);
					j[n - 15] = (byte)(currtime & 0xFF);
					j[n - 14] = (byte)((currtime >> 8) & 0xFF);
					j[n - 13] = (byte)((currtime >> 16) & 0xFF);
					j[n - 12] = (byte)((currtime >> 24) & 0xFF);

					//adding fragment to hash
					signContext.gostHash.whash(j, n - FragmentLength - TailLength, 7);
					signContext.gostHash.whash(j, n - 15, 4);
					byte[] hashKey = new byte[HashLength];
					tdata.len = HashLength;
					tdata.data = Marshal.AllocHGlobal(tdata.len);
					// chash finalizes the digest into the 32-byte hashKey. This is the value that
					// is signed, not the raw data.
					signContext.gostHash.chash(hashKey, 0);
					Marshal.Copy(hashKey, 0, tdata.data, tdata.len);
					// Signs the precomputed digest directly, which is what lets data of any size
					// be streamed through whash beforehand.
					rescode = VcertInterop.VCERT_SignHashMem(_contextHandle, signargs.mycert, ref tdata, ref signres);
					if (rescode != 0)
					{
						signContext.nHash = 0;
						signContext.gostHash = null;
						throw new VcertException(rescode);
					}
					// The signature is copied to n - 91 with signres.len bytes. It has 64 bytes of
					// room before the key id at n - 27.
					Marshal.Copy(signres.data, j, n - 91, signres.len);
					j[n - 11] = (byte)'\x9D';
					j[n - 10] = (byte)'\x96';
					j[n - 9] = (byte)'\x8F';
					j[n - 8] = (byte)'M';
					j[n - 7] = (byte)'E';
					j[n - 6] = (byte)'M';
					// Stores the fragment count. It is one byte, which the 0xFF check above keeps
					// in range.
					j[n - 5] = (byte)i;
					j[n - 4] = (byte)(signContext.nHash & 0xFF);
					j[n - 3] = (byte)((signContext.nHash >> 8) & 0xFF);
					j[n - 2] = (byte)((signContext.nHash >> 16) & 0xFF);
					j[n - 1] = (byte)((signContext.nHash >> 24) & 0xFF);
					//release signContext
					signContext.nHash = 0;
					signContext.gostHash = null;
					outp = j;
				}//procesing last part of data
			}
			finally
			{
				// Runs on every call, including non-last ones where nothing was allocated. Each
				// release is guarded by a zero pointer or a zero count.
				if (tdata.data != IntPtr.Zero) Marshal.FreeHGlobal(tdata.data);
				if (signres.data != IntPtr.Zero) VcertInterop.VCERT_FreeMem(_contextHandle, signres.data);
				if (findres.num > 0) VcertInterop.VCERT_FreeFindResult(_contextHandle, ref findres);
				FindParameters._Free(ref findargs);
			}
			return outp;
		}
#endif
	}
}
