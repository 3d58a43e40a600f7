/*
 * Supplies the MQ connector base with MqmDnetConnection instances built from the given parameters.
 */
using obveza.IbmMqTransport;
using obveza.Mq;

namespace obveza.Transport
{
	public class MqConnector : AMqConnector
	{
		protected override IMqConnection createConnection(
			MqConnectionParameters connection_parameters)
		{
			return new MqmDnetConnection(connection_parameters);
		}
	}
}
