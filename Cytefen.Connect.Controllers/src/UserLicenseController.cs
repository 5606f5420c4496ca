/*
 * Obtains and caches the current user's license record from the licensing API, and wraps the other
 * user and customer license calls. GetLicenseAsync holds a one-slot semaphore while it reads the
 * JSON cache file. It asks the backend when the cached record is missing, empty or expired, and
 * saves what comes back. InvalidateGetSaveUserLicenseCacheAsync deletes the file first to force
 * that path. Each remaining public method builds a query or a JSON body, sends it through a new
 * HttpResponseUtilities for the AdminLicensing API and deserializes the reply with Json.NET. The
 * classes at the end are the request and response shapes those calls use.
 */
using Cytefen.Connect.Context;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Connect.ViewModel.Model;
using Cytefen.Connect.Common;
using System.Threading;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Newtonsoft.Json;
using System.IO;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Common.Constants;
using System.Web;
using Cytefen.Connect.Azure.Base;

namespace Cytefen.Connect.Controllers
{
    public class LicenseController
    {
        private static readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim InvalidatesemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The instance is created by a static initializer. A failed constructor check becomes a
        /// TypeInitializationException on first use, and the type can't be used afterwards.
        /// </summary>
        public static LicenseController Instance { get; } = new LicenseController();
        private readonly LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;
        /// <summary>
        /// The cache path depends on the context e-mail and two configuration values, so all three
        /// must be present before any cache access.
        /// </summary>
        private LicenseController()
        {
            if (string.IsNullOrEmpty(CytefenConnectContext.Instance.UserEmailId))
            {
                throw new ArgumentException($"'{nameof(CytefenConnectContext.Instance.UserEmailId)}' cannot be null or empty.", nameof(CytefenConnectContext.Instance.UserEmailId));
            }

            if (string.IsNullOrEmpty(Azure.Base.Configuration.UserAppDataFolder))
            {
                throw new ArgumentException($"'{nameof(Azure.Base.Configuration.UserAppDataFolder)}' cannot be null or empty.", nameof(Azure.Base.Configuration.UserAppDataFolder));
            }

            if (string.IsNullOrEmpty(Azure.Base.Configuration.UserLicenseCacheFileName))
            {
                throw new ArgumentException($"'{nameof(Azure.Base.Configuration.UserLicenseCacheFileName)}' cannot be null or empty.", nameof(Azure.Base.Configuration.UserLicenseCacheFileName));
            }
        }

