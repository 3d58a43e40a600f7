/*
 * Disposable exchange that reads a response string and sends an answer string.
 */
using System;

namespace obveza.Transport.NetAuthentication
{
    interface IAuthenticationStream : IDisposable
    {
        string GetResponse();

        void SendAnswer(string answer);
    }
}
