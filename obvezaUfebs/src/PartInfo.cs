/*
 * Serializes a part descriptor, made of a part number, a total count and an aggregate ID, as the
 * attributes of a single empty ed:PartInfo element.
 */
using System;
using obveza.Ufebs.Serialization;

namespace obveza.Ufebs
{
    public class PartInfo : ISerialize
    {
        public int PartNo { get; set; }
        public int PartQuantity { get; set; }
        public string PartAggregateID { get; set; }

        /// <summary>
        /// Example: PartNo 2, PartQuantity 5 and PartAggregateID "A" give "2/5/A".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}/{1}/{2}", this.PartNo, this.PartQuantity, this.PartAggregateID);
        }

        public void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", "PartInfo", sr.NSMan.LookupNamespace("ed"));
            sr.Writer.WriteAttributeString("PartNo", this.PartNo.ToString());
            sr.Writer.WriteAttributeString("PartQuantity", this.PartQuantity.ToString());
            sr.Writer.WriteAttributeString("PartAggregateID", PartAggregateID);
            sr.Writer.WriteEndElement();
        }

        public object Load(BaseEDSerializer sr)
        {
            if (BaseEDSerializer.PreCheckElement(sr, "PartInfo", "ed"))
            {
                // Convert.ToInt32 turns a missing attribute (null) into 0 and throws
                // FormatException on non-numeric text.
                this.PartNo = Convert.ToInt32(sr.Reader.GetAttribute("PartNo"));
                this.PartQuantity = Convert.ToInt32(sr.Reader.GetAttribute("PartQuantity"));
                this.PartAggregateID = sr.Reader.GetAttribute("PartAggregateID");
            }
            else
            {
                throw new ESerializerException(this.GetType().Name);
            }
            if (sr.Reader.IsEmptyElement)
                return this;
            // Reads forward until PreCheckElement accepts a PartInfo node in ed, or until the
            // input ends.
            while (sr.Reader.Read())
            {
                if (BaseEDSerializer.PreCheckElement(sr, "PartInfo", "ed"))
                    break;
            }
            return this;
        }
    }
}
