/*
 * Fetches the item changes of a SharePoint list. The time-based overload looks up the list's id,
 * builds a start token from it and passes that to the token overload. The token overload resolves
 * the web URL, list REST URL and request digest, then POSTs a change query to GetChanges. It reads
 * the Atom feed and keeps the list-item changes together with the token to continue from.
 * Instances are shared per client provider through a static cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Changes.Interfaces;
using Cytefen.Restful.Shenanigans.Information.Changes.Objects;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.RequiredInfo;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Changes
{
    /// <summary>
    /// Reads the change log of a list (POST {list}/GetChanges with an SP.ChangeQuery).
    /// </summary>
    public class ChangesOperationProvider
    {
        /// <summary>
        /// Shared by every instance and keyed by the client provider object, so callers with one
        /// client provider get one ChangesOperationProvider.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerClientProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull] private readonly RequiredListInfoProvider _requiredListInfoProvider;
        [NotNull] private readonly ListOperationProvider _listOperationProvider;

        /// <summary>
        /// One provider per client provider, kept for 24 hours.
        /// </summary>
        [NotNull]
        public static ChangesOperationProvider GetOrCreateChangesOperationProviderForClientProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            if (clientProvider == null) throw new ArgumentNullException(nameof(clientProvider));

            // GetOrAdd runs this factory once per live entry, so concurrent first calls for one
            // client provider share one instance.
            return PerClientProviderCache.GetOrAdd(clientProvider, ce =>
            {
                // Set inside the factory; the cache turns it into an absolute expiry 24 hours
                // after the instance is built.
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new ChangesOperationProvider(clientProvider);
            });
        }

        public ChangesOperationProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            // Both helpers are obtained through their own get-or-create accessors for this client
            // provider.
            _requiredListInfoProvider = RequiredListInfoProvider.GetOrCreateRegionalSettingsProviderForClientProvider(clientProvider);
            _listOperationProvider = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(clientProvider);
        }

        /// <summary>
        /// The item changes of the list since <paramref name="fromTime"/>: the start token is made
        /// from the list's id, the time and <paramref name="changeNumber"/> (-1 for any).
        /// </summary>
        [NotNull, ItemNotNull]
        public async Task<IChangesInformation<IChangesListItemInformation>> GetListChangesAsync([NotNull] string listUrl, DateTime fromTime, int changeNumber,
            [CanBeNull] ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            // A null, empty or whitespace URL throws ArgumentNullException, not ArgumentException.
            if (string.IsNullOrWhiteSpace(listUrl)) throw new ArgumentNullException(nameof(listUrl));

            // Only the list's Id is used from this look-up, and cancellationToken is not passed to
            // it.
            var listInformation = await _listOperationProvider.GetListInformationAsync(listUrl).ConfigureAwait(false);
            var changeToken = ChangeToken.Create(ChangeScope.List, listInformation.Id, fromTime, changeNumber);

            return await GetListChangesAsync(listUrl, changeToken, logger, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The item changes of the list after <paramref name="changeToken"/>. The last change's token
        /// is the one to ask from next time; with no changes that stays <paramref name="changeToken"/>.
        /// </summary>
        [NotNull, ItemNotNull]
        public async Task<IChangesInformation<IChangesListItemInformation>> GetListChangesAsync([NotNull] string listUrl, [NotNull] string changeToken,
            [CanBeNull] ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listUrl)) throw new ArgumentNullException(nameof(listUrl));
            if (string.IsNullOrWhiteSpace(changeToken)) throw new ArgumentNullException(nameof(changeToken));
            // Defaulted so the Log call below needs no null check.
            logger = logger ?? LoggingTools.NullLoggerInstance;

            // Supplies the site URL to get a client for, the list REST URL to append GetChanges
            // to, and the form digest SharePoint requires on POST; the fourth value is not used
            // here.
            var (targetWebUrl, listRestUrl, requestDigest, _) = await _requiredListInfoProvider.GetRequiredListInformationAsync(listUrl, logger).ConfigureAwait(false);
            var requestUrl = UrlTools.CombineUrls(listRestUrl, "GetChanges");

            var content = new StringContent(ChangeRequestFactory.Create(new ListChangeRequest(changeToken)), Encoding.UTF8);
            // Replaces the text/plain content type that StringContent sets by default with the
            // verbose JSON value.
            content.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;
            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl) { Content = content };
            request.Headers.Add("X-RequestDigest", requestDigest);

            List<IChangesListItemInformation> changes;
            using (var client = await _clientProvider.GetCytefenHttpClientAsync(targetWebUrl).ConfigureAwait(false))
            {
                // The token is checked once, after the client is obtained; it is not passed to
                // SendAsync.
                cancellationToken?.ThrowIfCancellationRequested();
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    // A failed status throws here, before the body is read as XML.
                    await response.ThrowExceptionOnFailAsync().ConfigureAwait(false);
                    var feed = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
                    // Only direct entry children of the feed are read. CreateByXml may yield other
                    // change kinds, which OfType drops along with nulls.
                    changes = feed.Elements(ChangesItemInformationFactory.XmlNames.RootNameSpace + "entry")
                                  .Select(ChangesItemInformationFactory.CreateByXml)
                                  .OfType<IChangesListItemInformation>()
                                  .ToList();
                }
            }

            logger.Log($"GetChanges for {listUrl} returned {changes.Count} item change(s)", Severity.Debug);

            // E.g. three changes return the third's token. No changes return the given token, so
            // the next call asks from the same point.
            return new ChangesInformation(changes, changes.LastOrDefault()?.ChangeToken ?? changeToken);
        }

        /// <summary>
        /// Read-only result holder for the list built above and the token to continue from.
        /// </summary>
        private class ChangesInformation : IChangesInformation<IChangesListItemInformation>
        {
            public ChangesInformation(IReadOnlyList<IChangesListItemInformation> changes, string lastChangeToken)
            {
                Changes = changes;
                LastChangeToken = lastChangeToken;
            }

            public IReadOnlyList<IChangesListItemInformation> Changes { get; }

            public string LastChangeToken { get; }
        }
    }
}