        /// <summary>
        /// With refreshFromBackEnd set to true, the cache isn't read at all. License stays null, so
        /// the backend is always asked.
        /// </summary>
        public async Task<CheckUserLicenseResponse> GetLicenseAsync(bool refreshFromBackEnd = false)
        {
            await SemaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                CheckUserLicenseResponse License = null;
                if (!refreshFromBackEnd)
                {
                    License = GetLicenseFromCache();//load from cache
                }
                // A refetch happens in three cases. There is no record; ResponseCode is 0, as in
                // the empty object GetLicenseFromCache returns when there is no file; or the code
                // is anything but 106 and EndDate is before now. Example: a cached record with
                // code 5 and yesterday's EndDate is refetched, while one with code 106 is returned
                // from the cache. DateTime.Now is converted to a DateTimeOffset with the local
                // offset for the comparison.
                if (License == null || License.ResponseCode == 0 || (License.ResponseCode != 106 && License.EndDate < DateTime.Now))
                {
                    License = await GetLicenseUncachedAsync();
                    // Whatever the backend returned is written, even null. A cached "null"
                    // deserializes back to null later and so triggers another fetch.
                    SaveLicenseToCache(License);
                }
                return License;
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

        private async Task<CheckUserLicenseResponse> GetLicenseUncachedAsync()
        {
            try
            {
                // The tenant URL is resolved once and kept in the shared context for later calls.
                if (CytefenConnectContext.Instance.TenantUrl == null)
                {
                    // ConfigureAwait(true) resumes on the captured context, unlike the
                    // ConfigureAwait(false) used on the semaphore wait.
                    string evalue = await CytefenConnectHttpClientsProvider.Instance.GetTenantUrl().ConfigureAwait(true);
                    CytefenConnectContext.Instance.TenantUrl = evalue;
                }

                // The e-mail is also used as FirstName, and the last name and phone number are
                // sent empty.
                CheckUserLicenseRequest checkUserLicenseRequest = new CheckUserLicenseRequest
                {
                    EmailId = CytefenConnectContext.Instance.UserEmailId,
                    TenantId = CytefenConnectContext.Instance.TenantUrl,
                    FirstName = CytefenConnectContext.Instance.UserEmailId,
                    LastName = "",
                    PhoneNumber = ""
                };
                return await CheckUserLicenseFromBackendAsync(checkUserLicenseRequest);
            }
            catch
            {
                throw;
            }
        }

        private CheckUserLicenseResponse GetLicenseFromCache()
        {
            // The default object has ResponseCode 0, which GetLicenseAsync treats as a record that
            // needs fetching.
            CheckUserLicenseResponse userLicense = new CheckUserLicenseResponse();
            try
            {
                string accountCacheFilePath = GetCacheFilePathWithName();
                if (File.Exists(accountCacheFilePath))
                {
                    string userLicenseString = LocalFileAccessor.ReadTextFileOrNullOnException(accountCacheFilePath);
                    // A null read falls through to the empty default instead of throwing.
                    if (userLicenseString != null)
                    {
                        // File text of "null" returns null. Malformed JSON throws from here and
                        // passes out through GetLicenseAsync, whose finally block still releases
                        // the semaphore.
                        userLicense = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(userLicenseString);
                        return userLicense;
                    }
                }
            }
            catch
            {
                throw;
            }

            return userLicense;
        }

        private void SaveLicenseToCache(CheckUserLicenseResponse userLicense)
        {
            try
            {
                string accountCacheFilePath = GetCacheFilePathWithName();
                var userLicenseString = JsonConvert.SerializeObject(userLicense);
                LocalFileAccessor.WriteTextFileIgnoreExceptions(accountCacheFilePath, userLicenseString);
            }
            catch
            {
                throw;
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
        /// Holds its own semaphore across the delete and the reload. The main semaphore is taken
        /// inside GetLicenseAsync, and no method takes the two in the other order.
        /// </summary>
        public async Task<CheckUserLicenseResponse> InvalidateGetSaveUserLicenseCacheAsync()
        {
            await InvalidatesemaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                InvalidateCache();
                // With the file gone, GetLicenseFromCache returns the empty default. Its
                // ResponseCode of 0 forces the backend call and a fresh save.
                var license = await GetLicenseAsync(false);
                return license;
            }
            catch
            {
                throw;
            }
            finally
            {
                InvalidatesemaphoreSlim.Release();
            }
        }

        private async Task<CheckUserLicenseResponse> CheckUserLicenseFromBackendAsync(CheckUserLicenseRequest checkUserLicenseRequest)
        {
            try
            {
                // Only the tenant is URL-encoded; the e-mail goes into the query as it is.
                var url = HttpUtility.UrlEncode(checkUserLicenseRequest.TenantId);
                var relativeUrl = "api/UserLicenses/CheckUserLicenseV2?userEmail=" + checkUserLicenseRequest.EmailId + "&tenantId=" + url;
                var responseStringAsString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId).GetResponseAsStringAsync(); ;
                // GetResponseAsStringAsync returns an empty string on failure, and Json.NET turns
                // empty input into null. A failed request therefore yields a null license here
                // rather than an exception.
                CheckUserLicenseResponse checkUserLicenseResponse = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(responseStringAsString);

                return checkUserLicenseResponse;
            }
            catch
            {
                throw;
            }
        }

        public async Task<bool> AcceptTermsAsync(AcceptTermsRequest acceptTermsRequest)
        {
            var relativeUrl = "api/UserLicenses/AcceptTerms";
            var bodyContent = JsonConvert.SerializeObject(acceptTermsRequest);

            var response = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .PostResponseAsync(bodyContent);
            // The status code isn't checked. The body is read whatever it contains and must parse
            // as a JSON boolean.
            var responseString = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<bool>(responseString);

            return result;
        }

        /// <summary>
        /// Method to update the user license. Will update the customer and return the license
        /// </summary>
        /// <param name="updateUserLicenseRequest"></param>
        /// <returns></returns>
        public async Task<CheckUserLicenseResponse> UpdateUserLicenseAsync(UpdateUserLicenseRequest updateUserLicenseRequest)
        {
            var relativeUrl = "api/UserLicenses/UpdateUserLicense";
            var bodyContent = JsonConvert.SerializeObject(updateUserLicenseRequest);

            var response = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .PostResponseAsync(bodyContent);
            // As with AcceptTermsAsync, the reply is deserialized without a status check, so the
            // result is whatever record the service sent back.
            var responseString = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(responseString);

            return result;
        }

        public async Task<CheckUserLicenseResponse> AvailableCompaniesToJoinAsync(string userEmail, string tenantId, int userId, int existingCustomerId)
        {
            // The tenant id is URL-encoded before it goes into the query. The e-mail and the
            // numeric ids are inserted as they are.
            tenantId = HttpUtility.UrlEncode(tenantId);
            var relativeUrl = "api/UserLicenses/AvailableCompaniesToJoin?" +
                $"userEmail={userEmail}&tenantId={tenantId}&userId={userId}&existingCustomerId={existingCustomerId}";
            var responseString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .GetResponseAsStringAsync();
            var result = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(responseString);

            return result;
        }

        public async Task<CheckUserLicenseResponse> AvailableCompaniesToSwitchAsync(string userEmail, string tenantId, int userId, int existingCustomerId)
        {
            // Uses the same encoding rule and reply shape as AvailableCompaniesToJoinAsync, but
            // calls the switch endpoint.
            tenantId = HttpUtility.UrlEncode(tenantId);
            var relativeUrl = "api/UserLicenses/AvailableCompaniesToSwitch?" +
                $"userEmail={userEmail}&tenantId={tenantId}&userId={userId}&existingCustomerId={existingCustomerId}";
            var responseString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .GetResponseAsStringAsync();
            var result = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(responseString);

            return result;
        }

        public async Task<CheckUserLicenseResponse> AllAvailableCompaniesToSwitchAsync(string userEmail, string tenantId, int userId)
        {
            // Like AvailableCompaniesToSwitchAsync, but without existingCustomerId in the query.
            tenantId = HttpUtility.UrlEncode(tenantId);
            var relativeUrl = "api/UserLicenses/AllAvailableCompaniesToSwitch?" + $"userEmail={userEmail}&tenantId={tenantId}&userId={userId}";
            var responseString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .GetResponseAsStringAsync();
            var result = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(responseString);

            return result;
        }

        /// <summary>
        /// Associate this user to a existing company
        /// </summary>
        /// <param name="userEmail"></param>
        /// <param name="tenantId"></param>
        /// <param name="customerId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<CheckUserLicenseResponse> JoinCompanyAsync(string userEmail, string tenantId, int customerId, int userId)
        {
            tenantId = HttpUtility.UrlEncode(tenantId);
            var relativeUrl = "api/UserLicenses/JoinCompany?" +
                $"userEmail={userEmail}&tenantId={tenantId}&customerId={customerId}&userId={userId}";
            // Here the customer id sent with the request is the target company's, not the
            // context's ConnectedCompanyId that the other calls in this class use.
            var responseString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, customerId)
                .GetResponseAsStringAsync();
            var result = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(responseString);

            return result;
        }

