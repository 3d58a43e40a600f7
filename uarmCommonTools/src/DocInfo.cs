/*
 * Holds what DocInquirer reads from a document's root: its encoding, root element name, ED header
 * attributes, and a result text that is either "OK" or an error message.
 */
using System.Text;
using obveza.Ufebs;
using obveza.Ufebs.Envelope;
using obveza.Ufebs.Enums;

namespace uarm.Common.Tools {
	public class DocInfo : BaseDocInfo {
		public Encoding encoding { get; set; }
		public string docTypeName { get; set; }
		public string EDNo { get; set; }
		public string EDDate { get; set; }
		public string EDAuthor { get; set; }
		public string EDReceiver { get; set; }
		public string Sum { get; set; }
		public string SystemCode { get; set; }
		public string result { get; set; }
	}
}
