/*
 * Answers view and field schema requests by testing the runtime type of the location. List items
 * and root folders go to the asynchronous list schema provider. Webs and users go to static
 * providers, whose results are wrapped in completed tasks. Search requests go straight to the
 * search schema provider. A location of any other type throws NotImplementedException. The list
 * provider receives this instance in its constructor, so it can call back into this provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.SharePoint.List;
using Cytefen.LocationData.SharePoint.Schema.List;
using Cytefen.LocationData.SharePoint.Schema.Search;
using Cytefen.LocationData.SharePoint.Schema.Users;
using Cytefen.LocationData.SharePoint.Schema.Web;
using Cytefen.LocationData.SharePoint.Site;
using Cytefen.LocationData.SharePoint.User;
using Cytefen.Logging;

namespace Cytefen.LocationData.SharePoint.Schema
{
    internal class SharePointSchemaProvider : ILocationViewSchemaProvider, ILocationFieldSchemaProvider
    {
        public SharePointSchemaProvider(CytefenHttpClientProvider httpClientProvider, ILogger logger, SharePointDataSource sharePointDataSource)
        {
            _logger = logger;
            // The title cache is assigned on the next line, after the list provider is
            // constructed. While this provider is still being constructed, LocationTitleCache is
            // still null, so the list provider's constructor must not read it.
            ListSchemaProvider = new SharePointListSchemaProvider(httpClientProvider, this, sharePointDataSource, logger);
            LocationTitleCache = new LocationTitleCache();
            SearchSchemaProvider = new SharePointSearchSchemaProvider(sharePointDataSource);
        }

        /// <summary>
        /// Unlike the search provider, this field is not readonly, so code in the assembly can
        /// reassign it after construction.
        /// </summary>
        internal SharePointListSchemaProvider ListSchemaProvider;
        internal readonly SharePointSearchSchemaProvider SearchSchemaProvider;

        /// <summary>
        /// It is set once in the constructor and is get-only, so every caller that goes through
        /// this provider shares the same cache instance.
        /// </summary>
        internal LocationTitleCache LocationTitleCache { get; }

        public Task<IReadOnlyList<IView>> GetLocationViews(IContainerLocation location, string viewType = "")
        {
            // The first matching type test wins. A location type that derived from more than one
            // of these classes would be handled by the earlier branch.
            if (location is SharePointBaseListItem spBaseItem)
            {
                return ListSchemaProvider.GetViews(spBaseItem.ItemLocationInformation, viewType);
            }

            if (location is SharePointRootFolder spBaseRootFolder)
            {
                return ListSchemaProvider.GetViews(spBaseRootFolder.ItemLocationInformation, viewType);
            }

            if (location is SharePointWebItem spWebItem)
            {
                // The web provider is synchronous. Task.FromResult wraps its list in an already
                // completed task to fit the asynchronous interface.
                return Task.FromResult(SharePointWebSchemaProvider.GetViews(spWebItem.WebItemLocationInformation, viewType));
            }

            if (location is SharePointUserHandler spUserItem)
            {
                return Task.FromResult(SharePointUserSchemaProvider.GetViews(spUserItem.UserLocationInformation, viewType));
            }

            // Any location outside the four recognised types ends here. Callers get an exception
            // rather than an empty list.
            throw new System.NotImplementedException();
        }

        public Task<IReadOnlyList<IView>> GetSearchViews(IScope scope = null, string viewType = "")
        {
            // Both arguments, including a null scope, are forwarded unchanged.
            return SearchSchemaProvider.GetViews(scope, viewType);
        }

        public Task<IReadOnlyDictionary<string, IField>> GetLocationFields(IContainerLocation location)
        {
            if (location is SharePointBaseListItem spBaseItem)
            {
                return ListSchemaProvider.GetFields(spBaseItem.ItemLocationInformation);
            }

            if (location is SharePointRootFolder spBaseRootFolder)
            {
                return ListSchemaProvider.GetFields(spBaseRootFolder.ItemLocationInformation);
            }

            // Web and user fields are fixed, so unlike the view branches these do not need the
            // location's information.
            if (location is SharePointWebItem)
            {
                return Task.FromResult(SharePointWebSchemaProvider.GetFields());
            }

            if (location is SharePointUserHandler)
            {
                return Task.FromResult(SharePointUserSchemaProvider.GetFields());
            }

            throw new System.NotImplementedException();
        }

        public Task<IReadOnlyDictionary<string, IField>> GetSearchFields(IScope scope = null)
        {
            return SearchSchemaProvider.GetFields(scope);
        }

        private readonly ILogger _logger;
    }
}
