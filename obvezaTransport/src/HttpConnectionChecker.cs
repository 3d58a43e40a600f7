/*
 * Checks an HTTP gateway by sending one GET for a single list entry to the main host and then to
 * each reserve host in turn, writing every step to an alert window. CheckConnection builds the
 * request path once and swaps only the host for each attempt. tryConnect performs optional network
 * authentication, sends the request built by createRequest and hands web errors to
 * performWebException, which tells an authentication challenge apart from other failures. Output
 * goes to the supplied IAlert, or to the static Alert window when there is none.
 */
using obveza.Tools;
using obveza.Transport.Properties;
using System;
using System.Net;
using System.Threading;

namespace obveza.Transport
{

	/// <summary>
	/// Timeout is in seconds; createRequest converts it to milliseconds.
	/// </summary>
	public struct HttpCheckParameters
	{
		public string Host { get; set; }
		public string Url { get; set; }
		public string Login { get; set; }
		public string Domain { get; set; }
		public string Password { get; set; }
		public int Timeout { get; set; }
		public NetworkAuthenticationConfig NetworkAuthenticationConfig { get; set; }
	}

	public class HttpConnectionChecker
	{
		private const string HTTP_SCHEMA = "http://";

		private readonly HttpCheckParameters _connectionParameters;
		private readonly IAlert _alert;
		private CancellationToken _cancellationToken;

		public HttpConnectionChecker(HttpCheckParameters connectionParameters, IAlert alert = null)
		{
			_alert = alert;
			_connectionParameters = connectionParameters;
		}

		public void CheckConnection(string reservedHosts, CancellationToken cancellationToken)
		{
			_cancellationToken = cancellationToken;
			showAlertWindow(Resources.SvkHTTPConnCheckingCaption, "");
			var connectionUrl = _connectionParameters.Url + "?Method=List&Count=1";
			var url_without_host = connectionUrl.Substring(
				connectionUrl.IndexOf(_connectionParameters.Host) + _connectionParameters.Host.Length);
			HttpUrlReserveList httpUrlReserveList =
				new HttpUrlReserveList(_connectionParameters.Host, reservedHosts);
			// Makes Length attempts, reading the current host and then advancing the list each
			// time. Cancellation stops the loop before the next host.
			for (int i = 0; i < httpUrlReserveList.Length && !cancellationToken.IsCancellationRequested; i++)
			{
				string nextHost = httpUrlReserveList.GetCurrentHost();
				connectionUrl = HTTP_SCHEMA + nextHost + url_without_host;
				tryConnect(nextHost, connectionUrl);
				httpUrlReserveList.ChooseNextHost();
				addAlertText("\r\n\r\n");
			}

		}

		private void tryConnect(string connectionHost, string connectionUrl)
		{
			HttpWebResponse response = null;

			try
			{
				addAlertText(string.Format(Resources.SvkHTTPConnCheckingText, connectionHost));
				// This login form is only shown in the report; createRequest builds its own
				// credentials.
				string login = string.IsNullOrEmpty(_connectionParameters.Domain)
					? _connectionParameters.Login
					: _connectionParameters.Domain + @"\" + _connectionParameters.Login;

				var networkAuthenticationParameters = _connectionParameters.NetworkAuthenticationConfig;
				if (networkAuthenticationParameters != null && networkAuthenticationParameters.NetAuth)
				{
					addAlertText(Resources.svkAuthentication);
					addAlertText("\r\n");

					// Errors that NetAuth passes to this handler are written into the report
					// together with the action and the server name.
					NetAuth.TelnetLoginExceptionsPerformer = (
						error,
						action) => addAlertText(action + " - " + string.Format(
							Resources.SvkStatusConnectionFailed,
							networkAuthenticationParameters.NetServer,
							error.Message));

					NetAuth.Authenticate(networkAuthenticationParameters);
				}

				addAlertText(string.Format(Resources.SvkHTTPConnCheckingDetails, connectionUrl, login,
					_connectionParameters.Timeout));

				response = (HttpWebResponse)createRequest(connectionUrl).GetResponse();

				addAlertText("\r\nResponse.StatusCode = " + response.StatusCode.ToString());
				addAlertText(Resources.SvkStatusSuccess);
			}

			catch (WebException wex)
			{
				performWebException(wex, connectionHost);
			}
			catch (Exception e)
			{
				addAlertText(e.ToString());
			}
			finally
			{
				response?.Close();
			}
		}

		/// <summary>
		/// A missing response, or any status other than 401, is reported as a connection failure.
		/// On a 401 it reads WWW-Authenticate, then Proxy-Authenticate, and reports the first token
		/// as the required scheme. For example, "Negotiate, NTLM" splits on spaces and commas to
		/// "Negotiate".
		/// </summary>
		private void performWebException(WebException wex, string connectionHost)
		{
			HttpWebResponse response = null;

			response = (HttpWebResponse)wex.Response;
			if (response == null ||
					 response.StatusCode != HttpStatusCode.Unauthorized)
			{
				addAlertText(string.Format(Resources.SvkStatusConnectionFailed, connectionHost, wex.Message));
				return;
			}

			addAlertText(string.Format(Resources.SvkStatusQueryExecutionFailed, wex.Message));
			string auth = response.GetResponseHeader("WWW-Authenticate");
			if (string.IsNullOrEmpty(auth))
				auth = response.GetResponseHeader("Proxy-Authenticate");

			if (string.IsNullOrEmpty(auth))
			{
				addAlertText(string.Format(Resources.SvkStatusAuthFailed, connectionHost));
				return;
			}
			string method = auth.Split(" ,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0].Trim(" ".ToCharArray());
			addAlertText(string.Format(Resources.SvkStatusAuthRequired, connectionHost, method));
		}

		private HttpWebRequest createRequest(string connectionUrl)
		{
			Uri u = new Uri(connectionUrl);
			NetworkCredential httpCredentials = null;

			if (string.IsNullOrEmpty(_connectionParameters.Domain))
				httpCredentials =
					new NetworkCredential(_connectionParameters.Login, _connectionParameters.Password);
			else
				httpCredentials =
					new NetworkCredential(_connectionParameters.Login, _connectionParameters.Password,
						_connectionParameters.Domain);

			CredentialCache httpCredentialsCache = new CredentialCache();
			// Credentials are registered for Digest only, so they are offered only to that scheme.
			httpCredentialsCache.Add(u, "Digest", httpCredentials);

			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(u);
			request.Accept = "application/soap+xml";
			request.ProtocolVersion = HttpVersion.Version11;
			// With no proxy, the request goes straight to the host.
			request.Proxy = null;
			request.Timeout = _connectionParameters.Timeout * 1000;
			request.KeepAlive = true;
			request.UserAgent = "test connection";
			request.Method = "GET";
			request.Credentials = httpCredentialsCache;
			return request;
		}

		private void showAlertWindow(string caption, string message)
		{
			if (_alert == null) Alert.Show(caption, message);
			else _alert.ShowWindow(caption, message);
		}

		private void addAlertText(string message)
		{
			// Once cancellation is requested, text is dropped so a closing form gets no further
			// updates.
			if (_cancellationToken.IsCancellationRequested)
			{
				return;
			}
			if (_alert == null) Alert.AddText(message);
			else _alert.AddMessageText(message);
		}
	}
}
