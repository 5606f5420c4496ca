/*
 * Browses lists and webs under a site address by merging a default filter with the caller's
 * criteria, building an OData query string and passing it to a paged query operation. Both paths
 * share the same steps: add the default filter with And, check the names against the reflected
 * schema, make sure ID is selected, build the query, then request one page. The list path also
 * expands RootFolder and its Properties; the web path does not. When no page size is given, both
 * use 50.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Browsing.Web.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Web.Operations;
using Cytefen.Restful.Shenanigans.Browsing.Web.Query;
using Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder;
using Cytefen.Restful.Shenanigans.Browsing.Web.Schema;
using Cytefen.Restful.Shenanigans.Information.Web;

namespace Cytefen.Restful.Shenanigans.Browsing.Web
{
    public class WebBrowsingOperationsProvider
    {
        /// <summary>
        /// Both operations are created once in the constructor from the same client provider and
        /// reused on every call.
        /// </summary>
        private readonly WebQueryOperation _webQueryOperation;
        private readonly ListQueryOperation _listQueryOperation;

        public WebBrowsingOperationsProvider(CytefenHttpClientProvider clientProvider)
        {
            if (clientProvider == null) throw new ArgumentNullException(nameof(clientProvider));
            _listQueryOperation = new ListQueryOperation(clientProvider);
            _webQueryOperation = new WebQueryOperation(clientProvider);
        }

        /// <summary>
        /// Wraps the loose arguments in a RestQuery and calls the RestQuery overload.
        /// </summary>
        public Task<EntityResultPage<ListBrowsingInformation>> GetListsAsync(string webUrl, BaseFilterCriteria filter,
            IReadOnlyList<string>? selectFields = null, IReadOnlyList<OrderByCriteria>? orderBy = null,
            int? pageSize = null, ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            var restQuery = new RestQuery(filter, selectFields, orderBy);
            return GetListsAsync(webUrl, restQuery, pageSize, logger, cancellationToken);
        }

        public async Task<EntityResultPage<ListBrowsingInformation>> GetListsAsync(string webUrl, RestQuery? restQuery = null,
            int? pageSize = null, ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(webUrl)) throw new ArgumentNullException(nameof(webUrl));

            const int defaultPageSize = 50;

            // The default filter always applies. A caller's filter is added with And, so Hidden
            // lists cannot be returned even if the caller asks for them.
            BaseFilterCriteria finalFilter = DefaultListFilter.Create();
            if (restQuery?.Filter != null)
            {
                finalFilter = new CombineFilterCriteria(CombineOperator.And, finalFilter, restQuery.Filter);
            }

            var schema = WebBrowsingSchemaProvider.GetListFields();

            // Copies the list so that adding ID does not change the caller's RestQuery. When the
            // copy is null, no $select is sent.
            var selectFields = restQuery?.SelectFields?.ToList();
            
            // The Contains check is case-sensitive. For example, ["Title"] becomes ["Title","ID"],
            // but ["Title","Id"] also gets "ID" added.
            if (selectFields != null && !selectFields.Contains("ID"))
            {
                selectFields.Add("ID");
            }

            // Asks the server to include each list's root folder and its property bag. These names
            // are not checked against the schema.
            var expandFields = new List<string>()
            {
                "RootFolder",
                "RootFolder/Properties"
            };

            // Throws ArgumentException here if any select or sort field is not a ListInformation
            // property.
            var query = RestQueryBuilder.CreateQuery(schema, finalFilter,
                selectFields,
                restQuery?.OrderBy, expandFields);

            var page = await _listQueryOperation.GetItemsAsync(webUrl, pageSize ?? defaultPageSize, query,
                cancellationToken: cancellationToken);

            return page;
        }

        /// <summary>
        /// Builds a RestQuery from the loose arguments and calls GetWebsAsync.
        /// </summary>
        public Task<EntityResultPage<WebInformation>> GetWebAsync(string webUrl, BaseFilterCriteria filter,
            IReadOnlyList<string>? selectFields = null, IReadOnlyList<OrderByCriteria>? orderBy = null,
            int? pageSize = null, ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            var restQuery = new RestQuery(filter, selectFields, orderBy);
            return GetWebsAsync(webUrl, restQuery, pageSize, logger, cancellationToken);
        }

        public async Task<EntityResultPage<WebInformation>> GetWebsAsync(string webUrl, RestQuery? restQuery = null,
            int? pageSize = null, ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(webUrl)) throw new ArgumentNullException(nameof(webUrl));

            const int defaultPageSize = 50;

            // Webs whose WebTemplate is "APP" are always left out, and a caller's filter is added
            // with And.
            BaseFilterCriteria finalFilter = DefaultWebFilter.Create();
            if (restQuery?.Filter != null)
            {
                finalFilter = new CombineFilterCriteria(CombineOperator.And, finalFilter, restQuery.Filter);
            }

            var schema = WebBrowsingSchemaProvider.GetWebFields();

            var selectFields = restQuery?.SelectFields?.ToList();

            if (selectFields != null && !selectFields.Contains("ID"))
            {
                selectFields.Add("ID");
            }

            // No expand list is passed, so a web query has only filter, select and orderby pieces.
            var query = RestQueryBuilder.CreateQuery(schema, finalFilter,
                selectFields,
                restQuery?.OrderBy);

            var page = await _webQueryOperation.GetItemsAsync(webUrl, pageSize ?? defaultPageSize, query,
                cancellationToken: cancellationToken);

            return page;
        }

        /// <summary>
        /// Builds a new dictionary by reflection on every call.
        /// </summary>
        public IReadOnlyDictionary<string, IBrowsingField> GetListFields()
        {
            return WebBrowsingSchemaProvider.GetListFields();
        }

        public IReadOnlyDictionary<string, IBrowsingField> GetWebFields()
        {
            return WebBrowsingSchemaProvider.GetWebFields();
        }
    }
}
