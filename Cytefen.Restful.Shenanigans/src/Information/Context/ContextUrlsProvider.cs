/*
 * Resolves site, web and list context URLs for a SharePoint URL and caches each result as a task.
 * Every public lookup first shortens the URL through the ContextUrlReducer shared for the client
 * provider. It then keys an instance cache by a SITE:, WEB: or LIST: prefix plus the normalized
 * URL and calls ContextInformationProvider only on a miss. List lookups reuse the cached web
 * lookup. They also register their result with the reducer, so later requests for deeper URLs
 * collapse onto keys that are already known.
 */
using System;
using System.Threading.Tasks;

using CommunityToolkit.Diagnostics;

using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Exceptions;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Services.ContextInformation;
using Cytefen.UrlUtilities;

using JetBrains.Annotations;

using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.Context
{
	public class ContextUrlsProvider : IContextSiteCollectionProvider,
	                                   IContextWebProvider,
	                                   IContextListProvider
	{
		/// <summary>
		/// The time that cache information should be stored.
		/// </summary>
		private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromDays(1);

		/// <summary>
		/// Isolated per Rest Client instance provider instance cache
		/// </summary>
		[NotNull] private static readonly IAppCache PerCytefenHttpClientProviderCache = CachingHelpers
			.CreateIsolatedMemoryAppCache();

		// ReSharper disable once MemberCanBePrivate.Global
		/// <remarks>
		/// This is to separate caches when we have access to multiple azure servers. But this isn't
		/// a concern of this class. Therefore the cache is limited to a single instance of CytefenHttpClientProvider.
		///
		/// <para>It could also be moved to IHost only but then we cannot access the AzureContextProvider.</para>
		/// </remarks>
		[NotNull]
		public static ContextUrlsProvider GetOrCreateContextUrlsProviderForCytefenHttpClientProvider(
			CytefenHttpClientProvider clientProvider)
		{
			// A null provider fails here, before the static cache is touched.
			if (clientProvider == null)
			{
				throw new ArgumentNullException(nameof(clientProvider));
			}

			// The key is the provider instance itself, whereas ContextUrlReducer keys by the
			// normalized host of BaseUrl when one is set. After the one-day absolute expiry, the
			// next call builds a new ContextUrlsProvider with an empty per-instance cache.
			return PerCytefenHttpClientProviderCache.GetOrAdd(clientProvider, cw =>
			{
				cw.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
				return new ContextUrlsProvider(clientProvider);
			});
		}

		/// <summary>
		/// Holds the cached lookup tasks for this instance only. It is keyed by the preambles below
		/// plus a normalized URL, and each entry lives for _contextCacheTimeToLive.
		/// </summary>
		[NotNull] private readonly IAppCache _contextInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

		[NotNull] private readonly CytefenHttpClientProvider _cytefenHttpClientProvider;

		private readonly TimeSpan _contextCacheTimeToLive = TimeSpan.FromHours(1);

		[NotNull] private const string SitePreamble = "SITE:";

		[NotNull] private const string WebPreamble = "WEB:";

		[NotNull] private const string ListPreamble = "LIST:";

		[NotNull] private readonly IContextUrlReducer _contextUrlReducer;

		[NotNull] private readonly ContextInformationProvider _contextInformationProvider;

		// ReSharper disable once MemberCanBePrivate.Global
		public ContextUrlsProvider([NotNull] CytefenHttpClientProvider cytefenHttpClientProvider)
		{
			Guard.IsNotNull(cytefenHttpClientProvider);

			this._cytefenHttpClientProvider = cytefenHttpClientProvider;

			// This comes from the shared per-provider factory, so other classes using the same
			// client provider get the same ContextInformationProvider.
			this._contextInformationProvider =
				ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(
					cytefenHttpClientProvider);

			// For a client provider with a BaseUrl, this returns the reducer cached under its
			// normalized host. Registrations made by list lookups here therefore also shorten URLs
			// for RequestDigestProvider on that host.
			this._contextUrlReducer =
				ContextUrlReducer.GetOrCreateContextUrlReducerForCytefenHttpClientProvider(cytefenHttpClientProvider);
		}

		#region IContextSiteCollectionProvider

		/// <inheritdoc />
		public Task<IContextSiteUrlInformation> GetContextSiteCollectionInformationAsync(string sharePointUrl)
		{
			Guard.IsNotNullOrWhiteSpace(sharePointUrl);

			// Reduction returns the input unchanged when no parent folder has a cached SITE entry.
			// Otherwise it returns the registered site URL, so the cache key below is shared by
			// all URLs beneath that site.
			sharePointUrl = this._contextUrlReducer.ReduceSiteContextUrl(sharePointUrl);

			string siteCollectionCacheKey = SitePreamble + UrlNormalization
				.NormalizeRelativeUrlForKeyUsage(sharePointUrl);

			// The task itself is cached. Later callers with the same key receive the same task
			// until it expires after one hour.
			return this._contextInformationCache.GetOrAddAsync(siteCollectionCacheKey, entry =>
			{
				entry.AbsoluteExpirationRelativeToNow = this._contextCacheTimeToLive;

				return this.GetContextSiteCollectionInformationUncachedAsync(sharePointUrl);
			});
		}

		[Pure, NotNull, ItemNotNull]
		private async Task<IContextSiteUrlInformation> GetContextSiteCollectionInformationUncachedAsync([NotNull] string sharePointUrl)
		{
			IContextInformation information =
				await this._contextInformationProvider.GetContextInformationAsync(sharePointUrl)
					.ConfigureAwait(false);

			if (sharePointUrl.Length != information.SiteFullUrl.Length)
			{
				string sharePointUrlUrlNormalized = UrlNormalization.NormalizeRelativeUrlForKeyUsage(sharePointUrl);
				string informationSiteFullUrlNormalized =
					UrlNormalization.NormalizeRelativeUrlForKeyUsage(information.SiteFullUrl);

				if (UrlTools.GetUrlDifference(sharePointUrlUrlNormalized, informationSiteFullUrlNormalized).Length >
				    0)
				{
					// The resolved information is stored under the site's own key too, so a later
					// request for the site URL itself hits the cache without a remote call.
					this._contextInformationCache.Add(SitePreamble + informationSiteFullUrlNormalized,
						Task.FromResult((IContextSiteUrlInformation) information),
						DateTimeOffset.Now + this._contextCacheTimeToLive);
				}
			}

			return information;
		}

		#endregion IContextSiteCollectionProvider

		#region IContextWebProvider

		/// <inheritdoc />
		public Task<IContextSiteAndWebUrlInformation> GetContextWebInformationAsync(string sharePointUrl)
		{
			Guard.IsNotNullOrWhiteSpace(sharePointUrl);

			// This uses only CUR_WEB entries, which the reducer registers keyed by a list's full
			// URL. A URL under a known list therefore reduces to that list's web URL.
			sharePointUrl = this._contextUrlReducer.ReduceWebContextUrl(sharePointUrl);

			string siteCollectionCacheKey = WebPreamble + UrlNormalization
				.NormalizeRelativeUrlForKeyUsage(sharePointUrl);

			return this._contextInformationCache.GetOrAddAsync(siteCollectionCacheKey, entry =>
			{
				entry.AbsoluteExpirationRelativeToNow = this._contextCacheTimeToLive;
				return this.GetContextWebInformationUncachedAsync(sharePointUrl);
			});
		}

		[Pure, NotNull, ItemNotNull]
		private async Task<IContextSiteAndWebUrlInformation> GetContextWebInformationUncachedAsync([NotNull] string sharePointUrl)
		{
			IContextInformation information =
				await this._contextInformationProvider.GetContextInformationAsync(sharePointUrl)
					.ConfigureAwait(false);

			// The IContextInformation result is returned directly as the web information. No extra
			// key is added and nothing is registered with the reducer here.
			return information;
		}

		#endregion

		#region IContextListProvider

		/// <inheritdoc />
		public Task<IContextSiteAndWebAndListUrlInformation> GetContextListInformationAsync(string sharePointUrl)
		{
			Guard.IsNotNullOrWhiteSpace(sharePointUrl);

			sharePointUrl = this._contextUrlReducer.ReduceListContextUrl(sharePointUrl);

			string listCacheKey = ListPreamble + UrlNormalization
				.NormalizeRelativeUrlForKeyUsage(sharePointUrl);

			// The one-hour lifetime is set only after the uncached lookup has finished. In the
			// site and web lookups, it is set before.
			return this._contextInformationCache.GetOrAddAsync(listCacheKey,
				async ce =>
				{
					IContextSiteAndWebAndListUrlInformation value =
						await this.GetContextListInformationUncachedAsync(sharePointUrl).ConfigureAwait(false);

					ce.AbsoluteExpirationRelativeToNow = this._contextCacheTimeToLive;

					return value;
				});
		}

		[Pure, NotNull, ItemNotNull]
		private async Task<IContextSiteAndWebAndListUrlInformation> GetContextListInformationUncachedAsync([NotNull] string sharePointUrl)
		{
			Guard.IsNotNullOrWhiteSpace(sharePointUrl);

			ListOperationProvider listInfoProvider =
				ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(
					this._cytefenHttpClientProvider);

			// This goes through the cached public web lookup, so the web context is also stored
			// under a WEB key and reused.
			IContextSiteAndWebUrlInformation contextInfo =
				await this.GetContextWebInformationAsync(sharePointUrl).ConfigureAwait(false);

			string listFullUrl = null;

			// ListOperationProvider.TryStripFoldersFromListUrl derives the URL for the list lookup
			// from the web URL and the requested URL.
			string listUrl = ListOperationProvider.TryStripFoldersFromListUrl(contextInfo.WebFullUrl,
				sharePointUrl);

			// A list that is not found leaves listFullUrl null. The result then carries no list
			// URL, and the reducer skips its list and web entries because it ignores blank list
			// URLs.
			try
			{
				ListInformation listInfo = await listInfoProvider.GetListInformationAsync(listUrl)
					.ConfigureAwait(false);

				if (listInfo != null)
				{
					string serverRelativeUrl = listInfo.RootFolder.ServerRelativeUrl;
					string schemeAndHost = new CytefenUrl(sharePointUrl).FullHost;

					listFullUrl = UrlTools.CombineUrls(schemeAndHost, serverRelativeUrl);
				}
			}
			catch (SharePointListNotFoundException)
			{
				// DO NOTHING
			}

			ContextSiteAndWebAndListUrlInformation result = new ContextSiteAndWebAndListUrlInformation(
				contextInfo.SiteFullUrl,
				contextInfo.WebFullUrl,
				listFullUrl);

			// Registration happens on every uncached list lookup, including when no list was
			// found, so the site entry is still recorded for non-root sites.
			this._contextUrlReducer.RegisterContextInfo(result);

			// This mirrors the site lookup: a request below the list root is also cached under the
			// list's own key, so asking for the list URL later needs no remote call.
			if (listFullUrl != null && sharePointUrl.Length != listFullUrl.Length)
			{
				string sharePointUrlUrlNormalized = UrlNormalization.NormalizeRelativeUrlForKeyUsage(sharePointUrl);
				string informationSiteFullUrlNormalized = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listFullUrl);

				if (UrlTools.GetUrlDifference(sharePointUrlUrlNormalized, informationSiteFullUrlNormalized).Length >
				    0)
				{
					this._contextInformationCache.Add(ListPreamble + informationSiteFullUrlNormalized,
						Task.FromResult((IContextSiteAndWebAndListUrlInformation) result),
						DateTimeOffset.Now + this._contextCacheTimeToLive);
				}
			}

			return result;
		}
		#endregion IContextListProvider
	}
}
