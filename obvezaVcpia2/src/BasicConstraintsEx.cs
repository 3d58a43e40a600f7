using obveza.Vcpia2.Interop;


namespace obveza.Vcpia2
{
	/// <summary>
	/// The BasicConstraintsEx class holds information about basic constraints.
	/// </summary>
	public class BasicConstraintsEx
	{
		private uint	_ca;
		private int		_pathlen;

		/// <summary>
		/// Copies the native values as they are. There is no public way to build or change this
		/// object.
		/// </summary>
		internal BasicConstraintsEx(VcertInterop.basic_constraints_ex_t bcex)

		{
			_ca = bcex.ca;
			_pathlen = bcex.pathlen;
		}

		/// <summary>
		/// Gets the ca value. If non-zero, then the certificate can sign certificates.
		/// </summary>
		public uint CA
		{
			get { return _ca; }
		}

		/// <summary>
		/// Gets the path length.
		/// </summary>
		public int PathLen
		{
			get { return _pathlen; }
		}
	}
}
