// Stand-in for the central bank's SVK HTTP message server, which the SVK-HTTP transport
// (obveza.Transport SvkHttpReader/SvkHttpWriter) talks to. It serves a folder on this machine at
// http://127.0.0.1:<port>/: the URL path names a subfolder of it (which must exist), and each
// message is a file "<InstanceID>.msg" there ("Name: value" header lines, an empty line, the body),
// oldest first.
//   GET ?Method=List&Count=N            the list XML (urn:cbr-ru:msg:list:v1.0 MessageItem entries)
//   GET ?Method=Download[&InstanceID=]  the body with Content-Type, InstanceID and
//                                       LegacyTransport-FileName (Base64 of UTF-8); 204 when empty
//   GET ?Method=Delete&InstanceID=      200 when deleted
//   POST                                stores a new message (Content-Type, LegacyTransport-FileName,
//                                       To, Priority, Ack-Request); 202
// An unknown InstanceID or folder gives 404. There is no authentication.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace SvkHttpServer
{
    public class MessageServer
    {
        private const string ListNamespace = "urn:cbr-ru:msg:list:v1.0";
        private static readonly string[] StoredHeaders = { "Content-Type", "LegacyTransport-FileName", "To", "Priority", "Ack-Request" };

        private readonly string root;
        private readonly HttpListener listener = new HttpListener();

        public MessageServer(string root, int port)
        {
            this.root = root;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>
        /// SvkHttpServer.exe PORT FOLDER: serves until the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SvkHttpServer.exe PORT FOLDER");
                Environment.Exit(2);
            }
            MessageServer server = new MessageServer(args[1], int.Parse(args[0]));
            server.listener.Start();
            Console.WriteLine("Serving " + Path.GetFullPath(args[1]) + " on http://127.0.0.1:" + args[0] + "/");
            server.Run();
        }

        /// <summary>
        /// Starts serving on a background thread.
        /// </summary>
        public void Start()
        {
            listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Run()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                try
                {
                    Serve(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Serve(HttpListenerRequest request, HttpListenerResponse response)
        {
            string folder = Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/'));
            string id = request.QueryString["InstanceID"];
            string method = request.QueryString["Method"];
            if (!Directory.Exists(folder))
            {
                response.StatusCode = 404;
            }
            else if (request.HttpMethod == "POST")
            {
                Post(folder, request);
                response.StatusCode = 202;
            }
            else if (method == "List")
            {
                int count;
                WriteBody(response, "application/xml", List(folder, int.TryParse(request.QueryString["Count"], out count) ? count : int.MaxValue));
            }
            else if (method == "Download")
            {
                string path = id == null ? Messages(folder).FirstOrDefault() : MessagePath(folder, id);
                if (path == null)
                {
                    response.StatusCode = 204;
                }
                else if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                }
                else
                {
                    byte[] body;
                    Dictionary<string, string> headers = Load(path, out body);
                    response.Headers.Add("InstanceID", Path.GetFileNameWithoutExtension(path));
                    if (headers.ContainsKey("LegacyTransport-FileName"))
                        response.Headers.Add("LegacyTransport-FileName", Convert.ToBase64String(Encoding.UTF8.GetBytes(headers["LegacyTransport-FileName"])));
                    WriteBody(response, headers["Content-Type"], body);
                }
            }
            else if (method == "Delete" && id != null)
            {
                string path = MessagePath(folder, id);
                response.StatusCode = File.Exists(path) ? 200 : 404;
                File.Delete(path);
            }
            else
            {
                response.StatusCode = 400;
            }
        }

        private static void Post(string folder, HttpListenerRequest request)
        {
            StringBuilder header = new StringBuilder();
            foreach (string name in StoredHeaders)
            {
                string value = request.Headers[name];
                if (name == "LegacyTransport-FileName" && value != null)
                    value = Encoding.UTF8.GetString(Convert.FromBase64String(value));
                if (value != null)
                    header.Append(name).Append(": ").Append(value).Append('\n');
            }
            header.Append('\n');
            string path = MessagePath(folder, Guid.NewGuid().ToString());
            using (FileStream file = File.Create(path + ".tmp"))
            {
                byte[] head = Encoding.UTF8.GetBytes(header.ToString());
                file.Write(head, 0, head.Length);
                request.InputStream.CopyTo(file);
            }
            File.Move(path + ".tmp", path);
        }

        private static byte[] List(string folder, int count)
        {
            MemoryStream result = new MemoryStream();
            using (XmlWriter xml = XmlWriter.Create(result, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                xml.WriteStartElement("MessageList", ListNamespace);
                foreach (string path in Messages(folder).Take(count))
                {
                    byte[] body;
                    Dictionary<string, string> headers = Load(path, out body);
                    string type = headers["Content-Type"];
                    xml.WriteStartElement("MessageItem", ListNamespace);
                    xml.WriteElementString("InstanceID", ListNamespace, Path.GetFileNameWithoutExtension(path));
                    xml.WriteElementString("MessageFormat", ListNamespace, type.Substring(type.IndexOf('/') + 1).ToUpperInvariant());
                    string filename;
                    if (headers.TryGetValue("LegacyTransport-FileName", out filename))
                        xml.WriteElementString("LegacyTransportFileName", ListNamespace, filename);
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
            return result.ToArray();
        }

        private static IEnumerable<string> Messages(string folder)
        {
            return new DirectoryInfo(folder).GetFiles("*.msg").OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name, StringComparer.Ordinal).Select(f => f.FullName);
        }

        private static string MessagePath(string folder, string id)
        {
            return Path.Combine(folder, Path.GetFileName(id) + ".msg");
        }

        private static Dictionary<string, string> Load(string path, out byte[] body)
        {
            byte[] file = File.ReadAllBytes(path);
            int end = 0;
            while (end + 1 < file.Length && !(file[end] == '\n' && file[end + 1] == '\n'))
                end++;
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in Encoding.UTF8.GetString(file, 0, end).Split('\n'))
            {
                int colon = line.IndexOf(": ");
                if (colon > 0)
                    headers[line.Substring(0, colon)] = line.Substring(colon + 2);
            }
            body = new byte[Math.Max(0, file.Length - end - 2)];
            Array.Copy(file, file.Length - body.Length, body, 0, body.Length);
            return headers;
        }

        private static void WriteBody(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
