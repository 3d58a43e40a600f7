using System;
using System.Runtime.InteropServices;

using obveza.Vcpia2.Interop;


namespace obveza.Vcpia2
{
	/// <summary>
	/// The AltNameEx class holds alternative name extended information.
	/// </summary>
	public class AltNameEx
	{
		private uint				_othername_num;
		private OtherNameCollection	_othernames;

		/// <summary>
		/// Constructor for the AltNameEx class.
		/// </summary>
		public AltNameEx()
		{
			_othernames = new OtherNameCollection();
		}

		/// <summary>
		/// Reads othername_num consecutive othername_t records starting at the othernames pointer.
		/// A count of zero leaves the collection empty and never touches the pointer.
		/// </summary>
		internal AltNameEx(VcertInterop.altname_ex_t altnameex):this()
		{
			_othername_num = altnameex.othername_num;
			if(altnameex.othername_num > 0)
			{
				IntPtr	item = altnameex.othernames;
				for(int i = 0; i<altnameex.othername_num; i++)
				{
					VcertInterop.othername_t	thisItemStruct = 
						(VcertInterop.othername_t)Marshal.PtrToStructure(item, typeof(VcertInterop.othername_t));
					_othernames.Add(new OtherName(thisItemStruct));
					// Steps by the marshalled size of one record. This relies on the native array
					// being tightly packed with that same layout.
					item = (IntPtr) ( item.ToInt64() + Marshal.SizeOf(thisItemStruct) );
				}
			}
		}

		/// <summary>
		/// Sends the current collection size as the count, so the count
		/// and the array agree after OtherNames is edited.
		/// </summary>
		internal void _Fill(ref VcertInterop.altname_ex_t altnameex)
		{
			_othername_num = (uint)_othernames.Count;
			altnameex.othername_num = _othername_num;
			altnameex.othernames = _othernames._Get();
		}

		/// <summary>
		/// Releases the native array built by _Fill, then zeroes the count and pointer so a
		/// repeated free does not reuse them.
		/// </summary>
		internal static void _Free(ref VcertInterop.altname_ex_t altnameex)
		{
			OtherNameCollection._Free(altnameex.othername_num, altnameex.othernames);
			altnameex.othername_num = 0;
			altnameex.othernames = IntPtr.Zero;
		}

		/// <summary>
		/// Returns the collection of other names.
		/// </summary>
		public OtherNameCollection OtherNames
		{
			get { return _othernames;}
		}
	}
}
