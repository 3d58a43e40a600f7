/*
 * Key usage bit flags, each a distinct power of two, combined with bitwise OR, e.g.
 * digitalSignature|keyEncipherment is 0x5.
 */
using System;

namespace obveza.Vcpia2
{
	[Flags]
	public enum KeyUsages : int
	{
		digitalSignature  = 0x00000001,
		nonRepudiation    = 0x00000002,
		keyEncipherment   = 0x00000004,
		dataEncipherment  = 0x00000008,
		keyAgreement      = 0x00000010,
		keyCertSign       = 0x00000020,
		crlSign           = 0x00000040,
		encipherOnly      = 0x00000080,
		decipherOnly      = 0x00000100,
		/// <summary>
		/// Zero means no bits are set, so HasFlag(none) is true for any value.
		/// </summary>
		none              = 0
	}
}
