/*
 * A sealed, serializable exception that carries only a message. The private constructor lets the
 * runtime rebuild it from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;
using obveza.Transport.Properties;

namespace obveza.Transport.NetAuthentication {
    [Serializable]
    public sealed class NetworkAuthentificationException : Exception
    {
        public NetworkAuthentificationException(string message)
            : base(message)
        {
        }

        private NetworkAuthentificationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
