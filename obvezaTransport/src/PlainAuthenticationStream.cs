/*
 * Wraps an IAuthenticationClient connection as an unencrypted text exchange. The constructor
 * connects at once. GetResponse reads the bytes already waiting as ASCII, normalizes them and logs
 * non-empty replies. SendAnswer writes ASCII text and echoes the bytes to the console. Dispose
 * closes the stream first, then the client.
 */
using System;
using System.IO;
using System.Text;
using obveza.Logs;
using obveza.Transport.NetAuthentication;
using obveza.Transport.Properties;

namespace obveza.Transport
{
    internal sealed class PlainAuthenticationStream : IAuthenticationStream
    {
        private readonly IAuthenticationClient m_Client;
        private readonly Stream m_Stream;

        public PlainAuthenticationStream(IAuthenticationClient authenticationClient)
        {
            m_Client = authenticationClient;
            m_Stream = m_Client.Connect();
        }

        public void Dispose()
        {
            m_Stream.Close();
            m_Client.Close();
        }
        /// <summary>
        /// Returns null when the stream cannot be read, an empty string when nothing is waiting,
        /// and otherwise the normalized text.
        /// </summary>
        public string GetResponse()
        {
            string response = read();
            if (response != null)
            {
                response = trimResponse(response);
                if (!string.IsNullOrEmpty(response))
                {
                    ObvezaLog.Print(LogMsgTypes.Verbose, Resources.trnsLogAccepted, response);
                    ConsoleBytesWriter.Write(Resources.trnsLogAccepted, response);
                }                
            }
            return response;
        }

        private string trimResponse(string response)
        {
            // NUL, CR and LF become spaces, spaces at the ends are removed, and the result is
            // upper-cased, so "ok\r\n" becomes "OK".
            return response.Replace('\0', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim(" ".ToCharArray()).ToUpper();
        }

        private string read()
        {
            if (m_Stream.CanRead)
            {
                byte[] buffer = new byte[1024];
                StringBuilder builder = new StringBuilder();
                int bytes_read = 0;

                // Loops only while the client reports pending bytes; it does not wait for data to
                // arrive, and each read takes at most 1024 bytes.
                while (m_Client.Available > 0)
                {
                    bytes_read = m_Stream.Read(buffer, 0, buffer.Length);
                    builder.AppendFormat("{0}", Encoding.ASCII.GetString(buffer, 0, bytes_read));
                }
                return builder.ToString();
            }
            return null;
        }

        public void SendAnswer(string answer)
        {
            // A null or empty answer sends nothing.
            if (!string.IsNullOrEmpty(answer))
            {
                write(answer);
            }
        }

        private void write(string data)
        {
            var buffer = System.Text.Encoding.ASCII.GetBytes(data);
            m_Stream.Write(buffer, 0, buffer.Length);
            ConsoleBytesWriter.Write(Resources.trnsLogSent, buffer);
        }
    }
}
