// Stand-in for Microsoft 365 (Microsoft Graph and SharePoint Online): the HTTP listener that hands each request
// to the Graph part (paths under /v1.0/) or the SharePoint part (everything else).
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft365
{
    public sealed class Microsoft365Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly GraphApi _graph;
        private readonly SharePointApi _sharePoint;

        public Microsoft365Server(string tenantFolder, string baseUrl)
        {
            BaseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
            Tenant = new Tenant(tenantFolder, BaseUrl);
            _graph = new GraphApi(Tenant);
            _sharePoint = new SharePointApi(Tenant);
            _listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; }

        public Tenant Tenant { get; }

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
                // All requests are handled one at a time under a single lock on the tenant,
                // whereas Microsoft Graph and SharePoint Online serve concurrent requests in
                // parallel.
                lock (Tenant)
                {
                    if (context.Request.Url.AbsolutePath.StartsWith("/v1.0/", StringComparison.OrdinalIgnoreCase))
                        _graph.Handle(context);
                    else
                        _sharePoint.Handle(context);
                }
            }
            catch (Exception e)
            {
                // Any unhandled exception is answered as a 500 with the exception text as plain
                // text, unlike the real services, which return structured OData error bodies.
                Write(context, 500, "text/plain", e.ToString());
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        public static void Write(HttpListenerContext context, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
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
}
