/*
 * Delete request that sends an empty Accept header instead of the one the maker set.
 */
using System;

namespace obveza.Transport
{
	public sealed class DeleteMessageWebRequest : AWebRequest
	{
		public DeleteMessageWebRequest(AWebRequestMaker web_request_maker, Uri uri)
			: base(web_request_maker, uri)
		{
			Request.HttpRequest.Accept = "";
		}
	}
}
