/*
 * Persists an MSAL token cache to a single file, encrypted with Windows DPAPI for the current
 * user. EnableSerialization hooks the two notification methods into a cache, so the file is loaded
 * before each access and rewritten only after an access that changed state. CacheFilePath must be
 * set before the first access and is shared by every cache wired up here.
 */
using System.IO;
using System.Security.Cryptography;
using Microsoft.Identity.Client;

namespace Cytefen.Connect.Azure.Base
{
    public static class TokenCacheHelper
    {
        public static string CacheFilePath { get; set; }

        private static readonly object FileLock = new object();

        public static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                // When no file exists, null is passed in place of bytes.
                args.TokenCache.DeserializeMsalV3(File.Exists(CacheFilePath)
                        ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath),
                            null,
                            DataProtectionScope.CurrentUser)
                        : null);
            }
        }

        /// <summary>
        /// Skips the write when the cache reports no change.
        /// </summary>
        public static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // if the access operation resulted in a cache update
            if (args.HasStateChanged)
            {
                lock (FileLock)
                {
                    // reflect changesgs in the persistent store
                    File.WriteAllBytes(CacheFilePath,
                        ProtectedData.Protect(args.TokenCache.SerializeMsalV3(),
                            null,
                            DataProtectionScope.CurrentUser)
                    );
                }
            }
        }

        public static void EnableSerialization(ITokenCache tokenCache)
        {
            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }
    }
}
