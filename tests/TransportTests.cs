/*
 * Runs each obveza.Transport sender and receiver against a local peer and checks what arrives. The
 * peers are a plain folder, client and SVK MQ queues kept as folders under AMQMDNET_ROOT, the SVK
 * HTTP server, an AMQP broker on ContainerHost, an SMTP sink, a login-prompt peer and an HTTP peer
 * that challenges for Basic credentials. Helpers make fresh folders and queues, gate parameters
 * with one try, outgoing messages, and the UTF-8 text of read items. Most tests put messages, read
 * them back through buffered and plain receivers, delete them, and assert that the peer is left
 * empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Amqp;
using Amqp.Framing;
using Amqp.Listener;
using obveza.Transport;
using obveza.Transport.Amqp;
using obveza.Transport.ClientMqInteraction;
using obveza.Transport.FileInteraction;
using obveza.Transport.NetAuthentication;
using obveza.Transport.SvkMqInteraction.Transport;
using SvkHttpServer;
using Xunit;

namespace galvafen.Tests
{
    /// <summary>
    /// Each transport kind of obveza.Transport against a peer on this machine: temp folders, the
    /// folder-backed amqmdnet stand-in (root AMQMDNET_ROOT, ports 41417-41419 here), the SVK HTTP
    /// stand-in (41432), AMQPNetLite's ContainerHost (41433), an HTTP peer (41434) and small SMTP
    /// and prompt peers on free ports of 127.0.0.1.
    /// </summary>
    public class TransportTests
    {
        /// <summary>
        /// Every MQ host lives under this root. Each host is a folder named after its address and
        /// port, with the queue manager and its queues as subfolders.
        /// </summary>
        private static readonly string MqRoot = Path.Combine(Path.GetTempPath(), "galvafen-mq");

        private static string NewFolder()
        {
            // Each call makes a new folder named by a GUID, so tests never share files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "galvafen-transport-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// An empty queue IN or OUT of QM1 on 127.0.0.1(port); without a queue the host is unreachable.
        /// </summary>
        private static string NewQueue(int port, string queue)
        {
            // This is set on each call, before any queue is used, so the queue library takes its
            // root from it.
            Environment.SetEnvironmentVariable("AMQMDNET_ROOT", MqRoot);
            string host = Path.Combine(MqRoot, $"127.0.0.1({port})");
            // A folder left from an earlier run is deleted so the queue starts empty. When queue
            // is null the host folder stays absent and null is returned.
            if (Directory.Exists(host))
                Directory.Delete(host, true);
            return queue == null ? null : Directory.CreateDirectory(Path.Combine(host, "QM1", queue)).FullName;
        }

        private static GateParameters NewGate()
        {
            var gate = new GateParameters("test");
            // OneTry sets one attempt with a wait in place of the zero defaults.
            TestRoot.OneTry(gate.SvkParameters);
            return gate;
        }

        private static OutcomingMessage NewMessage(string format, string filename, string data)
        {
            // Data is sent as UTF-8 bytes, and Text decodes read items the same way.
            return new OutcomingMessage { Format = format, Filename = filename, Data = Encoding.UTF8.GetBytes(data) };
        }

        private static string Text(SourceItem item)
        {
            return Encoding.UTF8.GetString(item.Data);
        }

        [Fact]
        public void FilesArePutUnderFreeNamesThenReadAndDeleted()
        {
            string folder = NewFolder();
            var sender = new FileSender(new Uri(folder).AbsoluteUri);
            Assert.True(sender.Put(NewMessage("XMLEPD", "ed.xml", "one")).Processed);
            // A second put under a name already taken goes to ed(1).xml, and the result's Msg
            // names that file.
            Assert.Contains("ed(1).xml", sender.Put(NewMessage("XMLEPD", "ed.xml", "two")).Msg);

            var receiver = new FileReceiver(new Uri(folder).AbsoluteUri);
            var read = new Dictionary<string, string>();
            SourceItem item;
            // Items are read and deleted until GetNextItem returns null. The dictionary comparison
            // ignores the order in which they came.
            while ((item = receiver.GetNextItem(out var result)) != null)
            {
                Assert.True(result.DataRead);
                read[item.Filename] = Text(item);
                receiver.Delete(item);
            }
            Assert.Equal(new Dictionary<string, string> { { "ed.xml", "one" }, { "ed(1).xml", "two" } }, read);
            Assert.Empty(Directory.GetFiles(folder));
            // Once the folder is empty, another read returns null and sets NoNextMessage instead
            // of failing.
            Assert.Null(receiver.GetNextItem(out var last));
            Assert.True(last.NoNextMessage);
        }

        [Fact]
        public void ClientMqMessagesCarryTheirFileNameInDime()
        {
            string queue = NewQueue(41417, "IN");
            // Sender and receiver share this URI, so both reach queue IN of QM1 on port 41417, the
            // folder made just above.
            string uri = "wmq://127.0.0.1:41417/SVRCONN/QM1/IN";
            var sender = new MqMessageSender(uri, true);
            ASendResult sent = sender.Put(NewMessage("XMLEPD", "ed.xml", "<ed/>"));
            sender.Close();

            var receiver = new BufferedMqReceiver(uri, true);
            SourceItem item = receiver.GetNextItem(out var result);
            Assert.True(result.DataRead);
            Assert.Equal(sent.Id, item.Id);
            // The item reports format OLDESID although the message was put as XMLEPD. Id, file
            // name and data come through unchanged.
            Assert.Equal("OLDESID", item.Format);
            Assert.Equal("ed.xml", item.Filename);
            Assert.Equal("<ed/>", Text(item));
            receiver.Delete(item);
            receiver.Close();
            // Delete removes the message's file from the queue folder, leaving it empty.
            Assert.Empty(Directory.GetFiles(queue));
        }

        private static string Envelope(string filename)
        {
            // The file name travels inside the data, in LegacyTransportFileName, because the SVK
            // MQ messages below are put with no Filename.
            return "<Message xmlns:props=\"urn:cbr-ru:msg:props:v1.3\"><props:LegacyTransportFileName>" + filename + "</props:LegacyTransportFileName></Message>";
        }

        [Fact]
        public void SvkMqTurnsToTheReserveHostAndReadsMessagesBack()
        {
            // Port 41418 gets no queue, so the writer finds it unreachable and must turn to the
            // reserve host on 41419.
            NewQueue(41418, null);
            string queue = NewQueue(41419, "OUT");
            string uri = "svk-mq://127.0.0.1:41418/SVRCONN/QM1/OUT";
            var gate = NewGate();
            // As in MessageSourceCreator, the readers and the writer share one reserve list.
            var hosts = new MqServerReserveList("127.0.0.1:41418", "127.0.0.1:41419");
            var output = new SvkMqOutput(uri, gate, new SvkMqWriter(uri, gate.SvkParameters, hosts));
            Assert.True(output.Put(NewMessage("XMLEPD", null, Envelope("ed1.xml"))).Processed);
            Assert.True(output.Put(NewMessage("XMLEPD", null, Envelope("ed2.xml"))).Processed);
            output.Close();
            // The shared list now points at the reserve host, so readers built from the same list
            // go straight there.
            Assert.Equal("127.0.0.1:41419", hosts.GetCurrentHost());

            var buffered = new BufferedSvkMqInput(uri, gate, new SvkMqReader(uri, gate.SvkParameters, hosts));
            SourceItem first = buffered.GetNextItem(out var result);
            Assert.True(result.DataRead);
            // Messages come back in put order, with the file name taken from the envelope in the
            // data.
            Assert.Equal("XMLEPD", first.Format);
            Assert.Equal("ed1.xml", first.Filename);
            Assert.Equal(Envelope("ed1.xml"), Text(first));
            buffered.Delete(first);
            buffered.Close();

            // The unbuffered input reads the remaining message through a new reader on the same
            // host list.
            var piece = new SvkMqInput(uri, gate, new SvkMqReader(uri, gate.SvkParameters, hosts));
            SourceItem second = piece.GetNextItem(out result);
            Assert.True(result.DataRead);
            Assert.Equal("ed2.xml", second.Filename);
            piece.Delete(second);
            piece.Close();
            // Both deletes leave the reserve host's queue folder empty.
            Assert.Empty(Directory.GetFiles(queue));
        }

        /// <summary>
        /// The SVK HTTP stand-in, started once as its exe on 41432 over a temp folder. Run through
        /// ExecuteAssembly it also gives the test domain the entry assembly that the transport's
        /// User-Agent reads (a running program always has one).
        /// </summary>
        private static readonly Lazy<string> SvkHttpRoot = new Lazy<string>(() =>
        {
            string root = NewFolder();
            // The server runs in this domain on a background thread, so it does not keep the test
            // process alive. Its arguments are the port and the folder it serves.
            new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(typeof(MessageServer).Assembly.Location, new[] { "41432", root })) { IsBackground = true }.Start();
            // This polls up to 100 times, 50 ms apart (about 5 s), until a TCP connect succeeds.
            // The root is returned even if the server never answered.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 41432).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
            return root;
        });

        [Fact]
        public void SvkHttpMessagesArePostedListedReadAndDeleted()
        {
            // The folder svk under the server's root backs the URI path /svk, and the test later
            // checks that it is empty.
            string folder = Directory.CreateDirectory(Path.Combine(SvkHttpRoot.Value, "svk")).FullName;
            // The svk-http scheme wraps a full http URL, which is why the URI holds two schemes.
            string uri = "svk-http://http://127.0.0.1:41432/svk";
            var gate = NewGate();
            var output = new SvkHttpOutput(uri, gate, new SvkHttpWriter(uri, gate.SvkParameters));
            // Each INFO message carries the envelope's To and From addresses.
            var envelope = new EnvelopeConfig { To = "uic:4525000000", From = "uic:4525000001" };
            var names = new List<string> { "ed1.txt", "ed2.txt" };
            foreach (string name in names)
            {
                var info = new InfoToSvkMessage(envelope) { Format = "INFO", Filename = name, Data = Encoding.UTF8.GetBytes("text of " + name) };
                Assert.True(output.Put(info).Processed);
            }

            var buffered = new BufferedSvkHttpInput(uri, gate, new SvkHttpReader(uri, gate.SvkParameters));
            SourceItem first = buffered.GetNextItem(out var result);
            Assert.True(result.DataRead);
            Assert.Equal("INFO", first.Format);
            // Which message comes first is not fixed, so the first name is removed from the list
            // and the second read must return the name that is left.
            Assert.True(names.Remove(first.Filename));
            Assert.Equal("text of " + first.Filename, Text(first));
            buffered.Delete(first);

            var piece = new SvkHttpInput(uri, gate, new SvkHttpReader(uri, gate.SvkParameters));
            SourceItem second = piece.GetNextItem(out result);
            Assert.Equal(names[0], second.Filename);
            Assert.Equal("text of " + names[0], Text(second));
            piece.Delete(second);
            // With both messages deleted, the next read returns null and sets NoNextMessage.
            Assert.Null(piece.GetNextItem(out result));
            Assert.True(result.NoNextMessage);
            Assert.Empty(Directory.GetFiles(folder));
        }

        /// <summary>
        /// A broker queue for ContainerHost: keeps what senders put and hands it to receivers.
        /// </summary>
        internal sealed class BrokerQueue : IMessageProcessor, Amqp.Listener.IMessageSource
        {
            /// <summary>
            /// Bodies are queued in arrival order. The semaphore counts them, so a reader waits
            /// until one exists.
            /// </summary>
            private readonly ConcurrentQueue<byte[]> bodies = new ConcurrentQueue<byte[]>();
            private readonly SemaphoreSlim available = new SemaphoreSlim(0);
            /// <summary>
            /// Outcomes collects the disposition each receiver sends, so the test can inspect it.
            /// </summary>
            public readonly BlockingCollection<DeliveryState> Outcomes = new BlockingCollection<DeliveryState>();

            public int Credit => 10;

            public void Process(MessageContext messageContext)
            {
                // The body is kept as the byte array that was sent. The semaphore is released for
                // one waiting reader, and the message is accepted at once.
                bodies.Enqueue((byte[])messageContext.Message.Body);
                available.Release();
                messageContext.Complete();
            }

            public async Task<ReceiveContext> GetMessageAsync(ListenerLink link)
            {
                // Each release matches one enqueue, so the dequeue after the wait always finds a
                // body.
                await available.WaitAsync();
                bodies.TryDequeue(out byte[] body);
                // Every message handed out gets the Id m1, which the test checks as the item's Id.
                return new ReceiveContext(link, new Message { BodySection = new Data { Binary = body }, Properties = new Properties { MessageId = "m1" } });
            }

            public void DisposeMessage(ReceiveContext receiveContext, DispositionContext dispositionContext)
            {
                // Records the outcome, Accepted after a Delete, and then completes the
                // disposition.
                Outcomes.Add(dispositionContext.DeliveryState);
                dispositionContext.Complete();
            }
        }

        [Fact]
        public void AmqpMessagesPassTheBrokerAndAreAcceptedOnDelete()
        {
            var queue = new BrokerQueue();
            var host = new ContainerHost(new Uri("amqp://127.0.0.1:41433"));
            // The same queue is registered as both processor and source at address gate, so what
            // senders put comes back to receivers.
            host.RegisterMessageProcessor("gate", queue);
            host.RegisterMessageSource("gate", queue);
            host.Open();
            try
            {
                string uri = "amqp://127.0.0.1:41433/gate";
                IMessageSender sender = AmqpFactory.CreateMessageSender(uri, false, true, null, null);
                Assert.True(sender.Put(NewMessage("XMLEPD", "ed.xml", "<ed/>")).Processed);
                sender.Close();

                // A new receiver opens its own link to the same address after the sender has
                // closed.
                IMessageReceiver receiver = AmqpFactory.CreateMessageReceiver(uri, false, true, null, null);
                SourceItem item = receiver.GetNextItem(out var result);
                Assert.True(result.DataRead);
                Assert.Equal("m1", item.Id);
                Assert.Equal("ed.xml", item.Filename);
                Assert.Equal("<ed/>", Text(item));
                receiver.Delete(item);
                // The disposition reaches the broker asynchronously, so the test waits up to 5 s
                // for the outcome.
                Assert.True(queue.Outcomes.TryTake(out DeliveryState outcome, 5000));
                Assert.IsType<Accepted>(outcome);
                receiver.Close();
            }
            finally
            {
                // The host is closed even when an assertion fails, which frees port 41433.
                host.Close();
            }
        }

        /// <summary>
        /// One SMTP session without authentication; the result is the session's lines up to the
        /// end of the message.
        /// </summary>
        private static Task<string> ReceiveMail(TcpListener listener)
        {
            // The task completes when the first message's closing dot arrives, not when the
            // session ends.
            var mail = new TaskCompletionSource<string>();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    // Reads give up after 10 s, so a silent client cannot hang the task.
                    stream.ReadTimeout = 10000;
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    var session = new StringBuilder();
                    bool inData = false;
                    // The greeting is written first because the client waits for it before sending
                    // commands.
                    writer.WriteLine("220 sink");
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        session.AppendLine(line);
                        // A lone dot ends the data. It is acknowledged with 250, and the session
                        // text so far becomes the result.
                        if (inData && line == ".")
                        {
                            inData = false;
                            writer.WriteLine("250 queued");
                            mail.TrySetResult(session.ToString());
                        }
                        else if (!inData && line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                        {
                            // DATA switches to data mode with a 354 reply. Lines inside the data
                            // get no reply until the dot.
                            inData = true;
                            writer.WriteLine("354 go on");
                        }
                        else if (!inData)
                        {
                            // Every other command gets 250 and QUIT gets 221. The loop ends when
                            // the client closes the connection.
                            writer.WriteLine(line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase) ? "221 bye" : "250 ok");
                        }
                    }
                }
            });
            return mail.Task;
        }

        /// <summary>
        /// Header text with its encoded words (RFC 2047, B or Q) decoded.
        /// </summary>
        private static string DecodeWords(string text)
        {
            // Whitespace between adjacent encoded words is dropped, since RFC 2047 ignores it. For
            // example, "?= =?" becomes "?==?", and the pattern below still matches each word on
            // its own.
            text = Regex.Replace(text, @"\?=\s+=\?", "?==?");
            return Regex.Replace(text, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m =>
            {
                string data = m.Groups[3].Value;
                // Group 1 is the charset, group 2 the encoding and group 3 the encoded text. For
                // Q, '_' becomes a space and each =XX becomes the character of that byte, e.g. =41
                // becomes 'A'. Code page 28591 (Latin-1) turns those characters back into the same
                // bytes, which the named charset then decodes.
                byte[] bytes = m.Groups[2].Value.ToUpperInvariant() == "B"
                    ? Convert.FromBase64String(data)
                    : Encoding.GetEncoding(28591).GetBytes(Regex.Replace(data.Replace('_', ' '), "=([0-9A-Fa-f]{2})", h => ((char)Convert.ToByte(h.Groups[1].Value, 16)).ToString()));
                return Encoding.GetEncoding(m.Groups[1].Value).GetString(bytes);
            });
        }

        [Fact]
        public void MailSenderMailsARestoredConnection()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // The sink starts accepting before the sender connects.
                Task<string> mail = ReceiveMail(listener);
                var config = new NotificationConfig { host = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, from = "gate@bank.test" };
                // ApplicationName is static and begins the subject, as the decoded subject shows.
                MailSender.ApplicationName = "galvafen";
                new MailSender(config, "gate").sendConnectionState("operator@bank.test", true, "link is back");

                // Only the subject's encoded words are decoded before matching; the address and
                // the body are matched as sent.
                Assert.True(mail.Wait(10000));
                Assert.Contains("<operator@bank.test>", mail.Result);
                Assert.Contains("Subject: galvafen: Соединение установлено!", DecodeWords(mail.Result));
                Assert.Contains("link is back", mail.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// One prompt session: asks for the user name and password and answers SUCCESSFUL for
        /// "secret", else ERROR. The result is "user/password".
        /// </summary>
        private static Task<string> ServePrompts(TcpListener listener)
        {
            // Prompts are written without line breaks, and each answer is read as one line.
            return Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true };
                    writer.Write("Username: ");
                    string user = reader.ReadLine();
                    writer.Write("Password: ");
                    string password = reader.ReadLine();
                    // Only the password "secret" gets the success line, so the client must tell it
                    // apart from the error line.
                    writer.Write(password == "secret" ? "Login successful\r\n" : "Login error\r\n");
                    return user + "/" + password;
                }
            });
        }

        [Fact]
        public void PlainNetworkAuthenticationAnswersThePromptsAndFailsOnError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var config = new NetworkAuthenticationConfig
                {
                    NetAuth = true, AuthProtocol = AuthProtocol.Plain, NetServer = "127.0.0.1",
                    NetPort = ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), NetUser = "operator", AuthTimeout = 10
                };
                config.DecodedNetPsw = "secret";
                Task<string> peer = ServePrompts(listener);
                // On success Authenticate returns normally; peer.Result then blocks until the
                // session has ended.
                NetAuth.Authenticate(config);
                Assert.Equal("operator/secret", peer.Result);

                config.DecodedNetPsw = "wrong";
                // A second session on the same listener serves the attempt with the wrong
                // password.
                peer = ServePrompts(listener);
                Assert.Throws<NetworkAuthentificationException>(() => NetAuth.Authenticate(config));
                // The peer still receives both answers even though the client then fails.
                Assert.Equal("operator/wrong", peer.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void HttpNetworkAuthenticationAnswersTheChallenge()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:41434/auth/");
            listener.Start();
            try
            {
                // This is the only Authorization value the peer accepts: Basic with the base64 of
                // operator:secret.
                string expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("operator:secret"));
                Task<int> peer = Task.Run(() =>
                {
                    // Each request without that value gets 401 and a Basic challenge. The task
                    // returns how many challenges came before the authorized request.
                    for (int challenges = 0; ; challenges++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        bool authorized = context.Request.Headers["Authorization"] == expected;
                        context.Response.StatusCode = authorized ? 200 : 401;
                        if (!authorized)
                            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"net\"");
                        context.Response.Close();
                        if (authorized)
                            return challenges;
                    }
                });
                var config = new NetworkAuthenticationConfig
                {
                    NetAuth = true, AuthProtocol = AuthProtocol.HTTP, NetURL = "http://127.0.0.1:41434/auth/",
                    NetUser = "operator", AuthTimeout = 10
                };
                config.DecodedNetPsw = "secret";
                NetAuth.Authenticate(config);
                Assert.True(peer.Wait(5000));
                // A count above zero means the client first sent no matching credentials and then
                // answered the challenge.
                Assert.True(peer.Result > 0);
            }
            finally
            {
                // Closing the listener frees port 41434 even when an assertion fails.
                listener.Close();
            }
        }
    }
}
