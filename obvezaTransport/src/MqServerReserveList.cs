/*
 * Host reserve list for MQ servers; it adds nothing to AHostReserveList.
 */
using obveza.Transport.SvkMqInteraction;

namespace obveza.Transport
{
	public class MqServerReserveList : AHostReserveList
	{
		public MqServerReserveList(string main_address, string reserved_addresses)
			: base(main_address, reserved_addresses)
		{
		}
	}
}
