/*
 * Builds the request digest for a SharePoint URL, with one instance per client provider held in a
 * static cache for a day. A lookup first shortens the URL to any site URL the shared
 * ContextUrlReducer already knows. It then asks the shared ContextInformationProvider for the
 * context information and returns it as the digest. This class adds no caching of the lookups
 * themselves.
 */
using System;
using System.Threading.Tasks;

using CommunityToolkit.Diagnostics;

using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Services.ContextInformation;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Context
{
	public class RequestDigestProvider : IRequestDigestProvider
	{
		/// <summary>
		/// The time that cache information should be stored.
		/// </summary>
		private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromDays(1);

		/// <summary>
		/// Isolated per Rest Client instance provider instance cache
		/// </summary>
		[NotNull] private static readonly IAppCache PerCytefenHttpClientProviderCache =
			CachingHelpers.CreateIsolatedMemoryAppCache();

		[NotNull] private readonly IContextUrlReducer _contextUrlReducer;

		[NotNull] private readonly ContextInformationProvider _contextInformationProvider;

		[NotNull]
		public static RequestDigestProvider GetOrCreateRequestDigestProviderForCytefenHttpClientProvider(
			CytefenHttpClientProvider clientProvider)
		{
			if (clientProvider == null)
			{
				throw new ArgumentNullException(nameof(clientProvider));
			}

			// The key is the provider instance, and expiry after one day makes the next call build
			// a fresh instance.
			return PerCytefenHttpClientProviderCache.GetOrAdd(clientProvider, cw =>
			{
				cw.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
				return new RequestDigestProvider(clientProvider);
			});
		}

		public RequestDigestProvider([NotNull] CytefenHttpClientProvider clientProvider)
		{
			Guard.IsNotNull(clientProvider);

			this._contextInformationProvider =
				ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(
					clientProvider);

			// The reducer shared by host means site URLs registered by ContextUrlsProvider list
			// lookups also shorten digest requests here.
			this._contextUrlReducer =
				ContextUrlReducer.GetOrCreateContextUrlReducerForCytefenHttpClientProvider(clientProvider);
		}

		#region IRequestDigestProvider

		/// <inheritdoc />
		public async Task<IRequestDigestInformation> GetRequestDigestAsync(string sharePointUrl)
		{
			Guard.IsNotNullOrWhiteSpace(sharePointUrl);

			// Only CUR_SITE entries are consulted, and root site URLs are never registered. A URL
			// on a root site therefore passes through unchanged.
			sharePointUrl = this._contextUrlReducer.ReduceSiteContextUrl(sharePointUrl);

			return await this._contextInformationProvider
				.GetContextInformationAsync(sharePointUrl)
				.ConfigureAwait(false);
		}

		#endregion IRequestDigestProvider
	}
}
