/*
 * Reads list field metadata over the SharePoint REST API and updates the choices of a choice
 * field. One provider per client provider is kept in a static cache for 24 hours. Each provider
 * holds its own field cache keyed by a normalized list or folder URL. The three
 * GetFieldInformationAsync overloads share that cache and fall back to
 * GetFieldInformationUncachedAsync, which gets the list's GUID from ListOperationProvider and
 * parses the list's fields XML. SetChoiceFieldChoicesAsync finds the context and the field, then
 * sends a JSON update. It reports any failure inside its try block as a result object instead of
 * throwing.
 */
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Field.Objects;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.UrlUtilities;

using JetBrains.Annotations;

using Microsoft.Extensions.Caching.Memory;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.Field
{
    [PublicAPI]
    public class FieldOperationProvider
    {
        [NotNull]
        private readonly CytefenHttpClientProvider _contextProvider;

        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        [NotNull]
        private readonly ListOperationProvider _listOperationProvider;

        /// <summary>
        /// Keyed by the CytefenHttpClientProvider object itself. After an entry expires, the next
        /// call builds a new provider whose field cache starts empty.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerAzureContextProviderListInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Verbose OData JSON, the format that accepts the __metadata type markers in the request
        /// body.
        /// </summary>
        [NotNull]
        internal static readonly string RequestContentType = "application/json;odata=verbose";

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        [NotNull]
        public static FieldOperationProvider GetOrCreateFieldInformationProviderForAzureContextProvider([NotNull] CytefenHttpClientProvider contextProvider)
        {
            if (contextProvider == null) { throw new ArgumentNullException(nameof(contextProvider)); }
            return PerAzureContextProviderListInformationCache.GetOrAdd(contextProvider, (ce) =>
            {
                // Runs only on a cache miss, so the 24-hour lifetime counts from creation and is
                // not renewed on later hits.
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new FieldOperationProvider(contextProvider);
            });
        }

        [NotNull]
        private readonly IAppCache _fieldInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        public FieldOperationProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _contextProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            // Both helper providers come from their own per-client caches, so providers built for
            // the same client share them.
            _listOperationProvider = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(clientProvider);
            _contextInformationProvider = Restful.Shenanigans.Information.Context.ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
        }

        /// <summary>Field information of the given list</summary>
        [NotNull, ItemNotNull]
        public Task<IReadOnlyList<IField>> GetFieldInformationAsync([NotNull] ISharePointList listInformation)
        {
            if (listInformation == null) { throw new ArgumentNullException(nameof(listInformation)); }
            var webUrl = listInformation.ParentWebUrl;
            var listUrl = listInformation.RootFolder?.ServerRelativeUrl;
            // When RootFolder is null, listUrl is null and is passed as it is to the key
            // normalization and the uncached lookup.
            var cacheKey = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listUrl);
            return _fieldInformationCache.GetOrAddAsync(cacheKey, (ce) =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return GetFieldInformationUncachedAsync(webUrl, listUrl);
            });
        }

        /// <summary>Return field information given the URL to a list/library or list folder</summary>
        /// <param name="listOrFolderUrl">Full URL to a list or list folder</param>
        [NotNull, ItemNotNull]
        public Task<IReadOnlyList<IField>> GetFieldInformationAsync([NotNull] string listOrFolderUrl)
        {
            // Unlike the ISharePointList overload, this one has no null check of its own.
            var cacheKey = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listOrFolderUrl);
            return _fieldInformationCache.GetOrAddAsync(cacheKey, async (ce) =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                // Only a list or folder URL is given here, so the web URL is taken from the
                // context information for that URL.
                var ctx = await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl).ConfigureAwait(false);
                var webFullUrl = ctx.WebFullUrl;
                var listUrl = listOrFolderUrl;
                return await GetFieldInformationUncachedAsync(webFullUrl, listUrl).ConfigureAwait(false);
            });
        }

        public async Task<SetChoiceFieldChoicesResult> SetChoiceFieldChoicesAsync(
            [NotNull] string webOrlistOrFolderUrl,
            [NotNull] string fieldInternalName,
            [NotNull] IEnumerable<string> choices)
        {
            if (webOrlistOrFolderUrl == null) { throw new ArgumentNullException(nameof(webOrlistOrFolderUrl)); }
            if (fieldInternalName == null) { throw new ArgumentNullException(nameof(fieldInternalName)); }
            if (choices == null) { throw new ArgumentNullException(nameof(choices)); }
            try
            {
                // The trailing slash is trimmed so the comparison below can match, for example
                // "/sites/a/" becomes "/sites/a".
                webOrlistOrFolderUrl = webOrlistOrFolderUrl.TrimEnd('/');
                var contextInfo = await _contextInformationProvider.GetContextInformationAsync(webOrlistOrFolderUrl).ConfigureAwait(false);
                var webRelativeUrl = UrlTools.MakeUrlRelativeToBaseUrl(new Uri(contextInfo.SiteFullUrl).GetLeftPart(UriPartial.Authority), contextInfo.WebFullUrl).TrimEnd('/');
                var isWebField = string.Equals(webOrlistOrFolderUrl, webRelativeUrl, StringComparison.OrdinalIgnoreCase);

                using (var client = await _contextProvider.GetCytefenHttpClientAsync(contextInfo.WebFullUrl).ConfigureAwait(false))
                {
                    // Throws ArgumentException when no field has that internal name. The catch
                    // below turns this into a failed result.
                    var fieldInfo = await GetFieldInfo(webOrlistOrFolderUrl, fieldInternalName, contextInfo, isWebField, client);

                    // By default the request targets the web's field collection. For list or
                    // folder URLs it is replaced by the list's field collection, addressed by the
                    // list GUID.
                    var url = UrlTools.CombineUrls(contextInfo.WebFullUrl, $"_api/web/fields(guid'{fieldInfo.Id}')");
                    if (!isWebField)
                    {
                        var listInfo = await _listOperationProvider.GetListInformationAsync(webOrlistOrFolderUrl).ConfigureAwait(false);
                        url = UrlTools.CombineUrls(contextInfo.WebFullUrl, $"_api/web/Lists(guid'{listInfo.Id}')/fields(guid'{fieldInfo.Id}')");
                    }

                    #region Create request JSON

                    // JsonConvert.ToString quotes and escapes each choice, so a and b"c become
                    // "a", "b\"c". An empty sequence gives "results": [].
                    var choicesArray = string.Join(", ", choices.Select(c => JsonConvert.ToString(c)));
                    var jsonRequest = @"
                    {
                        ""__metadata"" : {
                            ""type"" : ""SP.FieldChoice""
                        },
                        ""Choices"": {
                            ""__metadata"" : {
                                ""type"" : ""Collection(Edm.String)""
                            },
                            ""results"": [" + choicesArray + @"]
                        }
                    }
                    ";
                    #endregion

                    // Web columns are refused before anything is sent, and the caller gets a
                    // failed result.
                    if (isWebField)
                    {
                        throw new NotSupportedException("SetChoiceFieldChoicesAsync does not support updating web fields, since we cannot push changes to lists/subwebs yet");
                    }

                    // A POST carrying X-HTTP-Method PATCH updates only the properties sent in the
                    // body. If-Match "*" matches any current version of the field, and
                    // X-RequestDigest carries the form digest that SharePoint requires for writes.
                    using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        request.Content = new StringContent(jsonRequest);
                        request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(RequestContentType);
                        request.Headers.Add("X-RequestDigest", contextInfo.FormDigestValue);
                        request.Headers.Add("X-HTTP-Method", "PATCH");
                        request.Headers.Add("If-Match", "*");
                        // The response is disposed unread. Success here only means SendAsync
                        // returned without throwing.
                        using (var response = await client.SendAsync(request).ConfigureAwait(false))
                        {
                        }
                    }

                }
                return new SetChoiceFieldChoicesResult();
            }
            catch (Exception ce)
            {
                return new SetChoiceFieldChoicesResult(ce);
            }
        }

        /// <summary>
        /// Downloads the whole field collection of the web or list and picks the first field whose
        /// internal name matches, ignoring case.
        /// </summary>
        private async Task<IField> GetFieldInfo(
            string webOrlistOrFolderUrl,
            string fieldInternalName,
            IContextInformation contextInfo,
            bool isWebField,
            Cytefen.HttpClients.CytefenHttpClient client)
        {
            var fieldInfoUrl = UrlTools.CombineUrls(contextInfo.WebFullUrl, $"_api/web/fields");
            if (!isWebField)
            {
                var listInfo = await _listOperationProvider.GetListInformationAsync(webOrlistOrFolderUrl).ConfigureAwait(false);
                fieldInfoUrl = UrlTools.CombineUrls(contextInfo.WebFullUrl, $"_api/web/Lists(guid'{listInfo.Id}')/fields");
            }
            var getFieldsXml = await client.GetXElementAsync(fieldInfoUrl).ConfigureAwait(false);
            var fields = FieldInformation.RestXmlFactory.CreateFieldInformationCollection(getFieldsXml);
            var fieldInfo = fields.FirstOrDefault(fld => string.Equals(fld.InternalName, fieldInternalName, StringComparison.OrdinalIgnoreCase));
            if (fieldInfo == null)
            {
                throw new ArgumentException($"{nameof(fieldInternalName)} was not found in {webOrlistOrFolderUrl}", nameof(fieldInternalName));
            }

            return fieldInfo;
        }

        /// <summary>Field information by web URL and list URL</summary>
        /// <param name="listUrl">List's URL - the URL does not have to be the root folder of the list</param>
        [NotNull, ItemNotNull]
        public Task<IReadOnlyList<IField>> GetFieldInformationAsync([NotNull] string webUrl, [NotNull] string listUrl)
        {
            var cacheKey = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listUrl);
            return _fieldInformationCache.GetOrAddAsync(cacheKey, (ce) =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return GetFieldInformationUncachedAsync(webUrl, listUrl);
            });
        }

        /// <summary>Field information by web URL and list URL</summary>
        /// <param name="listUrl">List's URL - the URL does not have to be the root folder of the list</param>
        [NotNull, ItemNotNull]
        public async Task<IReadOnlyList<IField>> GetFieldInformationUncachedAsync([NotNull] string webUrl, [NotNull] string listUrl)
        {
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                var listInformation = await _listOperationProvider.GetListInformationAsync(listUrl).ConfigureAwait(false);
                var fieldInformationPath = UrlTools.CombineUrls(webUrl, $"_api/web/Lists(guid'{listInformation.Id}')/fields");
                var xml = await client.GetXElementAsync(fieldInformationPath).ConfigureAwait(false);
                return FieldInformation.RestXmlFactory.CreateFieldInformationCollection(xml);
            }
        }
    }
}
