/*
 * Supplies a web's regional settings, including its time zone, by querying the REST endpoint of
 * the web that contains a given URL. A shared static cache holds one provider per client provider.
 * Each provider keeps its own cache of parsed settings, keyed by full web URL. Both caches drop
 * entries 24 hours after they are added. A caller's URL is first resolved to its web through the
 * context information provider, and the settings are then either served from the cache or fetched
 * and parsed.
 */
using System;
using System.Threading.Tasks;

using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;

using JetBrains.Annotations;

using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.RegionalSettings
{
	[PublicAPI]
	public class RegionalSettingsProvider
	{
		[NotNull]
		private readonly CytefenHttpClientProvider _clientProvider;

		[NotNull]
		private readonly ContextInformationProvider _contextInformationProvider;

		/// <summary>
		/// Returns the cached provider for this client provider, or builds one on first request or
		/// after the 24-hour expiry. A newly built instance starts with an empty settings cache, so
		/// its settings are fetched again.
		/// </summary>
		[NotNull]
		public static RegionalSettingsProvider GetOrCreateRegionalSettingsProviderForClientProvider(
			CytefenHttpClientProvider contextProvider
		)
		{
			if (contextProvider == null) throw new ArgumentNullException(nameof(contextProvider));

			return PerClientProviderRegionalSettingsProviderCache.GetOrAdd(
				contextProvider,
				ce =>
				{
					ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;

					return new RegionalSettingsProvider(contextProvider);
				}
			);
		}

		[NotNull]
		private static readonly IAppCache PerClientProviderRegionalSettingsProviderCache =
			CachingHelpers.CreateIsolatedMemoryAppCache();

		[NotNull]
		private readonly IAppCache _regionalSettingsCache = CachingHelpers.CreateIsolatedMemoryAppCache();

		private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

		public RegionalSettingsProvider([NotNull] CytefenHttpClientProvider clientProvider)
		{
			_clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));

			_contextInformationProvider =
				ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(
					clientProvider
				);
		}

		[Pure, ItemNotNull, NotNull]
		public async Task<RegionalSettings> GetRegionalSettingsAsync([NotNull] string url)
		{
			if (url == null) throw new ArgumentNullException(nameof(url));

			var contextInformation = await _contextInformationProvider.GetContextInformationAsync(url)
				.ConfigureAwait(false);

			var webFullUrl = contextInformation.WebFullUrl;

			// The key is the web URL rather than the caller's URL, so any two URLs inside the same
			// web share one entry and one request.
			return await _regionalSettingsCache.GetOrAddAsync(
				webFullUrl,
				async ce =>
				{
					ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;

					return await GetRegionalSettingsUncachedAsync(webFullUrl).ConfigureAwait(false);
				}
			).ConfigureAwait(false);
		}

		[Pure, ItemNotNull, NotNull]
		public async Task<RegionalSettings> GetRegionalSettingsUncachedAsync(
			[NotNull] string url
		)
		{
			if (url == null) throw new ArgumentNullException(nameof(url));

			var contextInformation = await _contextInformationProvider.GetContextInformationAsync(url)
				.ConfigureAwait(false);

			var webFullUrl = contextInformation.WebFullUrl;

			// The $expand option asks the server to inline the TimeZone entry in the same
			// response.
			var queryUrl = UrlTools.CombineUrls(webFullUrl, "_api/web/RegionalSettings?$expand=TimeZone");

			// The client is disposed when the method returns, after the response has been read and
			// parsed.
			using var client = await _clientProvider.GetCytefenHttpClientAsync(webFullUrl)
				.ConfigureAwait(false);

			return RegionalSettings.RestFactory.Parse(
				await client.GetXElementAsync(queryUrl).ConfigureAwait(false)
			);
		}
	}
}
