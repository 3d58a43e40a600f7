/*
 * Names the kinds of message info as uint values: Undefined (zero), Signed or Encrypted.
 */
namespace obveza.Vcpia2
{
	public enum CmsMsgInfoType : uint
	{
		Undefined,
		Signed,
		Encrypted
	}
}
