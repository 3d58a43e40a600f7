/*
 * Client that connects to get a stream, reports available bytes and closes.
 */
using System.IO;

namespace obveza.Transport
{
    interface IAuthenticationClient
    {
        Stream Connect();

        int Available { get; }

        void Close();
    }
}
