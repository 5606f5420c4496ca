using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.FileOpen.Desktop.ApplicationInformation;
using Cytefen.Restful.Shenanigans.FileOpen.Desktop.OpenMethods;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.FileOpen.Desktop
{
  /// <summary>
  /// Opens library files with local programs. One instance is cached per client provider for 24
  /// hours.
  /// </summary>
  public class DesktopFileOpenClient
  {
    [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
    private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

    /// <summary>
    /// The cache is separate from the web client's cache, so both clients can be cached for the
    /// same provider.
    /// </summary>
    [NotNull]
    private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache =
      CachingHelpers.CreateIsolatedMemoryAppCache();

    /// <summary>
    /// Gets a new instance of a DesktopFileOpenClient, if a previous instance has been cached for th
    /// provided CytefenHttpClientProvider, that instance will be returned instead
    /// </summary>
    /// <param name="cytefenHttpClientProvider">
    /// The http client provider.
    /// </param>
    /// <returns>
    /// Instance of DesktopFileOpenClient
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// Thrown when the httpClientProviders argument is not provided
    /// </exception>
    [NotNull]
    public static DesktopFileOpenClient GetOrCreateDesktopFileOpenClientForCytefenHttpClientProvider(
      [NotNull] CytefenHttpClientProvider cytefenHttpClientProvider)
    {
      // This check must come before the cache lookup, because a null provider cannot be used as a
      // cache key.
      if (cytefenHttpClientProvider == null)
      {
        throw new ArgumentNullException(nameof(cytefenHttpClientProvider));
      }

      // -Cache-
      // Get from cache pr. CytefenHttpClientProvider (AzureContextProvider)
      return PerCytefenHttpClientProviderInstanceCache.GetOrAdd(cytefenHttpClientProvider,
        cacheEntry =>
        {
          // The lifetime is set inside the factory, so it only applies when a new instance is
          // created, not on a cache hit.
          cacheEntry.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
          return new DesktopFileOpenClient(cytefenHttpClientProvider);
        });
    }

    public DesktopFileOpenClient([NotNull] CytefenHttpClientProvider clientProvider)
    {
      _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
    }

        /// <summary>
        /// Determines if the file provided at the fileUrl argument path is supported for opening
        /// </summary>
        /// <param name="fileUrl">Url pointing to the file to check</param>
        /// <exception cref="System.Exception">Thrown if the fileUrl argument is not a SharePoint file url</exception>
        /// <returns></returns>
        public bool IsFileSupported([NotNull] string fileUrl)
    {
      // Argument check
      if (string.IsNullOrWhiteSpace(fileUrl)) throw new ArgumentNullException(nameof(fileUrl));

      // Sanitize url
      var url = (CytefenUrl)fileUrl;
      // Unlike the web client, a host that is not SharePoint throws here instead of returning
      // false.
      if (!url.GetUrlWithoutQueryString().HostName.ToLower().EndsWith(".sharepoint.com"))
      {
        throw new Exception("Invalid SharePoint file url");
      }

      // Get file type handler for url
      string associatedProgram = AssocQuery.GetAssociatedApplicationPath(fileUrl);

      // A registered executable for the extension is enough, and the registry is not checked in
      // that case.
      if (!string.IsNullOrWhiteSpace(associatedProgram))
      {
        return true;
      }

      // Get open Programs
      string[] openWithExecutables = OpenWithProgramIdQuery.GetAssociatedProgramIdList(fileUrl);

      // A missing OpenWithProgids key gives null, which counts the same as an empty list.
      return openWithExecutables == null ? false : openWithExecutables.Length != 0;
    }

    /// <summary>
    /// Opens the file provided at the fileUrl argument path
    /// </summary>
    /// <param name="fileUrl">Url pointing to the file to open</param>
    /// <param name="logger">The logger to use</param>
    /// <exception cref="System.NotSupportedException">Thrown if the client is unable to open the file</exception>
    public Task OpenFileAsync([NotNull] string fileUrl, ILogger logger = null)
    {
      // This does not call IsFileSupported, so unsupported files fail later inside the open
      // method.
      return DefaultOpenHandler.OpenFileByDefaultRulesAsync(fileUrl, _clientProvider, logger);
    }    
  }
}
