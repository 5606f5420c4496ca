using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.RenderList;
using Cytefen.Restful.Shenanigans.Information.RenderList.Objects;

namespace Cytefen.LocationData.SharePoint.List.Query
{
    /// <summary>
    /// Reads the rows of one list, or of one folder in it, for a paged CAML view through
    /// RenderListDataAsStream.
    /// </summary>
    internal class RenderListDataAsStreamItemQuery
    {
        private const int DefaultRowLimit = 30;

        private readonly CytefenHttpClientProvider _httpClientProvider;
        private readonly string _webUrl;
        private readonly string _listUrl;
        private readonly int? _maximumRequestAttempts;
        private readonly bool _datesInUtc;
        private readonly ILogger _logger;

        public RenderListDataAsStreamItemQuery(CytefenHttpClientProvider httpClientProvider, string webUrl, string listUrl,
            int? maximumRequestAttempts, bool datesInUtc, ILogger logger)
        {
            _httpClientProvider = httpClientProvider ?? throw new ArgumentNullException(nameof(httpClientProvider));
            _webUrl = webUrl;
            _listUrl = listUrl;
            _maximumRequestAttempts = maximumRequestAttempts;
            _datesInUtc = datesInUtc;
            _logger = logger;
        }

        /// <summary>
        /// A null maximumRequestAttempts lets a page take as many requests as it needs to fill up.
        /// A blank folder reads the list root. The page size is the view's RowLimit; a page token
        /// from an earlier page continues after it.
        /// </summary>
        public async Task<RenderListDataAsStreamResultPage> Execute(XElement queryExpression, string folderUrl,
            string freeTextFilter, string pageToken)
        {
            var rowLimit = (int?)queryExpression?.Element(CamlNames.RowLimit) ?? DefaultRowLimit;

            var parameters = new RenderListDataAsStreamParameters
            {
                ViewXml = queryExpression,
                DatesInUtc = _datesInUtc
            };

            // The folder, when given, is the root the rows are read from.
            var listOrFolderUrl = string.IsNullOrWhiteSpace(folderUrl)
                ? _listUrl
                : UrlHelperMethods.CombineUrl(_listUrl, folderUrl);

            var page = await new RenderListDataAsStream(_httpClientProvider, _logger, _maximumRequestAttempts)
                .GetItemsAsync(listOrFolderUrl, parameters, rowLimit, null, null, null, freeTextFilter, pageToken, _webUrl)
                .ConfigureAwait(false);

            return CreatePage(page);
        }

        private static RenderListDataAsStreamResultPage CreatePage(RenderListDataResultPage page)
        {
            var result = new RenderListDataAsStreamResultPage
            {
                Items = page.Items?.ToList() ?? new List<Restful.Shenanigans.Information.Item.ItemInformationWithMetadata>(),
                NextPageToken = page.NextPageToken
            };

            if (page.GetNextPage != null)
                result.NextPageFactory = async () => CreatePage(await page.GetNextPage().ConfigureAwait(false));

            return result;
        }
    }
}
