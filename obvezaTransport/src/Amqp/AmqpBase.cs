/*
 * Common base for the AMQP reader and writer. The constructor accepts only an amqp or amqps URI
 * with exactly one path segment, takes that segment as the queue name and keeps the whole URI as
 * the broker address. The connection and session are opened lazily by InitAsync, or by the
 * blocking Init. Both are reopened whenever they are null or closed, so subclasses call Init
 * before every operation and then create their link on _session. Close and CloseAsync close the
 * session before the connection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Amqp;

namespace obveza.Transport.Amqp
{
    public abstract class AmqpBase
    {
        public const int QUEUE_SEGMENT_NUMBER = 1;
        public const int AMQP_URI_SEGMENT_QUANTITY = 2;

        public const string AMQP_SCHEME = "amqp";
        public const string AMQP_SSL_SCHEME = "amqps";
        private static readonly HashSet<string> _validProtocolScheme;

        private readonly IConnectionFactory _connectionFactory;
        private readonly Address _amqpAddress;
        protected readonly string _queueName;
        protected ISession _session;
        private IConnection _connection;

        static AmqpBase()
        {
            _validProtocolScheme = new HashSet<string>
            {
                AMQP_SCHEME,
                AMQP_SSL_SCHEME
            };
        }

        protected AmqpBase(Uri sourceUri, IConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
            
            if (!_validProtocolScheme.Contains(sourceUri.Scheme.ToLowerInvariant()) ||
                sourceUri.Segments.Length != AMQP_URI_SEGMENT_QUANTITY)
            {
                throw new TransportException(String.Format(Properties.Resources.trnsWrongUriUsageException, sourceUri));
            }

            _queueName = sourceUri.Segments[QUEUE_SEGMENT_NUMBER];
            _amqpAddress = new Address(sourceUri.ToString());
        }

        public virtual void Close()
        {
            _session?.Close();
            _connection?.Close();
        }

        public virtual async Task CloseAsync()
        {
            if (_session != null)
            {
                await _session.CloseAsync();
            }

            if (_connection != null)
            {
                await _connection.CloseAsync();
            }
        }

        protected virtual void Init()
        {
            // Blocks the calling thread until the asynchronous initialisation completes.
            InitAsync().GetAwaiter().GetResult();
        }

        protected virtual async Task InitAsync()
        {
            // If opening the connection or creating the session fails, whatever was opened is
            // closed and the original exception is rethrown. Because closed objects count as
            // missing, the next call opens them again.
            try
            {
                if (_connection == null || _connection.IsClosed)
                {
                    _connection = await _connectionFactory.CreateAsync(_amqpAddress);
                }

                if (_session == null || _session.IsClosed)
                {
                    _session = _connection.CreateSession();
                }
            }
            catch
            {
                await CloseAsync();
                throw;
            }
        }
    }
}
