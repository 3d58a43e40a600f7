/*
 * Maps the DocInfo header block in the props13 namespace to document properties. Save always
 * writes DocFormat and writes the other parts only when they are non-empty. DocNo, DocDate and
 * DocAuthor are packed together as attributes of a single EDRefID element. Load reverses this from
 * a reader placed on the DocInfo start tag and stops on its end tag.
 */
using System;
using System.Xml;

using obveza.Ufebs.Serialization;

namespace obveza.Ufebs.Envelope
{
    public class DocInfo13
    {
        public string DocFormat { set; get; }

        public string DocType { set; get; }

        public string DocNo { set; get; }
        public string DocDate { set; get; }
        public string DocAuthor { set; get; }

        public string DocID { set; get; }

        internal void Save(XmlWriter xw)
        {
            xw.WriteStartElement("props", "DocInfo", BaseEDSerializer.NSManager.LookupNamespace("props13"));

            xw.WriteElementString("props", "DocFormat", null, DocFormat);
            if(!String.IsNullOrEmpty(DocType))
                xw.WriteElementString("props", "DocType", null, DocType);
            // EDRefID is written only when DocNo has text. DocDate and DocAuthor then go out as
            // attributes with whatever values they hold.
            if (!String.IsNullOrEmpty(DocNo))
            {
                xw.WriteStartElement("props", "EDRefID", BaseEDSerializer.NSManager.LookupNamespace("props13"));
                xw.WriteAttributeString("EDNo", DocNo);
                xw.WriteAttributeString("EDDate", DocDate);
                xw.WriteAttributeString("EDAuthor", DocAuthor);
                xw.WriteEndElement();
            }

            if (!String.IsNullOrEmpty(DocID)) xw.WriteElementString("props", "DocID", null, DocID);

            xw.WriteEndElement(); //DocInfo
        }

        internal object Load(XmlReader xr)
        {
            // Any node other than a props13 DocInfo start tag is an error, and the exception names
            // this class.
            if (xr.NodeType != XmlNodeType.Element || xr.LocalName != "DocInfo" ||
                xr.NamespaceURI != BaseEDSerializer.NSManager.LookupNamespace("props13"))
                throw new ESerializerException(this.GetType().Name);
            do
            {
                // Child elements are matched by local name alone, with no namespace test.
                if (xr.NodeType == XmlNodeType.Element)
                {
                    if (xr.LocalName == "DocFormat")
                    {
                        DocFormat = xr.ReadString();
                    }
                    if (xr.LocalName == "DocType")
                    {
                        DocType = xr.ReadString();
                    }
                    else if (xr.LocalName == "EDRefID")
                    {
                        // GetAttribute returns null for an absent attribute, so a missing EDDate
                        // or EDAuthor leaves that property null. Reading the attributes does not
                        // move the reader.
                        DocNo = xr.GetAttribute("EDNo");
                        DocDate = xr.GetAttribute("EDDate");
                        DocAuthor = xr.GetAttribute("EDAuthor");
                    }
                    else if (xr.LocalName == "DocID")
                    {
                        DocID = xr.ReadString();
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.LocalName == "DocInfo")
                    break;
            }
            while (xr.Read());
            return this;
        }

    }
}
