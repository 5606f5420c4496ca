using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;
using Cytefen.Restful.Shenanigans.Information.RenderList.Objects;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Operations
{
    /// <summary>
    /// Reads a page of a list with a view built from a query. A query SharePoint refuses because it
    /// crosses the list view threshold (a filter or sort field without a usable index) is reported as
    /// <see cref="ExceedsListDisplayThresholdException"/>.
    /// </summary>
    internal class QueryWithIndexCreateDetectionOperation : BaseQueryOperation
    {
        private const int ListViewThresholdErrorCode = -2147024860;

        public QueryWithIndexCreateDetectionOperation(CytefenHttpClientProvider clientProvider, ILogger logger, int maximumRequestAttempts = 5)
            : base(clientProvider, logger, maximumRequestAttempts)
        {
        }

        public async Task<RenderListDataResultPage> QueryItemsAsync(string listOrFolderUrl, int pageSize, XElement viewXml, Guid? viewId = null,
            string freeTextFilter = null, CancellationToken? cancellationToken = null)
        {
            var parameters = new RenderListDataAsStreamParameters { ViewXml = viewXml };
            try
            {
                return await QueryItemsAsync(listOrFolderUrl, pageSize, parameters, viewId, null, freeTextFilter, null, cancellationToken).ConfigureAwait(false);
            }
            catch (HttpRequestExceptionWithCode e)
            {
                var sharePointCodeAndMessage = e.GetSharePointResponseAndCode();
                if (sharePointCodeAndMessage?.Code == ListViewThresholdErrorCode)
                    throw new ExceedsListDisplayThresholdException(sharePointCodeAndMessage);
                throw;
            }
        }
    }
}
