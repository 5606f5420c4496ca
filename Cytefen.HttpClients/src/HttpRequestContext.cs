using System;
using System.Net.Http;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;

namespace Cytefen.HttpClients
{
    /// <summary>
    /// Bundles what one throttled send needs, so the per-host throttler's static callbacks can work
    /// without reaching back into a CytefenHttpClient instance.
    /// </summary>
    internal class HttpRequestContext
    {
        public HttpRequestContext(
            [NotNull] HttpClient httpClient,
            [NotNull] HttpRequestMessage request,
            TimeSpan timeout,
            [NotNull] ILogger logger)
        {
            HttpClient = httpClient;
            Request = request;
            Timeout = timeout;
            Logger = logger;
        }

        [NotNull]
        public HttpClient HttpClient { get; }

        [NotNull]
        public HttpRequestMessage Request { get; }

        public TimeSpan Timeout { get; }

        [NotNull]
        public ILogger Logger { get; }
    }
}
