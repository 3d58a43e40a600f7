using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using obveza.Sign;
using obveza.Transport;
using uarm.Cfg;

namespace galvafen.Tests
{
    /// <summary>
    /// The program takes its root as the parent of the entry assembly's folder Bin. Each test of a
    /// class derived from this gets a temp root laid out as shipped (copies of out/Bin, with uarm.hash
    /// and storage.desc, and out/Xsd) and runs its job in an AppDomain whose entry assembly is an
    /// empty exe in that Bin.
    /// </summary>
    public abstract class TestRoot : IDisposable
    {
        protected readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private AppDomain domain;

        protected TestRoot()
        {
            string testBin = Path.GetDirectoryName(typeof(TestRoot).Assembly.Location);
            string outDir = Path.Combine(testBin, "..", "..", "out");
            foreach (string dir in new[] { "Bin", "Xsd" })
                if (Directory.Exists(Path.Combine(outDir, dir)))
                    foreach (string f in Directory.GetFiles(Path.Combine(outDir, dir)))
                        File.Copy(f, Path.Combine(Directory.CreateDirectory(Path.Combine(root, dir)).FullName, Path.GetFileName(f)));
            string bin = Directory.CreateDirectory(Path.Combine(root, "Bin")).FullName;
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("start"), AssemblyBuilderAccess.Save, bin);
            var type = asm.DefineDynamicModule("start", "start.exe").DefineType("Start");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            asm.SetEntryPoint(main);
            asm.Save("start.exe");
            StartAnew();
        }

        /// <summary>Starts the root's domain anew: the program's static state starts over, as in a new process.</summary>
        protected void StartAnew()
        {
            if (domain != null)
                AppDomain.Unload(domain);
            domain = AppDomain.CreateDomain(root, null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(TestRoot).Assembly.Location) });
            domain.ExecuteAssembly(Path.Combine(root, "Bin", "start.exe"));
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            Directory.Delete(root, true);
        }

        /// <summary>Runs a job in the root's domain; xunit's assertion exceptions cannot cross domains.</summary>
        protected void Run(CrossAppDomainDelegate job)
        {
            domain.SetData("job", job);
            domain.DoCallBack(RunJob);
        }

        private static void RunJob()
        {
            try { ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("job"))(); }
            catch (Exception e) { throw new Exception(e.ToString()); }
        }

        internal const string Reglament = "1.3.6.1.4.1.3670.4.20.6";

        internal static string Cert(string keyid, int own, string eku) =>
            $"[cert]\nprivate={own}\nsubject=CN={keyid}\nserial={keyid.Length}\nkeyid={keyid}\neku={eku}\npolicy={Reglament}\nnotafter=2000000000\nnotafterprivate=2000000000\n";

        /// <summary>Points the spki1 stand-in at a store of these certificates and opens a context on it.</summary>
        internal static void Store(ASignProxy proxy, params string[] certs)
        {
            string file = Path.Combine(UarmCfg.Directories.Root, Guid.NewGuid() + ".store");
            File.WriteAllText(file, string.Concat(certs));
            Environment.SetEnvironmentVariable("SPKI_STUB_STORE", file);
            proxy.Init(true);
        }

        /// <summary>
        /// One try with a wait: unset, Attempt and TimeOut would be 0 (no try, no wait); with no
        /// AppUser the HTTP transport would offer the process credentials for Digest, which Mono refuses.
        /// </summary>
        internal static void OneTry(SvkConfig svk)
        {
            svk.Attempt = 1;
            svk.TimeOut = 10;
            svk.AppUser = "user";
        }
    }
}
