using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using CommunityToolkit.Diagnostics;

using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.UrlUtilities;

using JetBrains.Annotations;

using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.Context
{
	/// <summary>
	/// Caches url information in memory to reduce context urls to already known ones
	/// </summary>
	public class ContextUrlReducer : IContextUrlReducer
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

		/// <summary>
		/// Holds the CUR_ prefixed entries that map a registered address to the site, web or list
		/// it belongs to.
		/// </summary>
		[NotNull] private readonly IMemoryCache _memoryCache;

		[NotNull] private const string SitePreamble = "CUR_SITE:";

		[NotNull] private const string WebPreamble = "CUR_WEB:";

		[NotNull] private const string ListPreamble = "CUR_LIST:";

		// ReSharper disable once MemberCanBePrivate.Global
		/// <remarks>
		/// This is to separate caches when we have access to multiple azure servers. But this isn't
		/// a concern of this class. Therefore the cache is limited to a single instance of CytefenHttpClientProvider.
		///
		/// <para>It could also be moved to IHost only but then we cannot access the AzureContextProvider.</para>
		/// </remarks>
		[NotNull]
		public static ContextUrlReducer GetOrCreateContextUrlReducerForCytefenHttpClientProvider(
			CytefenHttpClientProvider clientProvider)
		{
			if (clientProvider == null)
			{
				throw new ArgumentNullException(nameof(clientProvider));
			}

			// Key under which reducers are shared: the normalized host when a base address is set,
			// else the provider instance itself.
			object baseUrlAsCacheKey;

			if (!string.IsNullOrWhiteSpace(clientProvider.BaseUrl))
			{
				// Only the host part is used, so providers with the same host share one reducer
				// and its known addresses.
				baseUrlAsCacheKey = UrlNormalization.NormalizeAbsoluteUrlForKeyUsage(
					UrlTools.GetHostUrl(clientProvider.BaseUrl));
			}
			else
			{
				// Without a base address nothing can be compared, so sharing falls back to the
				// provider instance.
				baseUrlAsCacheKey = clientProvider;
			}

			// Each shared reducer lives one day from creation, then the next call builds a new one
			// with an empty cache.
			return PerCytefenHttpClientProviderCache.GetOrAdd(baseUrlAsCacheKey, cw =>
			{
				cw.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
				return new ContextUrlReducer();
			});
		}

		/// <remarks>
		/// If no <paramref name="memoryCache"/> is passed, then a new memory cache instance is created.
		/// </remarks>
		public ContextUrlReducer(IMemoryCache memoryCache = null)
		{
			// A private cache is created when none is given, so two reducers built this way never
			// see each other's entries.
			this._memoryCache = memoryCache ??
			                    new MemoryCache(Microsoft.Extensions.Options.Options.Create(
				                    new MemoryCacheOptions()));
		}

		#region Reduction

		/// <inheritdoc />
		public string ReduceSiteContextUrl(string contextUrl)
		{
			Guard.IsNotNullOrWhiteSpace(contextUrl);

			// Parent addresses are probed in the order the list yields them; the first hit wins,
			// so a nearer registered address takes precedence only if the list runs from the
			// deepest upward.
			IEnumerable<string> parentFolderUrlList = UrlTools.CreateParentFolderUrlList(contextUrl);

			foreach (string parentFolderUrl in parentFolderUrlList)
			{
				string parentFolderCacheKey = SitePreamble +
				                              UrlNormalization
					                              .NormalizeRelativeUrlForKeyUsage(parentFolderUrl);

				if (this._memoryCache.TryGetValue(parentFolderCacheKey, out string value))
				{
					return value;
				}
			}

			// Nothing known yet: the address is returned unchanged and the caller resolves it
			// against the server.
			return contextUrl;
		}

		/// <inheritdoc />
		public string ReduceWebContextUrl(string contextUrl)
		{
			Guard.IsNotNullOrWhiteSpace(contextUrl);

			IEnumerable<string> parentFolderUrlList = UrlTools.CreateParentFolderUrlList(contextUrl);

			foreach (string parentFolderUrl in parentFolderUrlList)
			{
				// Web entries are written only by list registration, under the list address, so
				// this only hits below a known list.
				string parentFolderCacheKey = WebPreamble +
				                              UrlNormalization
					                              .NormalizeRelativeUrlForKeyUsage(parentFolderUrl);

				if (this._memoryCache.TryGetValue(
					parentFolderCacheKey,
					out string value))
				{
					return value;
				}
			}

			return contextUrl;
		}

		/// <inheritdoc />
		public string ReduceListContextUrl(string contextUrl)
		{
			Guard.IsNotNullOrWhiteSpace(contextUrl);

			IEnumerable<string> parentFolderUrlList = UrlTools.CreateParentFolderUrlList(contextUrl);

			foreach (string parentFolderUrl in parentFolderUrlList)
			{
				// A hit returns the list root address, letting every item or folder under one list
				// share one cache key.
				string parentFolderCacheKey = ListPreamble +
				                              UrlNormalization
					                              .NormalizeRelativeUrlForKeyUsage(parentFolderUrl);

				if (this._memoryCache.TryGetValue(
					parentFolderCacheKey,
					out string value))
				{
					return value;
				}
			}

			return contextUrl;
		}
		#endregion

		#region Registration

		/// <summary>
		/// Adds a cache entry for the given items. This can be used for the reduction to a deeper entry.
		/// </summary>
		///
		/// <param name="siteUrlInfo">ContextInfo of the webbUrlInfo.</param>
		/// <exception cref="ArgumentNullException"><paramref name="siteUrlInfo"/> is <c>null</c>.</exception>
		public void RegisterContextInfo(IContextSiteUrlInformation siteUrlInfo)
		{
			Guard.IsNotNull(siteUrlInfo);

			this.RegisterSiteContextInfo(siteUrlInfo);
		}

		/// <summary>
		/// Adds a cache entry for the given items. This can be used for the reduction to a deeper entry.
		/// </summary>
		///
		/// <param name="webUrlInfo">ContextInfo of the webbUrlInfo.</param>
		/// <exception cref="ArgumentNullException"><paramref name="webUrlInfo"/> is <c>null</c>.</exception>
		public void RegisterContextInfo(IContextSiteAndWebUrlInformation webUrlInfo)
		{
			Guard.IsNotNull(webUrlInfo);

			this.RegisterSiteContextInfo(webUrlInfo);
		}

		/// <summary>
		/// Adds a cache entry for the given items. This can be used for the reduction to a deeper entry.
		/// </summary>
		///
		/// <param name="listUrlInfo">ContextInfo of the webbUrlInfo.</param>
		/// <exception cref="ArgumentNullException"><paramref name="listUrlInfo"/> is <c>null</c>.</exception>
		public void RegisterContextInfo(IContextSiteAndWebAndListUrlInformation listUrlInfo)
		{
			Guard.IsNotNull(listUrlInfo);

			// Site first, then list; a list registration also writes a web entry, while the web
			// overload writes only the site.
			this.RegisterSiteContextInfo(listUrlInfo);
			this.RegisterListContextInfo(listUrlInfo);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void RegisterSiteContextInfo([NotNull] IContextSiteUrlInformation siteUrlInfo)
		{
			string siteFullUrl = siteUrlInfo.SiteFullUrl;

			// A root address is a parent of every address on the host, so caching it would reduce
			// every lookup to the root site.
			if (UrlTools.IsRootUrl(siteFullUrl))
			{
				// caching is skipped for root urls
				return;
			}

			string sitePreamble = SitePreamble + UrlNormalization.NormalizeRelativeUrlForKeyUsage(siteFullUrl);

			// GetOrCreate keeps the first value; re-registering the same site only uses the entry,
			// extending its sliding one hour.
			this._memoryCache.GetOrCreate(sitePreamble, entry =>
			{
				entry.SlidingExpiration = SlidingExpiration;
				return siteFullUrl;
			});
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void
			RegisterListContextInfo([NotNull] IContextSiteAndWebAndListUrlInformation listUrlInfo)
		{
			string listFullUrl = listUrlInfo.ListFullUrl;

			// A null or blank list address means no list was found, so neither list nor web
			// entries are written.
			if (!string.IsNullOrWhiteSpace(listFullUrl))
			{
				this._memoryCache.GetOrCreate(
					ListPreamble + UrlNormalization.NormalizeRelativeUrlForKeyUsage(listFullUrl),
					entry =>
					{
						entry.SlidingExpiration = SlidingExpiration;
						return listUrlInfo.ListFullUrl;
					});

				// Keyed by the list address, not the web address, so later web lookups below this
				// list skip the server request.
				this._memoryCache.GetOrCreate(
					WebPreamble + UrlNormalization.NormalizeRelativeUrlForKeyUsage(listFullUrl),
					entry =>
					{
						entry.SlidingExpiration = SlidingExpiration;
						return listUrlInfo.WebFullUrl;
					});
			}
		}
		#endregion

		/// <summary>
		/// The time that sliding urls information should be stored.
		/// </summary>
		private static readonly TimeSpan SlidingExpiration = TimeSpan.FromHours(1);
	}
}
