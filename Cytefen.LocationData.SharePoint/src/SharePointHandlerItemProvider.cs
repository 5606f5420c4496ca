/*
 * Resolves SharePoint location information into handler items for webs, lists, folders and list
 * items, caching the site and list handlers that produce them. A location of Unknown type is
 * resolved by fetching context information for its URL and comparing that URL with the containing
 * web URL. Every other type is dispatched by its type. Site handlers are cached by lower-cased
 * site URL and list handlers by lower-cased list URL, each kept for one day. The public methods
 * cast the resulting item to the requested interface and throw when the item does not implement
 * it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Cytefen.Cache.Implementations;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.ContextInfo;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.LocationInfo.Extensions;
using Cytefen.LocationData.SharePoint.List;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.Site;
using Cytefen.Logging;
using JetBrains.Annotations;
using Cytefen.Logging.Extensions;

namespace Cytefen.LocationData.SharePoint
{
    internal class SharePointHandlerItemProvider
    {
        [NotNull]
        private readonly CytefenHttpClientProvider _httpClientProvider;
        [NotNull]
        private readonly SharePointSchemaProvider _schemaProvider;
        [NotNull]
        private readonly ILogger _logger;
        [NotNull]
        private readonly SharePointDataSource _sharePointDataSource;
        /// <summary>
        /// Keyed by the lower-cased list URL. Each entry is created with the one-day lifetime held
        /// in _handlerCacheTimeToLive.
        /// </summary>
        [NotNull]
        private readonly CacheSyncWithExpiryConcurrentImplementation<string, SharePointBaseListHandler> _listCache = new CacheSyncWithExpiryConcurrentImplementation<string, SharePointBaseListHandler>();
        [NotNull]
        private readonly CacheSyncWithExpiryConcurrentImplementation<string, SharePointSiteHandler> _siteCache = new CacheSyncWithExpiryConcurrentImplementation<string, SharePointSiteHandler>();
        /// <summary>
        /// TimeSpan(1, 0, 0, 0) is one day.
        /// </summary>
        private readonly TimeSpan _handlerCacheTimeToLive = new TimeSpan(1, 0, 0, 0);

        public SharePointHandlerItemProvider(
            CytefenHttpClientProvider httpClientProvider,
            SharePointSchemaProvider schemaProvider,
            ILogger logger,
            SharePointDataSource sharePointDataSource
            )
        {
            _httpClientProvider = httpClientProvider;
            _schemaProvider = schemaProvider;
            _logger = logger;
            _sharePointDataSource = sharePointDataSource;
        }
        public async Task<IContainerLocation> GetContainerLocation(SharePointLocationInformation locationInformation)
        {
            // The as-cast turns an item that is not a container into null, and that null leads to
            // the exception below.
            var handlerItem = await GetHandlerItemAsync(locationInformation).ConfigureAwait(false) as IContainerLocation;
            if (handlerItem != null)
            {
                return handlerItem;
            }

            throw new Exception($"LocationInfo {locationInformation.GetType()} not supported Container");
        }

        public async Task<IContainerLocationItem> GetContainerLocationItem(SharePointLocationInformation locationInformation)
        {
            var handlerItem = await GetHandlerItemAsync(locationInformation).ConfigureAwait(false) as IContainerLocationItem;
            if (handlerItem != null)
            {
                return handlerItem;
            }

            throw new Exception($"LocationInfo {locationInformation.GetType()} not supported Container item");
        }

        private Task<IHandlerItem> GetHandlerItemAsync(SharePointLocationInformation locationInformation)
        {
            if (locationInformation == null)
            {
                throw new ArgumentNullException(nameof(locationInformation));
            }

            // Only an Unknown type needs a network lookup to classify the URL. Known types go
            // straight to the type switch.
            return locationInformation.LocationType == SharePointLocationType.Unknown
                ? GetContainerLocationByUrlAsync(locationInformation.LocationUrl)
                : GetHandlerItemByTypeAsync(locationInformation);

        }
        private async Task<IHandlerItem> GetContainerLocationByUrlAsync(string url)
        {
            // The context information supplies both the full URL of the web containing the
            // location and the full URL of the site.
            var contextInformation =
                 await ContextHelper.GetContextInformationAsync(url, _httpClientProvider, _logger).ConfigureAwait(false);
            
            var webUrl = contextInformation.WebFullUrl; //Web containing list
            var siteUrl = contextInformation.SiteFullUrl;

            // The location URL has its trailing slash removed before the culture-aware,
            // case-insensitive comparison, but the web URL is compared as returned. For example,
            // "sites/a/" matches a web URL of "sites/a".
            if (url.TrimEnd('/').Equals(webUrl, StringComparison.CurrentCultureIgnoreCase))
            {//Is Web
              return await GetWebContainerByUrl(siteUrl,webUrl).ConfigureAwait(false);
            }

            // Only lengths are compared here. Any URL longer than the web URL, such as
            // "sites/a/Lists/Tasks" against "sites/a", is handled as a list or a list item.
            if (url.Length > webUrl.Length)
            {
                return await GetListOrListItemByUrlAsync(siteUrl, webUrl, url).ConfigureAwait(false);
            }

            throw new Exception($"Location url {url} not supported for SharePoint");
        }

        [NotNull]
        private Task<IHandlerItem> GetHandlerItemByTypeAsync(
            [NotNull] SharePointLocationInformation locationInformation
        )
        {
            if (locationInformation == null)
            {
                throw new ArgumentNullException(nameof(locationInformation));
            }

            // Folders, files and list folder items are parsed from their URL, while List and
            // Library return the list's root folder. Any other type, Unknown included, throws
            // NotSupportedException.
            switch (locationInformation.LocationType)
            {
                case SharePointLocationType.Web:
                    return GetWebContainerByUrl(locationInformation.SiteUrl, locationInformation.WebUrl);

                case SharePointLocationType.ListItem:
                    return GetListItemByItemInformation(locationInformation);

                case SharePointLocationType.Folder:
                case SharePointLocationType.File:
                case SharePointLocationType.ListFolderItem:
                    return GetListOrListItemByUrlAsync(locationInformation.SiteUrl, locationInformation.WebUrl, locationInformation.LocationUrl);

                case SharePointLocationType.List:
                case SharePointLocationType.Library:
                    return GetListContainerByListInformation(locationInformation);
                default:
                    throw new NotSupportedException(
                        $"{nameof(GetHandlerItemByTypeAsync)} doesn't know how to handle Location Type: {locationInformation.LocationType}.");
            }
        }

        internal SharePointBaseListHandler GetListHandlerBySharePointLocationInfo(
            SharePointLocationInformation listLocationInformation
        )
        {
            // The site handler is looked up, and created if needed, before the list cache is
            // consulted, because the list factory needs it.
            var siteHandler = GetSiteHandlerByUrl(listLocationInformation.SiteUrl);
            var key = listLocationInformation.ListUrl.ToLower() ?? "";

            return _listCache.GetCreateUpdate(
                key,
                () =>
                {
                    // The factory builds a generic list handler for List and a library handler for
                    // Library. Any other location type makes the factory throw.
                    switch (listLocationInformation.LocationType)
                    {
                        case SharePointLocationType.List:
                            return new SharePointGenericListHandler(
                                _httpClientProvider,
                                _schemaProvider,
                                _logger,
                                listLocationInformation,
                                siteHandler,
                                _sharePointDataSource);
                        case SharePointLocationType.Library:
                            return new SharePointLibraryHandler(
                                _httpClientProvider,
                                _schemaProvider,
                                _logger,
                                listLocationInformation,
                                siteHandler,
                                _sharePointDataSource);

                        default:
                            throw new Exception("Location not supported $" + listLocationInformation.LocationUrl);
                    }
                },
                _handlerCacheTimeToLive);
        }

        internal Task<IHandlerItem> GetListOrListItemByUrlAsync(string siteUrl, string webUrl, string url)
        {
            // Derives the list's location, including its ListUrl, from the site URL, web URL and
            // full URL.
            var listLocationInformation = ListLocation.CreateListLocationInfoByUrl(siteUrl, webUrl, url);

            var listHandler = GetListHandlerBySharePointLocationInfo(listLocationInformation);

            // A URL longer than the list URL points inside the list, so the list handler resolves
            // it. Otherwise the list's root folder is returned. For example, a list URL
            // "sites/a/Lists/Tasks" with the URL "sites/a/Lists/Tasks/F1" yields an item.
            return url.Length > listLocationInformation.ListUrl.Length
                ? listHandler.CreateContainerItemByLocationInformationByUrl(url)
                : Task.FromResult((IHandlerItem)listHandler.RootFolder);
        }

        internal Task<IHandlerItem> GetListContainerByListInformation(SharePointLocationInformation listLocationInformation)
            => Task.FromResult((IHandlerItem)GetListHandlerBySharePointLocationInfo(listLocationInformation).RootFolder);

        private Task<IHandlerItem> GetListItemByItemInformation(SharePointLocationInformation itemInformation)
        {
            // The list location is rebuilt from the item's ListUrl, so it shares the cached list
            // handler, and the item is then looked up by its Id.
            var listLocationInformation = ListLocation.CreateListLocationInfoByUrl(
                itemInformation.SiteUrl,
                itemInformation.WebUrl,
                itemInformation.ListUrl);

            return GetListHandlerBySharePointLocationInfo(listLocationInformation)
                .CreateContainerItemByLocationInformationById(itemInformation.Id);
        }

        private SharePointSiteHandler GetSiteHandlerByUrl(string siteUrl)
        {
            // This location information is built on every call, but the cache factory uses it only
            // when it creates a new site handler.
            var siteLocationInformation = new SharePointLocationInformation(SharePointLocationType.Web, siteUrl, siteUrl, siteUrl, "", siteUrl, -1);

            return _siteCache.GetCreateUpdate(
                siteUrl.ToLower(),
                () => new SharePointSiteHandler(_httpClientProvider, _schemaProvider, _logger, siteLocationInformation, this),
                _handlerCacheTimeToLive);
        }

        private Task<IHandlerItem> GetWebContainerByUrl(string siteUrl, string webUrl)
        {
            var siteHandler = GetSiteHandlerByUrl(siteUrl);

            // A web URL longer than the site URL is treated as a subweb and resolved by the site
            // handler. An equal length returns the site's root folder.
            return webUrl.Length > siteUrl.Length
                ? siteHandler.CreateWebItemByLocationInformation(webUrl)
                : Task.FromResult((IHandlerItem)siteHandler.RootFolder);
        }
    }
}
