/*
 * Builds AMQP message receivers and senders on top of two process-wide connection factories, one
 * plain and one for TLS. Each Create method builds a URI from the address, SSL flag and
 * credentials with UriHelpers.CreateUri and picks the factory by the SSL flag. It then wraps an
 * AmqpReader or AmqpWriter in the matching transport class, adding DIME unwrapping or wrapping
 * when asked. Both factories get the TCP and frame settings from CreateFactory. The TLS one also
 * gets certificate validation and the External SASL profile the first time it is requested.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Amqp;
using Amqp.Framing;
using Amqp.Sasl;
using obveza.Transport.Extensions;
using obveza.Transport.Helpers;

namespace obveza.Transport.Amqp
{
    public static class AmqpFactory
    {
        /// <summary>
        /// Both lazies use the same builder, and only the second is extended by InitSsl, so plain
        /// and TLS connections never share a factory instance.
        /// </summary>
        private static readonly Lazy<ConnectionFactory> _connectionFactoryLazy = new Lazy<ConnectionFactory>(CreateFactory);
        private static readonly Lazy<ConnectionFactory> _sslConnectionFactoryLazy = new Lazy<ConnectionFactory>(CreateFactory);

        /// <summary>
        /// 16 KiB send buffer, 10,000 ms TCP send timeout and 64 KiB maximum AMQP frame.
        /// </summary>
        private const int TCP_SEND_BUFFER_SIZE = 16 * 1024;
        private const int TCP_SEND_TIMEOUT = 10 * 1000;
        private const int AMQP_MAX_FRAME_SIZE = 64 * 1024;

        private static ConnectionFactory CreateFactory()
        {
            var connectionFactory = new ConnectionFactory();

            connectionFactory.TCP.NoDelay = true;
            connectionFactory.TCP.SendBufferSize = TCP_SEND_BUFFER_SIZE;
            connectionFactory.TCP.SendTimeout = TCP_SEND_TIMEOUT;
            connectionFactory.AMQP.MaxFrameSize = AMQP_MAX_FRAME_SIZE;
            
            return connectionFactory;
        }

        private static ConnectionFactory GetFactory(bool isSslEnabled)
        {
            if (!isSslEnabled)
            {
                return _connectionFactoryLazy.Value;
            }

            // On the first SSL request the value does not exist yet, so reading Value builds it
            // and InitSsl configures it. Later requests skip this and return the same configured
            // factory.
            if (!_sslConnectionFactoryLazy.IsValueCreated)
            {
                InitSsl(_sslConnectionFactoryLazy.Value);
            }

            return _sslConnectionFactoryLazy.Value;
        }

        private static void InitSsl(ConnectionFactory connectionFactory)
        {
            ConnectionFactory.SslSettings connectionFactorySsl = connectionFactory.SSL;

            connectionFactorySsl.RemoteCertificateValidationCallback += (sender, brokerCertificate, chain, errors) =>
            {
                // A missing certificate or a name mismatch is rejected outright. Any other policy
                // error is left to the chain check in X509Certificate2.Verify.
                if (brokerCertificate == null ||
                    (errors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
                {
                    return false;
                }

                var cert = new X509Certificate2(brokerCertificate);
                return cert.Verify();
            };

            connectionFactory.SASL.Profile = SaslProfile.External;
        }

        public static IMessageReceiver CreateMessageReceiver(string uri, bool isAmqpSslEnabled, bool useDime, string userName, string password)
        {
            Uri sourceUri = UriHelpers.CreateUri(uri, isAmqpSslEnabled, userName, password);
            // A null parser or preparer means the message bytes pass through unchanged.
            Action<SourceItem> messageParser = useDime ? (Action<SourceItem>) DimeExtensions.UnwrapBytes : null;
            IConnectionFactory connectionFactory = GetFactory(isAmqpSslEnabled);
            return new AmqpReceiver(uri, new AmqpReader(sourceUri, connectionFactory), messageParser);
        }

        public static IMessageSender CreateMessageSender(string uri, bool isAmqpSslEnabled, bool useDime, string userName, string password)
        {
            Uri sourceUri = UriHelpers.CreateUri(uri, isAmqpSslEnabled, userName, password);
            IConnectionFactory connectionFactory = GetFactory(isAmqpSslEnabled);
            var messagePreparer = useDime ? (Action<AOutcomingMessage>) DimeExtensions.WrapBytesForClient : null;
            return new AmqpSender(uri, new AmqpWriter(sourceUri, connectionFactory), messagePreparer);
        }
    }
}