        /// <summary>
        /// Update the default company for the user who is already associated with a company
        /// </summary>
        /// <param name="userEmail"></param>
        /// <param name="tenantId"></param>
        /// <param name="customerId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<CheckUserLicenseResponse> UpdateDefaultCompanyAsync(string userEmail, string tenantId, int customerId, int userId)
        {
            tenantId = HttpUtility.UrlEncode(tenantId);
            var relativeUrl = "api/UserLicenses/UpdateDefaultCompany?" +
                $"userEmail={userEmail}&tenantId={tenantId}&customerId={customerId}&userId={userId}";
            // The target customerId is passed to HttpResponseUtilities here too, instead of
            // ConnectedCompanyId.
            var responseString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, customerId)
                .GetResponseAsStringAsync();
            var result = JsonConvert.DeserializeObject<CheckUserLicenseResponse>(responseString);

            return result;
        }

        /// <summary>
        /// Check whether customer has case module
        /// </summary>
        public async Task<bool> IsCustomerHasCaseModuleAsync(int customerId)
        {
            try
            {
                var relativeUrl = $"api/CustomerLicense/CustomerHasCaseModule/{customerId}";
                var responseString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                   .GetResponseAsStringAsync();
                // Convert.ToBoolean accepts "true" or "false" in any letter case. The empty string
                // returned for a failed request throws a FormatException.
                return Convert.ToBoolean(responseString);
            }
            catch
            {
                throw;
            }
        }
        public async Task<bool> CreateCytefenModuleAsync(CytefenModuleModel cytefenModuleModel)
        {
            var relativeUrl = "api/CustomerLicense/CreateCytefenModule";
            var bodyContent = JsonConvert.SerializeObject(cytefenModuleModel);
            var responseMessage = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                .PostResponseAsync(bodyContent);
            var responseString = await responseMessage.Content.ReadAsStringAsync();
            // Returns true whenever the POST completes. Neither the status code nor the body that
            // was read affects the result.
            return true;
        }

