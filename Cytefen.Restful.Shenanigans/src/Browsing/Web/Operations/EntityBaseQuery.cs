using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Information.Query;
using Cytefen.HttpClients;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Operations
{
    /// <summary>  
    ///  Internal class for building basic type queries    
    ///  Extensible for different query types   
    /// <example>Web Query with a different rest url, etc</example>
    /// </summary>
    /// <param name="clientProvider">http client provider</param>
    /// <param name="restEntityEndpoint">rest url to _api/web/lists </param>
    /// <typeparam name="T">Entity Type to Return</typeparam>
    internal abstract class EntityBaseQuery<T>
    {
        protected abstract T ProcessItem(XElement element);

        protected readonly CytefenHttpClientProvider ClientProvider;
        private readonly string _restEntityEndpoint;

        protected EntityBaseQuery(CytefenHttpClientProvider clientProvider, string restEntityEndpoint)
        {
            ClientProvider = clientProvider;
            _restEntityEndpoint = restEntityEndpoint;
        }

        // ReSharper disable InconsistentNaming
        internal static class XmlNames
        {
            [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
            [NotNull] public static readonly XName Entry = RootNameSpace + "entry";
        }
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Request items from SharePoint
        /// </summary>
        /// <param name="webUrl">Url of web to Query ( SPWeb )</param>
        /// <param name="rowLimit">Results to Return</param> 
        /// <param name="restQuery">Rest Query to Filter Results</param>
        /// <param name="pagingToken">Pagination Information</param>
        /// <param name="cancellationToken">cancellation token</param>
        public async Task<EntityResultPage<T>> GetItemsAsync([NotNull] string webUrl, int rowLimit = 100,
            [CanBeNull] string restQuery = null, [CanBeNull] RestQueryPagingToken pagingToken = null, CancellationToken? cancellationToken = null)
        {
            var result = new EntityResultPage<T>();
            // The "?" is always added, so a null restQuery leaves "?" followed straight by "&" and
            // the paging parameters.
            var restUrl = webUrl + "/" + _restEntityEndpoint + "?" + restQuery;

            // add a little extra to the row limit if paging, for paging nav
            pagingToken ??= new RestQueryPagingToken(0, rowLimit);
            // One row more than rowLimit is asked for; if it arrives, there is another page
            // without a separate count query.
            restUrl = $"{restUrl}&{pagingToken.WithPlusOneTake()}";

            // The client is disposed when the method returns, after the response has been read.
            using var cytefenClient = await ClientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);

            var element = await cytefenClient.GetXElementAsync(restUrl).ConfigureAwait(false);

            // Cancellation is only checked after the request finishes, so a slow request is not
            // cut short.
            cancellationToken?.ThrowIfCancellationRequested();

            // A null response leaves Items null rather than empty.
            var entires = element?.Elements(XmlNames.Entry).ToList();
            var list = entires?.Select(ProcessItem).ToList();


            // Only a result larger than rowLimit means more pages; exactly rowLimit or fewer ends
            // paging.
            if (list != null && list.Count > rowLimit)
            {
                // set token for next query, add rowlimit to skip
                result.Items = list.Take(rowLimit).ToList();
                var currentSkip = pagingToken.Skip;
                var currentTake = rowLimit;

                // The next skip advances by rowLimit, not by the rowLimit + 1 fetched, so the
                // extra row comes back first on the next page.
                var nextPageToken = new RestQueryPagingToken(currentSkip + currentTake, rowLimit);

                // The closure captures url, query and token, so each page fetches the next one
                // lazily.
                result.GetNextPageWithCancelSupport = cancelToken =>
                {
                    // return new page with next page token
                    return GetItemsAsync(webUrl, rowLimit, restQuery, nextPageToken, cancelToken);
                };
                return result;
            }

            result.Items = list;
            return result;
        }
    }
}
