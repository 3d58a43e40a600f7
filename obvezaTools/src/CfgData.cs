/*
 * Base for a configuration object stored in one file, ConfigFileName under ConfigFolder. Loading
 * and saving go through a DataSerializer built with the hash calculator passed to the constructor.
 * Equality with another CfgData is checked section by section: each option of this object is
 * compared with the value the other returns from Get for the same section and key.
 */
using System.IO;

namespace obveza.Tools
{
    public abstract class CfgData : DataObject
    {
        public string ConfigFolder { get; protected set; }
        public string ConfigFileName { get; protected set; }
        protected AHashCalculator HashCalculator =null ;
        protected CfgData(string config_folder, string config_filename, AHashCalculator hash_calculator) : base("Config")
        {
            HashCalculator = hash_calculator;
            ConfigFileName = config_filename;
            ConfigFolder = config_folder;
        }

        public override string GetCfgFileName()
        {
            return Path.Combine(ConfigFolder, ConfigFileName);
        }

        /// <summary>
        /// Writes only when the inherited Modified flag is set, so an unchanged configuration
        /// leaves the file untouched.
        /// </summary>
        public void Save()
        {
            if (Modified)
            {
                var ds = new DataSerializer(HashCalculator);
                ds.Save(GetCfgFileName(), this);
            }
        }
        public void Load()
        {
            var ds = new DataSerializer(HashCalculator);
            ds.Load(GetCfgFileName(), this);
        }
        /// <summary>
        /// Works in one direction only. Every section and option of this object must match, but
        /// sections or options found only in another_cfg_data are not examined, so a.isEqual(b) can
        /// differ from b.isEqual(a).
        /// </summary>
        public bool isEqual(CfgData another_cfg_data)
        {
            if (null == another_cfg_data)
            {
                return false;
            }
            foreach (var k in sectionDictionary)
            {
                if (!hasEqualSection(another_cfg_data, k))
                {
                    return false;
                }
            }
            return true;
        }
        public bool hasEqualSection(CfgData another_cfg_data, string section_name)
        {
            if (null == another_cfg_data) { return false; }
            if (null == section_name) { return false; }
            // A section name this object does not have yields false rather than a match.
            OptionDictionary sectionDict = sectionDictionary.Get(section_name);
            if (null == sectionDict) { return false; }
            return hasEqualSection(another_cfg_data, section_name, sectionDict);
        }
        /// <summary>
        /// Exists because enumerating sectionDictionary yields key/value pairs; it splits the pair
        /// into name and options.
        /// </summary>
        private bool hasEqualSection(CfgData another_cfg_data, System.Collections.Generic.KeyValuePair<string, OptionDictionary> section)
        {
            return hasEqualSection(another_cfg_data, section.Key, section.Value);
        }
        private bool hasEqualSection(CfgData another_cfg_data, string section_name, OptionDictionary optionDictionary)
        {
            foreach (var o in optionDictionary)
            {
                if (o.Value != another_cfg_data.Get(section_name, o.Key))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
