/*
 * Fetches context information for a SharePoint URL by asking the context provider obtained from
 * the given HTTP client provider and returning its answer unchanged.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.ContextInfo
{
    internal class ContextHelper
    {
        [ItemNotNull]
        [NotNull]
        internal static async Task<ContextInformation> GetContextInformationAsync([NotNull] string url,
                                                                                  [NotNull] CytefenHttpClientProvider httpClientProvider,
                                                                                  ILogger logger = null)
        {
            // Because the method is async, these ArgumentNullExceptions are stored in the returned
            // task and surface when it is awaited, not at the call itself.
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            if (httpClientProvider == null)
            {
                throw new ArgumentNullException(nameof(httpClientProvider));
            }

            var azureAppInfoClient = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(httpClientProvider);

            // ConfigureAwait(false) resumes without the captured synchronization context, so a
            // caller blocking on this task from a UI thread does not deadlock here; the logger may
            // be null and is passed through as given.
            var contextInformation = await azureAppInfoClient.GetContextInformationAsync(url, logger).ConfigureAwait(false);

            return contextInformation;
        }
    }
}
