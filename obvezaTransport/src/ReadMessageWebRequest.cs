/*
 * Download request that uses the base request unchanged, as the maker builds it.
 */
using System;

namespace obveza.Transport
{
	public sealed class ReadMessageWebRequest : AWebRequest
	{
		public ReadMessageWebRequest(AWebRequestMaker web_request_maker, Uri uri)
			: base(web_request_maker, uri)
		{
		}
	}
}
