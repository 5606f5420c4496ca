/*
 * Keeps the user's pinned folders in a JSON cache file for each user and customer, and fills that
 * file from the email-tracking service when it is missing or holds no entries.
 * GetPinnedFoldersAsync is the entry point: under a static semaphore it reads the cache and, if
 * that yields nothing, asks the backend, maps each PinnedFolderData to a Location and writes the
 * result back. InvalidateGetSavePinnedFolderCacheAsync deletes the file first, which forces the
 * same path to go to the backend. DeletePinnedFolderAsync finds a folder's row key in that same
 * cache file before it sends the delete request. It reads the file through the looser
 * PinnedFolderTemp shape.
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
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.ServiceModel.Emails;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Configuration = Cytefen.Connect.Azure.Base.Configuration;

namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// Reached only through Instance. Every member reads CytefenConnectContext.Instance at the time
    /// of the call, so the cache path and the request parameters follow whatever identity the
    /// context holds at that moment.
    /// </summary>
    public class PinnedFoldersController
    {
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;
        private readonly CytefenConnectHttpClientsProvider _authHandler = CytefenConnectHttpClientsProvider.Instance;

        /// <summary>
        /// The constructor checks the context and the configuration. A missing user email, customer
        /// id, app-data folder or cache file name makes this static initializer throw, which the
        /// runtime reports as a TypeInitializationException; the type then stays unusable for the
        /// rest of the process.
        /// </summary>
        public static PinnedFoldersController Instance { get; } = new PinnedFoldersController();

        /// <summary>
        /// Trailing slashes are trimmed so that appending "/_api/..." gives exactly one slash. If
        /// the setting is absent this is null, and the interpolated request URLs then begin at
        /// "/_api".
        /// </summary>
        public static string EmailTrackingBaseUrl => ConfigurationManager.AppSettings["EmailTrackingServiceBaseAddress"]?.TrimEnd('/');

        /// <summary>
        /// Serializes the cache read, the backend fetch and the cache write in
        /// GetPinnedFoldersAsync across the whole process. It is not re-entrant, so code that holds
        /// it must not call GetPinnedFoldersAsync again.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards the delete-then-reload sequence. It is taken before SemaphoreSlim and never after
        /// it, so the two locks cannot wait on each other.
        /// </summary>
        private static readonly SemaphoreSlim InvalidateSemaphoreSlim = new SemaphoreSlim(1, 1);

        private PinnedFoldersController()
        {
            if (string.IsNullOrEmpty(CytefenConnectContext.Instance?.UserEmailId))
            {
                throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.UserEmailId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));
            }

            if (string.IsNullOrEmpty(CytefenConnectContext.Instance?.CustomerId))
            {
                throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.CustomerId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.CustomerId));
            }

            if (string.IsNullOrEmpty(Configuration.UserAppDataFolder))
            {
                throw new ArgumentException($"'{nameof(Configuration.UserAppDataFolder)}' cannot be null or empty.", nameof(Configuration.UserAppDataFolder));
            }

            if (string.IsNullOrEmpty(Configuration.QuickAccessPinnedFoldersCacheFileName))
            {
                throw new ArgumentException($"'{nameof(Configuration.QuickAccessPinnedFoldersCacheFileName)}' cannot be null or empty.", nameof(Configuration.QuickAccessPinnedFoldersCacheFileName));
            }
        }

        public async Task<List<global::Cytefen.Connect.ViewModel.Location>> GetPinnedFoldersAsync()
        {
            // Taken before any file access, so two callers cannot both find an empty cache and
            // both fetch and write it.
            await SemaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                var locations = GetPinnedFoldersFromCache();
                // A null result (the file holds "null") and an empty list both count as a miss. An
                // empty backend result is also saved, so a user with no pinned folders causes a
                // backend call on every request.
                if (locations == null || locations.Count <= 0)
                {
                    locations = await GetPinnedFoldersFromBackendAsync();
                    SavePinnedFoldersToCache(locations);
                }

                return locations;           
            }
            catch
            {
                throw;
            }
            finally
            {
                // Released in finally, so a failed fetch or write does not leave later callers
                // waiting.
                SemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Removing the file makes the next GetPinnedFoldersAsync call miss the cache and go to the
        /// backend.
        /// </summary>
        private void InvalidateCache()
        {
            try 
            {
                LocalFileAccessor.DeleteFileIgnoreExceptions(GetCacheFilePathWithName());
            }
            catch
            {
                throw;
            }
        }

        private List<global::Cytefen.Connect.ViewModel.Location> GetPinnedFoldersFromCache()
        {
            try
            {
                var locations = new List<global::Cytefen.Connect.ViewModel.Location>();
                var cacheFilePath = GetCacheFilePathWithName();
                // If the file does not exist, or the read helper returns null, the method returns
                // the empty list and the caller treats that as a miss.
                if (File.Exists(cacheFilePath))
                {
                    var cachedData = LocalFileAccessor.ReadTextFileOrNullOnException(cacheFilePath);
                    if (cachedData != null)
                    {
                        // Invalid JSON throws a JsonException that reaches the
                        // GetPinnedFoldersAsync caller. It is not treated as a miss.
                        locations = JsonConvert.DeserializeObject<List<global::Cytefen.Connect.ViewModel.Location>>(cachedData);
                        return locations;
                    }
                }
                return locations;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the Location JSON shape that both GetPinnedFoldersFromCache and
        /// GetPinnedFoldersFromCacheInTempClassList read back.
        /// </summary>
        private void SavePinnedFoldersToCache(List<global::Cytefen.Connect.ViewModel.Location> pinnedFolders)
        {
            try
            {
                var cacheFilePath = GetCacheFilePathWithName();
                var content = JsonConvert.SerializeObject(pinnedFolders);
                LocalFileAccessor.WriteTextFileIgnoreExceptions(cacheFilePath, content);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the cache file and then reloads through GetPinnedFoldersAsync, so the fresh
        /// backend result is saved as well as returned.
        /// </summary>
        public async Task<List<global::Cytefen.Connect.ViewModel.Location>> InvalidateGetSavePinnedFolderCacheAsync()
        {
            await InvalidateSemaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                InvalidateCache();
                return await GetPinnedFoldersAsync();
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
        /// Returns an empty list when the response is null or not successful. The HTTP client comes
        /// from the shared provider and is not disposed here.
        /// </summary>
        private async Task<List<global::Cytefen.Connect.ViewModel.Location>> GetPinnedFoldersFromBackendAsync()
        {
            var locs = new List<global::Cytefen.Connect.ViewModel.Location>();
            IEnumerable<PinnedFolderData> emailLoggingData = new List<PinnedFolderData>();
            try
            {
                var httpClient = _authHandler.GetEmailTrackingHttpClient();
                // hostUrl and userId are URL-encoded. customerId goes into the query string as
                // it is.
                var url = $"{EmailTrackingBaseUrl}/_api/emailtracking/GetPinnedFoldersAsync?hostUrl=" +
                          $"{HttpUtility.UrlEncode(CytefenConnectContext.Instance.TenantUrl)}" +
                          $"&userId={HttpUtility.UrlEncode(CytefenConnectContext.Instance.UserEmailId)}" +
                          $"&customerId={CytefenConnectContext.Instance.CustomerId}";

                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                // The X-CUSTID header carries ConnectedCompanyId, which is a different value from
                // the CustomerId sent in the query string.
                httpRequestMessage.Headers.Add("X-CUSTID", CytefenConnectContext.Instance.ConnectedCompanyId.ToString());

                var response = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                // The property pattern also rejects a null response. In that case emailLoggingData
                // stays the empty list and no locations are produced.
                if (response is {IsSuccessStatusCode: true})
                {
                    var contentAsString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    emailLoggingData = JsonConvert.DeserializeObject<IEnumerable<PinnedFolderData>>(contentAsString);

                    if (emailLoggingData.Any())
                    {
                        // Null elements in the JSON array are dropped, so the mapping loop can
                        // read item fields without null checks.
                        emailLoggingData = emailLoggingData.Where(item=> item != null).ToList();
                    }
                }


                if (emailLoggingData != null)
                {
                    foreach (var item in emailLoggingData)
                    {                     
                        try
                        {
                            // Each entry becomes a Folder-typed Location. Location2 carries the
                            // parent location, or an empty string when the service sends none.
                            var loc = new global::Cytefen.Connect.ViewModel.Location
                            {
                                DisplayName = item.FolderName,
                                Url = item.Location,
                                Type = LocationType.Folder,
                                LocationType = nameof(LocationType.Folder),
                                RowKey = item.Rowkey,
                                WebUrl = item.WebUrl,
                                Location2 = GetLocation(item),
                                Icon = item.Icon
                            };
                            locs.Add(loc);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }

            }
            catch
            {
                throw;
            }

            return locs;
        }

        /// <summary>
        /// Turns a null ParentLocation into an empty string; any other value, including an empty
        /// one, is returned as it is.
        /// </summary>
        private static string GetLocation(PinnedFolderData item)
        {
            if(item.ParentLocation != null)
            {
                return item.ParentLocation;

            }
            return string.Empty;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parent directories and does nothing when
        /// the path already exists, so it is safe to call on every path lookup.
        /// </summary>
        private void EnsureFolder(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        private string GetCacheFilePathWithName()
        {
            var folderPath = Path.Combine(Configuration.UserAppDataFolder, CytefenConnectContext.Instance.UserEmailId);
            EnsureFolder(folderPath);
            // Example: with a file name setting of "pinned_{{customerId}}.json" and CustomerId
            // "42", the path is UserAppDataFolder\UserEmailId\pinned_42.json. The folder is
            // created as a side effect of every read, write and delete.
            var fileName = Configuration.QuickAccessPinnedFoldersCacheFileName.Replace("{{customerId}}", CytefenConnectContext.Instance.CustomerId);

            return $@"{folderPath}\{fileName}";
        }

        /// <summary>
        /// Reads the same cache file as GetPinnedFoldersFromCache, but into PinnedFolderTemp and
        /// with an Error callback set. Its only caller uses just Url and RowKey.
        /// </summary>
        private List<PinnedFolderTemp> GetPinnedFoldersFromCacheInTempClassList()
        {
            try
            {
                var locations = new List<PinnedFolderTemp>();
                var cacheFilePath = GetCacheFilePathWithName();
                if (File.Exists(cacheFilePath))
                {
                    var cachedData = LocalFileAccessor.ReadTextFileOrNullOnException(cacheFilePath);
                    
                    if (cachedData != null)
                    {
                        locations = JsonConvert.DeserializeObject<List<PinnedFolderTemp>>(cachedData, new JsonSerializerSettings()
                        {
                            Error = HandleDeserializationError
                        });
                        return locations;
                    }
                }
                return locations;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the error message but leaves e.ErrorContext.Handled unset, so Json.NET still
        /// throws after this callback returns.
        /// </summary>
        private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            var currentError = e.ErrorContext.Error.Message;
        }

        /// <summary>
        /// Returns the RowKey of the first cached entry whose Url equals logLocation exactly (case
        /// and trailing slash both count). It returns an empty string when there is no cache, no
        /// match, or a match without a row key. It never calls the backend.
        /// </summary>
        private string GetPinnedFolderRowKeyAsync(string logLocation)
        {
            // get row key from cache data
            var rowKeyFromCache = GetPinnedFoldersFromCacheInTempClassList()?.FirstOrDefault(pf=> pf.Url == logLocation)?.RowKey;

            if (rowKeyFromCache != null)
            {
                return rowKeyFromCache;
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns true when the service confirms the delete, and also when no row key is cached
        /// for the URL. It returns false on a non-success response or on any exception, which is
        /// swallowed here. The cache file is left as it is, so an updated list needs
        /// InvalidateGetSavePinnedFolderCacheAsync.
        /// </summary>
        public async Task<Boolean> DeletePinnedFolderAsync(string folderAbsoluteUrl)
        {
            var blReturn = false;
            try
            {
                var rowKey = GetPinnedFolderRowKeyAsync(folderAbsoluteUrl);
                if (!string.IsNullOrEmpty(rowKey))
                {
                    var httpClient = _authHandler.GetEmailTrackingHttpClient();

                    // Only userId is URL-encoded here. hostUrl, rowKey and customerId are inserted
                    // as they are.
                    var url = $"{EmailTrackingBaseUrl}/_api/emailtracking/DeletePinnedFolderAsync?hostUrl={CytefenConnectContext.Instance.TenantUrl}" +
                              $"&userId={HttpUtility.UrlEncode(CytefenConnectContext.Instance.UserEmailId)}" +
                              $"&rowKey={rowKey}" +
                              $"&customerId={CytefenConnectContext.Instance.CustomerId}";

                    var customerId = CytefenConnectContext.Instance.ConnectedCompanyId;

                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, url);
                    httpRequestMessage.Headers.Add("X-CUSTID", customerId.ToString());


                    var response = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        blReturn = true;
                    }
                }
                else
                {
                    blReturn = true;
                }
            }
            catch (Exception)
            {
            }

            return blReturn;
        }
    }

    /// <summary>
    /// A loose mirror of the serialized Location, used only to read row keys back from the
    /// pinned-folder cache. Json.NET matches property names without regard to case and ignores JSON
    /// members that have no property here.
    /// </summary>
    internal class PinnedFolderTemp
    {
        public string DisplayName { get; set; }
        public string Initials { get; set; }
        public string LocationType { get; set; }
        public string Url { get; set; }
        public int Type { get; set; }
        public string ParentSite { get; set; }
        public string ChildLocation { get; set; }
        public string ParentLocation { get; set; }
        public bool IsSibling { get; set; }
        public string FolderIcon { get; set; }
        public string FolderIconBig { get; set; }

        public string RowKey { get; set; }
        public string ClientId { get; set; }
        public string WebUrl { get; set; }
        public string Location2 { get; set; }

        public string Icon { get; set; }
    }
}
