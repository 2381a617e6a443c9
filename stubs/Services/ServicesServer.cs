// Stand-in for the game's servers, written for this project: one HTTP listener on 127.0.0.1 that
// answers as the member service (Login, Connect, LinkOld, LinkNew), the purchase validation
// service (Validate/Purchase) and the spreadsheet web service (action=GetData / SetData).
// Request and response shapes are the ones the game's client code sends and reads.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Services
{
    /// <summary>
    /// The whole server. A test starts it in-process on a free port:
    /// <code>
    /// var server = new ServicesServer(ServicesServer.FindFreePort(), dataDir, resourcesDir);
    /// server.Start();   // server.BaseUrl is "http://127.0.0.1:PORT/"
    /// ...
    /// server.Stop();
    /// </code>
    /// </summary>
    public class ServicesServer : IDisposable
    {
        public int Port { get; private set; }
        public string DataDir { get; private set; }
        public string ResourcesDir { get; private set; }

        /// <summary>"http://127.0.0.1:PORT/" (with the trailing slash).</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Receives one line per request (null: silent).</summary>
        public Action<string> Log { get; set; }

        public MemberService Member { get; private set; }
        public PurchaseService Purchase { get; private set; }
        public SheetService Sheets { get; private set; }

        private HttpListener _listener;
        private Task _loop;

        public ServicesServer(int port, string dataDir, string resourcesDir)
        {
            Port = port;
            DataDir = Path.GetFullPath(string.IsNullOrEmpty(dataDir) ? "StubsData" : dataDir);
            ResourcesDir = string.IsNullOrEmpty(resourcesDir) ? null : Path.GetFullPath(resourcesDir);

            Member = new MemberService(Path.Combine(DataDir, "member.json"));
            Purchase = new PurchaseService();
            Sheets = new SheetService(ResourcesDir);
        }

        /// <summary>A port nobody listens on right now, for tests.</summary>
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
            if (_listener != null)
            {
                return;
            }

            Directory.CreateDirectory(DataDir);
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            var listener = _listener;
            _loop = Task.Run(() => AcceptLoop(listener));
        }

        public void Stop()
        {
            var listener = _listener;
            if (listener == null)
            {
                return;
            }
            _listener = null;

            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (Exception)
            {
            }

            try
            {
                if (_loop != null)
                {
                    _loop.Wait(2000);
                }
            }
            catch (Exception)
            {
            }
            _loop = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task AcceptLoop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Stop() closes the listener, which ends the wait with an exception.
                    break;
                }

                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            Answer answer;

            try
            {
                string body = string.Empty;
                if (request.HasEntityBody)
                {
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                }

                answer = Route(request.HttpMethod, path, request.QueryString["action"], request.QueryString["sheet"], body);
            }
            catch (Exception e)
            {
                answer = Answer.Text(500, "Server error: " + e.Message);
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(answer.Body ?? string.Empty);
                context.Response.StatusCode = answer.Status;
                context.Response.ContentType = answer.ContentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to do.
            }

            var log = Log;
            if (log != null)
            {
                log(string.Format("[services] {0} {1} -> {2}{3}", request.HttpMethod, request.Url.PathAndQuery,
                    answer.Status, string.IsNullOrEmpty(answer.Note) ? string.Empty : " " + answer.Note));
            }
        }

        /// <summary>
        /// Spreadsheet requests are told by their action query on any path; the member and purchase
        /// services by the end of the path, so any host and prefix in front of it works.
        /// </summary>
        private Answer Route(string method, string path, string action, string sheet, string body)
        {
            if (!string.IsNullOrEmpty(action))
            {
                return Sheets.Handle(action, sheet);
            }

            var trimmed = path.TrimEnd('/');

            if (EndsWith(trimmed, "/Member/api/v1/Login")) return RequirePost(method) ?? Member.Login(body);
            if (EndsWith(trimmed, "/Member/api/v1/Connect")) return RequirePost(method) ?? Member.Connect(body);
            if (EndsWith(trimmed, "/Member/api/v1/LinkOld")) return RequirePost(method) ?? Member.LinkOld(body);
            if (EndsWith(trimmed, "/Member/api/v1/LinkNew")) return RequirePost(method) ?? Member.LinkNew(body);
            if (EndsWith(trimmed, "/Validation/api/Validate/Purchase")) return RequirePost(method) ?? Purchase.Validate(body);

            return Answer.Text(404, "Not found: " + path);
        }

        private static Answer RequirePost(string method)
        {
            if (string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return Answer.Text(405, "Use POST");
        }

        private static bool EndsWith(string path, string suffix)
        {
            return path.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>One HTTP answer: status, body, and a short note for the request log.</summary>
    public class Answer
    {
        public int Status { get; set; }
        public string Body { get; set; }
        public string ContentType { get; set; }
        public string Note { get; set; }

        public static Answer Json(string json, string note = null)
        {
            return new Answer { Status = 200, Body = json, ContentType = "application/json; charset=utf-8", Note = note };
        }

        public static Answer Text(int status, string text)
        {
            return new Answer { Status = status, Body = text, ContentType = "text/plain; charset=utf-8", Note = text };
        }
    }
}
