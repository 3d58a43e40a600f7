/*
 * Wraps one HTTP request that the request maker builds for a URI, logs its creation at trace
 * level, and sends it when execute is called.
 */
using obveza.Logs;
using System;

namespace obveza.Transport
{
	public abstract class AWebRequest : IWebRequest
	{
		protected IHttpWebRequest Request;

		protected AWebRequest(AWebRequestMaker web_request_maker, Uri uri)
		{
			Request = web_request_maker.createRequest(uri);
			ObvezaLog.Print(LogMsgTypes.trace, "create request", uri.ToString());
		}

		public virtual IHttpWebResponse execute()
		{
			return Request.GetResponse();
		}
	}
}
