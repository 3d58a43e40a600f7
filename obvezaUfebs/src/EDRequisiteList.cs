/*
 * Writes and reads the ed:EDRequisiteList element. Its attributes hold the document's number,
 * date, author, type and processing time, plus an optional transport file name and status, and it
 * may contain a nested EDRefID child. Save and Load are virtual, so a derived type can extend
 * either side.
 */
using obveza.Ufebs.Serialization;
using System.Xml;

namespace obveza.Ufebs
{
    public class EDRequisiteList : ISerialize //Реквизиты первого уровня
    {
        public string EDNo { get; set; }
        public string EDDate { get; set; }
        public string EDAuthor { get; set; }
        public string EDTypeNo { get; set; }
        public string TransportFileName { get; set; }
        public string EDProcessingTime { get; set; }
        public string EDStatus { get; set; }
        public EDRefID EDRefID { get; set; }
        

        #region Методы ISerialize
        public virtual void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", "EDRequisiteList", sr.NSMan.LookupNamespace("ed"));

            // EDTypeNo, EDProcessingTime, EDNo, EDDate and EDAuthor are written even when null,
            // while TransportFileName and EDStatus are skipped when null.
            sr.Writer.WriteAttributeString("EDTypeNo", this.EDTypeNo);
            if (this.TransportFileName != null) sr.Writer.WriteAttributeString("TransportFileName", this.TransportFileName);
            sr.Writer.WriteAttributeString("EDProcessingTime", this.EDProcessingTime);
            sr.Writer.WriteAttributeString("EDNo", this.EDNo);
            sr.Writer.WriteAttributeString("EDDate", this.EDDate);
            sr.Writer.WriteAttributeString("EDAuthor", this.EDAuthor);
            if (this.EDStatus != null) sr.Writer.WriteAttributeString("EDStatus", this.EDStatus);

            // The reference child is written only when set, after all the attributes, because
            // attributes must precede element content.
            this.EDRefID?.Save(sr);
            sr.Writer.WriteEndElement();
        }

        public virtual object Load(BaseEDSerializer sr)
        {
            // The expected element name is EDRequisiteList, the name Save writes, and the loop also
            // ends on EDRequisiteList.
            if (BaseEDSerializer.PreCheckElement(sr, "EDRequisiteList", "ed"))
            {
                // GetAttribute yields null for an absent attribute, so missing optional attributes
                // load as null.
                this.EDNo = sr.Reader.GetAttribute("EDNo");
                this.EDDate = sr.Reader.GetAttribute("EDDate");
                this.EDAuthor = sr.Reader.GetAttribute("EDAuthor");
                this.EDTypeNo = sr.Reader.GetAttribute("EDTypeNo");
                this.TransportFileName = sr.Reader.GetAttribute("TransportFileName");
                this.EDProcessingTime = sr.Reader.GetAttribute("EDProcessingTime");
                this.EDStatus = sr.Reader.GetAttribute("EDStatus");
            }
            else { throw new ESerializerException(this.GetType().Name); }
            // A self-closing element has no EDRefID child and no end tag for the loop to find.
            if (sr.Reader.IsEmptyElement)
                return this;
            while (sr.Reader.Read())
            {
                if (BaseEDSerializer.PreCheckElement(sr, "EDRefID", "ed"))
                {
                    // A new EDRefID is created for each matching child, so if several appear, the
                    // last one wins.
                    this.EDRefID = new EDRefID();
                    this.EDRefID.Load(sr);
                }
                else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "EDRequisiteList")
                    break;
            }
            return this;
        }
        #endregion
    }
}
