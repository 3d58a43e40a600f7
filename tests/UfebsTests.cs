/*
 * Exercises the UFEBS library with in-memory input only. One test saves a SOAP envelope and reads
 * it back, and another checks that saving is refused without MessageInfo13. A third maps root
 * element names to DocTypes and back to names and descriptions. The last classifies XML text by
 * its root element or, for a SOAP envelope, by the acknowledgement kind in its header.
 */
using System.IO;
using System.Text;
using obveza.Ufebs;
using obveza.Ufebs.Enums;
using obveza.Ufebs.Envelope;
using Xunit;

namespace galvafen.Tests
{
    public class UfebsTests
    {
        [Fact]
        public void EnvelopeSavedByTheGateReadsBackWithItsHeaderAndBody()
        {
            var mi = new MessageInfo13 { From = "uic:4525000000", MessageID = "M1", MessageType = "1", CreateTime = "2026-12-14T10:00:00Z" };
            mi.To_fromString("uic:4583001999");
            var di = new DocInfo13 { DocFormat = "1", DocType = "ED201", DocNo = "7", DocDate = "2026-12-14", DocAuthor = "4525000000" };
            byte[] body = Encoding.ASCII.GetBytes("packed and encrypted");
            var env = new SoapEnvelope { MessageInfo13 = mi, DocInfo13 = di, DCBody = new MemoryStream(body) };
            var ms = new MemoryStream();
            env.Save(ms);

            // Save leaves the stream at its end, so it is rewound before Read parses the same
            // bytes.
            ms.Position = 0;
            var back = new SoapEnvelope();
            back.Read(ms);
            Assert.Equal("uic:4525000000", back.MessageInfo13.From);
            Assert.Equal("M1", back.MessageInfo13.MessageID);
            Assert.Equal("ED201", back.DocInfo13.DocType);
            Assert.Equal("7", back.DocInfo13.DocNo);
            // The body bytes are expected in the saved output as their Base64 text, found by
            // decoding the whole stream as code page 1251.
            Assert.Contains(System.Convert.ToBase64String(body), Encoding.GetEncoding(1251).GetString(ms.ToArray()));
        }

        [Fact]
        public void EnvelopeWithoutMessageInfoIsRefused()
        {
            // Only a body is set, so MessageInfo13 stays unset and Save is expected to throw
            // ObvezaUfebsException.
            var env = new SoapEnvelope { DCBody = new MemoryStream(new byte[1]) };
            Assert.Throws<ObvezaUfebsException>(() => env.Save(new MemoryStream()));
        }

        [Fact]
        public void DocumentTypeIsNamedByItsRootElement()
        {
            Assert.Equal(DocTypes.ED201, BaseDocType.GetElementType("ED201"));
            Assert.Equal(DocTypes.PacketEPD, BaseDocType.GetElementType("PacketEPD"));
            Assert.Equal(DocTypes.SoapEnvelope, BaseDocType.GetElementType("Envelope"));
            Assert.Equal(DocTypes.SigEnvelope, BaseDocType.GetElementType("SigEnvelope"));
            // An element that is not a document root maps to DocTypes.Unknown.
            Assert.Equal(DocTypes.Unknown, BaseDocType.GetElementType("Body"));
            Assert.Equal("ED201", BaseDocType.GetDocumentName(DocTypes.ED201));
            // DocTypes.Undefined still has a printable name, "Unknown".
            Assert.Equal("Unknown", BaseDocType.GetDocumentName(DocTypes.Undefined));
            Assert.NotEmpty(BaseDocType.GetDocumentDescription(DocTypes.ED201));
        }

        [Fact]
        public void FileTypeComesFromTheRootOrTheTicketKind()
        {
            Assert.Equal(DocTypes.ED201, BaseDocInquirer.GetType(new StringReader("<ED201 xmlns=\"urn:cbr-ru:ed:v2.0\"/>")));
            string ticket = "<env:Envelope xmlns:env=\"http://www.w3.org/2003/05/soap-envelope\"><env:Header><AcknowledgementInfo><AcknowledgementType>2</AcknowledgementType></AcknowledgementInfo></env:Header></env:Envelope>";
            // An envelope with AcknowledgementType 2 in its header is classified as TckRcv rather
            // than as a plain SoapEnvelope.
            Assert.Equal(DocTypes.TckRcv, BaseDocInquirer.GetType(new StringReader(ticket)));
        }
    }
}
