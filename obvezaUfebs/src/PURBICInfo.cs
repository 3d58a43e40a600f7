/*
 * Serializes two flat ed elements: LimitInfo, which carries PURBIC and LimitSum attributes, and
 * PURBICInfo, which carries a BIC attribute. Each Load requires the reader to be positioned on its
 * start element and otherwise throws ESerializerException with the type name. It then copies the
 * attributes and reads on past any content.
 */
using obveza.Ufebs.Serialization;
using System.Xml;

namespace obveza.Ufebs
{
    public class LimitInfo : ISerialize
    {
        public string PURBIC { get; set; }
        public string LimitSum { get; set; }

        public void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", "LimitInfo", sr.NSMan.LookupNamespace("ed"));
            if (this.PURBIC != null) sr.Writer.WriteAttributeString("PURBIC", this.PURBIC);
            // LimitSum is written even when null, unlike the optional PURBIC.
            sr.Writer.WriteAttributeString("LimitSum", LimitSum);
            sr.Writer.WriteEndElement();
        }

        public object Load(BaseEDSerializer sr)
        {
            if (BaseEDSerializer.PreCheckElement(sr, "LimitInfo", "ed"))
            {
                this.PURBIC = sr.Reader.GetAttribute("PURBIC");
                this.LimitSum = sr.Reader.GetAttribute("LimitSum");
            }
            else
            {
                throw new ESerializerException(this.GetType().Name);
            }
            if (sr.Reader.IsEmptyElement)
                return this;
            // Any content inside LimitInfo is read past and discarded.
            while (sr.Reader.Read())
            {
                // The loop stops on the LimitInfo end element in the ed namespace.
                if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "LimitInfo" && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
                    break;
            }
            return this;
        }
    }

    public class PurbicInfo : ISerialize
    {
        public string BIC { get; set; }
        public void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", "PURBICInfo", sr.NSMan.LookupNamespace("ed"));
            // BIC is written without a null check.
            sr.Writer.WriteAttributeString("BIC", this.BIC);
            sr.Writer.WriteEndElement();
        }

        public object Load(BaseEDSerializer sr)
        {
            if (BaseEDSerializer.PreCheckElement(sr, "PURBICInfo", "ed"))
            {
                this.BIC = sr.Reader.GetAttribute("BIC");
            }
            else
            {
                throw new ESerializerException(this.GetType().Name);
            }
            if (sr.Reader.IsEmptyElement)
                return this;
            // Reads forward until PreCheckElement accepts a PURBICInfo node in ed, or until the
            // input ends.
            while (sr.Reader.Read())
            {
                if (BaseEDSerializer.PreCheckElement(sr, "PURBICInfo", "ed"))
                    break;
            }
            return this;
        }
    }
}
