using System;
using System.Xml;
using System.IO;

namespace uarm.Stg
{
    /// <summary>
    /// Описание структуры хранилища.
    /// </summary>
    public class StorageDescription
    {
        /// <summary>
        /// Внутреннее имя
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; private set;  }
        /// <summary>
        /// Каталог хранения
        /// </summary>
        public string Dir { get; private set; }

        /// <summary>
        /// Описание колонок
        /// </summary>
        public StorageColumnDescription[] Columns { get; private set; }

        /// <summary>
        /// Описание хранилища.
        /// </summary>
        internal StorageDescription() { }

        /// <summary>
        /// This is a copy constructor. The column array is new, and because the columns are structs
        /// each element is copied by value, so the copy can be changed apart from its source.
        /// </summary>
        internal StorageDescription(StorageDescription sd)
        {
            Dir = sd.Dir;
            Name = sd.Name;
            NickName = sd.NickName;
            // When the source has no columns, or an empty array, Columns stays null instead of
            // becoming an empty array.
            if (sd.Columns != null && sd.Columns.Length > 0)
            {
                Columns = new StorageColumnDescription[sd.Columns.Length];
                for (int i = 0; i < sd.Columns.Length; i++)
                {
                    Columns[i] = sd.Columns[i];
                }
            }
        }

        /// <summary>
        /// Создает описатель на базе описания из xml-файла.
        /// </summary>
        /// <param name="xdoc">Ссылка на xml-документ с описанием</param>
        /// <param name="name">Внутреннее имя хранилища</param>
        /// <returns>Описатель хранилища</returns>
        internal static StorageDescription Create(XmlDocument xdoc, string name)
        {
            // The storage name becomes part of an XPath expression, so it must be a valid XML
            // element name.
            XmlNode xnd = xdoc.SelectSingleNode("/Storages/" + name);
            if (xnd == null)
            {
                throw new StorageException("Не найдено описание хранилища " + name);
            }

            // The column query uses an absolute path from the document root. It matches the
            // columns of the first /Storages element with this name.
            XmlNodeList xl = xnd.SelectNodes("/Storages/" + name + "/column");
            if (xl == null || xl.Count == 0)
            {
                // A storage with no columns is rejected with the same message as a missing
                // storage.
                throw new StorageException("Не найдено описание хранилища " + name);
            }

            StorageDescription sd = new StorageDescription();
            sd.NickName = name;
            // Путь к хранилищу (относительно общего каталога для хранения).
            sd.Name = GetAttributeValue(xnd, "name");
            sd.Dir = GetAttributeValue(xnd, "dir");
            // GetAttributeValue returns "" for a missing attribute, so a missing "dir" falls back
            // to the internal name.
            if (sd.Dir == "")
            {   // По умолчанию совпадает с внутренним именем
                sd.Dir = name;
            }

            // The directory is always resolved under the configured common user storage directory.
            sd.Dir = Path.Combine(Cfg.UarmCfg.Directories.Common.UsrStg, sd.Dir);

            sd.Columns = new StorageColumnDescription[xl.Count];
            int i = 0;
            foreach (XmlNode t in xl)
            {
                // Columns is an array of structs, so fillFrom acts on the array element itself and
                // the values it sets are kept. With a List or a local copy they would be lost.
                sd.Columns[i++].fillFrom(t);
            }

            return sd;
        }

        /// <summary>
        /// Описатель колонки.
        /// </summary>
        public struct StorageColumnDescription
        {
            /// <summary>
            /// Имя колонки.
            /// </summary>
            public string Name { get; private set; }
            /// <summary>
            /// Описание колонки.
            /// </summary>
            public string Desc { get; private set; }
            /// <summary>
            /// Тип колонки.
            /// </summary>
            public string Type { get; private set; }
            /// <summary>
            /// Длина колонки.
            /// </summary>
            public int Length { get; private set; }
            /// <summary>
            /// Колонка индексируемая?
            /// </summary>
            public bool Index { get; private set; }

            /// <summary>
            /// Формирует описание на основе XML-описания.
            /// </summary>
            /// <param name="node">XML-описание</param>
            public void fillFrom(XmlNode node)
            {
                // Missing attributes give "", not null.
                Name = GetAttributeValue(node, "name");
                Desc = GetAttributeValue(node, "desc");
                
                string val = GetAttributeValue(node, "length");
                // An empty length gives 0. A non-numeric value makes Convert.ToInt32 throw a
                // FormatException.
                Length = val.Length > 0 ? Convert.ToInt32(val) : 0;
                
                Type = GetAttributeValue(node, "type");
                // Only the exact lowercase text "yes" marks a column as indexed. Any other value,
                // or none, means false.
                Index = GetAttributeValue(node, "index") == "yes";
            }
        }

        /// <summary>
        /// Returns "" when the node has no attributes or lacks the named one, so callers never
        /// receive null from here.
        /// </summary>
        private static string GetAttributeValue(XmlNode node, string attrname)
        {
            string val = "";

            if (node.Attributes != null)
            {
                XmlAttribute attr = node.Attributes[attrname];
                if (attr != null)
                {
                    val = attr.Value;
                }
            }

            return val;
        }
    }
}
