/*
 * Sends notification e-mails about connection-state changes and errors. Each public send method
 * builds a Message whose text starts with the local time and a blank line, then hands it to a
 * background task and returns without waiting. sendMessage sends through a lazily built SMTP
 * client and logs either success or the exception instead of throwing. The client is configured
 * once, from the host, sender, user and password copied out of the NotificationConfig in the
 * constructor, and reused for later sends.
 */
using System;
using System.Threading.Tasks;
using System.Net.Mail;
using System.Net;
using obveza.Logs;
using obveza.Transport.Properties;

namespace obveza.Transport
{
    public abstract class AMailSender
    {
        public abstract void sendConnectionState(string to_address, bool connected, string message_text);
        public abstract void sendErrorMessage(string to_address, string subject, string message_text);
    }

    public class MailSender : AMailSender
    {
        /// <summary>
        /// Static, so it is shared by all senders; it prefixes every connection-state subject, e.g.
        /// "App: &lt;status text&gt;".
        /// </summary>
        public static string ApplicationName { get; set; }
        public string Host { get; protected set; }
        public string From { get; protected set; }
        public string User { get; protected set; }
        public string Password { get; protected set; }
        public string Name { get; protected set; }
        private readonly bool _enableSsl;
        /// <summary>
        /// Built on first use by getSmtpClient and kept for the sender's lifetime.
        /// </summary>
        private ISmtpClient MailClient;

        public MailSender (NotificationConfig notification_config, string sender_name, bool enableSsl = false)
        {
            Host = notification_config.host;
            From = notification_config.from;
            User = notification_config.user;
            Password = notification_config.DecodedPassword;
            Name = sender_name;
            _enableSsl = enableSsl;
        }

        public override void sendConnectionState (string to_address, bool connected, string message_text)
        {
            Message msg = new Message();
            msg.To = to_address;
            msg.Subject = String.Format(ApplicationName + ": {0}", connected ? Resources.svkConnected : Resources.trnsConnectionLostStatus);
            msg.Text = DateTime.Now.ToString() + "\r\n\r\n" + message_text;
            // The caller is never told whether delivery worked; a failure only reaches the log.
            Task.Factory.StartNew(() => sendMessage(msg));
        }

        public override void sendErrorMessage(string to_address, string subject, string message_text)
        {
            Message msg = new Message();
            msg.To = to_address;
            msg.Subject = subject;
            msg.Text = DateTime.Now.ToString() + "\r\n\r\n" + message_text; 
            Task.Factory.StartNew(() => sendMessage(msg));
        }

        private void sendMessage(object message_object)
        {
            Message msg = (Message)message_object;
            try {
                // getSmtpClient runs inside the try, so a bad host, port or credential setting is
                // logged the same way as a failed send.
                getSmtpClient().Send(From, msg.To, msg.Subject, msg.Text);
                ObvezaLog.PrintArgs(LogMsgTypes.Subscribe, String.Format(Resources.trnsLogSendNotificationCaption, Name), Resources.trnsLogSendNotificationSuccess, msg.To);
            }
            catch (Exception ex) {
                ObvezaLog.PrintArgs(LogMsgTypes.Error, String.Format(Resources.trnsLogSendNotificationCaption, Name), Resources.trnsLogSendNotificationError, ex.ToString());
            }
        }

        private ISmtpClient getSmtpClient ()
        {
            if (MailClient == null) {
                var client = new System.Net.Mail.SmtpClient();
                client.EnableSsl = _enableSsl;


                // Host may carry a port after a colon: "smtp.host:587" gives host smtp.host and
                // port 587, while a host with no colon uses port 25. A non-numeric port makes
                // Int32.Parse throw.
                string[] host_parts = Host.Split(":".ToCharArray());
                client.Host = host_parts[0];

                client.Port = host_parts.Length > 1 ? Int32.Parse(host_parts[1]) : 25;

                string user_name = User;
                
                // With no user name, the process's default network credentials are used.
                if (String.IsNullOrEmpty(user_name))
                    client.Credentials = CredentialCache.DefaultNetworkCredentials;
                else {
                    int domen_name_end_index = user_name.IndexOf("\\");
                    string domain_name = domen_name_end_index >= 0 ? user_name.Substring(0, domen_name_end_index) : "";
                    
                    client.Credentials = new NetworkCredential(user_name.Substring(domen_name_end_index + 1), Password, domain_name);
                }

                MailClient = new Transport.SmtpClient(client);
            }
            return MailClient;
        }

        /// <summary>
        /// Value type holding one outgoing mail's recipient, subject and body for the background
        /// send.
        /// </summary>
        private struct Message
        {
            public string To;
            public string Subject;
            public string Text;
        }
    }
}
