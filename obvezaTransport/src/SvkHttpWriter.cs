/*
 * Sends one outgoing message as an HTTP POST to the current base URI, with failover handled by
 * doReconnectableRequest. Only 200 and 202 count as success. Other statuses are logged, and the
 * false result lets the transport try another host.
 */
using obveza.Logs;
using System;

namespace obveza.Transport
{
	public class SvkHttpWriter : SvkHttpTransport, ISvkWriter
	{
		public SvkHttpWriter(string pUri, SvkConfig svk_config, HttpUrlReserveList host_reserve_list = null)
			: base(pUri, svk_config, host_reserve_list)
		{
		}

		public bool write(AOutcomingMessage item, SvkSendResult result)
		{
			var startTime = DateTime.Now;
			var write_result = false;
			doReconnectableRequest("SvkHttpWriter.write", () =>
			{
				using (var response = createWriteMessageWebRequest(item).execute())
				{
					// Time and length are overwritten on each attempt, so they describe the last
					// one. ContentLength is -1 when the server sends no length.
					result.TimeOfOperation = DateTime.Now - startTime;
					result.Length = (int)response.ContentLength;

					if (response.StatusCode == System.Net.HttpStatusCode.OK ||
					response.StatusCode == System.Net.HttpStatusCode.Accepted)
					{
						write_result = true;
					}
					else
					{
						ObvezaLog.Print(LogMsgTypes.error, "write", string.Format(Properties.Resources.trnsHTTPRequestError, response.StatusCode));
					}
					return write_result;
				}
			});
			return write_result;
		}

		/// <summary>
		/// It is virtual, so a subclass can build a different request for the same message.
		/// </summary>
		protected virtual WriteMessageWebRequest createWriteMessageWebRequest(AOutcomingMessage item)
		{
			return new WriteMessageWebRequest(WebRequestMaker, BaseUri, item);
		}
	}
}
