/*
 * Loads a list's extended schema through ListOperationProviderExtended and derives its fields and
 * views from it. Each result is stored as a Task in a concurrent cache that expires after one day.
 * GetFields and GetViews both go through GetListSchema, so the cached schema Task for a list URL
 * serves both. Callers handed a cached Task share one request, even while that request is running.
 * Loading a schema also records the list's title in the shared schema provider's title cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Cache.Implementations;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Extended.List;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema.List
{
	internal class SharePointListSchemaProvider
	{
		[NotNull]
		private readonly SharePointSchemaProvider _sharePointSchemaProvider;

		private readonly SharePointDataSource _sharePointDataSource;
		private readonly ILogger _logger;

		[NotNull]
		private readonly ListOperationProviderExtended _listOperationProviderExtended;

		#region Field Schema Cache

		/// <summary>
		/// Keyed by list URL; each entry holds the list's fields by internal name.
		/// </summary>
		[NotNull]
		private readonly CacheSyncWithExpiryConcurrentImplementation<string, Task<IReadOnlyDictionary<string, IField>>>
			_fieldSchemaCache =
				new CacheSyncWithExpiryConcurrentImplementation<string, Task<IReadOnlyDictionary<string, IField>>>();

		#endregion

		#region View Schema Cache

		/// <summary>
		/// Keyed by list URL and view type joined with "|", so "Edit" and "Display" requests for
		/// one list are cached apart.
		/// </summary>
		[NotNull]
		private readonly CacheSyncWithExpiryConcurrentImplementation<string, Task<IReadOnlyList<IView>>>
			_viewSchemaCache =
				new CacheSyncWithExpiryConcurrentImplementation<string, Task<IReadOnlyList<IView>>>();

		#endregion

		#region List Request Schema Cache

		/// <summary>
		/// Keyed by the list URL exactly as given, still escaped.
		/// </summary>
		[NotNull]
		private readonly CacheSyncWithExpiryConcurrentImplementation<string, Task<ListInformationExtended>>
			_requestSchemaCache =
				new CacheSyncWithExpiryConcurrentImplementation<string, Task<ListInformationExtended>>();

		[NotNull]
		private readonly CacheSyncWithExpiryConcurrentImplementation<Guid, Task<ListInformationExtended>>
			_requestSchemaCacheById =
				new CacheSyncWithExpiryConcurrentImplementation<Guid, Task<ListInformationExtended>>();

		#endregion

		/// <summary>
		/// TimeSpan(1, 0, 0, 0) is one day, used as the time to live for every entry these caches
		/// store.
		/// </summary>
		private readonly TimeSpan _schemaCacheTimeToLive = new TimeSpan(1, 0, 0, 0);

		public SharePointListSchemaProvider(
			CytefenHttpClientProvider httpClientProvider,
			[NotNull] SharePointSchemaProvider sharePointSchemaProvider,
			SharePointDataSource sharePointDataSource, ILogger logger)
		{
			_sharePointSchemaProvider = sharePointSchemaProvider;
			_sharePointDataSource = sharePointDataSource;
			_logger = logger;

			_listOperationProviderExtended =
				ListOperationProviderExtended.GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(
					httpClientProvider);
		}

		private Task<ListInformationExtended> GetListSchema(
			[NotNull] SharePointLocationInformation listLocationInformation)
		{
			if (listLocationInformation == null)
				throw new ArgumentNullException(nameof(listLocationInformation));

			var key = listLocationInformation.ListUrl;
			// The escaped URL stays the cache key while the request gets the unescaped form, e.g.
			// "Shared%20Documents" is sent as "Shared Documents".
			var unescapedListUrl = Uri.UnescapeDataString(listLocationInformation.ListUrl);

			// Passed to the cache as the factory for this key; besides returning the schema, it
			// stores the list title under the same escaped key.
			async Task<ListInformationExtended> CreateListInformationExtendedAsync()
			{
				var listSchema = await _listOperationProviderExtended
					.GetListInformationAsync(listLocationInformation.WebUrl, unescapedListUrl)
					.ConfigureAwait(false);

				_sharePointSchemaProvider.LocationTitleCache
					.AddOrUpdateLocationTitleToCache(key, listSchema.Title);

				return listSchema;
			}

			return _requestSchemaCache.GetCreateUpdate(key, CreateListInformationExtendedAsync, _schemaCacheTimeToLive);
		}

		public Task<IReadOnlyDictionary<string, IField>> GetFields(
			SharePointLocationInformation listLocationInformation)
		{
			var key = listLocationInformation.ListUrl;

			async Task<IReadOnlyDictionary<string, IField>> CreateFieldDictionaryAsync()
			{
				var listSchema =
					await GetListSchema(listLocationInformation).ConfigureAwait(false);

				// Fields without an internal name are dropped because the name is the dictionary
				// key. Duplicate internal names make ToDictionary throw ArgumentException, and the
				// returned Task then faults.
				var fields = listSchema.Fields
					.Where(f => !string.IsNullOrWhiteSpace(f.InternalName))
					.Select(f => new SharePointListField(f, listLocationInformation, _sharePointDataSource))
					.ToDictionary(f => f.InternalName, v => (IField) v);

				return fields;
			}

			return _fieldSchemaCache.GetCreateUpdate(key, CreateFieldDictionaryAsync, _schemaCacheTimeToLive);
		}

		public Task<IReadOnlyList<IView>> GetViews(
			[NotNull] SharePointLocationInformation listLocationInformation, string type)
		{
			if (listLocationInformation == null)
				throw new ArgumentNullException(nameof(listLocationInformation));

			var key = listLocationInformation.ListUrl + "|" + type;

			async Task<IReadOnlyList<IView>> CreateViewListAsync()
			{
				var listSchema =
					await GetListSchema(listLocationInformation).ConfigureAwait(false);

				// "Edit" yields one SharePointContentType per content type, with only the first
				// flagged true. "Display" yields the list's views. Any other type, null included,
				// yields the content types followed by the views.
				switch (type)
				{
					case "Edit":
						return listSchema.ContentTypes
							.Select((v, i) =>
								new SharePointContentType(v, i == 0, listLocationInformation, _sharePointDataSource))
							.ToList();
					case "Display":
						return listSchema.Views
							.Select(v => new SharePointView(v, listLocationInformation, _sharePointDataSource)).ToList();
					default:
						var forms = listSchema.ContentTypes
							.Select((v, i) =>
								new SharePointContentType(v, i == 0, listLocationInformation, _sharePointDataSource));
						var views = listSchema.Views
							.Select(v => new SharePointView(v, listLocationInformation, _sharePointDataSource));
						return forms.Concat<IView>(views).ToList();
				}
			}

			return _viewSchemaCache.GetCreateUpdate(key, CreateViewListAsync, _schemaCacheTimeToLive);
		}
	}
}
