/*
 * Builds an ED997 event message. The constructor fills DocInfo with a time-based number, today's
 * date and the client's Uis as author, and writeToXml writes one element carrying those
 * attributes. The base makeEnvelopeFile then packs, encrypts and envelopes it. Encryption goes
 * through Ed997XmlFileEncoder with the two fixed OIDs, and createMsgInfo replaces the recipient
 * with one of two fixed addresses.
 */
using System;
using System.Text;
using System.Windows.Forms;
using obveza.Logs;
using obveza.Sign;
using obveza.Ufebs.Envelope;
using obveza.Transport;
using RZN.PACKAGE;
using uarm.Cfg;
using System.Xml;

namespace uarm.Common.Tools {
    public class Ed997Enveloper : EdXmlEnveloper {
        public const string CoiOid = "1.3.6.1.4.1.3670.5.10.8";
        public const string CosOid = "1.3.6.1.4.1.3670.5.10.28";

        readonly EventCode EventCodeValue;
        
        /// <summary>
        /// A recipient equal to one of the listed uic addresses is sent to the first of them; any
        /// other, including null, gets the other fixed address, since Array.Find returns null when
        /// nothing matches.
        /// </summary>
        private static string makeAddrTo(string to) {
            string[] FKSes = new string[] { 
				"uic:458300199900",
                "uic:450100200070",
                "uic:451111111100"
                        };
            if (Array.Find(FKSes, element => element == to) != null)
                return "uic:458300199900";
            else
                return "uic:458300199911";
        }

        public enum EventCode {
            CodeOK = 0,
            ErrPO = 1,
            ErrCfg = 2,
            ErrLog = 3,
            ErrUZP = 4,
            Success = CodeOK, BadSoftware = ErrPO, BadConfig = ErrCfg, BadPvo = ErrLog, BadUserDefinitions = ErrUZP
        }

        public Ed997Enveloper(EventCode event_code) : base(new Ed997XmlFileEncoder(CoiOid, CosOid)) {
            DocInfo = new DocInfo();

            // "999" followed by hours, minutes and seconds, e.g. 14:05:09 gives 999140509.
            DocInfo.EDNo = DateTime.Now.ToString("999HHmmss");
            DocInfo.EDDate = DateTime.Now.ToString("yyyy-MM-dd");
            DocInfo.EDAuthor = UarmCfg.ClientInfo.Uis;

            EventCodeValue = event_code;
        }

        public override void writeToXml(string filename) {
            // создаем xml файл с сообщением
            using (XmlTextWriter xw = new XmlTextWriter(filename, Encoding.GetEncoding(1251)))
            {

                xw.Formatting = Formatting.Indented;
                xw.IndentChar = ' ';
                xw.Indentation = 2;

                xw.WriteStartDocument();

                xw.WriteStartElement(getEDType(), "urn:cbr-ru:ed:v2.0");

                xw.WriteAttributeString("EDNo", DocInfo.EDNo);
                xw.WriteAttributeString("EDDate", DocInfo.EDDate);
                xw.WriteAttributeString("EDAuthor", DocInfo.EDAuthor);
                xw.WriteAttributeString("EDReceiver", "1000000000");
                xw.WriteAttributeString("SoftwareCode", "01");
                xw.WriteAttributeString("SoftwareVersion", getApplicationProductVersion());
                // Prefixes a zero to the numeric code, e.g. ErrCfg gives "02".
                xw.WriteAttributeString("EventCode", "0" + (int)EventCodeValue);
                // The event time is UTC, while EDNo and EDDate use local time.
                xw.WriteAttributeString("EventTime", DateTime.Now.ToUniversalTime().ToString("HH:mm:ss"));

                xw.WriteEndElement();

                xw.WriteEndDocument();
            }
        }

        /// <summary>
        /// Overridable source of the SoftwareVersion attribute.
        /// </summary>
        protected virtual string getApplicationProductVersion() {
            return Application.ProductVersion;
        }

        public override MessageInfo13 createMsgInfo(string strFileName, EnvelopeConfig envelope_parameters) {
            MessageInfo13 msg_info = base.createMsgInfo(strFileName, envelope_parameters);
            // Replaces the single-entry To list built by the base with the mapped address.
            msg_info.To = msg_info.To_fromString(makeAddrTo(envelope_parameters.To));
            return msg_info;
        }

        public override string getFilename() { return getEDType() + "_" + DateTime.Now.ToString("ddHHmmss"); }

        public override string getEDType() { return "ED997"; }
    }
}
