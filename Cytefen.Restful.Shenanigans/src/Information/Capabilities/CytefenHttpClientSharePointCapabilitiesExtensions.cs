using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.SharePoint.Abstractions.Services;
using JetBrains.Annotations;
// ReSharper disable InconsistentNaming
// ReSharper disable ArrangeAccessorOwnerBody

namespace Cytefen.Restful.Shenanigans.Information.Capabilities
{
    [PublicAPI]
    // ReSharper disable once InconsistentNaming
    public static class CytefenHttpClientSharePointCapabilitiesExtensions
    {
        /// <summary>
        /// Gets the SharePoint capabilities for the <paramref name="clientProvider"/>.
        /// </summary>
        /// <remarks>
        ///
        /// Note that <see cref="ISharePointCapabilities"/> is more of a thing
        /// that groups feature status by version.
        ///
        /// This means we use the following process to obtain the version:
        /// 1. Use the SharePoint odata endpoint to retrieve context info.
        /// </remarks>
        /// <param name="clientProvider">The provider to get capabilities for.</param>
        /// <param name="url">The site URL. Can be relative. Don't supply this to use the clientProvider's base URL.</param>
        /// <returns>The capabilities.</returns>
        [NotNull]
        [ItemNotNull]
        [Pure]
        public static async Task<ISharePointCapabilities> GetCapabilitiesAsync(
            this CytefenHttpClientProvider clientProvider,
            string? url = null)
        {
            // Checked explicitly because an extension method can be called on a null receiver.
            if (clientProvider is null)
            {
                throw new ArgumentNullException(nameof(clientProvider));
            }

            // ReSharper disable once ConstantNullCoalescingCondition
            url = url ?? clientProvider.BaseUrl;
            // Providers are cached per client provider, so repeated calls reuse the same host
            // cache.
            return await SharePointCapabilitiesProvider
                .GetOrCreateSharePointCapabilitiesProviderForCytefenHttpClientProvider(clientProvider)
                .GetCapabilitiesAsync(url)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the client provider's base URL, so the answer is for that host only.
        /// </summary>
        [NotNull]
        public static async Task<bool> SupportsPathsAsync(
            this CytefenHttpClientProvider clientProvider)
        {
            return (await clientProvider.GetCapabilitiesAsync().ConfigureAwait(false)).SupportsResourcePaths;
        }
    }
}
