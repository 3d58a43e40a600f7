using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.IO;
using uarm.Cfg;

namespace uarm.Common.Tools {
	/// <summary>
	/// String-keyed collection of string values; the indexer setter guarantees no entry ever holds
	/// null.
	/// </summary>
	public class Attributes : DictionaryBase {
		public Attributes(Attributes attr) {
			if(attr!=null) {
				foreach(DictionaryEntry entry in attr.Dictionary)
					// Ключ задан через индексатор - в любом случае будет добавлен или изменен
					Dictionary[(string)entry.Key] = (string)entry.Value;
			}
		}

		/// <summary>
		/// Reading a missing key gives null instead of throwing; assigning null removes the key, so
		/// null and absent mean the same thing.
		/// </summary>
		public string this[string key] {
			get { return Dictionary.Contains(key) ? (string)Dictionary[key] : null; }
			set {
				// Если значение значение атрибута NULL - очищаем его
				if (Dictionary.Contains(key))
					if (value == null)
						Dictionary.Remove(key);
					else
						Dictionary[key] = value;
				else if (value != null)
					Dictionary.Add(key, value);
			}
		}

		/// <summary>
		/// True when the collection holds no keys.
		/// </summary>
		public bool Empty { get { return Count == 0; } }

		/// <summary>
		/// Builds "key=value " pairs in enumeration order, with a trailing space after the last
		/// pair.
		/// </summary>
		public override string ToString() {
			StringBuilder tSb = new StringBuilder();
			foreach(DictionaryEntry entry in Dictionary)
				tSb.Append((string)entry.Key + "=" + (string)entry.Value + " ");
			return tSb.ToString();
		}

		/// <summary>
		/// Создает коллекцию, объединяя a1 и a2. Причем если ключи совпали, то берется значение из a2
		/// </summary>
		public static Attributes operator +(Attributes a1, Attributes a2) {
			// Union: the result starts as a copy of a1 and a2 overwrites on equal keys. a1 may be
			// null, a2 must not be.
			Attributes del = new Attributes(a1);
			foreach (DictionaryEntry entry in a2.Dictionary)
				del[(string)entry.Key] = (string)entry.Value;
			return del;
		}
		/// <summary>
		/// Создает копию a1, в которой значения ключей, присутствующих в a2, взяты из a2
		/// </summary>
		public static Attributes operator |(Attributes a1, Attributes a2) {
			// Only keys already in a1 are kept; a2 supplies their values. Example: a1 {x=1,y=2},
			// a2 {y=5,z=9} gives {x=1,y=5}.
			Attributes del = new Attributes(a1);
			// Iterates a1 while writing into the copy, so the collection being enumerated is never
			// modified.
			foreach (DictionaryEntry entry in a1.Dictionary)
				if (a2.Dictionary.Contains((string)entry.Key))
					del[(string)entry.Key] = a2[(string)entry.Key];
			return del;
 		}

		/// <summary>
		/// Проверяем есть ли такой ключ
		/// </summary>
		public bool Contains(string key) {
			return Dictionary.Contains(key);
		}
		/// <summary>
		/// Если ключи и значения внутренних аттрибутов полностью соответствуют аргументу а, отдаем true
		/// </summary>
		public bool Contains(Attributes a) {
			// A null or empty argument counts as contained.
			if (a != null)
                foreach (DictionaryEntry entry in a.Dictionary)
                {
                    var tKey = (string)entry.Key;
                    var tValueVnut = this[tKey];
                    var tValueAtr = (string)entry.Value;
                    // Ordinal-insensitive culture comparison via CompareTo; a key missing here
                    // fails the match.
                    if(tValueVnut == null || tValueVnut.CompareTo(tValueAtr) != 0) return false;
                }
			return true;
		}

		/// <summary>
		/// Если внутренние значения по ключам аргумента а содержат его значения, отдаем true
		/// </summary>
		public bool Like(Attributes a) {
			// Substring match: {k="abc"} is Like {k="b"}. An empty argument value matches any
			// present key.
			if (a != null)
                foreach (DictionaryEntry entry in a.Dictionary)
                {
                    var tKey = (string)entry.Key;
                    var tValueVnut = this[tKey];
                    var tValueAtr = (string)entry.Value;
                    if(tValueVnut == null || tValueVnut.IndexOf(tValueAtr) < 0) return false;
                }
			return true;
		}

		/// <summary>
		/// Сериализует атрибуты в XML-поток.
		/// </summary>
		/// <param name="s"></param>
		public void Serialize(Stream s) {
			// Output is written in code page 1251, and the declaration states that encoding.
			XmlTextWriter xmlWriter = new XmlTextWriter(s, Encoding.GetEncoding(1251));
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("Attributes");
			foreach(DictionaryEntry entry in Dictionary)
				xmlWriter.WriteElementString((string)entry.Key, (string)entry.Value);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();
			// Closing the writer also closes the stream passed in.
			xmlWriter.Close();
		}

		/// <summary>
		/// Десериализует атрибуты из XML-потока.
		/// </summary>
		/// <param name="s"></param>
		public void Deserialize(Stream s) {
      // Each text node is stored under the name of the most recent element, so only flat
      // <Attributes><key>value</key></Attributes> input round-trips.
      XmlTextReader xmlReader = new XmlTextReader(s);
      // A null resolver means external entities and DTDs are not fetched.
      xmlReader.XmlResolver = null;
      string name = null;
      string value = null;
      while (xmlReader.Read())
      {
          switch (xmlReader.NodeType)
          {
              case XmlNodeType.Element:
                  name = xmlReader.LocalName;
                  break;
              case XmlNodeType.Text:
                  value = xmlReader.Value;
                  // Text before any element would be stored under a null key.
                  this[name] = value;
                  break;
          }
      }
      xmlReader.Close();
	  }
  }
}
