/*
 * Base for building an outgoing ED file. makeEnvelopeFile takes a base name from the subclass,
 * writes the XML, packs it, encodes it through Encoder, and wraps the result in a SOAP envelope,
 * each stage as a file in the configured Tmp directory. Subclasses supply writeToXml, getFilename
 * and getEDType, and must set DocInfo first because createDocInfo13 reads it. Each stage is
 * virtual and can be replaced.
 */
using System;
using System.IO;
using obveza.Logs;
using obveza.Sign;
using obveza.Ufebs.Envelope;
using obveza.Transport;
using uarm.Cfg;
using RZN.PACKAGE;

namespace uarm.Common.Tools {
    public abstract class EdXmlEnveloper {
        protected EdXmlFileEncoder Encoder;

        public DocInfo DocInfo { get; protected set; }

        public virtual MessageInfo13 createMsgInfo(string strFileName, EnvelopeConfig envelope_parameters) {
            var msg_info = new MessageInfo13();
            msg_info.From = envelope_parameters.From;
            msg_info.To = new System.Collections.Generic.List<string>() { envelope_parameters.To };
            // Each message gets a fresh GUID as 32 hex digits without hyphens, after the "guid:"
            // prefix.
            msg_info.MessageID = "guid:" + Guid.NewGuid().ToString("N");
            msg_info.MessageType = "1";
            msg_info.Priority = "5";
            msg_info.LegacyTransportFileName = strFileName;
            // Creation time is UTC, with a literal Z suffix.
            msg_info.CreateTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            return msg_info;
        }

        public virtual DocInfo13 createDocInfo13() {
            var doc_info = new DocInfo13();
            doc_info.DocFormat = "1";
            doc_info.DocType = getEDType();
            doc_info.DocNo = DocInfo.EDNo;
            doc_info.DocDate = DocInfo.EDDate;
            doc_info.DocAuthor = DocInfo.EDAuthor;
            return doc_info;
        }

        protected EdXmlEnveloper(EdXmlFileEncoder encoder) {
            Encoder = encoder;
        }

        public abstract void writeToXml(string filename);

        protected virtual EdXmlFile makeXmlFile(string xml_file_name) {
            var xml_file = new EdXmlFile(xml_file_name);
            xml_file.makeFrom(this);
            return xml_file;
        }

        protected virtual PackedEdXmlFile pack(EdXmlFile xml_file, string packed_file_name) {
            var packed_file = new PackedEdXmlFile(packed_file_name);
            packed_file.makeFrom(xml_file);
            return packed_file;
        }

        protected virtual EncodedEdXmlFile encode(PackedEdXmlFile packed_file, string encoded_file_name) {
            return Encoder.encode(packed_file, encoded_file_name);
        }

        protected virtual EnvelopedEdXmlFile makeEnvelope(EncodedEdXmlFile encoded_file, EnvelopeConfig envelope_parameters, string envelope_file_name) {
            string LogCapt = "Формирование " + getEDType();
            SoapEnvelope envelope = new SoapEnvelope();
            // The message info carries only the envelope's file name, without its directory.
            envelope.MessageInfo13 = createMsgInfo(Path.GetFileName(envelope_file_name), envelope_parameters);
            envelope.DocInfo13 = createDocInfo13();
            var envelopedFile = new EnvelopedEdXmlFile(envelope, envelope_file_name);
            envelopedFile.makeFrom(encoded_file);

            ObvezaLog.Print(LogMsgTypes.Трассировка, LogCapt, "Сообщение помещено в служебный конверт");

            return envelopedFile;
        }

        public EnvelopedEdXmlFile makeEnvelopeFile(EnvelopeConfig envelope_parameters) {
            string LogCapt = "Формирование " + getEDType();
            // For ED997 the stem is like ED997_05140509, so all four stages share it, with .txt,
            // .pck, .enc and .dat endings.
            string base_filename = getFilename();
            // The XML, packed and encoded files are disposed when this method returns. The
            // returned envelope file is not, and the caller owns it.
            using(var xml_file = makeXmlFile(Path.Combine(UarmCfg.Directories.Common.Tmp, base_filename + ".txt")))
            using (var packed_file = pack(xml_file, Path.Combine(UarmCfg.Directories.Common.Tmp, base_filename + ".pck")))
            {
                ObvezaLog.Print(LogMsgTypes.Трассировка, LogCapt, "Сообщение запаковано");

                using (var encoded_file = encode(packed_file, Path.Combine(UarmCfg.Directories.Common.Tmp, base_filename + ".enc")))
                {
                    ObvezaLog.Print(LogMsgTypes.Трассировка, LogCapt, "Сообщение зашифровано на OID получателя: " + encoded_file.Oid);

                    // Built inside the using blocks, so the encoded file is still undisposed while
                    // the envelope reads it.
                    return makeEnvelope(encoded_file, envelope_parameters, Path.Combine(UarmCfg.Directories.Common.Tmp, base_filename + ".dat"));
                }
            }
        }

        public abstract string getFilename();

        public abstract string getEDType();
    }
}
