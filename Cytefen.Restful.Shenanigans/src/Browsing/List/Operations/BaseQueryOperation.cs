/*
 * Fetches one page of list items for the query operations built on it. The web URL is resolved
 * first. The code then decides whether the query is recursive, and only then calls
 * RenderListDataAsStream. The list schema provider is taken from ListInformationProvider for the
 * given client provider and serves web URL, list URL and view lookups. A query counts as recursive
 * when the view XML in the parameters marks it so, or when the view named by viewId has a
 * recursive scope. In either case the folder URL is replaced by its list URL before the items
 * request is sent.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder;
using Cytefen.Restful.Shenanigans.Browsing.List.Query;
using Cytefen.Restful.Shenanigans.Browsing.List.Schema;
using Cytefen.Restful.Shenanigans.Information.RenderList;
using Cytefen.Restful.Shenanigans.Information.RenderList.Objects;
using System.Threading;
using System;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Operations
{
    internal abstract class BaseQueryOperation
    {
        protected readonly ILogger Logger;

        [NotNull] private readonly RenderListDataAsStream _renderListDataAsStream;

        [NotNull]
        protected readonly ListInformationProvider SharePointListSchema;

        protected BaseQueryOperation(
            CytefenHttpClientProvider clientProvider,
            ILogger logger,
            int maximumRequestAttempts = 5
        )
        {
            Logger = logger;

            // The request helper keeps the retry limit, which defaults to five attempts unless a
            // derived class passes another value.
            _renderListDataAsStream = new RenderListDataAsStream(clientProvider, logger, maximumRequestAttempts);
            SharePointListSchema = ListInformationProvider.GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(clientProvider);
        }

        protected async Task<RenderListDataResultPage> QueryItemsAsync(
            string listOrFolderUrl,
            int pageSize,
            RenderListDataAsStreamParameters parameters,
            Guid? viewId = null,
            string orderByUrlExpression = null,
            string freeTextFilter = null,
            string pageToken = null,
            CancellationToken? cancellationToken = null)
        {
            // The web URL is resolved from the URL as the caller gave it, before any swap to the
            // list URL below, and is passed through to GetItemsAsync.
            var webUrl = await SharePointListSchema.GetWebUrlByListOrFolderUrlAsync(listOrFolderUrl, Logger, cancellationToken).ConfigureAwait(false);

            // Parameters may be null, in which case null view XML is checked and only the view id
            // can make the query recursive.
            if (await IsRecursiveQueryOrViewAsync(listOrFolderUrl, parameters?.ViewXml, viewId).ConfigureAwait(false))
                listOrFolderUrl = await SharePointListSchema.GetListUrlAsync(listOrFolderUrl, Logger, cancellationToken).ConfigureAwait(false);

            var result = await _renderListDataAsStream.GetItemsAsync(listOrFolderUrl, parameters, pageSize, viewId, null, orderByUrlExpression, freeTextFilter, pageToken, webUrl, cancellationToken).ConfigureAwait(false);

            // A token cancelled while the request ran turns the finished result into an
            // OperationCanceledException; with no token the result is returned as is.
            cancellationToken?.ThrowIfCancellationRequested();

            return result;
        }

        private async Task<bool> IsRecursiveQueryOrViewAsync(string listOrFolderUrl, XElement viewXml, Guid? viewId = null, CancellationToken? cancellationToken = null)
        {
            // The XML is checked first, so a view already marked recursive in XML never costs a
            // schema lookup.
            if (CamlHelperMethods.IsRecursiveViewXml(viewXml))
                return true;

            // The && short-circuits, so no view is fetched when viewId is null.
            return viewId.HasValue && await IsRecursiveViewAsync(listOrFolderUrl, viewId.Value, cancellationToken).ConfigureAwait(false);
        }

        private async Task<bool> IsRecursiveViewAsync(string listOrFolderUrl, Guid viewId, CancellationToken? cancellationToken = null)
        {
            var viewInfo = await SharePointListSchema.GetViewByIdAsync(listOrFolderUrl, viewId, Logger, cancellationToken).ConfigureAwait(false);

            // Both RecursiveAll and Recursive scopes count; any other scope value, including the
            // default, is treated as non-recursive.
            return viewInfo.Scope == (int)ListViewScopes.RecursiveAll ||
                   viewInfo.Scope == (int)ListViewScopes.Recursive;
        }
    }
}
