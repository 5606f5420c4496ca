/*
 * Pages through the lists of a web that match an OData filter. Execute builds the query string,
 * logs it and hands it, with the row limit, to the private ListsQuery, an EntityBaseQuery aimed at
 * _api/web/lists whose ProcessItem turns each XML element into ListInformation. The page that
 * comes back is wrapped in ListInformationQueryResultPage. Its GetNextPage delegate wraps the
 * following page the same way, so callers follow it until it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Browsing.Web.Operations;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Query
{
    /// <summary>
    /// Reads the lists of a web that match an OData filter (GET {web}/_api/web/lists?$filter=...&amp;$expand=RootFolder),
    /// a page of <c>rowLimit</c> lists at a time.
    /// </summary>
    [PublicAPI]
    public class ListInformationQuery
    {
        [NotNull] private readonly ListsQuery _query;
        [NotNull] private readonly string _webUrl;
        [NotNull] private readonly ILogger _logger;

        public ListInformationQuery([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] string webUrl, [CanBeNull] ILogger logger)
        {
            _query = new ListsQuery(clientProvider ?? throw new ArgumentNullException(nameof(clientProvider)));
            _webUrl = webUrl ?? throw new ArgumentNullException(nameof(webUrl));
            _logger = logger ?? LoggingTools.NullLoggerInstance;
        }

        [NotNull, ItemNotNull]
        public async Task<ListInformationQueryResultPage> Execute([CanBeNull] string restFilterExpression, int rowLimit)
        {
            // RootFolder is always expanded, so each list's root folder comes back in the same
            // response. A blank filter gives just "$expand=RootFolder". Example: "Hidden eq false"
            // gives "$filter=Hidden eq false&$expand=RootFolder". The filter is inserted exactly
            // as given.
            var restQuery = string.IsNullOrWhiteSpace(restFilterExpression)
                ? "$expand=RootFolder"
                : $"$filter={restFilterExpression}&$expand=RootFolder";
            _logger.Log($"Querying lists of {_webUrl}: {restQuery}", Severity.Debug);

            return new ListInformationQueryResultPage(await _query.GetItemsAsync(_webUrl, rowLimit, restQuery).ConfigureAwait(false));
        }

        private class ListsQuery : EntityBaseQuery<ListInformation>
        {
            public ListsQuery(CytefenHttpClientProvider clientProvider) : base(clientProvider, "_api/web/lists")
            {
            }

            /// <summary>
            /// Any null this yields is dropped by the page wrapper.
            /// </summary>
            protected override ListInformation ProcessItem(XElement element) =>
                ListInformation.RestXmlFactory.CreateListInformationByType<ListInformation>(element);
        }
    }

    /// <summary>
    /// One page of <see cref="ListInformationQuery"/>; <see cref="GetNextPage"/> is set while lists remain.
    /// </summary>
    [PublicAPI]
    public class ListInformationQueryResultPage
    {
        internal ListInformationQueryResultPage([NotNull] EntityResultPage<ListInformation> page)
        {
            // Null Items count as empty and null entries are dropped, so a page can hold fewer
            // than rowLimit lists even when more pages follow.
            Items = (page.Items ?? new List<ListInformation>()).Where(i => i != null).ToList();
            // The delegate captures this page and wraps the next one in a new page. That page
            // repeats this check, so the chain ends at the last page.
            if (page.HasMorePages)
                GetNextPage = async () => new ListInformationQueryResultPage(await page.GetNextPageAsync().ConfigureAwait(false));
        }

        [NotNull, ItemNotNull]
        public IReadOnlyList<ListInformation> Items { get; }

        /// <summary>
        /// Derived from GetNextPage, so the two always agree.
        /// </summary>
        public bool HasMorePages => GetNextPage != null;

        [CanBeNull]
        public Func<Task<ListInformationQueryResultPage>> GetNextPage { get; }
    }
}
