// Stand-in for the product's web services: the HTTP listener. It listens on the address prefixes it is given
// (the settings, licence, contacts and e-mail tracking addresses of App.config) and hands each request to the
// part that serves its route; every route needs a bearer token, as the services do.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace CytefenServices
{
    public sealed class CytefenServicesServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly SettingsApi _settings;
        private readonly LicenceApi _licence;
        private readonly ContactsApi _contacts;
        private readonly EmailTrackingApi _emailTracking;

        public CytefenServicesServer(string stateFolder, params string[] prefixes)
        {
            Store = new Store(stateFolder);
            _settings = new SettingsApi(Store);
            _licence = new LicenceApi(Store);
            _contacts = new ContactsApi(Store);
            _emailTracking = new EmailTrackingApi(Store);
            foreach (var prefix in prefixes)
                _listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
        }

        public Store Store { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoopAsync);
        }

        private async Task AcceptLoopAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                var authorization = context.Request.Headers["Authorization"];
                if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || authorization.Trim().Length <= "Bearer".Length)
                {
                    Write(context, Reply.Status(401));
                    return;
                }

                var call = new Call(context.Request);
                Reply reply;
                lock (Store)
                {
                    reply = Route(call);
                }

                Write(context, reply ?? Reply.Status(404));
            }
            catch (Exception e)
            {
                Write(context, new Reply(500, e.ToString()));
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        private Reply Route(Call call)
        {
            if (call.Area == "_api" && call.Segment(0) == "emailtracking")
                return _emailTracking.Handle(call);
            if (call.Area != "api")
                return null;
            switch (call.Segment(0))
            {
                case "settings":
                case "notifications":
                case "feedback":
                    return _settings.Handle(call);
                case "userlicenses":
                case "customerlicense":
                    return _licence.Handle(call);
                case "contact":
                case "company":
                case "contactdocument":
                    return _contacts.Handle(call);
                default:
                    return null;
            }
        }

        private static void Write(HttpListenerContext context, Reply reply)
        {
            var bytes = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
            context.Response.StatusCode = reply.StatusCode;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }
    }

    /// <summary>One request: its method, its path after "api/" (or "_api/"), its query and its JSON body.</summary>
    public sealed class Call
    {
        private readonly string[] _segments;

        public Call(HttpListenerRequest request)
        {
            Method = request.HttpMethod.ToUpperInvariant();
            var parts = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            Area = parts.Length > 0 ? parts[0].ToLowerInvariant() : string.Empty;
            _segments = parts.Skip(1).ToArray();
            Query = HttpUtility.ParseQueryString(request.Url.Query);
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                Body = reader.ReadToEnd();
        }

        public string Method { get; }

        public string Area { get; }

        public NameValueCollection Query { get; }

        public string Body { get; }

        public JToken Json => string.IsNullOrWhiteSpace(Body) ? JValue.CreateNull() : JToken.Parse(Body);

        /// <summary>The path segment at an index, lower case for the route names (0 and 1).</summary>
        public string Segment(int index)
        {
            if (index >= _segments.Length) return null;
            return index < 2 ? _segments[index].ToLowerInvariant() : _segments[index];
        }

        public bool Is(string method, string area, string action)
        {
            return Method == method && Segment(0) == area && Segment(1) == action.ToLowerInvariant();
        }
    }

    public sealed class Reply
    {
        public Reply(int statusCode, string body)
        {
            StatusCode = statusCode;
            Body = body;
        }

        public int StatusCode { get; }

        public string Body { get; }

        public static Reply Json(JToken body) => new Reply(200, body == null ? "null" : body.ToString(Newtonsoft.Json.Formatting.None));

        public static Reply Status(int statusCode) => new Reply(statusCode, string.Empty);
    }
}
