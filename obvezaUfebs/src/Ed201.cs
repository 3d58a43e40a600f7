/*
 * Maps an ED201 service message to and from XML through a BaseEDSerializer. The write overrides
 * emit the header attributes and then the child elements in their declared order, leaving out
 * optional values that are null. The read overrides check the element's namespace and copy the
 * attributes. They then fill one child field per call by matching its local name, and its
 * namespace against the one bound to the "ed" prefix. A nested EDRefID is saved and loaded by its
 * own Save and Load, using the same serializer.
 */
using obveza.Ufebs.Enums;
using obveza.Ufebs.Serialization;

namespace obveza.Ufebs
{
    /// <summary>
    /// Holds the header and body of an ED201 service message; EDNo, EDDate, EDAuthor and EDReceiver
    /// come from Esid.
    /// </summary>
    public class ED201 : Esid
    {
        //Служебная отправка, формат 7.х
/*
<!ELEMENT ED201 (Annotation, ErrorDiagnostic?, MsgID?, EDRefID?)>

<!ATTLIST ED201 EDNo CDATA #REQUIRED EDDate CDATA #REQUIRED EDAuthor CDATA #IMPLIED EDReceiver CDATA #IMPLIED CtrlCode CDATA #REQUIRED CtrlTime CDATA #REQUIRED >

*/

        //Код процесса
        public string CtrlCode { get; set; }
        //Время составления
        public string CtrlTime { get; set; }

        //Пояснение
        public string Annotation { get; set; }
        //Код ошибки
        public string ErrorDiagnostic { get; set; }
        //MsgID
        public string MsgID { get; set; }
        //Ссылка на служебный документ
        public EDRefID EDRefID { get; set; }
        #region Serialization override
        /// <summary>
        /// Sets edType so that serialization and exception messages identify this object as ED201.
        /// </summary>
        public ED201()
        {
            edType = DocTypes.ED201;
        }


        /// <summary>
        /// Writes attributes in the order EDNo, EDDate, EDAuthor, EDReceiver, CtrlCode, CtrlTime;
        /// only EDReceiver is skipped when null.
        /// </summary>
        protected override void writeAttributes(BaseEDSerializer sr)
        {
            //EDNo
            sr.Writer.WriteAttributeString("EDNo", this.EDNo);
            //EDDate
            sr.Writer.WriteAttributeString("EDDate", this.EDDate);
            //EDAuthor
            sr.Writer.WriteAttributeString("EDAuthor", this.EDAuthor);
            //EDReceiver
            if (this.EDReceiver != null)
                sr.Writer.WriteAttributeString("EDReceiver", this.EDReceiver);
            //CtrlCode
            sr.Writer.WriteAttributeString("CtrlCode", this.CtrlCode);
            //CtrlTime
            sr.Writer.WriteAttributeString("CtrlTime",this.CtrlTime);
            
        }

        /// <summary>
        /// Annotation is written even when null, as it is required and comes first in the content
        /// model.
        /// </summary>
        protected override void writeElements(BaseEDSerializer sr)
        {
            //  Annotation
            sr.Writer.WriteElementString("ed", "Annotation", null, this.Annotation);
            // Each optional element below is written only when set, keeping the order
            // ErrorDiagnostic, MsgID, EDRefID.
            if (this.ErrorDiagnostic != null)
                sr.Writer.WriteElementString("ed", "ErrorDiagnostic", null, this.ErrorDiagnostic);
            if (this.MsgID != null)
                sr.Writer.WriteElementString("ed", "MsgID", null, this.MsgID);
            if (this.EDRefID != null)
                this.EDRefID.Save(sr);
        }

        /// <summary>
        /// Rejects an element outside the namespace bound to "ed", putting the type name in the
        /// exception.
        /// </summary>
        protected override void readAttributes(BaseEDSerializer sr)
        {
            if (sr.Reader.NamespaceURI != sr.NSMan.LookupNamespace("ed"))
                throw new Serialization.ESerializerException(this.edType.ToString());

            //EDNo - required
            this.EDNo = sr.Reader.GetAttribute("EDNo");
            //EDDate - required
            this.EDDate = sr.Reader.GetAttribute("EDDate");
            //EDAuthor
            this.EDAuthor = sr.Reader.GetAttribute("EDAuthor");
            // GetAttribute returns null for a missing attribute, so an absent EDReceiver stays
            // null and is then skipped on write.
            this.EDReceiver = sr.Reader.GetAttribute("EDReceiver");
            //CtrlCode - required
            this.CtrlCode = sr.Reader.GetAttribute("CtrlCode");
            //CtrlTime - required
            this.CtrlTime = sr.Reader.GetAttribute("CtrlTime");
          
        }

        /// <summary>
        /// Handles the current child element; a name matching none of the branches leaves every
        /// field unchanged.
        /// </summary>
        protected override void readElement(BaseEDSerializer sr)
        {
            if (sr.Reader.LocalName == "Annotation" && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
                this.Annotation = sr.Reader.ReadString();
            else if (sr.Reader.LocalName == "ErrorDiagnostic" && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
                this.ErrorDiagnostic = sr.Reader.ReadString();
            else if (sr.Reader.LocalName == "MsgID" && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
                this.MsgID = sr.Reader.ReadString();
            else if (sr.Reader.LocalName == "EDRefID" && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
            {
                // A fresh EDRefID is created for each occurrence, replacing any earlier reference,
                // and reads itself from the reader's current position.
                this.EDRefID = new EDRefID();
                this.EDRefID.Load(sr);
            }
        }
        #endregion
    }
}
