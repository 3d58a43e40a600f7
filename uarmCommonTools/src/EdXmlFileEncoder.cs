/*
 * Encodes a packed file into a new file with ObvezaSign and returns that file tagged with the OID
 * used.
 */
using obveza.Sign;

namespace uarm.Common.Tools {
    /// <summary>
    /// Encrypts packed files to a fixed OID through ObvezaSign.
    /// </summary>
    public class EdXmlFileEncoder {
        public string Oid { get; protected set; }

        public EdXmlFileEncoder(string oid) { Oid = oid; }

        public virtual EncodedEdXmlFile encode(PackedEdXmlFile packed_file, string encoded_file_name) {
            encode(packed_file, encoded_file_name, Oid);
            // Oid is read after the call, so it reflects whatever oid the overload stored,
            // including from an override.
            return new EncodedEdXmlFile(encoded_file_name, Oid);
        }

        protected virtual void encode(PackedEdXmlFile packed_file, string encoded_file_name, string oid) {
            // Every call records its oid, so Oid always holds the last one encoded to.
            Oid = oid;
            ObvezaSign.Sign.Encode(packed_file.Filename, encoded_file_name, oid);
        }
    }
}
