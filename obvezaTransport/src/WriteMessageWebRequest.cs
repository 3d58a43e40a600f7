/*
 * Builds a POST whose content type is "application/" plus the lowercased message format and whose
 * body is the message bytes.
 */
using System;
using System.Text;

namespace obveza.Transport
{
	public sealed class WriteMessageWebRequest : AWebRequest
	{
		public WriteMessageWebRequest(AWebRequestMaker web_request_maker, Uri uri, AOutcomingMessage item)
			: base(web_request_maker, uri)
		{
			Request.HttpRequest.Method = "POST";
			Request.HttpRequest.ContentType = "application/" + item.Format.ToLower();
			// Info messages also carry the file name as Base64 of its UTF-8 bytes, the recipient
			// and the priority, plus an acknowledgement request header when asked.
			if (item is InfoToSvkMessage info)
			{
				Request.HttpRequest.Headers.Add("LegacyTransport-FileName", Convert.ToBase64String(Encoding.UTF8.GetBytes(info.Filename)));
				Request.HttpRequest.Headers.Add("To", info.AddrTo);
				Request.HttpRequest.Headers.Add("Priority", info.Priority);
				if (info.AckRequest)
				{
					Request.HttpRequest.Headers.Add("Ack-Request", "true");
				}
			}
			using (var stream = Request.GetRequestStream())
			{
				// A missing or empty body throws SvkTransportException with the message id, and
				// the using block disposes of the opened stream.
				if (item.Data == null || item.Data.Length == 0)
				{
					throw new SvkTransportException(string.Format(Properties.Resources.trnsEmptyMessageException, item.Id));
				}
				stream.Write(item.Data, 0, item.Data.Length);
			}
		}
	}
}
