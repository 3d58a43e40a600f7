/*
 * Sends a mail given sender, recipients string, subject and body.
 */
namespace obveza.Transport
{
    public interface ISmtpClient
    {
        void Send(string from, string recepients, string subject, string body);
    }
}
