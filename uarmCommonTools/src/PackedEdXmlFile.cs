/*
 * Temp file holding the XML file packed by Packman under this file's name.
 */
using RZN.PACKAGE;

namespace uarm.Common.Tools {
	public class PackedEdXmlFile : TempFile {
        public PackedEdXmlFile(string packed_file_name) : base(packed_file_name) { }

        public void makeFrom(EdXmlFile xml_document_file) { Packman.PackFile(xml_document_file.Filename, Filename); }
    }
}
