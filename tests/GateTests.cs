using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using obveza.Sign;
using obveza.Ufebs;
using obveza.Ufebs.Envelope;
using RZN.PACKAGE;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Gate.SAX;
using Xunit;

namespace galvafen.Tests
{
    /// <summary>
    /// One exchange point built as UarmGate.Init builds it, on the default gate of a fresh
    /// configuration whose folders (Exg/...) lie under the test's root, validating against the
    /// shipped schemas.
    /// The spki1 stand-in's store holds the operator's key, the central bank's certificate and the
    /// client's KA and ZK certificates; the client and the bank sign and encrypt with stores of
    /// their own.
    /// </summary>
    public class GateTests : TestRoot
    {
        private const string CbrOid = "1.3.6.1.4.1.3670.5.10.8";    // bank: encryption (CryptOID) and KA
        private const string OperOid = "1.3.6.1.4.1.3670.5.10.9";   // operator: encryption to the bank's client
        private const string ClientKaOid = "1.3.6.1.4.1.3670.5.10.16";
        private const string ClientZkOid = "1.3.6.1.4.1.3670.5.10.15;1.3.6.1.4.1.3670.5.10.7";

        [Fact]
        public void ClientPacketLeavesForTheBankEncryptedAndPacked() => Run(() =>
        {
            var gate = Gate();
            byte[] packet = Encoding.UTF8.GetBytes(Declaration +
                "<PacketEPD xmlns=\"urn:cbr-ru:ed:v2.0\" EDNo=\"10\" EDDate=\"2026-01-15\" EDAuthor=\"4525000000\" EDQuantity=\"2\">" +
                WithZk(Ed("1")) + WithZk(Ed("2")) + "</PacketEPD>");
            File.WriteAllBytes(Exg("cli", "packet.xml"), ClientMessage(packet, out byte[] ka));

            RunGate(gate, () => Files("out").Length == 1);

            Assert.Empty(Files("cli"));
            Assert.Equal(packet, Sent(File.ReadAllBytes(Files("out")[0]), out byte[] envelopeKa));
            Assert.Equal(ka, envelopeKa);
        });

        [Fact]
        public void BankMessageReachesTheClientDecryptedAndUnpacked() => Run(() =>
        {
            var gate = Gate();
            byte[] ed = Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("7")));
            File.WriteAllBytes(Exg("inc", "ed7.xml"), BankMessage(ed, out byte[] ka));

            RunGate(gate, () => Files("rcv").Length == 1);

