/*
 * Maps ed:ShortPayeeInfo, with optional PayeeBIC and PayeeUIS attributes and up to two payment-sum
 * children, MaxPaytSum and TotalPaytsSum. Both children use PaytSum, which takes its element name
 * at construction, so Load passes the current local name to the new PaytSum and PaytSum's own name
 * check then matches. Each child Load stops on its own end tag, after which the parent loop reads
 * on until the ShortPayeeInfo end tag.
 */
using obveza.Ufebs.Serialization;
using System.Xml;

namespace obveza.Ufebs
{
    public class PaytSum : ISerialize
    {
        protected string elementName;

        public string Sum { get; set; }
        public string UnlimitedFundsMode { get; set; }
        /// <summary>
        /// The name given here is both written by Save and required by Load, so it must match the
        /// element being read.
        /// </summary>
        public PaytSum(string pElementName)
        {
            this.elementName = pElementName;
        }

        public void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", this.elementName, sr.NSMan.LookupNamespace("ed"));
            // Null or empty values write no attribute and therefore read back as null.
            if (!string.IsNullOrEmpty(this.Sum)) sr.Writer.WriteAttributeString("Sum", this.Sum);
            if (!string.IsNullOrEmpty(this.UnlimitedFundsMode)) sr.Writer.WriteAttributeString("UnlimitedFundsMode", this.UnlimitedFundsMode);
            sr.Writer.WriteEndElement();
        }

        public object Load(BaseEDSerializer sr)
        {
            // The node must be a start element with this name in the ed namespace; anything else
            // throws ESerializerException.
            if (sr.Reader.NodeType == XmlNodeType.Element && sr.Reader.LocalName == this.elementName && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
            {
                this.Sum = sr.Reader.GetAttribute("Sum");
                this.UnlimitedFundsMode = sr.Reader.GetAttribute("UnlimitedFundsMode");
            }
            else
            {
                throw new ESerializerException(this.GetType().Name);
            }
            if (sr.Reader.IsEmptyElement)
                return this;
            while (sr.Reader.Read())
            {
                if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == this.elementName)
                    break;
            }
            return this;
        }
    }

    public class ShortPayeeInfo : ISerialize
    {
        public string PayeeBIC { get; set; }
        public string PayeeUIS { get; set; }
        public PaytSum MaxPaytSum { get; set; }
        public PaytSum TotalPaytsSum { get; set; }

        public void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", "ShortPayeeInfo", sr.NSMan.LookupNamespace("ed"));
            if (this.PayeeBIC != null) sr.Writer.WriteAttributeString("PayeeBIC", this.PayeeBIC);
            if (this.PayeeUIS != null) sr.Writer.WriteAttributeString("PayeeUIS", this.PayeeUIS);
            // Children are written only when set, MaxPaytSum before TotalPaytsSum.
            if (this.MaxPaytSum != null)
                this.MaxPaytSum.Save(sr);
            if (this.TotalPaytsSum != null)
                this.TotalPaytsSum.Save(sr);
            sr.Writer.WriteEndElement();
        }

        public object Load(BaseEDSerializer sr)
        {
            // Only the node type and local name are checked here; the namespace is not.
            if (sr.Reader.NodeType == XmlNodeType.Element && sr.Reader.LocalName == "ShortPayeeInfo")
            {
                this.PayeeBIC = sr.Reader.GetAttribute("PayeeBIC");
                this.PayeeUIS = sr.Reader.GetAttribute("PayeeUIS");
            }
            else
            {
                throw new ESerializerException(this.GetType().Name);
            }
            if (sr.Reader.IsEmptyElement)
                return this;
            while (sr.Reader.Read())
            {
                if (BaseEDSerializer.PreCheckElement(sr))
                {
                    // Other elements that PreCheckElement accepts fall through the switch and are
                    // skipped.
                    switch (sr.Reader.LocalName)
                    {
                        // Each match replaces any earlier value of the same child.
                        case "MaxPaytSum": this.MaxPaytSum = new PaytSum(sr.Reader.LocalName); this.MaxPaytSum.Load(sr); break;
                        case "TotalPaytsSum": this.TotalPaytsSum = new PaytSum(sr.Reader.LocalName); this.TotalPaytsSum.Load(sr); break;
                    }
                }
                else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "ShortPayeeInfo")
                    break;
            }
            return this;
        }
    }
}
