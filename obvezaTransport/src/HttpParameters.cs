using System;
using obveza.Transport.Properties;

namespace obveza.Transport
{
    public class HttpParameters
    {
        public string Address { get; private set; }

        public HttpParameters(string uri)
        {
            string url = uri.Replace("svk-" + System.Uri.UriSchemeHttp + "://", "");
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                throw new SvkTransportException(Resources.trnsWrongHTTPAddressException);
            
            Address = url;
            var uriInstance = new Uri(Address);
            // The scheme test ignores case, so any scheme other than http, https included, is
            // rejected; this message quotes the original string.
            if (uriInstance.Scheme.ToUpper() != "HTTP")
                throw new SvkTransportException(string.Format(Resources.trnsWrongUriUsageException, uri));
        }
    }
}
