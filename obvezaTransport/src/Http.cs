/*
 * Provides the HTTP transport for the SVK gateway: two message receivers, one working through the
 * base receiver's Reader and one buffered (it lists all messages, then fetches each), plus a
 * message sender. Each runs its network call inside the inherited doQuery wrapper, labelled with
 * an operation name. AWebRequestMaker builds requests: it applies common HTTP settings, the
 * timeout, the proxy and the credentials from SvkConfig, then hands the HttpWebRequest to a
 * subclass to wrap. ASvkHttpResponse gives response wrappers one shared dispose routine for the
 * underlying HttpWebResponse.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using obveza.Logs;
using obveza.Transport.Properties;

namespace obveza.Transport
{
    public sealed class SvkHttpInput : Transport.SvkMqInteraction.ASvkMessageReceiver
    {
        protected override string ProtocolName
        {
            get { return "http"; }
        }

        /// <summary>
        /// With null gate parameters no reader is created and null is passed to the base; otherwise
        /// a reader is built from the same URI and the gate's SVK parameters.
        /// </summary>
        public SvkHttpInput(string uri, GateParameters gate_parameters) : base(uri, gate_parameters, gate_parameters == null ? null : new SvkHttpReader(uri, gate_parameters.SvkParameters)) { }

        public SvkHttpInput(string uri, GateParameters gate_parameters, SvkHttpReader reader) : base(uri, gate_parameters, reader) { }

        public override void Delete(SourceItem item)
        {
            bool result = false;
            doQuery("http.delete", () =>
            {
                // result changes only if this delegate runs to completion, so the log below
                // reports "не выполнено" (not done) whenever the server did not confirm the
                // delete.
                result = Reader.Delete(item);
            });
            ObvezaLog.Print(LogMsgTypes.Info, gateName + " - http.delete", string.Format("Удаление сообщения с id {0} на сервере {1}", item.Id, result ? "выполнено" : "не выполнено"));
        }
    }

    public sealed class BufferedSvkHttpInput : Transport.SvkMqInteraction.ABufferedSvkMessageReceiver
    {
        public override string UriSource { get { return _reader.UriSource; } }

        private readonly IReader _reader;

        public BufferedSvkHttpInput(string uri, GateParameters gate_parameters) : base(uri, gate_parameters)
        {
            _reader = new SvkHttpReader(uri, gatePrm.SvkParameters);
        }

        public BufferedSvkHttpInput(string uri, GateParameters gate_parameters, SvkHttpReader reader) : base(uri, gate_parameters)
        {
            _reader = reader;
        }

        public override List<SourceItem> browse()
        {
            List<SourceItem> received_items = new List<SourceItem>();

            doQuery("http.browse", () =>
            {
                // A null list from the reader leaves the initial empty list in place, so callers
                // always get a non-null list and the logged count is 0.
                List<SourceItem> items = _reader.BrowseAll();
                if (items != null)
                    received_items = items;
            });

            ObvezaLog.Print(LogMsgTypes.Info, gateName + " - http.browse", string.Format("Получен список из {0} сообщений", received_items.Count));
            return received_items;
        }

        public override GetMessageDataResult getData(SourceItem item)
        {
            GetMessageDataResult result = new GetMessageDataResult();
            // Cleared before the read so that, if the read fails or never runs, the item carries
            // an empty payload rather than data from an earlier call.
            item.Data = new byte[0];

            doQuery("http.getData", () =>
            {
                _reader.Read(item, result);
                // Set only after Read returns; an exception from Read skips this line, so DataRead
                // tells callers whether the read completed.
                result.DataRead = true;
            });

            return result;
        }

        public override void Delete(SourceItem item)
        {
            bool result = false;
            doQuery("http.delete", () =>
            {
                result = _reader.Delete(item);
            });
            ObvezaLog.Print(LogMsgTypes.Info, gateName + " - http.delete", string.Format("Удаление сообщения с id {0} на сервере {1}", item.Id, result ? "выполнено" : "не выполнено"));
        }
    }

    public sealed class SvkHttpOutput : Transport.SvkMqInteraction.ASvkMessageSender
    {
        private readonly ISvkWriter _writer;

        public override string UriSource { get { return _writer.UriSource; } }

        public SvkHttpOutput(string uri, GateParameters gate_parameters) : base(uri, gate_parameters) 
        {
            _writer = new SvkHttpWriter(uri, gatePrm.SvkParameters);
        }

        public SvkHttpOutput(string uri, GateParameters gate_parameters, SvkHttpWriter writer) : base(uri, gate_parameters) 
        {
            _writer = writer;
        }

        public override ASendResult Put(AOutcomingMessage item)
        {
            SvkSendResult result = new SvkSendResult();
            // When DataInFile is set, Id is used as a file path and the whole file is loaded into
            // Data before sending; a missing file throws here, outside doQuery.
            if (item.DataInFile)
            {
                item.Data = File.ReadAllBytes(item.Id);
            }

            // Msg receives the string that doQuery returns; Processed becomes true only if write
            // returns without throwing.
            result.Msg = doQuery("http.put", () =>
            {
                _writer.write(item, result);
                result.Processed = true;
            });

            return result;
        }
    }

    #region Сетевое взаимодействие

    /// <summary>
    /// Абстрактный класс создания запроса
    /// </summary>
    public abstract class AWebRequestMaker
    {
        protected readonly SvkConfig SvkConfiguration;
        protected CredentialCache Credentials;

        protected abstract IHttpWebRequest createRequest(HttpWebRequest request);

        /// <summary>
        /// Создает экземпляр класса WebRequestMaker
        /// </summary>
        /// <param name="svk_config"></param>
        /// <param name="credentials"></param>
        protected AWebRequestMaker(SvkConfig svk_config, CredentialCache credentials)
        {
            SvkConfiguration = svk_config;
            Credentials = credentials;
        }

        /// <summary>
        /// Создает запрос
        /// </summary>
        /// <param name="uri">Адрес сервера</param>
        /// <returns>Связанный с сервером запрос</returns>
        public IHttpWebRequest createRequest(Uri uri)
        {
            // Builds a shared template request; the abstract overload called at the end wraps it,
            // so subclasses choose the IHttpWebRequest type while all of them get these settings.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Accept = "application/soap+xml";
            request.ProtocolVersion = System.Net.HttpVersion.Version11;
            request.KeepAlive = true;
            request.Pipelined = true;
            request.Method = "GET";
            // TimeOut is in seconds and HttpWebRequest.Timeout in milliseconds, e.g. TimeOut 30
            // gives 30000.
            request.Timeout = Convert.ToInt32(SvkConfiguration.TimeOut) * 1000;

            // There are three cases. With proxy use off, Proxy is set to null, so the request goes
            // direct and ignores any system proxy. With ProxyDefault, the system proxy is used.
            // Otherwise an explicit proxy is built, and ProxyPort must parse as an integer or
            // Convert.ToInt32 throws.
            if (SvkConfiguration.ProxyUse)
            {
                if (SvkConfiguration.ProxyDefault)
                {
                    request.Proxy = WebRequest.DefaultWebProxy;
                }
                else
                {
                    request.Proxy = new WebProxy(SvkConfiguration.ProxyAddr, Convert.ToInt32(SvkConfiguration.ProxyPort));
                    // The proxy login uses the decoded proxy password from SvkConfig, with
                    // ProxyDomain as the domain.
                    request.Proxy.Credentials = new NetworkCredential(SvkConfiguration.ProxyUser, SvkConfiguration.DecodedProxyPsw, SvkConfiguration.ProxyDomain);
                }
            }
            else
            {
                request.Proxy = null;
            }

            request.UserAgent = Assembly.GetEntryAssembly().GetName().Name + " " + Assembly.GetEntryAssembly().GetName().Version;
            // The current cache is attached to each request as it is built, so replaceCredentials
            // affects only requests created after that call.
            request.Credentials = Credentials;

            return createRequest(request);
        }

        public void replaceCredentials(CredentialCache new_credentials)
        {
            Credentials = new_credentials;
        }
    }

    public class WebRequestMaker : AWebRequestMaker
    {
        protected override IHttpWebRequest createRequest(HttpWebRequest request)
        {
            return new SvkHttpRequest(request);
        }

        public WebRequestMaker(SvkConfig svk_config, CredentialCache credentials) : base(svk_config, credentials) { }
    }

    /// <summary>
    /// Абстрактный класс ответа сервера
    /// </summary>
    public abstract class ASvkHttpResponse : IHttpWebResponse
    {
        /// <summary>
        /// Признак, служащий для определения вызовов избыточного метода Dispose (для дополнительных объектов)
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Subclasses set the response they wrap; Dispose(true) releases it at most once.
        /// </summary>
        public abstract System.Net.HttpWebResponse HttpResponse { get; protected set; }

        /// <summary>
        /// Статус ответа с сервера
        /// </summary>
        public abstract System.Net.HttpStatusCode StatusCode { get; }
        /// <summary>
        /// Заголовок ответа с сервера
        /// </summary>
        public abstract System.Net.WebHeaderCollection Headers { get; }
        /// <summary>
        /// Длина ответа
        /// </summary>
        public abstract long ContentLength { get; }

        /// <summary>
        /// Получить поток
        /// </summary>
        /// <returns>Поток - результат работы с сервером</returns>
        public abstract System.IO.Stream getResponseStream();

        /// <summary>
        /// HttpResponse is disposed only on the first call, and only when disposing is true. The
        /// flag is set on any call, so after a Dispose(false) a later Dispose() no longer releases
        /// the response.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (HttpResponse != null)
                    {
                        HttpResponse.Dispose();
                    }
                }
            }
            this.disposedValue = true;
        }

        /// <summary>
        /// Освобождение выделенных ресурсов
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    #endregion
}
