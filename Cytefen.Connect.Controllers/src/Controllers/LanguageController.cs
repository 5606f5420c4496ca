/*
 * Supplies the user's language setting from a local cache file, fetching it from the settings
 * service when the file gives nothing and writing it back. InvalidateGetSaveLanguageCacheAsync
 * deletes the file first, so the reload goes to the service. A service fetch also fills the shared
 * context's user e-mail and customer ID the first time they are needed, with the customer number
 * coming from the license service. Separate static semaphores serialize reads, writes and
 * invalidations.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.ViewModel.Model;
using Cytefen.Connect.LoggerHelp;
using System.Threading;

namespace Cytefen.Connect.Controllers.Controllers
{
    public class LanguageController
    {
        /// <summary>
        /// Runs when Instance is first touched. An empty configured folder or file name makes the
        /// type initializer fail, so every access to Instance then throws.
        /// </summary>
        private LanguageController()
        {
            if (string.IsNullOrEmpty(Configuration.UserAppDataFolder))
                throw new ArgumentException($"'{nameof(Configuration.UserAppDataFolder)}' cannot be null or empty.", nameof(Configuration.UserAppDataFolder));

            if (string.IsNullOrEmpty(Configuration.LanguageCacheFileName))
                throw new ArgumentException($"'{nameof(Configuration.LanguageCacheFileName)}' cannot be null or empty.", nameof(Configuration.LanguageCacheFileName));
        }

        public static LanguageController Instance { get; } = new LanguageController();

        #region Async Get/Push Language

        /// <summary>
        /// With reads serialized, a second caller waiting on an empty cache finds the file the
        /// first caller wrote. Lock order is Invalidate, then Get, then Save; keep it when adding
        /// calls.
        /// </summary>
        private static readonly SemaphoreSlim GetSemaphoreSlim = new SemaphoreSlim(1, 1);
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        public async Task<string> GetLanguageAsync()
        {
            await GetSemaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                // A missing file gives an empty string. Null or empty from the read both send the
                // request to the service.
                var language = GetLanguageFromCache();

                if (string.IsNullOrEmpty(language))
                {
                    language = await GetLanguageFromSettingsAsync();
                    SaveLanguageToCache(language);
                }

                return language;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                GetSemaphoreSlim.Release();
            }
        }

        private static readonly SemaphoreSlim SaveSemaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Blocks the thread on its own semaphore, and is itself called from GetLanguageAsync while
        /// GetSemaphoreSlim is held.
        /// </summary>
        public void SaveLanguageToCache(string language)
        {
            SaveSemaphoreSlim.Wait();
            try
            {
                LocalFileAccessor.WriteTextFileIgnoreExceptions(GetCacheFilePathWithName(), language);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                SaveSemaphoreSlim.Release();
            }
        }
        #endregion

        #region Public methods to invalidate and get and save cache
        private void InvalidateCache()
        {
            try
            {
                LocalFileAccessor.DeleteFileIgnoreExceptions(GetCacheFilePathWithName());
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static readonly SemaphoreSlim InvalidateSemaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The delete and the reload run under one hold, so two refreshes cannot interleave.
        /// </summary>
        public async Task<string> InvalidateGetSaveLanguageCacheAsync()
        {
            await InvalidateSemaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                InvalidateCache();
                return await GetLanguageAsync();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                InvalidateSemaphoreSlim.Release();
            }
        }
        #endregion

        #region Helper methods to get setting through and fromb service
        private string GetLanguageFromCache()
        {
            try
            {
                var language = string.Empty;

                var cachedFilePath = GetCacheFilePathWithName();

                if (File.Exists(cachedFilePath))
                {
                    language = LocalFileAccessor.ReadTextFileOrNullOnException(cachedFilePath);
                }

                return language;
            }
            catch (Exception)
            {
                throw;
            }
        }

        async Task<string> GetLanguageFromSettingsAsync()
        {
            try
            {
                // A context value is fetched only while null. An empty string left earlier is not
                // refetched and fails the check below.
                if (CytefenConnectContext.Instance.UserEmailId == null)
                {
                    // Get Email Id of current user from authentication
                    var currentUserData = await GetCurrentUserDetailFromAuthenticationAsync().ConfigureAwait(false);
                    CytefenConnectContext.Instance.UserEmailId = currentUserData;
                }

                if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
                    throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.UserEmailId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));

                // Check and Call License Api
                CheckUserLicenseResponse licenseResponse = null;
                if (CytefenConnectContext.Instance.CustomerId == null)
                {
                    // For example, customer number 1234 becomes 'I0001234'. Zero or less becomes
                    // empty and fails the check below.
                    licenseResponse = await LicenseController.Instance.GetLicenseAsync(false).ConfigureAwait(false);
                    // Format the ClientId to have Client Id in the form like /I1234567/
                    var formattedCustomerId = GetFormattedCustomerId(licenseResponse.CustomerId);

                    CytefenConnectContext.Instance.CustomerId = formattedCustomerId;
                }

                if (string.IsNullOrEmpty(CytefenConnectContext.Instance.CustomerId))
                    throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.CustomerId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.CustomerId));

                // The domain-derived ClientId is overwritten with the formatted customer ID before
                // the request.
                var userDetail = GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;

                var settingResponse = await SettingsController.Instance.GetSettingTagValueAsync(userDetail, false, "Language");
                // Removes double quotes, so a quoted value such as "de" becomes de.
                var tagValue = settingResponse.Replace("\"", "").ToString();
                return tagValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task<string> GetCurrentUserDetailFromAuthenticationAsync()
        {
            try
            {
                var emailAddress = await CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail();
                return emailAddress;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static UserDetail GetUserDetails(string currentUserEMail)
        {
            UserDetail userDetail = new UserDetail();
            if (!string.IsNullOrEmpty(currentUserEMail))
            {
                var tmpEmailId = currentUserEMail.Split('@');
                var clientArray = tmpEmailId[1].Split('.');
                userDetail.ClientId = clientArray[0].Trim();
                userDetail.UserId = currentUserEMail.Trim();
                userDetail.IsAdmin = true;
            }
            return userDetail;
        }

        private string GetFormattedCustomerId(int clientId)
        {
            var formattedClientId = string.Empty;

            // Pads to seven digits without truncating, so 12345678 gives 'I12345678'.
            if (clientId <= 0) return formattedClientId;

            var noOfDigits = 7;
            var numberPart = clientId.ToString().PadLeft(noOfDigits, '0');
            formattedClientId = "I" + numberPart;

            return formattedClientId;
        }
        #endregion

        #region Private Helper Methods
        private void EnsureFolder(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        // Get Cache file name and folder names
        private string GetCacheFilePathWithName()
        {
            // The folder is created on every call, and the backslash join yields a Windows-style
            // path.
            var folderName = Configuration.UserAppDataFolder;

            EnsureFolder(folderName);

            var fileName = Configuration.LanguageCacheFileName;

            return folderName + "\\" + fileName;
        }
        #endregion
    }
}
