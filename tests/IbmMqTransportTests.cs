/*
 * Exercises the MQ connection against a queue manager kept as folders under a temporary root.
 * NewQueue points the AMQMDNET_ROOT environment variable at that root and recreates one host
 * folder per port with queue manager QM1 and queue IN. Each test uses its own port so their
 * folders do not collide. The first test writes messages, then browses, reads and deletes them by
 * id. The second checks the reason codes carried by MqException for a queue and a host that do not
 * exist.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using obveza.IbmMqTransport;
using obveza.Mq;
using Xunit;

namespace galvafen.Tests
{
    /// <summary>
    /// obvezaIbmMqTransport's MQ connection on the folder-backed amqmdnet stand-in (root
    /// AMQMDNET_ROOT, one folder per "host(port)", queue manager and queue).
    /// </summary>
    public class IbmMqTransportTests
    {
        private static readonly string MqRoot = Path.Combine(Path.GetTempPath(), "galvafen-mq");

        private static MqConnectionParameters NewQueue(int port)
        {
            Environment.SetEnvironmentVariable("AMQMDNET_ROOT", MqRoot);
            string host = Path.Combine(MqRoot, $"127.0.0.1({port})");
            // A host folder left by an earlier run is removed so the queue starts empty.
            if (Directory.Exists(host))
                Directory.Delete(host, true);
            Directory.CreateDirectory(Path.Combine(host, "QM1", "IN"));
            // Output and input name the same queue, so messages put are the ones read back.
            return new MqConnectionParameters { Host = "127.0.0.1", Port = port, ChannelName = "SVRCONN", QueueManager = "QM1",
                InputQueue = "IN", OutputQueue = "IN", ConnectionType = MqConnectionType.HOST };
        }

        [Fact]
        public void PutMessagesAreBrowsedReadAndDeletedByTheirIds()
        {
            using (var connection = new MqmDnetConnection(NewQueue(41414)))
            {
                string first = connection.putMessage("OLDESID", Encoding.UTF8.GetBytes("one"));
                string second = connection.putMessage("OLDESID", Encoding.UTF8.GetBytes("two"));

                var headers = connection.getMessages();
                // Headers come back in put order, and their message ids in hex match the ids
                // putMessage returned.
                Assert.Equal(new[] { first, second }, headers.Select(h => MqMessage.GetIdHexString(h.MessageId)));
                // The seven-character format is read back padded with one space to eight
                // characters.
                Assert.Equal("OLDESID ", headers[0].Format);
                Assert.Equal("two", Encoding.UTF8.GetString(connection.getMessage(headers[1]).Data));

                connection.deleteMessage(headers[0]);
                // After the first message is deleted, the second becomes the first one on the
                // queue.
                Assert.Equal(second, MqMessage.GetIdHexString(connection.getFirstMessage().Id));
            }
        }

        [Fact]
        public void UnknownQueueAndUnreachableHostFailWithTheirReasonCodes()
        {
            var parameters = NewQueue(41415);
            parameters.OutputQueue = "NOPE";
            using (var connection = new MqmDnetConnection(parameters))
                Assert.Equal(2085, Assert.Throws<MqException>(() => connection.check()).Result.ReasonCode);

            parameters.Port = 41416;
            // No folder was created for port 41416, so the constructor itself throws with reason
            // code 2538.
            Assert.Equal(2538, Assert.Throws<MqException>(() => new MqmDnetConnection(parameters)).Result.ReasonCode);
        }
    }
}
