// Part of the server stand-in (the real ZalmeRo server can't be had): HTTP on 127.0.0.1 and dispatch.
// POST /{app name space}/{title}.xml carries an XmlSerializer body and gets the reply as XML;
// GET /DownloadHtml/{file} serves the shipped texts and GET /Images/{name} the uploaded images.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace ZalmeRoServer
{
    public class ServerStandIn : IDisposable
    {
        public const string SenderIdHeader = "X-Fenretix-Sender-Id";

        readonly HttpListener _listener = new HttpListener();
        readonly Handlers _handlers;
        readonly object _gate = new object();
        Thread _acceptThread;

        public int Port { get; }
        public string DataFolder { get; }

        /// <summary>
        /// Where the shipped texts and data (terms, privacy policy, questions, rates, promotion
        /// codes) are read from when the data folder holds no file of that name.
        /// </summary>
        public string ShippedDataFolder { get; }

        public Store Store { get; }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>
        /// Billing answers declined unless this is set; nothing but a test's own call sets it.
        /// </summary>
        public bool BillingPaid { get; set; }

        /// <summary>
        /// Where the stand-in prints the titles it handles and the "mails" it sends.
        /// </summary>
        public TextWriter Output { get; set; } = Console.Out;

        public ServerStandIn(int port, string dataFolder, string shippedDataFolder = null)
        {
            Port = port;
            Store = new Store(dataFolder);
            DataFolder = Store.Folder;
            ShippedDataFolder = shippedDataFolder ??
                Path.Combine(Path.GetDirectoryName(typeof(ServerStandIn).Assembly.Location), "Data");
            _handlers = new Handlers(this);
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on right now.
        /// </summary>
        public static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            _listener.Start();
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "ZalmeRoServer" };
            _acceptThread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            _listener.Close();
        }

        internal void Print(string line)
        {
            lock (Output) { Output.WriteLine(line); Output.Flush(); }
        }

        void AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                // Each request on its own pool thread: the app may call while another call is in flight.
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                string method = context.Request.HttpMethod;
                if (method == "GET" && path.StartsWith("/DownloadHtml/", StringComparison.Ordinal))
                    ServeText(context, Uri.UnescapeDataString(path.Substring("/DownloadHtml/".Length)));
                else if (method == "GET" && path.StartsWith("/Images/", StringComparison.Ordinal))
                    ServeImage(context, Uri.UnescapeDataString(path.Substring("/Images/".Length)));
                else if (method == "POST" && path.EndsWith(".xml", StringComparison.Ordinal) && path.LastIndexOf('/') > 0)
                    ServeMessage(context, path.Substring(path.LastIndexOf('/') + 1, path.Length - path.LastIndexOf('/') - 1 - ".xml".Length));
                else
                    Reply(context, 404, "text/plain", "Not found");
            }
            catch (Exception e)
            {
                Print("ERROR " + e);
                try { Reply(context, 500, "text/plain", e.Message); } catch (Exception) { }
            }
        }

        void ServeMessage(HttpListenerContext context, string title)
        {
            Handlers.Route route;
            if (!_handlers.Routes.TryGetValue(title, out route))
            {
                Print("Unknown message title: " + title);
                Reply(context, 404, "text/plain", "Unknown message title " + title);
                return;
            }
            string sender = context.Request.Headers[SenderIdHeader] ?? "";
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            object input;
            try
            {
                using (var reader = new StringReader(body))
                    input = new XmlSerializer(route.Input).Deserialize(reader);
            }
            catch (Exception e)
            {
                Print(title + " from '" + sender + "': unreadable body");
                Reply(context, 400, "text/plain", "The message body can't be read: " + (e.InnerException ?? e).Message);
                return;
            }

            Print(title + " from '" + sender + "'");
            object result;
            lock (_gate)
            {
                result = route.Run(input, sender);
            }
            Reply(context, 200, "application/xml; charset=utf-8", Store.ToXml(result, result.GetType()));
        }

        void ServeText(HttpListenerContext context, string name)
        {
            string path = name.IndexOfAny(new[] { '/', '\\' }) < 0 && (name.EndsWith(".txt") || name.EndsWith(".html")) ? DataFile(name) : null;
            if (path == null)
                Reply(context, 404, "text/plain", "Not found");
            else
                Reply(context, 200, name.EndsWith(".html") ? "text/html; charset=utf-8" : "text/plain; charset=utf-8", File.ReadAllText(path));
        }

        void ServeImage(HttpListenerContext context, string name)
        {
            string root = Path.GetFullPath(Path.Combine(DataFolder, "images")) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(root, name));
            if (name == "" || !path.StartsWith(root, StringComparison.Ordinal) || !File.Exists(path))
            {
                Reply(context, 404, "text/plain", "Not found");
                return;
            }
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string type = ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : ext == ".gif" ? "image/gif" : "application/octet-stream";
            Reply(context, 200, type, File.ReadAllBytes(path));
        }

        /// <summary>
        /// A shipped file: the data folder's own copy when it has one, else the shipped one; null
        /// when neither exists.
        /// </summary>
        internal string DataFile(string name)
        {
            string own = Path.Combine(DataFolder, name);
            if (File.Exists(own)) return own;
            string shipped = Path.Combine(ShippedDataFolder, name);
            return File.Exists(shipped) ? shipped : null;
        }

        static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            Reply(context, status, contentType, new UTF8Encoding(false).GetBytes(text));
        }

        static void Reply(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
