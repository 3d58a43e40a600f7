/*
 * Wrappers over HttpWebRequest plus minimal request contracts that execute into an
 * IHttpWebResponse, one of them exposing a writable body stream.
 */
using System.IO;
using System.Net;

namespace obveza.Transport
{
    public interface IHttpWebRequest
    {
        HttpWebRequest HttpRequest { get; }

        IHttpWebResponse GetResponse();

        Stream GetRequestStream();
    }

    public interface IWriteWebRequest : IWebRequest
    {
        Stream getRequestStream();
    }

    public interface IWebRequest
    {
        IHttpWebResponse execute();
    }
}
