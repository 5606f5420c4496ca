using System;
using System.Net.Http;
using JetBrains.Annotations;

namespace Cytefen.HttpClients.NET.MessageHandlers.Progress
{
    [PublicAPI]
    public static class ProgressExtensions
    {
        private const string UploadProgressPropertyKey = "Cytefen.HttpClients.UploadProgress";

        /// <summary>
        /// Registers a callback told how much of the request body has been sent. It travels with the
        /// request's properties, so it also fires for the copies CytefenHttpClient sends.
        /// </summary>
        public static void AddUploadProgressCallback([NotNull] this HttpRequestMessage request, [NotNull] Action<HttpProgressEventArgs> callback)
        {
            if (request == null) { throw new ArgumentNullException(nameof(request)); }
            if (callback == null) { throw new ArgumentNullException(nameof(callback)); }

            request.Properties[UploadProgressPropertyKey] = (Action<HttpProgressEventArgs>) Delegate.Combine(request.GetUploadProgressCallback(), callback);
        }

        [CanBeNull]
        internal static Action<HttpProgressEventArgs> GetUploadProgressCallback([NotNull] this HttpRequestMessage request)
        {
            return request.Properties.TryGetValue(UploadProgressPropertyKey, out var value) ? value as Action<HttpProgressEventArgs> : null;
        }
    }
}
