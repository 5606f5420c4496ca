/*
 * Fetches one page of list items from a SharePoint-style REST endpoint by POSTing to
 * GetListUsingPath/RenderListDataAsStream, and hands back further pages on demand. The public
 * GetItemsAsync overloads check their input, and one of them turns filter, sort, search and paging
 * options into a URL query, then both call GetNextPageAsync. That method may send several requests
 * until enough rows have been gathered. It splits the rows into the page itself and a carry-over
 * for the next page. Each page it returns holds closures that call GetNextPageAsync again with
 * that page as state, so pages must be walked in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.RenderList.Objects;
using Cytefen.Restful.Shenanigans.JsonObjectStructures;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;


namespace Cytefen.Restful.Shenanigans.Information.RenderList
{
    public class RenderListDataAsStream
    {
        private static class HtmlRequestHeaderNames
        {
            [NotNull]
            public static readonly string XHTTPMethod = "X-HTTP-Method";
        }

        private static class HtmlRequestHeaderValues
        {
            [NotNull]
            internal static readonly string ApplicationJsonOdataVerbose = "application/json;odata=verbose";
            [NotNull]
            public static readonly string Post = "POST";
        }


        /// <summary>
        /// Caps the number of follow-up requests one page may make; null leaves that count
        /// unlimited, as explained at the loop test below.
        /// </summary>
        private readonly int? _maximumRequestAttempts;
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull]
        private readonly Cytefen.Logging.ILogger _logger;
        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        public RenderListDataAsStream(CytefenHttpClientProvider clientProvider,
                                      Cytefen.Logging.ILogger logger = null,
                                      int? maximumRequestAttempts = null)
        {
            this._clientProvider = clientProvider;
            // Callers may omit the logger; a null-object logger stands in so later logging calls
            // need no null checks.
            this._logger = logger ?? Tools.LoggingTools.NullLoggerInstance;
            // Used only when no web URL is given, to find the web that owns the list or folder.
            this._contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(this._clientProvider);
            this._maximumRequestAttempts = maximumRequestAttempts;
        }

        public Task<RenderListDataResultPage> GetItemsAsync(string listOrFolderUrl,
                                                            RenderListDataAsStreamParameters renderAsStreamParameters = null,
                                                            int pageSize = 30,
                                                            Guid? viewId = null,
                                                            string refinerUrlFilterExpression = null,
                                                            string orderByUrlExpression = null,
                                                            string freeTextSearch = null,
                                                            string paginationToken = null,
                                                            string webUrl = null,
                                                            CancellationToken? cancellationToken = null)
        {
            // Whitespace-only URLs are rejected with ArgumentNullException as well as null ones.
            if (String.IsNullOrWhiteSpace(listOrFolderUrl))
            {
                throw new ArgumentNullException(nameof(listOrFolderUrl));
            }

            CytefenUrl cytefenUrl = listOrFolderUrl;
            // Every option goes into a single query string, including pageSize as the row limit
            // override and the new-experience flag forced to true; GetNextPageAsync later prefixes
            // the result with "&".
            string urlFilterExpression = new UrlParametersBuilder().WithViewId(viewId)
                                                                   .WithFolderUrl(cytefenUrl?.GetHostRelativeUrl())
                                                                   .WithRefinerFilter(refinerUrlFilterExpression)
                                                                   .WithOrderBy(orderByUrlExpression)
                                                                   .WithOverrideRowLimit(pageSize)
                                                                   .WithFreeTextSearch(freeTextSearch)
                                                                   .WithPaginationToken(paginationToken)
                                                                   .WithTryNewExperienceSingle(true)
                                                                   .Build();

            return this.GetNextPageAsync(listOrFolderUrl: listOrFolderUrl,
                                         pageSize: pageSize,
                                         renderAsStreamParameters: renderAsStreamParameters,
                                         urlFilter: urlFilterExpression,
                                         webUrl: webUrl,
                                         cancellationToken: cancellationToken);
        }

        /// <summary>
        /// This overload sends no URL filter, so the query is shaped only by the request body; the
        /// parameters object is therefore required here, unlike in the other overload.
        /// </summary>
        public Task<RenderListDataResultPage> GetItemsAsync(string listOrFolderUrl,
                                                            RenderListDataAsStreamParameters renderAsStreamParameters,
                                                            int pageSize = 30,
                                                            string webUrl = null,
                                                            CancellationToken? cancellationToken = null)
        {
            if (renderAsStreamParameters == null)
            {
                throw new ArgumentNullException(nameof(renderAsStreamParameters));
            }

            return GetNextPageAsync(listOrFolderUrl: listOrFolderUrl,
                                    pageSize: pageSize,
                                    renderAsStreamParameters: renderAsStreamParameters,
                                    webUrl: webUrl,
                                    cancellationToken: cancellationToken);
        }

        /// <summary>
        /// With currentPage null it builds the first request from urlFilter. Otherwise it continues
        /// from the page's carry-over items and NextPageToken. It loops while the server offers
        /// more rows and the page is not yet full. It returns at most pageSize items, and the
        /// surplus is kept for the following call.
        /// </summary>
        private async Task<RenderListDataResultPage> GetNextPageAsync(string listOrFolderUrl,
                                                                      int pageSize,
                                                                      RenderListDataAsStreamParameters renderAsStreamParameters = null,
                                                                      string urlFilter = null,
                                                                      RenderListDataResultPage currentPage = null,
                                                                      string webUrl = null,
                                                                      CancellationToken? cancellationToken = null)
        {
            RenderListDataResultPage page = new RenderListDataResultPage();

            var items = new List<ItemInformationWithMetadata>();
            // A null parameters object is replaced by a default one so CreateRequestBody can
            // always be called.
            renderAsStreamParameters = renderAsStreamParameters ?? new RenderListDataAsStreamParameters();

            if (webUrl == null)
            {
                ContextInformation contextInformation = await this._contextInformationProvider.GetContextInformationAsync(listOrFolderUrl, this._logger).ConfigureAwait(false);
                webUrl = contextInformation.WebFullUrl;
            }

            // The list URL ends up inside the quoted @l alias, so it is encoded for a resource
            // path, then escaped as a REST string literal, then URI-escaped.
            string escapedListUrl = listOrFolderUrl.EncodeCharactersForResourcePath();
            escapedListUrl = escapedListUrl.EncodeValueForRestStringParameter();
            escapedListUrl = Uri.EscapeUriString(escapedListUrl);

            string listRestUrl = UrlTools.CombineUrls(webUrl,
                                                      $"_api/web/GetListUsingPath(DecodedUrl=@l)/RenderListDataAsStream?@l='{escapedListUrl}'",
                                                      Array.Empty<string>());

            string nextPageToken;
            // First request to the server in this batch of requests
            if (currentPage == null)
            {
                urlFilter = !String.IsNullOrWhiteSpace(urlFilter)
                                ? "&" + urlFilter
                                : String.Empty;

                // Despite its name, nextPageToken holds the full request URL from here on.
                nextPageToken = listRestUrl + urlFilter;
            }
            // Either the first request exactly satisfied the page size and therefor has no next page token, or the second request didn't return the exact same number of results so it can still be satisfied with the page token of the first request.
            // currentPage.ItemsForNextPage being null happens when the first request in this method was also the first ever request such that the user had to actually call GetNextPage to get the results.
            else if (currentPage.NextPageToken == null)
            {
                // The server had no further token, so the carry-over is returned as-is with no
                // request; this page gets neither a token nor a GetNextPage closure, which ends
                // the paging.
                page.Items = currentPage.ItemsForNextPage;
                page.ResponseObject = currentPage.ResponseObject;
                return page;
            }
            else
            {
                items.AddRange(currentPage.ItemsForNextPage);
                // NextHref comes back as a query starting with '?', so that is trimmed and the
                // rest is appended with "&"; for example "?Paged=TRUE&p_ID=30" becomes listRestUrl
                // + "&Paged=TRUE&p_ID=30".
                nextPageToken = listRestUrl + "&" + currentPage.NextPageToken?.TrimStart('?');
            }

            string requestBody = renderAsStreamParameters.CreateRequestBody();
            // One content instance is attached to every request sent in the loop below.
            var content = new StringContent(requestBody, Encoding.UTF8);
            int requestAttempts = 0;
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(HtmlRequestHeaderValues.ApplicationJsonOdataVerbose);

            using (CytefenHttpClient client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                while (true)
                {
                    // Cancellation is checked before each send and after each response arrives;
                    // the send call itself is not given the token.
                    cancellationToken?.ThrowIfCancellationRequested();

                    var request = new HttpRequestMessage(HttpMethod.Post,
                                                         nextPageToken)
                                  {
                                      Content = content
                                  };

                    // Marks the request as a plain POST through the X-HTTP-Method header.
                    request.Headers.Add(HtmlRequestHeaderNames.XHTTPMethod,
                                        HtmlRequestHeaderValues.Post);

                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        cancellationToken?.ThrowIfCancellationRequested();

                        string jsonResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        RenderListDataAsStreamJsonResponse renderAsStreamResponse = RenderListDataAsStreamJsonResponse.Parse(jsonResponse);
                        // Each response replaces the previous one, so the page ends up holding the
                        // last response received.
                        page.ResponseObject = renderAsStreamResponse;
                        page.NumberOfRequestsExecuted++;

                        // Each row is wrapped with listRestUrl as its source; a response lacking
                        // ListData or Row gives null and adds nothing.
                        IReadOnlyCollection<ItemInformationWithMetadata> nextListOfItems = renderAsStreamResponse?.ListData?.Row?.Select(x => ItemInformationWithMetadata.RestJsonFactory.Create(listRestUrl, x))?.ToList();

                        // Sanity check on server data
                        if (nextListOfItems?.Count > 0)
                        {
                            items.AddRange(nextListOfItems);
                        }

                        // A pageSize of 0 means the server's RowLimit from the first response is
                        // used; the new value also flows into the Take/Skip split and into the
                        // next-page closures.
                        if (pageSize == 0)
                        {
                            pageSize = renderAsStreamResponse?.ListData?.RowLimit
                                       ?? throw new Exception("Unable to read row limit from list. Specify in query");
                        }

                        page.NextPageToken = renderAsStreamResponse?.ListData?.NextHref;

                        // The attempt counter only increments when the first two conditions hold.
                        // If _maximumRequestAttempts is null, the lifted comparison is false, so
                        // requests go on until the token runs out or the page fills. With a limit
                        // of 3, the third response raises the count to 3 and the loop stops.
                        if (page.NextPageToken != null
                         && items.Count < pageSize
                         && !(++requestAttempts >= _maximumRequestAttempts))
                        {
                            nextPageToken = listRestUrl + "&" + page.NextPageToken?.TrimStart('?');
                        }
                        // This can happen if:
                        // 1. The first request the server to read items from returned no next page token since it realized it wouldn't be able to exactly satisfy the page size
                        // 2. While processing this request, we find not enough items to satisfy the page size. In this case return all the items found so far, including zero items.
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // For example, with pageSize 30 and 45 collected rows, Items gets 30 and
            // ItemsForNextPage gets the other 15.
            page.Items = items.Take(pageSize).ToList();
            page.ItemsForNextPage = items.Skip(pageSize).ToList();

            // Closures are attached only if more data may exist, either a server token or
            // carried-over rows; callers can tell the last page by a null GetNextPage.
            if (page.NextPageToken != null || page.ItemsForNextPage.Count > 0)
            {
                // This variant passes webUrl as null, so the next call looks up the web URL again
                // through the context provider. The cancellable variant below reuses the one
                // already resolved.
                page.GetNextPage = () => this.GetNextPageAsync(listOrFolderUrl: listOrFolderUrl,
                                                               pageSize: pageSize,
                                                               renderAsStreamParameters: renderAsStreamParameters,
                                                               urlFilter: urlFilter,
                                                               currentPage: page,
                                                               webUrl: null);

                page.GetNextPageWithCancelSupport = cancellationTokenNext => this.GetNextPageAsync(listOrFolderUrl: listOrFolderUrl,
                                                                                                   pageSize: pageSize,
                                                                                                   renderAsStreamParameters: renderAsStreamParameters,
                                                                                                   urlFilter: urlFilter,
                                                                                                   currentPage: page,
                                                                                                   webUrl: webUrl,
                                                                                                   cancellationToken: cancellationTokenNext);
            }

            return page;
        }
    }
}
