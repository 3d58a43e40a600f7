/*
 * Adapter that exposes the status, headers, content length and body stream of an HttpWebResponse
 * through ASvkHttpResponse.
 */
using System.Net;

namespace obveza.Transport
{
	public class SvkHttpResponse : ASvkHttpResponse
	{
		public override HttpWebResponse HttpResponse { get; protected set; }

		public override HttpStatusCode StatusCode
		{
			get
			{
				return HttpResponse.StatusCode;
			}
		}

		public override WebHeaderCollection Headers
		{
			get
			{
				return HttpResponse.Headers;
			}
		}

		public override long ContentLength
		{
			get
			{
				return HttpResponse.ContentLength;
			}
		}

		public SvkHttpResponse(WebResponse response)
		{
			// The cast throws InvalidCastException for a WebResponse that is not HTTP, so only
			// HTTP responses can be wrapped.
			HttpResponse = (HttpWebResponse)response;
		}
		public override System.IO.Stream getResponseStream()
		{
			return HttpResponse.GetResponseStream();
		}
	}
}
