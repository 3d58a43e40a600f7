/*
 * Sniffs an XML document without deserialising it. One path finds the document type from the root
 * element, or for SOAP envelopes from the AcknowledgementType value in the header. Another finds
 * the text encoding from the XML declaration. Both read through XmlTextReader with external
 * resolution disabled, and fall back on exceptions to DocTypes.Unknown or UTF-8 without a BOM. The
 * remaining types are plain data shapes: document info with a copy constructor, a response record,
 * a type-name entry and shared date and time formats.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using obveza.Ufebs.Serialization;
using obveza.Ufebs.Enums;

namespace obveza.Ufebs
{
	public abstract class BaseDocInquirer
	{
		protected BaseDocInquirer()
		{
		}
        /// <summary>
        /// The file type.
        /// </summary>
        /// <param name="strXmlFileName">
        /// TThe XML file name.
        /// </param>
        /// <returns>
        /// The <see cref="DocTypes"/>.
        /// </returns>
        public static DocTypes GetFileType(string strXmlFileName)
		{
			using (StreamReader s = new StreamReader(strXmlFileName))
			{
				return GetType(s);
			}
		}
        /// <summary>
        /// Restores the caller's stream position afterwards, because the StreamReader buffers ahead
        /// and leaves the position unpredictable; the stream must be seekable. The StreamReader is
        /// left undisposed, since disposing it would by default close the caller's stream.
        /// </summary>
        public static DocTypes GetStreamType(Stream s)
        {
            long pos = s.Position;
            DocTypes dt = GetType(new StreamReader(s));
            s.Seek(pos, SeekOrigin.Begin);
            return dt;
        }
        /// <summary>
        /// Get type of document
        /// </summary>
        /// <param name="reader">
        /// Text reader.
        /// </param>
        /// <returns>
        /// Type of UFEBS document
        /// </returns>
        public static DocTypes GetType(TextReader reader)
		{
			// Any exception while reading is swallowed, and the method returns whatever dt held at
			// that moment: Unknown, or the type already taken from the root element.
			DocTypes dt = DocTypes.Unknown;

			try
			{
				XmlTextReader xmlReader = new XmlTextReader(reader);
				xmlReader.XmlResolver = null;

				// A non-SOAP root decides the type immediately. For a SOAP envelope, the scan
				// continues from the same reader position into the message header.
				if (DetermineRootElement(xmlReader, ref dt))
                    return dt;

				dt = GetTypeOfMsg(xmlReader, dt);
			}
			catch (Exception)
            { }

			return dt;
		}
		
		/// <summary>
		/// Looks for the text of an AcknowledgementType element: "1", "2" and "3" give TckSnd,
		/// TckRcv and TckAcp, and any other text returns dt unchanged. For example, text "2"
		/// returns TckRcv at once. The flag is reset at every end tag, so text after
		/// AcknowledgementType closes is not used, and the scan stops at the end of Header.
		/// </summary>
		static DocTypes GetTypeOfMsg(XmlTextReader xmlReader, DocTypes dt)
		{
			bool bAcknowledgementType = false; 
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					switch (xmlReader.LocalName)
					{
						case "AcknowledgementType":
						{
							bAcknowledgementType = true;
							break;
						}
					}
				}
				else if (xmlReader.NodeType == XmlNodeType.Text && bAcknowledgementType)
				{
					switch (xmlReader.Value)
					{
						case "1":
						{
							dt = DocTypes.TckSnd;
							break;
						}
						case "2":
						{
							dt = DocTypes.TckRcv;
							break;
						}
						case "3":
						{
							dt = DocTypes.TckAcp;
							break;
						}
					}
					return dt;
				}
				else if (xmlReader.NodeType == XmlNodeType.EndElement)
				{
					bAcknowledgementType = false;
					if (xmlReader.LocalName == "Header")
						break;
				}
			}
			return dt;
		}
		/// <summary>
		/// Determine the root element of document
		/// </summary>
		private static bool DetermineRootElement(XmlTextReader xmlReader, ref DocTypes dt)
		{
			// Reads to the first element and maps its local name. It returns false only for a SOAP
			// envelope, leaving dt as SoapEnvelope, or when the input has no element.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					dt = BaseDocType.GetElementType(xmlReader.LocalName);
					if (dt == DocTypes.SoapEnvelope)
						break;

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the edType of an ED or any subclass, and Unknown for null or any other object.
		/// </summary>
		public static DocTypes GetObjectType(Object ed)
		{
			ED e = ed as ED;
			if (e != null)
				return e.edType;

			return DocTypes.Unknown;
		}
        /// <summary>
        /// Get encoding name from file
        /// </summary>
        /// <param name="strFileName">XML file name</param>
        public static Encoding GetFileEncoding(string strFileName)
		{
			using (StreamReader s = new StreamReader(strFileName))
			{
				return GetEncoding(s);
			}
		}
		
		/// <summary>
		/// Unlike GetStreamType, rewinds to the beginning both before and after probing, so the
		/// caller's original position is not kept.
		/// </summary>
		public static Encoding GetStreamEncoding(Stream s)
		{
		    s.Seek(0, SeekOrigin.Begin);
			Encoding e = GetEncoding(new StreamReader(s));
			s.Seek(0, SeekOrigin.Begin);
			return e;
		}

		/// <summary>
		/// Get encoding name from the text reader
		/// </summary>
		static Encoding GetEncoding(TextReader tr)
		{
			try
			{
				XmlTextReader xmlReader = new XmlTextReader(tr);
				xmlReader.XmlResolver = null;

				while (xmlReader.Read())
				{
					if (xmlReader.NodeType == XmlNodeType.XmlDeclaration)
					{
						string strEncodingName = xmlReader.GetAttribute("encoding");
						
						// The match on utf-8 is case-insensitive. A missing encoding attribute
						// means UTF-8 by XML rules, and both cases yield UTF-8 without a
						// byte-order mark.
						if (strEncodingName == null || strEncodingName.ToLower() == "utf-8")
							return new UTF8Encoding(false);

						// An unknown or unsupported encoding name throws here and is caught below,
						// giving UTF-8.
						return Encoding.GetEncoding(strEncodingName);
					}
					// The declaration can only precede the root element, so meeting an element
					// ends the search.
					if (xmlReader.NodeType == XmlNodeType.Element)
						break;
				}
			}
			catch (Exception)
			{}
			
			return new UTF8Encoding(false);
		}
	}

	/// <summary>
	/// Base document info.
	/// </summary>
	public abstract class BaseDocInfo
	{
		public DocTypes docType { get; set; }

        public string strName { get; set; }

        public string strDesc { get; set; }

        public string strNumber { get; set; }

        public string strDate { get; set; }

        public string strAuthor { get; set; }

        public string strReceiver { get; set; }

        public string strActualReceiver { get; set; }

        /// <summary>
        /// Defaults to the Unknown type with its registered name and description, and to empty
        /// strings, not null, for the identifying fields.
        /// </summary>
        protected BaseDocInfo()
		{
			docType = DocTypes.Unknown;
			strName = BaseDocType.GetDocumentName(DocTypes.Unknown);
			strDesc = BaseDocType.GetDocumentDescription(DocTypes.Unknown);
			strNumber = strDate = strAuthor = strReceiver = strActualReceiver = "";
		}

		/// <summary>
		/// Receiver fields start empty and must be set separately.
		/// </summary>
		protected BaseDocInfo(DocTypes type, string name, string desc, string number, string date, string auth)
		{
			docType = type;
			strName = name;
			strDesc = desc;
			strNumber = number;
			strDate = date;
			strAuthor = auth;
			strReceiver = strActualReceiver = "";
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		protected BaseDocInfo(BaseDocInfo di)
		{
			docType = di.docType;
			strName = di.strName;
			strDesc = di.strDesc;
			strNumber = di.strNumber;
			strDate = di.strDate;
			strAuthor = di.strAuthor;
			strReceiver = di.strReceiver;
			strActualReceiver = di.strActualReceiver;
		}
		
	}

	public abstract class AResponseStr
    {
        public RespStgName stgName { get; set; }

        public string key { get; set; }
	
		public DocTypes edType { get; set; }
		
		public string edNo { get; set; }
		
		public string edDate { get; set; }
		
		public string edAuthor { get; set; }
		
		public string insTime { get; set; }
		
		public string state { get; set; }
		
		public string fileName { get; set; }
		
	    public virtual string Response { get; set; }

        protected AResponseStr()
        {}

		/// <summary>
		/// Subclasses supply the default values for their fields.
		/// </summary>
		protected abstract void SetDefault();
	}

    /// <summary>
    /// A small structure contains the name and the description of document
    /// </summary>
    public struct DocTypeName
    {
        public readonly DocTypes docType;
        public readonly string name;
        public readonly int inOut;
        private string _Description;
        public readonly int pck, system;

        public string description
        {
            get { return _Description; }
            internal set { _Description = value; }
        }

		/// <summary>
		/// pPck and pSystem are 0 when omitted; afterwards, description can be changed only within
		/// the assembly through its internal setter.
		/// </summary>
		public DocTypeName(DocTypes type, string pName, int pInOut, string desc, int pPck=0, int pSystem=0)
        {
            docType = type;
            name = pName;
			description = desc;
			inOut = pInOut;
            system = pSystem;
            pck = pPck;
		}
	}

	/// <summary>
	/// Shared format strings for parsing and writing dates and times.
	/// </summary>
	public static class Formats
	{
        /// <summary>
        /// допустимые форматы даты как в формате iso так и
        /// формат Банка России
        /// </summary>
        public static string[] dateFormats { get; } = new string[] { "yyyy-MM-dd", "dd.MM.yyyy" };

        /// <summary>
        /// формат времени в дне
        /// </summary>;
        public static string timeFormat { get; } = "HH:mm:ss";

        /// <summary>
        /// формат даты записываемый в XML в Time-and-Date Stamp format для obveza.UfebsWebDocs soap
        /// </summary>
        public static string timeFormatSOAP { get; } = "yyyy-MM-ddTHH:mm:ssZ";
	}
}
