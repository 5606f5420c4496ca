/*
 * Pages through the sub webs of a web that match an OData filter. Execute turns the filter into a
 * query string or null, logs it, and passes it with the row limit to a WebQueryOperation. The
 * EntityResultPage it returns is wrapped in WebInformationQueryResultPage. That wrapper drops null
 * webs and exposes the next page as a delegate that wraps its result the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Browsing.Web.Operations;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Query
{
    /// <summary>
    /// Reads the sub webs of a web that match an OData filter (GET {web}/_api/web/webinfos?$filter=...),
    /// a page of <c>rowLimit</c> webs at a time.
    /// </summary>
    [PublicAPI]
    public class WebInformationQuery
    {
        [NotNull] private readonly WebQueryOperation _query;
        [NotNull] private readonly string _webUrl;
        [NotNull] private readonly ILogger _logger;

        public WebInformationQuery([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] string webUrl, [CanBeNull] ILogger logger)
        {
            _query = new WebQueryOperation(clientProvider ?? throw new ArgumentNullException(nameof(clientProvider)));
            _webUrl = webUrl ?? throw new ArgumentNullException(nameof(webUrl));
            _logger = logger ?? LoggingTools.NullLoggerInstance;
        }

        [NotNull, ItemNotNull]
        public async Task<WebInformationQueryResultPage> Execute([CanBeNull] string restFilterExpression, int rowLimit)
        {
            // There is no $expand here, so a blank filter passes null as the query. Example:
            // "Title eq 'HR'" gives "$filter=Title eq 'HR'", inserted as given. When the query is
            // null, the log line ends after the colon.
            var restQuery = string.IsNullOrWhiteSpace(restFilterExpression) ? null : $"$filter={restFilterExpression}";
            _logger.Log($"Querying webs of {_webUrl}: {restQuery}", Severity.Debug);

            return new WebInformationQueryResultPage(await _query.GetItemsAsync(_webUrl, rowLimit, restQuery).ConfigureAwait(false));
        }
    }

    /// <summary>
    /// One page of <see cref="WebInformationQuery"/>; <see cref="GetNextPage"/> is set while webs remain.
    /// </summary>
    [PublicAPI]
    public class WebInformationQueryResultPage
    {
        internal WebInformationQueryResultPage([NotNull] EntityResultPage<WebInformation> page)
        {
            // Null Items count as empty and null webs are dropped, so Items can be shorter than
            // rowLimit while more pages remain.
            Items = (page.Items ?? new List<WebInformation>()).Where(i => i != null).ToList();
            // Set only when more pages exist. Each next page repeats this check, so following
            // GetNextPage stops at the last page.
            if (page.HasMorePages)
                GetNextPage = async () => new WebInformationQueryResultPage(await page.GetNextPageAsync().ConfigureAwait(false));
        }

        [NotNull, ItemNotNull]
        public IReadOnlyList<WebInformation> Items { get; }

        /// <summary>
        /// Derived from GetNextPage, so the two always agree.
        /// </summary>
        public bool HasMorePages => GetNextPage != null;

        [CanBeNull]
        public Func<Task<WebInformationQueryResultPage>> GetNextPage { get; }
    }
}
