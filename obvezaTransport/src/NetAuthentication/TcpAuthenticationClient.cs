/*
 * Wraps a TcpClient as an IAuthenticationClient. The constructor only stores host, port and
 * timeout, and Connect opens the connection and returns its stream. Available reports the bytes
 * waiting to be read, and Close shuts the client.
 */
using System.IO;
using System.Net.Sockets;

namespace obveza.Transport.NetAuthentication
{
    internal class TcpAuthenticationClient : IAuthenticationClient
    {
        private readonly TcpClient _client;

        public TcpAuthenticationClient(string host, int port, int timeout)
        {
            _client = new TcpClient();
            Host = host;
            PortNumber = port;
            Timeout = timeout;
        }

        public Stream Connect()
        {
            _client.Connect(Host, PortNumber);
            // Timeouts, in milliseconds, are set after connecting, so they limit sends and
            // receives but not the connect itself.
            _client.SendTimeout = Timeout;
            _client.ReceiveTimeout = Timeout;
            return _client.GetStream();
        }

        public void Close()
        {
            _client.Close();
        }

        public int Available
        {
            get
            {
                return _client.Available;
            }
        }

        public string Host { get;  }
        public int PortNumber { get;  }
        public int Timeout { get; }
    }
}
