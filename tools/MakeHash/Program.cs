using System;
using System.IO;
using obveza.Sign;
using uarm.Cfg;

namespace uarm.Build
{
    /// <summary>
    /// Writes Bin/uarm.hash under the root given as the argument: an entry per program file of Bin
    /// (dll, exe, so, storage.desc) and per schema of Xsd (when there is one), hashed by HashProxy.
    /// The list leaves out uarm.hash itself.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string root = args[0];
            HashMap hm = new HashMap(Path.Combine(root, HashMap.Bin, "uarm.hash"));
            foreach (string file in Directory.GetFiles(Path.Combine(root, HashMap.Bin)))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".dll" || ext == ".exe" || ext == ".so" || ext == ".desc")
                    hm[Path.Combine(HashMap.Bin, Path.GetFileName(file))] = HashProxy.HashFile(file);
            }
            string xsd = Path.Combine(root, HashMap.Xsd);
            if (Directory.Exists(xsd))
                foreach (string file in Directory.GetFiles(xsd, "*.xsd"))
                    hm[Path.Combine(HashMap.Xsd, Path.GetFileName(file))] = HashProxy.HashFile(file);
            hm.Save();
            Console.WriteLine("uarm.hash: " + hm.GetNames(HashMap.Bin).Length + " Bin, " + hm.GetNames(HashMap.Xsd).Length + " Xsd");
        }
    }
}
