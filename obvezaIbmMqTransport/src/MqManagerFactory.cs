/*
 * Creates IBM MQ queue manager connections for one host, port and channel. Before each
 * construction it sets those values in the process-wide static MQEnvironment, which the
 * MQQueueManager constructor reads. A lock shared by all factory instances keeps another thread
 * from changing the environment between those assignments and the construction.
 */
using IBM.WMQ;
using System;

namespace obveza.IbmMqTransport
{
    public class MqManagerFactory
    {
        /// <summary>
        /// Static, so factories with different hosts or channels still take turns on the single
        /// global MQEnvironment.
        /// </summary>
        static private Object MQEnvironmentLock = new Object();

        private readonly string Host;

        private readonly int Port;

        private readonly string Channel;

        public MqManagerFactory(string host, int port, string channel)
        {
            Host = host;
            Port = port;
            Channel = channel;
        }

        public MQQueueManager makeQueueManager(String manager_name)
        {
            // The three assignments and the constructor call must stay inside one lock; outside
            // it, a concurrent call could connect this manager with another factory's host or
            // channel.
            lock (MQEnvironmentLock)
            {
                MQEnvironment.Hostname = Host;
                MQEnvironment.Port = Port;
                MQEnvironment.Channel = Channel;
                return new MQQueueManager(manager_name);
            }
        }

        /// <summary>
        /// Same as the overload above, but passes the table of connection properties (user id and
        /// password in MqmDnetConnection) to the MQQueueManager constructor.
        /// </summary>
        public MQQueueManager makeQueueManager(String manager_name, System.Collections.Hashtable
      authentification_properties)
        {
            lock (MQEnvironmentLock)
            {
                MQEnvironment.Hostname = Host;
                MQEnvironment.Port = Port;
                MQEnvironment.Channel = Channel;
                return new MQQueueManager(manager_name, authentification_properties);
            }
        }
    }
}
