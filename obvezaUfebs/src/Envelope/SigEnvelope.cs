/*
 * Wraps a payload in a signature envelope XML element and reads it back. Save writes SigEnvelope,
 * containing a SigContainer with an optional base64 MACValue taken from KA, followed by an Object
 * element holding the base64 payload. Load scans a reader for the SigEnvelope element and hands
 * each nested element to LoadElement, which fills KA and streams the decoded payload bytes into
 * Object. All prefixes resolve through the shared namespace manager in BaseEDSerializer.
 */
using System;
using obveza.Ufebs.Serialization;
using System.Text;
using System.IO;
using System.Xml;

namespace obveza.Ufebs.Envelope
{
    public class SigEnvelope
    {
        /// <summary>
        /// Chunk size for base64 copying in both directions, so stream payloads move piece by piece
        /// rather than as one array.
        /// </summary>
        private const int BUFFERSIZE = 1024 * 1024; // 1M

        public byte[] KA { get; set; }
        /// <summary>
        /// Defaults to an empty MemoryStream, so Save uses byteObject until this stream holds data,
        /// and Load decodes into it unless it was set to null.
        /// </summary>
        public Stream Object { get; set; } = new MemoryStream();
        public byte[] byteObject { get; set; }

        public SigEnvelope() { }

        public SigEnvelope(Stream sobj)
        {
            Object = sobj;
        }

        public void Save(Stream pStream)
        {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Encoding = Encoding.GetEncoding(1251);
            ws.Indent = true;
            // The writer is disposed on exit, which flushes it, while the default
            // CloseOutput=false leaves pStream open.
            using (XmlWriter xw = XmlWriter.Create(pStream, ws))
            {
                Save(xw);
            }
        }

        public void Save(XmlWriter xw)
        {
            bool writeXmlDoc = true;
            // A writer in the Start state has written nothing, so this call owns the document and
            // adds the declaration and WriteEndDocument; otherwise the envelope is nested in a
            // document the caller is building.
            if (xw.WriteState == WriteState.Start)
            {
                xw.WriteStartDocument();
            }
            else
            {
                writeXmlDoc = false;
            }
            xw.WriteStartElement("sen", "SigEnvelope", BaseEDSerializer.NSManager.LookupNamespace("sen"));
            // A null namespace makes the element reuse the namespace already bound to the sen
            // prefix by the enclosing element.
            xw.WriteStartElement("sen", "SigContainer", null);
            if (KA != null)
            {
                xw.WriteStartElement("dsig", "MACValue", BaseEDSerializer.NSManager.LookupNamespace("dsig"));
                xw.WriteBase64(KA, 0, KA.Length);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();

            xw.WriteStartElement("sen", "Object", null);
            // Object wins over byteObject; the array is written only when Object is null or empty.
            if (Object != null && Object.Length != 0)
            {
                Object.Seek(0, SeekOrigin.Begin);
                BinaryReader br = new BinaryReader(Object);
                int l = 0;
                byte[] buf = new byte[BUFFERSIZE];
                do
                {
                    // The loop repeats only after a full buffer; e.g. a 2.5 MiB stream gives reads
                    // of 1 MiB, 1 MiB and 0.5 MiB, and an exact 1 MiB stream ends with a
                    // zero-length read that writes nothing.
                    l = br.Read(buf, 0, BUFFERSIZE);
                    xw.WriteBase64(buf, 0, l);
                } while (BUFFERSIZE <= l);
            }
            else if (byteObject != null && byteObject.Length != 0)
            {
                xw.WriteBase64(byteObject, 0, byteObject.Length);
            }

            xw.WriteEndElement();
            xw.WriteEndElement();
            if (writeXmlDoc)
            {
                xw.WriteEndDocument();
            }
        }

        public object Load(Stream pStream)
        {
            // Rewinding makes loading start at the document's beginning, and DTDs are rejected
            // rather than processed.
            pStream.Seek(0, SeekOrigin.Begin);
            XmlReader xr = new XmlTextReader(pStream) { DtdProcessing = DtdProcessing.Prohibit };
            return Load(xr);
        }

        public object Load(XmlReader xr)
        {
            while (xr.Read())
            {
                // Nodes before the sen:SigEnvelope start tag are skipped; then every element,
                // SigEnvelope and SigContainer included, goes to LoadElement until the matching
                // end tag, after which the outer loop reads on to the end.
                if (!BaseEDSerializer.PreCheckElementXmlReader(xr, "SigEnvelope", "sen")) continue;
                do
                {
                    if (xr.NodeType == XmlNodeType.Element)
                    {
                        LoadElement(xr);
                    }
                    else if ((xr.NodeType == XmlNodeType.EndElement) && (xr.LocalName == "SigEnvelope"))
                    {
                        break;
                    }
                } while (xr.Read());
            }

            return this;
        }

        private void LoadElement(XmlReader xr)
        {
            if (BaseEDSerializer.PreCheckElementXmlReader(xr, "MACValue", "dsig", false))
            {
                // checkType is false, but only element nodes reach this method; the element text
                // is decoded as base64, and malformed text raises FormatException unwrapped.
                string ss = xr.ReadString();
                KA = Convert.FromBase64String(ss);
                return;
            }
            else if (BaseEDSerializer.PreCheckElementXmlReader(xr, "Object", "sen", false) && Object != null)
            {
                // Decoding overwrites Object from position 0, and SetLength trims any bytes left
                // from earlier, longer content; when Object is null the element is ignored.
                Object.Seek(0, SeekOrigin.Begin);
                int l = 0;
                byte[] buf = new byte[BUFFERSIZE];
                try
                {
                    while ((l = xr.ReadElementContentAsBase64(buf, 0, buf.Length)) > 0)
                    {
                        Object.Write(buf, 0, l);
                    }
                }
                catch (Exception ex)
                {
                    // Any decode or write failure is rethrown as ESerializerException, with the
                    // resource message and the original message joined by a newline.
                    throw new ESerializerException(Properties.Resources.errorBase64 + "\n" + ex.Message, ex);
                }
                Object.SetLength(Object.Position);
                Object.Flush();
            }
        }
    }//class
}//namespace
