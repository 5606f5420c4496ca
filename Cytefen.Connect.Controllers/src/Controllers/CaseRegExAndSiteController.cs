/*
 * Supplies case-number regex patterns, case site names and site collection URLs for the case
 * buckets a user has. Each bucket's container is resolved to its SharePoint site URL. Patterns and
 * site names are then read from per-user JSON cache files, and SharePoint is queried only when a
 * cache is missing or empty. Reads are serialized by one semaphore. The invalidate path deletes
 * both cache files and then runs the read path under a second semaphore, so the following read
 * normally finds no cache and refills both files from the backend.
 */
using System.Collections.Generic;
using Cytefen.Connect.WpfControls.Settings.Case;
using Newtonsoft.Json;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using System;
using System.IO;
using System.Linq;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Query;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Connect.Controllers.Controllers
{
    /// <summary>
    /// The cache file paths are built from the shared context's user email and customer id together
    /// with configured folder and file names, so two users or customers on one machine keep
    /// separate caches.
    /// </summary>
    public class CaseRegExAndSiteController
    {
        private readonly ILogger _logger;
        private readonly DataSourceProvider _dataSourceProvider;
        /// <summary>
        /// Lets only one GetCaseRegExAndSitesAsync run at a time, so two callers cannot both miss
        /// the cache and write the same files together.
        /// </summary>
        private readonly SemaphoreSlim _getSemaphoreSlim = new(1, 1);
        /// <summary>
        /// Serializes invalidations only; an invalidation takes this semaphore first and then the
        /// get semaphore inside the nested call.
        /// </summary>
        private readonly SemaphoreSlim _invalidateSemaphoreSlim = new(1, 1);

        /// <summary>
        /// The context and configuration values are checked here because every cache path built
        /// later depends on them; the logger is stored without a null check.
        /// </summary>
        public CaseRegExAndSiteController(DataSourceProvider dataSourceProvider, ILogger logger)
        {
            _dataSourceProvider = dataSourceProvider ?? throw new ArgumentNullException(nameof(dataSourceProvider));
            _logger = logger;

            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
                throw new ArgumentException("'UserEmailId' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));

            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.CustomerId))
                throw new ArgumentException("'CustomerId' cannot be null or empty.", nameof(CytefenConnectContext.Instance.CustomerId));

            if (string.IsNullOrEmpty(Configuration.UserAppDataFolder))
                throw new ArgumentException("'UserAppDataFolder' cannot be null or empty.", nameof(Configuration.UserAppDataFolder));

            if (string.IsNullOrEmpty(Configuration.CaseRegexSettingsCacheFileName))
                throw new ArgumentException("'CaseRegexSettingsCacheFileName' cannot be null or empty.", nameof(Configuration.CaseRegexSettingsCacheFileName));

            if (string.IsNullOrEmpty(Configuration.CaseSitesSettingsCacheFileName))
                throw new ArgumentException("'CaseSitesSettingsCacheFileName' cannot be null or empty.", nameof(Configuration.CaseSitesSettingsCacheFileName));
        }


        /// <summary>
        /// A null or empty bucket list returns three empty lists without touching SharePoint or the
        /// cache. The two caches are checked independently, and a cache holding an empty array
        /// counts as missing, so an empty backend result is queried again on every call. Site
        /// collection URLs are never cached.
        /// </summary>
        public async Task<(List<string> caseRegExs, List<string> caseSites, List<string> caseSiteCollectionUrls)> GetCaseRegExAndSitesAsync(ICaseBucketList caseBucketList)
        {
            await _getSemaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                var caseRegExs = new List<string>();
                var caseSites = new List<string>();
                var caseSiteCollectionUrls = new List<string>();

                if (caseBucketList != null && caseBucketList.Count() > 0)
                {
                    // The URLs are resolved first, even when both caches hit, because either
                    // backend fallback below needs them.
                    caseSiteCollectionUrls = await GetCaseSiteCollectionUrlsAsync(caseBucketList);

                    caseRegExs = GetCaseRegexFromCache();

                    // A null list comes from a cache file whose JSON is the literal null.
                    if (caseRegExs == null || caseRegExs.Count == 0)
                    {
                        caseRegExs = await GetCaseRegExsFromBackendAsync(caseSiteCollectionUrls);

                        SaveCaseRegexToCache(caseRegExs);
                    }

                    caseSites = GetCaseSitesFromCache();

                    if (caseSites == null || caseSites.Count == 0)
                    {
                        caseSites = await GetCaseSitesFromBackendAsync(caseSiteCollectionUrls);

                        SaveCaseSitesToCache(caseSites);
                    }
                }

                return (caseRegExs, caseSites, caseSiteCollectionUrls);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Released in finally so that a failing backend call does not leave the semaphore
                // held and block every later call.
                _getSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Both files are deleted with failures ignored; calling the path getters also creates the
        /// user folder if it is missing.
        /// </summary>
        private void InvalidateCache()
        {
            var casRegExFilePathName = GetCaseRegExCacheFilePathWithName();
            LocalFileAccessor.DeleteFileIgnoreExceptions(casRegExFilePathName);

            var caseSitesFilePathName = GetCaseSitesCacheFilePathWithName();
            LocalFileAccessor.DeleteFileIgnoreExceptions(caseSitesFilePathName);
        }

        /// <summary>
        /// The deletion runs before the get semaphore is taken, guarded only by the invalidate
        /// semaphore, and the refill then goes through the normal read path.
        /// </summary>
        public async Task<(List<string> caseRegExs, List<string> caseSites, List<string> caseSiteCollectionUrls)> InvalidateGetSaveCaseRegExAndSitesAsync(ICaseBucketList caseBucketList)
        {
            await _invalidateSemaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                InvalidateCache();

                var (caseRegExs, caseSites, caseSiteCollectionUrls) = await GetCaseRegExAndSitesAsync(caseBucketList);

                return (caseRegExs, caseSites, caseSiteCollectionUrls);
            }
            catch
            {
                throw;
            }
            finally
            {
                _invalidateSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Yields one URL per bucket in bucket order, with duplicates kept when buckets share a
        /// site, so the backend loops below query such a site twice and may add repeated entries. A
        /// bucket without a LocationUrl element, or a container whose location is not SharePoint
        /// information, throws and aborts the whole call.
        /// </summary>
        private async Task<List<string>> GetCaseSiteCollectionUrlsAsync(ICaseBucketList caseBucketList)
        {
            var caseSiteCollectionUrls = new List<string>();

            try
            {
                foreach (var caseBucket in caseBucketList.CaseBuckets)
                {
                    var caseContainerPath = caseBucket.CaseContainer.Location.Element("LocationUrl").Value;

                    var locationInformation = new SharePointLocationInformation(caseContainerPath);

                    var source = _dataSourceProvider.GetDataSourceByLocationInformation(locationInformation);

                    var container = await source.GetContainerLocation(locationInformation);

                    // The resolved container's SiteUrl is stored rather than the bucket's raw
                    // LocationUrl, because the backend methods append list paths to it.
                    var caseBucketContainerLocInfo = (container.LocationInformation as SharePointLocationInformation).SiteUrl;

                    caseSiteCollectionUrls.Add(caseBucketContainerLocInfo);
                }
            }
            catch
            {
                throw;
            }

            return caseSiteCollectionUrls;
        }

        /// <summary>
        /// For each site URL, the list at that URL plus /Lists/SiteCollectionList is queried and
        /// each item's Title is added; for example, a URL ending in /sites/a reads
        /// /sites/a/Lists/SiteCollectionList. Titles from all sites are merged into one list.
        /// </summary>
        private async Task<List<string>> GetCaseSitesFromBackendAsync(List<string> siteCollectionUrls)
        {
            var caseSites = new List<string>();

            try
            {
                foreach (var siteCollectionUrl in siteCollectionUrls)
                {
                    var locInfo = new SharePointLocationInformation($"{siteCollectionUrl}/Lists/SiteCollectionList");
                    var source = _dataSourceProvider?.GetDataSourceByLocationInformation(locInfo);
                    var container = await ((IContainerLocationProvider)source)?.GetContainerLocation(locInfo);

                    var where = new LocationDataQuery(null, null, null);

                    var queryResult = await container?.QueryPaged(where);

                    var cytefenSitesToSyncItems = queryResult?.Items;

                    if (cytefenSitesToSyncItems is not null)
                    {
                        foreach (var cytefenSite in cytefenSitesToSyncItems)
                        {
                            // A null Title is added as null, and a non-string value throws
                            // InvalidCastException, which ends the whole call.
                            var siteName = (string)await cytefenSite.FieldValues["Title"].GetValue();
                            caseSites.Add(siteName);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return caseSites;
        }

        /// <summary>
        /// For each site, reads the CytefenSettings XML and takes the CaseNoRegEx param of the
        /// "Case" function, or of "CaseWithRetry" when "Case" is absent. At most one pattern is
        /// taken per site.
        /// </summary>
        private async Task<List<string>> GetCaseRegExsFromBackendAsync(List<string> siteCollectionUrls)
        {
            // Patterns from all sites are merged into one list, so a site that yields no pattern
            // leaves no gap, and entries do not line up by position with the URL list.
            List<string> responseRegexSettings = new List<string>();

            try
            {
                foreach (var siteCollectionUrl in siteCollectionUrls)
                {
                    var siteSettingsLocation = $"{siteCollectionUrl}/CytefenSettings";

                    var locationInformation = new SharePointLocationInformation(siteSettingsLocation);

                    var source = _dataSourceProvider?.GetDataSourceByLocationInformation(locationInformation);

                    var container = await ((IContainerLocationProvider)source)?.GetContainerLocation(locationInformation);

                    var locationDataQuery = new LocationDataQuery(null, null, null);

                    var queryResult = await container?.QueryPaged(locationDataQuery);

                    var siteSettingItem = queryResult?.Items?.FirstOrDefault();

                    // An empty CytefenSettings list means the site has no settings to read, so it
                    // is skipped before the settings XML is fetched.
                    if (siteSettingItem == null)
                        continue;

                    // The settings XML is fetched by location string, separately from the list
                    // query above, which only decides whether the site is read at all.
                    var siteCustomerSettingsContent = await SiteSettingsHelper.GetSiteSettingsAsync(siteSettingsLocation);

                    var functions = siteCustomerSettingsContent?.Element("Settings")
                                           ?.Element("EmailInSettings")
                                           ?.Element("EmailIn")
                                           ?.Element("Functions");

                    // The ?? makes "Case" win over "CaseWithRetry" when a site defines both; if
                    // any element on the path to Functions is missing, func is null and the site
                    // contributes nothing.
                    var func = functions?.Elements("Function").Where(fn => fn.Attribute("Name")?.Value == "Case")
                                      .FirstOrDefault() ??
                               functions?.Elements("Function").Where(fn => fn.Attribute("Name")?.Value == "CaseWithRetry")
                                      .FirstOrDefault();

                    // Only the first CaseNoRegEx param is used; a missing or empty Value is
                    // skipped by the check below.
                    var caseRegExSetting = func?.Elements("Param").Where(par => par.Attribute("Name")?.Value == "CaseNoRegEx")
                                          .FirstOrDefault()?.Attribute("Value")?.Value;

                    if (!string.IsNullOrEmpty(caseRegExSetting))
                        responseRegexSettings.Add(caseRegExSetting);
                }
            }
            catch
            {
                throw;
            }

            return responseRegexSettings;
        }

        /// <summary>
        /// The list is written as a JSON array such as ["A","B"]; write errors are ignored, so a
        /// failed save only means the next call queries the backend again.
        /// </summary>
        private void SaveCaseRegexToCache(List<string> caseRegxs)
        {
            try
            {
                var settingsFilePath = GetCaseRegExCacheFilePathWithName();

                var json = JsonConvert.SerializeObject(caseRegxs);

                LocalFileAccessor.WriteTextFileIgnoreExceptions(settingsFilePath, json);
            }
            catch
            {
                throw;
            }
        }

        private void SaveCaseSitesToCache(List<string> caseSites)
        {
            try
            {
                var settingsFilePath = GetCaseSitesCacheFilePathWithName();

                var json = JsonConvert.SerializeObject(caseSites);

                LocalFileAccessor.WriteTextFileIgnoreExceptions(settingsFilePath, json);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty list when the file is absent or cannot be read, and null when the file
        /// holds the JSON literal null. Malformed JSON makes the deserializer throw, and the
        /// exception reaches the caller.
        /// </summary>
        private List<string> GetCaseRegexFromCache()
        {
            try
            {
                var caseRegExs = new List<string>();

                var filePath = GetCaseRegExCacheFilePathWithName();

                if (System.IO.File.Exists(filePath))
                {
                    var content = LocalFileAccessor.ReadTextFileOrNullOnException(filePath);

                    if (content != null)
                    {
                        caseRegExs = JsonConvert.DeserializeObject<List<string>>(content);

                        return caseRegExs;
                    }
                }

                return caseRegExs;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same rules as the regex cache read: an absent or unreadable file gives an empty list, a
        /// JSON null gives null, and malformed content throws.
        /// </summary>
        private List<string> GetCaseSitesFromCache()
        {
            try
            {
                var caseSites = new List<string>();

                var filePath = GetCaseSitesCacheFilePathWithName();

                if (System.IO.File.Exists(filePath))
                {
                    var content = LocalFileAccessor.ReadTextFileOrNullOnException(filePath);

                    if (content != null)
                    {
                        caseSites = JsonConvert.DeserializeObject<List<string>>(content);

                        return caseSites;
                    }
                }

                return caseSites;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Directory.CreateDirectory creates any missing parent folders and does nothing when the
        /// folder already exists.
        /// </summary>
        private void EnsureFolder(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        private string GetCaseRegExCacheFilePathWithName()
        {
            var appDataPathRootFolder = Path.Combine(Configuration.UserAppDataFolder, CytefenConnectContext.Instance.UserEmailId);

            EnsureFolder(appDataPathRootFolder);

            var fileName = Configuration.CaseRegexSettingsCacheFileName.Replace("{{customerId}}", CytefenConnectContext.Instance.CustomerId);

            // The parts are joined with a literal backslash, the Windows path separator.
            return appDataPathRootFolder + @"\" + fileName;
        }

        /// <summary>
        /// Follows the same scheme as the regex path but uses its own configured name, so the two
        /// caches are stored, read and refilled independently.
        /// </summary>
        private string GetCaseSitesCacheFilePathWithName()
        {
            var appDataPathRootFolder = Path.Combine(Configuration.UserAppDataFolder, CytefenConnectContext.Instance.UserEmailId);

            EnsureFolder(appDataPathRootFolder);

            var fileName = Configuration.CaseSitesSettingsCacheFileName.Replace("{{customerId}}", CytefenConnectContext.Instance.CustomerId);

            return appDataPathRootFolder + @"\" + fileName;
        }
    }
}
