using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using JetBrains.Annotations;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Browsing.List.Schema;
using Cytefen.Restful.Shenanigans.Information.Changes;
using Cytefen.Restful.Shenanigans.Information.Changes.Interfaces;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Extensions;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Objects;
using Cytefen.Restful.Shenanigans.Tools;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet;

/// <summary>
/// Interacts with all change-related requests, from SharePoint by URL.
/// </summary>
public class ListItemChangeSetOperationProvider
{
	/// <summary>
	/// Keyed by the client provider instance, so each provider shares one instance of this class
	/// until the entry expires.
	/// </summary>
	[NotNull]
	private static readonly IAppCache PerClientProviderFileOperationProviderCache =
		CachingHelpers.CreateIsolatedMemoryAppCache();

	private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

	private readonly CytefenHttpClientProvider _cytefenHttpClientProvider;

	[NotNull]
	private readonly ListInformationProvider _listInformationProvider;

	[NotNull]
	private readonly ChangesOperationProvider _changesOperationProvider;

	/// <summary>
	/// Get Or Create a ListItemChangeSetOperationProvider for the specified SharePoint site. Caches the result for re-use.
	/// </summary>
	/// <param name="clientProvider">The client provider.</param>
	/// <returns>An instance of ListItemChangeSetOperationProvider for the specified SharePoint site.</returns>
	[NotNull]
	public static ListItemChangeSetOperationProvider GetOrCreateChangeSetOperationProviderForClientProvider([NotNull] CytefenHttpClientProvider clientProvider)
	{
		if(clientProvider == null)
		{
			throw new System.ArgumentNullException(nameof(clientProvider));
		}

		return PerClientProviderFileOperationProviderCache.GetOrAdd<ListItemChangeSetOperationProvider>(
			clientProvider,
			ce =>
			{
				// Entries expire 24 hours after creation regardless of use, after which a new
				// instance is built.
				ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
				return new ListItemChangeSetOperationProvider(clientProvider);
			});
	}

	/// <summary>
	/// Interacts with all change-related requests, from SharePoint by Url via an HTTP client provider.
	/// </summary>
	/// <param name="cytefenHttpClientProvider">The CytefenHttpClientProvider.</param>
	public ListItemChangeSetOperationProvider(CytefenHttpClientProvider cytefenHttpClientProvider)
	{
		Guard.IsNotNull(cytefenHttpClientProvider);

		_cytefenHttpClientProvider = cytefenHttpClientProvider;
		_listInformationProvider = ListInformationProvider.GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(cytefenHttpClientProvider);
		_changesOperationProvider = ChangesOperationProvider.GetOrCreateChangesOperationProviderForClientProvider(cytefenHttpClientProvider);
	}

