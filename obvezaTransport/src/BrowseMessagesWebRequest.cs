/*
 * Listing request that keeps the base request exactly as the maker builds it.
 */
using System;

namespace obveza.Transport
{
	public sealed class BrowseMessagesWebRequest : AWebRequest
	{
		public BrowseMessagesWebRequest(AWebRequestMaker web_request_maker, Uri uri)
			: base(web_request_maker, uri)
		{
		}
	}
}
