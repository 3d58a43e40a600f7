/*
 * Names the kinds of recipient info as uint values, with Undefined as the zero default.
 */
namespace obveza.Vcpia2
{
	public enum CmsRecipientInfoType : uint
	{
		Undefined,
		KeyTransport,
		KeyAgreement
	}
}
