/*
 * Reads, caches and saves application settings and queries version information through a backend
 * web API. Settings arrive as JSON Setting objects whose SettingXml holds a Settings document.
 * Admin and user copies are cached as JSON files in a per-email folder under the app data folder.
 * The two Get methods read that file and call the backend only when it holds no XML, each under
 * its own semaphore. The Invalidate methods delete the file first and then call them, so a fresh
 * copy is fetched and stored. Single values are read by parsing one tag from that XML.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.ViewModel.Enums;
using Cytefen.Connect.ViewModel.Model;
using Microsoft.Toolkit.Diagnostics;
using Newtonsoft.Json;

namespace Cytefen.Connect.Controllers
{
    /// <summary>
    /// Singleton that controls the read write setting of application and handles further requests to web service.
    /// </summary>
    public class SettingsController
    {
        /// <summary>
        /// Created by the static initializer, so the constructor checks run once. If one throws,
        /// the type fails to initialize and every later use of SettingsController throws
        /// TypeInitializationException.
        /// </summary>
        public static SettingsController Instance { get; } = new();

        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;

        /// <summary>
        /// The checked values feed the cache path: UserEmailId names the folder, and CustomerId and
        /// SettingsCacheFileName form the file name, so none may be empty.
        /// </summary>
        private SettingsController()
        {
            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
            {
                throw new ArgumentException("'UserEmailId' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));
            }

            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.CustomerId))
            {
                throw new ArgumentException("'CustomerId' cannot be null or empty.", nameof(CytefenConnectContext.Instance.CustomerId));
            }

            if (string.IsNullOrEmpty(Configuration.UserAppDataFolder))
            {
                throw new ArgumentException("'UserAppDataFolder' cannot be null or empty.", nameof(Configuration.UserAppDataFolder));
            }

            if (string.IsNullOrEmpty(Configuration.SettingsCacheFileName))
            {
                throw new ArgumentException("'SettingsCacheFileName' cannot be null or empty.", nameof(Configuration.SettingsCacheFileName));
            }
        }

        // All operations against cache file must use SemaphoreSlim
        private static readonly SemaphoreSlim AdminSemaphoreSlim = new(initialCount: 1, maxCount: 1);
        /// <summary>
        /// The Invalidate methods take these and then call the Get methods, which take
        /// AdminSemaphoreSlim or UserSemaphoreSlim. SemaphoreSlim is not reentrant, so sharing one
        /// semaphore between both levels would deadlock.
        /// </summary>
        private static readonly SemaphoreSlim InvalidateAdminSemaphoreSlim = new(initialCount: 1, maxCount: 1);
        private static readonly SemaphoreSlim UserSemaphoreSlim = new(initialCount: 1, maxCount: 1);
        private static readonly SemaphoreSlim InvalidateUserSemaphoreSlim = new(initialCount: 1, maxCount: 1);
        /// <summary>
        /// Serializes the posts made by SaveSettingValueAsync; it does not guard the cache files.
        /// </summary>
        private static readonly SemaphoreSlim SaveSettingsSemaphoreSlim = new(initialCount: 1, maxCount: 1);

        /// <summary>
        /// The cache file name comes from the context CustomerId, while customerId here only goes
        /// into the backend request. The backend is asked with the context user email and isAdmin
        /// true.
        /// </summary>
        public async Task<Setting> GetAdminSettingsAsync(string customerId)
        {
            await AdminSemaphoreSlim.WaitAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                var adminSettingsFromCache = GetSettingsFromCache(type: "admin");
                // GetSettingsFromCache returns an empty Setting when no file exists and null when
                // the file holds JSON null. Both cases, like an empty SettingXml, lead to a
                // backend fetch.
                if (string.IsNullOrEmpty(adminSettingsFromCache?.SettingXml))
                {
                    adminSettingsFromCache = await GetSettingsFromBackendAsync(
                            userEmail: CytefenConnectContext.Instance.UserEmailId,
                            customerId: customerId,
                            isAdmin: true);
                    // The backend result is stored even when its SettingXml is empty, so such a
                    // result is fetched again on the next call.
                    SaveToCache(setting: adminSettingsFromCache, type: "admin");
                }

                return adminSettingsFromCache;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Released in finally, so a failing read or fetch still lets the next caller in.
                AdminSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// userId is sent to the backend as the user email, but the cache path uses the context
        /// email and customer id. Calls with other ids therefore share the same file.
        /// </summary>
        public async Task<Setting> GetUserSettingsAsync(string customerId, string userId)
        {
            await UserSemaphoreSlim.WaitAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                var userSettingsFromCache = GetSettingsFromCache(type: "user");
                if (string.IsNullOrEmpty(userSettingsFromCache?.SettingXml))
                {
                    userSettingsFromCache = await GetSettingsFromBackendAsync(
                            userEmail: userId,
                            customerId: customerId,
                            isAdmin: false);
                    SaveToCache(setting: userSettingsFromCache, type: "user");
                }

                return userSettingsFromCache;
            }
            catch
            {
                throw;
            }
            finally
            {
                UserSemaphoreSlim.Release();
            }
        }

        private void InvalidateAdminCache(string customerId)
        {
            try
            {
                // Only the file at the admin cache path is removed; the next GetAdminSettingsAsync
                // then finds no file and refetches.
                UtilityFunctions.LocalFileAccessor.DeleteFileIgnoreExceptions(path: GetCacheFilePathWithName(type: "admin"));
            }
            catch
            {
                throw;
            }
        }

        private void InvalidateUserCache(string customerId, string userId)
        {
            try
            {
                // Removes the user cache file so the following GetUserSettingsAsync call has to go
                // to the backend.
                UtilityFunctions.LocalFileAccessor.DeleteFileIgnoreExceptions(path: GetCacheFilePathWithName(type: "user"));
            }
            catch
            {
                throw;
            }
        }

        public async Task<Setting> InvalidateGetSaveUserSettingsCacheAsync(string customerId, string userId)
        {
            await InvalidateUserSemaphoreSlim.WaitAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // Deleting before the get is what forces the refetch. The get then takes
                // UserSemaphoreSlim inside this method's semaphore, always in that order.
                InvalidateUserCache(customerId: customerId, userId: userId);
                var userSettingsFromCache = await GetUserSettingsAsync(
                        customerId: customerId,
                        userId: userId);

                // A null here comes from a backend response that deserializes to null, and is
                // reported as an ArgumentNullException named userSettings.
                if (userSettingsFromCache == null)
                {
                    throw new ArgumentNullException(paramName: "userSettings");
                }

                return userSettingsFromCache;
            }
            catch
            {
                throw;
            }
            finally
            {
                InvalidateUserSemaphoreSlim.Release();
            }
        }

        public async Task<Setting> InvalidateGetSaveAdminSettingsCacheAsync(string customerId)
        {
            await InvalidateAdminSemaphoreSlim.WaitAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                InvalidateAdminCache(customerId: customerId);

                var adminSettingsFromCache = await GetAdminSettingsAsync(
                        customerId: customerId);

                if (adminSettingsFromCache == null)
                {
                    throw new ArgumentNullException(paramName: "adminSettings");
                }

                return adminSettingsFromCache;
            }
            catch
            {
                throw;
            }
            finally
            {
                InvalidateAdminSemaphoreSlim.Release();
            }
        }

        private async Task<Setting> GetSettingsFromBackendAsync(string userEmail, string customerId, bool isAdmin)
        {
            try
            {
                // Parts are joined without URL escaping, and bool.ToString gives True or False.
                // For user u, customer c and isAdmin true, the path is
                // api/settings/GetSettingV2/u/c/True.
                var cacheApiPath = "api/settings/GetSettingV2/" + userEmail + "/" + customerId + "/" + isAdmin.ToString();
                var httpResponseUtilities = new HttpResponseUtilities(CytefenCommonConstants.ApiName.Api, cacheApiPath, CytefenConnectContext.Instance.ConnectedCompanyId);
                var response = await httpResponseUtilities.GetResponseAsStringAsync();
                return JsonConvert.DeserializeObject<Setting>(value: response);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Posts one tag and value together with the caller's existing XML. The local cache is not
        /// touched, so later Get calls keep returning the cached copy until an Invalidate method
        /// refetches it.
        /// </summary>
        public async Task SaveSettingValueAsync(UserDetail userDetail, bool isAdmin, string key, string value, SourceControlType controlType, string existingXml)
        {
            await SaveSettingsSemaphoreSlim.WaitAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                var settingTag = new SettingTag
                {
                    ClientId = userDetail.ClientId,
                    UserId = userDetail.UserId,
                    IsAdmin = isAdmin,
                    Tag = key,
                    Value = value,
                    SourceControlType = controlType,
                    SettingXml = existingXml
                };
                var serializeObject = JsonConvert.SerializeObject(value: settingTag);
                var httpResponseUtilities = new HttpResponseUtilities(CytefenCommonConstants.ApiName.Api, "api/settings/SaveSettingTagValueV2", CytefenConnectContext.Instance.ConnectedCompanyId);
                await httpResponseUtilities.PostResponseAsync(serializeObject, null);
            }
            catch
            {
                throw;
            }
            finally
            {
                SaveSettingsSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Find value for a user setting for a specific setting XML node
        /// </summary>
        /// <param name="settingKey"> The key, or name of the settings xml node </param>
        /// <typeparam name="T"> The return type of the setting </typeparam>
        /// <returns> The found setting, in the right return type. If nothing is found returns default(T) </returns>
        public async Task<T> GetUserSettingAsync<T>(string settingKey) where T : IConvertible
        {
            // Null, empty or whitespace keys throw here, before any cache or network access.
            Guard.IsNotNullOrWhiteSpace(input: settingKey, parameterName: nameof(settingKey));

            // GetUserDetails reads the email from the context, not from its argument. Its
            // domain-based ClientId is then replaced by the context CustomerId.
            var userDetail = GetUserDetails(currentUserEMail: CytefenConnectContext.Instance.UserEmailId);
            userDetail.ClientId = CytefenConnectContext.Instance.CustomerId;

            var settingValue = await GetSettingTagValueAsync(
                    userDetail: userDetail,
                    isAdmin: false,
                    tagName: settingKey)
                .ConfigureAwait(continueOnCapturedContext: false);

            // A missing tag, missing settings or a blank value all give default(T): 0 for numbers,
            // false for bool, null for string.
            if (string.IsNullOrWhiteSpace(value: settingValue))
            {
                return default;
            }

            // Convert.ChangeType uses the current culture. For example, "true" becomes true for
            // bool, while "abc" for int throws FormatException.
            return (T)Convert.ChangeType(value: settingValue, conversionType: typeof(T));
        }

        /// <summary>
        /// Picks the admin or user settings through the cached Get methods, then returns the tag
        /// value. The result is null when there are no settings or no such tag.
        /// </summary>
        public async Task<string> GetSettingTagValueAsync(UserDetail userDetail, bool isAdmin, string tagName)
        {
            try
            {
                Setting settingResult;
                if (isAdmin)
                {
                    settingResult = await GetAdminSettingsAsync(
                            customerId: userDetail.ClientId);
                }
                else
                {
                    settingResult = await GetUserSettingsAsync(
                            customerId: userDetail.ClientId,
                            userId: userDetail.UserId);
                }

                return ReadSettingTagValueFromSettingsXmlString(
                    settingString: settingResult?.SettingXml,
                    tagName: tagName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same lookup as the UserDetail overload, with the user and client ids passed directly.
        /// </summary>
        public async Task<string> GetSettingTagValueAsync(string userId, string clientId, bool isAdmin, string tagName, int customerId)
        {
            try
            {
                Setting settingResult;
                if (isAdmin)
                {
                    settingResult = await GetAdminSettingsAsync(
                            customerId: clientId);
                }
                else
                {
                    settingResult = await GetUserSettingsAsync(
                            customerId: clientId,
                            userId: userId);
                }

                return ReadSettingTagValueFromSettingsXmlString(
                    settingString: settingResult?.SettingXml,
                    tagName: tagName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the tag under the &lt;Settings&gt; root. A Value attribute wins over a child
        /// &lt;Value&gt; element. For example, &lt;Settings&gt;&lt;Theme
        /// Value="Dark"/&gt;&lt;/Settings&gt; gives "Dark". If the tag, root or value is missing,
        /// the result is null, as it is when no settings are stored (null or empty XML). Malformed
        /// XML throws from XDocument.Parse.
        /// </summary>
        private string ReadSettingTagValueFromSettingsXmlString(string settingString, string tagName)
        {
            try
            {
                string readValue = null;
                if (string.IsNullOrWhiteSpace(settingString))
                {
                    return null;
                }

                var settingsElement = XDocument.Parse(settingString)
                    .Element(name: "Settings");
                var tagElement = settingsElement?.Element(name: tagName);
                if (tagElement != null)
                {
                    if (tagElement.Attribute(name: "Value") != null)
                    {
                        readValue = tagElement.Attribute(name: "Value")?.Value;
                    }
                    else
                    {
                        // FirstNode.ToString() returns markup for an element child and the escaped
                        // text for a text child, so "a&amp;b" stays escaped.
                        readValue = tagElement.Element(name: "Value")?.FirstNode?.ToString();
                    }
                }

                return readValue;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// For user u, client c, isAdmin false and local version 1.2, the path is
        /// api/Settings/CheckVersionAndDownload/u/c/False/1.2. The result is not cached.
        /// </summary>
        public async Task<CheckVersionAndDownloadResponse> CheckVersionAndDownloadAsync(UserDetail userDetail, bool isAdmin, string localVersion)
        {
            try
            {
                var cacheApiPath = "api/Settings/CheckVersionAndDownload/" + userDetail.UserId + "/" + userDetail.ClientId + "/" + isAdmin.ToString() + "/" + localVersion;
                var httpResponseUtilities = new HttpResponseUtilities(CytefenCommonConstants.ApiName.Api, cacheApiPath, CytefenConnectContext.Instance.ConnectedCompanyId);
                var response = await httpResponseUtilities.GetResponseAsStringAsync();
                return JsonConvert.DeserializeObject<CheckVersionAndDownloadResponse>(value: response);
            }
            catch
            {
                throw;
            }
        }

        public async Task<GetVersionNoAvailableOnTheCloudResponse> GetLatestVersionNoAvailableOnTheCloudAsync(UserDetail userDetail)
        {
            try
            {
                // The user and client ids are joined into the path unescaped, for example
                // api/Settings/GetVersionNoAvailableOnTheCloud/u/c.
                var cacheApiPath = "api/Settings/GetVersionNoAvailableOnTheCloud/" + userDetail.UserId + "/" + userDetail.ClientId;
                var httpResponseUtilities = new HttpResponseUtilities(CytefenCommonConstants.ApiName.Api, cacheApiPath, CytefenConnectContext.Instance.ConnectedCompanyId);
                var response = await httpResponseUtilities.GetResponseAsStringAsync();
                if (response != null)
                {
                    // Replaces each JSON number -1 with 0; strings and longer numbers such as -12
                    // are matched whole and kept as they are.
                    response = Regex.Replace(response, @"""(?:[^""\\]|\\.)*""|-1(?![\d.eE])", match => match.Value == "-1" ? "0" : match.Value);
                }

                return JsonConvert.DeserializeObject<GetVersionNoAvailableOnTheCloudResponse>(value: response);
            }
            catch
            {
                throw;
            }
        }

        public async Task<VersionDownloadResponse> DownloadLatestVersionAsync()
        {
            try
            {
                // This request carries no user or client ids in its path; only the connected
                // company id is passed to HttpResponseUtilities.
                var cacheApiPath = "api/Settings/DownloadLatestVersion";
                var httpResponseUtilities = new HttpResponseUtilities(CytefenCommonConstants.ApiName.Api, cacheApiPath, CytefenConnectContext.Instance.ConnectedCompanyId);
                var response = await httpResponseUtilities.GetResponseAsStringAsync();
                return JsonConvert.DeserializeObject<VersionDownloadResponse>(value: response);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty Setting when the file is missing or its read yields null, and otherwise
        /// the deserialized file content. Malformed JSON throws out to the caller, whose finally
        /// still releases its semaphore.
        /// </summary>
        private Setting GetSettingsFromCache(string type)
        {
            var result = new Setting();
            try
            {
                var filePath = GetCacheFilePathWithName(type: type);
                if (File.Exists(path: filePath))
                {
                    var settingsResult = UtilityFunctions.LocalFileAccessor.ReadTextFileOrNullOnException(path: filePath);
                    if (settingsResult != null)
                    {
                        result = JsonConvert.DeserializeObject<Setting>(value: settingsResult);
                        return result;
                    }
                }
            }
            catch
            {
                throw;
            }

            return result;
        }

        private void SaveToCache(Setting setting, string type)
        {
            try
            {
                var filePath = GetCacheFilePathWithName(type: type);
                // The whole Setting object is written as JSON and replaces the file, so a later
                // read deserializes what the backend returned.
                var serializeObject = JsonConvert.SerializeObject(value: setting);
                UtilityFunctions.LocalFileAccessor.WriteTextFileIgnoreExceptions(
                    path: filePath,
                    content: serializeObject);
            }
            catch
            {
                throw;
            }
        }

        private void EnsureFolder(string folderPath)
        {
            Directory.CreateDirectory(path: folderPath);
        }

        /// <summary>
        /// Builds UserAppDataFolder, then the email folder, then the file name, and creates the
        /// folder on each call. For example, a template settings_{{customerId}}_{{type}}.json with
        /// customer acme and type user gives settings_acme_user.json.
        /// </summary>
        private string GetCacheFilePathWithName(string type)
        {
            var settingsLocationFolderPath = Path.Combine(path1: Configuration.UserAppDataFolder, path2: CytefenConnectContext.Instance.UserEmailId);
            EnsureFolder(folderPath: settingsLocationFolderPath);

            var fileName = Configuration.SettingsCacheFileName
                .Replace(oldValue: "{{customerId}}", newValue: CytefenConnectContext.Instance.CustomerId)
                .Replace(oldValue: "{{type}}", newValue: type);

            // The separator is a literal backslash, so the path has Windows form.
            var fullFilePath = settingsLocationFolderPath + "\\" + fileName;
            return fullFilePath;
        }

        /// <summary>
        /// To get the current logged in user details like usermail, userID,clientid
        /// </summary>
        public static UserDetail GetUserDetails(string currentUserEMail)
        {
            // The parameter is overwritten, so the context email is always the one that is split.
            currentUserEMail = CytefenConnectContext.Instance.UserEmailId;

            var userDetail = new UserDetail();
            if (!string.IsNullOrEmpty(value: currentUserEMail))
            {
                // ClientId is the first label of the mail domain: for a domain abc.def it is abc.
                // An email with no '@' makes strUserEmail[1] throw IndexOutOfRangeException.
                var strUserEmail = currentUserEMail.Split(separator: '@');
                var splitEmail = strUserEmail[1].Split(separator: '.');
                userDetail.ClientId = splitEmail[0].Trim();
                userDetail.UserId = currentUserEMail.Trim();
                // IsAdmin is set true for every non-empty email; an empty email returns a
                // UserDetail with default values.
                userDetail.IsAdmin = true;
            }

            return userDetail;
        }
    }
}
