/*
 * Passes a message and an RFC 5424 serializer to the transport of a given sender. The instance
 * form fixes the message, sender and serializer once, so Send can be repeated. The static form
 * builds a serializer on every call. Any settings type other than RFC5424 throws
 * NotImplementedException before anything is sent.
 */
using System;
using obveza.Logs.SysLog.Serialization;
using obveza.Logs.SysLog.Transport;

namespace obveza.Logs.SysLog
{
    public class Syslog
    {
        private readonly SyslogMessage _message;
        private readonly ISyslogMessageSerializer _serializer;
        private readonly SyslogSender _sender;

        public Syslog(SyslogMessage parMessage, SyslogSender parSender,
            SysLogSettingsType parType = SysLogSettingsType.RFC5424)
        {
            _message = parMessage;
            _sender = parSender;
            // An unsupported type throws here, so an instance always has a serializer.
            switch (parType)
            {
                case SysLogSettingsType.RFC5424:
                    _serializer = new SyslogRfc5424MessageSerializer();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Send()
        {
            // There is no retry or reconnect, so transport exceptions reach the caller.
            _sender.Transport.Send(_message, _serializer);
        }

        public static void Send(SyslogMessage parMessage, SyslogSender parSender,
            SysLogSettingsType parType = SysLogSettingsType.RFC5424)
        {
            ISyslogMessageSerializer _serializer = null;
            switch (parType)
            {
                case SysLogSettingsType.RFC5424:
                    _serializer = new SyslogRfc5424MessageSerializer();
                    break;
                default:
                    throw new NotImplementedException();
            }

            parSender.Transport.Send(parMessage, _serializer);
        }
    }
}
