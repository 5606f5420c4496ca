/*
 * Sends location changes and pinned-folder saves to an email tracking web service over HTTP. Each
 * request URL is built from the configured base address, a tenant URL and the customer id in the
 * shared connection context, and each request carries an X-CUSTID header with the connected
 * company id. The delete and update calls send their request, log any exception instead of
 * throwing it, and return true whatever happens. The pin call may first look up a document icon
 * through the SharePoint data source provider, then posts the folder as JSON and returns the
 * deserialized reply, or null when the call fails. The logger, the HTTP client provider and the
 * provider task are static and shared by every call.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.ServiceModel.Emails;
using Newtonsoft.Json;

namespace Cytefen.Connect.Controllers.Utility
{
    /// <summary>
    /// Stateless helper: every call reads the context singleton at call time, so customer and
    /// company ids reflect whichever connection is current when the method runs.
    /// </summary>
    public class EmailTrackingApiHelper
    {
        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;
        /// <summary>
        /// The task starts when the class is first used and is awaited only where a provider is
        /// needed; awaiting it again returns the same provider without starting another.
        /// </summary>
        private static readonly Task<DataSourceProvider> DataSourceProviderTask = GlobalDataSourceProvider.SharePointProviderObject();
        private static readonly CytefenConnectHttpClientsProvider AuthHandler =
            CytefenConnectHttpClientsProvider.Instance;

        /// <summary>
        /// Trailing slashes are trimmed so appending paths that begin with "/_api" does not produce
        /// a double slash. The value is null when the app setting is absent.
        /// </summary>
        private static string? EmailTrackingBaseUrl => ConfigurationManager.AppSettings["EmailTrackingServiceBaseAddress"]?.TrimEnd('/');

        /// <summary>
        /// This method send request to invotrack to delete the location path from database
        /// </summary>
        /// <param name="fileorFolderLocationPath">Full file or folder path</param>
        /// <param name="tenantUrl">tenant url</param>
        /// <param name="httpEmailClient">client proxy to email tracking application to make API call</param>
        /// <returns>Delte Location status</returns>
        public static async Task<object> DeleteLocationAsync(string? fileorFolderLocationPath, string? tenantUrl, HttpClient httpEmailClient)
        {
            // Every failure, including a missing base address or a send error, ends in the catch
            // below, so this method never throws to its caller.
            try
            {
                Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());

                // adding tenantUrl to fileorFolderLocationPath so Invotrack receives full file path as API call receive URL decoded value
                fileorFolderLocationPath = tenantUrl + fileorFolderLocationPath;

                // Only the source location is URL-encoded; tenantUrl and the customer id are
                // inserted as they are. HttpUtility encodes a space as "+" and a slash as "%2f",
                // so "Shared Documents/a b.docx" becomes "Shared+Documents%2fa+b.docx".
                var requestUrl = EmailTrackingBaseUrl!.TrimEnd('/') + "/_api/emailtracking/DeleteLocationAsync?hostUrl=" + tenantUrl + "&sourceLocation=" + System.Web.HttpUtility.UrlEncode(fileorFolderLocationPath) + "&customerId=" + CytefenConnectContext.Instance.CustomerId;

                Logger.LogVerbose("[DeleteLocationAsync] Url created is {Url}", requestUrl);

                var requestMessage = new HttpRequestMessage(HttpMethod.Delete, requestUrl);
                // The query string carries the customer id, while this header carries the
                // connected company id; both values come from the same context singleton.
                requestMessage.Headers.Add("X-CUSTID", CytefenConnectContext.Instance.ConnectedCompanyId.ToString());

                // Falls back to the shared email tracking client when the caller passes null.
                httpEmailClient ??= AuthHandler.GetEmailTrackingHttpClient();

                // The response is not read, so a non-success status code is neither logged nor
                // reported.
                await httpEmailClient.SendAsync(requestMessage);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Something went wrong in {File}", Logger.GetCallingMemberDetailsWithFilePath());
            }

            Logger.LogInformation("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());

            // Always true, whether the request succeeded, failed or threw, so the result cannot be
            // used to detect failure.
            return true;
        }
        /// <summary>
        ///  update sharepoint path in email tracking db CytefenTrack
        /// </summary>
        /// <param name="sourceLocation">current name of SharePoint folder without Origin url</param>
        /// <param name="destinationLocation">new name of Sharepoint folder without Origin url</param>
        /// <param name="objLocation">object of Location</param>
        /// <returns>true</returns>
        public static async Task<object> UpdateLocationAsync(string tenantUrl, string sourceLocation, string destinationLocation, LocationObject objLocation)
        {
            try
            {
                Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());

                // An empty or null tenant URL is resolved through the utility lookup before the
                // URL is built.
                if (string.IsNullOrEmpty(tenantUrl)) tenantUrl = await UtilityFunctions.GetTenantUrl();

                var emailTrackingHttpClient = AuthHandler.GetEmailTrackingHttpClient();

                // Both the source and destination paths are URL-encoded, unlike hostUrl, so each
                // can contain reserved characters such as "&".
                var requestUrl =
                    EmailTrackingBaseUrl +
                    "/_api/emailtracking/UpdateLocationAsync?hostUrl=" + tenantUrl +
                    "&sourceLocation=" + System.Web.HttpUtility.UrlEncode(sourceLocation) +
                    "&destinationLocation=" + System.Web.HttpUtility.UrlEncode(destinationLocation) +
                    "&customerId=" + CytefenConnectContext.Instance.CustomerId;

                // The location object is serialized to JSON and sent as the body of the PUT
                // request.
                var httpContent = CreateByteArrayContent(objLocation);

                Logger.LogVerbose("[UpdateLocationAsync] Url created is {Url}", requestUrl);

                Logger.LogVerbose("[UpdateLocationAsync] location object {@Location}", objLocation);

                var requestMessage = new HttpRequestMessage(HttpMethod.Put, requestUrl);
                requestMessage.Headers.Add("X-CUSTID", CytefenConnectContext.Instance.ConnectedCompanyId.ToString());
                requestMessage.Content = httpContent;

                await emailTrackingHttpClient.SendAsync(requestMessage);
            }
            catch (Exception e)
            {
                Logger.LogError(
                    e.ToString(),
                    "Something went wrong in {Method}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            Logger.LogInformation("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());

            // Like the delete call, this returns true regardless of the outcome.
            return true;
        }

        /// <summary>
        ///  save pinned folder details in db in email tracking CytefenTrack
        /// </summary>
        /// <param name="pinnedFolder">object of Pinned Folder</param>
        /// <returns>saved pinned folder response if saved otherwise null</returns>
        public static async Task<PinnedRootObject> SavePinnedFolderAsync(PinnedFolderData pinnedFolder, string tenantUrl)
        {
            try
            {
                Logger.LogInformation("Entered in {Method}", Logger.GetCallingMemberDetailsWithFilePath());

                // When the Icon value is blank, we need to assign the corresponding icon of the location
                if (string.IsNullOrEmpty(pinnedFolder.Icon))
                {
                    // Decides whether the location names a file. When the last '.' comes after the
                    // last '/', the final segment has an extension: "Docs/report.pdf" gets an icon
                    // lookup, while "Docs/v1.2/Folder" or a path with no '.' (index -1) is given
                    // the folder icon.
                    if (pinnedFolder.Location.LastIndexOf('.') > pinnedFolder.Location.LastIndexOf('/'))
                    {
                        // The inner try keeps a failed icon lookup from stopping the save; the
                        // icon then stays empty and the folder is still posted.
                        try
                        {
                            Logger.LogVerbose("Getting Icon for location");
                            var dataSourceProvider = await DataSourceProviderTask;

                            var spLoc = new SharePointLocationInformation(pinnedFolder.Location);
                            // Loads the container location's field values and takes the first
                            // field whose type is "DocIcon".
                            var docIcon = (await
                                    dataSourceProvider.GetDataSourceByLocationInformation(spLoc)
                                        .GetContainerLocation(spLoc)).FieldValues.Values
                                .FirstOrDefault(f => f.Field.TypeAsString == "DocIcon");

                            // Uses the field's display value only when it is a string, otherwise
                            // "sp_folder". When no DocIcon field exists, the icon is left empty.
                            if (docIcon != null) pinnedFolder.Icon = await docIcon.GetDisplayValue() as string ?? "sp_folder";
                        }
                        catch (Exception e)
                        {
                            Logger.LogError(e.ToString(), "Something went wrong in {Method}");
                        }
                    }
                    else
                    {
                        pinnedFolder.Icon = "sp_folder";
                    }
                }

                if (string.IsNullOrEmpty(tenantUrl)) tenantUrl = await UtilityFunctions.GetTenantUrl();

                // ClientId and UserId are always overwritten from the context, so values supplied
                // by the caller are ignored.
                pinnedFolder.ClientId = CytefenConnectContext.Instance.CustomerId;
                pinnedFolder.UserId = CytefenConnectContext.Instance.UserEmailId;

                var emailTrackingHttpClient = AuthHandler.GetEmailTrackingHttpClient();

                var requestUrl =
                    EmailTrackingBaseUrl + "/_api/emailtracking/SavePinnedFolderAsync?hostUrl=" + tenantUrl;

                // Serialized after the icon and ids are assigned, so the posted JSON includes
                // them.
                var jsonStringData = JsonConvert.SerializeObject(pinnedFolder);

                Logger.LogVerbose("[SavePinnedFolderAsync] Url created is {Url}", requestUrl);

                Logger.LogVerbose("[SavePinnedFolderAsync] pinned folder object value {@PinnedFolder}", pinnedFolder);

                var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestUrl);
                requestMessage.Headers.Add("X-CUSTID", CytefenConnectContext.Instance.ConnectedCompanyId.ToString());
                requestMessage.Content = new StringContent(jsonStringData, Encoding.UTF8, "application/json");

                var result = await emailTrackingHttpClient.SendAsync(requestMessage);

                // A null or non-success response falls through to the null return below.
                if (result != null && result.IsSuccessStatusCode)
                {
                    var response = await result.Content.ReadAsStringAsync();

                    // Newtonsoft returns null for a body of "null", so the method can return null
                    // even after a successful status.
                    var pinnedFolderResponse = JsonConvert.DeserializeObject<PinnedRootObject>(response);

                    Logger.LogVerbose("[SavePinnedFolderAsync] pinned folder object value {@Result}", pinnedFolderResponse);

                    return pinnedFolderResponse;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e.ToString(), "Something went wrong in {MethodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            Logger.LogInformation("Exited {Method}", Logger.GetCallingMemberDetailsWithFilePath());

            // Reached on any failure path, so callers must treat null as "not saved".
            return null;
        }

        /// <summary>
        /// Get data in byte array.
        /// </summary>
        /// <param name="emailLoggingData">Email logging data.</param>
        /// <returns>Returns byte array with email logging data.</returns>
        private static ByteArrayContent CreateByteArrayContent(object emailLoggingData)
        {
            // Sends the JSON as UTF-8 bytes with an application/json content type. Unlike the
            // StringContent used for the pin request, this content type has no charset parameter.
            var jsonStringData = JsonConvert.SerializeObject(emailLoggingData);
            var byteArrayContent = new ByteArrayContent(Encoding.UTF8.GetBytes(jsonStringData))
            {
                Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
            };

            return byteArrayContent;
        }
    }
}
