using System;
using obveza.Transport.Properties;

namespace obveza.Transport
{
    public class MqParameters
    {
        private readonly Uri srcuri;
        public const int DefaultPortNumber = 1414;

        public string Host
        {
            get { return srcuri.Host; }
        }

        public int Port
        {
            // Uri reports -1 when no port is given for a scheme it has no default for, so 1414 is
            // used then.
            get { return srcuri.Port != -1 ? srcuri.Port : DefaultPortNumber; }
        }

        public string Channel
        {
            // Segment 0 is the leading "/", so the channel is segment 1. For example, "/CH1/QM1/"
            // gives "/", "CH1/" and "QM1/", and the trim drops the slashes.
            get { return srcuri.Segments.Length > 1 ? ((string)srcuri.Segments.GetValue(1)).Trim(trimchars) : ""; }
        }

        public string QM
        {
            get { return srcuri.Segments.Length > 2 ? ((string)srcuri.Segments.GetValue(2)).Trim(trimchars) : ""; }
        }

        public string Queue
        {
            get { return srcuri.Segments.Length > 3 ? ((string)srcuri.Segments.GetValue(3)).Trim(trimchars) : ""; }
        }

        public string QMReply
        {
            get { return srcuri.Segments.Length > 4 ? ((string)srcuri.Segments.GetValue(4)).Trim(trimchars) : ""; }
        }

        public string QueueReply
        {
            get { return srcuri.Segments.Length > 5 ? ((string)srcuri.Segments.GetValue(5)).Trim(trimchars) : ""; }
        }

        private readonly char[] trimchars = " /\\".ToCharArray();

        
        public MqParameters(string uri)
        {
            srcuri = new Uri(uri);
            if (srcuri.Scheme.ToUpper() != "WMQ" && srcuri.Scheme.ToUpper() != "SVK-MQ")
                throw new TransportException(string.Format(Resources.trnsWrongUriUsageException, uri));
        }
    }
}
