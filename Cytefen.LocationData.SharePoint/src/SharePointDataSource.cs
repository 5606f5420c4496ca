/*
 * Acts as the single entry point for location, schema, path, serialization and search requests by
 * forwarding each one to helper objects built in the constructor. One schema provider is created
 * first and shared by the item provider and the search handler; the item provider, the schema
 * provider and the path handler also receive this instance back. Location-based calls accept only
 * SharePointLocationInformation and throw ArgumentException for any other type, including null.
 * Schema and search calls pass their arguments straight through.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Location.Path;
using Cytefen.LocationData.Abstraction.Location.Serialization;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.LocationInfo.Extensions;
using Cytefen.LocationData.SharePoint.LocationPath;
using Cytefen.LocationData.SharePoint.Logging;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.Search;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using PrisaVan.Products.Library;

// ReSharper disable once CheckNamespace
namespace Cytefen.LocationData.SharePoint
{
    public class SharePointDataSource : IDataSource, ISerializationProvider, IContainerLocationProvider, IContainerLocationItemProvider, ILocationViewSchemaProvider, ILocationFieldSchemaProvider, ILocationPathProvider, ISearchFieldSchemaProvider, ISearchViewSchemaProvider, ISearchHandlerProvider
    {
        /// <summary>
        /// This is never null, because the constructor substitutes a default options object when
        /// none is given.
        /// </summary>
        [NotNull] internal readonly SharePointDataSourceOptions SharePointDataSourceOptions;

        #region Variables

        /// <summary>
        /// Turns SharePoint location information into container and container-item objects, and
        /// caches the site and list handlers behind them.
        /// </summary>
        [NotNull]
        internal readonly SharePointHandlerItemProvider SharePointHandlerItemProvider;

        [NotNull]
        internal readonly SharePointSchemaProvider SchemaProvider;

        [NotNull]
        private readonly LocationPathHandler _locationPathHandler;

        private readonly ISearchHandler _searchHandler;

        /// <summary>
        /// Wraps the caller's ILogger, which may be null, and is shared by every helper built in
        /// the constructor.
        /// </summary>
        internal readonly CytefenMsLogger Logger;

        /// <summary>
        /// One serializer instance is created per data source and returned on every read.
        /// </summary>
        public ISerializer LocationInformationSerializer { get; } =
            new LocationInfo.SharePointLocationInformationSerializer();

        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here. Options and Logger are assigned before the helpers are built, and
        /// the schema provider must exist before the item provider and search handler, which take
        /// it as an argument. Because this instance is passed to helpers before construction
        /// finishes, those helpers must not read its later fields while they are being constructed.
        /// For example, when SchemaProvider is built, SharePointHandlerItemProvider and
        /// _locationPathHandler are still null.
        /// </summary>
        public SharePointDataSource(
            [NotNull] CytefenHttpClientProvider cytefenHttpClientProvider,
            string baseUrl,
            [CanBeNull] ILogger logger,
            [CanBeNull] SharePointDataSourceOptions sharePointDataSourceOptions = null)
        {
            // If null options are passed, a default instance is used, which has no settings
            // element.
            SharePointDataSourceOptions = sharePointDataSourceOptions ?? new SharePointDataSourceOptions();

            Logger = new CytefenMsLogger(logger);

            SchemaProvider = new SharePointSchemaProvider(cytefenHttpClientProvider, Logger, this);

            SharePointHandlerItemProvider =
                new SharePointHandlerItemProvider(cytefenHttpClientProvider, SchemaProvider, Logger, this);

            _locationPathHandler = new LocationPathHandler(this);

            _searchHandler = new SharePointSearchHandler(cytefenHttpClientProvider, Logger, SchemaProvider);
        }

        /// <summary>
        /// Wraps the generic HTTP client provider together with the base URL and logger, then
        /// chains to the main constructor.
        /// </summary>
        public SharePointDataSource(
            [NotNull] IHttpClientProvider httpClientProvider,
            string baseUrl,
            [CanBeNull] ILogger logger,
            [CanBeNull] SharePointDataSourceOptions sharePointDataSourceOptions = null)
        : this(new CytefenHttpClientProvider(httpClientProvider, baseUrl, logger), baseUrl, logger, sharePointDataSourceOptions)
        {

        }

        /// <summary>
        /// Chains with an empty base URL.
        /// </summary>
        public SharePointDataSource(
            [NotNull] IHttpClientProvider httpClientProvider,
            [CanBeNull] ILogger logger,
            [CanBeNull] SharePointDataSourceOptions sharePointDataSourceOptions = null)
        : this(httpClientProvider, string.Empty, logger, sharePointDataSourceOptions)
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// An empty viewType is forwarded unchanged to the schema provider.
        /// </summary>
        public Task<IReadOnlyList<IView>> GetLocationViews(IContainerLocation location, string viewType = "")
        {
            return SchemaProvider.GetLocationViews(location, viewType);
        }

        public Task<IReadOnlyDictionary<string, IField>> GetLocationFields(IContainerLocation location)
        {
            return SchemaProvider.GetLocationFields(location);
        }

        public Task<IContainerLocation> GetContainerLocation(ILocationInformation information)
        {
            // The as-cast turns both null and a foreign information type into null, so both cases
            // reach the ArgumentException. For null, the message shows an empty type name.
            var sharePointLocationInformation = information as SharePointLocationInformation;
            if (sharePointLocationInformation != null)
            {
                return SharePointHandlerItemProvider.GetContainerLocation(sharePointLocationInformation);
            }
            throw new ArgumentException($"Not supported type {information?.GetType()}");
        }

        public Task<IContainerLocationItem> GetContainerLocationItem(ILocationInformation information)
        {
            // Uses the same type check as GetContainerLocation, but asks for an item rather than a
            // container.
            var sharePointLocationInformation = information as SharePointLocationInformation;
            if (sharePointLocationInformation != null)
            {
                return SharePointHandlerItemProvider.GetContainerLocationItem(sharePointLocationInformation);
            }
            throw new ArgumentException($"Not supported type {information?.GetType()}");
        }

        public Task<IReadOnlyList<ILocationPathItem>> GetLocationPath(ILocationInformation information)
        {
            var sharePointLocationInformation = information as SharePointLocationInformation;
            if (sharePointLocationInformation != null)
            {
                // Path items are built by the path handler, which was given this data source in
                // the constructor.
                return _locationPathHandler.GetLocationPath(sharePointLocationInformation);
            }
            throw new ArgumentException($"Not supported type {information?.GetType()}");
        }

        public Task<IReadOnlyDictionary<string, IField>> GetSearchFields(IScope scope = null)
        {
            return SchemaProvider.GetSearchFields(scope);
        }

        /// <summary>
        /// Search views are always requested with an empty view type.
        /// </summary>
        public Task<IReadOnlyList<IView>> GetSearchViews(IScope scope = null)
        {
            return SchemaProvider.GetSearchViews(scope, "");
        }

        public Task<ISearchHandler> GetSearchHandler()
        {
            // The same search handler instance is returned on every call, wrapped in an already
            // completed task.
            return Task.FromResult(_searchHandler);
        }

        #endregion
    }
}
