/*
 * Resolves the web URL and form digest for a folder URL and, for list work, also the list's REST
 * URL and item entity type name, keeping one provider per HTTP client provider. The static factory
 * caches instances by client provider object for a day. Each instance takes the
 * context-information and list-operation providers for the same client provider. Both lookups
 * first fetch context information for the folder and turn any failure or empty answer into
 * ContextInformationNotFoundException. The list lookup then queries list information from the
 * resolved web URL and maps a 404 or empty answer to SharePointListNotFoundException.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Exceptions;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.RequiredInfo
{
    public class RequiredListInfoProvider
    {
        /// <summary>
        /// Shared by all instances and keyed by the client provider object, so one cached
        /// RequiredListInfoProvider serves each client provider until its entry expires.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerClientProviderRequiredListInfoProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Absolute lifetime of a cached provider; once it passes, the next call for that client
        /// provider builds a fresh instance.
        /// </summary>
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromDays(1);

        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;

        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        [NotNull]
        private readonly ListOperationProvider _listOperationProvider;

        /// <summary>
        /// Only way to get an instance, since the constructor is private; a null client provider is
        /// rejected before the cache is touched.
        /// </summary>
        [NotNull]
        public static RequiredListInfoProvider GetOrCreateRegionalSettingsProviderForClientProvider([NotNull] CytefenHttpClientProvider contextProvider)
        {
            if (contextProvider == null)
                throw new ArgumentNullException(nameof(contextProvider));

            return PerClientProviderRequiredListInfoProviderCache.GetOrAdd(
                contextProvider,
                ce =>
                {
                    // Expiry is set inside the factory, so it applies when an entry is created and
                    // is not renewed on a cache hit.
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return new RequiredListInfoProvider(contextProvider);
                });
        }

        RequiredListInfoProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            // Dependencies come from their own per-client-provider factories, so they use the same
            // client provider as this instance.
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
            _listOperationProvider = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(clientProvider);
        }

        /// <summary>
        /// Returns the web full URL and form digest for the folder; unlike the list variant it
        /// makes no list request.
        /// </summary>
        [NotNull]
        [Pure]
        internal async Task<(string webUrl, string requestDigest)> GetRequiredUploadInformationAsync(
            [NotNull] string folderUrl,
            [CanBeNull] ILogger logger)
        {
            folderUrl = folderUrl ?? throw new ArgumentNullException(nameof(folderUrl));

            logger = logger ?? LoggingTools.NullLoggerInstance;
            logger.Log("Getting Required information for querying Folder at url: " + folderUrl);

            ContextInformation contextInformation;
            try
            {
                // Any exception from the lookup is wrapped together with the folder URL, so
                // callers see one exception type for this step.
                contextInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl, logger).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ContextInformationNotFoundException(folderUrl, null, ex);
            }

            // A lookup that completes with no result is reported the same way, but without an
            // inner exception.
            if (contextInformation == null)
                throw new ContextInformationNotFoundException(folderUrl);

            var requestDigest = contextInformation.FormDigestValue;
            var targetWebUrl = contextInformation.WebFullUrl;

            // The digest is masked in the log line so the token value is not written out.
            logger.Log($"Found information for folder at url: {folderUrl}: targetWebUrl: {targetWebUrl}, requestDigest: ***");

            return (targetWebUrl, requestDigest);
        }

        /// <summary>
        /// Returns the resolved web URL, the list's REST URL built from the list id, the form
        /// digest and the list item entity type name, in that order.
        /// </summary>
        [NotNull]
        [Pure]
        internal async Task<(string targetWebUrl, string listRestUrl, string requestDigest, string listEntityTypeFullName)> GetRequiredListInformationAsync(
            [NotNull] string folderUrl,
            [CanBeNull] ILogger logger)
        {
            folderUrl = folderUrl ?? throw new ArgumentNullException(nameof(folderUrl));

            logger = logger ?? LoggingTools.NullLoggerInstance;
            logger.Log("Getting Required information for querying Folder in List at url: " + folderUrl);

            ContextInformation contextInformation;
            try
            {
                contextInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl, logger).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ContextInformationNotFoundException(folderUrl, null, ex);
            }

            if (contextInformation == null)
                throw new ContextInformationNotFoundException(folderUrl);

            var requestDigest = contextInformation.FormDigestValue;
            var targetWebUrl = contextInformation.WebFullUrl;


            // Only failures that surface when this task is awaited reach the 404 handling below.
            Task<ListInformation> getListInformationTask = _listOperationProvider.GetListInformationAsync(targetWebUrl, folderUrl);
            ListInformation listInformation;
            try
            {
                listInformation = await getListInformationTask.ConfigureAwait(false);
            }
            catch (HttpRequestExceptionWithCode ex)
            {
                // Only a 404 becomes a list-not-found error; other status codes are rethrown with
                // their stack intact, and other exception types pass through unwrapped.
                if (ex.StatusCode == 404)
                    throw new SharePointListNotFoundException(folderUrl, ex);
                throw;
            }

            if (listInformation == null)
                throw new SharePointListNotFoundException(folderUrl);
            var listId = listInformation.Id;
            var listEntityTypeFullName = listInformation.ListItemEntityTypeFullName;
            // The D format gives the hyphenated 36-character GUID, so the path appended to the web
            // URL reads _api/web/lists(guid'xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx').
            var listRestUrl = UrlTools.CombineUrls(targetWebUrl, $"_api/web/lists(guid'{listId:D}')");

            logger.Log($"Found information for folder at url: {folderUrl}: targetWebUrl: {targetWebUrl}, listRestUrl:{listRestUrl}, requestDigest: ***, listEntityTypeFullName: {listEntityTypeFullName}");

            return (targetWebUrl, listRestUrl, requestDigest, listEntityTypeFullName);
        }
    }
}
