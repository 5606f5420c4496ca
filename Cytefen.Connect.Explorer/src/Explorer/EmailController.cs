/*
 * Static helpers that connect the explorer window to an email tracking web service and to a
 * SharePoint data source. The service methods build a URL from the configured base address, the
 * tenant URL from the shared clients provider and the user's email. Most of them also add the
 * connected company id as an X-CUSTID header, then turn the JSON reply into pinned or
 * recent-folder view models. GetRecentFoldersDataAsync stores the user email and tenant URL in
 * static properties, and GenerateRecentFolderViewData and the three-argument pinned lookup read
 * them later, so that call has to come first. The upload path creates an item in a container,
 * fills its file fields and saves it, then turns each kind of save exception into an
 * IUploadStatus. ProcessExistingFilesWithNewPopUp asks the user on the UI thread what to do with
 * files that already exist, then retries those uploads.
 */
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Context;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Location;
using Cytefen.ServiceModel.Emails;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Configuration;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Extensions;
using System.Windows.Controls;
using System.IO;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Newtonsoft.Json.Converters;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Windows;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.Abstraction.Fields;
using Telerik.Windows.Controls.GridView;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.Explorer.Modal;
using Cytefen.Connect.LoggerHelp;
using Tools = Cytefen.Connect.Outlook.VSTOAddIn.Tools;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// Every member is static, so a value stored by one call is seen by every later call, from any
    /// caller.
    /// </summary>
    public static class EmailController
    {
        /// <summary>
        /// Shared provider that supplies both the tenant URL and the HTTP client used for every
        /// email tracking request in this class.
        /// </summary>
        static readonly CytefenConnectHttpClientsProvider AuthHandler = CytefenConnectHttpClientsProvider.Instance;
        /// <summary>
        /// Structured logger used only by ProcessExistingFilesWithNewPopUp; the other methods write
        /// through Logger.
        /// </summary>
        static readonly LoggerHelpSingleton LoggerNew = LoggerHelpSingleton.Instance;
        /// <summary>
        /// Logger created under the explorer modal's category and used by the upload and
        /// existing-file methods.
        /// </summary>
        static readonly ILogger Logger = SerilogLogger.CreateLogger<Modal.CytefenExplorerModal>();
        /// <summary>
        /// Most service methods refresh this from AuthHandler before building a URL. The
        /// three-argument GetPinnedFolderbyLocationAsync only reads it, so it sends whatever the
        /// last refresh stored.
        /// </summary>
        private static string TenantUrl { get; set; }
        /// <summary>
        /// Assigned only by GetRecentFoldersDataAsync and read by GenerateRecentFolderViewData for
        /// the pinned lookup and PinnedFolderInfo.UserId.
        /// </summary>
        private static string CurrentEmailUser { get; set; }
        /// <summary>
        /// Read into the query strings of GetRecentFoldersDataAsync, GenerateRecentFolderViewData
        /// and DeleteLocationAsync, and into PinnedFolderInfo.ClientId.
        /// </summary>
        private static string CustomerId { get; set; }
        /// <summary>
        /// Every service URL starts with this value followed by a path that begins with "/_api".
        /// </summary>
        private static string EmailTrackingBaseUrl
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["EmailTrackingServiceBaseAddress"]?.TrimEnd('/');
            }
        }
        /// <summary>
        /// Returns at most one FolderViewModel per LogLocationName, in the order the service sent
        /// the rows. The first row with a given name wins, and a row that fails to convert is left
        /// out. A null or empty email, a failed request or an empty reply all give an empty list.
        /// </summary>
        public static async Task<List<FolderViewModel>> GetRecentFoldersDataAsync(string currentUserEMail, int noOfFolders)
        {
            CurrentEmailUser = currentUserEMail;
            // Both static values are set before the empty-email check, so even a call that returns
            // early replaces CurrentEmailUser and TenantUrl.
            TenantUrl = await AuthHandler.GetTenantUrl().ConfigureAwait(false);
            List<FolderViewModel> recentFolders = new List<FolderViewModel>();
            if (string.IsNullOrEmpty(currentUserEMail))
            {
                return recentFolders;
            }
            // The same provider client is used for every call; only the request message is built
            // per call.
            var httpClient = AuthHandler.GetEmailTrackingHttpClient();
            IEnumerable<RecentFolder> emailLoggingData = new List<RecentFolder>();
            // The user's email and location are URL-encoded in this class. Customer values go
            // into the query string as they are.
            var url = EmailTrackingBaseUrl + "/_api/emailtracking/GetRecentFoldersAsync?hostUrl=" + TenantUrl + "&" +
                 string.Format("logUserEmail={0}&count={1}&customerId={2}", System.Web.HttpUtility.UrlEncode(currentUserEMail), noOfFolders, CustomerId);
            // The connected company id goes in the X-CUSTID header on each GET and DELETE in this
            // class.
            var tenantId = CytefenConnectContext.Instance.ConnectedCompanyId;
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            requestMessage.Headers.Add("X-CUSTID", tenantId.ToString());
            var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
            // On a null or non-success response emailLoggingData stays the empty list, so the loop
            // below adds nothing.
            if (response != null && response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                emailLoggingData = JsonConvert.DeserializeObject<IEnumerable<RecentFolder>>(responseString);
                // Distinct relies on whatever equality RecentFolder defines. The LogLocationName
                // check in the loop removes duplicates by folder name in any case.
                emailLoggingData = emailLoggingData.Distinct();
            }
            foreach (var recentFolderRow in emailLoggingData)
            {
                // A failure for one row only drops that row. This includes a null result from
                // GenerateRecentFolderViewData, whose LogLocationName access then throws, and a
                // Loglocation without a slash.
                try
                {
                    FolderViewModel recentFolder = GenerateRecentFolderViewData(recentFolderRow);
                    // Removed duplicates
                    if (!recentFolders.Any(item => item.LogLocationName == recentFolder.LogLocationName))
                        recentFolders.Add(recentFolder);
                }
                catch (Exception)
                {
                }
            }
            return recentFolders;
        }

        /// <summary>
        /// Flattens a location and its SubLocation chain into a list, root first. Only the root is
        /// typed Location, and only the sub-entries get the LocationType string. For example, A
        /// with sub B with sub C gives [A(Location), B(Pinned), C(Pinned)]. loc must not be null,
        /// because its DisplayName is read at once.
        /// </summary>
        public static List<PinnedViewModel> GetLocationInfos(LocationObject loc)
        {
            List<PinnedViewModel> pinnedViewModels = new List<PinnedViewModel>();
            PinnedViewModel rootPinnedViewModels = new PinnedViewModel
            {
                DisplayName = loc.DisplayName,
                Url = loc.Url,
                Type = LocationsType.Location,
            };
            pinnedViewModels.Add(rootPinnedViewModels);
            loc = loc.SubLocation;
            // The walk stops at the first null SubLocation, so the list has one entry per link
            // plus the root.
            while (loc != null)
            {
                pinnedViewModels.Add(new PinnedViewModel
                {
                    DisplayName = loc.DisplayName,
                    Url = loc.Url,
                    Type = LocationsType.Pinned,
                    LocationType = LocationsType.Pinned.ToString()
                });
                loc = loc.SubLocation;
            }
            return pinnedViewModels;
        }

        /// <summary>
        /// Builds the menu entry for one recent-log row. The folder is the parent of the logged
        /// item's path. If that path matches a location in the row's chain, that location's name
        /// and URL are used. The Pin or Unpin label comes from a blocking call to the pinned-folder
        /// service. A null row gives null.
        /// </summary>
        public static FolderViewModel GenerateRecentFolderViewData(RecentFolder recentFolder)
        {
            if (recentFolder == null)
            {
                return null;
            }

            List<PinnedViewModel> pinnedViewModels = EmailController.GetLocationInfos(recentFolder.LocationData);
            // The last segment is cut off. For ".../Docs/Folder/mail.msg" LastIndexOf finds the
            // slash before "mail.msg", so locationPath is ".../Docs/Folder". For
            // ".../Docs/Folder/" the index is that of the trailing slash, which equals the trimmed
            // length, so the path stays ".../Docs/Folder". A value with no slash gives -1, and
            // Substring throws.
            string locationPath = recentFolder.Loglocation.TrimEnd('/').Substring(0, recentFolder.Loglocation.LastIndexOf('/'));
            string[] locSegment = locationPath.TrimEnd('/').Split('/');
            // The folder name is the last path segment, "Folder" in the example above, unless a
            // chain entry overrides it below.
            string recentFolderName = locSegment[locSegment.Length - 1];

            // Trailing slashes are ignored on both sides, so "…/Folder" and "…/Folder/" match.
            PinnedViewModel existingLoc = pinnedViewModels.FirstOrDefault(loc => loc.Url.TrimEnd('/') ==
                locationPath.TrimEnd('/'));
            if (existingLoc != null)
            {
                recentFolderName = existingLoc.DisplayName;
                locationPath = existingLoc.Url;
            }
            // GetLocationInfos always adds the root first, so index 0 exists whenever LocationData
            // is not null.
            var rootFolder = pinnedViewModels[0];
            var subLocation = pinnedViewModels[0];
            // subLocation is the second-to-last chain entry. For [A,B,C] it is B, and for a
            // single-entry chain Count-2 is -1, so it stays the root.
            if (pinnedViewModels != null && pinnedViewModels.Count - 2 >= 0)
            {
                subLocation = pinnedViewModels[pinnedViewModels.Count - 2];
            }
            string pinStatus = CytefenResource.Pin;

            PinnedFolderInfo pinnedFoldersInfo = new PinnedFolderInfo();
            // With an empty path, PinnedFolderData stays a default PinnedFolderInfo and the menu
            // shows Pin.
            if (!String.IsNullOrEmpty(locationPath))
            {
                // Waits synchronously on the async lookup. It uses CurrentEmailUser, CustomerId
                // and the TenantUrl stored by the last refresh.
                List<PinnedViewModel> Pinned = EmailController.GetPinnedFolderbyLocationAsync(CurrentEmailUser,
                    CustomerId, locationPath).Result;
                // Any match means the folder is already pinned. The first match's RowKey is kept
                // so DeletePinnedFolderAsync can unpin it later.
                if (Pinned.Count > 0)
                {
                    pinStatus = CytefenResource.Unpin;
                    pinnedFoldersInfo.Rowkey = Pinned[0].RowKey;
                }
                else
                {
                    pinStatus = CytefenResource.Pin;
                    pinnedFoldersInfo.Rowkey = string.Empty;
                }
                pinnedFoldersInfo.FolderName = recentFolderName;
                pinnedFoldersInfo.Location = locationPath;
                pinnedFoldersInfo.ClientId = CustomerId;
                pinnedFoldersInfo.ParentLocation = subLocation != null ? subLocation.Url : string.Empty;
                // If rootFolder were null, the assignment expression would set UserId to the
                // current email and give WebUrl that same value. Otherwise WebUrl is the root's
                // URL and UserId is not set.
                pinnedFoldersInfo.WebUrl = rootFolder == null ? pinnedFoldersInfo.UserId = CurrentEmailUser : rootFolder.Url;
            }

            FolderViewModel recentFolderWithLocationName = new FolderViewModel
            {
                LogLocationPath = locationPath,
                LogLocationName = recentFolderName,
                RootFolderName = rootFolder != null ? rootFolder.DisplayName : string.Empty,
                RootFolderPath = rootFolder != null ? rootFolder.Url : string.Empty,
                PinnedOrUnpinnedMenu = pinStatus,
                PinnedFolderData = pinnedFoldersInfo
            };
            return recentFolderWithLocationName;
        }

        /// <summary>
        /// This overload takes the user, customer and tenant from CytefenConnectContext and
        /// refreshes TenantUrl. Any failure returns whatever was collected so far, which is usually
        /// an empty list.
        /// </summary>
        public static async Task<List<Cytefen.Connect.ViewModel.Location>> GetPinnedFolderbyLocationAsync(string location)
        {
            // Returns ViewModel.Location items typed with LocationType, where the three-argument
            // overload returns PinnedViewModel items typed with LocationsType. The query and the
            // field mapping are otherwise the same.
            List<Cytefen.Connect.ViewModel.Location> locs = new List<Cytefen.Connect.ViewModel.Location>();
            IEnumerable<PinnedFolderData> emailLoggingData = new List<PinnedFolderData>();
            try
            {
                TenantUrl = await AuthHandler.GetTenantUrl().ConfigureAwait(false);
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                // The user and customer come from the shared connect context here, not from
                // parameters.
                var url = EmailTrackingBaseUrl + "/_api/emailtracking/GetPinnedFolderByLocationAsync?hostUrl=" + TenantUrl +
                          "&userId=" + System.Web.HttpUtility.UrlEncode(CytefenConnectContext.Instance.UserEmailId) + "&location=" + System.Web.HttpUtility.UrlEncode(location) +
                          "&customerId=" + CytefenConnectContext.Instance.CustomerId;

                var tenantId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                requestMessage.Headers.Add("X-CUSTID", tenantId.ToString());
                var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    emailLoggingData = JsonConvert.DeserializeObject<IEnumerable<PinnedFolderData>>(responseString);
                }
                // Each service row becomes one pinned entry. Rowkey is carried so the entry can be
                // unpinned, and Location2 gets the parent location.
                foreach (var item in emailLoggingData)
                {
                    locs.Add(new Cytefen.Connect.ViewModel.Location
                    {
                        DisplayName = item.FolderName,
                        Url = item.Location,
                        Type = LocationType.Pinned,
                        LocationType = LocationType.Pinned.ToString(),
                        RowKey = item.Rowkey,
                        WebUrl = item.WebUrl,
                        Location2 = GetLocation(item)
                    });
                }
            }
            catch (Exception)
            {
            }
            return locs;
        }

        /// <summary>
        /// Turns a null ParentLocation into an empty string, so Location2 is never null on mapped
        /// entries.
        /// </summary>
        private static string GetLocation(PinnedFolderData item)
        {
            if (item.ParentLocation != null)
            {
                return item.ParentLocation;
            }

            return string.Empty;
        }

        /// <summary>
        /// Used by GenerateRecentFolderViewData. The caller supplies the user and customer, and
        /// TenantUrl is not refreshed, so it relies on an earlier call having set it. Any exception
        /// is swallowed and returns the entries mapped so far, usually none.
        /// </summary>
        public static async Task<List<PinnedViewModel>> GetPinnedFolderbyLocationAsync(string currentUserEmail, string customerId, string location)
        {
            List<PinnedViewModel> locs = new List<PinnedViewModel>();
            IEnumerable<PinnedFolderData> emailLoggingData = new List<PinnedFolderData>();
            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                // The user and location are encoded; hostUrl and customerId are inserted as they
                // are.
                var url = EmailTrackingBaseUrl + "/_api/emailtracking/GetPinnedFolderByLocationAsync?hostUrl=" + TenantUrl +
                          "&userId=" + System.Web.HttpUtility.UrlEncode(currentUserEmail) + "&location=" + System.Web.HttpUtility.UrlEncode(location) +
                          "&customerId=" + customerId;
                var tenantId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                requestMessage.Headers.Add("X-CUSTID", tenantId.ToString());
                var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    emailLoggingData = JsonConvert.DeserializeObject<IEnumerable<PinnedFolderData>>(responseString);
                }
                foreach (var item in emailLoggingData)
                {
                    locs.Add(new PinnedViewModel
                    {
                        DisplayName = item.FolderName,
                        Url = item.Location,
                        Type = LocationsType.Pinned,
                        LocationType = LocationsType.Pinned.ToString(),
                        RowKey = item.Rowkey,
                        WebUrl = item.WebUrl,
                        Location2 = GetLocation(item)
                    });
                }
            }
            catch (Exception)
            {
            }
            return locs;
        }

        /// <summary>
        /// Uploads one file into the container at folderUrl and reports the outcome as an
        /// IUploadStatus. Ok, or RequiresMetadata when required fields are still empty after the
        /// save. Failed, FileAlreadyExists or FolderPathTooLong when saving throws. Errors while
        /// resolving the container or reading the saved item's fields are rethrown to the caller.
        /// </summary>
        public static async Task<IUploadStatus> UploadFileFromExplorerAsync(string folderUrl, string fileName, byte[] fileContent, string filePath = "", bool overWrite = false)
        {
            IUploadStatus uploadStatus = new UploadStatus();
            LocationData.Abstraction.Location.IContainerLocationItem fileItem;
            try
            {
                // The folder's trailing slash is trimmed so exactly one separator is used;
                // ".../Docs/" and "a.pdf" give ".../Docs/a.pdf". This URL is reported in the
                // FileAlreadyExists and FolderPathTooLong results.
                string fileUrl = folderUrl.TrimEnd('/') + '/' + fileName;
                SharePointLocationInformation location = new SharePointLocationInformation(folderUrl);
                // Resolves the data source for the folder, opens its container and creates a new,
                // unsaved item whose FieldValues are filled in below.
                var handlerItem = await (await CytefenExplorerWindow.DataSourceProvider.GetDataSourceByLocationInformation(location).GetContainerLocation(location)).CreateHandlerItem();
                fileItem = handlerItem;
                // The name and content fields are found by their type strings, not by field names.
                var fileNameValue = fileItem.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "File");
                var fileContentField =
                    fileItem.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "FileContent");

                try
                {
                    // Callers that only know a path pass null content, as
                    // UploadEmailAttachmentsByPath does. A read failure here falls into the
                    // general catch and gives Failed.
                    if (fileContent == null)
                    {
                        fileContent = System.IO.File.ReadAllBytes(filePath);
                    }
                    // If the container exposes no File or FileContent field (a list, not a
                    // library), nothing is saved and the upload fails.
                    if (fileNameValue != null && fileContentField != null)
                    {
                        await fileNameValue.SetValue(fileName);
                        await fileContentField.SetValue(fileContent);
                        // Overwrite is passed through to the save; when it is false, a name clash
                        // is reported through the FileAlreadyExists catch below.
                        await fileItem.SaveHandlerItem(overWrite);
                    }
                    else
                    {
                        uploadStatus.Status = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.Failed;
                        uploadStatus.Error = $"{folderUrl} holds no files";
                        uploadStatus.FileName = fileName;
                        return uploadStatus;
                    }
                }
                catch (Exception exception) when (exception.InnerException is Cytefen.HttpClients.Exceptions.HttpRequestExceptionWithCode)
                {
                    Logger.LogError(exception.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                    // The service error body is XML. It is converted to JSON so the nested
                    // m:error/m:message text can be read. If that text is missing, or the body is
                    // not XML, the exception message is used.
                    JObject exceptionObject = null;
                    try
                    {
                        exceptionObject = JsonConvert.DeserializeObject<JObject>(JsonConvert.SerializeXNode(System.Xml.Linq.XDocument.Parse(((Cytefen.HttpClients.Exceptions.HttpRequestExceptionWithCode)exception.InnerException).ResponseBody)));
                    }
                    catch (Exception)
                    {
                        // The upload error itself is logged above.
                    }
                    string message = string.Empty;
                    if (exceptionObject != null)
                    {
                        // For a body like <m:error><m:message xml:lang="en-US">Name too
                        // long</m:message></m:error>, Json.NET puts the attribute under
                        // "@xml:lang" and the text under "#text". That gives "Name too long".
                        message = exceptionObject["m:error"]?["m:message"]?["#text"]?.ToString();
                    }
                    if (string.IsNullOrEmpty(message))
                    {
                        message = exception.Message;
                    }
                    // A fresh status is returned, so only Status and Error are set for an HTTP
                    // failure.
                    uploadStatus = new UploadStatus();
                    uploadStatus.Status = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.Failed;
                    uploadStatus.Error = message;
                    return uploadStatus;
                }
                catch (Exception exception) when (exception.InnerException is Cytefen.Restful.Shenanigans.Exceptions.FileAlreadyExistsException)
                {
                    // FilePath, FolderUrl and FileName are kept so
                    // ProcessExistingFilesWithNewPopUp can match this result to its dialog row and
                    // upload it again.
                    uploadStatus = new UploadStatus();
                    uploadStatus.Status = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.FileAlreadyExists;
                    uploadStatus.Error = exception.InnerException.Message;
                    uploadStatus.FilePath = filePath;
                    uploadStatus.FileName = fileName;
                    uploadStatus.FullUrlToFile = fileUrl;
                    uploadStatus.FolderUrl = folderUrl;
                    return uploadStatus;
                }
                catch (Exception exception) when (exception.InnerException is Cytefen.Restful.Shenanigans.Exceptions.FolderPathTooLongException)
                {
                    // Reuses the first status object. ShowPathUrlTooLongMessageIfAny later lists
                    // these results by FileName.
                    uploadStatus.Status = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.FolderPathTooLong;
                    uploadStatus.Error = exception.Message;
                    uploadStatus.FilePath = filePath;
                    uploadStatus.FileName = fileName;
                    uploadStatus.FullUrlToFile = fileUrl;
                    uploadStatus.FolderUrl = folderUrl;
                    return uploadStatus;
                }
                catch (Exception exception)
                {
                    // Any other save failure is logged and reported as Failed with the exception
                    // message and the file name.
                    Logger.LogError(exception.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                    uploadStatus = new UploadStatus();
                    uploadStatus.Status = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.Failed;
                    uploadStatus.Error = exception.Message;
                    uploadStatus.FileName = fileName;
                    return uploadStatus;
                }
                // Reached only after a successful save; every failure branch above has already
                // returned.
                var locationInfomation = fileItem.LocationInformation as SharePointLocationInformation;

                uploadStatus.FullUrlToFile = folderUrl + "/" + fileName;
                uploadStatus.FileItemGuid = (string)await fileItem.FieldValues["GUID"].GetValue();
                uploadStatus.WebUrl = locationInfomation.WebUrl;
                uploadStatus.FolderUrl = locationInfomation.FolderUrl;
                uploadStatus.Status = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.Ok;

                // Calculate ServerRelativeUrl
                var absoluteFolderUri = new Uri(locationInfomation.FolderUrl);
                string authority = $"{absoluteFolderUri.Scheme}://{absoluteFolderUri.Authority}";
                var serverRelativeFolderUrl = locationInfomation.FolderUrl.Substring(authority.Length);
                uploadStatus.ServerRelativeUrl = serverRelativeFolderUrl + "/" + fileName;

                // ID is read only when present. Created, Author and ContentTypeId are indexed
                // directly, so a missing key throws and the outer catch rethrows it.
                if (fileItem.FieldValues.ContainsKey("ID"))
                {
                    uploadStatus.ItemId = (await fileItem.FieldValues["ID"].GetValue())?.ToString();
                }
                uploadStatus.CreatedTime = (await fileItem.FieldValues["Created"].GetValue())?.ToString();
                uploadStatus.Author = (await fileItem.FieldValues["Author"].GetDisplayValue())?.ToString();
                uploadStatus.ContentTypeId = (await fileItem.FieldValues["ContentTypeId"].GetValue())?.ToString();

                // The converted fields give the caller the item's values after saving and are used
                // next to find required fields that have no value.
                var uploadedFileDefaultValues = FileController.ConvertFieldValues(fileItem.FieldValues.Values.ToList());
                uploadStatus.Fields = uploadedFileDefaultValues;

                uploadStatus.EmptyRequiredFields = uploadedFileDefaultValues.Where(field => field.Required && string.IsNullOrEmpty(field.Value)).ToList();

                // Any required field left blank, for example a mandatory column with no default,
                // turns Ok into RequiresMetadata so the caller can ask for the missing values.
                if (uploadStatus.EmptyRequiredFields != null && uploadStatus.EmptyRequiredFields.Count > 0)
                {
                    uploadStatus.Status = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.RequiresMetadata;
                }

                uploadStatus.FileName = fileName;
                uploadStatus.FilePath = filePath;
            }
            catch (Exception)
            {
                throw;
            }
            return uploadStatus;
        }

        /// <summary>
        /// Lists every folder the user has pinned. The tenant refresh sits outside the try, so a
        /// failure there reaches the caller. Request and parse failures give the entries mapped so
        /// far, and a row that fails to map is skipped on its own.
        /// </summary>
        public static async Task<List<PinnedViewModel>> GetPinnedFoldersAsync(string currentUserEmail, string customerId)
        {
            TenantUrl = await AuthHandler.GetTenantUrl().ConfigureAwait(false);
            List<PinnedViewModel> locs = new List<PinnedViewModel>();
            IEnumerable<PinnedFolderData> pinnedFolderData = new List<PinnedFolderData>();
            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                // Unlike the other calls in this class, hostUrl is URL-encoded here.
                var url = EmailTrackingBaseUrl + "/_api/emailtracking/GetPinnedFoldersAsync?hostUrl=" + System.Web.HttpUtility.UrlEncode(TenantUrl) +
                          "&userId=" + System.Web.HttpUtility.UrlEncode(currentUserEmail) + "&customerId=" + customerId;
                var tenantId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                requestMessage.Headers.Add("X-CUSTID", tenantId.ToString());
                var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    pinnedFolderData = JsonConvert.DeserializeObject<IEnumerable<PinnedFolderData>>(responseString);
                }
                foreach (var item in pinnedFolderData)
                {
                    try
                    {
                        locs.Add(new PinnedViewModel
                        {
                            DisplayName = item.FolderName,
                            Url = item.Location,
                            Type = LocationsType.Pinned,
                            LocationType = LocationsType.Pinned.ToString(),
                            RowKey = item.Rowkey,
                            WebUrl = item.WebUrl,
                            Location2 = GetLocation(item)
                        });
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return locs;
        }

        /// <summary>
        /// Asks the service to remove tracking for one location. The path is appended to the tenant
        /// URL, so callers pass a server-relative path such as "/sites/a/Docs/x.msg". The result is
        /// always true, whether the request fails, throws or succeeds.
        /// </summary>
        public static async Task<object> DeleteLocationAsync(string fileorFolderLocationPath)
        {
            try
            {
                TenantUrl = await AuthHandler.GetTenantUrl().ConfigureAwait(false);
                fileorFolderLocationPath = TenantUrl + fileorFolderLocationPath;
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                var url = EmailTrackingBaseUrl + "/_api/emailtracking/DeleteLocationAsync?hostUrl=" + TenantUrl + "&sourceLocation=" +
                          System.Web.HttpUtility.UrlEncode(fileorFolderLocationPath) + "&customerId=" + CustomerId;
                var tenantId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var requestMessage = new HttpRequestMessage(HttpMethod.Delete, url);
                requestMessage.Headers.Add("X-CUSTID", tenantId.ToString());
                // The response is not inspected.
                await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Sends a PUT with objLocation serialized as the JSON body, moving tracking from
        /// sourceLocation to destinationLocation. The caller supplies the tenant and customer
        /// values. The result is always true, even after an exception.
        /// </summary>
        public static async Task<object> UpdateLocationAsync(string sourceLocation, string destinationLocation, LocationObject objLocation, string tenant, string customerId)
        {
            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                var url = EmailTrackingBaseUrl + "/_api/emailtracking/UpdateLocationAsync?hostUrl=" + tenant + "&sourceLocation=" + System.Web.HttpUtility.UrlEncode(sourceLocation) + "&destinationLocation=" + System.Web.HttpUtility.UrlEncode(destinationLocation) + "&customerId=" + customerId;
                var byteArrayContent = CreateByteArrayContent(objLocation);
                // ConfigureAwait(true) resumes on the captured context, unlike the other awaits in
                // this class.
                await httpClient.PutAsync(url, byteArrayContent).ConfigureAwait(true); ;
            }
            catch (Exception)
            {
            }
            return true;
        }
        /// <summary>
        /// Serializes the object with Json.NET into UTF-8 bytes and marks the content as
        /// application/json.
        /// </summary>
        private static ByteArrayContent CreateByteArrayContent(object emailLoggingData)
        {
            string emailLogString = JsonConvert.SerializeObject(emailLoggingData);
            var byteArrayContent = new ByteArrayContent(Encoding.UTF8.GetBytes(emailLogString))
            {
                Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
            };
            return byteArrayContent;
        }

        /// <summary>
        /// Unpins one folder by the RowKey obtained from the pinned-folder lookups. Returns true
        /// only on a success status, and false on any other status or exception.
        /// </summary>
        public static async Task<bool> DeletePinnedFolderAsync(string rowKey)
        {
            bool blReturn = false;
            try
            {
                TenantUrl = await AuthHandler.GetTenantUrl().ConfigureAwait(false);
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                // The user and customer come from the shared connect context; only the user is
                // URL-encoded.
                var url = EmailTrackingBaseUrl + "/_api/emailtracking/DeletePinnedFolderAsync?hostUrl=" + TenantUrl + "&userId=" + System.Web.HttpUtility.UrlEncode(CytefenConnectContext.Instance.UserEmailId) + "&rowKey=" + rowKey + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                var tenantId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var requestMessage = new HttpRequestMessage(HttpMethod.Delete, url);
                requestMessage.Headers.Add("X-CUSTID", tenantId.ToString());
                var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    blReturn = true;
                }
            }
            catch (Exception)
            {
            }
            return blReturn;
        }

        /// <summary>
        /// Checks which names in fileCollection already exist in the folder and returns a
        /// dictionary produced by UploadFile. ProcessExistingFilesWithNewPopUp takes it as
        /// fileSuffixes, indexed by file name. Returns null for a null or empty list or an empty
        /// folder URL.
        /// </summary>
        public static async Task<Dictionary<string, int>> GetExistingFileList(List<string> fileCollection, string folderUrl)
        {
            Logger.LogInformation("[Explorer][EmailController][GetExistingFileList]Entered in method");
            if (fileCollection != null && fileCollection.Count > 0 && !string.IsNullOrEmpty(folderUrl))
            {
                Logger.LogTrace($"[Explorer][EmailController][GetExistingFileList] File count {fileCollection.Count}");
                SharePointLocationInformation location = new SharePointLocationInformation(folderUrl);
                IDataSource dataSource = CytefenExplorerWindow.DataSourceProvider.GetDataSourceByLocationInformation(location);
                var container = await dataSource.GetContainerLocation(location);
                // The container's full field set is fetched once and passed to the lookup together
                // with the container.
                var fieldsAsCompleteSet = await dataSource.GetLocationFields(container);
                Logger.LogTrace("[Explorer][EmailController][GetExistingFileList] File count created objects from data source");
                var existingFileList = await UploadFile.GetExistingFileListAsync(
                       fileCollection,
                       container,
                       fieldsAsCompleteSet);
                Logger.LogInformation("[Explorer][EmailController][GetExistingFileList]method exited and file collection is not null");
                return existingFileList;
            }
            Logger.LogInformation("[Explorer][EmailController][GetExistingFileList]method exited");
            return null;
        }

        /// <summary>
        /// Uploads an attachment from disk under a sanitized name and pairs the status with an
        /// EmailAttachment for that name. Null content makes UploadFileFromExplorerAsync read the
        /// bytes from attachmentPath. Url is FullUrlToFile, which the Failed and HTTP-error
        /// branches never set.
        /// </summary>
        public static async Task<(IUploadStatus attachmentUploadResult, EmailAttachment emailAttachment)>
            UploadEmailAttachmentsByPath(string attachmentPath, string fileName, string folderUrl, bool overwrite = false)
        {
            IUploadStatus attachmentUploadResult = null;
            EmailAttachment emailAttachment = null;
            fileName = Tools.SanitizeFileName(fileName);
            attachmentUploadResult = await UploadFileFromExplorerAsync(folderUrl, fileName, null, attachmentPath, overwrite).ConfigureAwait(false);
            emailAttachment = new EmailAttachment
            {
                Name = fileName,
                Url = attachmentUploadResult.FullUrlToFile
            };
            return (attachmentUploadResult, emailAttachment);

        }

        /// <summary>
        /// Shows one overwrite-or-rename dialog for all uploads that hit existing files, then
        /// retries the files the user kept selected. Retried uploads that clash again come back in
        /// the second list, and every other retry result comes back in the first. With fromAddIn
        /// true, or no results, no dialog is shown and both lists are empty.
        /// </summary>
        public static async Task<(List<IUploadStatus> uploadSuccess, List<IUploadStatus> existingAttachmentUploadResultsRetry)>
            ProcessExistingFilesWithNewPopUp(List<IUploadStatus> attachmentUploaResults, Dictionary<string, int> fileSuffixes, bool fromAddIn = false)
        {
            LoggerNew.LogInformation("Entered in method {FileDetails}", "ProcessExistingFilesWithNewPopUp");
            DialogExistingFileOverWritePopUpCollection saveEmailUpload = new DialogExistingFileOverWritePopUpCollection();
            ObservableCollection<IExistingFileOverWritePopUp> existingFiles = new ObservableCollection<IExistingFileOverWritePopUp>();
            // The dialog's default is the inverse of the user setting; when renaming is the
            // default, rows start with Overwrite false.
            bool overwrite = !(await SettingsController.Instance.GetUserSettingAsync<bool>("DefaultRenameInsteadOfOverwrite"));
            LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] parsing each attachment upload result");
            foreach (IUploadStatus existingAttachmentFile in attachmentUploaResults)
            {
                LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] createing new dialog object {FileName:}", existingAttachmentFile.FileName);
                DialogExistingFileOverWritePopUp dialogExistingFileOverWritePopUpModel = new DialogExistingFileOverWritePopUp { FilePath = existingAttachmentFile.FilePath, FileName = existingAttachmentFile.FileName };
                var fileName = existingAttachmentFile.FileName;
                // Takes the text after the last dot: "report.final.pdf" gives "pdf". With no dot,
                // LastIndexOf is -1, so the whole name is returned.
                var fileType = fileName.Substring(fileName.LastIndexOf('.') + 1);
                dialogExistingFileOverWritePopUpModel.FileType = fileType;
                dialogExistingFileOverWritePopUpModel.Icon = Tools.GetIconImageSourceForFile(fileType);
                dialogExistingFileOverWritePopUpModel.Selected = true;
                dialogExistingFileOverWritePopUpModel.Overwrite = overwrite;
                dialogExistingFileOverWritePopUpModel.RenameText = String.Empty;
                // When suffixes are supplied, every file name must be a key or the indexer throws.
                // Each use increments the count, so two results named "a.pdf" with a stored 2 get
                // suffixes 2 and 3. Without suffixes every row gets 1.
                if (fileSuffixes != null && fileSuffixes.Count > 0)
                {
                    dialogExistingFileOverWritePopUpModel.DuplicateFileSuffix = fileSuffixes[fileName];
                    fileSuffixes[fileName]++;
                }
                else
                {
                    dialogExistingFileOverWritePopUpModel.DuplicateFileSuffix = 1;
                }
                existingFiles.Add(dialogExistingFileOverWritePopUpModel);
            }

            if (!fromAddIn && existingFiles.Count > 0)
            {
                LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] existing file count is {Count}", existingFiles.Count);
                List<Task<(IUploadStatus attachmentUploadResult, EmailAttachment emailAttachment)>> attachmentUploadRetryTasks = new List<Task<(IUploadStatus attachmentUploadResult, EmailAttachment emailAttachment)>>();
                saveEmailUpload.ExistingFilesCollection = existingFiles;
                saveEmailUpload.SelectAll = true;
                saveEmailUpload.OverwriteAll = overwrite;
                // Invoke runs the popup on the UI thread and blocks until that delegate returns.
                // The retry list is read right after, so only tasks the callback has added by then
                // are awaited.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] Calling the PopUp");
                    ModalPopUpHelper.ExistingFileOverwritePopUp(saveEmailUpload, null, Application.Current.MainWindow, (parameter) =>
                {
                    // The dialog edits saveEmailUpload in place, so the user's choices are read
                    // back from the same collection that was passed in.
                    var userResponse = saveEmailUpload;
                    if (userResponse is not null)
                    {
                        LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] collection is not null");
                        var selectedFiles = userResponse.ExistingFilesCollection.ToList();
                        foreach (var existingAttachmentFile in attachmentUploaResults)
                        {
                            // Rows are matched to results by FilePath, so two results with the
                            // same path resolve to the same row.
                            var selectedFile = selectedFiles.Where(f => f.FilePath == existingAttachmentFile.FilePath).FirstOrDefault();
                            string fileName = existingAttachmentFile.FileName;
                            if (selectedFile != null && selectedFile.Selected)
                            {
                                // A rename applies only when overwrite is off and text was typed,
                                // and the original extension is added back. "report-v2" with
                                // FileType "pdf" gives "report-v2.pdf". Otherwise the original
                                // name is retried.
                                if (!selectedFile.Overwrite && !String.IsNullOrEmpty(selectedFile.RenameText))
                                {
                                    fileName = selectedFile.RenameText + "." + selectedFile.FileType;
                                }
                                // Calling the async method starts the upload at once; the task is
                                // collected so all retries run concurrently and are awaited
                                // together.
                                Task<(IUploadStatus attachmentUploadResult, EmailAttachment emailAttachment)> uploadTask = UploadEmailAttachmentsByPath(existingAttachmentFile.FilePath, fileName, existingAttachmentFile.FolderUrl, selectedFile.Overwrite);
                                attachmentUploadRetryTasks.Add(uploadTask);
                            }
                        }
                        LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] created task for each existing files");
                    }
                    return;
                });
                });
                if (attachmentUploadRetryTasks.Count > 0)
                {
                    LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] attachment task count is {Count}", attachmentUploadRetryTasks.Count);
                    List<IUploadStatus> existingAttachmentUploadResultsRetry = []; ////Save email
                    List<IUploadStatus> uploadSuccess = []; ////Save email
                    // All retries finish before the results are split, so task.Result below does
                    // not block.
                    await Task.WhenAll(attachmentUploadRetryTasks).ConfigureAwait(false);

                    LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] parsing each attachment upload result");
                    foreach (var task in attachmentUploadRetryTasks)
                    {
                        (IUploadStatus attachmentUploadResult, EmailAttachment emailAttachment) = task.Result;
                        if (attachmentUploadResult != null)
                        {
                            // Every result except FileAlreadyExists goes to the first list,
                            // including Failed and FolderPathTooLong.
                            if (attachmentUploadResult.Status != Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.FileAlreadyExists)
                            {
                                uploadSuccess.Add(attachmentUploadResult); ////Save email
                            }
                            else
                            {
                                // The result's FileName is set back to the dialog row's name for
                                // the same path. After a rename this undoes the renamed name
                                // before the next prompt.
                                attachmentUploadResult.FileName = saveEmailUpload.ExistingFilesCollection.Where(f => f.FilePath == attachmentUploadResult.FilePath).FirstOrDefault().FileName;
                                existingAttachmentUploadResultsRetry.Add(attachmentUploadResult);
                            }
                        }
                    }
                    LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUp] returning the success result");
                    return (uploadSuccess, existingAttachmentUploadResultsRetry);
                }
            }

            LoggerNew.LogInformation("Exited in method {FileDetails}", LoggerHelpSingleton.Instance.GetCallingMemberDetailsWithFilePath());
            // Reached when no dialog was shown or the user selected no files; both lists are
            // empty.
            return (new List<IUploadStatus>(0), new List<IUploadStatus>(0));
        }

        /// <summary>
        /// Collects the names of uploads that failed with FolderPathTooLong and shows them in one
        /// message box on the UI thread. A null list or no such uploads shows nothing.
        /// </summary>
        public static void ShowPathUrlTooLongMessageIfAny(List<IUploadStatus> uploadStatusList)
        {
            if (uploadStatusList == null)
                return;

            List<string> pathUrlTooLongErrorFilesNames = uploadStatusList
                .Where(i => i.Status == Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.FolderPathTooLong)
                .Select(i => i.FileName).ToList();
            if (pathUrlTooLongErrorFilesNames.Any())
            {
                // Joins the names with newlines, so two files give "a.pdf\nb.pdf" after the
                // resource text. Aggregate without a seed throws on empty input, which the Any
                // check above rules out.
                var errorMessage = pathUrlTooLongErrorFilesNames.Aggregate((i, j) => i + "\n" + j);
                string finalMessage = CytefenResource.PathUrlTooLongErrorMessage + ": \n" + errorMessage;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ModalPopUpHelper.ShowMessage(finalMessage, CytefenResource.UploadError, System.Windows.Application.Current.MainWindow);
                });
            }
        }
    }
}
