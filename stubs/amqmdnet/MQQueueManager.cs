// Stand-in for the IBM MQ .NET client (IBM.WMQ in amqmdnet.dll): a queue manager kept in folders
// on this machine instead of a server.
//
// Store: <root>/<host>(<port>)/<queue manager>/<queue>/, one file per message. The root comes from
// the environment variable AMQMDNET_ROOT, else from the appSettings key "amqmdnet.root" of the
// running program's config. A host and port is reachable when its "<host>(<port>)" folder exists
// under the root; any other host (and every host when no root is set) fails with 2538, a missing
// queue manager folder with 2058 and a missing queue folder with 2085. The host is only a folder
// name: nothing goes over the network.
using System;
using System.Collections;
using System.Configuration;
using System.IO;

namespace IBM.WMQ
{
    public class MQQueueManager
    {
        private readonly string hostFolder;

        public string Name { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsOpen { get; private set; }
        public int OpenOptions { get; set; }

        public MQQueueManager(string queueManagerName)
            : this(queueManagerName, null)
        {
        }

        /// <summary>
        /// Connects at once to the queue manager on MQEnvironment's host and port. The user id and
        /// password in the properties are not checked.
        /// </summary>
        public MQQueueManager(string queueManagerName, Hashtable properties)
        {
            Name = queueManagerName;
            string root = Environment.GetEnvironmentVariable("AMQMDNET_ROOT");
            if (string.IsNullOrEmpty(root))
                root = ConfigurationManager.AppSettings["amqmdnet.root"];
            if (!string.IsNullOrEmpty(root))
                hostFolder = Path.Combine(root, MQEnvironment.Hostname + "(" + MQEnvironment.Port + ")");
            Connect();
        }

        public void Connect()
        {
            if (hostFolder == null || !Directory.Exists(hostFolder))
                throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_HOST_NOT_AVAILABLE);
            if (!Directory.Exists(Path.Combine(hostFolder, Name)))
                throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_Q_MGR_NAME_ERROR);
            IsConnected = true;
            IsOpen = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
            IsOpen = false;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public MQQueue AccessQueue(string queueName, int openOptions)
        {
            return new MQQueue(Path.Combine(hostFolder, Name, queueName));
        }

        /// <summary>
        /// Puts one message on a queue of the named queue manager on the same host (this one when
        /// the name is empty).
        /// </summary>
        public void Put(string queueName, string queueManagerName, MQMessage message, MQPutMessageOptions putOptions)
        {
            string manager = string.IsNullOrEmpty(queueManagerName) ? Name : queueManagerName;
            new MQQueue(Path.Combine(hostFolder, manager, queueName)).Put(message);
        }
    }
}
