/*
 * Starts a throwaway HTTP server on the loopback address and hands every incoming request to a
 * caller-supplied handler. The constructor picks a free port, starts the listener and launches a
 * background accept loop. The loop runs each request on its own task, so requests can be served at
 * the same time. WriteAsync is a helper for handlers to send a status and a UTF-8 body. Dispose
 * closes the listener, which makes the pending accept fail and ends the loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Cytefen.HttpClients.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 at a free port, answering every request with the given handler.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerContext, Task> _handler;

        public LocalServer(Func<HttpListenerContext, Task> handler)
        {
            _handler = handler;
            // Binding a TcpListener to port 0 makes the OS pick a free port. The probe is stopped
            // only to learn that number, which the HttpListener then claims.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();

            Root = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Root);
            _listener.Start();
            // The constructor does not wait on the loop. The listener is already started, so a
            // request sent right after construction is queued until the loop picks it up.
            Task.Run(AcceptLoopAsync);
        }

        public string Root { get; }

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
                    // GetContextAsync throws once Dispose has closed the listener, and returning
                    // here is how the loop ends.
                    return;
                }

                // Not awaited, so a slow handler never holds up the next accept. Tests that
                // measure how many requests run at once depend on this.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await _handler(context).ConfigureAwait(false);
                    }
                    finally
                    {
                        // Closing in finally sends the response even when the handler throws.
                        // Errors from a response that is already closed are swallowed.
                        try { context.Response.Close(); } catch (Exception) { }
                    }
                });
            }
        }

        /// <summary>
        /// The status code and length are set before the first write, because the headers go out
        /// with the body.
        /// </summary>
        public static async Task WriteAsync(HttpListenerContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            var bytes = System.Text.Encoding.UTF8.GetBytes(body);
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
