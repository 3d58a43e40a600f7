/*
 * Names certificate identifier kinds as uint values, with Undefined as the zero default.
 */
namespace obveza.Vcpia2
{
	public enum CmsCertIdType : uint
	{
		Undefined,
		Issn,
		Skid
	}
}
