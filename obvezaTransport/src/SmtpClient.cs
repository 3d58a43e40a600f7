/*
 * Adapts System.Net.Mail.SmtpClient to ISmtpClient; Send passes all four strings straight to the
 * wrapped client's Send.
 */
using System.Net.Mail;

namespace obveza.Transport
{
    public class SmtpClient : ISmtpClient 
    {
        /// <summary>
        /// Readonly, so it is assigned only in the constructor.
        /// </summary>
        public readonly System.Net.Mail.SmtpClient SystemMailClient;

        public SmtpClient (System.Net.Mail.SmtpClient system_smtp_client)
        {
            SystemMailClient = system_smtp_client;
        }

        public void Send(string from, string recepients, string subject, string body)
        {
            SystemMailClient.Send(from, recepients, subject, body);
        }
    }
}
