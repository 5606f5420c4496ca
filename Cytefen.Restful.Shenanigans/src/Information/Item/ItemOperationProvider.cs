using CommunityToolkit.Diagnostics;
using Cytefen.CamlTools;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using Cytefen.Model.Enums;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.RegionalSettings;
using Cytefen.Restful.Shenanigans.Information.RequiredInfo;
using Cytefen.Restful.Shenanigans.Information.User;
using Cytefen.Restful.Shenanigans.JsonObjectStructures;
using Cytefen.Restful.Shenanigans.Metadata;
using Cytefen.Restful.Shenanigans.Metadata.Objects;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item
{
	/// <summary>
	/// The item-information provider.
	/// </summary>
	[PublicAPI]
	public class ItemOperationProvider
	{
		/// <summary>
		/// Gets or creates an <see cref="ItemOperationProvider"/> for the given client provider.
		/// </summary>
		/// <param name="contextProvider">The client provider.</param>
		/// <returns>An ItemOperationProvider.</returns>
		[NotNull]
		[PublicAPI]
		public static ItemOperationProvider GetOrCreateItemInformationProvidersForAzureContextProvider([NotNull] CytefenHttpClientProvider contextProvider)
		{
			// Checked before the cache lookup so a null key never reaches the cache.
			if (contextProvider == null)
			{
				throw new ArgumentNullException(nameof(contextProvider));
			}

			// One provider per client provider. Each entry expires 24 hours after creation, and
			// the next call builds a fresh provider.
			return PerAzureContextProviderItemInformationProviderCache.GetOrAdd(
				contextProvider,
				ce =>
				{
					ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
					return new ItemOperationProvider(contextProvider);
				});
		}

		/// <summary>
		/// Isolated cache, so entries here never collide with other caches' keys.
		/// </summary>
		[NotNull]
		private static readonly IAppCache PerAzureContextProviderItemInformationProviderCache =
			CachingHelpers.CreateIsolatedMemoryAppCache();

		private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

		/// <summary>
		/// Fields requested by every non-metadata query. The CAML view fields and the $select list
		/// are both built from this list, so a field added here is requested in both places.
		/// FileSystemObjectType and Id must stay in the list, because the CAML paging loops read
		/// them from the last row of each page.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		internal static readonly IReadOnlyList<string> ViewFields = new[] { "FileSystemObjectType", "Id", "ContentTypeId", "Title", "Created", "AuthorId", "Modified", "EditorId", "GUID", "FileRef", "FileLeafRef", "File", "Folder" };

		/// <summary>
		/// Page size for every paged query. A CAML page with fewer rows than this is taken as the
		/// last page.
		/// </summary>
		private static readonly Int32 MaximumRowLimit = 5000;

		/// <summary>
		/// String.Format template, so literal JSON braces are doubled. {0} and {1} are inserted
		/// without quotes, so both must already be JSON string literals (as produced by
		/// JsonConvert.ToString).
		/// </summary>
		[NotNull]
		private static readonly string PayloadTemplate = "{{\"query\":{{\"__metadata\":{{\"type\": \"SP.CamlQuery\"}},\"ViewXml\":{0},\"ListItemCollectionPosition\":{{\"PagingInfo\": {1}}}}}}}";

		/// <summary>
		/// Same as PayloadTemplate plus {2}, the server-relative folder path. {2} sits inside
		/// quotes and is not escaped here, so a folder path containing a quote or backslash would
		/// break the JSON.
		/// </summary>
		[NotNull]
		private static readonly string PayloadTemplateWithFolderPath = "{{\"query\":{{\"FolderServerRelativePath\":{{\"DecodedUrl\":\"{2}\"}},\"__metadata\":{{\"type\": \"SP.CamlQuery\"}},\"ViewXml\":{0},\"ListItemCollectionPosition\":{{\"PagingInfo\": {1}}}}}}}";

		/// <summary>
		/// Variant for servers without resource-path support. {2} is inserted raw inside quotes,
		/// exactly as in the path template.
		/// </summary>
		[NotNull]
		private static readonly string PayloadTemplateWithFolderUrl = "{{\"query\":{{\"FolderServerRelativeUrl\":\"{2}\",\"__metadata\":{{\"type\": \"SP.CamlQuery\"}},\"ViewXml\":{0},\"ListItemCollectionPosition\":{{\"PagingInfo\": {1}}}}}}}";

		[NotNull]
		private readonly CytefenHttpClientProvider _clientProvider;

		[NotNull]
		private readonly ListOperationProvider _listOperationProvider;

		[NotNull]
		private readonly FieldOperationProvider _fieldOperationProvider;

		[NotNull]
		private readonly RegionalSettingsProvider _regionalSettingsProvider;

		[NotNull]
		private readonly RequiredListInfoProvider _requiredListInfoProvider;

		[NotNull]
		private readonly ContextInformationProvider _contextInformationProvider;

		[NotNull]
		private readonly UserOperationProvider _userOperationProvider;

		/// <summary>
		/// Resolves the cached sibling providers for the same client provider, so each one is
		/// shared rather than rebuilt per item provider.
		/// </summary>
		public ItemOperationProvider([NotNull] CytefenHttpClientProvider clientProvider)
		{
			_clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
			_listOperationProvider = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(clientProvider);
			_fieldOperationProvider = FieldOperationProvider.GetOrCreateFieldInformationProviderForAzureContextProvider(clientProvider);
			_regionalSettingsProvider = RegionalSettingsProvider.GetOrCreateRegionalSettingsProviderForClientProvider(clientProvider);
			_requiredListInfoProvider = RequiredListInfoProvider.GetOrCreateRegionalSettingsProviderForClientProvider(clientProvider);
			_contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
			_userOperationProvider = UserOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(clientProvider);
		}

		/// <summary>
		/// Get all items in folder.
		/// Uses Caml Payload to avoid the list view 5000 item threshold.
		/// If throttled uses the old method which iterates over all items in list and filters by folderUrl.
		/// </summary>
		/// <param name="folderUrl">Full URL.</param>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformation>> GetAllItemsInFolderAsync([NotNull] string folderUrl, [CanBeNull] ILogger logger = null)
		{
			if (folderUrl == null)
			{
				throw new ArgumentNullException(nameof(folderUrl));
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;

			var folderRelativeUrl = (string)new CytefenUrl(folderUrl).GetHostRelativeUrl();
			folderRelativeUrl = folderRelativeUrl.TrimEnd('/');

			var viewFields = ViewFields;

			var select = String.Join(",", viewFields);

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(folderUrl, logger).ConfigureAwait(false);

			// The $top value matches the CAML RowLimit, so each POST returns at most 5000 rows.
			var requestUrl = UrlTools.CombineUrls(listRestUrl, $"GetItems?$expand=File,Folder&$select={select}&$top={MaximumRowLimit}");

			var allItems = new List<ItemInformation>();

			logger.Log($"Getting items in Folder: {folderUrl}. With query: {requestUrl} and a Caml-payload");

			// Resource-path support decides which payload template names the folder.
			var capabilities = await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false);
			var supportsPaths = capabilities.SupportsResourcePaths;

			var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false);

			// The client is disposed even when a page throws or the throttling fallback returns
			// early.
			using (client)
			{
				// Ordering by ID with an empty Where lets the paging info resume after the last ID
				// of the previous page.
				var rowQuery = new XElement(
					CamlNames.Query,
					new XElement("OrderBy", CamlHelper.CreateFieldRef("ID")),
					new XElement(CamlNames.Where));

				var viewElement = new XElement(
					CamlNames.View,
					new XAttribute("Scope", "DefaultValue"),
					CamlHelper.CreateViewFieldsElement(viewFields),
					new XElement("RowLimit", new XAttribute("Paged", "TRUE"), MaximumRowLimit),
					rowQuery);

				// The XML is serialized once without formatting and JSON-escaped into a quoted
				// string literal for placeholder {0}. Every page reuses it; only the paging info
				// changes.
				var jsonEscapedViewXml = JsonConvert.ToString(viewElement.ToString(SaveOptions.DisableFormatting));

				// -1 for both values is the start marker passed to the paging helper for the first
				// page.
				var currentLastId = -1;
				var currentLastFileSystemObjectType = -1;
				while (true)
				{
					// Escaped to a JSON string literal because the template inserts {1} without
					// quotes.
					var pagingInfo = JsonConvert.ToString(QueryPagingHelper.GenerateNextPagePagingInfo(currentLastId, currentLastFileSystemObjectType));

					var stringContent = new StringContent(
						String.Format(supportsPaths ? PayloadTemplateWithFolderPath : PayloadTemplateWithFolderUrl, jsonEscapedViewXml, pagingInfo, folderRelativeUrl),
						System.Text.Encoding.UTF8);

					stringContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;

					var request =
						new HttpRequestMessage(
							HttpMethod.Post, requestUrl) { Content = stringContent };

					// The context is requested before every page rather than once, so each POST
					// carries the digest current at that moment.
					var contextInfo = await _contextInformationProvider.GetContextInformationAsync(folderUrl, logger)
						.ConfigureAwait(false);

					request.Headers.Add("X-RequestDigest", contextInfo.FormDigestValue);
					// The request is already a POST, and this header repeats the method for the
					// server.
					request.Headers.Add("X-HTTP-Method", "POST");

					XElement responseElement;
					try
					{
						using (var response = await client
							.SendAsync(request)
							.ConfigureAwait(false))
						{
							responseElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
						}
					}
					catch (HttpRequestExceptionWithCode e)
					{
						// If the request failed to do the Caml query due to throttling,
						// run the slow method which gets all items in the library,
						// and filters to the given folder.
						if (e.StatusCode == (int)HttpStatusCode.InternalServerError)
						{
							// Check if the error is caused by attempting query on a throttled resource.
							if (e.Message?.Contains("Microsoft.SharePoint.SPQueryThrottledException") ?? false)
							{
								// Items gathered from earlier pages are discarded. The fallback
								// reads the whole list and filters it, so its result replaces
								// everything collected so far.
								logger.Log("Throttled while getting items in folder directly. Running fallback method.", Severity.Warning);
								return await GetAllItemsInFolderRecursiveAsync(folderUrl, logger).ConfigureAwait(false);
							}
						}
						// Any other failure, including a 500 without the throttling marker, is
						// rethrown unchanged.
						throw;
					}

					var items = responseElement
						.Elements((XNamespace)"http://www.w3.org/2005/Atom" + "entry")
						.Select(ie => ItemInformation.RestXmlFactory.Create(ie))
						.ToList();

					allItems.AddRange(items);
					// A short page ends paging. When the folder holds an exact multiple of 5000
					// items, one extra request returns zero rows and then stops. For example,
					// 10000 items take three requests: 5000, 5000 and 0.
					if (items.Count < MaximumRowLimit)
					{
						break;
					}
					// The last row of this page becomes the paging cursor for the next request.
					var item = items.Last();
					currentLastId = item.Id;
					currentLastFileSystemObjectType = item.FileSystemObjectType;

					// Free up the response element
					responseElement = null;
				}
			}

			logger.Log($"Got {allItems.Count} items in Folder: {folderUrl}");

			return allItems;
		}

		/// <summary>
		/// Get all items in folder. Recursive but folder by folder to avoid throttling.
		/// Uses Caml Payload to avoid the list view 5000 item threshold.
		/// If throttled uses the old method which iterates over all items in list and filters by folderUrl.
		/// </summary>
		/// <param name="folderUrl">Full URL.</param>
		/// <param name="logger">The logger to use. Optional.</param>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformation>> GetAllItemsInFolderRecursiveFolderByFolderAsync([NotNull] string folderUrl, [CanBeNull] ILogger logger = null)
		{
			if (folderUrl == null)
			{
				throw new ArgumentNullException(nameof(folderUrl));
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;

			// The start folder is normalized the same way as in GetAllItemsInFolderAsync:
			// host-relative with no trailing slash.
			var startFolderRelativeUrl = (string)new CytefenUrl(folderUrl).GetHostRelativeUrl();
			startFolderRelativeUrl = startFolderRelativeUrl.TrimEnd('/');

			var viewFields = ViewFields;

			var select = String.Join(",", viewFields);

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(folderUrl, logger).ConfigureAwait(false);

			var requestUrl = UrlTools.CombineUrls(listRestUrl, $"GetItems?$expand=File,Folder&$select={select}&$top={MaximumRowLimit}");

			var allItems = new List<ItemInformation>();
			// Folders are visited breadth-first. Each request covers one folder, and subfolders
			// found in its results are queued for later passes.
			var foldersQueue = new Queue<string>();

			foldersQueue.Enqueue(startFolderRelativeUrl);

			logger.Log($"Getting items in Folder: {folderUrl}. With query: {requestUrl} and a Caml-payload");

			var capabilities = await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false);
			var supportsPaths = capabilities.SupportsResourcePaths;

			var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false);

			using (client)
			{
				while (foldersQueue.Any())
				{
					// Every folder pages on its own and restarts the cursor at -1.
					var currentFolderUrl = foldersQueue.Dequeue();

					var rowQuery = new XElement(
						CamlNames.Query,
						new XElement("OrderBy", CamlHelper.CreateFieldRef("ID")),
						new XElement(CamlNames.Where));

					var viewElement = new XElement(
						CamlNames.View,
						new XAttribute("Scope", "DefaultValue"),
						CamlHelper.CreateViewFieldsElement(viewFields),
						new XElement("RowLimit", new XAttribute("Paged", "TRUE"), MaximumRowLimit),
						rowQuery);

					var jsonEscapedViewXml = JsonConvert.ToString(viewElement.ToString(SaveOptions.DisableFormatting));

					var currentLastId = -1;
					var currentLastFileSystemObjectType = -1;
					while (true)
					{
						var pagingInfo = JsonConvert.ToString(QueryPagingHelper.GenerateNextPagePagingInfo(currentLastId, currentLastFileSystemObjectType));

						var stringContent = new StringContent(
							String.Format(supportsPaths ? PayloadTemplateWithFolderPath : PayloadTemplateWithFolderUrl, jsonEscapedViewXml, pagingInfo, currentFolderUrl),
							System.Text.Encoding.UTF8);

						stringContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;

						var request =
							new HttpRequestMessage(
								HttpMethod.Post, requestUrl) { Content = stringContent };

						// The digest is always requested for the starting folderUrl, even when
						// currentFolderUrl is a subfolder.
						var contextInfo = await _contextInformationProvider.GetContextInformationAsync(folderUrl, logger)
							.ConfigureAwait(false);

						request.Headers.Add("X-RequestDigest", contextInfo.FormDigestValue);
						request.Headers.Add("X-HTTP-Method", "POST");

						XElement responseElement;
						try
						{
							using (var response = await client
								.SendAsync(request)
								.ConfigureAwait(false))
							{
								responseElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
							}
						}
						catch (HttpRequestExceptionWithCode e)
						{
							// If the request failed to do the Caml query due to throttling,
							// run the slow method which gets all items in the library,
							// and filters to the given folder.
							if (e.StatusCode == (int)HttpStatusCode.InternalServerError)
							{
								// Check if the error is caused by attempting query on a throttled resource.
								if (e.Message?.Contains("Microsoft.SharePoint.SPQueryThrottledException") ?? false)
								{
									logger.Log("Throttled while getting items in folder directly. Running fallback method.", Severity.Warning);

									// Throttling in any subfolder discards all results gathered so
									// far and returns the whole-list fallback for the starting
									// folder.
									return await GetAllItemsInFolderRecursiveAsync(folderUrl, logger).ConfigureAwait(false);
								}
							}
							throw;
						}

						var items = responseElement
							.Elements((XNamespace)"http://www.w3.org/2005/Atom" + "entry")
							.Select(ie => ItemInformation.RestXmlFactory.Create(ie))
							.ToList();

						//Append any folders that must be viewed recursively
						foreach (var folder in items.Where(i => i.FileSystemObjectType == 1).ToList())
						{
							// FileRef is used as the queued folder URL. Folders without one are
							// skipped and never visited.
							var fileRef = folder?.FileRef;
							if (!string.IsNullOrWhiteSpace(fileRef))
							{
								foldersQueue.Enqueue(fileRef);
							}
						}

						// Folder rows are returned as items too, not only traversed.
						allItems.AddRange(items);
						if (items.Count < MaximumRowLimit)
						{
							break;
						}
						var item = items.Last();
						currentLastId = item.Id;
						currentLastFileSystemObjectType = item.FileSystemObjectType;

						// Free up the response element
						responseElement = null;
					}
				}
			}

			logger.Log($"Got {allItems.Count} items in Folder: {folderUrl}");

			return allItems;
		}

		/// <summary>
		/// Get all items in folder. Recursive.
		/// Gets all items in the list and filters by folderUrl.
		/// </summary>
		/// <param name="folderUrl">Full URL.</param>
		/// <param name="logger"> The logger.</param>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformation>> GetAllItemsInFolderRecursiveAsync([NotNull] string folderUrl, [CanBeNull] ILogger logger = null)
		{
			if (folderUrl == null)
			{
				throw new ArgumentNullException(nameof(folderUrl));
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;
			// Reads the entire list, and therefore every folder, before filtering. Cost grows with
			// list size, not folder size.
			var items = await GetAllItemsInList(folderUrl, logger).ConfigureAwait(false);
			return FilterItemsByFolder(folderUrl, items);
		}

		/// <summary>
		/// Filters a list of items given a folder URL
		/// Items from subfolders of the folder URL are also returned
		/// Gets from all items in the list...
		/// </summary>
		/// <param name="folderUrl">Full URL.</param>
		/// <param name="items">The items to filter.</param>
		[PureAttribute]
		[NotNull]
		[ItemNotNull]
		private static IReadOnlyList<T> FilterItemsByFolder<T>([NotNull] String folderUrl, [NotNull] IReadOnlyList<T> items)
			where T : ItemInformation
		{
			//Ensure folderUrl has no query string, and we are relative to the host name
			folderUrl = UrlTools.EnsureEndsWithSlash((string)new CytefenUrl(folderUrl)
				.GetHostRelativeUrl()
				.GetUrlWithoutQueryString());

			var filteredItems = new List<T>(items.Count);
			foreach (var item in items)
			{
				// Null entries are dropped rather than failing the filter.
				if (item != null)
				{
					// Each item's path has its file part removed before the prefix test. Items
					// directly in the folder therefore match, as do items at any depth below it.
					var itemRelativePath = (string)new CytefenUrl(item.FileRef).GetHostRelativeUrl().GetUrlWithoutQueryString().GetUrlWithoutFile();
					if (itemRelativePath.StartsWith(folderUrl, StringComparison.OrdinalIgnoreCase))
					{
						filteredItems.Add(item);
					}
				}
			}

			return filteredItems;
		}

		/// <summary>
		/// Get all items with metadata in folder. Recursive.
		/// </summary>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformationWithMetadata>> GetAllItemsWithMetadataInFolderRecursiveAsync([NotNull] string folderUrl, [CanBeNull] ILogger logger = null)
		{
			if (folderUrl == null)
			{
				throw new ArgumentNullException(nameof(folderUrl));
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;
			// Same list-wide read and filter as GetAllItemsInFolderRecursiveAsync, but with all
			// fields.
			var items = await GetAllItemsInListWithMetadata(folderUrl, logger).ConfigureAwait(false);
			return FilterItemsByFolder(folderUrl, items);
		}

		/// <summary>
		/// Get all items in list.
		/// </summary>
		/// <param name="listUrl">Full URL.</param>
		/// <param name="logger">The logger.</param>
		/// <returns>Items in list, or empty lisk.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public Task<IReadOnlyList<ItemInformationWithMetadata>> GetAllItemsInListWithMetadata([NotNull] string listUrl, [CanBeNull] ILogger logger = null)
		{
			return GetAllItemsInListWithMetadata(listUrl, selectFields: null, logger);
		}

		public async Task<IReadOnlyList<ItemInformationWithMetadata>> GetAllItemsInListWithMetadata([NotNull] string listUrl, [CanBeNull] IEnumerable<string> selectFields, [CanBeNull] ILogger logger = null)
		{
			logger = logger ?? LoggingTools.NullLoggerInstance;

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listUrl, logger).ConfigureAwait(false);

			// Blank names are dropped, and the rest trimmed and de-duplicated. An empty or null
			// selection falls back to all fields through "*".
			selectFields = (selectFields ?? Enumerable.Empty<string>())
				.Where(f => !String.IsNullOrWhiteSpace(f))
				.Select(f => f.Trim())
				.Distinct()
				.ToList();

			// ViewFields are always included so the item factory still finds Id, FileRef and the
			// rest. Union removes names already present.
			var select = selectFields.Any()
				? String.Join(",", ViewFields.Union(selectFields))
				: String.Join(",", ViewFields.Union(new[] { "*" }));

			var initialQuery = UrlTools.CombineUrls(listRestUrl, $"Items?$expand=File,Folder&$select={select}&$top={MaximumRowLimit}");
			logger.Log($"Getting all items in List: {listUrl}. With query: {initialQuery}");

			var outputItems = new List<ItemInformationWithMetadata>();

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				// Paging follows the feed's rel="next" link until none is returned. The server
				// builds the next URL, so $top and $select carry over.
				var queryUrl = initialQuery;
				do
				{
					var xml = await client.GetXElementAsync(queryUrl).ConfigureAwait(false);

					var entries = xml.Elements(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "entry");
					outputItems.AddRange(entries.Select(ie => ItemInformationWithMetadata.RestXmlFactory.Create(ie)).ToList());

					// Try get next page URL
					queryUrl = xml.Elements(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "link")
						.FirstOrDefault(le => le.Attribute("rel")?.Value == "next")
						?.Attribute("href")
						?.Value;
				}
				while (queryUrl != null);
			}

			logger.Log($"Got {outputItems.Count} items in List: {listUrl}");
			return outputItems;
		}

		/// <summary>
		/// Get an item with all metadata by item ID.
		/// </summary>
		/// <param name="id">Internal item ID. Starting at 1.</param>
		/// <returns>Item information, or null, if not found.</returns>
		[PureAttribute]
		[ItemCanBeNull]
		[NotNull]
		public async Task<ItemInformationWithMetadata> GetItemWithMetadataInList([NotNull] string listUrl, int id, [CanBeNull] ILogger logger = null)
		{
			// IDs start at 1, so zero or a negative value returns null without a request.
			if (id <= 0)
			{
				return null;
			}

			var filter = $"Id eq  {id}";

			return (await GetItemsWithMetadataInList(listUrl, filter, logger).ConfigureAwait(false)).FirstOrDefault();
		}

		/// <summary>
		/// Get all items in list.
		/// </summary>
		/// <param name="listOrFolderUrl">Full URL.</param>
		/// <param name="logger"> The logger.</param>
		/// <returns>Items in list, or empty lisk.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformation>> GetAllItemsInList([NotNull] string listOrFolderUrl, [CanBeNull] ILogger logger = null)
		{
			// Despite the name, a folder URL still returns every item of the list that contains
			// it. Only the list is resolved from the URL.
			if (listOrFolderUrl == null)
			{
				throw new ArgumentNullException(nameof(listOrFolderUrl));
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;

			var select = String.Join(",", ViewFields);

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listOrFolderUrl, logger).ConfigureAwait(false);

			var initialQuery = UrlTools.CombineUrls(listRestUrl, $"Items?$expand=File,Folder&$select={select}&$top={MaximumRowLimit}");
			logger.Log($"Getting all items in List: {listOrFolderUrl}. With query: {initialQuery}");

			var allItems = new List<ItemInformation>();

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				var queryUrl = initialQuery;
				do
				{
					var xml = await client.GetXElementAsync(queryUrl).ConfigureAwait(false);

					var entries = xml.Elements(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "entry");
					allItems.AddRange(entries.Select(ie => ItemInformation.RestXmlFactory.Create(ie)).ToList());

					// Try get next page URL
					queryUrl = xml.Elements(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "link")
						.FirstOrDefault(le => le.Attribute("rel")?.Value == "next")
						?.Attribute("href")
						?.Value;
				}
				while (queryUrl != null);
			}

			logger.Log($"Got {allItems.Count} items in List: {listOrFolderUrl}");

			return allItems;
		}

		/// <summary>
		/// Gets all item for a list using the given filter.
		/// If the filter is empty/whitespace, returns all items in the list.
		/// </summary>
		/// <param name="listUrl">Full URL.</param>
		/// <param name="restFilter">Filter without $filter=... prefix.</param>
		/// <param name="logger">Logger. Optional..</param>
		/// <returns>Items matching filter from list. or empty list.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformation>> GetItemsInList(
			[NotNull] string listUrl,
			string restFilter,
			[CanBeNull] ILogger logger = null,
			[CanBeNull] string orderBy = null,
			int? rowLimit = null)
		{
			// A blank filter skips the row limit and order too, and returns every item.
			if (String.IsNullOrWhiteSpace(restFilter))
			{
				return await GetAllItemsInList(listUrl, logger).ConfigureAwait(false);
			}

			// The filter is inserted into the URL unescaped, so it must already be valid OData
			// text.
			restFilter = restFilter.Trim();
			logger = logger ?? LoggingTools.NullLoggerInstance;

			var select = String.Join(",", ViewFields);

			// rowLimit is also used as the page size. With rowLimit 1, the first page holds at
			// most one row.
			var maximumRowLimit = rowLimit ?? MaximumRowLimit;

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listUrl, logger).ConfigureAwait(false);

			var initialQuery =
				UrlTools.CombineUrls(listRestUrl, $"Items?$expand=File,Folder&$select={select}&$top={maximumRowLimit}&$filter={restFilter}");

			if (!string.IsNullOrWhiteSpace(orderBy))
			{
				initialQuery += $"&$orderby={orderBy}";
			}

			logger.Log($"Getting items in List: {listUrl}. With query: {initialQuery}");

			var allItems = new List<ItemInformation>();

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				var queryUrl = initialQuery;
				do
				{
					var xml = await client.GetXElementAsync(queryUrl).ConfigureAwait(false);

					var entries = xml.Elements(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "entry");
					allItems.AddRange(entries.Select(ie => ItemInformation.RestXmlFactory.Create(ie)).ToList());

					// Stops only when a limit was given. Without one, every page is read.
					if (rowLimit != null && allItems.Count >= rowLimit)
					{
						break;
					}

					// Try get next page URL
					queryUrl = xml.Elements(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "link")
						.FirstOrDefault(le => le.Attribute("rel")?.Value == "next")
						?.Attribute("href")
						?.Value;
				}
				while (queryUrl != null);
			}

			logger.Log($"Got {allItems.Count} items in List: {listUrl} with filter: {restFilter}");

			return allItems;
		}

		/// <summary>
		/// Gets an item by the unique ID of the file it belongs to. Uses _api/web/GetFileById.
		/// </summary>
		/// <param name="webUrl">URL of web.</param>
		/// <param name="uniqueId">Unique ID of file.</param>
		/// <param name="logger"> The logger.</param>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<ItemInformationWithMetadata> GetItemByUniqueId([NotNull] string webUrl, Guid uniqueId, [CanBeNull] ILogger logger = null)
		{
			// Both checks run before any request is made.
			if (string.IsNullOrWhiteSpace(webUrl))
			{
				throw new ArgumentException(nameof(webUrl));
			}

			if (uniqueId == Guid.Empty)
			{
				throw new ArgumentException(nameof(uniqueId));
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;

			// The file is fetched with its list item inlined, so one request returns both.
			var initialQuery = UrlTools.CombineUrls(webUrl, $"/_api/web/GetFileById(guid'{uniqueId:D}')?$expand=ListItemAllFields,Folder");

			logger.Log($"Getting file and item from web: {webUrl}. With uniqueId: {uniqueId:D}");

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(webUrl)
				.ConfigureAwait(false))
			{
				var queryUrl = initialQuery;
				var xml = await client.GetXElementAsync(queryUrl).ConfigureAwait(false);

				// The item entry is nested in the ListItemAllFields link's inline element. If that
				// link is absent, item is null and is passed on as null.
				var item = xml.Elements(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "link")
					.FirstOrDefault(ll => ll.Attribute("title")?.Value == "ListItemAllFields")
					?.Element(ItemInformation.RestXmlFactory.XmlNames.MetadataNameSpace + "inline")
					?.Element(ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + "entry");

				var file = FileInformation.RestXmlFactory.Create(xml);
				return ItemInformationWithMetadata.RestXmlFactory.Create(item, fileInformation: file);
			}
		}

		/// <summary>
		/// Gets all item for a list using the given filter.
		/// If the filter is empty/whitespace, returns all items in the list.
		/// Includes all metadata.
		/// </summary>
		/// <param name="listUrl">Full URL.</param>
		/// <param name="restFilter">Filter without $filter=... prefix.</param>
		/// <param name="logger"> The logger.</param>
		/// <returns>Items matching filter from list. or empty list.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformationWithMetadata>> GetItemsWithMetadataInList([NotNull] string listUrl, string restFilter, [CanBeNull] ILogger logger = null, Int32 rowLimit = 0)
		{
			if (String.IsNullOrWhiteSpace(restFilter))
			{
				return await GetAllItemsInListWithMetadata(listUrl, logger).ConfigureAwait(false);
			}

			restFilter = restFilter.Trim();
			logger = logger ?? LoggingTools.NullLoggerInstance;

			// A rowLimit of 0 means no limit: pages of 5000 are read until none remain. Any other
			// value is both the page size and the stop count.
			var overrideRowLimit = rowLimit != 0;

			rowLimit = rowLimit == 0
				? MaximumRowLimit
				: rowLimit;

			// ",*" adds all other fields to the standard ones.
			var select = String.Join(",", ViewFields) + ",*";

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listUrl, logger).ConfigureAwait(false);

			var initialQuery = UrlTools.CombineUrls(listRestUrl, $"Items?$expand=File,Folder&$select={select}&$top={rowLimit}&$filter={restFilter}");
			logger.Log($"Getting items in List: {listUrl}. With query: {initialQuery}");

			var allItems = new List<ItemInformationWithMetadata>();

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				string queryUrl = initialQuery;
				do
				{
					var xml = await client.GetXElementAsync(queryUrl).ConfigureAwait(false);

					var entries = xml.Elements(ItemInformationWithMetadata.RestXmlFactory.XmlNames.RootNameSpace + "entry");
					allItems.AddRange(entries.Select(ie => ItemInformationWithMetadata.RestXmlFactory.Create(ie)).ToList());

					if (overrideRowLimit && allItems.Count >= rowLimit)
					{
						break;
					}

					// Try get next page URL
					queryUrl = xml.Elements(ItemInformationWithMetadata.RestXmlFactory.XmlNames.RootNameSpace + "link")
						.FirstOrDefault(le => le.Attribute("rel")?.Value == "next")
						?.Attribute("href")
						?.Value;
				}
				while (queryUrl != null);
			}

			logger.Log($"Got {allItems.Count} items in List: {listUrl} with filter: {restFilter}");

			return allItems;
		}

		/// <summary>
		/// Gets all item for a list using the given Caml query (if query is null, returns all items).
		/// Does not include all metadata.
		/// </summary>
		/// <param name="listUrl">Url of the list (with or without host).</param>
		/// <param name="camlQuery">Caml query.</param>
		/// <param name="logger">The logger. Optional.</param>
		/// <returns>Items matching filter from list. or empty list.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<IReadOnlyList<ItemInformation>> GetItemsInList([NotNull] string listUrl, [CanBeNull] XElement camlQuery, [CanBeNull] ILogger logger = null)
		{
			// A null query falls back to every item in the list without a CAML request.
			if (camlQuery == null)
			{
				return await GetAllItemsInList(listUrl, logger).ConfigureAwait(false);
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;

			var viewFields = ViewFields;

			var select = String.Join(",", viewFields);

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listUrl, logger).ConfigureAwait(false);

			var initialQuery = UrlTools.CombineUrls(listRestUrl, $"GetItems?$expand=File,Folder&$select={select}&$top={MaximumRowLimit}");

			// The caller's query is wrapped in a View with the standard fields and a 5000 row
			// limit. Paging below relies on that limit.
			var viewElement = CamlHelper.CreateViewElement(
				camlQuery,
				viewFields,
				MaximumRowLimit);

			var jsonEscapedViewXml = JsonConvert.ToString(viewElement.ToString(SaveOptions.DisableFormatting));

			var currentLastId = -1;
			var currentLastFileSystemObjectType = -1;
			var allItems = new List<ItemInformation>();

			logger.Log($"Getting items in List: {listUrl}. With query: {initialQuery} and a Caml-payload");

			using (var client = await _clientProvider.GetCytefenHttpClientAsync(targetWebUrl).ConfigureAwait(false))
			{
				while (true)
				{
					// Paging resumes from the last row's Id and FileSystemObjectType. This is
					// correct only if the caller's query orders by ID, since the helper builds the
					// cursor from those two values alone.
					var pagingInfo = JsonConvert.ToString(QueryPagingHelper.GenerateNextPagePagingInfo(currentLastId, currentLastFileSystemObjectType));

					var stringContent = new StringContent(
						String.Format(PayloadTemplate, jsonEscapedViewXml, pagingInfo),
						System.Text.Encoding.UTF8);

					stringContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;

					var request =
						new HttpRequestMessage(
							HttpMethod.Post, initialQuery) { Content = stringContent };

					var contextInfo = await _contextInformationProvider.GetContextInformationAsync(listUrl, logger)
						.ConfigureAwait(false);
					request.Headers.Add("X-RequestDigest", contextInfo.FormDigestValue);
					request.Headers.Add("X-HTTP-Method", "POST");

					XElement responseElement;
					// This method has no throttling fallback, so a throttled query fails with the
					// HTTP exception.
					using (var response = await client
						.SendAsync(request)
						.ConfigureAwait(false))
					{
						responseElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
					}

					var items = responseElement
						.Elements((XNamespace)"http://www.w3.org/2005/Atom" + "entry")
						.Select(ie => ItemInformation.RestXmlFactory.Create(ie))
						.ToList();

					allItems.AddRange(items);
					if (items.Count < MaximumRowLimit)
					{
						break;
					}
					var item = items.Last();
					currentLastId = item.Id;
					currentLastFileSystemObjectType = item.FileSystemObjectType;
				}
			}

			logger.Log($"Got {allItems.Count} items in List: {listUrl} with caml query: {camlQuery}");

			return allItems;
		}

		/// <summary>
		/// Gets all item for a list using the given Caml query (if query is null, returns all items).
		/// Does not include all metadata.
		/// </summary>
		/// <param name="listOrFolderUrl">Url of the list or folder (with or without host).</param>
		/// <param name="camlQuery">Caml query.</param>
		/// <param name="folderUrl">URL of the folder to get items in.</param>
		/// <param name="addRequiredFields">If true, required fields (FileRef, Id, ...) are added to the request.</param>
		/// <param name="logger">The logger. Optional.</param>
		/// <returns>Items matching filter from list. or empty list.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<RenderListDataAsStreamResultWrapper> GetItemsInList_RenderListDataAsStream(
			[NotNull] string listOrFolderUrl,
			[CanBeNull] string camlQuery,
			[CanBeNull] string folderUrl = null,
			[CanBeNull] SPRenderListDataOptions[] renderOptions = null,
			bool addRequiredFields = true,
			[CanBeNull] ILogger logger = null)
		{
			if (string.IsNullOrWhiteSpace(listOrFolderUrl))
			{
				throw new ArgumentException("listOrFolderUrl must have a value", nameof(listOrFolderUrl));
			}

			// The URL is made host-relative before the list lookup and the context request.
			listOrFolderUrl = (string)new CytefenUrl(listOrFolderUrl).GetHostRelativeUrl();

			if (camlQuery != null)
			{
				// The query is placed inside a JSON string. Double quotes are still refused, so only
				// single quotes are accepted.
				if (camlQuery.Contains("\""))
				{
					throw new ArgumentException($"Caml query cannot contain \". Use ' instead: {camlQuery}");
				}

				// Without a paged RowLimit, the server returns no NextHref and the loop below
				// would stop after one page.
				if (!camlQuery.ContainsIgnoreCase("<RowLimit"))
				{
					throw new ArgumentException($"Always include <RowLimit Paged='TRUE'> - node. ");
				}
			}

			if (renderOptions == null)
			{
				renderOptions = new[]
				{
					// The most efficient (on SharePoint server-side)
					// to get FileRef and Id
					SPRenderListDataOptions.RenderListDataOptionsNone
				};
			}

			// The options are summed as bit flags, so each flag must appear only once. A repeated
			// flag adds twice and sets a different bit.
			var options = renderOptions.Sum(ro => (int)ro);

			var viewFields = new List<string>();
			if (!string.IsNullOrWhiteSpace(folderUrl))
			{
				// The folder is passed as a query parameter and must be URL-escaped. It restricts
				// results to that folder.
				viewFields.Add($"RootFolder='{Uri.EscapeDataString(folderUrl)}'");
			}
			viewFields.Add("Paged='TRUE'");

			logger = logger ?? LoggingTools.NullLoggerInstance;

			var (targetWebUrl, listRestUrl, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listOrFolderUrl, logger).ConfigureAwait(false);

			// NextHref is appended to this base, not to queryPayloadStart, so later pages use only
			// the parameters the server returns.
			var initialQuery = listRestUrl + "/RenderListDataAsStream";

			var queryPayloadStart =
				initialQuery
				+ (viewFields.Count > 0 ? "?" : "")
				+ string.Join("&", viewFields);

			// A null query leaves out ViewXml, and the server then uses its default view.
			var viewXmlClause = camlQuery == null
				? ""
				: $"\"ViewXml\":{JsonConvert.ToString(camlQuery)}," ;

			// The same body is sent for every page. Only the URL changes, through NextHref.
			var queryPayloadBody = "{ "
				+ "\"parameters\": { "
				+ $"\"AddRequiredFields\": {addRequiredFields.ToString().ToLower()}, "
				+ $"\"RenderOptions\": {options},"
				+ viewXmlClause
				+ "\"__metadata\": { \"type\": \"SP.RenderListDataParameters\"}"
				+ "}}";

			var allItems = new List<ItemInformationWithMetadata>();

			logger.Log($"Getting items in List: {listOrFolderUrl}. With query: {camlQuery}");

			RenderListDataAsStreamResultWrapper result = null;

			using (var client = await _clientProvider.GetCytefenHttpClientAsync(targetWebUrl).ConfigureAwait(false))
			{
				var queryUrl = queryPayloadStart;
				HttpRequestMessage request;
				do
				{
					var stringContent = new StringContent(
						queryPayloadBody,
						System.Text.Encoding.UTF8);

					stringContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;

					request =
						new HttpRequestMessage(
							HttpMethod.Post, queryUrl)
					{ Content = stringContent };

					var contextInfo = await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl, logger)
						.ConfigureAwait(false);

					request.Headers.Add("X-RequestDigest", contextInfo.FormDigestValue);
					request.Headers.Add("X-HTTP-Method", "POST");

					string responseContent;
					using (var response = await client.SendAsync(request)
						.ConfigureAwait(false))
					{
						responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					}

					var jsonResponse = RenderListDataAsStreamJsonResponse.Parse(responseContent);

					// The wrapper keeps the first page's response. Later pages only add rows.
					if (result == null)
					{
						result = new RenderListDataAsStreamResultWrapper(jsonResponse);
					}

					var items = jsonResponse?.ListData?.Row?.Select(
						ie => ItemInformationWithMetadata.RestJsonFactory.Create(listRestUrl, ie)).ToList();

					// A page with no rows is skipped rather than failing.
					if (items != null && items.Count > 0)
					{
						allItems.AddRange(items);
					}

					var nextUrl = jsonResponse?.ListData?.NextHref;

					if (nextUrl != null)
					{
						queryUrl = initialQuery + nextUrl;

						// Free up the request 
						request = null;
					}
					else
					{
						break;
					}
				}
				while (true);
			}

			// result is always set, because the loop runs at least once before it ends.
			result.Items = allItems;

			logger.Log($"Got {allItems.Count} items in List: {listOrFolderUrl} with caml query: {camlQuery}");

			return result;
		}

		/// <summary>
		/// Gets item with metadata information.
		/// </summary>
		[PureAttribute]
		[ItemCanBeNull]
		[NotNull]
		public async Task<ItemInformationWithMetadata> GetItemInformationWithMetadataAsync([NotNull] string fileUrl, [CanBeNull] ILogger logger = null)
		{
			if (fileUrl == null)
			{
				throw new ArgumentNullException(nameof(fileUrl));
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;

			var fileCytefenUrl = new CytefenUrl(fileUrl);
			// The host-relative URL without a query string names the item in requests and in
			// FileNotFoundException.
			var relativeFileCytefenUrl = fileCytefenUrl.GetHostRelativeUrl().GetUrlWithoutQueryString();

			// Get parent folder Url
			var parentFolderUrl = fileCytefenUrl.GetUrlWithoutFile().ToString();
			var (targetWebUrl, _, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(parentFolderUrl, logger).ConfigureAwait(false);

			var capabilities = await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false);

			var allFields = string.Join(",", ViewFields.Union(new[] { "*" }));

			string query;
			if (capabilities.SupportsResourcePaths)
			{
				// On this path the URL is encoded for resource paths and then for the quoted @u
				// parameter. The two encodings are applied in that order.
				var fileUrl2 = ((string)relativeFileCytefenUrl).TrimTrailingSlash();
				fileUrl2 = fileUrl2.EncodeCharactersForResourcePath();
				fileUrl2 = fileUrl2.EncodeValueForRestStringParameter();

				query = UrlTools.CombineUrls(
					targetWebUrl,
					$"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)/ListItemAllFields?$Expand=File,Folder&$select={allFields}&@u='{fileUrl2}'");
			}
			else
			{
				var fileUrl2 = ((string)relativeFileCytefenUrl).TrimTrailingSlash();
				// Older servers need URL-escaping instead of resource-path encoding before the @u
				// quoting.
				fileUrl2 = Uri.EscapeUriString(fileUrl2);
				fileUrl2 = fileUrl2.EncodeValueForRestStringParameter();

				query = UrlTools.CombineUrls(
					targetWebUrl,
					$"_api/web/GetFolderByServerRelativeUrl(@u)/ListItemAllFields?$Expand=File,Folder&$select={allFields}&@u='{fileUrl2}'");
			}

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				try
				{
					var xml = await client.GetXElementAsync(query).ConfigureAwait(false);

					// An empty response element is treated the same as a 404.
					if (!xml.HasElements)
					{
						throw new FileNotFoundException((string)relativeFileCytefenUrl, null, null);
					}

					return ItemInformationWithMetadata.RestXmlFactory.Create(xml);
				}
				catch (HttpRequestExceptionWithCode e)
				{
					if (e.StatusCode == (int)HttpStatusCode.NotFound)
					{
						throw new FileNotFoundException((string)relativeFileCytefenUrl, e.ResponseBody ,e);
					}

					throw;
				}
			}
		}

		/// <summary>
		/// Get item information.
		/// </summary>
		[PureAttribute]
		[ItemCanBeNull]
		[NotNull]
		public async Task<ItemInformationWithMetadata> GetItemInformationAsync([NotNull] string fileUrl, [CanBeNull] ILogger logger = null)
		{
			if (fileUrl == null)
			{
				throw new ArgumentNullException(nameof(fileUrl));
			}
			logger = logger ?? LoggingTools.NullLoggerInstance;

			var fileCytefenUrl = new CytefenUrl(fileUrl);
			var relativeFileCytefenUrl = fileCytefenUrl.GetHostRelativeUrl().GetUrlWithoutQueryString();

			// Get parent folder Url
			var parentFolderUrl = fileCytefenUrl.GetUrlWithoutFile().ToString();
			var (targetWebUrl, _, _, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(parentFolderUrl, logger).ConfigureAwait(false);

			var capabilities = await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false);

			// Only the standard fields are selected, unlike GetItemInformationWithMetadataAsync,
			// which adds "*".
			var allFields = string.Join(",", ViewFields);

			string query;
			if (capabilities.SupportsResourcePaths)
			{
				var fileUrl2 = relativeFileCytefenUrl.ToString();
				fileUrl2 = fileUrl2.EncodeCharactersForResourcePath();
				fileUrl2 = fileUrl2.EncodeValueForRestStringParameter();

				query = UrlTools.CombineUrls(
					targetWebUrl,
					$"_api/web/GetFileByServerRelativePath(decodedUrl=@u)/ListItemAllFields?$Expand=File,Folder&$select={allFields}&@u='{fileUrl2}'");
			}
			else
			{
				var fileUrl2 = relativeFileCytefenUrl.ToString();
				fileUrl2 = Uri.EscapeUriString(fileUrl2);
				fileUrl2 = fileUrl2.EncodeValueForRestStringParameter();

				query = UrlTools.CombineUrls(
					targetWebUrl,
					$"_api/web/GetFileByServerRelativeUrl(@u)/ListItemAllFields?$Expand=File,Folder&$select={allFields}&@u='{fileUrl2}'");
			}

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				try
				{
					var xml = await client.GetXElementAsync(query).ConfigureAwait(false);

					return ItemInformationWithMetadata.RestXmlFactory.Create(xml);
				}
				catch (HttpRequestExceptionWithCode e)
				{
					if (e.StatusCode == (int)HttpStatusCode.NotFound)
					{
						throw new FileNotFoundException((string)relativeFileCytefenUrl, e.ResponseBody, e);
					}

					throw;
				}
			}
		}

		/// <summary>
		/// Get the item which was last created by the user currently logged in.
		/// </summary>
		/// <param name="listUrl">Url of the list (with or without host).</param>
		/// <param name="logger">Optional logger.</param>
		[PureAttribute]
		[ItemCanBeNull]
		[NotNull]
		public async Task<ItemInformationWithMetadata> GetLastItemCreatedByUserAsync(
			[NotNull] string listUrl,
			[CanBeNull] ILogger logger = null)
		{
			if (listUrl == null)
			{
				throw new ArgumentNullException(nameof(listUrl));
			}

			var userInformation = await _userOperationProvider.GetCurrentUserAsync(listUrl);

			// Get item ID from list view for latest item created
			var filter = $"AuthorId eq {userInformation.Id}";

			// Ordering by Id descending with a row limit of 1 returns only the newest item by that
			// author.
			var lastItem = (await GetItemsInList(listUrl, filter, logger, "Id desc", 1).ConfigureAwait(false))
				.FirstOrDefault();

			if (lastItem == null)
			{
				return null;
			}

			// Get with metadata by item id
			return await GetItemWithMetadataInList(listUrl, lastItem.Id).ConfigureAwait(false);
		}

		/// <summary>
		/// Method which updates all the fields of an item in a list or folder by ID.
		/// </summary>
		/// <param name="listOrFolderUrl">Url of the list or folder (with or without host).</param>
		/// <param name="itemId">Item ID.</param>
		/// <param name="values">Values to update, key = field name, value = new value of field..</param>
		/// <param name="logger">Logger for performing logging. Optional but recommended..</param>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<SetMetadataResult> UpdateItemAsync(
			[NotNull] string listOrFolderUrl,
			int itemId,
			[NotNull] IReadOnlyDictionary<string, object> values,
			bool overwriteVersion = false,
			[CanBeNull] ILogger logger = null)
		{
			if (listOrFolderUrl == null)
			{
				throw new ArgumentNullException(nameof(listOrFolderUrl));
			}
			if (itemId <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(itemId), $"Value must be a valid Id, i.e. greater than 0");
			}

			// Nothing to update? No problem
			if (values == null || !values.Any())
			{
				return await UpdateItemAsync(listOrFolderUrl, itemId, new Dictionary<string, string>(), overwriteVersion, logger)
					.ConfigureAwait(false);
			}

			// Get current values from item - to made valid update values - which should work even if the item content type has changed
			var clientProvider = _clientProvider;
			var listInformationProvider = _listOperationProvider;
			var fieldInformationProvider = _fieldOperationProvider;
			var regionalSettingsProvider = _regionalSettingsProvider;

			var targetList = await listInformationProvider.GetListInformationAsync(listOrFolderUrl).ConfigureAwait(false);

			// Field and regional-settings requests are started together and awaited in turn, so
			// they run concurrently.
			var fieldsInformationTask = fieldInformationProvider.GetFieldInformationAsync(targetList);
			var regionalSettingsTask = regionalSettingsProvider.GetRegionalSettingsAsync(targetList.ParentWebUrl);

			var allFields = await fieldsInformationTask
				.ConfigureAwait(false);

			// Throws if two fields share an InternalName.
			var fieldsDictionary = allFields.ToDictionary(f => f.InternalName);

			var regionalSettings = await regionalSettingsTask
				.ConfigureAwait(false);

			var updateValuesGenerationResult = await UpdateValuesGenerator.GenerateUpdateValuesAsync(
					clientProvider,
					targetList,
					fieldsDictionary,
					regionalSettings,
					values)
				.ConfigureAwait(false);

			// A conversion failure is returned as a result rather than thrown, and nothing is
			// sent.
			if (updateValuesGenerationResult.HasException)
			{
				return SetMetadataResult.Create(updateValuesGenerationResult);
			}

			// Throws if two generated values name the same field.
			var updateJson = updateValuesGenerationResult
				.GeneratedUpdateValues
				.SelectMany(gv => gv.FieldNameAndJsonValues)
				.ToDictionary(jf => jf.FieldName, jf => jf.FieldValue);

			// Update item with converted values
			return await UpdateItemAsync(listOrFolderUrl, itemId, updateJson, overwriteVersion, logger)
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Update an existing item by performing lookups in the specified fuzzy lookup fields.
		/// </summary>
		/// <remarks>
		/// New alternative to the XML-based UpdateItem.
		/// When the JSON-based method was initially written XML-helpers were used to create values to update.
		/// Since then the XML-based methods have been updated to get/use Date Formats and will to this work using JSON.ToString()
		/// </remarks>
		/// <param name="listOrFolderUrl">Folder or List URL.</param>
		/// <param name="values">List of values to set.</param>
		/// <param name="overwriteVersion">If true, version must match exactly or SharePoint will return an error. Default=false.</param>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<SetMetadataResult> UpdateItemFuzzyLookupsAsync(
			[NotNull] string listOrFolderUrl,
			int itemId,
			[NotNull] IReadOnlyDictionary<string, object> values,
			[CanBeNull] ILogger logger,
			bool selectFirstIfMultiple,
			bool overwriteVersion = false)
		{
			// Every exception, including the argument checks below, is returned as a failed result
			// instead of being thrown.
			try
			{
				if (listOrFolderUrl == null)
				{
					throw new ArgumentNullException(nameof(listOrFolderUrl));
				}
				if (itemId <= 0)
				{
					throw new ArgumentOutOfRangeException(nameof(itemId), $"Value must be a valid Id, i.e. greater than 0");
				}

				// Nothing to update? No problem
				if (values == null || !values.Any())
				{
					return await UpdateItemAsync(listOrFolderUrl, itemId, new Dictionary<string, string>(), overwriteVersion, logger)
						.ConfigureAwait(false);
				}

				// Get current values from item - to made valid update values - which should work even if the item content type has changed
				var listInformationProvider = _listOperationProvider;
				var fieldInformationProvider = _fieldOperationProvider;

				var targetList = await listInformationProvider.GetListInformationAsync(listOrFolderUrl).ConfigureAwait(false);

				var allFields = await fieldInformationProvider.GetFieldInformationAsync(targetList)
					.ConfigureAwait(false);

				//ensure we resolve fuzzy lookup values prior to setting anything
				var autocompleteMappedValues = await GetAutocompleteMappedValues(listOrFolderUrl, values, logger, selectFirstIfMultiple, allFields);

				// Update item with converted values
				return await UpdateItemAsync(listOrFolderUrl, itemId, autocompleteMappedValues, overwriteVersion, logger);
			}
			catch (Exception e)
			{
				return new SetMetadataResult(e);
			}
		}

		/// <summary>
		/// Gets Field names and values to set on the list item based on a search of the values given.
		/// </summary>
		[PureAttribute]
		[NotNull]
		[ItemNotNull]
		private async Task<Dictionary<String, object>> GetAutocompleteMappedValues(
			[NotNull] String listOrFolderUrl,
			[NotNull] IReadOnlyDictionary<String, object> values,
			[CanBeNull] ILogger logger,
			Boolean selectFirstIfMultiple,
			[NotNull] IReadOnlyList<SharePoint.Abstractions.Model.IField> fields)
		{
			// Values are copied so lookup results can be added or replaced without touching the
			// caller's dictionary.
			var valuesToSet = values.ToDictionary(p => p.Key, p => p.Value);

			// new Uri requires an absolute URL here, so a host-relative list URL throws.
			var host = new Uri(listOrFolderUrl).GetLeftPart(UriPartial.Authority);

			var autocompleteHandler = new CytefenAutocompleteHandler(logger, this, host, "CytefenSearchIndex");

			foreach (var fieldToSetValueIn in values.Keys)
			{
				// Matching ignores case. SingleOrDefault throws when two fields differ only by
				// case.
				var fieldInfo = fields
					.SingleOrDefault(f => string.Equals(f.InternalName, fieldToSetValueIn, StringComparison.OrdinalIgnoreCase));

				// Does the field exist and is that field an autocomplete lookup?
				if (fieldInfo != null && fieldInfo.IsCytefenAutoCompleteLookupField())
				{
					// Get the text from the position in the values dictionary that we are using as a key
					var autocompleteLookupValue = values[fieldToSetValueIn]?.ToString();

					//Perform the autocomplete search....
					var autocompleteLookupResults = await autocompleteHandler.PerformAutocompleteLookupAsync(fieldInfo, autocompleteLookupValue);

					// There were multiple results which was unexpected
					if (!selectFirstIfMultiple && autocompleteLookupResults.Count > 1)
					{
						throw new CytefenAutocompleteMultipleItemsFoundException($"Error querying autocomplete. Cannot set values in autocomplete field: {fieldToSetValueIn}. Found multiple items! for value: {autocompleteLookupValue}");
					}

					// No result leaves the caller's original value in place.
					var autocompleteLookupResult = autocompleteLookupResults.FirstOrDefault();

					// Use the values (which are in various states of string-format) and try to set the values if any results were found
					if (autocompleteLookupResult != null)
					{
						var newValues = CytefenAutocompleteHandler.GetValuesToSet(fieldInfo, autocompleteLookupResult, autocompleteLookupValue, host);

						// Finally, update the values dictionary so we don't overwrite the value for the field its self from the results queried.
						foreach (var x in newValues)
						{
							// Returned values replace existing keys, including the field itself
							// and values the caller supplied for other fields.
							if (!valuesToSet.ContainsKey(x.Key))
							{
								valuesToSet.Add(x.Key, x.Value);
							}
							else
							{
								valuesToSet[x.Key] = x.Value;
							}
						}
					}
				}
			}

			return valuesToSet;
		}

		/// <summary>
		/// Method which updates all the fields of an item in a list or folder by ID.
		/// </summary>
		/// <param name="listOrFolderUrl">Url of the list or Folder.</param>
		/// <param name="itemId">Item ID. Must be GreaterThan 0.</param>
		/// <param name="jsonValues">Json values to update, key = field name (short name or display name), value = new JSON-encoded-value of field..</param>
		/// <param name="overwriteVersion">True to overwrite SharePoint version history, or leave false to create new version..</param>
		/// <param name="logger">The logger.</param>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<SetMetadataResult> UpdateItemAsync(
			[NotNull] string listOrFolderUrl,
			int itemId,
			[NotNull] IReadOnlyDictionary<string, string> jsonValues,
			bool overwriteVersion = false,
			[CanBeNull] ILogger logger = null)
		{
			if (listOrFolderUrl == null)
			{
				throw new ArgumentNullException(nameof(listOrFolderUrl));
			}

			if (itemId <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(itemId), $"Value must be a valid Id, i.e. greater than 0");
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;

			// A null dictionary is treated as empty.
			var jsonValuesMutable = jsonValues?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
									?? new Dictionary<String, String>();

			// Nothing to send: an empty success result is returned without a request.
			if (!jsonValuesMutable.Any())
			{
				return new SetMetadataResult(Enumerable.Empty<ItemFieldValueResult>());
			}

			var (targetWebUrl, listRestUrl, requestDigest, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listOrFolderUrl, logger).ConfigureAwait(false);

			// ValidateUpdateListItem returns a result per field instead of failing the whole
			// request on one bad value.
			var query = UrlTools.CombineUrls(
				listRestUrl,
				$"Items({itemId})/ValidateUpdateListItem");

			var jsonPayload = RequestJsonHelper.GenerateUpdateItemJsonPayload(jsonValuesMutable, overwriteVersion);

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				var stringContent = new StringContent(
					jsonPayload,
					System.Text.Encoding.UTF8);

				stringContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;

				var request =
					new HttpRequestMessage(
						HttpMethod.Post, query) { Content = stringContent };

				request.Headers.Add("X-RequestDigest", requestDigest);
				request.Headers.Add("X-HTTP-Method", "POST");

				XElement responseElement;
				try
				{
					using (var response = await client
						.SendAsync(request)
						.ConfigureAwait(false))
					{
						responseElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
					}
				}
				catch (HttpRequestExceptionWithCode ex)
				{
					// Only this one server error code is turned into a result. Every other error
					// is rethrown.
					var responseCodeAndMessage = SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage(ex.ResponseBody);

					// -2146232832 is the response that SharePoint sends when an item exceeds 400 length characters...
					if (responseCodeAndMessage != null && responseCodeAndMessage.Code == -2146232832)
					{
						return new SetMetadataResult(new FileOrFolderPathTooLongException(listOrFolderUrl, ex.Message, ex));
					}

					throw;
				}

				var result = SetMetadataResult.Create(responseElement);
				return result;
			}
		}

		/// <summary>
		/// Adds a new item to a folder.
		/// </summary>
		/// <param name="folderUrl">Location of the parent folder for the new item.</param>
		/// <param name="values">List of values to set on the item.</param>
		/// <param name="logger">Logger for logging...</param>
		/// <returns>Result of creating a new item.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<CreateNewItemResult> CreateNewItemAsync([NotNull] String folderUrl, IReadOnlyDictionary<String, Object> values, ILogger logger = null)
		{
			if (folderUrl == null)
			{
				throw new ArgumentNullException(nameof(folderUrl));
			}

			// Nothing to update? No problem
			if (values == null || !values.Any())
			{
				return await CreateNewItemAsync(folderUrl, new Dictionary<String, String>(), logger).ConfigureAwait(false);
			}

			// Get current values from item - to made valid update values - which should work even if the item content type has changed
			var clientProvider = _clientProvider;
			var listInformationProvider = _listOperationProvider;
			var fieldInformationProvider = _fieldOperationProvider;
			var regionalSettingsProvider = _regionalSettingsProvider;

			var targetList = await listInformationProvider.GetListInformationAsync(folderUrl).ConfigureAwait(false);

			var fieldsInformationTask = fieldInformationProvider.GetFieldInformationAsync(targetList);
			var regionalSettingsTask = regionalSettingsProvider.GetRegionalSettingsAsync(targetList.ParentWebUrl);

			var allFields = await fieldsInformationTask
				.ConfigureAwait(false);

			var fieldsDictionary = allFields.ToDictionary(f => f.InternalName);

			var regionalSettings = await regionalSettingsTask
				.ConfigureAwait(false);

			var updateValuesGenerationResult = await UpdateValuesGenerator.GenerateUpdateValuesAsync(
					clientProvider,
					targetList,
					fieldsDictionary,
					regionalSettings,
					values)
				.ConfigureAwait(false);

			if (updateValuesGenerationResult.HasException)
			{
				return CreateNewItemResult.Create(updateValuesGenerationResult);
			}

			var updateJson = updateValuesGenerationResult
				.GeneratedUpdateValues
				.SelectMany(gv => gv.FieldNameAndJsonValues)
				.ToDictionary(jf => jf.FieldName, jf => jf.FieldValue);

			// Update item with converted values
			return await CreateNewItemAsync(folderUrl, updateJson, logger).ConfigureAwait(false);
		}

		/// <summary>
		/// Adds a new item to a folder.
		/// </summary>
		/// <param name="folderUrl">Location of the parent folder for the new item.</param>
		/// <param name="values">A dictionary of values to search for, and if matched will be used to set values on the new item. Used for performing Autocomplete lookups.</param>
		/// <param name="selectFirstIfMultiple">if true, the first result will be used when setting values in an autocomplete search if multiple results are encountered.</param>
		/// <param name="logger">Logger for logging...</param>
		/// <returns>Result of creating a new item.</returns>
		[PureAttribute]
		[ItemNotNull]
		[NotNull]
		public async Task<CreateNewItemResult> CreateNewItemFuzzyLookupsAsync(
			[NotNull] String folderUrl,
			IReadOnlyDictionary<String, Object> values,
			Boolean selectFirstIfMultiple, ILogger logger)
		{
			if (folderUrl == null)
			{
				throw new ArgumentNullException(nameof(folderUrl));
			}

			// Nothing to update? No problem
			if (values == null || !values.Any())
			{
				return await CreateNewItemAsync(folderUrl, new Dictionary<String, String>(), logger).ConfigureAwait(false);
			}

			var listInformationProvider = _listOperationProvider;
			var fieldInformationProvider = _fieldOperationProvider;

			var targetList = await listInformationProvider.GetListInformationAsync(folderUrl).ConfigureAwait(false);

			var allFields = await fieldInformationProvider.GetFieldInformationAsync(targetList);

			//ensure we resolve fuzzy lookup values prior to setting anything
			var autocompleteMappedValues = await GetAutocompleteMappedValues(folderUrl, values, logger, selectFirstIfMultiple, allFields);

			// Update item with converted values
			return await CreateNewItemAsync(folderUrl, autocompleteMappedValues, logger);
		}


		/// <summary>
		/// Adds a new item to a folder.
		/// </summary>
		/// <param name="folderUrl">Location of the parent folder for the new item.</param>
		/// <param name="jsonValues">List of values to set on the item.</param>
		/// <param name="logger">Logger for logging...</param>
		/// <returns>Result of creating a new item.</returns>
		[PureAttribute]
		[NotNull]
		[ItemNotNull]
		public async Task<CreateNewItemResult> CreateNewItemAsync(
			[NotNull] String folderUrl,
			[NotNull] IReadOnlyDictionary<String, String> jsonValues,
			[CanBeNull] ILogger logger = null)
		{
			if (folderUrl == null)
			{
				throw new ArgumentNullException(nameof(folderUrl));
			}

			var jsonValuesMutable = jsonValues?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value) ?? new Dictionary<String, String>();

			// The create payload is never empty: with no values, an empty Title is sent.
			if (!jsonValuesMutable.Any())
			{
				jsonValuesMutable.Add("Title", String.Empty);
			}

			var (targetWebUrl, listRestUrl, requestDigest, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(folderUrl, logger).ConfigureAwait(false);

			var query = UrlTools.CombineUrls(
				listRestUrl,
				$"AddValidateUpdateItemUsingPath");

			// The folder URL goes into the payload, so the item is created in that folder rather
			// than the list root.
			var jsonPayload = RequestJsonHelper.GenerateCreateItemJsonPayload(folderUrl, jsonValuesMutable);

			using (var client = await _clientProvider.GetCytefenHttpClientAsync(targetWebUrl).ConfigureAwait(false))
			{
				var stringContent = new StringContent(
					jsonPayload,
					System.Text.Encoding.UTF8);

				stringContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;

				var request =
					new HttpRequestMessage(
						HttpMethod.Post, query)
					{ Content = stringContent };

				request.Headers.Add("X-RequestDigest", requestDigest);
				request.Headers.Add("X-HTTP-Method", "POST");

				XElement responseElement;
				// Unlike the update method, failures here are not mapped and propagate as
				// exceptions.
				using (var response = await client
					.SendAsync(request)
					.ConfigureAwait(false))
				{
					responseElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
				}

				var result = CreateNewItemResult.Create(responseElement);
				return result;
			}
		}

		/// <summary>
		/// Recycles an existing file/item by ID.
		/// </summary>
		/// <param name="listOrFolderUrl">Url of the list or folder (with or without host).</param>
		/// <param name="itemId">Item ID.</param>
		/// <param name="logger">The logger. Optional but recommended.</param>
		[NotNull]
		public async Task RecycleItemAsync([NotNull] string listOrFolderUrl, int itemId, [CanBeNull] ILogger logger = null)
		{
			if (listOrFolderUrl == null)
			{
				throw new ArgumentNullException(nameof(listOrFolderUrl));
			}
			if (itemId <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(itemId), $"Value must be a valid Id, i.e. greater than 0");
			}

			var (targetWebUrl, listRestUrl, requestDigest, _) =
				await _requiredListInfoProvider.GetRequiredListInformationAsync(listOrFolderUrl, logger).ConfigureAwait(false);

			var query = UrlTools.CombineUrls(
				listRestUrl,
				$"Items({itemId})/recycle()");

			using (var client = await _clientProvider
				.GetCytefenHttpClientAsync(targetWebUrl)
				.ConfigureAwait(false))
			{
				var request =
					new HttpRequestMessage(
						HttpMethod.Post, query);

				request.Headers.Add("X-RequestDigest", requestDigest);
				request.Headers.Add("X-HTTP-Method", "POST");
				// "*" matches any version, so the item is recycled whatever its current version.
				request.Headers.Add("IF-MATCH", "*");

				// The response is not read or checked here. Whether a failure status throws
				// depends on the client.
				await client
					.SendAsync(request)
					.ConfigureAwait(false);
			}
		}
	}
}
