/*
 * Checks HTTP access to the configured URL. The first request goes out with an empty credential
 * cache, and a 200 response means no login is needed. A 401 challenge instead leads to registering
 * the configured user for the scheme the server names, and the request is repeated with those
 * credentials. Failures surface as NetworkAuthentificationException, except a WebException from
 * the repeated request, which propagates unchanged.
 */
using System;
using System.Net;
using obveza.Logs;
using obveza.Transport.NetAuthentication;
using c = obveza.Transport.Properties.Resources;

namespace obveza.Transport
{
    /// <summary>
    /// Реализует аутентификацию по протоколу HTTP
    /// </summary>
    public class WebAuthentification : NetworkAuthentification
    {
        public WebAuthentification(NetworkAuthenticationConfig authentication_parameters) : base(authentication_parameters) { }

        /// <summary>
        /// Аутентификация
        /// </summary>
        public override void Authentificate()
        {
            Uri uri = new Uri(_networkAuthenticationConfig.NetURL);
            CredentialCache credentials = new CredentialCache();
            HttpWebResponse response = null;

            try
            {
                // A 4xx or 5xx status makes GetResponse throw a WebException, which sends control
                // to the catch block below.
                response = tryAuthorization_WithEmptyCredentials(uri, credentials);                
            }
            catch (WebException we)
            {
                if (response != null)
                    response.Close();

                // Only a 401 response continues; no response (e.g. a timeout or DNS failure) or
                // any other status throws with the URI and the error message.
                response = getUnauthorizedResponse(we, uri);

                // Takes the scheme from the challenge, e.g. "Negotiate" from "Negotiate, NTLM"... only
                // the first word, so "Basic realm=x" gives "Basic".
                string AuthenticType = defineAuthentificationType(response, uri);
                NetworkCredential credential = makeCredential(_networkAuthenticationConfig.NetUser, _networkAuthenticationConfig.DecodedNetPsw);
                replaceCredential(credentials, credential, uri, AuthenticType);

                tryAuthorization_WithLoginCredentials(uri, credentials);
            }
            finally
            {
                // Closes the first response, whether it was the 200 success or the 401 challenge.
                if (response != null)
                    response.Close();
            }
        }

        private HttpWebResponse tryAuthorization_WithEmptyCredentials(Uri uri, CredentialCache credentials)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Credentials = credentials;
            request.Timeout = _networkAuthenticationConfig.AuthTimeout * 1000;

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ObvezaLog.Print(LogMsgTypes.Info, "NetAuth", c.trnsLogHTTPAuthNotNeeded);
            }
            else
            {
                // Raised for a non-OK status that did not throw; it is not a WebException, so it
                // bypasses the catch and leaves Authentificate.
                throw new NetAuthentication.NetworkAuthentificationException(response.StatusCode.ToString() + " " + response.StatusDescription);
            }

            return response;
        }

        private HttpWebResponse getUnauthorizedResponse(WebException e, Uri uri)
        {
            var response = (HttpWebResponse)e.Response;

            // e.Response is null when the failure happened before any HTTP reply arrived.
            if (response == null || response.StatusCode != HttpStatusCode.Unauthorized)
            {
                throw new NetAuthentication.NetworkAuthentificationException(string.Format(c.trnsUriConnectionErrorException, uri, e.Message));
            }

            return response;
        }

        private string defineAuthentificationType(HttpWebResponse response, Uri uri)
        {
            string AuthenticType = response.GetResponseHeader("WWW-Authenticate");

            // Falls back to Proxy-Authenticate when WWW-Authenticate is missing or empty; if both
            // are missing or empty, it throws with the URI.
            if (AuthenticType == null || AuthenticType.Length == 0)
            {
                AuthenticType = response.GetResponseHeader("Proxy-Authenticate");
            }

            if (AuthenticType == null || AuthenticType.Length == 0)
            {
                throw new NetAuthentication.NetworkAuthentificationException(string.Format(c.trnsAuthFailedException, uri));
            }

            int space = AuthenticType.IndexOfAny(new[] { ' ', ',' });
            return space >= 0 ? AuthenticType.Substring(0, space) : AuthenticType;
        }

        private NetworkCredential makeCredential(string login, string password)
        {
            if (string.IsNullOrEmpty(login))
            {
                throw new NetAuthentication.NetworkAuthentificationException(c.trnsUnknownUserException);
            }

            int slash = login.IndexOf("\\");
            return new NetworkCredential(slash >= 0 ? login.Substring(slash + 1) : login, password) { Domain = slash >= 0 ? login.Substring(0, slash) : "" };
        }

        private void replaceCredential(CredentialCache credentials, NetworkCredential credential, Uri uri, string AuthenticType)
        {
            // CredentialCache.Add throws on a duplicate URI and scheme pair, so any existing entry
            // is removed first.
            if (credentials.GetCredential(uri, AuthenticType) != null)
            {
                credentials.Remove(uri, AuthenticType);
            }

            credentials.Add(uri, AuthenticType, credential);
        }

        private void tryAuthorization_WithLoginCredentials(Uri uri, CredentialCache credentials)
        {
            HttpWebResponse response = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.ProtocolVersion = HttpVersion.Version11;
                request.Timeout = _networkAuthenticationConfig.AuthTimeout * 1000;
                request.Credentials = credentials;

                // A rejected login such as another 401 throws a WebException here and propagates;
                // a non-OK status that does not throw becomes NetworkAuthentificationException
                // with the status description.
                response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new NetAuthentication.NetworkAuthentificationException(response.StatusDescription);
                }
                ObvezaLog.Print(LogMsgTypes.Info, "NetAuth", c.trnsLogHTTPAuthSuccess);
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
        }
    }
}
