using System;
using System.Collections.Generic;
using System.Linq;

namespace obveza.Tools
{
    /// <summary>
    /// Options of one section, by key.
    /// </summary>
    public class OptionDictionary : Dictionary<string, string>
    {
    }

    /// <summary>
    /// Sections by name; Get returns null for an absent section.
    /// </summary>
    public class SectionDictionary : Dictionary<string, OptionDictionary>
    {
        public OptionDictionary Get(string name)
        {
            OptionDictionary options;
            return TryGetValue(name, out options) ? options : null;
        }
    }

    /// <summary>
    /// String options in named sections, saved and loaded by DataSerializer under the root name.
    /// An array is kept as the option key = item count plus one option key#i per item.
    /// </summary>
    public abstract class DataObject
    {
        public delegate void PrintMessageToLogMethod(string message);

        /// <summary>
        /// When set, each changed option is reported through it.
        /// </summary>
        public PrintMessageToLogMethod PrintToLog;

        protected internal SectionDictionary sectionDictionary = new SectionDictionary();

        internal string RootName { get; }

        public bool Modified { get; set; }

        protected DataObject(string root)
        {
            RootName = root;
        }

        public virtual string GetCfgFileName()
        {
            return null;
        }

        public string Get(string section, string key)
        {
            string value = null;
            sectionDictionary.Get(section)?.TryGetValue(key, out value);
            return value;
        }

        public void Set(string section, string key, string value)
        {
            OptionDictionary options = sectionDictionary.Get(section);
            if (options == null)
                sectionDictionary[section] = options = new OptionDictionary();
            string old;
            if (options.TryGetValue(key, out old) && old == value)
                return;
            options[key] = value;
            Modified = true;
            PrintToLog?.Invoke(string.Format("[{0}] {1}: <{2}> -> <{3}>", section, key, old, value));
        }

        public string[] GetArray(string section, string key)
        {
            int count;
            if (!int.TryParse(Get(section, key), out count) || count < 0)
                return new string[0];
            return Enumerable.Range(0, count).Select(i => Get(section, key + "#" + i)).ToArray();
        }

        public void SetArray(string section, string key, string[] values)
        {
            int oldCount = GetArray(section, key).Length;
            Set(section, key, values.Length.ToString());
            for (int i = 0; i < values.Length; i++)
                Set(section, key + "#" + i, values[i]);
            for (int i = values.Length; i < oldCount; i++)
                sectionDictionary.Get(section).Remove(key + "#" + i);
        }

        public void Remove(string section)
        {
            if (sectionDictionary.Remove(section))
                Modified = true;
        }

        public void Clear(bool modified)
        {
            sectionDictionary.Clear();
            Modified = modified;
        }
    }

    /// <summary>
    /// String values under paths whose parts are separated by '/' or '\'. Setting null removes
    /// the value; GetNames lists the names one level below a path.
    /// </summary>
    public class DataTreeObject
    {
        private static readonly char[] Separators = { '/', '\\' };

        internal readonly Dictionary<string, string> Items = new Dictionary<string, string>();

        internal string RootName { get; }

        public DataTreeObject(string root)
        {
            RootName = root;
        }

        internal static string Normalize(string path)
        {
            return string.Join("/", (path ?? "").Split(Separators, StringSplitOptions.RemoveEmptyEntries));
        }

        public string this[string path]
        {
            get
            {
                string value;
                return Items.TryGetValue(Normalize(path), out value) ? value : null;
            }
            set
            {
                if (value == null)
                    Items.Remove(Normalize(path));
                else
                    Items[Normalize(path)] = value;
            }
        }

        public bool Empty
        {
            get { return Items.Count == 0; }
        }

        public string[] GetNames(string path)
        {
            string prefix = Normalize(path);
            if (prefix != "")
                prefix += "/";
            return Items.Keys.Where(k => k.Length > prefix.Length && k.StartsWith(prefix, StringComparison.Ordinal))
                .Select(k => k.Substring(prefix.Length).Split('/')[0]).Distinct().ToArray();
        }
    }
}