	/// <summary>
	/// Gets a set of changes for a specific Url for lists that occurred after a supplied change token.
	/// </summary>
	/// <param name="listUrl">The list url to get changes for.</param>
	/// <param name="changeToken">An api change token, usually something the api gave you to track changes at a certain point.</param>
	/// <param name="logger">An optional logger.</param>
	/// <param name="cancellationToken">An optional cancellation token.</param>
	/// <returns>An awaitable task representing an IListItemChangeSet representing all changes to a List.</returns>
	public async Task<IChangeVersionResult> GetChangesAsync([NotNull] string listUrl, [CanBeNull] string changeToken = null,
		ILogger logger = null, CancellationToken? cancellationToken = default)
	{
		Guard.IsNotNullOrWhiteSpace(listUrl);
		// Lets the rest of the method log without null checks.
		logger ??= new NullLogger();

		// Getting changes
		IChangesInformation<IChangesListItemInformation> changesInformation = await GetListChangesAsync(listUrl, changeToken, logger, cancellationToken).ConfigureAwait(false);
		// Kept before the empty check so the caller gets a new token even when nothing changed.
		string newToken = changesInformation.LastChangeToken;
		IReadOnlyList<IChangesListItemInformation> changesAsArray = changesInformation.Changes;

		logger.Log($@"Requesting changes for {listUrl}, returned {changesAsArray.Count} change(s)", Severity.Debug);

		if(changesAsArray.Count == 0)
		{
			// No changes, just return that and the new change token.
			return ChangeVersionResult.Factory.CreateEmptyChangeSet(newToken);
		}

		// Fetched only once there are changes, since an empty result needs no field information.
		IReadOnlyList<string> omitFieldValueList = await CreateOmitFieldValueListAsync(listUrl).ConfigureAwait(false);
		// Changes are grouped per item so versions are requested once for each item, not once per
		// change.
		IEnumerable<(int itemId, List<IChangesListItemInformation> itemChanges)> groupChangesById = changesAsArray.GroupItemChangesById();

		// Shared by all items in this call, scoped to this list and logger.
		ListItemVersionProvider versionProvider = new(_cytefenHttpClientProvider, listUrl, logger);
		ChangeValueProvider  changeValueProvider = new(versionProvider, logger);

		var changeSetItems = new List<ChangeSetItem>();
		foreach((int itemId, List<IChangesListItemInformation> itemChanges) in groupChangesById)
		{
			try
			{
				// Items are processed one after another; a failure here stops the whole result
				// unless it is the deleted-item case below.
				IReadOnlyList<ChangeSetItemChange> itemChangesAtVersions = (await changeValueProvider.CreateChangeValueItemsAsync(itemChanges).ConfigureAwait(false))
					.Select(changeValueItem => ChangeSetItemChange.Factory.Create(changeValueItem, omitFieldValueList))
					.ToList();
				changeSetItems.Add(new ChangeSetItem(itemId, itemChangesAtVersions));
			}
			catch(HttpRequestExceptionWithCode e)
			{
				// Recycle bin "Deleted" Item list item is deleted between change is read and versions are requested.
				SharePointResponseCodeAndErrorMessage spError = SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage(e.ResponseBody);

				// Any HTTP failure whose body cannot be parsed as a SharePoint error is rethrown
				// unchanged.
				if(spError == null)         // didn't parse correctly or is some other failue mode for http
				{
					// Rethrow keeps the original stack trace.
					throw;
				}
				else if(spError.Code == -2147024809)
				{
					// Deleted between change is read and versions are requested
					logger.Log($@"Item list {listUrl} with id {itemId} is deleted between time change is read and versions requested. Skipping");
				}
				else
				{
					// Only the one error code is skipped; every other SharePoint error stops the
					// call.
					throw;
				}
			}
		}

		// Skipped items are simply missing from the list, while the token still covers their
		// changes.
		return new ChangeVersionResult(newToken, changeSetItems);
	}

	/// <summary>
	/// Gets the list of with schema changes since the specified change token, or the most recent changes if not supplied.
	/// </summary>
	/// <param name="listUrl">The list url to get changes for.</param>
	/// <param name="changeToken">An api change token, usually something the api gave you to track changes at a certain point.</param>
	/// <param name="logger">An optional logger.</param>
	/// <param name="cancellationToken">An optional cancellation token.</param>
	/// <returns>An awaitable task returning a list of changes.</returns>
	private async Task<IChangesInformation<IChangesListItemInformation>> GetListChangesAsync([NotNull] string listUrl, [CanBeNull] string changeToken,
		ILogger logger,
		CancellationToken? cancellationToken)
	{
		Guard.IsNotNull(listUrl);

		IChangesInformation<IChangesListItemInformation> changesInformation;

		// If no change token is provided, get the most recent changes
		if(string.IsNullOrWhiteSpace(changeToken))
		{
			// Without a token, changes are requested relative to the current local time with -1 as
			// the extra argument, rather than from a stored point.
			changesInformation = await _changesOperationProvider.GetListChangesAsync(listUrl, DateTime.Now, -1, logger, cancellationToken).ConfigureAwait(false);
		}
		else
		{
			changesInformation = await _changesOperationProvider.GetListChangesAsync(listUrl, changeToken, logger, cancellationToken).ConfigureAwait(false);
		}

		return changesInformation;
	}

	/// <summary>
	/// Creates a list of internal names to omit field values for when missing.  For support of https://developercommunity.visualstudio.com/content/problem/994743/sharepoint-online-rest-api-update-to-item-does-not.html.
	/// </summary>
	/// <param name="listUrl">The list url.</param>
	/// <returns>An awaitable task returning a list of field internal names to omit.</returns>
	/// <exception cref="T:System.ArgumentNullException">Is <paramref name="listUrl" /> is <c>null</c>.</exception>
	private async Task<IReadOnlyList<string>> CreateOmitFieldValueListAsync([NotNull] string listUrl)
	{
		Guard.IsNotNull(listUrl);

		// Only fields whose type is "Note" are listed; they are passed to each change so their
		// values can be left out when missing.
		var omitFieldValueList = (await _listInformationProvider.GetFieldsAsync(listUrl).ConfigureAwait(false))
			.Where(f => f.Value.TypeAsString == @"Note").Select(f => f.Value.InternalName).ToList();

		return omitFieldValueList;
	}
}
