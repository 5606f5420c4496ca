/*
 * Writes document links into a field of a SharePoint list item. Each
 * UpdateItemWithDocumentLinkAsync overload first builds link markup through
 * CreateDocumentLinkAsync, which fetches details from a DocLinkInformationProvider and renders one
 * HTML block per linked item. It then resolves the target item and hands a one-field update to
 * ItemOperationProvider. Instances are shared per CytefenHttpClientProvider through a static
 * cache, and the update methods report failures as a DocLinkResult instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.DocLinks;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.DocLinks;

public class DocLinkOperationProvider
{
    /// <summary>
    /// Shared instances are replaced 30 minutes after creation.
    /// </summary>
    private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromMinutes(30.0);

    [NotNull]
    private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    [NotNull]
    private readonly IAppCache _itemCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    [CanBeNull]
    private readonly ILogger _cytefenLogger;

    [NotNull]
    private readonly CytefenHttpClientProvider _cytefenHttpClientProvider;

    [NotNull]
    private readonly DocLinkInformationProvider _docLinkInformationProvider;

    /// <summary>
    /// The cache key is the client provider alone, so the instance keeps the logger given on the
    /// call that created it. Loggers passed on later calls are ignored until the entry expires.
    /// </summary>
    [NotNull]
    public static DocLinkOperationProvider GetOrCreateDocLinkOperationProvidersForAzureContextProvider(CytefenHttpClientProvider clientProvider, ILogger cytefenLogger = null)
    {
        if (clientProvider == null)
        {
            throw new ArgumentNullException("clientProvider");
        }

        return PerCytefenHttpClientProviderInstanceCache.GetOrAdd(clientProvider, delegate(ICacheEntry ce)
        {
            ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
            return new DocLinkOperationProvider(clientProvider, cytefenLogger);
        }) ?? throw new InvalidOperationException();
    }

    public DocLinkOperationProvider(CytefenHttpClientProvider cytefenHttpClientProvider, ILogger cytefenLogger = null)
    {
        _cytefenHttpClientProvider = cytefenHttpClientProvider ?? throw new ArgumentNullException("cytefenHttpClientProvider");
        _docLinkInformationProvider = DocLinkInformationProvider.GetOrCreateDocLinkInformationProvidersForAzureContextProvider(cytefenHttpClientProvider);
        _cytefenLogger = cytefenLogger;
    }

    /// <summary>
    /// Any exception from building the links, resolving the target or updating it is returned as a
    /// failed DocLinkResult rather than thrown. This includes the ArgumentNullException for an
    /// empty linkedItems.
    /// </summary>
    public async Task<DocLinkResult> UpdateItemWithDocumentLinkAsync(string targetItemUrl, IReadOnlyList<string> linkedItems, bool isMainDocument = false, bool overWriteVersion = true, string docLinkFieldName = "DocLink")
    {
        try
        {
            var documentLinkValue = await CreateDocumentLinkAsync(linkedItems, isMainDocument).ConfigureAwait(continueOnCapturedContext: false);
            var targetItemInformation = await _docLinkInformationProvider.GetFileInformationAsync(targetItemUrl, _cytefenLogger).ConfigureAwait(continueOnCapturedContext: false);
            // The target's list is identified by its root folder's server-relative URL and the
            // item by its Id.
            return await SetDocumentLinkValueAsync(targetItemInformation.ListInfo.RootFolder.ServerRelativeUrl, targetItemInformation.Id, documentLinkValue, overWriteVersion, docLinkFieldName).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (Exception exception)
        {
            return new DocLinkResult(exception);
        }
    }

    /// <summary>
    /// Same flow for generic list items: the linked items and the target are addressed by Id within
    /// listUrl.
    /// </summary>
    public async Task<DocLinkResult> UpdateItemWithDocumentLinkAsync(string listUrl, int targetItemId, IReadOnlyList<int> linkedItemsId, bool isMainDocument = false, bool overWriteVersion = true, string docLinkFieldName = "DocLink")
    {
        try
        {
            var documentLinkValue = await CreateDocumentLinkAsync(listUrl, linkedItemsId, isMainDocument).ConfigureAwait(continueOnCapturedContext: false);
            var genericItemInformation = await _docLinkInformationProvider.GetGenericItemInformationAsync(listUrl, targetItemId, _cytefenLogger).ConfigureAwait(continueOnCapturedContext: false);
            return await SetDocumentLinkValueAsync(genericItemInformation.ListInfo.RootFolder.ServerRelativeUrl, genericItemInformation.Id, documentLinkValue, overWriteVersion, docLinkFieldName).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (Exception exception)
        {
            return new DocLinkResult(exception);
        }
    }

    public async Task<string> CreateDocumentLinkAsync(IReadOnlyList<string> linkedItems, bool isMainDocument = false)
    {
        // Null and empty input both throw ArgumentNullException.
        if (linkedItems == null || !linkedItems.Any())
        {
            throw new ArgumentNullException("linkedItems");
        }

        // File lookups run concurrently, and Task.WhenAll keeps the input order, so the joined
        // divs follow the order of linkedItems. A single failing lookup fails the whole call.
        return string.Join("", (await Task.WhenAll(linkedItems.Select((string i) => _docLinkInformationProvider.GetFileInformationAsync(i, _cytefenLogger))).ConfigureAwait(continueOnCapturedContext: false)).Select((DocLinkInformation l) => FileDocLinkFactory.Create(l, isMainDocument)));
    }

    public async Task<string> CreateDocumentLinkAsync([NotNull] string listUrl, [NotNull] IReadOnlyList<int> linkedItemsId, bool isMainDocument = false)
    {
        Guard.IsNotNullOrWhiteSpace(listUrl, "listUrl");
        Guard.IsNotNull(linkedItemsId, "linkedItemsId");
        Guard.IsNotEmpty(linkedItemsId, "linkedItemsId");
        // All ids are resolved in one call to the information provider, each result becomes one
        // div, and the pieces are joined with no separator.
        var docLinkDatas = (await _docLinkInformationProvider.GetGenericItemInformationAsync(listUrl, linkedItemsId, _cytefenLogger).ConfigureAwait(continueOnCapturedContext: false)).Select((DocLinkInformation i) => GenericListDocLinkFactory.Create(i, isMainDocument)).ToList();
        return string.Join("", docLinkDatas);
    }

    /// <summary>
    /// Wraps the value in a single-entry dictionary keyed by the field name and updates the item
    /// through the ItemOperationProvider shared for the same client provider. The returned metadata
    /// result becomes the DocLinkResult.
    /// </summary>
    private async Task<DocLinkResult> SetDocumentLinkValueAsync(string listUrl, int targetItemId, string docLinkValue, bool overWriteVersion, string docLinkFieldName)
    {
        var metaData = new Dictionary<string, object> {
            {
                docLinkFieldName,
                docLinkValue
            }
        };
        return new DocLinkResult(await ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(_cytefenHttpClientProvider).UpdateItemAsync(listUrl, targetItemId, metaData, overWriteVersion, _cytefenLogger).ConfigureAwait(continueOnCapturedContext: false));
    }
}
