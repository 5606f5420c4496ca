using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.FileOpen.Desktop.OpenMethods;
using Cytefen.Restful.Shenanigans.FileOpen.Tools;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.FileOpen.Web
{
  /// <summary>
  /// Opens library files in the browser-based office editor. One instance is cached per client
  /// provider for 24 hours.
  /// </summary>
  public class OfficeWebAppOpenClient
  {
    [NotNull] private readonly CytefenHttpClientProvider _clientProvider;

    private const string ActionValueReadOnly = "view";
    private const string ActionValueEdit = "edit";
    private const string ActionValueEmbedView = "embedview";
    private const string ActionValueDefault = "default";
    /// <summary>
    /// Each cached client is dropped this long after it was created, whether or not it is used in
    /// the meantime.
    /// </summary>
    private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);
    [NotNull]
    private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    private static readonly string _webAppUrlTemplate = "{0}/_layouts/15/Doc.aspx?sourcedoc={1}&action={2}";
    /// <summary>
    /// This appends "?web=1" to a url that has had its query string removed, so that the url never
    /// carries a second '?'.
    /// </summary>
    private static readonly string _simpleUrlTemplate = "{0}?web=1";

    /// <summary>
    /// List of file extensions supported by office web apps
    /// </summary>
    private static readonly IReadOnlyList<string> SupportedReadOnlyModeExtensions = new List<string>()
		{
			"xls",
			"xlsx",
			"xlsm",
			"xlm",
			"xlsb",
			"doc",
			"docx",
			"dotx",
			"dot",
			"dotm",
			"docm",
			"csv"
		};

		/// <summary>
		/// Extensions are matched case-sensitively and without a leading dot. Presentation types
		/// appear only here, so they never get ReadOnly mode.
		/// </summary>
		private static readonly IReadOnlyList<string> SupportedEditModeExtensions = new List<string>()
		{
			"xls",
			"xlsx",
			"xlsm",
			"xlm",
			"xlsb",
			"doc",
			"docx",
			"dotx",
			"dot",
			"dotm",
			"docm",
			"ppt",
			"pptx",
			"pps",
			"ppsx",
			"potx",
			"pot",
			"pptm",
			"potm",
			"ppam",
			"ppsm"
		};


        /// <summary>
        /// Gets a new instance of an OfficeWebAppOpenClient, if a previous instance has been cached for th
        /// provided CytefenHttpClientProvider, that instance will be returned instead
        /// </summary>
        /// <param name="cytefenHttpClientProvider">
        /// The http client provider.
        /// </param>
        /// <returns>
        /// Instance of OfficeWebAppOpenClient
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the httpClientProviders argument is not provided
        /// </exception>
        [NotNull]
    public static OfficeWebAppOpenClient GetOrCreateOfficeWebAppOpenClientForCytefenHttpClientProvider([NotNull] CytefenHttpClientProvider cytefenHttpClientProvider)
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
          return new OfficeWebAppOpenClient(cytefenHttpClientProvider);
        });
    }

    public OfficeWebAppOpenClient(
      CytefenHttpClientProvider clientProvider )
    {
      _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
    }

    /// <summary>
    /// Determines if the file provided at the fileUrl argument path is supported for online opening
    /// </summary>
    /// <param name="fileUrl">Url pointing to the file to check</param>
    /// <exception cref="System.ArgumentNullException">Thrown if the fileUrl argument is not provided</exception>
    /// <returns></returns>
    public (bool, OpenMode[]) IsFileSupported([NotNull]  string fileUrl)
        {
            // Argument check
            if (string.IsNullOrWhiteSpace(fileUrl)) throw new ArgumentNullException(nameof(fileUrl));


            // Sanitize url
            var url = (CytefenUrl)fileUrl;
            // Only urls whose host ends in ".sharepoint.com" qualify. Other hosts return a null
            // mode array instead of an empty one.
            if (!url.HostName.ToLower().EndsWith(".sharepoint.com"))
            {
                return (false, null);
            }

            // Extract file extension
            var extension = FileNameTools.GetFileExtension(url.GetUrlWithoutQueryString(), true);

            // Edit and EmbedView are always added together. A file type found in both lists yields
            // three modes.
            var supportedModes = new List<OpenMode>();

            if (SupportedEditModeExtensions.Contains(extension))
            {
                // The extension test is case-sensitive, so "DOCX" matches no list and the file is
                // reported as unsupported.
                supportedModes.Add(OpenMode.Edit);
                supportedModes.Add(OpenMode.EmbedView);
            }

            if (SupportedReadOnlyModeExtensions.Contains(extension))
            {
                supportedModes.Add(OpenMode.ReadOnly);
            }

            // The flag is false exactly when the mode list is empty. OpenFileAsync also checks the
            // requested mode against the modes found.
            return (supportedModes.Count > 0, supportedModes.ToArray());
        }

        /// <summary>
        /// Opens the file provided at the fileUrl argument path
        /// </summary>
        /// <param name="fileUrl">Url pointing to the file to open</param>
        /// <exception cref="System.NotSupportedException">Thrown if the client is unable to open the file</exception>
        public void OpenFile([NotNull] string fileUrl)
        {
            // The support check ignores the mode, so this only requires that at least one mode is
            // supported.
            if (!IsFileSupported(fileUrl).Item1) throw new NotSupportedException($"Unable to open file by {fileUrl}. Extension of file is not supported");


            ProcessStarter.StartProcess(GenerateSimpleOpenUrl(((CytefenUrl) fileUrl).GetUrlWithoutQueryString()));
        }

        /// <summary>
        /// Opens the file provided at the fileUrl argument path
        /// </summary>
        /// <param name="fileUrl">Url pointing to the file to open</param>
        /// <param name="mode">The mode to open the file in</param>
        /// <param name="logger">The logger to use</param>
        /// <exception cref="System.Exception">Thrown if the client is unable to open the file</exception>
        public async Task OpenFileAsync([NotNull] string fileUrl, OpenMode mode = OpenMode.Edit, ILogger logger = null)
        {
            // The requested mode must be one the extension supports. For example, a csv file is
            // refused in Edit mode and a pptx file in ReadOnly mode.
            var (supported, supportedModes) = IsFileSupported(fileUrl);
            if (!supported || !supportedModes.Contains(mode)) throw new NotSupportedException($"Unable to open file {fileUrl} by mode {mode}");


            // Generate url
            var generatedUrl = await GenerateOpenUrlAsync(fileUrl, mode, logger);

            // Open file
            ProcessStarter.StartProcess(generatedUrl);
        }

        /// <summary>
        /// Generates a single webapp friendly full path
        /// </summary>
        /// <param name="url">File url to generate webbapp friendly url for</param>
        /// <returns>Webapp friendly url</returns>
        [NotNull]
        internal static string GenerateSimpleOpenUrl([NotNull] string url)
        {
            return string.Format(_simpleUrlTemplate, url);
        }

        /// <summary>
        /// Any OpenMode without a case below maps to the "default" action.
        /// </summary>
        [NotNull]
        private static string GetActionValue(OpenMode mode)
        {
            switch (mode)
            {
                case OpenMode.EmbedView:
                    return ActionValueEmbedView;
                case OpenMode.ReadOnly:
                    return ActionValueReadOnly;
                case OpenMode.Edit:
                    return ActionValueEdit;
                default:
                    return ActionValueDefault;
            }
        }

        /// <summary>
        /// Generates an url that can be used to open the file provided in the fileUrl argument in an office web app
        /// </summary>
        /// <param name="fileUrl">Url pointing to the file to open</param>
        /// <param name="mode">The mode to open the file in</param>
        /// <param name="logger">The logger to use</param>
        [NotNull]
        public async Task<string> GenerateOpenUrlAsync(string fileUrl, OpenMode mode = OpenMode.Edit, ILogger logger = null)
        {
            // Get context info
            var contextInformationProvider =
              ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(
                _clientProvider);
            // The site's web url is needed because the editor page lives under the _layouts path
            // of the site, not under the file's folder.
            var contextInformation = await contextInformationProvider.GetContextInformationAsync(fileUrl)
              .ConfigureAwait(false);


            // Get file info
            var fileOperationProvider =  
                FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(_clientProvider);
            var fileInformation = await fileOperationProvider
                .GetFileInformationAsync(fileUrl, logger).ConfigureAwait(false);
            // This throws before the url is built, so a url is never generated for a file that
            // does not exist.
            if (!fileInformation.Exists) throw new FileNotFoundException("File " + fileUrl + " does not exist");
            // The "B" format gives a guid in braces, such as "{xxxxxxxx-xxxx-...}", which the
            // sourcedoc parameter uses.
            var uniqueId = fileInformation.UniqueId.ToString("B");

            var actionValue = GetActionValue(mode);
            return string.Format(_webAppUrlTemplate, contextInformation.WebFullUrl, uniqueId, actionValue);
        }
    }
}
