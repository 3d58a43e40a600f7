/*
 * Shared base for the HTTP reader and writer. It builds the Digest credential, the base URI and
 * the request maker, and runs request callbacks with failover across a host reserve list. The path
 * part of the configured address stays fixed while the host is swapped, and each host change
 * rebuilds BaseUri and replaces the maker's credentials. doReconnectableRequest repeats a callback
 * until it succeeds, until no further switch is made, or until the number of attempts reaches the
 * list length. Between tries it moves to the next host, to a 301 Location target, or back to the
 * main host.
 */
using obveza.Logs;
using obveza.Transport.SvkMqInteraction;
using System;
using System.Net;
using System.Net.Configuration;

namespace obveza.Transport
{
	public abstract class SvkHttpTransport
	{
		private static readonly string Schema = "http://";
		private static readonly int SchemaLength = Schema.Length;

		protected string BaseUriPage;
		protected readonly AWebRequestMaker WebRequestMaker;
		protected readonly NetworkCredential AppAuthentificationCredential;

		public Uri BaseUri { get; protected set; }
		public HttpUrlReserveList HostReserveList { get; private set; }
		public string UriSource
		{
			get
			{
				return BaseUri.ToString();
			}
		}

		protected SvkHttpTransport(string pUri, SvkConfig svk_config, HttpUrlReserveList host_reserve_list)
		{
			if (!string.IsNullOrEmpty(svk_config.AppUser))
			{
				var index = svk_config.AppUser.IndexOf("\\");
				var login = index >= 0 ? svk_config.AppUser.Substring(index + 1) : svk_config.AppUser;
				AppAuthentificationCredential = new NetworkCredential(login, svk_config.DecodedAppPsw);
				AppAuthentificationCredential.Domain = index >= 0 ? svk_config.AppUser.Substring(0, index) : "";
			}
			else
			{
				AppAuthentificationCredential = CredentialCache.DefaultNetworkCredentials;
			}

			var httpParameters = new HttpParameters(pUri);

			var address = httpParameters.Address;
			var hostEnd = address.IndexOf('/', SchemaLength);
			BaseUriPage = hostEnd > 0 ? address.Substring(hostEnd) : "";

			HostReserveList = host_reserve_list;
			if (HostReserveList != null)
			{
				// With a reserve list, the host comes from the list and the configured host is not
				// used; the handler keeps BaseUri in step with later switches.
				HostReserveList.HostChangedEvent += host => changeBaseUri(host);
				BaseUri = new Uri(Schema + HostReserveList.GetCurrentHost() + BaseUriPage);
			}
			else
			{
				BaseUri = new Uri(address);
			}

			var host_credential = new CredentialCache();
			// The credential is registered for this exact BaseUri, which is why changeBaseUri
			// registers it again for a new host.
			host_credential.Add(BaseUri, "Digest", AppAuthentificationCredential);
			WebRequestMaker = new WebRequestMaker(svk_config, host_credential);
			
			var httpWebRequestElement = new HttpWebRequestElement();
			httpWebRequestElement.UseUnsafeHeaderParsing = true;
		}

		protected void changeBaseUri(string newHost)
		{
			BaseUri = new Uri(Schema + newHost + BaseUriPage);

			var host_credential = new CredentialCache();
			host_credential.Add(BaseUri, "Digest", AppAuthentificationCredential);
			WebRequestMaker.replaceCredentials(host_credential);
		}

		protected void doReconnectableRequest(string methodName, WebRequestLogic requestLogic)
		{
			var attempts = 0;
			do
			{
				attempts++;
			} while (!doAttemptToRequest(methodName, requestLogic, attempts) && (HostReserveList != null && attempts < HostReserveList.Length));
		}

		private bool doAttemptToRequest(string methodName, WebRequestLogic requestLogic, int attempts)
		{
			try
			{
				if (requestLogic() == true)
				{
					return true;
				}
				// When the callback fails and there are fewer than two hosts, or no switch is
				// made, returning true ends the loop. The failure then shows only in the
				// callback's own result.
				if (HostReserveList == null || HostReserveList.Length < 2 || !connectToReserve(null, attempts))
				{
					return true;
				}
			}
			catch (WebException error) when (HostReserveList != null && HostReserveList.Length >= 2)
			{
				ObvezaLog.Print(LogMsgTypes.err, methodName, error.Message);
				ObvezaLog.Print(LogMsgTypes.trace, methodName, error.ToString());
				ObvezaLog.Print(LogMsgTypes.trace, methodName, Enum.GetName(typeof(WebExceptionStatus), error.Status));
				if (error.Status == WebExceptionStatus.ProtocolError)
				{
					var response = error.Response as HttpWebResponse;
					// A 401 Unauthorized is rethrown without trying another host.
					if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
					{
						throw;
					}
				}
				// When no switch is possible, the original exception is rethrown with its stack
				// trace.
				if (!connectToReserve(error, attempts))
				{
					throw;
				}
			}
			return false;
		}

		private bool connectToReserve(WebException error, int attempts)
		{
			// On the last attempt the list is set back to the main host and false is returned,
			// which ends the loop; e.g. with three hosts, the third failure returns to the main
			// host.
			if (attempts == HostReserveList.Length)
			{
				var newHost = HostReserveList.ChooseMainHost();
				ObvezaLog.PrintArgs(LogMsgTypes.err, "reconnect", Properties.Resources.trnsRedirectedToMainHostAfterAttemptsOuts, newHost);
				return false;
			}
			// A 301 response whose Location names a known host takes priority over the next host
			// in order.
			if (error != null && redirectBy(error.Response as HttpWebResponse))
			{
				return true;
			}
			var oldHost = HostReserveList.GetCurrentHost();
			var newHst = HostReserveList.ChooseNextHost();
			ObvezaLog.PrintArgs(LogMsgTypes.err, "reconnect", Properties.Resources.trnsRedirectedAfterConnectionFailed, newHst, oldHost);
			return true;
		}

		private bool redirectBy(HttpWebResponse response)
		{
			if (response == null || response.StatusCode != HttpStatusCode.MovedPermanently)
			{
				return false;
			}
			// The Location value is compared with the list entries as written, so it matches only
			// when it is spelled exactly like a configured entry.
			var newUrl = response.Headers["Location"];
			if (string.IsNullOrEmpty(newUrl))
			{
				return false;
			}
			if (HostReserveList.ChooseHost(newUrl))
			{
				ObvezaLog.PrintArgs(LogMsgTypes.err, "redirect", Properties.Resources.trnsRedirectedAfterHTTP301, newUrl);
				return true;
			}
			return false;
		}

		protected delegate bool WebRequestLogic();
	}

}
