/*
 * Supplies the signed-in user's OneDrive web address and caches it in a text file per user and
 * customer. GetOneDriveUrlAsync holds a one-slot semaphore while it reads the cache file. When the
 * file is missing or empty, it asks Microsoft Graph and writes the result back. A failed Graph
 * request produces the value "na", which is cached like a real address until
 * InvalidateGetSaveOneDriveCacheAsync deletes the file and fetches again. The constructor requires
 * the context e-mail, the customer id and two configuration values because the cache path is built
 * from them.
 */
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Microsoft.Graph;

namespace Cytefen.Connect.Controllers
{
    public class OneDriveController
    {
        /// <summary>
        /// The instance is created by a static initializer. A failed constructor check therefore
        /// surfaces as a TypeInitializationException on first use and leaves the type unusable for
        /// the rest of the process.
        /// </summary>
        public static OneDriveController Instance { get; } = new OneDriveController();

        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// This is a separate lock for invalidation. It is taken before the main lock, and no
        /// method takes the two in the reverse order.
        /// </summary>
        private static readonly SemaphoreSlim InvalidateSemaphoreSlim = new SemaphoreSlim(1, 1);
        private readonly CytefenConnectHttpClientsProvider _authHandler = CytefenConnectHttpClientsProvider.Instance;
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;


        private OneDriveController()
        {
            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
            {
                throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.UserEmailId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));
            }

            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.CustomerId))
            {
                throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.CustomerId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.CustomerId));
            }

            if (string.IsNullOrEmpty(Azure.Base.Configuration.UserAppDataFolder))
            {
                throw new ArgumentException($"'{nameof(Azure.Base.Configuration.UserAppDataFolder)}' cannot be null or empty.", nameof(Azure.Base.Configuration.UserAppDataFolder));
            }

            if (string.IsNullOrEmpty(Azure.Base.Configuration.QuickAccessMyOneDriveCacheFileName))
            {
                throw new ArgumentException($"'{nameof(Azure.Base.Configuration.QuickAccessMyOneDriveCacheFileName)}' cannot be null or empty.", nameof(Azure.Base.Configuration.QuickAccessMyOneDriveCacheFileName));
            }
        }


        /// <summary>
        /// Get oneDrive url via microsoft graph api
        /// fetch oneDrive url from https://learn.microsoft.com/en-us/graph/api/resources/drive?view=graph-rest-1.0
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetOneDriveUrlAsync()
        {
            // The semaphore makes the cache read, the Graph call and the cache write run one
            // caller at a time, so concurrent callers don't both query Graph. The second caller
            // finds the file the first one wrote.
            await SemaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                string oneDriveLink = GetOneDriveFromCache();
                // A missing file, an empty file and a null read all lead to a fresh Graph lookup.
                if (string.IsNullOrEmpty(oneDriveLink))
                {
                    oneDriveLink = await GetOneDriveUrlFromGraphAsync();

                    SaveOneDriveToCache(oneDriveLink);
                }
                return oneDriveLink;
            }
            catch
            {
                throw;
            }
            finally
            {
                SemaphoreSlim.Release();
            }
        }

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

        /// <summary>
        /// Errors from creating the Graph client propagate to the caller. Only errors from the
        /// drive request itself are swallowed.
        /// </summary>
        private async Task<string> GetOneDriveUrlFromGraphAsync()
        {
            try
            {
                GraphServiceClient graphServiceClient = _authHandler.GetGraphServiceClient();

                Drive drive = null;
                try
                {
                    drive = await graphServiceClient.Me.Drive.Request().GetAsync();
                }
                catch (Exception)
                {
                }

                string url;

                if (drive != null)
                {
                    url = drive?.WebUrl;
                }
                else
                {
                    // Marker for "no drive". MyLinksController checks for it before using the
                    // address.
                    url = "na";
                }
                return url.Trim();
            }
            catch
            {
                throw;
            }
        }

        private string GetOneDriveFromCache()
        {
            string oneDriveValue = string.Empty;
            try
            {
                string accountCacheFilePath = GetCacheFilePathWithName();
                if (File.Exists(accountCacheFilePath))
                {
                    oneDriveValue = LocalFileAccessor.ReadTextFileOrNullOnException(accountCacheFilePath);
                    return oneDriveValue;
                }
            }
            catch
            {
                throw;
            }

            return oneDriveValue;
        }

        private void SaveOneDriveToCache(string onedriveLink)
        {
            try
            {
                string accountCacheFilePath = GetCacheFilePathWithName();

                LocalFileAccessor.WriteTextFileIgnoreExceptions(accountCacheFilePath, onedriveLink);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the cache file, then reads through GetOneDriveUrlAsync. That method finds no
        /// file, goes to Graph and writes a new file.
        /// </summary>
        public async Task<string> InvalidateGetSaveOneDriveCacheAsync()
        {
            await InvalidateSemaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                InvalidateCache();
                string oneDriveLink = await GetOneDriveUrlAsync();
                return oneDriveLink;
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
        /// Ensure folder is created
        /// </summary>
        /// <param name="folderPath"></param>
        private void EnsureFolder(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        private string GetCacheFilePathWithName()
        {
            var cacheFolder1 = Path.Combine(Azure.Base.Configuration.UserAppDataFolder, CytefenConnectContext.Instance.UserEmailId);
            EnsureFolder(cacheFolder1);
            // Example: a template of "od_{{customerId}}.txt" with customer id "17" becomes
            // "od_17.txt".
            var cacheFileName = Azure.Base.Configuration.QuickAccessMyOneDriveCacheFileName.Replace("{{customerId}}",
                 CytefenConnectContext.Instance.CustomerId);
            // The folder is UserAppDataFolder\e-mail and is created on every call; CreateDirectory
            // does nothing if it already exists.
            return cacheFolder1 + @"\" + cacheFileName;
        }
    }
}
