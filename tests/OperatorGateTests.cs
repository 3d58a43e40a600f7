/*
 * Runs the gate built by GateTests.Gate with other transports on its two sides, and checks that
 * one message passes in each direction. GateOn adjusts that gate, and each test then sets the
 * queue or server addresses for its transports before RunGate polls for the expected results. The
 * client and bank messages come from GateTests' helpers, which also unwrap what the gate produced,
 * so signatures and encryption are checked end to end. The last test puts an unreadable file in
 * the sending stage's folder and expects it in the error folder while a client message still
 * reaches the bank.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Amqp.Framing;
using Amqp.Listener;
using obveza.Transport;
using obveza.Transport.Amqp;
using obveza.Transport.ClientMqInteraction;
using obveza.Transport.SvkMqInteraction.Transport;
using SvkHttpServer;
using uarm.Cfg;
using Xunit;
using static galvafen.Tests.GateTests;

namespace galvafen.Tests
{
    /// <summary>
    /// A message each way through a gate built as UarmGate.Init builds it (GateTests), with the
    /// client and the central bank on other transports than folders: the client on AMQP
    /// (ContainerHost on 41441) with the bank on SVK HTTP (the stand-in server on 41442), and the
    /// client on IBM MQ with the bank on SVK MQ (the amqmdnet stand-in, hosts 41443 and 41444).
    /// The client and the bank use the program's own transports; the gate runs in the test
    /// root's domain. Last, a file the sending stage rejects does not stop the gate.
    /// </summary>
    public class OperatorGateTests : TestRoot
    {
        /// <summary>
        /// The format matches the FormatMarker that GateOn sets on the gate's SVK parameters.
        /// </summary>
        private static OutcomingMessage Message(string filename, byte[] data) =>
            new OutcomingMessage { Format = "XMLEPD", Filename = filename, Data = data };

        /// <summary>The default gate with the client and the bank on these transports, and an ED for each way.</summary>
        private static UarmCfg.GatePrm GateOn(InterfaceType client, InterfaceType bank, out byte[] ed1, out byte[] ed7)
        {
            // Gate also creates the exchange folders and initialises the configuration, so GateOn
            // runs first in each exchange.
            var gate = Gate();
            ed1 = Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("1")));
            ed7 = Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("7")));
            gate.pointInterface.interfaceClient = client;
            gate.pointInterface.interfaceCOI = bank;
            gate.pointInterface.useDIME = true;
            gate.SvkParameters.FormatMarker = "XMLEPD";
            OneTry(gate.SvkParameters);
            return gate;
        }

        /// <summary>
        /// Creates the folder if needed and returns its full path under the test root.
        /// </summary>
        private static string Folder(params string[] path) =>
            Directory.CreateDirectory(Path.Combine(UarmCfg.Directories.Root, Path.Combine(path))).FullName;

        /// <summary>
        /// The broker runs in the test's own domain: under Mono, AMQP connections accepted in a
        /// domain that is then unloaded crash the process at the next AMQP traffic.
        /// </summary>
        [Fact]
        public void AmqpClientAndSvkHttpBankExchangeAMessageEachWay()
        {
            var host = new ContainerHost(new Uri("amqp://127.0.0.1:41441"));
            var fromClient = new TransportTests.BrokerQueue();
            // Every queue is registered both as processor and as source on the same object, so
            // messages put can be taken back. Only the from-client queue's object is kept, for the
            // outcome check.
            foreach (string queue in new[] { "from-client", "to-client", "info", "errors" })
            {
                var q = queue == "from-client" ? fromClient : new TransportTests.BrokerQueue();
                host.RegisterMessageProcessor(queue, q);
                host.RegisterMessageSource(queue, q);
            }
            host.Open();
            try
            {
                // Run executes inside the try, so the broker is closed even when the exchange
                // fails.
                Run(AmqpAndSvkHttpExchange);
            }
            finally
            {
                host.Close();
            }
            // The client's put is expected to be settled as Accepted within 5 s once the gate has
            // consumed it.
            Assert.True(fromClient.Outcomes.TryTake(out DeliveryState outcome, 5000));
            Assert.IsType<Accepted>(outcome);
        }

        private static void AmqpAndSvkHttpExchange()
        {
            var gate = GateOn(InterfaceType.Amqp, InterfaceType.SVK_HTTP, out byte[] ed1, out byte[] ed7);
            var pi = gate.pointInterface;
            const string broker = "amqp://127.0.0.1:41441/";
            pi.AmqpFromClientQueue = broker + "from-client";
            pi.AmqpToClientQueue = broker + "to-client";
            pi.AmqpInfoQueue = broker + "info";
            pi.AmqpErrorQueue = broker + "errors";
            gate.SvkParameters.httpServerTo = "http://127.0.0.1:41442/out";
            gate.SvkParameters.httpServerFrom = "http://127.0.0.1:41442/inc";
            string svkOut = Folder("svk", "out"), svkInc = Folder("svk", "inc");
            // Posts the gate sends land in svk/out; files placed in svk/inc are served to the
            // gate.
            var server = new MessageServer(Folder("svk"), 41442);
            server.Start();
            try
            {
                IMessageSender client = AmqpFactory.CreateMessageSender(pi.AmqpFromClientQueue, false, true, null, null);
                Assert.True(client.Put(Message("ed1.xml", ClientMessage(ed1, out byte[] ka1))).Processed);
                client.Close();
                // The bank's message file is header lines, a blank line, then the SOAP bytes; the
                // header gives the content type and the file name.
                File.WriteAllBytes(Path.Combine(svkInc, "m7.msg"), Encoding.UTF8.GetBytes("Content-Type: application/xmlepd\nLegacyTransport-FileName: ed7.xml\n\n")
                    .Concat(BankMessage(ed7, out byte[] ka7)).ToArray());
                IMessageReceiver toClient = AmqpFactory.CreateMessageReceiver(pi.AmqpToClientQueue, false, true, null, null);
                SourceItem delivered = null;

                // An item is fetched from the client's queue only while no item with data is held.
                // Once one arrives it is kept, and the wait ends when a post also exists in
                // svk/out.
                RunGate(gate, () => Directory.GetFiles(svkOut).Length == 1 && (delivered?.Data ?? (delivered = toClient.GetNextItem(out _)).Data) != null);

                byte[] posted = File.ReadAllBytes(Directory.GetFiles(svkOut)[0]);
                string head = Encoding.UTF8.GetString(posted, 0, Encoding.UTF8.GetString(posted).IndexOf("\n\n"));
                Assert.Contains("Content-Type: application/xmlepd", head);
                // The body starts after the header bytes plus the two newline bytes.
                Assert.Equal(ed1, Sent(posted.Skip(Encoding.UTF8.GetByteCount(head) + 2).ToArray(), out byte[] sentKa));
                Assert.Equal(ka1, sentKa);
                // The empty inc folder shows the gate consumed the bank's message.
                Assert.Empty(Directory.GetFiles(svkInc));
                Assert.Equal("ed7.xml", delivered.Filename);
                Assert.Equal(ed7, Delivered(delivered.Data, out byte[] deliveredKa));
                Assert.Equal(ka7, deliveredKa);
                toClient.Close();
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void IbmMqClientAndSvkMqBankExchangeAMessageEachWay() => Run(() =>
        {
            var gate = GateOn(InterfaceType.MQ, InterfaceType.SVK_MQ, out byte[] ed1, out byte[] ed7);
            var pi = gate.pointInterface;
            string mq = Folder("mq");
            // Must be set before any MQ connection opens, so both hosts' queues resolve under this
            // folder.
            Environment.SetEnvironmentVariable("AMQMDNET_ROOT", mq);
            foreach (string queue in new[] { "FROMCLI", "TOCLI", "INFO", "ERR" })
                Folder("mq", "127.0.0.1(41443)", "QM1", queue);
            pi.CliQueue = "wmq://127.0.0.1:41443/SVRCONN/QM1/FROMCLI";
            pi.RcvQueue = "wmq://127.0.0.1:41443/SVRCONN/QM1/TOCLI";
            pi.InfoQueue = "wmq://127.0.0.1:41443/SVRCONN/QM1/INFO";
            pi.ErrQueue = "wmq://127.0.0.1:41443/SVRCONN/QM1/ERR";
            string svkOut = Folder("mq", "127.0.0.1(41444)", "QM2", "OUT"), svkInc = Folder("mq", "127.0.0.1(41444)", "QM2", "INC");
            var svk = gate.SvkParameters;
            svk.Server = "127.0.0.1";
            svk.Port = "41444";
            svk.Channel = "SVRCONN";
            svk.Manager = "QM2";
            svk.QueueTo = "OUT";
            svk.QueueFrom = "INC";

            var client = new MqMessageSender(pi.CliQueue, true);
            Assert.True(client.Put(Message("ed1.xml", ClientMessage(ed1, out byte[] ka1))).Processed);
            client.Close();
            string bankInc = "svk-mq://127.0.0.1:41444/SVRCONN/QM2/INC";
            // The bank's message is written into INC, the queue the gate reads from the bank, with
            // no file name.
            var bank = new SvkMqOutput(bankInc, gate, new SvkMqWriter(bankInc, svk, null));
            Assert.True(bank.Put(Message(null, BankMessage(ed7, out byte[] ka7))).Processed);
            bank.Close();

            // Waits for one message in the bank's OUT queue and one in the client's TOCLI queue.
            RunGate(gate, () => Directory.GetFiles(svkOut).Length == 1 && Directory.GetFiles(Folder("mq", "127.0.0.1(41443)", "QM1", "TOCLI")).Length == 1);

            Assert.Empty(Directory.GetFiles(Folder("mq", "127.0.0.1(41443)", "QM1", "FROMCLI")));
            Assert.Empty(Directory.GetFiles(svkInc));
            // The gate's post to the bank is read back through the address mqAdrTo builds from
            // these SVK fields.
            var bankOut = new BufferedSvkMqInput(svk.mqAdrTo(), gate, new SvkMqReader(svk.mqAdrTo(), svk, null));
            Assert.Equal(ed1, Sent(bankOut.GetNextItem(out _).Data, out byte[] sentKa));
            Assert.Equal(ka1, sentKa);
            bankOut.Close();
            var toClient = new BufferedMqReceiver(pi.RcvQueue, true);
            Assert.Equal(ed7, Delivered(toClient.GetNextItem(out _).Data, out byte[] deliveredKa));
            Assert.Equal(ka7, deliveredKa);
            toClient.Close();
        });

        [Fact]
        public void FileTheSendingStageRejectsGoesToErrorsAndTheNextIsSent() => Run(() =>
        {
            var gate = Gate();
            // The file is written straight into the gate's sending folder, so only the sending
            // stage sees it.
            File.WriteAllText(Path.Combine(Folder("Exg", "snd", gate.Name), "a-junk.xml"), "not an envelope");
            File.WriteAllBytes(Exg("cli", "b.xml"), ClientMessage(Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("2"))), out _));

            RunGate(gate, () => Files("out").Length == 1);

            Assert.Equal("a-junk.xml", Path.GetFileName(Assert.Single(Files("err"))));
            // The rejected file has left the sending folder; the check above finds it as the only
            // file in the error folder.
            Assert.Empty(Directory.GetFiles(Folder("Exg", "snd", gate.Name)));
        });
    }
}
