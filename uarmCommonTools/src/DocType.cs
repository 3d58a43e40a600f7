using obveza.Ufebs;
using obveza.Ufebs.Enums;

namespace uarm.Common.Tools {
	public class DocType : BaseDocType {
		/// <summary>
		/// Relies on the numeric order of the DocTypes enum: SoapEnvelope (3001) and up count as
		/// SOAP, and TckSnd to TckAcp (3002 to 3004) as tickets.
		/// </summary>
		public static bool IsSOAP(DocTypes docType) { return docType >= DocTypes.SoapEnvelope; }
		public static bool IsTicket(DocTypes docType) { return (docType >= DocTypes.TckSnd) && (docType <= DocTypes.TckAcp); }
	}
}
