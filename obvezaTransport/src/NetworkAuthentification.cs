/*
 * Base class for network authentication: it keeps the NetworkAuthenticationConfig passed at
 * construction for subclasses, which must implement Authentificate.
 */
using obveza.Transport.NetAuthentication;

namespace obveza.Transport
{
    public abstract class NetworkAuthentification {
        protected NetworkAuthenticationConfig _networkAuthenticationConfig;

        protected NetworkAuthentification(NetworkAuthenticationConfig authentication_parameters) {
            _networkAuthenticationConfig = authentication_parameters;
        }

        public abstract void Authentificate();
    }
}
