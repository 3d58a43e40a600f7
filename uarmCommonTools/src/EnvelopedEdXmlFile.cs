/*
 * Temp file holding a SOAP envelope whose body is the encoded file's contents.
 */
using System.IO;
using obveza.Ufebs.Envelope;

namespace uarm.Common.Tools {
    public class EnvelopedEdXmlFile : TempFile {
        readonly SoapEnvelope Envelope;

        public EnvelopedEdXmlFile(SoapEnvelope envelope, string enveloped_file_name) : base(enveloped_file_name) { Envelope = envelope; }

        public void makeFrom(EncodedEdXmlFile encoded_file) {
            using (FileStream encodedStream = new FileStream(encoded_file.Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream envelopedStream = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.None)) {
                // DCBody receives the open stream itself, so it must stay open until Save has
                // written the envelope.
                Envelope.DCBody = encodedStream;
                Envelope.Save(envelopedStream);
            }
        }
    }
}
