using obveza.Ufebs;
using obveza.Ufebs.Enums;

namespace uarm.Common.Tools {
	public class DocType : BaseDocType {
		/// <summary>
		/// Relies on the numeric values of the DocTypes enum: codes 3001 and up count as SOAP, and
		/// 3002 to 3004 as tickets.
		/// </summary>
		public static bool IsSOAP(DocTypes docType) { return (int)docType >= 3001; }
		public static bool IsTicket(DocTypes docType) { return ((int)docType >= 3002) && ((int)docType <= 3004); }
	}
}
