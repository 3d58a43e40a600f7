/*
 * Disposable wrapper over HttpWebResponse exposing status, headers, content length and body
 * stream.
 */
using System;
using System.IO;
using System.Net;

namespace obveza.Transport
{
    public interface IHttpWebResponse : IDisposable
    {
        HttpWebResponse HttpResponse { get; }

        HttpStatusCode StatusCode { get; }

        WebHeaderCollection Headers { get; }

        long ContentLength { get; }

        Stream getResponseStream();
    }
}
