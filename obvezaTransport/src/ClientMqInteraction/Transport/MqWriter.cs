/*
 * Puts the given bytes, not item.Data, on the output queue named in the URI under a fixed format
 * name. The id returned by the queue is stored on item.Id and reported with Processed true. MQ
 * errors propagate after the connection is closed.
 */
using obveza.Mq;

namespace obveza.Transport.ClientMqInteraction.Transport
{
    public class MqWriter : MqTransport
    {
        private const string MQ_MESSAGE_FORMAT = "OLDESID";

        public MqWriter(string uri)
            : base(uri)
        {
            this.Connector = new MqConnector();
            this.ConnectionParameters.OutputQueue = this.UriParameters.Queue;
        }

        public ClientMqSendResult Write(AOutcomingMessage item, byte[] data)
        {
            callMethodWithConnection(delegate
            {
                item.Id = this.Connection.putMessage(MQ_MESSAGE_FORMAT, data);
            });

            return new ClientMqSendResult
            {
                Processed = true,
                Id = item.Id
            };
        }
    }
}
