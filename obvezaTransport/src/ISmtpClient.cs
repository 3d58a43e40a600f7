/*
 * Abstracts sending one plain-text mail so MailSender can work through a replaceable client.
 */
using System.Net.Mail;

namespace obveza.Transport
{
    public interface ISmtpClient
    {
        void Send(string From, string Recepients, string Subject, string Body);
    }
}
