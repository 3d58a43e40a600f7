/*
 * Temp file whose contents the given enveloper writes as its ED XML.
 */
using RZN.PACKAGE;

namespace uarm.Common.Tools {
	public class EdXmlFile : TempFile {
        public EdXmlFile(string xmldocument_filename) : base(xmldocument_filename) { }

        public void makeFrom(EdXmlEnveloper document) { document.writeToXml(Filename); }
    }
}
