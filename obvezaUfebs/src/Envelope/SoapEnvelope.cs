/*
 * Builds and parses a full env Envelope: a Header holding MessageInfo plus optional
 * acknowledgement, sequence and document blocks, followed by a Body. The body comes from a
 * SigEnvelope object, from a stream of XML containing a SigEnvelope element, or from a stream of
 * raw bytes written base64-encoded in dc:Object. Save checks which parts are set, then writes the
 * header and the body. Read clears the header blocks, records the declared encoding and hands each
 * element to the matching block's Load, filling the body when asked to.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Security.Cryptography.Xml;

using obveza.Ufebs.Serialization;

namespace obveza.Ufebs.Envelope
{
    public class SoapEnvelope
    {
        public MessageInfo13 MessageInfo13 { set; get; }
        public AcknowledgementInfo13 AcknowledgementInfo13 { set; get; }
        public SequenceInfo13 SequenceInfo13 { set; get; }
        public DocInfo13 DocInfo13 { set; get; }

        private SigEnvelope seBody;

        private Stream streamBody;
        private Stream dcBody;

        /// <summary>
        /// Setting this property clears StreamBody, and setting StreamBody clears this one, so at
        /// most one of the two is held at a time.
        /// </summary>
        public virtual SigEnvelope SigEnvelopeBody {
            get { return seBody; }
            set { seBody = value; streamBody = null; }
        }

        public virtual Stream StreamBody
        {
            get { return streamBody; }
            set { streamBody = value; seBody = null; }
        }

        /// <summary>
        /// Assigning DCBody drops any SigEnvelope body but leaves StreamBody in place. SaveBody
        /// prefers StreamBody when both are set.
        /// </summary>
        public Stream DCBody { get => dcBody; set { dcBody = value; seBody = null; }  }

        /// <summary>
        /// Defaults to code page 1251. Read replaces it with the document's declared encoding, so a
        /// read followed by Save(Stream) keeps the input's encoding.
        /// </summary>
        public Encoding encoding { get; private set; } = Encoding.GetEncoding(1251);

        public SoapEnvelope()
        {
        }

        public SoapEnvelope(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public SoapEnvelope(MessageInfo13 pMsgInfo, DocInfo13 pDocInfo, SigEnvelope pBody)
        {
            MessageInfo13 = pMsgInfo;
            DocInfo13 = pDocInfo;
            this.seBody = pBody;
        }

        public SoapEnvelope(AcknowledgementInfo13 pAckInfo13)
        {
            AcknowledgementInfo13 = pAckInfo13;
        }

        public void Save(Stream pStream)
        {
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Encoding = encoding;
            xws.Indent = true;
            // The writer is not closed here; the inner Save flushes it at the end.
            XmlWriter xw = XmlWriter.Create(pStream, xws);
            Save(xw);
        }

        public virtual void Save(XmlWriter xw)
        {
            // Before anything is written, MessageInfo must be set and either an acknowledgement or
            // a body source must exist. An acknowledgement cannot be combined with a SigEnvelope
            // or stream body, although DCBody is allowed alongside it.
            if (MessageInfo13 == null)
                throw new ObvezaUfebsException(Properties.Resources.obvezaUFEBSInfoPartNotSetException);
            if ((AcknowledgementInfo13 == null) && (seBody == null) && (dcBody == null) && (streamBody == null))
                throw new ObvezaUfebsException(Properties.Resources.obvezaUFEBSMessBodyNotSetException);
            if (AcknowledgementInfo13 != null)
            {
                if ((seBody != null) || (streamBody != null))
                    throw new ObvezaUfebsException(Properties.Resources.obvezaUFEBSOnlyOneCanBeSetException);
            }

            xw.WriteStartElement("env", "Envelope", BaseEDSerializer.NSManager.LookupNamespace("env"));  //Envelope

            // A null namespace reuses the env prefix already bound on Envelope.
            xw.WriteStartElement("env", "Header", null);  //Header
            // The header order is fixed: MessageInfo, then the acknowledgement, sequence and
            // document blocks when present.
            MessageInfo13.Save(xw);
            if (AcknowledgementInfo13 != null)
                AcknowledgementInfo13.Save(xw);
            if (SequenceInfo13 != null)
                SequenceInfo13.Save(xw);
            if (DocInfo13 != null)
                DocInfo13.Save(xw);

            xw.WriteEndElement(); //Header

            SaveBody(xw);
            xw.WriteEndElement(); //Envelope
            xw.Flush();
        }

        private void SaveBody(XmlWriter xw)
        {
            xw.WriteStartElement("env", "Body", null);  //Body
            // Body sources are tried in order SigEnvelope, StreamBody, DCBody, and only the first
            // one set is written.
            if (seBody != null)
            {
                seBody.Save(xw);
            }
            else if (streamBody != null)
            {
                // A seekable stream is rewound so its content is copied from the start even if it
                // was read or written before.
                if (streamBody.CanSeek)
                    streamBody.Position = 0;
                var reader = new XmlTextReader(streamBody);
                // A null resolver keeps the reader from fetching external DTDs or entities.
                reader.XmlResolver = null;
                // Skips ahead to the first node that passes the SigEnvelope/sen check. WriteNode
                // then copies that node with its whole subtree, and true also copies default
                // attributes.
                while (reader.Read())
                {
                    if (BaseEDSerializer.PreCheckElementXmlReader(reader, "SigEnvelope", "sen", true))
                        break;
                }
                xw.WriteNode(reader, true);
            }
            else if (dcBody != null)
            {
                var reader = new BinaryReader(dcBody);
                // The stream is rewound before reading. The loop keeps reading until the buffer is
                // full or Read returns 0, because one Read may return fewer bytes than asked for.
                dcBody.Position = 0;
                var buf = new byte[dcBody.Length];
                int total = 0, n;
                while (total < buf.Length && (n = reader.Read(buf, total, buf.Length - total)) > 0)
                    total += n;

                // The bytes are written base64-encoded inside dc:Object, so the two bytes 0x41
                // 0x42 become "QUI=".
                xw.WriteStartElement("dc", "Object", BaseEDSerializer.NSManager.LookupNamespace("dc"));
                xw.WriteBase64(buf, 0, total);
                xw.WriteEndElement();
            }
            xw.WriteEndElement(); //Body
        }

        public object Read(Stream pStream)
        {
            return Read(pStream, true);
        }

        /// <summary>
        /// When bReadObj is false, only the header blocks are parsed and the Body is left alone.
        /// </summary>
        public object Read(Stream pStream, bool bReadObj)
        {
            XmlTextReader xr = new XmlTextReader(pStream);
            xr.XmlResolver = null;
            return Read(xr, bReadObj);
        }

        public object Read(XmlReader xr)
        {
            return Read(xr, true);
        }

        public virtual object Read(XmlReader xr, bool bReadObj)
        {
            // The header blocks are cleared so a reused instance keeps nothing from a previous
            // read. The body fields are not reset.
            this.MessageInfo13 = null;
            this.AcknowledgementInfo13 = null;
            this.SequenceInfo13 = null;
            this.DocInfo13 = null;

            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.XmlDeclaration)
                {
                    string encod = xr.GetAttribute("encoding");
                    // A declaration with no encoding, or with utf-8 in any case, takes the UTF-8
                    // branch.
                    if ((encod == null) || (encod.ToLower() == "utf-8"))
                    {
                        //This for correct writing of files in UTF-8 without BOM
                        encoding = new UTF8Encoding(false);
                    }
                    else
                    {
                        // Encoding.GetEncoding throws an ArgumentException for a name it does not
                        // recognise.
                        encoding = Encoding.GetEncoding(encod);
                    }
                } 
                else if (xr.NodeType == XmlNodeType.Element)
                {
                    // Each block loaded by ReadElement leaves the reader on its own end tag, so
                    // this loop continues after that block.
                    ReadElement(xr, bReadObj);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.LocalName == "Envelope")
                    break;
            }
            return this;
        }

        private void ReadElement(XmlReader xr, Boolean readObj)
        {
            // Blocks are recognised in either the props or the props13 namespace. Only
            // MessageInfo's Load accepts props, and the other Loads throw on it.
            if (ElementPreCheck(xr, "MessageInfo"))
            {
                MessageInfo13 = new MessageInfo13();
                MessageInfo13.Load(xr);
                return;
            }
            if (ElementPreCheck(xr, "AcknowledgementInfo"))
            {
                AcknowledgementInfo13 = new AcknowledgementInfo13();
                AcknowledgementInfo13.Load(xr);
                return;
            }
            if (ElementPreCheck(xr, "SequenceInfo"))
            {
                SequenceInfo13 = new SequenceInfo13();
                SequenceInfo13.Load(xr);
                return;
            }
            if (ElementPreCheck(xr, "DocInfo"))
            {
                DocInfo13 = new DocInfo13();
                DocInfo13.Load(xr);
                return;
            }
            // The Body is read only when it has content, is in the env namespace and the caller
            // asked for the body.
            if (xr.LocalName == "Body" && !xr.IsEmptyElement && xr.NamespaceURI == BaseEDSerializer.NSManager.LookupNamespace("env") && readObj)
            {
                ReadBody(xr);
                return;
            }
        }

        private void ReadBody(XmlReader xr)
        {
            // When a StreamBody was supplied beforehand, the SigEnvelope subtree is copied into it
            // as an XML document in code page 1251 instead of being parsed into an object.
            if (streamBody != null)
            {
                while (xr.Read())
                {
                    if (BaseEDSerializer.PreCheckElementXmlReader(xr, "SigEnvelope", "sen", true))
                        break;
                }
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Encoding = Encoding.GetEncoding(1251);
                xws.Indent = true;
                XmlWriter xw = XmlWriter.Create(streamBody, xws);
                xw.WriteStartDocument();
                xw.WriteNode(xr, true);
                // XmlWriterSettings.CloseOutput defaults to false, so Close flushes the writer
                // without closing streamBody.
                xw.Close();
            }
            else
            {
                // Otherwise an existing SigEnvelope is reused, or a new one is created. Either way
                // its Load receives the reader still on the Body start tag.
                if (seBody != null)
                {
                    seBody.Load(xr);
                }
                else
                {
                    seBody = new SigEnvelope();
                    seBody.Load(xr);
                }
            }
        }

        private Boolean ElementPreCheck(XmlReader xr, string elementName)
        {
            // Returns true for the given local name in the props or the props13 namespace.
            return (xr.LocalName == elementName &&
                    (xr.NamespaceURI == BaseEDSerializer.NSManager.LookupNamespace("props") ||
                     xr.NamespaceURI == BaseEDSerializer.NSManager.LookupNamespace("props13")));
        }
    }
}
