/*
 * Adapter over HttpWebRequest that wraps each response in SvkHttpResponse and exposes the request
 * body stream for writing.
 */
using System.IO;
using System.Net;

namespace obveza.Transport
{
	public class SvkHttpRequest : IHttpWebRequest
	{
		public HttpWebRequest HttpRequest { get; protected set; }

		public SvkHttpRequest(HttpWebRequest request)
		{
			HttpRequest = request;
		}

		public IHttpWebResponse GetResponse()
		{
			return new SvkHttpResponse(HttpRequest.GetResponse());
		}
		public Stream GetRequestStream()
		{
			return HttpRequest.GetRequestStream();
		}
	}
}