        /// <summary>
        /// Get the expiry information of the customer license
        /// </summary>
        public async Task<ExpiryInfo> GetCustomerLicenseExpiriondaysAsync(int customerId, int userId)
        {
            try
            {
                var relativeUrl = $"api/CustomerLicense/GetCustomerLicenseExpiriondays/{customerId}/{userId}";
                var responseString = await new HttpResponseUtilities(CytefenCommonConstants.ApiName.AdminLicensing, relativeUrl, CytefenConnectContext.Instance.ConnectedCompanyId)
                   .GetResponseAsStringAsync();
                // An empty reply from a failed request deserializes to null, which is returned as
                // is.
                return JsonConvert.DeserializeObject<ExpiryInfo>(responseString);
            }
            catch
            {
                throw;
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
            // The file sits in UserAppDataFolder\e-mail, so each e-mail address has its own
            // license cache.
            return cacheFolder1 + @"\" + Azure.Base.Configuration.UserLicenseCacheFileName;
        }
    }

    public class ExpiryInfo
    {
        public DateTimeOffset EndDate { get; set; }
        public string LicenceType { get; set; }
        public int Days { get; set; }
    }

    /// <summary>
    /// SaveLicenseToCache writes this record to the cache as JSON, and GetLicenseFromCache reads it
    /// back. ResponseCode and EndDate drive the refetch decision in GetLicenseAsync, and a new
    /// instance has a ResponseCode of 0.
    /// </summary>
    public class CheckUserLicenseResponse
    {
        public bool IsValid { get; set; }
        public string Reason { get; set; }
        public int ResponseCode { get; set; }
        public bool IsAdmin { get; set; }
        public int CustomerId { get; set; }
        public bool IsTermAccepted { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Left null unless the reply supplies it.
        /// </summary>
        public List<UserCompany> UserCompanies { get; set; }
        public string CompanyName { get; set; }
        public DateTimeOffset EndDate { get; set; }
    }

    public class UserCompany
    {
        public int CustomerId { get; set; }
        public string Name { get; set; }
    }

    public class UpdateUserLicenseRequest
    {
        public string UserEmail { get; set; }
        public string TenantId { get; set; }
        public int CustomerId { get; set; }

    }
    public class CytefenModuleModel
    {
        public string InstallationLanguage { get; set; }
        public string CytefenModule { get; set; }
        public string Name { get; set; }
        public string CollectionName { get; set; }
        public string TenantUrl { get; set; }
        public int CustomerId { get; set; }
        public string Name2 { get; set; }
        public string CytefenModuleId { get; set; }

    }
}