            Assert.Equal(ed, Delivered(File.ReadAllBytes(Files("rcv")[0]), out byte[] rcvKa));
            Assert.Equal(ka, rcvKa);
            Assert.Empty(Files("inc"));
        });

        [Fact]
        public void MessageWhoseSignatureDoesNotMatchGoesToErrorsAndTheNextIsSent() => Run(() =>
        {
            var gate = Gate();
            File.WriteAllBytes(Exg("cli", "a-bad.xml"), ClientMessage(Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("1")).Replace("счёту 1", "счёту 9")), out _));
            byte[] good = Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("2")));
            File.WriteAllBytes(Exg("cli", "b-good.xml"), ClientMessage(good, out _));

            RunGate(gate, () => Files("out").Length == 1 && Files("msg").Length == 1);

            Assert.Empty(Files("cli"));
            Assert.Equal("a-bad.xml", Path.GetFileName(Assert.Single(Files("err"))));
            string report = Encoding.Unicode.GetString(File.ReadAllBytes(Assert.Single(Files("msg"))));
            Assert.StartsWith("a-bad.xml", report);
            Assert.Contains("CN=KEY-ZK", report);
            Assert.Equal(good, Sent(File.ReadAllBytes(Files("out")[0]), out _));
        });

        internal static string Exg(params string[] path) => Path.Combine(UarmCfg.Directories.Common.Exg, Path.Combine(path));

        internal static string[] Files(string folder) => Directory.GetFiles(Exg(folder));

        private static ASignProxy Signer(string keyid, string eku)
        {
            var proxy = new SignProxy();
            Store(proxy, Cert(keyid, 1, eku));
            return proxy;
        }

        private static ASignProxy Bank()
        {
            var proxy = new SignProxy();
            Store(proxy, Cert("KEY-CBR", 1, CbrOid), Cert("KEY-OPER", 0, OperOid));
            return proxy;
        }

        internal const string Declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";

        internal static string Ed(string no) =>
            $"<ED101 xmlns=\"urn:cbr-ru:ed:v2.0\" EDNo=\"{no}\" EDDate=\"2026-01-15\" EDAuthor=\"4525000000\"><Purpose>Оплата по счёту {no}</Purpose></ED101>";

        /// <summary>The ED with its ZK: a dsig:SigValue, first in the ED, over the ED as Transformator.SAX1 leaves it.</summary>
        internal static string WithZk(string ed)
        {
            var data = new MemoryStream();
            Transformator.SAX1.transform(new MemoryStream(Encoding.UTF8.GetBytes(ed)), data);
            Signer("KEY-ZK", ClientZkOid).Sign(data.ToArray(), out byte[] zk);
            return ed.Insert(ed.IndexOf('>') + 1, $"<dsig:SigValue xmlns:dsig=\"urn:cbr-ru:dsig:v1.1\">{Convert.ToBase64String(zk)}</dsig:SigValue>");
        }

        /// <summary>The client's KA envelope: the message and its KA over the message as it stands in the envelope.</summary>
        internal static byte[] ClientMessage(byte[] message, out byte[] ka)
        {
            Signer("KEY-KA", ClientKaOid).Sign(message, out ka);
            var s = new MemoryStream();
            new SigEnvelope(new MemoryStream(message)) { KA = ka }.Save(s);
            return s.ToArray();
        }

        /// <summary>What the gate sent to the bank, as the bank opens it: the SOAP body decrypted and unpacked.</summary>
        internal static byte[] Sent(byte[] soap, out byte[] ka)
        {
            byte[] body = null;
            ka = null;
            Transformator.SAX1.ParseSoapEnvelope(new MemoryStream(soap), ref body, ref ka);
            return Packman.UnpackMemory(Bank().Decode(body));
        }

        /// <summary>The bank's SOAP envelope for the operator: the ED packed and encrypted, with the bank's KA over the ED.</summary>
        internal static byte[] BankMessage(byte[] ed, out byte[] ka)
        {
            Bank().Sign(ed, out ka);
            var mi = new MessageInfo13 { From = "uic:4583001999", MessageID = "M7", MessageType = "1", Priority = "5" };
            mi.To = mi.To_fromString("uic:4525000000");
            var body = new SigEnvelope(new MemoryStream(Bank().Encode(Packman.PackMemory(ed), OperOid))) { KA = ka };
            var s = new MemoryStream();
            new SoapEnvelope { MessageInfo13 = mi, SigEnvelopeBody = body }.Save(s);
            return s.ToArray();
        }

        /// <summary>The ED and KA of the KA envelope the gate delivered to the client.</summary>
        internal static byte[] Delivered(byte[] sigEnvelope, out byte[] ka)
        {
            byte[] obj = null;
            ka = null;
            Transformator.SAX1.ParseSigEnvelope(new MemoryStream(sigEnvelope), ref obj, ref ka);
            return obj;
        }

        /// <summary>The configuration's default gate on folders under the temp root, the operator's key in the gate's store.</summary>
        internal static UarmCfg.GatePrm Gate()
        {
            Store(ObvezaSign.Sign, Cert("KEY-OPER", 1, OperOid), Cert("KEY-CBR", 0, CbrOid),
                Cert("KEY-KA", 0, ClientKaOid), Cert("KEY-ZK", 0, ClientZkOid));
            Assert.True(UarmCfg.Init(Directory.CreateDirectory(UarmCfg.Directories.Common.Cfg).FullName, out string reason), reason);
            var gate = (UarmCfg.GatePrm)UarmCfg.GatePrmList[0];
            foreach (string folder in new[] { "cli", "out", "inc", "rcv", "err", "msg", "info" })
                Directory.CreateDirectory(Exg(folder));
            Directory.CreateDirectory(UarmCfg.Directories.Common.Tmp);
            gate.envelope.From = "uic:4525000000";
            gate.pointInterface.Interval = 1;
            gate.pointInterface.MakeErrMsg = true;
            uarmVal.Init();
            return gate;
        }

        internal static void RunGate(UarmCfg.GatePrm gate, Func<bool> done)
        {
            var point = new ProcessingPoint(gate);
            point.start();
            try
            {
                for (int i = 0; i < 300 && !done(); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                point.done();
            }
        }
    }
}
