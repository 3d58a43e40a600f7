/*
 * Turns DataObject and DataTreeObject contents into XML, prefixes the XML with a hash line when
 * writing, and checks that line before parsing when reading. The Save and Load overloads differ
 * only in how data maps to elements and whether bytes go to a file or a stream. The injected hash
 * calculator is the only state, so a saved file loads only under a calculator that gives the same
 * hash for the same body.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using obveza.Sign;

namespace obveza.Tools
{
    /// <summary>
    /// Saves and loads a DataObject or a DataTreeObject with its hash. The stored form is one line
    /// with the Base64 hash of the body, then the body: UTF-8 XML, for a DataObject
    /// &lt;Root&gt;&lt;Section name=".."&gt;&lt;Option name=".." value=".."/&gt;...,
    /// for a DataTreeObject &lt;Root&gt;&lt;Item path="a/b" value=".."/&gt;...
    /// Load throws ObvezaApplicationException when the file is missing or the hash does not match.
    /// </summary>
    public class DataSerializer
    {
        /// <summary>
        /// Used by both write and read.
        /// </summary>
        private readonly AHashCalculator HashCalculator;

        public DataSerializer(AHashCalculator hash_calculator)
        {
            HashCalculator = hash_calculator;
        }

        public void Save(string file, DataObject data)
        {
            // An option whose value is null gets no value attribute, and Load's cast of the
            // missing attribute turns it back into null.
            File.WriteAllBytes(file, write(new XElement(data.RootName,
                data.sectionDictionary.Select(s => new XElement("Section", new XAttribute("name", s.Key),
                    s.Value.Select(o => new XElement("Option", new XAttribute("name", o.Key),
                        o.Value == null ? null : new XAttribute("value", o.Value))))))));
            // Cleared only after the file was written; if WriteAllBytes throws, the object stays
            // marked as modified.
            data.Modified = false;
        }

        public void Load(string file, DataObject data)
        {
            // Options are merged in through Set, so options already in memory but absent from the
            // file remain. Each change also reaches PrintToLog.
            foreach (XElement section in read(readFile(file), file).Elements("Section"))
                foreach (XElement option in section.Elements("Option"))
                    data.Set((string)section.Attribute("name"), (string)option.Attribute("name"), (string)option.Attribute("value"));
            // Set marked the object modified, but the loaded state matches the file, so the flag
            // is reset.
            data.Modified = false;
        }

        public void Save(string file, DataTreeObject data)
        {
            File.WriteAllBytes(file, write(tree(data)));
        }

        public void Load(string file, DataTreeObject data)
        {
            // Items are added or overwritten; existing paths not in the file stay.
            tree(data, read(readFile(file), file));
        }

        public void Save(Stream s, DataTreeObject data)
        {
            byte[] bytes = write(tree(data));
            s.Write(bytes, 0, bytes.Length);
        }

        public void Load(Stream s, DataTreeObject data)
        {
            // The whole rest of the stream is hashed. Errors name the root, because there is no
            // file name.
            var ms = new MemoryStream();
            s.CopyTo(ms);
            tree(data, read(ms.ToArray(), data.RootName));
        }

        private static XElement tree(DataTreeObject data)
        {
            return new XElement(data.RootName, data.Items.Select(i =>
                new XElement("Item", new XAttribute("path", i.Key), new XAttribute("value", i.Value))));
        }

        private static void tree(DataTreeObject data, XElement root)
        {
            // A missing value attribute yields null, which removes that path instead of storing
            // it.
            foreach (XElement item in root.Elements("Item"))
                data[(string)item.Attribute("path")] = (string)item.Attribute("value");
        }

        private static byte[] readFile(string file)
        {
            // A missing file gives the application exception rather than an IO one.
            if (!File.Exists(file))
                throw new ObvezaApplicationException(string.Format("Файл {0} не найден", file));
            return File.ReadAllBytes(file);
        }

        private byte[] write(XElement root)
        {
            // The hash covers exactly the body bytes. Because the encoding writes no BOM, the
            // bytes after the newline are the hashed bytes.
            var body = new MemoryStream();
            using (XmlWriter xw = XmlWriter.Create(body, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CheckCharacters = false }))
                root.Save(xw);
            byte[] head = Encoding.ASCII.GetBytes(Convert.ToBase64String(HashCalculator.calculateHash(body.ToArray())) + "\n");
            return head.Concat(body.ToArray()).ToArray();
        }

        private XElement read(byte[] bytes, string name)
        {
            // Base64 never contains '\n', so the first newline ends the hash line.
            int eol = Array.IndexOf(bytes, (byte)'\n');
            byte[] body = bytes.Skip(eol + 1).ToArray();
            byte[] hash = null;
            try
            {
                // Math.Max keeps the length at 0 when there is no newline. Bad Base64 leaves hash
                // null, so the integrity error below is raised instead of FormatException.
                hash = Convert.FromBase64String(Encoding.ASCII.GetString(bytes, 0, Math.Max(eol, 0)));
            }
            catch (FormatException)
            {
            }
            if (eol < 0 || !HashProxy.CompareHash(hash, HashCalculator.calculateHash(body)))
                throw new ObvezaApplicationException(string.Format("Нарушена целостность данных {0}", name));
            // CheckCharacters is false to match write, so characters that write let through can be
            // read back.
            using (XmlReader xr = XmlReader.Create(new MemoryStream(body), new XmlReaderSettings { CheckCharacters = false }))
                return XElement.Load(xr);
        }
    }
}
