/*
 * Exposes a site's users as a container that can be queried. A query runs a site user search and
 * wraps each hit in a SharePointUserItem whose field values are built before it is returned, and a
 * single user can be read by integer id or by email. Create, delete, save, read-all and title
 * requests throw NotSupportedException. Schema requests pass this handler itself as the location
 * to the shared schema provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Query;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.Exceptions;
using Cytefen.LocationData.SharePoint.List.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Query.Builders.UserSearchBuilder;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.User.Information;
using Cytefen.Logging;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Search;
using Cytefen.Restful.Shenanigans.Information.User;
using Cytefen.Restful.Shenanigans.Information.Web;

namespace Cytefen.LocationData.SharePoint.User
{
    public class SharePointUserHandler :
        IHandler,
        ICreateContainer,
        ICreateContainerItem,
        IDelete,
        IQueryPaged,
        IReadAllPaged,
        ISave,
        ISupportedFunctions,
        IContainerLocation,
        IHandlerItem,
        IFieldValuesItem,
        ISharePointSchemaProvider
    {

        /// <summary>
        /// Only IQueryPaged is advertised, even though the class implements more interfaces,
        /// several of whose methods throw NotSupportedException.
        /// </summary>
        public IReadOnlyList<Type> SupportedFunctions { get; } = new []
            {
                typeof(IQueryPaged),
            };

        #region Variables

        [NotNull]
        private readonly CytefenHttpClientProvider _httpClientProvider;
        [NotNull]
        private readonly ILogger _logger;
        /// <summary>
        /// Used as the default query scope, and its web URL is used for reads by id and by email.
        /// </summary>
        [NotNull]
        private readonly SharePointLocationInformation _siteLocationInformation;
        [NotNull]
        internal readonly SharePointSchemaProvider SchemaProvider;

        #endregion

        #region Constructor

        internal SharePointUserHandler(
            CytefenHttpClientProvider httpClientProvider,
            SharePointSchemaProvider schemaProvider,
            ILogger logger,
            SharePointLocationInformation siteLocationInformation)
        {
            this._httpClientProvider = httpClientProvider;
            this._logger = logger;
            this._siteLocationInformation = siteLocationInformation;
            this.SchemaProvider = schemaProvider;
        }

        #endregion

        #region Methods

        public SharePointLocationInformation UserLocationInformation { get; }

        public Task<IContainerLocation> CreateContainer(IContainerLocation parentContainer = null)
        {
            throw new NotSupportedException();
        }

        public Task<IContainerLocationItem> CreateItem(IContainerLocation parentContainer = null)
        {
            throw new NotSupportedException();
        }

        public Task Delete(IHandlerItem item)
        {
            throw new NotSupportedException();
        }

        private async Task<IPagedResult> QueryUsers(LocationDataQuery query, SharePointLocationInformation containerLocationInformation)
        {
            // The query is turned into search text first. The row limit falls back to 100 when the
            // query has no options or no RowLimit.
            string queryText = UserSearchQueryBuilder.CreateSearchText(query);
            var searchResult = await new SiteUserSearch(_httpClientProvider, containerLocationInformation.WebUrl, _logger).Execute(
                    queryText,
                    query.Options?.RowLimit ?? 100,
                    15,
                    1,
                    false
                 ).ConfigureAwait(false);

            // Only Items is filled. ToList runs the mapping right away, so every user item has its
            // field value collection built before the result is returned.
            var result = new PagedSharePointListQueryResult
            {
                Items = searchResult.Select(itm =>
                {
                    var userItem = new SharePointUserItem(this, new SharePointSiteUserInformation(itm));
                    userItem.CreateFieldValueCollection();
                    return userItem;
                }).ToList()
            };
            return result;
        }

        public Task<IPagedResult> QueryPaged(IQuery query, IScope scope = null)
        {
            // The scope is used only when it is a container location carrying SharePoint location
            // information. Any other scope, or null, falls back to the site location.
            var usedLocationInformation = ((scope as IContainerLocation)?.LocationInformation as SharePointLocationInformation) ?? _siteLocationInformation;
            // The cast throws InvalidCastException for any IQuery that is not a LocationDataQuery.
            return this.QueryUsers((LocationDataQuery)query, usedLocationInformation);
        }

        internal async Task<IHandlerItem> ReadItem(object identifier)
        {
            // Only a boxed int is accepted as an identifier. Any other type reaches the
            // ArgumentException below.
            if (identifier is int)
            {
                var id = (int)identifier;

                // The user is looked up on the site's web URL, whatever scope was used elsewhere.
                UserInformation user = await UserOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(_httpClientProvider).GetUserByIdAsync(this._siteLocationInformation.WebUrl, id);

                var userItem = new SharePointUserItem(this, new SharePointUserInformation(user));
                userItem.CreateFieldValueCollection();
                return userItem;
            }

            throw new ArgumentException($"Identifier {identifier.GetType()} not recognized as SharePoint userid");
        }

        public async Task<IHandlerItem> ReadUserByEmail(string email)
        {
            // The email is used as the search text with a row limit of 1, so at most the first
            // match becomes the user.
            var users = await new SiteUserSearch(_httpClientProvider, _siteLocationInformation.WebUrl, this._logger).Execute(
                email,
                1,
                15,
                15,
                false
            ).ConfigureAwait(false);

            var user = users.FirstOrDefault();
            // An empty search result is reported as UserNotFoundException rather than as a null
            // item.
            if (user == null)
            {
                throw new UserNotFoundException(email, null, null);
            }
            var userItem = new SharePointUserItem(this, new SharePointSiteUserInformation(user));
            userItem.CreateFieldValueCollection();
            return userItem;
        }

        public Task<IPagedResult> ReadAll(IContainerLocation parentContainer = null, int pageSize = 30)
        {
            throw new NotSupportedException();
        }

        public Task Save(IHandlerItem item, bool overWrite = false)
        {
            throw new NotSupportedException();
        }

        public IReadOnlyDictionary<string, IFieldValue> FieldValues { get; }
        public IHandler Handler => this;
        public ILocationInformation LocationInformation { get; }

        public Task<string> GetTitle()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The location argument is ignored. Fields are always requested for this handler itself.
        /// </summary>
        public Task<IReadOnlyDictionary<string, IField>> GetLocationFields(IContainerLocation location)
        {
            return this.SchemaProvider.GetLocationFields(this);
        }

        public Task<IReadOnlyList<IView>> GetLocationViews(IContainerLocation location, string viewType = "")
        {
            // Like GetLocationFields, this ignores the location argument and asks for this
            // handler's views with the given view type.
            return SchemaProvider.GetLocationViews(this, viewType);
        }
        #endregion
    }
}
