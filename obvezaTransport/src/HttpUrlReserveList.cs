/*
 * Host reserve list for HTTP addresses. Besides the base behaviour, it can make a host current
 * when that host is named explicitly, such as a redirect target.
 */
using obveza.Transport.SvkMqInteraction;

namespace obveza.Transport
{
	public class HttpUrlReserveList : AHostReserveList
	{
		private static readonly string Schema = "http://";
		private static readonly int SchemaLength = Schema.Length;

		public static string GetHostFromAddress(string address)
		{
			int hostEnd = address.IndexOf('/', SchemaLength);
			if (hostEnd == -1)
			{
				return address;
			}
			return address.Substring(SchemaLength, hostEnd - SchemaLength);
		}

		public HttpUrlReserveList(string main_address, string reserved_addresses)
			: base(main_address, reserved_addresses)
		{
		}

		public bool ChooseHost(string newHost)
		{
			// The main address is checked first, and index -1 marks it as current. hostChanged is
			// called while the lock is held, and an unknown host returns false without changing
			// anything.
			lock (HostIndexLock)
			{
				if (newHost == MainAddress)
				{
					ReservedHostIndex = -1;
					hostChanged();
					return true;
				}
				for (int index = 0; index < ReservedAddresses.Length; index++)
				{
					if (ReservedAddresses[index] == newHost)
					{
						ReservedHostIndex = index;
						hostChanged();
						return true;
					}
				}
				return false;
			}
		}
	}
}
