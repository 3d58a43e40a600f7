using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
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
    /// configuration whose folders (Exg/...) lie under a temp root, validating against the shipped
    /// schemas. The program takes its root from the entry assembly, so each test runs in an
    /// AppDomain whose entry is an empty exe in root/Bin.
    /// The spki1 stand-in's store holds the operator's key, the central bank's certificate and the
    /// client's KA and ZK certificates; the client and the bank sign and encrypt with stores of
    /// their own.
    /// </summary>
    public class GateTests : IDisposable
    {
        private const string Reglament = "1.3.6.1.4.1.3670.4.20.6";
        private const string CbrOid = "1.3.6.1.4.1.3670.5.10.8";    // bank: encryption (CryptOID) and KA
        private const string OperOid = "1.3.6.1.4.1.3670.5.10.9";   // operator: encryption to the bank's client
        private const string ClientKaOid = "1.3.6.1.4.1.3670.5.10.16";
        private const string ClientZkOid = "1.3.6.1.4.1.3670.5.10.15;1.3.6.1.4.1.3670.5.10.7";

        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly AppDomain domain;

        public GateTests()
        {
            string bin = Directory.CreateDirectory(Path.Combine(root, "Bin")).FullName;
            // The shipped schemas and their list (uarm.hash), which uarmVal reads beside the exe.
            string shipped = Path.Combine(Path.GetDirectoryName(typeof(GateTests).Assembly.Location), "..", "..", "out");
            File.Copy(Path.Combine(shipped, "Bin", "uarm.hash"), Path.Combine(bin, "uarm.hash"));
            foreach (string xsd in Directory.GetFiles(Path.Combine(shipped, "Xsd")))
                File.Copy(xsd, Path.Combine(Directory.CreateDirectory(Path.Combine(root, "Xsd")).FullName, Path.GetFileName(xsd)));
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("start"), AssemblyBuilderAccess.Save, bin);
            var type = asm.DefineDynamicModule("start", "start.exe").DefineType("Start");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            asm.SetEntryPoint(main);
            asm.Save("start.exe");
            domain = AppDomain.CreateDomain(root, null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(GateTests).Assembly.Location) });
            domain.ExecuteAssembly(Path.Combine(bin, "start.exe"));
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            Directory.Delete(root, true);
        }

        private void Run(CrossAppDomainDelegate job)
        {
            domain.SetData("job", job);
            domain.DoCallBack(RunJob);
        }

        private static void RunJob()
        {
            try { ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("job"))(); }
            catch (Exception e) { throw new Exception(e.ToString()); }
        }

        [Fact]
        public void ClientPacketLeavesForTheBankEncryptedAndPacked() => Run(() =>
        {
            var gate = Gate();
            byte[] packet = Encoding.UTF8.GetBytes(Declaration +
                "<PacketEPD xmlns=\"urn:cbr-ru:ed:v2.0\" EDNo=\"10\" EDDate=\"2026-01-15\" EDAuthor=\"4525000000\" EDQuantity=\"2\">" +
                WithZk(Ed("1")) + WithZk(Ed("2")) + "</PacketEPD>");
            SaveSigEnvelope(Exg("cli", "packet.xml"), packet, out byte[] ka);

            RunGate(gate, () => Files("out").Length == 1);

            Assert.Empty(Files("cli"));
            byte[] body = null, envelopeKa = null;
            using (var s = File.OpenRead(Files("out")[0]))
                Transformator.SAX1.ParseSoapEnvelope(s, ref body, ref envelopeKa);
            Assert.Equal(ka, envelopeKa);
            Assert.Equal(packet, Packman.UnpackMemory(Bank().Decode(body)));
        });

        [Fact]
        public void BankMessageReachesTheClientDecryptedAndUnpacked() => Run(() =>
        {
            var gate = Gate();
            byte[] ed = Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("7")));
            Bank().Sign(ed, out byte[] ka);
            var mi = new MessageInfo13 { From = "uic:4583001999", MessageID = "M7", MessageType = "1", Priority = "5" };
            mi.To = mi.To_fromString("uic:4525000000");
            var body = new SigEnvelope(new MemoryStream(Bank().Encode(Packman.PackMemory(ed), OperOid))) { KA = ka };
            using (var s = File.Create(Exg("inc", "ed7.xml")))
                new SoapEnvelope { MessageInfo13 = mi, SigEnvelopeBody = body }.Save(s);

            RunGate(gate, () => Files("rcv").Length == 1);

            byte[] obj = null, rcvKa = null;
            using (var s = File.OpenRead(Files("rcv")[0]))
                Transformator.SAX1.ParseSigEnvelope(s, ref obj, ref rcvKa);
            Assert.Equal(ed, obj);
            Assert.Equal(ka, rcvKa);
            Assert.Empty(Files("inc"));
        });

        [Fact]
        public void MessageWhoseSignatureDoesNotMatchGoesToErrorsAndTheNextIsSent() => Run(() =>
        {
            var gate = Gate();
            SaveSigEnvelope(Exg("cli", "a-bad.xml"), Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("1")).Replace("счёту 1", "счёту 9")), out _);
            byte[] good = Encoding.UTF8.GetBytes(Declaration + WithZk(Ed("2")));
            SaveSigEnvelope(Exg("cli", "b-good.xml"), good, out _);

            RunGate(gate, () => Files("out").Length == 1 && Files("msg").Length == 1);

            Assert.Empty(Files("cli"));
            Assert.Equal("a-bad.xml", Path.GetFileName(Assert.Single(Files("err"))));
            string report = Encoding.Unicode.GetString(File.ReadAllBytes(Assert.Single(Files("msg"))));
            Assert.StartsWith("a-bad.xml", report);
            Assert.Contains("CN=KEY-ZK", report);
            byte[] body = null, envelopeKa = null;
            using (var s = File.OpenRead(Files("out")[0]))
                Transformator.SAX1.ParseSoapEnvelope(s, ref body, ref envelopeKa);
            Assert.Equal(good, Packman.UnpackMemory(Bank().Decode(body)));
        });

        private static string Exg(params string[] path) => Path.Combine(UarmCfg.Directories.Common.Exg, Path.Combine(path));

        private static string[] Files(string folder) => Directory.GetFiles(Exg(folder));

        private static string Cert(string keyid, int own, string eku) =>
            $"[cert]\nprivate={own}\nsubject=CN={keyid}\nserial={keyid.Length}\nkeyid={keyid}\neku={eku}\npolicy={Reglament}\nnotafter=2000000000\nnotafterprivate=2000000000\n";

        /// <summary>Points the stand-in at a store of these certificates and opens a context on it.</summary>
        private static void Store(ASignProxy proxy, params string[] certs)
        {
            string file = Path.Combine(UarmCfg.Directories.Root, Guid.NewGuid() + ".store");
            File.WriteAllText(file, string.Concat(certs));
            Environment.SetEnvironmentVariable("SPKI_STUB_STORE", file);
            proxy.Init(true);
        }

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

        private const string Declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";

        private static string Ed(string no) =>
            $"<ED101 xmlns=\"urn:cbr-ru:ed:v2.0\" EDNo=\"{no}\" EDDate=\"2026-01-15\" EDAuthor=\"4525000000\"><Purpose>Оплата по счёту {no}</Purpose></ED101>";

        /// <summary>The ED with its ZK: a dsig:SigValue, first in the ED, over the ED as Transformator.SAX1 leaves it.</summary>
        private static string WithZk(string ed)
        {
            var data = new MemoryStream();
            Transformator.SAX1.transform(new MemoryStream(Encoding.UTF8.GetBytes(ed)), data);
            Signer("KEY-ZK", ClientZkOid).Sign(data.ToArray(), out byte[] zk);
            return ed.Insert(ed.IndexOf('>') + 1, $"<dsig:SigValue xmlns:dsig=\"urn:cbr-ru:dsig:v1.1\">{Convert.ToBase64String(zk)}</dsig:SigValue>");
        }

        /// <summary>The client's KA envelope: the message and its KA over the message as it stands in the envelope.</summary>
        private static void SaveSigEnvelope(string file, byte[] message, out byte[] ka)
        {
            Signer("KEY-KA", ClientKaOid).Sign(message, out ka);
            using (var s = File.Create(file))
                new SigEnvelope(new MemoryStream(message)) { KA = ka }.Save(s);
        }

        /// <summary>The configuration's default gate on folders under the temp root, the operator's key in the gate's store.</summary>
        private static UarmCfg.GatePrm Gate()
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

        private static void RunGate(UarmCfg.GatePrm gate, Func<bool> done)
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
