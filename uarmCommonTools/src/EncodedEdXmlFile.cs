/*
 * Temp file of encoded output, remembering the OID it was encoded to.
 */
namespace uarm.Common.Tools {
    public class EncodedEdXmlFile : TempFile {
        public string Oid { get; protected set; }

        public EncodedEdXmlFile(string encoded_file_name, string oid) : base(encoded_file_name) { Oid = oid; }
    }
}
