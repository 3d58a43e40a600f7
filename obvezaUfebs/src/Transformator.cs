using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using obveza.Ufebs.Envelope;
using obveza.Ufebs.Serialization;

namespace obveza.Ufebs
{
    /// <summary>
    /// Преобразования ЭС для проверки и выгрузки ЭП
    /// </summary>
    public static class Transformator
    {
        /// <summary>
        /// Потоковое (SAX) преобразование: ЭС без элементов dsig:SigValue (данные, на которые
        /// сформирован ЗК) и значения ЗК из этих элементов.
        /// </summary>
        public static class SAX1
        {
            /// <summary>
            /// Writes the XML of inXml to outXml without its dsig:SigValue elements and returns
            /// their decoded contents in document order. The output is UTF-8 with no declaration,
            /// no comments and no whitespace between elements, so it depends neither on the input
            /// encoding nor on how the element was copied (a whole file or one ED of a packet).
            /// </summary>
            public static List<byte[]> transform(Stream inXml, Stream outXml)
            {
                List<byte[]> signatures = new List<byte[]>();
                string dsig = BaseEDSerializer.NSManager.LookupNamespace("dsig");
                XmlReaderSettings rs = new XmlReaderSettings
                {
                    IgnoreWhitespace = true,
                    IgnoreComments = true,
                    IgnoreProcessingInstructions = true,
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                XmlWriterSettings ws = new XmlWriterSettings
                {
                    Encoding = new UTF8Encoding(false),
                    OmitXmlDeclaration = true,
                    CloseOutput = false
                };
                using (XmlReader xr = XmlReader.Create(inXml, rs))
                using (XmlWriter xw = XmlWriter.Create(outXml, ws))
                {
                    // Read() is not called after a SigValue: ReadElementContentAsString has already
                    // moved to the node that follows it.
                    bool read = xr.Read();
                    while (read)
                    {
                        if (xr.NodeType == XmlNodeType.Element && xr.LocalName == "SigValue" && xr.NamespaceURI == dsig)
                        {
                            signatures.Add(Convert.FromBase64String(xr.ReadElementContentAsString()));
                            continue;
                        }
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                xw.WriteStartElement(xr.Prefix, xr.LocalName, xr.NamespaceURI);
                                xw.WriteAttributes(xr, false);
                                if (xr.IsEmptyElement) xw.WriteEndElement();
                                break;
                            case XmlNodeType.EndElement:
                                // An element left with no content is written short, as it would
                                // be before its signature was added.
                                xw.WriteEndElement();
                                break;
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                            case XmlNodeType.SignificantWhitespace:
                                xw.WriteString(xr.Value);
                                break;
                            case XmlNodeType.EntityReference:
                                xr.ResolveEntity();
                                break;
                        }
                        read = xr.Read();
                    }
                }
                return signatures;
            }

            public static List<byte[]> transform(string inFile, string outFile)
            {
                using (FileStream inXml = new FileStream(inFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream outXml = new FileStream(outFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    return transform(inXml, outXml);
                }
            }

            /// <summary>
            /// Reads a service (SOAP) envelope: body is the object of the KA envelope in its Body
            /// (the packed and encrypted ED), ka its KA value.
            /// </summary>
            public static void ParseSoapEnvelope(Stream envelope, ref byte[] body, ref byte[] ka)
            {
                MemoryStream obj = new MemoryStream();
                SoapEnvelope se = new SoapEnvelope { SigEnvelopeBody = new SigEnvelope(obj) };
                se.Read(envelope);
                body = obj.ToArray();
                ka = se.SigEnvelopeBody.KA;
            }

            /// <summary>
            /// Reads a KA envelope: obj is its object (the ED), ka its KA value.
            /// </summary>
            public static void ParseSigEnvelope(Stream envelope, ref byte[] obj, ref byte[] ka)
            {
                MemoryStream ms = new MemoryStream();
                SigEnvelope se = new SigEnvelope(ms);
                se.Load(envelope);
                obj = ms.ToArray();
                ka = se.KA;
            }
        }
    }
}
