/*
 * Builds an Autofac container with two SharePoint data sources, one for the tenant's SharePoint
 * URL and one for its derived -my personal-site URL, and chooses between them per location.
 * RegisterDataSourcesAsync must run first: it stores the tenant URL as the fallback host and
 * registers the logger, the HTTP client provider and the settings-based options that the data
 * sources share. The lookup methods reduce location XML or location information to a URL, then
 * resolve the data source whose name matches whether that URL contains "-my.sharepoint.com".
 */
using Autofac;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.LoggerHelp;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint;
using Cytefen.LocationData.SharePoint.LocationInfo;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Cytefen.Connect.Controllers.DataSource
{
    public class DataSourceProvider : IDataSourceProvider
    {
        private readonly CytefenConnectHttpClientsProvider _authHandler = CytefenConnectHttpClientsProvider.Instance;
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// Registration names; GetDataSourceByUrl resolves by these, so registration and lookup
        /// must use the same values.
        /// </summary>
        private const string SharePointDataProviderId = "SHAREPOINT";
        private const string SharePointMySiteDataProviderId = "SHAREPOINT-MY";
        private static readonly XName LocationSchemaTypeAttributeName = "Type";
        private static readonly XName LocationSchemaLocationUrlNodeName = "LocationUrl";

        private IContainer _autoFacContainer;

        /// <summary>
        /// This contains the tenant's SharePoint URL
        /// </summary>
        private string _sharePointHostUrl;

        private static string CreateMySiteUrlFromSharePointUrl(string sharePointUrl)
        {
            if (string.IsNullOrWhiteSpace(sharePointUrl))
            {
                throw new ArgumentNullException(nameof(sharePointUrl));
            }

            // Normalize URL case a bit
            sharePointUrl = sharePointUrl.Trim().ToLowerInvariant();

            // Change subdomain-name to have a -my suffix
            int pos = sharePointUrl.IndexOf(".sharepoint.com");
            if (pos < 0)
            {
                throw new ArgumentException("sharePointUrl is not a sharepoint.com-url", nameof(sharePointUrl));
            }
            return sharePointUrl.Substring(0, pos) + "-my" + sharePointUrl.Substring(pos);
        }

        /// <summary>
        /// Sets the fallback host and builds the container that every lookup resolves from; a later
        /// call replaces both, including the single-instance data sources.
        /// </summary>
        public async Task RegisterDataSourcesAsync()
        {
            _logger.LogVerbose(
                "[DataSourceProvider][RegisterDataSourcesAsync] Entered in method");
            string sharePointUrl = await _authHandler.GetTenantUrl();
            _sharePointHostUrl = sharePointUrl;
            // An invalid tenant URL throws here, before the container is built.
            string mySiteUrl = CreateMySiteUrlFromSharePointUrl(sharePointUrl);
            var containerBuilder = new ContainerBuilder();

            var loggerImpl = SerilogLogger.CreateLogger<DataSourceProvider>();
            containerBuilder.RegisterInstance(loggerImpl)
                .As<Microsoft.Extensions.Logging.ILogger>()
                .SingleInstance();

            // A settings failure does not stop registration; the options then lack a settings
            // element. Besides blank values, a base URL of exactly "/" also takes the
            // current-tenant path.
            SharePointDataSourceOptions sharePointDataSourceOptions =
                await GetSharePointDataSourceOptionsFromSettings().ConfigureAwait(false);
            // When no baseUrl is given, fall back on current tenant's HTTP client
            var httpClientProvider = new HttpClientProviderWrapper(
                (baseUrl) => baseUrl == "/" || string.IsNullOrWhiteSpace(baseUrl)
                    ? CytefenConnectHttpClientsProvider.Instance.GetCurrentSharePointHttpClientAsync()
                    : Task.FromResult(
                        CytefenConnectHttpClientsProvider.Instance.GetSharePointHttpClient(baseUrl)));

            containerBuilder.RegisterInstance(httpClientProvider)
                .As<IHttpClientProvider>()
                .SingleInstance();
            // Both data sources share these registrations; each is one instance under its own name
            // and gets its host URL as its string constructor argument.
            containerBuilder.RegisterInstance(sharePointDataSourceOptions)
                .As<SharePointDataSourceOptions>()
                .SingleInstance();

            // Register standard SharePoint DataSource
            containerBuilder.RegisterType<SharePointDataSource>()
                .Named<IDataSource>(SharePointDataProviderId)
                .SingleInstance()
                .WithParameter(new TypedParameter(typeof(string), sharePointUrl));

            // Register SharePoint-MySite DataSource
            containerBuilder.RegisterType<SharePointDataSource>()
                .Named<IDataSource>(SharePointMySiteDataProviderId)
                .SingleInstance()
                .WithParameter(new TypedParameter(typeof(string), mySiteUrl));

            _autoFacContainer = containerBuilder.Build();
            _logger.LogVerbose(
                "[DataSourceProvider][RegisterDataSourcesAsync] Method exited");
        }

        /// <summary>
        /// Run time setting holding the SharePoint data source options
        /// </summary>
        private async Task<SharePointDataSourceOptions> GetSharePointDataSourceOptionsFromSettings()
        {
            _logger.LogVerbose(
                "[DataSourceProvider][GetSharePointDataSourceOptionsFromSettings] Entered in method");
            var sharePointDataSourceOptions = new SharePointDataSourceOptions();

            // Any failure, from user lookup to XML parsing, is logged, and the options are
            // returned without SettingsElement.
            try
            {
                var userDetails = Utility.UtilityFunctions.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                userDetails.ClientId = CytefenConnectContext.Instance.CustomerId;

                var tagValue = await SettingsController.Instance
                    .GetSettingTagValueAsync(userDetails, true, "SharePointDataSourceOptions")
                    .ConfigureAwait(false);
                // Stored values arrive escaped: \" becomes a quote, a literal \n becomes a
                // newline, and surrounding quotes are trimmed, so a quoted <Options Mode=\"A\"/>
                // parses as <Options Mode="A"/>.
                var settingsString = tagValue.Replace("\\\"", "\"").Replace("\\n", "\n").Trim('"');
                XElement settingsElement = XElement.Parse(settingsString);
                sharePointDataSourceOptions.SettingsElement = settingsElement;
            }
            catch (Exception e)
            {
                _logger.LogError("[DataSourceProvider][GetSharePointDataSourceOptionsFromSettings] - Error - {$Error}", e);
            }

            _logger.LogVerbose(
                "[DataSourceProvider][GetSharePointDataSourceOptionsFromSettings] method exited");

            return sharePointDataSourceOptions;
        }


        public IDataSource GetDataSourceByLocationSchema(XElement locationSchema)
        {
            string hostUrl = TryGetUrlFromLocationXmlOrTenantHostUrl(locationSchema);
            return GetDataSourceByUrl(hostUrl);
        }

        public IDataSource GetDataSourceByLocationInformation(ILocationInformation information)
        {
            if (information == null)
            {
                throw new ArgumentNullException(nameof(information));
            }

            // Only SharePointLocationInformation with a URL containing "://" yields a host;
            // anything else leaves null, which selects the standard source.
            string hostUrl = null;

            var sharePointLocationInfo = information as SharePointLocationInformation;
            if (sharePointLocationInfo != null)
            {
                string url = sharePointLocationInfo.LocationUrl;
                if (!string.IsNullOrWhiteSpace(url) && url.Contains("://"))
                {
                    hostUrl = new Uri(url).Authority.ToLowerInvariant();
                }
            }

            return GetDataSourceByUrl(hostUrl);
        }

        private string TryGetUrlFromLocationXmlOrTenantHostUrl(XElement locationElement)
        {
            if (locationElement == null)
            {
                throw new ArgumentNullException(nameof(locationElement));
            }

            // Try to get fully qualified url from location element
            string hostUrl = locationElement.Element(LocationSchemaLocationUrlNodeName)?.Value;

            // If that's not possible, try to fall back on tenant hosturl
            if (hostUrl == null)
            {
                // An empty LocationUrl element gives "" and skips this fallback; the tenant URL is
                // null only before RegisterDataSourcesAsync, so a missing element throws at that
                // point.
                hostUrl = _sharePointHostUrl ?? throw new Exception($"Unable to determine URL for Location:\n{locationElement}");
            }

            return hostUrl;
        }

        private IDataSource GetDataSourceByUrl(string hostUrl)
        {
            // Get provider name from Location URL, and if it's not available, fall back on an assigned fallback
            hostUrl = hostUrl ?? "";
            // Case-insensitive substring test on the whole value: a full My Site URL or a bare My
            // Site host selects SHAREPOINT-MY; null, "" and any other host select SHAREPOINT.
            string provider = hostUrl.ToLowerInvariant().IndexOf("-my.sharepoint.com") > -1
                ? SharePointMySiteDataProviderId : SharePointDataProviderId;

            // Requires the container from RegisterDataSourcesAsync; each name yields the same
            // instance on every call.
            return _autoFacContainer.ResolveNamed<IDataSource>(provider);
        }
    }
}
