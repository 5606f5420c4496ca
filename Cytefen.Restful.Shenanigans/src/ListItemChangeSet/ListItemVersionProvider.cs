using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.HttpClients;
using JetBrains.Annotations;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Item.Versions;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Exceptions;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet
{
	/// <summary>
	/// Internal implementation of interface used for DI.
	/// </summary>
	/// <seealso cref="IListItemVersionProvider" />
	class ListItemVersionProvider : IListItemVersionProvider
	{
		/// <summary>
		/// Fixed per instance, so one instance serves exactly one list.
		/// </summary>
		private readonly string _listUrl;
		private readonly ILogger _logger;

		[NotNull]
		private readonly ItemVersionOperationProvider _itemVersionOperationProvider;

		/// <summary>
		/// Initializes an instance of a <see cref="ListItemVersionProvider"/> for providing versions of a Lists Item.
		/// </summary>
		/// <param name="clientProvider">An CytefenHttpClientProvider configured for the SharePoint site.</param>
		/// <param name="listUrl">The Url for the list.</param>
		/// <param name="logger">A logger.</param>
		public ListItemVersionProvider(CytefenHttpClientProvider clientProvider, string listUrl, ILogger logger)
		{
			Guard.IsNotNullOrWhiteSpace(listUrl);
			Guard.IsNotNull(clientProvider);
			Guard.IsNotNull(logger);

			_listUrl = listUrl;
			_logger = logger;

			_itemVersionOperationProvider = ItemVersionOperationProvider.GetOrCreateItemVersionInformationProvidersForAzureContextProvider(clientProvider);
		}

		/// <inheritdoc />
		public async Task<IReadOnlyList<IItemVersionInformation>> GetAllItemVersionsAsync(int itemId)
		{
			// No ConfigureAwait(false) here, unlike the callers, so the continuation may resume on
			// a captured context.
			IReadOnlyList<IItemVersionInformation> versionUrls = await _itemVersionOperationProvider.GetItemVersionsAsync(_listUrl, itemId);
			// An item with no versions throws instead of returning an empty list, so callers can
			// rely on at least one version.
			if(!versionUrls.Any())
			{
				throw new NoVersionsFoundException(itemId);
			}

			_logger.Log($@"Request for versions in {_listUrl}, itemId {itemId} returned {versionUrls.Count} version(s)", Severity.Debug);

			// Sorted ascending by version number whatever order the server used, so the first
			// entry is the oldest version.
			return versionUrls.OrderBy(f => f.VersionNumber).ToList();
		}
	}
}
