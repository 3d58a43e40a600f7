using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
	/// <summary>
	/// Key usage bits of a certificate (VcertInterop.KEYUSAGE_*).
	/// </summary>
	public class KeyUsageExtension
	{
		private KeyUsages _value;

		public KeyUsageExtension(uint value)
		{
			_value = (KeyUsages)value;
		}

		public KeyUsages Value
		{
			get { return _value; }
			set { _value = value; }
		}

		internal uint _Get()
		{
			return (uint)_value;
		}
	}

	/// <summary>
	/// A certificate policy, by its OID.
	/// </summary>
	public class Policy
	{
		public Policy() {}

		public Policy(string oid)
		{
			Oid = oid;
		}

		internal Policy(VcertInterop.policy_t policy)
		{
			Oid = policy.oid;
		}

		public string Oid { get; set; }
	}

	/// <summary>
	/// An extended key usage, by its OID.
	/// </summary>
	public class ExtendedKeyUsage
	{
		public ExtendedKeyUsage(string oid)
		{
			Oid = oid;
		}

		internal ExtendedKeyUsage(VcertInterop.extkeyusage_t eku)
		{
			Oid = eku.oid;
		}

		public string Oid { get; set; }
	}

	/// <summary>
	/// A certificate extension as the library reports it.
	/// </summary>
	public class Extension
	{
		internal Extension(VcertInterop.extension_t ext)
		{
			Oid = ext.oid;
			Critical = ext.critical != 0;
			Value = new byte[ext.len > 0 ? ext.len : 0];
			if (ext.len > 0 && ext.data != IntPtr.Zero)
				Marshal.Copy(ext.data, Value, 0, ext.len);
		}

		public string Oid { get; private set; }
		public bool Critical { get; private set; }
		public byte[] Value { get; private set; }
	}

	/// <summary>
	/// Common part of the collections that travel to the library as native arrays of structures.
	/// _Get allocates the array (with its strings); the static _Free of the collection releases it.
	/// </summary>
	public abstract class NativeCollection<T> : IEnumerable<T>
	{
		private readonly List<T> _items = new List<T>();

		public int Count { get { return _items.Count; } }

		public T this[int index] { get { return _items[index]; } }

		public void Add(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			_items.Add(item);
		}

		public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }

		/// <summary>The native structure for one item.</summary>
		internal abstract object _ToNative(T item);

		internal virtual IntPtr _Get()
		{
			if (_items.Count == 0)
				return IntPtr.Zero;
			object first = _ToNative(_items[0]);
			int size = Marshal.SizeOf(first);
			IntPtr array = Marshal.AllocHGlobal(size * _items.Count);
			for (int i = 0; i < _items.Count; i++)
				Marshal.StructureToPtr(_ToNative(_items[i]), (IntPtr)(array.ToInt64() + i * size), false);
			return array;
		}

		internal static void _FreeArray(int num, IntPtr array, Type native)
		{
			if (array == IntPtr.Zero)
				return;
			int size = Marshal.SizeOf(native);
			for (int i = 0; i < num; i++)
				Marshal.DestroyStructure((IntPtr)(array.ToInt64() + i * size), native);
			Marshal.FreeHGlobal(array);
		}
	}

	public class PolicyCollection : NativeCollection<Policy>
	{
		internal override object _ToNative(Policy item)
		{
			VcertInterop.policy_t policy = new VcertInterop.policy_t();
			policy.oid = item.Oid;
			return policy;
		}

		internal static void _Free(int num, IntPtr policies)
		{
			_FreeArray(num, policies, typeof(VcertInterop.policy_t));
		}
	}

	public class ExtendedKeyUsageCollection : NativeCollection<ExtendedKeyUsage>
	{
		public void Add(string oid)
		{
			Add(new ExtendedKeyUsage(oid));
		}

		internal override object _ToNative(ExtendedKeyUsage item)
		{
			VcertInterop.extkeyusage_t eku = new VcertInterop.extkeyusage_t();
			eku.oid = item.Oid;
			return eku;
		}

		internal static void _Free(int num, IntPtr ekus)
		{
			_FreeArray(num, ekus, typeof(VcertInterop.extkeyusage_t));
		}
	}

	/// <summary>
	/// Extensions are only read from the library; none is ever sent, so _Get gives no array.
	/// </summary>
	public class ExtensionCollection : NativeCollection<Extension>
	{
		internal override object _ToNative(Extension item)
		{
			return new VcertInterop.extension_t();
		}

		internal override IntPtr _Get()
		{
			return IntPtr.Zero;
		}

		internal static void _Free(int num, IntPtr extensions)
		{
		}
	}

	/// <summary>
	/// The identity of "my" certificate in the parameter structures (mycert); IntPtr.Zero lets the
	/// library choose.
	/// </summary>
	public class CertificateId
	{
		internal static void _Free(IntPtr certId)
		{
			if (certId != IntPtr.Zero)
				Marshal.FreeHGlobal(certId);
		}
	}

	/// <summary>
	/// An ANSI string in HGlobal memory for the library calls that take a char pointer.
	/// </summary>
	public class StringIntPtr
	{
		public IntPtr pnt;

		public StringIntPtr(string value)
		{
			pnt = Marshal.StringToHGlobalAnsi(value);
		}
	}
}
