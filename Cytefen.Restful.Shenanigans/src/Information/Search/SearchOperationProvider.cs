/*
 * Runs a search one page at a time against a site's search endpoint. SearchPaged picks the first
 * start row and page size. SearchPageAsync builds the request body, gets a form digest, posts the
 * request, parses the reply with PostQueryResult.ParseJson and wraps it in a PostQueryResultPage.
 * While rows remain, that page's next-page delegate calls SearchPageAsync again with the same
 * query properties, the same row limit and an advanced start row, so each page is fetched only
 * when asked for.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using Cytefen.Restful.Shenanigans.Information.Search.SearchResult;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Search;

/// <summary>
/// Sends search requests (POST {site}/_api/search/postquery) built from <see cref="SearchQueryProperties"/>,
/// a page at a time.
/// </summary>
[PublicAPI]
public class SearchOperationProvider
{
    private const int DefaultRowLimit = 50;

    [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
    [NotNull] private readonly string _siteUrl;
    [NotNull] private readonly ILogger _logger;
    [NotNull] private readonly ContextInformationProvider _contextInformationProvider;

    public SearchOperationProvider([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] string siteUrl, [CanBeNull] ILogger? logger = null)
    {
        _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
        // A blank or whitespace url is rejected too, reported as ArgumentNullException.
        if (string.IsNullOrWhiteSpace(siteUrl)) throw new ArgumentNullException(nameof(siteUrl));
        _siteUrl = siteUrl;
        _logger = logger ?? LoggingTools.NullLoggerInstance;
        _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
    }

    /// <summary>
    /// The first page starts at <see cref="SearchQueryProperties.StartRow"/> (or 0) and holds
    /// <see cref="SearchQueryProperties.RowLimit"/> rows (or 50).
    /// </summary>
    [NotNull, ItemNotNull]
    public Task<PostQueryResultPage> SearchPaged([NotNull] SearchQueryProperties searchProperties, CancellationToken? cancellationToken = null)
    {
        if (searchProperties == null) throw new ArgumentNullException(nameof(searchProperties));
        return SearchPageAsync(searchProperties, searchProperties.StartRow ?? 0, searchProperties.RowLimit ?? DefaultRowLimit, cancellationToken);
    }

    private async Task<PostQueryResultPage> SearchPageAsync(SearchQueryProperties searchProperties, int startRow, int rowLimit, CancellationToken? cancellationToken)
    {
        var requestBody = SearchByQueryPropertiesBuilder.Build(searchProperties, startRow, rowLimit);
        var requestUrl = UrlTools.CombineUrls(_siteUrl, "_api/search/postquery");
        // The form digest is fetched for every page, before the client is obtained, and is sent in
        // X-RequestDigest.
        var contextInformation = await _contextInformationProvider.GetContextInformationAsync(_siteUrl, _logger).ConfigureAwait(false);

        _logger.Log($"Searching {requestUrl} from row {startRow}", Severity.Debug);

        string responseBody;
        using (var client = await _clientProvider.GetCytefenHttpClientAsync(_siteUrl).ConfigureAwait(false))
        {
            var content = new StringContent(requestBody, Encoding.UTF8);
            // The body goes out with the verbose JSON content type, while the reply is asked for
            // without metadata; ParseJson reads either shape.
            content.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;
            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl) { Content = content };
            request.Headers.Accept.ParseAdd("application/json;odata=nometadata");
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);

            // Cancellation is checked once, just before sending; SendAsync does not receive the
            // token.
            cancellationToken?.ThrowIfCancellationRequested();
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                // A failed status throws here, before the body is read.
                await response.ThrowExceptionOnFailAsync().ConfigureAwait(false);
                responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        var result = PostQueryResult.ParseJson(responseBody);
        var relevant = result.PrimaryQueryResult?.RelevantResults;
        // The next page starts after the rows actually returned, not after rowLimit. From row 100
        // with RowCount 20 and TotalRows 120, nextStartRow is 120, which is not below 120, so
        // there is no next page.
        var nextStartRow = startRow + (relevant?.RowCount ?? 0);
        // A page with zero rows ends paging even when TotalRows is larger, so the same start row
        // is never requested again.
        var hasMore = relevant != null && relevant.RowCount > 0 && nextStartRow < relevant.TotalRows;

        return new PostQueryResultPage(result,
            hasMore ? ct => SearchPageAsync(searchProperties, nextStartRow, rowLimit, ct) : null);
    }
}
