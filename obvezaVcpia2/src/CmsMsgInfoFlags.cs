/*
 * Bit flags for message info; NoFlag is zero and the values combine bitwise.
 */
using System;

namespace obveza.Vcpia2
{
	[Flags()]
	public enum CmsMsgInfoFlags : uint
	{
		NoFlag = 0,
		Ndef   = 1,
		Detach = 2,
	}
}
