/*
 * Picks a network authentication method from the configured protocol and runs it: Plain uses
 * PlainAuthentification with the shared exception handler, HTTP uses WebAuthentification, and any
 * other value does nothing.
 */
namespace obveza.Transport
{
    public static class NetAuth
    {
        /// <summary>
        /// Static, so it is shared by all calls; when it is null, PlainAuthentification logs
        /// listener failures itself.
        /// </summary>
        public static PlainAuthentification.LoginExceptionsPerformer TelnetLoginExceptionsPerformer { get; set; }

        public static void Authenticate(NetworkAuthenticationConfig authentication_parameters)
        {
            NetworkAuthentification networkAuth = null;

            switch (authentication_parameters.AuthProtocol)
            {
                case AuthProtocol.Plain:
                    networkAuth = new PlainAuthentification(authentication_parameters, TelnetLoginExceptionsPerformer);
                    break;

                case AuthProtocol.HTTP:
                    networkAuth = new WebAuthentification(authentication_parameters);
                    break;
            }

            if (networkAuth != null)
                networkAuth.Authentificate();
        }
    }
}
