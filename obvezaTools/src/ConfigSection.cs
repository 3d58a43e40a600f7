/*
 * Persists a section object's public properties into a CfgData by reflection, one key per
 * property, and restores them the same way. Save and Load first handle the properties, then
 * recurse into every public field that holds another ConfigSection and write it under the same
 * section name. Each key is getSubSectionPrefix() plus the property name, so nested sections are
 * told apart by their prefixes. EncodePass and DecodePass give subclasses a reversible transform
 * for string values.
 */
using System;
using System.Reflection;
using System.Text;

namespace obveza.Tools
{
    public abstract class ConfigSection
    {
        protected ConfigSection() { }
        protected abstract string getSubSectionPrefix();
        public virtual void Save(CfgData config_data, string sectionName)
        {
            if (config_data == null) { throw new ArgumentNullException("config_data", "ConfigSection.Save - the config data can not be a null"); }
            var prop_array = GetType().GetProperties();
            foreach (PropertyInfo prop in prop_array)
            {
                savePropertyValue(config_data, prop, sectionName);
            }
            var field_array = GetType().GetFields();
            foreach (FieldInfo fi in field_array)
            {
                ConfigSection cs = fi.GetValue(this) as ConfigSection;
                if (cs != null)
                {
                    cs.Save(config_data, sectionName);
                }
            }
        }
        public virtual void Load(CfgData config_data, string sectionName)
        {
            if (config_data == null) { throw new ArgumentNullException("config_data", "ConfigSection.Save - the config data can not be a null"); }
            var prop_array = GetType().GetProperties();
            foreach (PropertyInfo prop in prop_array)
            {
                loadPropertyValue(config_data, prop, sectionName);
            }
            var field_array = GetType().GetFields();
            foreach (var fi in field_array)
            {
                ConfigSection cs = fi.GetValue(this) as ConfigSection;
                if (cs != null)
                {
                    cs.Load(config_data, sectionName);
                }
            }
        }
        protected virtual void savePropertyValue(CfgData cfg_data, PropertyInfo fi, string section_name)
        {
            object val = fi.GetValue(this, null);
            if (fi.PropertyType.IsEnum)
            {
                // Enums are written as their integer value so Load can parse them back; a null
                // value becomes an empty string. For example, prefix "Db" with property Port gives
                // the key "DbPort".
                cfg_data.Set(section_name, getSubSectionPrefix() + fi.Name, val != null ? ((int)val).ToString() : "");
            }
            else
            {
                cfg_data.Set(section_name, getSubSectionPrefix() + fi.Name, val != null ? val.ToString() : "");
            }
        }
        protected virtual void loadPropertyValue(CfgData cfg_data, PropertyInfo fi, string section_name)
        {
            string val = cfg_data.Get(section_name, getSubSectionPrefix() + fi.Name);
            setPropertyValue(fi, val);
        }
        /// <summary>
        /// Property types other than string, bool, int, long and enums are left unchanged.
        /// </summary>
        private void setPropertyValue(PropertyInfo fi, string val)
        {
            if (fi.PropertyType == typeof(string))
            {
                fi.SetValue(this, val, null);
            }
            else if (fi.PropertyType == typeof(bool))
            {
                // Only the exact text "True" (bool.TrueString) or "1" gives true. Anything else,
                // including null or lower-case "true", gives false.
                fi.SetValue(this, val == bool.TrueString || val == "1", null);
            }
            else if (fi.PropertyType == typeof(int))
            {
                // A missing or empty value becomes 0. Non-numeric text makes int.Parse throw, and
                // the exception leaves Load.
                fi.SetValue(this, (!string.IsNullOrEmpty(val) ? int.Parse(val) : 0), null);
            }
            else if (fi.PropertyType == typeof(long))
            {
                fi.SetValue(this, (!string.IsNullOrEmpty(val) ? long.Parse(val) : (long)0), null);
            }
            else if (fi.PropertyType.IsEnum)
            {
                fi.SetValue(this, (!string.IsNullOrEmpty(val) ? int.Parse(val) : 0), null);
            }
        }
        /// <summary>
        /// Takes the UTF-16 little-endian bytes and XORs each with (index / 4) + 1, so bytes 0–3
        /// get 1 and bytes 4–7 get 2. It then reverses the array and Base64-encodes it. Example:
        /// "A" gives bytes 41 00, then 40 01, reversed 01 40, Base64 "AUA=".
        /// </summary>
        protected static string EncodePass(string data)
        {
            if (data == null || data == "")
            {
                return "";
            }
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] arr = encoding.GetBytes(data);
            for (int j = 0; j < arr.Length; j++)
            {
                arr[j] ^= (byte)((j >> 2) + 1);
            }
            System.Array.Reverse(arr);
            if (arr.Length == 0)
            {
                return null;
            };
            return System.Convert.ToBase64String(arr);
        }
        /// <summary>
        /// Undoes EncodePass in reverse order: Base64 decode, reverse, then the same XOR, which
        /// cancels itself. Invalid Base64 or any other failure returns an empty string.
        /// </summary>
        protected static string DecodePass(string data)
        {
            if (data == null || data == "")
            {
                return "";
            }
            try
            {
                UnicodeEncoding enc = new UnicodeEncoding();
                byte[] arr = System.Convert.FromBase64String(data);
                System.Array.Reverse(arr);
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] ^= (byte)((i >> 2) + 1);
                }
                return enc.GetString(arr);
            }
            catch
            {
                return "";
            }
        }
    }
}
