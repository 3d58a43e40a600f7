/*
 * Maps the AcknowledgementInfo header block in the props13 namespace to three properties and back.
 * Save writes the element at the writer's current position. Load needs the reader placed on the
 * opening AcknowledgementInfo element and reads child values until that element's end tag.
 */
using System;
using System.Xml;

using obveza.Ufebs.Serialization;

namespace obveza.Ufebs.Envelope
{
    public class AcknowledgementInfo13
    {
        /// <summary>
        /// The value -1 marks a type that was never set or loaded, and Save writes it as "-1" all
        /// the same.
        /// </summary>
        public int AcknowledgementType { set; get; } = -1;
        public string ResultCode { set; get; }
        public string ResultText { set; get; }

        internal void Save(XmlWriter xw)
        {
            xw.WriteStartElement("props", "AcknowledgementInfo", BaseEDSerializer.NSManager.LookupNamespace("props13"));

            xw.WriteElementString("props", "AcknowledgementType", null, AcknowledgementType.ToString());
            xw.WriteElementString("props", "ResultCode", null, ResultCode);
            // ResultText is optional and a null value omits its element, while ResultCode is
            // written even when null.
            if (ResultText != null)
                xw.WriteElementString("props", "ResultText", null, ResultText);

            xw.WriteEndElement(); //Acknowledgement
        }

        internal object Load(XmlReader xr)
        {
            // Any other starting node is rejected, so the loop below always begins inside this
            // block.
            if (xr.NodeType != XmlNodeType.Element || xr.LocalName != "AcknowledgementInfo" ||
                xr.NamespaceURI != BaseEDSerializer.NSManager.LookupNamespace("props13"))
                throw new ESerializerException(this.GetType().Name);
            do
            {
                // Only nodes accepted by the props13 pre-check are matched by local name, and
                // other nodes are passed over.
                if (BaseEDSerializer.PreCheckElementXmlReader(xr, "props13"))
                {
                    switch (xr.LocalName)
                    {
                        case "AcknowledgementType":
                            // Convert.ToInt32 throws a FormatException on non-numeric text, so a
                            // malformed type aborts the load.
                            AcknowledgementType = Convert.ToInt32(xr.ReadString());
                            break;
                        case "ResultCode":
                            ResultCode = xr.ReadString();
                            break;
                        case "ResultText":
                            ResultText = xr.ReadString();
                            break;
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.LocalName == "AcknowledgementInfo")
                    break;
            }
            while (xr.Read());
            return this;
        }
    }
}
