/*
 * Keeps the user's recent logging folders in a JSON cache file for each user and customer, and
 * fills that file from the email-tracking service when it is missing or empty.
 * GetRecentFoldersAsync is the entry point under a static semaphore. On a miss,
 * GetRecentFoldersFromBackendAsync asks for five recent log entries, and
 * GenerateRecentFolderViewData turns each one into a FolderViewModel. To do so it trims the log
 * path to its folder, walks the entry's nested location chain and asks the service whether that
 * folder is pinned. InvalidateGetSaveRecentFolderCacheAsync deletes the file and then reloads
 * through the same path.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Location;
using Cytefen.ServiceModel.Emails;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Configuration = Cytefen.Connect.Azure.Base.Configuration;

namespace Cytefen.Connect.Controllers
{
    public class RecentFoldersController
    {
        /// <summary>
        /// Serializes the cache read, the fetch and the cache write across the process. It is not
        /// re-entrant, so code that holds it must not call GetRecentFoldersAsync again.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Taken only by InvalidateGetSaveRecentFolderCacheAsync, always before SemaphoreSlim, so
        /// the two locks cannot wait on each other.
        /// </summary>
        private static readonly SemaphoreSlim InvalidateSemaphoreSlim = new SemaphoreSlim(1, 1);
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// The constructor's checks run during this static initialization. A failure there surfaces
        /// as a TypeInitializationException and leaves the type unusable for the process.
        /// </summary>
        public static RecentFoldersController Instance { get; } = new RecentFoldersController();

        private readonly CytefenConnectHttpClientsProvider _authHandler = CytefenConnectHttpClientsProvider.Instance;

        private RecentFoldersController()
        {
            // The context is read without a null check here, so a null
            // CytefenConnectContext.Instance throws NullReferenceException rather than the
            // ArgumentException below.
            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
            {
                throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.UserEmailId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));
            }

            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.CustomerId))
            {
                throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.CustomerId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.CustomerId));
            }

            if (string.IsNullOrEmpty(Configuration.UserAppDataFolder))
            {
                throw new ArgumentException($"'{nameof(Configuration.UserAppDataFolder)}' cannot be null or empty.", nameof(Configuration.UserAppDataFolder));
            }

            if (string.IsNullOrEmpty(Configuration.QuickAccessRecentFoldersCacheFileName))
            {
                throw new ArgumentException($"'{nameof(Configuration.QuickAccessRecentFoldersCacheFileName)}' cannot be null or empty.", nameof(Configuration.QuickAccessRecentFoldersCacheFileName));
            }
        }
        /// <summary>
        /// Trailing slashes are trimmed so that appending "/_api/..." gives exactly one slash. A
        /// missing setting leaves URLs beginning at "/_api".
        /// </summary>
        private static string EmailTrackingBaseUrl => ConfigurationManager.AppSettings["EmailTrackingServiceBaseAddress"]?.TrimEnd('/');

        /// <summary>
        /// Get the recent folders from cache and if they don't exists then from the back end and save the locations in the cache
        /// </summary>
        /// <returns>A <see cref="List{T}"/> of recent folders</returns>
        public async Task<List<FolderViewModel>> GetRecentFoldersAsync()
        {
            await SemaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                var locations = GetRecentFoldersFromCache();
                // Null and empty both count as a miss, and the backend is asked for 5 entries. An
                // empty backend result is saved too, so a user with no recent folders causes a
                // backend call on every request.
                if (locations == null || locations.Count == 0)
                {
                    locations = await GetRecentFoldersFromBackendAsync(5);
                    SaveRecentFoldersToCache(locations);
                }

                return locations;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Released in finally, so a failed fetch does not block later callers.
                SemaphoreSlim.Release();
            }
        }

        private void InvalidateCache()
        {
            try
            {
                // Removing the file makes the next GetRecentFoldersAsync call miss the cache and
                // go to the backend.
                LocalFileAccessor.DeleteFileIgnoreExceptions(GetCacheFilePathWithName());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the empty list when the file is absent or the read helper returns null. Invalid
        /// JSON throws to the caller and is not treated as a miss.
        /// </summary>
        private List<FolderViewModel> GetRecentFoldersFromCache()
        {
            var locations = new List<FolderViewModel>();
            try
            {

                var cacheFilePath = GetCacheFilePathWithName();
                if (File.Exists(cacheFilePath))
                {
                    var cachedData = LocalFileAccessor.ReadTextFileOrNullOnException(cacheFilePath);
                    if (cachedData != null)
                    {
                        locations = JsonConvert.DeserializeObject<List<FolderViewModel>>(cachedData);
                        return locations;
                    }
                }
            }
            catch
            {
                throw;
            }

            return locations;
        }
        /// <summary>
        /// Stores each FolderViewModel as it is, including PinnedOrUnpinnedMenu and
        /// PinnedFolderData. The cached pin state therefore reflects the time of the fetch until
        /// the cache is invalidated.
        /// </summary>
        private void SaveRecentFoldersToCache(List<FolderViewModel> recentFolders)
        {
            try
            {
                var cacheFilePath = GetCacheFilePathWithName();
                var content = JsonConvert.SerializeObject(recentFolders);
                LocalFileAccessor.WriteTextFileIgnoreExceptions(cacheFilePath, content);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the cache file, then reloads and re-saves it through GetRecentFoldersAsync while
        /// holding the invalidate lock.
        /// </summary>
        public async Task<List<FolderViewModel>> InvalidateGetSaveRecentFolderCacheAsync()
        {
            await InvalidateSemaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                InvalidateCache();
                return await GetRecentFoldersAsync();
            }
            catch
            {
                throw;
            }
            finally
            {
                InvalidateSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// noOfFolders is sent as count. The returned list can be shorter once nulls and repeated
        /// folder names are dropped, and it is empty on a null or non-success response.
        /// </summary>
        private async Task<List<FolderViewModel>> GetRecentFoldersFromBackendAsync(int noOfFolders)
        {
            var recentFolders = new List<FolderViewModel>();
            try
            {
                if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
                {
                    // Returns the empty list without a request when the current context has no
                    // user email.
                    return recentFolders;
                }

                var httpClient = _authHandler.GetEmailTrackingHttpClient();

                // Only logUserEmail is URL-encoded. hostUrl, count and customerId are inserted as
                // they are.
                var url = $"{EmailTrackingBaseUrl}/_api/emailtracking/GetRecentFoldersAsync?hostUrl=" +
                          $"{CytefenConnectContext.Instance.TenantUrl}" +
                          "&" + $"logUserEmail={HttpUtility.UrlEncode(CytefenConnectContext.Instance.UserEmailId)}&count={noOfFolders}" +
                          $"&customerId={CytefenConnectContext.Instance.CustomerId}";

                var customerId = CytefenConnectContext.Instance.ConnectedCompanyId;

                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                // X-CUSTID carries ConnectedCompanyId, which differs from the CustomerId query
                // parameter.
                httpRequestMessage.Headers.Add("X-CUSTID", customerId.ToString());

                var response = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                IEnumerable<RecentFolder> recentFoldersfromService = new List<RecentFolder>();
                if (response is {IsSuccessStatusCode: true})
                {
                    recentFoldersfromService = JsonConvert.DeserializeObject<IEnumerable<RecentFolder>>(await response.Content.ReadAsStringAsync());

                    if (recentFoldersfromService.Any())
                    {
                        // Null elements in the JSON array are removed, so the loop below never
                        // passes null to GenerateRecentFolderViewData.
                        recentFoldersfromService = recentFoldersfromService.Where(item => item is not null).ToList();
                    }
                    // Distinct uses RecentFolder's own equality. Without an override it removes
                    // only repeated references, so entries with equal content are left to the name
                    // check below.
                    recentFoldersfromService = recentFoldersfromService.Distinct();
                }
                foreach (var recentFolder in recentFoldersfromService)
                {
                    try
                    {
                        var recentLocation = GenerateRecentFolderViewData(recentFolder);
                        // Removes duplicates by display name and keeps the first occurrence. For
                        // example, two logs in different folders both named "Invoices" give one
                        // entry, the one the service listed first.
                        if (!recentFolders.Any(item=> item.LogLocationName == recentLocation.LogLocationName))
                        {
                            recentFolders.Add(recentLocation);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure for one entry is logged and skipped so the remaining entries
                        // still load. Examples are a Loglocation with no '/', a null LocationData,
                        // or a failed pin lookup.
                        _logger.LogError(e.ToString(), "Something went wrong in {methodName}", 
                            LoggerHelpSingleton.Instance.GetCallingMemberDetails("GetRecentFoldersFromBackendAsync"));
                    }
                }
            }
            catch
            {
                throw;
            }

            return recentFolders;
        }

        /// <summary>
        /// Builds the view data for one log entry. It takes the folder path and name from the log
        /// path and prefers a matching entry from the location chain. The root and the parent come
        /// from that chain, and PinnedFolderData comes from a live pin lookup.
        /// </summary>
        private FolderViewModel GenerateRecentFolderViewData(RecentFolder recentFolder)
        {
            if (recentFolder == null)
            {
                return null;
            }
            var locationInfos = GetLocationInfos(recentFolder.LocationData);
            // The cut index comes from the untrimmed string, so both forms give the folder.
            // "/sites/a/Docs/F1/mail.msg" is cut at its last '/' to "/sites/a/Docs/F1".
            // "/sites/a/Docs/F1/" is cut at its trailing '/', whose index equals the trimmed
            // length, and also gives "/sites/a/Docs/F1".
            var locationPath = recentFolder.Loglocation.TrimEnd('/').Substring(0,recentFolder.Loglocation.LastIndexOf('/'));
            var strArray = locationPath.TrimEnd('/').Split('/');
            // The last path segment is the fallback display name: "F1" in the example above.
            var folderdisplayName = strArray[strArray.Length - 1];

            // A chain entry whose Url matches the path, ignoring trailing slashes, supplies both
            // the display name and the exact Url form used from here on.
            var matchingLocation = locationInfos.FirstOrDefault(loc => loc.Url.TrimEnd('/') == locationPath.TrimEnd('/'));
            if (matchingLocation != null)
            {
                folderdisplayName = matchingLocation.DisplayName;
                locationPath = matchingLocation.Url;
            }
            // Index 0 is the root entry, which GetLocationInfos types as Site. It feeds WebUrl and
            // the RootFolder fields.
            var lastLibraryLocation = locationInfos[0];
            var lastButOneLocationData = locationInfos[0];
            // With a chain Site > Docs > F1 (Count 3) this picks index 1, Docs, as the parent.
            // With a single entry, both variables stay on the root.
            if (locationInfos != null && locationInfos.Count - 2 >= 0)
            {
                lastButOneLocationData = locationInfos[locationInfos.Count - 2];
            }
            var pinnedOrUnpinnedMenuItem = Resources.Resources.CytefenResource.Pin;

            var pinnedFolderInfo = new PinnedFolderInfo();
            // When the path is empty, no lookup is made. PinnedFolderData stays a blank
            // PinnedFolderInfo and the menu shows Pin.
            if (!string.IsNullOrEmpty(locationPath))
            {
                //fetch pinned folder by location url
                var lstPinnedLocations = GetPinnedFolderbyLocationAsync(locationPath).Result;
                if (lstPinnedLocations.Count > 0)
                {
                    // Any pinned entry at this path marks the folder as pinned. The first entry
                    // supplies the row key and the folder name stored with the pin.
                    pinnedOrUnpinnedMenuItem = Resources.Resources.CytefenResource.Unpin;
                    pinnedFolderInfo.Rowkey = lstPinnedLocations[0].RowKey;
                    pinnedFolderInfo.FolderName = lstPinnedLocations[0].DisplayName;
                }
                else
                {
                    pinnedOrUnpinnedMenuItem = Resources.Resources.CytefenResource.Pin;
                    pinnedFolderInfo.Rowkey = string.Empty;
                    pinnedFolderInfo.FolderName = folderdisplayName;
                }

                pinnedFolderInfo.Location = locationPath;
                pinnedFolderInfo.ClientId = CytefenConnectContext.Instance.CustomerId;
                // ParentLocation is the next-to-last chain entry, and WebUrl is the root entry.
                pinnedFolderInfo.ParentLocation = lastButOneLocationData != null ? lastButOneLocationData.Url : string.Empty;
                pinnedFolderInfo.WebUrl = lastLibraryLocation != null ? lastLibraryLocation.Url : string.Empty;
                pinnedFolderInfo.UserId = CytefenConnectContext.Instance.UserEmailId;
                pinnedFolderInfo.Icon = recentFolder.Icon;
            }
            return new FolderViewModel
            {
                LogLocationPath = locationPath,
                LogLocationName = folderdisplayName,
                RootFolderName = lastLibraryLocation != null ? lastLibraryLocation.DisplayName : string.Empty,
                RootFolderPath = lastLibraryLocation != null ? lastLibraryLocation.Url : string.Empty,
                PinnedOrUnpinnedMenu = pinnedOrUnpinnedMenuItem,
                PinnedFolderData = pinnedFolderInfo,
                RenamePinVisibilityMenu = Visibility.Collapsed
            };
        }

        /// <summary>
        /// Flattens the nested location into a list: the top object becomes a Site entry, then each
        /// SubLocation in order becomes a Folder entry. For example, Site A &gt; Docs &gt; F1 gives
        /// three entries, root first and deepest last. A null loc throws on the first property
        /// read.
        /// </summary>
        private List<ILocation> GetLocationInfos(LocationObject loc)
        {
            var locationInfos = new List<ILocation>();
            var matchingloc = new global::Cytefen.Connect.ViewModel.Location()
            {
                DisplayName = loc.DisplayName,
                Url = loc.Url,
                Type = LocationType.Site
            };
            locationInfos.Add(matchingloc);
            loc = loc.SubLocation;
            do
            {
                if (loc != null)
                {
                    locationInfos.Add(new global::Cytefen.Connect.ViewModel.Location()
                    {
                        DisplayName = loc.DisplayName,
                        Url = loc.Url,
                        Type = LocationType.Folder,
                        LocationType = nameof(LocationType.Folder)
                    });
                    loc = loc.SubLocation;
                }
            } while (loc != null);
            return locationInfos;
        }
      
        /// <summary>
        /// Asks the service for the user's pinned folders at one location, with location and userId
        /// URL-encoded. It returns an empty list on a null or non-success response.
        /// </summary>
        private async Task<List<global::Cytefen.Connect.ViewModel.Location>> GetPinnedFolderbyLocationAsync(string location)
        {
            var locs = new List<global::Cytefen.Connect.ViewModel.Location>();
            IEnumerable<PinnedFolderData> emailLoggingData = new List<PinnedFolderData>();
            try
            {
                var httpClient = _authHandler.GetEmailTrackingHttpClient();

                var url = $"{EmailTrackingBaseUrl}/_api/emailtracking/GetPinnedFolderbyLocationAsync?hostUrl=" +
                          $"{CytefenConnectContext.Instance.TenantUrl}" +
                          $"&userId={HttpUtility.UrlEncode(CytefenConnectContext.Instance.UserEmailId)}" +
                          $"&location={HttpUtility.UrlEncode(location)}" +
                          $"&customerId={CytefenConnectContext.Instance.CustomerId}";

                var customerId = CytefenConnectContext.Instance.ConnectedCompanyId;

                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                httpRequestMessage.Headers.Add("X-CUSTID", customerId.ToString());

                var response = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                if (response is {IsSuccessStatusCode: true})
                {
                    var contentAsString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    emailLoggingData = JsonConvert.DeserializeObject<IEnumerable<PinnedFolderData>>(contentAsString);
                }
                foreach (var item in emailLoggingData)
                {
                    var loc = new global::Cytefen.Connect.ViewModel.Location
                    {
                        DisplayName = item.FolderName,
                        Url = item.Location,
                        Type = LocationType.Folder,
                        LocationType = nameof(LocationType.Folder),
                        RowKey = item.Rowkey,
                        WebUrl = item.WebUrl,
                        Location2 = GetLocation(item)
                    };
                    locs.Add(loc);
                }
            }
            catch
            {
                throw;
            }

            return locs;
        }

        /// <summary>
        /// Turns a null ParentLocation into an empty string for Location2; any other value is
        /// returned as it is.
        /// </summary>
        private string GetLocation(PinnedFolderData item)
        {
            if(item.ParentLocation != null)
            {
                return item.ParentLocation;

            }
            return string.Empty;
        }

        private void EnsureFolder(string folderPath)
        {
            // Directory.CreateDirectory creates missing parent directories and does nothing when
            // the folder already exists.
            Directory.CreateDirectory(folderPath);
        }
        
        private string GetCacheFilePathWithName()
        {
            // Generate translate-able filename based on user email
            var folderPath = Path.Combine(Configuration.UserAppDataFolder, CytefenConnectContext.Instance.UserEmailId);
            EnsureFolder(folderPath);
            // Uses the same per-user folder as the pinned-folder cache but its own file name
            // setting, with {{customerId}} replaced by the current CustomerId.
            var fileName = Configuration.QuickAccessRecentFoldersCacheFileName.Replace("{{customerId}}", CytefenConnectContext.Instance.CustomerId);

            return $@"{folderPath}\{fileName}";
        }
    }
}
