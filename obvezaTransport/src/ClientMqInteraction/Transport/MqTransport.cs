/*
 * Base for the MQ reader and writer. It parses the URI into MqParameters, checks the required
 * fields and builds the connection parameters. It then runs each queue operation through
 * callMethodWithConnection, which holds ConnectionLock and passes Connection by reference to the
 * connector's makeConnection before the call. On MqException it disposes the connection, so the
 * next call starts from a null connection. Subclasses set the input or output queue after this
 * constructor.
 */
using obveza.Logs;
using obveza.Mq;
using obveza.Transport.Properties;

namespace obveza.Transport.ClientMqInteraction.Transport
{
    public class MqTransport
    {
        protected AMqConnector Connector { get; set; }

        protected IMqConnection Connection;

        public MqConnectionParameters ConnectionParameters { get; protected set; }
        protected MqParameters UriParameters;

        public string UriSource { get { return ConnectionParameters.ConnectionName; } }

        protected readonly object ConnectionLock = new object();

        protected MqTransport(string uri)
        {
            UriParameters = new MqParameters(uri);

            fillConnectionParameters();
        }

        protected delegate void ConnectionCall();
        protected void callMethodWithConnection(ConnectionCall connection_call_method)
        {
            // close takes the same lock, so it waits for a call in progress to finish.
            lock (ConnectionLock)
            {
                try
                {
                    Connector.makeConnection(ConnectionParameters, ref Connection);

                    connection_call_method();
                }
                catch (MqException)
                {
                    close();
                    throw;
                }
            }
        }

        public void close()
        {
            lock (ConnectionLock)
            {
                // The field is cleared before Dispose, so even a failing Dispose leaves no stale
                // connection in the field.
                IMqConnection connection = Connection;
                Connection = null;
                connection?.Dispose();
            }
        }
        private void fillConnectionParameters()
        {
            // Host, channel, queue manager and queue are required; the reply queue fields are not
            // checked.
            if (string.IsNullOrEmpty(UriParameters.Host) ||
                string.IsNullOrEmpty(UriParameters.Channel) ||
                string.IsNullOrEmpty(UriParameters.QM) ||
                string.IsNullOrEmpty(UriParameters.Queue))
            {
                throw new TransportException(Resources.trnsWrongWMQParamsException);
            }
            ConnectionParameters = new MqConnectionParameters
            {
                Host = UriParameters.Host,
                Port = UriParameters.Port,
                ChannelName = UriParameters.Channel,
                QueueManager = UriParameters.QM,
                ReplyQueueManager = UriParameters.QMReply,
                ReplyQueue = UriParameters.QueueReply,
                ReportType = MqReportTypes.MQRO_NONE,
                InputQueue = null,
                OutputQueue = null,
                ConnectionType = MqConnectionType.BINDING
            };
        }
    }
}
