/*
 * Maps the SequenceInfo header block in the props13 namespace to a sequence number, a date and an
 * optional identifier. Save always writes the number and the date, and writes SequenceUIC only
 * when it is non-empty. Load reads the values back from a reader placed on the block's start tag
 * and stops at its end tag.
 */
using System;
using System.Xml;

using obveza.Ufebs.Serialization;

namespace obveza.Ufebs.Envelope
{
    public class SequenceInfo13
    {
        /// <summary>
        /// Defaults to 0 when never set, and Save writes that 0.
        /// </summary>
        public int SequenceNumber { set; get; }
        public string SequenceUIC { set; get; }
        public string SequenceDate { set; get; }

        internal void Save(XmlWriter xw)
        {
            xw.WriteStartElement("props", "SequenceInfo", BaseEDSerializer.NSManager.LookupNamespace("props13"));

            xw.WriteElementString("props", "SequenceNumber", null, SequenceNumber.ToString());
            // SequenceDate is written even when null, which gives an empty element.
            xw.WriteElementString("props", "SequenceDate", null, SequenceDate);
            if (!String.IsNullOrEmpty(SequenceUIC))
                xw.WriteElementString("props", "SequenceUIC", null, SequenceUIC);

            xw.WriteEndElement(); //SequenceInfo13
        }

        internal object Load(XmlReader xr)
        {
            // Any other starting node is an error, and the exception names this class.
            if (xr.NodeType != XmlNodeType.Element || xr.LocalName != "SequenceInfo" ||
                xr.NamespaceURI != BaseEDSerializer.NSManager.LookupNamespace("props13"))
                throw new ESerializerException(this.GetType().Name);
            do
            {
                if (BaseEDSerializer.PreCheckElementXmlReader(xr, "props13"))
                {
                    switch (xr.LocalName)
                    {
                        case "SequenceNumber":
                            // Non-numeric text makes Convert.ToInt32 throw a FormatException, and
                            // a value beyond Int32 range throws an OverflowException.
                            SequenceNumber = Convert.ToInt32(xr.ReadString());
                            break;
                        case "SequenceDate":
                            SequenceDate = xr.ReadString();
                            break;
                        case "SequenceUIC":
                            SequenceUIC = xr.ReadString();
                            break;
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.LocalName == "SequenceInfo")
                    break;
            }
            while (xr.Read());
            return this;
        }
    }
}
