using System;
using System.Runtime.InteropServices;

using obveza.Vcpia2.Interop;


namespace obveza.Vcpia2
{
	/// <summary>
	/// The AlternativeName class holds alternative name information.
	/// </summary>
	public class AlternativeName
	{
		private string		_emailAddress;
		private string		_DNS;
		private string		_URI;
		private string		_IP;
		private string		_organizationName;
		private string		_registredAddress;
		private string		_surname;
		private string		_businessCategory;
		private string		_telephoneNumber;
		private string		_description;
		private string		_accountNumber;
		private string		_bankId;
		private string		_physicalDelivery;
		private string		_exchangeAddress;
		private string		_notesAddress;

		/// <summary>
		/// Constructor for the AlternativeName class.
		/// </summary>
		public AlternativeName() {}

		/// <summary>
		/// Delegates to _Set, so any field the native side left null stays null.
		/// </summary>
		internal AlternativeName(ref VcertInterop.altname_t altName):this()
		{
			_Set(ref altName);
		}

		/// <summary>
		/// Same as the other internal constructor, but reads pointer-based strings.
		/// </summary>
		internal AlternativeName(ref VcertInterop.altname_tt altName):this()
		{
			_Set(ref altName);
		}

		/// <summary>
		/// Copies only the fields the native structure actually set. A null member leaves the
		/// current value in place, so a second call merges into the earlier values rather than
		/// clearing them.
		/// </summary>
		internal void _Set(ref VcertInterop.altname_t altName)
		{
			if(altName.emailAddress != null)
				_emailAddress = altName.emailAddress;
			if(altName.DNS != null)
				_DNS = altName.DNS;
			if(altName.URI != null)
				_URI = altName.URI;
			if(altName.IP != null)
				_IP = altName.IP;
			if(altName.organizationName != null)
				_organizationName = altName.organizationName;
			if(altName.registredAddress != null)
				_registredAddress = altName.registredAddress;
			if(altName.surname != null)
				_surname = altName.surname;
			if(altName.businessCategory != null)
				_businessCategory = altName.businessCategory;
			if(altName.telephoneNumber != null)
				_telephoneNumber = altName.telephoneNumber;
			if(altName.description != null)
				_description = altName.description;
			if(altName.accountNumber != null)
				_accountNumber = altName.accountNumber;
			if(altName.bankId != null)
				_bankId = altName.bankId;
			if(altName.physicalDelivery != null)
				_physicalDelivery = altName.physicalDelivery;
			if(altName.exchangeAddress != null)
				_exchangeAddress = altName.exchangeAddress;
		}

		/// <summary>
		/// Variant for a structure whose strings arrive as raw pointers. Each non-null pointer is
		/// read as an ANSI, null-terminated string. The managed copy is independent of the native
		/// buffer, so that buffer can be released afterwards.
		/// </summary>
		internal void _Set(ref VcertInterop.altname_tt altName)
		{
			if(IntPtr.Zero != altName.emailAddress)
				_emailAddress = Marshal.PtrToStringAnsi(altName.emailAddress);
			if(IntPtr.Zero != altName.DNS)
				_DNS = Marshal.PtrToStringAnsi(altName.DNS);
			if(IntPtr.Zero != altName.URI)
				_URI = Marshal.PtrToStringAnsi(altName.URI);
			if(IntPtr.Zero != altName.IP)
				_IP = Marshal.PtrToStringAnsi(altName.IP);
			if(IntPtr.Zero != altName.organizationName)
				_organizationName = Marshal.PtrToStringAnsi(altName.organizationName);
			if(IntPtr.Zero != altName.registredAddress)
				_registredAddress = Marshal.PtrToStringAnsi(altName.registredAddress);
			if(IntPtr.Zero != altName.surname)
				_surname = Marshal.PtrToStringAnsi(altName.surname);
			if(IntPtr.Zero != altName.businessCategory)
				_businessCategory = Marshal.PtrToStringAnsi(altName.businessCategory);
			if(IntPtr.Zero != altName.telephoneNumber)
				_telephoneNumber = Marshal.PtrToStringAnsi(altName.telephoneNumber);
			if(IntPtr.Zero != altName.description)
				_description = Marshal.PtrToStringAnsi(altName.description);
			if(IntPtr.Zero != altName.accountNumber)
				_accountNumber = Marshal.PtrToStringAnsi(altName.accountNumber);
			if(IntPtr.Zero != altName.bankId)
				_bankId = Marshal.PtrToStringAnsi(altName.bankId);
			if(IntPtr.Zero != altName.physicalDelivery)
				_physicalDelivery = Marshal.PtrToStringAnsi(altName.physicalDelivery);
			if(IntPtr.Zero != altName.exchangeAddress)
				_exchangeAddress = Marshal.PtrToStringAnsi(altName.exchangeAddress);
		}

