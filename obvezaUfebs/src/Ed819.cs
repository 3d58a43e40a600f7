/*
 * Maps an ED819 message, which carries optional free text, to and from XML through a
 * BaseEDSerializer. Writing emits the header attributes and then FreeText if it is set. Reading
 * checks the element's namespace, copies the attributes, and takes FreeText from a matching child.
 */
using obveza.Ufebs.Enums;
using obveza.Ufebs.Serialization;

namespace obveza.Ufebs
{
    /// <summary>
    /// Adds a single optional text body to the header fields inherited from Esid.
    /// </summary>
    public class ED819 : Esid
    {
/*
<!ELEMENT ED819 (FreeText?)>

<!ATTLIST ED819 EDNo CDATA #REQUIRED EDDate CDATA #REQUIRED EDAuthor CDATA #REQUIRED EDReceiver CDATA #IMPLIED >

*/

        //электронное сообщение
        public string FreeText { get; set; }

       
        #region Serialization override
        public ED819()
        {
            // Tags the object as ED819 for the serializer and for exception messages.
            edType = DocTypes.ED819;
        }


        /// <summary>
        /// EDNo, EDDate and EDAuthor are always written; EDReceiver is written only when it is not
        /// null.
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
           
        }

        /// <summary>
        /// With FreeText null the element is written with no children, which the content model
        /// allows.
        /// </summary>
        protected override void writeElements(BaseEDSerializer sr)
        {
            //  FreeText
            if (this.FreeText != null)
                sr.Writer.WriteElementString("ed", "FreeText", null, this.FreeText);
            
        }

        protected override void readAttributes(BaseEDSerializer sr)
        {
            // Only the element's own namespace is checked here; a mismatch throws with the type
            // name.
            if (sr.Reader.NamespaceURI != sr.NSMan.LookupNamespace("ed"))
                throw new Serialization.ESerializerException(this.edType.ToString());

            //EDNo - required
            this.EDNo = sr.Reader.GetAttribute("EDNo");
            //EDDate - required
            this.EDDate = sr.Reader.GetAttribute("EDDate");
            //EDAuthor - required
            this.EDAuthor = sr.Reader.GetAttribute("EDAuthor");
            // A missing EDReceiver attribute reads as null.
            this.EDReceiver = sr.Reader.GetAttribute("EDReceiver"); 
        }

        protected override void readElement(BaseEDSerializer sr)
        {
            // Matches on the local name alone, so a FreeText child is read whatever namespace it
            // carries; other children are ignored.
            if (sr.Reader.LocalName == "FreeText")
                this.FreeText = sr.Reader.ReadString();
        }
        #endregion
    }
}
