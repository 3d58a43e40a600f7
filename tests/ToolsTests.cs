/*
 * Round-trips obveza.Tools configuration and storage types through temp files and a stream: a
 * hash-guarded config file, user options, a hash map of file digests, and file-naming helpers.
 * Each test gets its own folder, created with the instance and deleted in Dispose, so saved files
 * never clash between tests. Cfg binds CfgData to arm.cfg in that folder with a HashCalculator.
 * Each config test saves through one instance and loads through a fresh one, so nothing is read
 * from memory.
 */
using System;
using System.IO;
using obveza.Tools;
using Xunit;

namespace galvafen.Tests
{
    public class ToolsTests : IDisposable
    {
        /// <summary>
        /// The folder is created when the field is initialised, so it exists before any test body
        /// runs.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private class Cfg : CfgData
        {
            public Cfg(string folder) : base(folder, "arm.cfg", new HashCalculator()) { }
        }

        [Fact]
        public void ConfigSavedWithItsHashLoadsBackEveryValue()
        {
            // The values cover Cyrillic, the empty string, leading and trailing spaces, a line
            // break, a tab, XML-special characters, a control character and a URL. Saving must
            // escape each one and loading must restore it exactly.
            string[] values = { "Кириллица", "", "  a\r\nb\tc <&\"'> \u0001 ", "svk-http://127.0.0.1:8080/" };
            var cfg = new Cfg(dir);
            for (int i = 0; i < values.Length; i++)
                cfg.Set("Раздел", "k" + i, values[i]);
            // The same values are stored again as an array, to check the array form on its own.
            cfg.SetArray("Gate", "BranchInfoList", values);
            cfg.Save();

            var back = new Cfg(dir);
            back.Load();
            for (int i = 0; i < values.Length; i++)
                Assert.Equal(values[i], back.Get("Раздел", "k" + i));
            Assert.Equal(values, back.GetArray("Gate", "BranchInfoList"));
            // A missing array key reads as an empty array, not null and not an exception.
            Assert.Empty(back.GetArray("Gate", "none"));
            // isEqual is checked in both directions, and a freshly loaded config counts as
            // unmodified.
            Assert.True(back.isEqual(cfg) && cfg.isEqual(back));
            Assert.False(back.Modified);
        }

        [Fact]
        public void ConfigLoadRefusesAChangedOrMissingFile()
        {
            var cfg = new Cfg(dir);
            cfg.Set("Common", "ConfigStage", "1");
            cfg.Save();
            // The quoted stored value is changed from "1" to "2" by hand without updating the
            // hash, so Load must throw.
            File.WriteAllText(cfg.GetCfgFileName(), File.ReadAllText(cfg.GetCfgFileName()).Replace("\"1\"", "\"2\""));
            Assert.ThrowsAny<ApplicationException>(() => new Cfg(dir).Load());

            File.Delete(cfg.GetCfgFileName());
            // A deleted config file is refused in the same way.
            Assert.ThrowsAny<ApplicationException>(() => new Cfg(dir).Load());
        }

        [Fact]
        public void UserOptionsAndHashMapTreesLoadBackTheirValues()
        {
            var options = new UserOptions();
            // The key is set with backslashes and read back with slashes, so both serve as path
            // separators.
            options["Aib\\LogBackup\\Directory"] = "/tmp/Архив";
            options.Set("previewDlg", "FormPosition", "1,2,3,4");
            var ms = new MemoryStream();
            options.Save(ms);
            ms.Position = 0;
            var back = new UserOptions();
            back.Load(ms);
            Assert.Equal("/tmp/Архив", back["Aib/LogBackup/Directory"]);
            Assert.Equal("1,2,3,4", back.Get("previewDlg", "FormPosition", ""));

            string file = Path.Combine(dir, "uarm.hash");
            var hm = new HashMap(file, null, new HashCalculator());
            // The name is stored with the platform's separator and read back with a backslash.
            // GetNames lists only the last part of each name under Bin.
            hm[Path.Combine("Bin", "galvafen.exe")] = new byte[] { 1, 2, 3 };
            hm.Save();
            var hmBack = new HashMap(file, null, new HashCalculator());
            hmBack.Load();
            Assert.Equal(new[] { "galvafen.exe" }, hmBack.GetNames("Bin"));
            Assert.Equal(new byte[] { 1, 2, 3 }, hmBack["Bin\\galvafen.exe"]);
        }

        [Fact]
        public void FileOperationsGiveAFreeNameAndReportAMissingFile()
        {
            string file = Path.Combine(dir, "ed.xml");
            File.WriteAllText(file, "");
            // Because ed.xml already exists, the next free name is ed(1).xml.
            Assert.Equal(Path.Combine(dir, "ed(1).xml"), FileOperations.GetNextFileName(file));
            // Opening a file that doesn't exist reports FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => FileOperations.tryOpen(Path.Combine(dir, "none.xml"), true, FileShare.Read, 3));
        }
    }
}