		/// <summary>
		/// Writes every carried field, including nulls, so fields that are unset here overwrite
		/// whatever the target held. Always returns true.
		/// </summary>
		internal bool _Fill(ref VcertInterop.altname_t altName)
		{
			altName.emailAddress		= _emailAddress;
			altName.DNS					= _DNS;
			altName.URI					= _URI;
			altName.IP					= _IP;
			altName.organizationName	= _organizationName;
			altName.registredAddress	= _registredAddress;
			altName.surname				= _surname;
			altName.businessCategory	= _businessCategory;
			altName.telephoneNumber		= _telephoneNumber;
			altName.description			= _description;
			altName.accountNumber		= _accountNumber;
			altName.bankId				= _bankId;
			altName.physicalDelivery	= _physicalDelivery;
			altName.exchangeAddress		= _exchangeAddress;
			return true;
		}

		/// <summary>
		/// An alternative name counts as present only if at least one carried field is a non-empty
		/// string. Certificate uses this to decide whether to set the 0x100 or 0x200 presence bit.
		/// </summary>
		internal bool _IsSpecified()
		{
			return  (_emailAddress != null && _emailAddress.Length > 0) ||
					(_DNS != null && _DNS.Length > 0) ||
					(_URI != null && _URI.Length > 0) ||
					(_IP != null && _IP.Length > 0) ||
					(_organizationName != null && _organizationName.Length > 0) ||
					(_registredAddress != null && _registredAddress.Length > 0) ||
					(_surname != null && _surname.Length > 0) ||
					(_businessCategory != null && _businessCategory.Length > 0) ||
					(_telephoneNumber != null && _telephoneNumber.Length > 0) ||
					(_description != null && _description.Length > 0) ||
					(_accountNumber != null && _accountNumber.Length > 0) ||
					(_bankId != null && _bankId.Length > 0) ||
					(_physicalDelivery != null && _physicalDelivery.Length > 0) ||
					(_exchangeAddress != null && _exchangeAddress.Length > 0);
		}

		/// <summary>
		/// Gets or sets the email address.
		/// </summary>
		/// <value>The email address.</value>
		public string EmailAddress
		{
			set	{ _emailAddress = value;}
			get	{ return _emailAddress;	}
		}

		/// <summary>
		/// Gets or sets the DNS name.
		/// </summary>
		/// <value>The DNS name.</value>
		public string DNS
		{
			set	{ _DNS = value;}
			get	{ return _DNS; }
		}

		/// <summary>
		/// Gets or sets the URI.
		/// </summary>
		/// <value>The URI.</value>
		public string URI
		{
			set	{ _URI = value;}
			get	{ return _URI; }
		}

		/// <summary>
		/// Gets or sets the IP address.
		/// </summary>
		/// <value>The IP address.</value>
		public string IPAddress
		{
			set	{ _IP = value;}
			get	{ return _IP; }
		}

		/// <summary>
		/// Gets or sets the organization name.
		/// </summary>
		/// <value>The organization name.</value>
		public string OrganizationName
		{
			set	{ _organizationName = value;}
			get	{ return _organizationName; }
		}

		/// <summary>
		/// Gets or sets the registred address.
		/// </summary>
		/// <value>The registred address.</value>
		public string RegistredAddress
		{
			set	{ _registredAddress = value;}
			get	{ return _registredAddress; }
		}

		/// <summary>
		/// Gets or sets the surname.
		/// </summary>
		/// <value>The surname.</value>
		public string Surname
		{
			set	{ _surname = value;}
			get	{ return _surname; }
		}

		/// <summary>
		/// Gets or sets the business category.
		/// </summary>
		/// <value>The business category.</value>
		public string BusinessCategory
		{
			set	{ _businessCategory = value;}
			get	{ return _businessCategory; }
		}

		/// <summary>
		/// Gets or sets the telephone number.
		/// </summary>
		/// <value>The telephone number.</value>
		public string TelephoneNumber
		{
			set	{ _telephoneNumber = value;}
			get	{ return _telephoneNumber; }
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			set	{ _description = value;}
			get	{ return _description; }
		}

		/// <summary>
		/// Gets or sets the account number.
		/// </summary>
		/// <value>The account number.</value>
		public string AccountNumber
		{
			set	{ _accountNumber = value;}
			get	{ return _accountNumber; }
		}

		/// <summary>
		/// Gets or sets the bank identifier.
		/// </summary>
		/// <value>The bank identifier.</value>
		public string BankId
		{
			set	{ _bankId = value;}
			get	{ return _bankId; }
		}

		/// <summary>
		/// Gets or sets the physical delivery address.
		/// </summary>
		/// <value>The physical delivery address.</value>
		public string PhysicalDelivery
		{
			set	{ _physicalDelivery = value;}
			get	{ return _physicalDelivery; }
		}

		/// <summary>
		/// Gets or sets the exchange address.
		/// </summary>
		/// <value>The exchange address.</value>
		public string ExchangeAddress
		{
			set	{ _exchangeAddress = value;}
			get	{ return _exchangeAddress; }
		}

		/// <summary>
		/// Gets or sets the notes address.
		/// </summary>
		/// <value>The notes address.</value>
		public string NotesAddress
		{
			set	{ _notesAddress = value;}
			get	{ return _notesAddress; }
		}
	}
}
