/*
 * Maps an ed:EDReestrInfo element, holding an optional TransactionID attribute and a list of field
 * entries, to objects and back. EDReestrInfo.Save writes the wrapper and then asks each FieldList
 * to write itself. Load reads the attribute, then hands every EDReestrFieldList child to a new
 * FieldList, whose Load leaves the reader on that child's end tag before the outer loop reads on.
 * FieldList takes its element name from a FieldListType value, so one class can serve differently
 * named lists.
 */
using System.Collections.Generic;
using obveza.Ufebs.Serialization;
using System.Xml;

namespace obveza.Ufebs
{
    public class EDReestrInfo : ISerialize
    {
        public string TransactionID { get; set; }
        public List<FieldList> EDReestrFieldList { get; set; } = new List<FieldList>();
        public EDReestrInfo() { }
        /// <summary>
        /// Copies the given entries into the list the property initializer already created, so
        /// later changes to the caller's list do not show here; a null list leaves it empty.
        /// </summary>
        public EDReestrInfo(string pTransactionID, List<FieldList> pEDReestrFieldList)
        {
            this.TransactionID = pTransactionID;

            if(pEDReestrFieldList != null)
            foreach(FieldList item in pEDReestrFieldList)
            {
                this.EDReestrFieldList.Add(item);
            }
        }
        public void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", "EDReestrInfo", sr.NSMan.LookupNamespace("ed"));
            if (this.TransactionID != null) sr.Writer.WriteAttributeString("TransactionID", this.TransactionID);
            // An empty list writes no children, so the result is an empty element with at most the
            // TransactionID attribute.
            if (EDReestrFieldList.Count > 0)
                foreach (FieldList fl in EDReestrFieldList)
                    fl.Save(sr);
            sr.Writer.WriteEndElement();
        }

        public object Load(BaseEDSerializer sr)
        {
            if (BaseEDSerializer.PreCheckElement(sr, "EDReestrInfo", "ed"))
            {
                this.TransactionID = sr.Reader.GetAttribute("TransactionID");
            }
            else { throw new ESerializerException(this.GetType().Name); }
            // A self-closing element has no children and no end tag, so the loop below would run
            // on looking for an end tag that never comes.
            if (sr.Reader.IsEmptyElement)
                return this;
            while (sr.Reader.Read())
            {
                if(sr.Reader.LocalName == "EDReestrFieldList" && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
                {
                    // Entries are appended to whatever the list already holds; Load does not clear
                    // it first.
                    FieldList fl = new FieldList(FieldListType.EDReestrFieldList);
                    fl.Load(sr);
                    this.EDReestrFieldList.Add(fl);
                }
                else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "EDReestrInfo")
                    break;
            }
            return this;
        }
    }
    public class FieldList
    {
        protected string elementName { get; set; }
        public string FieldNo { get; set; }
        public string FieldValue { get; set; }

        public FieldList(FieldListType listType)
        {
            // The enum name becomes the XML element name; for example,
            // FieldListType.EDReestrFieldList gives EDReestrFieldList.
            this.elementName = listType.ToString();
        }

        public FieldList(FieldListType listType, string fieldNo, string fieldValue)
        {
            this.elementName = listType.ToString();
            this.FieldNo = fieldNo;
            this.FieldValue = fieldValue;
        }

        public void Save(BaseEDSerializer sr)
        {
            sr.Writer.WriteStartElement("ed", this.elementName, sr.NSMan.LookupNamespace("ed"));
            // Null or empty values write no child element, so such a field reads back as null.
            if (!string.IsNullOrEmpty(this.FieldNo)) 
                sr.Writer.WriteElementString("ed", "FieldNo", null, this.FieldNo);
            if (!string.IsNullOrEmpty(this.FieldValue)) 
                sr.Writer.WriteElementString("ed", "FieldValue", null, this.FieldValue);
            
            sr.Writer.WriteEndElement();
        }

        public object Load(BaseEDSerializer sr)
        {
            // A self-closing entry returns at once and keeps FieldNo and FieldValue as they were
            // before the call.
            if (sr.Reader.IsEmptyElement && sr.Reader.LocalName == this.elementName && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
                return this;
            if (sr.Reader.LocalName == this.elementName && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
                while (sr.Reader.Read())
                {
                    if (sr.Reader.NodeType == XmlNodeType.Element)
                    {
                        switch (sr.Reader.LocalName)
                        {
                            // ReadString returns the element's text content; unknown child
                            // elements are ignored.
                            case "FieldNo": this.FieldNo = sr.Reader.ReadString(); break;
                            case "FieldValue": this.FieldValue = sr.Reader.ReadString(); break;
                        }
                    }
                    else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == this.elementName)
                        break;
                }
            else
            {
                throw new ESerializerException(this.GetType().Name);
            }
            return this;
        }
    }
}
