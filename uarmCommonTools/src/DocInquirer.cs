/*
 * Reads only the root element of an XML document, from a stream, a file or an XmlElement, into a
 * DocInfo. The document type is guessed from the root name, and ED and packet roots also have
 * their header attributes copied. The stream and file paths take the encoding from the XML
 * declaration. Errors are not thrown; their message goes into DocInfo.result.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using obveza.Ufebs;
using obveza.Ufebs.Enums;

namespace uarm.Common.Tools {
	public class DocInquirer : BaseDocInquirer {
		public static DocInfo GetStreamInfo(System.IO.Stream s) {
			// Rewinds before and after reading so the caller gets the stream back at its start;
			// the stream must therefore be seekable.
			s.Seek(0, System.IO.SeekOrigin.Begin);
			StreamReader sr = new StreamReader(s);
			DocInfo result = GetInfo(sr);
			s.Seek(0, System.IO.SeekOrigin.Begin);
			return result;
		}

        public static DocInfo GetFileInfo(string strXmlFileName) {
            using(System.IO.StreamReader reader = new System.IO.StreamReader(strXmlFileName))
                return GetInfo(reader);
		}

        private static DocInfo GetInfo(System.IO.TextReader reader) {
            DocInfo DocInf = new DocInfo();
            DocInf.docType = DocTypes.Undefined;
            DocInf.docTypeName = "Unknown";
            DocInf.encoding = new UTF8Encoding(false);
            try {
                XmlReader xr = XmlReader.Create(reader);
                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.XmlDeclaration)
                    {
                        setEncoding(xr.GetAttribute("encoding"), DocInf);
                    }
                    else
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            DocInf.docTypeName = xr.LocalName;
                            fillDocInfo(DocInf, xr.GetAttribute);
                            // Only the root element is needed, so reading stops at the first
                            // element.
                            break;
                        }
                    }
                }
            } catch(Exception errObj) {
                // Parse failures keep the defaults and put the message in result, while a readable
                // root that is not ED or packet leaves result null.
                DocInf.result = errObj.Message;
            }
            return DocInf;
        }

        private static void setEncoding(string encoding, DocInfo doc_info) {
            // Only "utf-8", in any case, maps to a UTF8Encoding without a byte order mark; other
            // names go to Encoding.GetEncoding, whose failure on an unknown name lands in
            // GetInfo's catch.
            if (encoding != null)
                doc_info.encoding = encoding.ToLower() == "utf-8"
                    ? new UTF8Encoding(false) : Encoding.GetEncoding(encoding);
        }

        public static DocInfo GetInfo(XmlElement xe) {
			DocInfo DocInf = new DocInfo();
			DocInf.docType = DocTypes.Undefined;
			try {
			  if(xe.NodeType == XmlNodeType.Element) {
				DocInf.docTypeName = xe.LocalName;
  			    fillDocInfo(DocInf, xe.GetAttribute);
              }
			}
			catch (Exception errObj) {
				DocInf.result = errObj.Message;
			}
			return DocInf;
		}

        private delegate string XmlAttributeSource(string attribute_name);

        /// <summary>
        /// The order of the checks matters: a name with both "Packet" and "ED" counts as a packet,
        /// and "SigEnvelope" is tested before the wider "Envelope". For example, "ED101" becomes
        /// ED, and "PacketEPD" becomes PacketED.
        /// </summary>
        private static void fillDocInfo(DocInfo doc_info, XmlAttributeSource getAttribute)
        {
            // Анализируем тип документа
            if (doc_info.docTypeName.Contains("Packet")) { doc_info.docType = DocTypes.PacketED; }
            else if (doc_info.docTypeName.Contains("ED")) { doc_info.docType = DocTypes.ED; }
            else if (doc_info.docTypeName.Contains("SigEnvelope")) { doc_info.docType = DocTypes.SED; }
            else if (doc_info.docTypeName.Contains("Envelope")) { doc_info.docType = DocTypes.Soap; }
            // Missing attributes come back null from an XmlReader but as empty strings from an
            // XmlElement.
            if (doc_info.docType == DocTypes.ED || doc_info.docType == DocTypes.PacketED) {
                doc_info.EDAuthor = getAttribute("EDAuthor");
                doc_info.EDDate = getAttribute("EDDate");
                doc_info.EDNo = getAttribute("EDNo");
                doc_info.EDReceiver = getAttribute("EDReceiver");
                doc_info.Sum = getAttribute("Sum");
                doc_info.SystemCode = getAttribute("SystemCode");
                doc_info.result = "OK";
            }
        }

		public static System.Text.Encoding GetEncoding(System.IO.Stream s) {
			try {
                var xr = System.Xml.XmlReader.Create(s);
                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.XmlDeclaration)
                    {
                      var encoding = xr.GetAttribute("encoding");
                      if (encoding == null || encoding.ToLower() == "utf-8") return new UTF8Encoding(false);
                      return System.Text.Encoding.GetEncoding(encoding);
                    }
                    if (xr.NodeType == XmlNodeType.Element)
                    {
                        break;
                    }
                }
			} catch(Exception) {}
			// Also returned after any read error; the stream is not rewound.
			return new UTF8Encoding(false);
		}
	}
}
