/*
 * Verifies files against a loaded reference HashMap. For each name the map lists under the "Bin"
 * or "Xsd" key, the file on disk is hashed with HashProxy and compared with the stored value
 * through Comparator. Check(bool) stops at the first problem by throwing GalvafenException.
 * Check(PrintDelegate) reports every file through the callback and returns the number of failures.
 * That callback is kept in a static field read by CheckHash1, so it must be set before either
 * directory is scanned.
 */
using System.IO;
using uarm.Cfg;
using obveza.Sign;

namespace uarm.Common.Tools
{
    /// <summary>
    /// Класс для проверки целостности программного обеспечения.
    /// </summary>
    public static class SoftwareCheck
    {
        /// <summary>
        /// Проверкак целостности всего содержимого программного обеспечения.
        /// </summary>
        /// <param name="onlyBin">Если true - проверка целостности только исполняемых файлов, false - все файлы</param>
        public static void Check(bool onlyBin)
        {
            HashMap hm = new HashMap((string)null);
            hm.Load();
			
            // Throws GalvafenException at the first problem found. Xsd is checked only when onlyBin is
            // false.
            CheckHash(UarmCfg.Directories.Common.Bin, hm, "Bin");
            
            if(!onlyBin)
	            CheckHash(UarmCfg.Directories.Common.Xsd, hm, "Xsd");  
        }

        public delegate void PrintDelegate(string fileName, string result);
        /// <summary>
        /// Set by Check(PrintDelegate) and read by CheckHash1. Because it is static, it is shared
        /// by all callers.
        /// </summary>
        private static PrintDelegate printDelegate;

        public static int Check(PrintDelegate pPrintDelegate)
        {
            printDelegate = pPrintDelegate;
            var hm = new HashMap((string)null);
            hm.Load();

            int ret = 0;
            ret += CheckHash1(UarmCfg.Directories.Common.Bin, hm, "Bin");
            // Unlike Check(bool), this scans both directories in every call; with 2 failing Bin
            // files and 1 failing Xsd file the result is 3.
            ret += CheckHash1(UarmCfg.Directories.Common.Xsd, hm, "Xsd");
            return ret;
        }

        private static string[] MaskFiles(string Path, string Mask)
        {
            return Directory.GetFiles(Path, Mask);
        }

        /// <summary>
        /// Stores a fresh hash for each file under the key formed from path and the bare file name,
        /// the same key form CheckHash reads.
        /// </summary>
        private static void CalculateHash(string[] Files, HashMap hm, string path)
        {
            foreach (var file in Files)
            {
                byte[] hash = HashProxy.HashFile(file);
                hm[Path.Combine(path, Path.GetFileName(file))] = hash;
            }

        }

        private static void CheckHash(string dir, HashMap hm, string path)
        {
            // Names come from the map, not the directory, so extra files on disk are not checked;
            // a null or empty list passes without error.
            string[] files = hm.GetNames(path);
            if (files == null || files.Length == 0)
                return;
            foreach (var file in files)
            {
                string fname = Path.Combine(dir, file);
                if (!File.Exists(fname))
                    throw new GalvafenException("Не обнаружен имеющийся в эталонном описании файл " + fname);
                byte[] hash = HashProxy.HashFile(fname);

                // Keys join the section name with the file name; for example, "Bin" and "a.dll"
                // give Bin\a.dll on Windows.
                byte[] hashOrig = hm[Path.Combine(path, file)];
                if (hashOrig == null)
                    throw new GalvafenException("В эталонном описании не обнаружена запись для файла " + file);

                if (!Comparator.CompareHash(hash, hashOrig))
                    throw new GalvafenException("Нарушена целостность файла " + file);
            }
        }

        private static int CheckHash1(string dir, HashMap hm, string path)
        {
            if (printDelegate == null)
                throw new GalvafenException("Не задана функция вывода результата");

            int ret = 0;
            var files = hm.GetNames(path);
            if (files == null || files.Length == 0)
                return ret;

            foreach (var file in files)
            {
                string fname = Path.Combine(dir, file);
                if (!File.Exists(fname))
                {
                    printDelegate(fname, "Не обнаружен файл, имеющийся в эталонном описании");
                    ret++;
                    continue;
                }
                var hash = HashProxy.HashFile(fname);
                var hashOrig = hm[Path.Combine(path, file)];
                if (hashOrig == null)
                {
                    printDelegate(file, "В эталонном описании не обнаружена запись для файла");
                    ret++;
                    continue;
                }
                if (Comparator.CompareHash(hash, hashOrig))
                    printDelegate(file, "");
                else
                {
                    printDelegate(file, "Нарушена целостность файла ");
                    ret++;
                }
            }
            return ret;
        }
    }
}
