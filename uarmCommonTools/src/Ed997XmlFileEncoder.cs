/*
 * Encoder that also stores a second OID beside the one it encodes to.
 */
namespace uarm.Common.Tools {
    public class Ed997XmlFileEncoder : EdXmlFileEncoder {
        public string CosOid { get; protected set; }

        public Ed997XmlFileEncoder(string coi_oid, string cos_oid) : base(coi_oid) { CosOid = cos_oid; }
    }
}
