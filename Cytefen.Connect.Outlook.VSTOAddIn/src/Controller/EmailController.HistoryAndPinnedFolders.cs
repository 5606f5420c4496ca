using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Location;
using Cytefen.ServiceModel.Emails;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using ConversationItem = Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.ConversationItem;
using Task = System.Threading.Tasks.Task;
using Exception = System.Exception;
using Action = System.Action;
using Microsoft.Toolkit.Diagnostics;
using Cytefen.Connect.Common;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    /// <summary>
    /// This is controller for email activity related endpoints
    /// </summary>
    public static partial class EmailController
    {
        /// <summary>
        /// Get current mail conversation.
        /// </summary>
        /// <returns>ConversationHistory</returns>
        public static async Task<ConversationHistory> GetLogHistoryAsync(string syncStatus = "", string continuationToken = null)
        {
            ConversationHistory converstaionHistory = new ConversationHistory();
            EmailLoggingSegmentedResult emailLoggingSegmented = new EmailLoggingSegmentedResult();
            List<EmailLoggingData> emailLoggingDatas = new List<EmailLoggingData>();
            List<Cytefen.Connect.WpfControls.Common.IConversationItem> conversationHistoryList = new List<Cytefen.Connect.WpfControls.Common.IConversationItem>();

            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                // The conversation topic is always sent empty, so the lookup is not narrowed by
                // topic.
                string emailtrackingApiPath = EmailTrackingBaseUrl + "/_api/emailtracking/GetLookupSegmentedAsync?hostUrl=" + System.Uri.EscapeDataString(TenantUrl)
                    + "&mailId=" + HttpUtility.UrlEncode(CurrentUserEmail) + "&conversationTopic=" + System.Uri.EscapeDataString(string.Empty)
                    + "&customerId=" + CytefenConnectContext.Instance.CustomerId + "&syncStatus=" + syncStatus + "&continuationToken=" + continuationToken;
                int companyId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var request = new HttpRequestMessage(HttpMethod.Get, emailtrackingApiPath);
                request.Headers.Add("X-CUSTID", companyId.ToString());
                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    emailLoggingSegmented = JsonConvert.DeserializeObject<EmailLoggingSegmentedResult>(responseData);
                    // When deserialization yields null, this foreach throws. The outer catch then
                    // returns an empty history.
                    foreach (var emailLogging in emailLoggingSegmented?.EmailLoggingResults.ToList())
                    {
                        if (emailLogging != null)
                        {
                            ConversationItem conversationItemObj = new ConversationItem();
                            EmailStatusDataContainer dataContainer = new EmailStatusDataContainer();
                            dataContainer = ProcessEmailStatus(emailLogging, null);
                            conversationItemObj.EmailDataContainer = dataContainer;
                            // Attachments are placed at the bottom for mails logged by the current
                            // user and at the top for mails logged by others.
                            if (emailLogging.LogUserEmail == CurrentUserEmail)
                            {
                                conversationItemObj.TopAttachmentHolderVisibility = System.Windows.Visibility.Collapsed;
                                conversationItemObj.BottomAttachmentHolderVisibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                conversationItemObj.TopAttachmentHolderVisibility = System.Windows.Visibility.Visible;
                                conversationItemObj.BottomAttachmentHolderVisibility = System.Windows.Visibility.Collapsed;
                            }
                            conversationItemObj.Selected = false;
                            conversationHistoryList.Add(conversationItemObj);
                        }
                    }
                }
                converstaionHistory.ConversationItems = conversationHistoryList;
                converstaionHistory.NoConversationVisibility = conversationHistoryList.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                // The continuation token is passed to the next call to fetch the following page.
                // It is null on the last page or when the request failed.
                converstaionHistory.ContinuationToken = emailLoggingSegmented.TableContinuationToken;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            return converstaionHistory;
        }

        /// <summary>
        /// Get current mail conversation.
        /// </summary>
        /// <returns>ConversationHistory</returns>
        private static async Task<ConversationHistory> GetLogHistoryByEmailAsync()
        {
            ConversationHistory converstaionHistory = new ConversationHistory();
            List<EmailLoggingData> emailLoggingDatas = new List<EmailLoggingData>();
            List<Cytefen.Connect.WpfControls.Common.IConversationItem> conversationHistoryList = new List<Cytefen.Connect.WpfControls.Common.IConversationItem>();

            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                string emailtrackingApiPath = EmailTrackingBaseUrl + "/_api/emailtracking/GetLookupAsync?hostUrl=" + System.Uri.EscapeDataString(TenantUrl)
                    + "&mailId=" + HttpUtility.UrlEncode(CurrentUserEmail) + "&conversationTopic=" + System.Uri.EscapeDataString(string.Empty)
                    + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                int companyId = CytefenConnectContext.Instance.ConnectedCompanyId;

                var request = new HttpRequestMessage(HttpMethod.Get, emailtrackingApiPath);
                request.Headers.Add("X-CUSTID", companyId.ToString());
                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseTask = response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Each item is wrapped in its own try/catch, so one bad record is logged and
                    // skipped without losing the rest.
                    emailLoggingDatas = JsonConvert.DeserializeObject<IEnumerable<EmailLoggingData>>(await responseTask).ToList(); 
                    foreach (var emailLogging in emailLoggingDatas.ToList())
                    {
                        try
                        {
                            if (emailLogging != null)
                            {
                                ConversationItem conversationItemObj = new ConversationItem();
                                EmailStatusDataContainer dataContainer = new EmailStatusDataContainer();
                                dataContainer = ProcessEmailStatus(emailLogging, null);
                                conversationItemObj.EmailDataContainer = dataContainer;
                                if (emailLogging.LogUserEmail == CurrentUserEmail)
                                {
                                    conversationItemObj.TopAttachmentHolderVisibility = System.Windows.Visibility.Collapsed;
                                    conversationItemObj.BottomAttachmentHolderVisibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    conversationItemObj.TopAttachmentHolderVisibility = System.Windows.Visibility.Visible;
                                    conversationItemObj.BottomAttachmentHolderVisibility = System.Windows.Visibility.Collapsed;
                                }
                                conversationHistoryList.Add(conversationItemObj);
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex.ToString());
                        }

                    }
                }
                converstaionHistory.ConversationItems = conversationHistoryList;
                converstaionHistory.NoConversationVisibility = conversationHistoryList.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            return converstaionHistory;
           
        }

        /// <summary>
        /// Get Pinned Folder By Location 
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static async Task<List<Cytefen.Connect.ViewModel.Location>> GetPinnedFolderByLocationAsync(string location)
        {
            List<Cytefen.Connect.ViewModel.Location> locs = new List<Cytefen.Connect.ViewModel.Location>();
            IEnumerable<PinnedFolderData> emailLoggingData = new List<PinnedFolderData>();

            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                string emailtrackingApiPath = EmailTrackingBaseUrl + "/_api/emailtracking/GetPinnedFolderByLocationAsync?hostUrl=" + TenantUrl
                    + "&userId=" + HttpUtility.UrlEncode(CurrentUserEmail) + "&location=" + HttpUtility.UrlEncode(location) + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                int companyId = CytefenConnectContext.Instance.ConnectedCompanyId;

                var request = new HttpRequestMessage(HttpMethod.Get, emailtrackingApiPath);
                request.Headers.Add("X-CUSTID", companyId.ToString());
                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    emailLoggingData = JsonConvert.DeserializeObject<IEnumerable<PinnedFolderData>>(responseData);
                }

                // A failed request leaves the list empty rather than null, so the result is an
                // empty list.
                if (emailLoggingData != null)
                {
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

            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                return locs;
            }
            return locs;
        }

        private static string GetLocation(PinnedFolderData item)
        {
            return item.ParentLocation != null
                ? item.ParentLocation
                : string.Empty;
        } 
        

        public static void ShowPinRenameDialog(PinnedFolderData folderData, bool isNew, bool loadPinned, Action action = null)
        {
            Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog dialog = null;
            var dialogModel = ModalPopUpHelper.CreateDialogModelForPin(folderData.FolderName, isNew,
                async parameter =>
                {
                    var pinName = ((parameter as Cytefen.Connect.ViewModel.DialogModel)?.UserControl as Cytefen.Connect.WpfControls.ModalPopUpUserControl.PinModal)?.PinName;
                    dialog?.Close();
                    Globals.ThisAddIn.Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.ShowLoader());
                    // Renaming an existing pin to the same name, ignoring case, only hides the
                    // loader; nothing is saved.
                    if (string.Equals(folderData.FolderName, pinName, StringComparison.OrdinalIgnoreCase) && !isNew)
                    {
                        Globals.ThisAddIn.Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.HideLoader());
                        return;
                    }

                    folderData.FolderName = pinName;
                    var folder = await SavePinnedFolderAsync(folderData).ConfigureAwait(false);
                    
                    // UI refreshes run on the add-in dispatcher, and only when the save returned a
                    // folder.
                    await Globals.ThisAddIn.Dispatcher.Invoke(async () =>
                    {
                        Globals.ThisAddIn.TpControl.HideLoader();
                        if(folder!= null)
                        {
                            if (loadPinned)
                                await Globals.ThisAddIn.TpControl.LoadPinned(true);

                            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer?.ucQuickAccess?.ClearPinnedCacheAndReload();

                            action?.Invoke();
                        }
                    }).ConfigureAwait(false);
                },
                _ =>
                {
                    dialog?.Close();
                });

            // The dialog variable is assigned after the model is built. The callbacks capture it
            // and close it when they run.
            dialog = ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();
        }

        public static async Task DeletePinnedFolderAsync(string rowKey)
        {
            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();

                var deletePinnedFolderPath = EmailTrackingBaseUrl + "/_api/emailtracking/DeletePinnedFolderAsync?hostUrl=" + TenantUrl
                    + "&userId=" + HttpUtility.UrlEncode(CurrentUserEmail) + "&rowKey=" + rowKey + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                int companyId = CytefenConnectContext.Instance.ConnectedCompanyId;

                var request = new HttpRequestMessage(HttpMethod.Delete, deletePinnedFolderPath);
                request.Headers.Add("X-CUSTID", companyId.ToString());
                await httpClient.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
        }

        #region CreateByteArrayContent
        private static ByteArrayContent CreateByteArrayContent(object emailLoggingData)
        {
            //Serialize data into JSON string
            string jsonstr = JsonConvert.SerializeObject(emailLoggingData);
            //Encode JSON string into bytes
            byte[] byteData = Encoding.UTF8.GetBytes(jsonstr);
            return new ByteArrayContent(byteData)
            {
                Headers =
                {
                    ContentType = new MediaTypeHeaderValue("application/json")
                }
            };
        }

        #endregion

        /// <summary>
        /// Save notification configuration
        /// </summary>
        /// <param name="xmlContent"></param>
        /// <returns></returns>
        public static async Task<NotificationConfigRootObject> SaveNotificationConfigAsync(string xmlContent)
        {
            NotificationConfigData configDataObj = new NotificationConfigData();
            NotificationConfigRootObject objReturn = null;

            try
            {
                configDataObj.UserId = CurrentUserEmail;
                configDataObj.XmlConfiguration = xmlContent;

                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                var saveNotificationConfigPath = EmailTrackingBaseUrl + "/_api/emailtracking/SaveNotificationConfigAsync?hostUrl=" + TenantUrl + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                int companyId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var jsonData = JsonConvert.SerializeObject(configDataObj);

                var request = new HttpRequestMessage(HttpMethod.Post, saveNotificationConfigPath);
                request.Headers.Add("X-CUSTID", companyId.ToString());
                request.Content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    objReturn = JsonConvert.DeserializeObject<NotificationConfigRootObject>(result);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            return objReturn;
        }

        /// <summary>
        /// Updates the location  async
        /// </summary>
        /// <param name="sourceLocation">The source location</param>
        /// <param name="destinationLocation">The destination location.</param>
        /// <param name="objLocation">The location object</param>
        public static async Task UpdateLocationAsync(string sourceLocation, string destinationLocation, LocationObject objLocation)
        {
            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                string emailtrackingApiPath = EmailTrackingBaseUrl + "/_api/emailtracking/UpdateLocationAsync?hostUrl=" + TenantUrl
                    + "&sourceLocation=" + HttpUtility.UrlEncode(sourceLocation) + "&destinationLocation=" + HttpUtility.UrlEncode(destinationLocation)
                    + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                var content = CreateByteArrayContent(objLocation);
                int companyId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var request = new HttpRequestMessage(HttpMethod.Put, emailtrackingApiPath);
                request.Headers.Add("X-CUSTID", companyId.ToString());
                request.Content = content;
                _ = await httpClient.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
        }

        /// <summary>
        /// Delete Location
        /// </summary>
        /// <param name="fileorFolderLocationPath"></param>
        public static async Task DeleteLocationAsync(string fileorFolderLocationPath)
        {
            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                string emailtrackingApiPath = EmailTrackingBaseUrl + "/_api/emailtracking/DeleteLocationAsync?hostUrl=" + TenantUrl
                    + "&sourceLocation=" + HttpUtility.UrlEncode(fileorFolderLocationPath) + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                // Unlike the other calls, this request sends no X-CUSTID header.
                await httpClient.DeleteAsync(emailtrackingApiPath).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                Logger.LogError(e.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
        }

        #region Email Tracking API Implementation


        /// <summary>
        /// Update sync status of the emails at the given location.
        /// </summary>
        /// <param name="sourceLocation"></param>
        /// <param name="syncStatus"></param>
        /// <returns></returns>
        public static async Task<object> UpdateEmailSyncStatusAsync(string sourceLocation, string syncStatus)
        {
            try
            {
                var httpClient = AuthHandler.GetEmailTrackingHttpClient();
                string emailtrackingApiPath = EmailTrackingBaseUrl + "/_api/emailtracking/UpdateEmailSyncStatusAsync?hostUrl=" + TenantUrl
                    + "&sourceLocation=" + HttpUtility.UrlEncode(sourceLocation) + "&syncStatus=" + syncStatus + "&customerId=" + CytefenConnectContext.Instance.CustomerId;
                int companyId = CytefenConnectContext.Instance.ConnectedCompanyId;
                var request = new HttpRequestMessage(HttpMethod.Put, emailtrackingApiPath);
                request.Headers.Add("X-CUSTID", companyId.ToString());
                // This PUT carries no body; the location and status go in the query string.
                request.Content = null;
                _ = await httpClient.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            // Always returns true, even when the request failed, because errors are only logged.
            return true;
        }

        #endregion

        /// <summary>
        /// Check Given attachment is embedded or not
        /// </summary>
        /// <param name="mailItem"></param>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public static bool IsEmbeddedAttachment(MailItem mailItem, Attachment attachment)
        {
            bool addNormal = true;

            string PR_ATTACH_CONTENT_LOCATION = @"http://schemas.microsoft.com/mapi/proptag/0x3713001E";
            string PR_ATTACH_FLAGS = @"http://schemas.microsoft.com/mapi/proptag/0x37140003";
            
            object locObj = null;
            try
            {
                // Each property read can throw when the property is absent, so each has its own
                // try/catch and falls back to null. Neither failure stops the check.
                locObj = attachment.PropertyAccessor.GetProperty(PR_ATTACH_CONTENT_LOCATION);
            }
            catch
            {
                Logger.LogInformation("Unable to read ATTACH_CONTENT_LOCATION_value");
            }

            object flagsObj = null;
            try
            {
                flagsObj = attachment.PropertyAccessor.GetProperty(PR_ATTACH_FLAGS);
            }
            catch
            {
                Logger.LogInformation("Unable to read ATTACH_FLAGS_value");
            }

            // Embedded items, OLE objects and by-reference attachments are never treated as normal
            // file attachments.
            if (attachment.Type == OlAttachmentType.olEmbeddeditem || attachment.Type == OlAttachmentType.olOLE ||
                attachment.Type == OlAttachmentType.olByReference)
                addNormal = false;

            // A non-empty content location, or attach flags equal to 4, also mark the attachment
            // as non-normal. Each test applies only while the attachment still counts as normal.
            if (locObj != null && locObj.ToString().Length > 0 && addNormal)
                addNormal = false;

            if (flagsObj != null && flagsObj.ToString() == "4" && addNormal)
                addNormal = false;

            // A .msg file name overrides all the tests above, so attached messages are always
            // reported as not embedded.
            if (!addNormal && attachment.FileName.ToLower().EndsWith(".msg"))
                addNormal = true;

            return !addNormal;
        }

        /// <summary>
        /// Get inline attachments from cache
        /// </summary>
        public static void GetEmailInlineAttachmentsFromCache()
        {
            // The cache is loaded into a local variable only, so nothing outside this method sees
            // it. A missing file leaves it empty.
            ConcurrentDictionary<string, List<string>> inlineImagesCache = new ConcurrentDictionary<string, List<string>>();
            try
            {
                string outlookAddInUserdataFolderPath = Path.Combine(Configuration.UserAppDataFolder, CytefenConnectContext.Instance.UserEmailId);
                if (!Directory.Exists(outlookAddInUserdataFolderPath))
                    Directory.CreateDirectory(outlookAddInUserdataFolderPath);

                string emailInlineAttachmentsCacheFilePath = outlookAddInUserdataFolderPath + "\\" + Configuration.EmailInlineAttachmentsCacheFileName;

                if (System.IO.File.Exists(emailInlineAttachmentsCacheFilePath))
                {
                    inlineImagesCache = JsonConvert.DeserializeObject<ConcurrentDictionary<string, List<string>>>(System.IO.File.ReadAllText(emailInlineAttachmentsCacheFilePath));
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
                inlineImagesCache = new ConcurrentDictionary<string, List<string>>();
            }
        }

        /// <summary>
        /// Async method to Populate Metadata Error Count in email logging list backend
        /// </summary>
        public static async Task PopulateMetadataErrorCountAsync()
        {
#if OLDER_VERSION // left out of the build: the metadata error count is computed by the Connect Capture preview (ucConnectCapture WebView2 script), which exists nowhere in this program
            // Waits until the WebView2 preview has rendered before calling its script.
            await GlobalAppSettings.Instance.RenderWebView2Task.Task.ConfigureAwait(false);

            await CytefenConnectContext.Instance.ObjMainWindow.ucContainer.ucConnectCapture.ucCapture.PreviewControl.ExecuteScript("GetMetadataErrorCountByRowKeysList();").ConfigureAwait(false);
#else
            // The mails with a metadata (sync) error are counted from the log history for the sync-error badge.
            await UpdateSyncErrorEmailsCountAsync().ConfigureAwait(false);
#endif
        }

        /// <summary>
        /// Method to Get Latest Incoming Mail Item by Conversation
        /// </summary>
        /// <returns></returns>
        public static async Task<(List<string> EntryIdList, List<string> RowKeyList)> GetLatestIncomingMailItemByConversation()
        {
            List<MailItem> outlookMailItems = new List<MailItem>();
            List<string> entryIdList = new List<string>();
            List<string> rowKeyList = new List<string>();
#if OLDER_VERSION // left out of the build: reads the conversation list of the Connect Capture view (ucRelevantEmails.ObjModel, OutlookMailLibraryController, EmailBackendHelper, ModalPopUpHelper.CreateCaptureModalOnConversationNotSyncedAsync), which exists nowhere in this program; without it no linked mail is found and the lists stay empty
            // Only conversation items that already carry a row key are considered.
            List<ConversationItem> conversationItemList = Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.ucRelevantEmails.ObjModel.ConversationItemList.Where(x => x.EmailDataContainer?.EmailData?.RowKey != null).ToList();
            if (conversationItemList != null)
            {
                try
                {
                    MAPIFolder inboxFolder = Globals.ThisAddIn.GlobalOutlook.ActiveExplorer().Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                    Items inboxItems = inboxFolder.Items;
                    List<ConversationItem> conversationMails = conversationItemList.Where(x => !string.IsNullOrEmpty(x.EmailDataContainer.EmailData.RowKey)).ToList();
                    if (conversationMails != null && conversationMails.Count > 0)
                    {
                        outlookMailItems = await Task.Run(() => OutlookMailLibraryController.Instance.GetMailItemsByConversationIndex(inboxItems, Globals.ThisAddIn.TpControl.CurrentMailItem?.ConversationTopic)).ConfigureAwait(false);

                        if (outlookMailItems == null || outlookMailItems.Count == 0)
                        {
                            await CytefenConnectContext.Instance.ObjMainWindow.ucContainer.ucConnectCapture.UpdateConversationGridView(null).ConfigureAwait(false);
                            GlobalAppSettings.Instance.RefreshConversationBGWorker = false;
                            return (entryIdList, rowKeyList);
                        }

                        // Collects entry ids of inbox mails in this conversation that are not yet
                        // among the logged items.
                        foreach (MailItem outlookmailItem in outlookMailItems)
                        {
                            if (conversationMails.Any(x => x.EmailDataContainer.EmailData.EntryId == outlookmailItem.EntryID))
                            {
                                continue;
                            }
                            entryIdList.Add(outlookmailItem.EntryID);
                        }
                        if (entryIdList != null && entryIdList.Count > 0)
                        {
                           
                            // The user is prompted only when unsynced mails exist, and the entry
                            // ids are returned whether or not a row key was resolved.
                            Cytefen.Connect.ViewModel.DialogModel dialogModel = await ModalPopUpHelper.CreateCaptureModalOnConversationNotSyncedAsync().ConfigureAwait(false);
                            if (dialogModel != null && dialogModel.Buttons != null && dialogModel.Buttons.Count > 0)
                            {
                                // The lookup starts from the row key of the first logged item in
                                // the conversation.
                                var objLookup = await EmailBackendHelper.GetLogLookupByRowKey(conversationItemList[0].EmailDataContainer.EmailData.RowKey);
                                string currentlookup = objLookup.ToString();
                                GetLogLookupResponse getLogLookupResponse = await EmailBackendHelper.GetLookupByConversationIdAsync(currentlookup);
                                EmailLoggingData logLookup = getLogLookupResponse.EmailLoggingData;
                                if (logLookup != null && logLookup.RowKey != null)
                                {
                                    rowKeyList.Add(logLookup.RowKey);
                                }
                            }
                            return (entryIdList, rowKeyList);
                        }
                        else
                        {
                            GlobalAppSettings.Instance.RefreshConversationBGWorker = false;
                            return (entryIdList, rowKeyList);
                        }
                    }
                    else
                    {
                        GlobalAppSettings.Instance.RefreshConversationBGWorker = false;
                        return (entryIdList, rowKeyList);
                    }

                }
                catch (Exception ex)
                {
                    GlobalAppSettings.Instance.RefreshConversationBGWorker = false;
                    Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                }
            }
#endif

            // Every exit path clears RefreshConversationBGWorker, except the one where unsynced
            // mails were found.
            GlobalAppSettings.Instance.RefreshConversationBGWorker = false;
            return (entryIdList, rowKeyList);
        }

#if OLDER_VERSION // left out of the build: an older version of CreateOrGetContactAsync (EmailController.Contacts, built); it needs EmailBackendHelper and a Contact with Text/LocationPath, which exist nowhere
        public static async Task<Contact> AddOrGetContactDetailsAsync(MailItem eMail)
        {
            Contact returnContact = null;
            string senderEmailId = eMail.GetSenderSMTPAddress();
            if (string.IsNullOrWhiteSpace(senderEmailId))
            {
                return returnContact;
            }

            // Only the first address of a semicolon-separated sender string is looked up.
            string[] arrSenderEmailId = senderEmailId.Split(';');
            if (arrSenderEmailId.Length > 0)
            {
                senderEmailId = arrSenderEmailId[0];
            }

            string[] contactData = await EmailBackendHelper.GetContactByEmailId(senderEmailId).ConfigureAwait(false);
            if (contactData != null && contactData.Length > 0)
            {
                // The contact data is read by index 0 to 2, so the array is expected to hold at
                // least three entries whenever it is non-empty.
                returnContact = new Contact { Text = contactData[0], Id = contactData[1], LocationPath = contactData[2] };
            }
            return returnContact;
        }
#endif

#if OLDER_VERSION // left out of the build: an older copy, under another name, of GetContactsFromEmailDataAsync (EmailController.Contacts, the built one; its caller in EmailController.ProcessUpload now calls that); this one needs EmailBackendHelper, EmailEntity and Cytefen.ServiceModel.DefaultValues, which exist nowhere
        private static async Task<DefaultValuesContext> GetDefaultValuesContextAsync(MailItem mailItem, EmailLoggingData emailLoggingData, bool isCase)
        {
            var entityIds = emailLoggingData?.Entity1Ids;

            // When the logging data already names a non-zero entity, no defaults are looked up and
            // an empty context is returned.
            if (entityIds?.Length > 0 && !entityIds.StartsWith("00000000-0000-0000-0000-000000000000", StringComparison.OrdinalIgnoreCase))
            {
                return new DefaultValuesContext();
            }

            string strSenderEmailId = mailItem.GetSenderSMTPAddress();

            var contactData = await EmailBackendHelper.GetContactByEmailId(strSenderEmailId).ConfigureAwait(false);
            List<EmailEntity> objEmailEntitiesList = await EmailBackendHelper.GetEmailEntities().ConfigureAwait(false);

            #region Get Default Values
            List<ServiceModel.DefaultValues.DefaultValuesDatum> defaultValues = new List<ServiceModel.DefaultValues.DefaultValuesDatum>();

            if (contactData != null && contactData.Length > 0)
            {
                Contact contact = new Contact() { Text = contactData[0], Id = contactData[1], LocationPath = contactData[2] };

                // Selects entities matched by contact text, plus every entity whose selection type
                // is empty or "Domain". The projected ids are not used further in this method.
                var entities = objEmailEntitiesList.Where(emailEntity => (
                                                                    emailEntity.SelectionType == "Contact" &&
                                                                    contact.Text.Contains(emailEntity.SelectionText)) ||
                                                                    emailEntity.SelectionType.Length == 0 ||
                                                                    emailEntity.SelectionType == "Domain"
                                                                    ).Select(p => p.EntityId);

                ServiceModel.DefaultValues.DefaultValuesDatum defaultValuesDatumContact = new ServiceModel.DefaultValues.DefaultValuesDatum
                {
                    Entity = ServiceModel.DefaultValues.DefaultValuesDataTypes.Contact,
                    Value = contact
                };

                DefaultValue defaultContactValue =
                    await EmailBackendHelper.GetDefaultValue(defaultValuesDatumContact, isCase, null, Globals.ThisAddIn.TpControl?.CurrentMailItem?.Body).ConfigureAwait(false);

                if (defaultContactValue != null)
                {
                    defaultValuesDatumContact.Value = defaultContactValue.Contact;
                    defaultValuesDatumContact.UpdateMetaData = defaultContactValue.UpdateMetaData;
                    defaultValues.Add(defaultValuesDatumContact);
                }
            }

            // Only the first returned default whose required fields are all filled is kept,
            // because the loop breaks after adding it.
            List<ServiceModel.DefaultValues.DefaultValuesDatum> defaultValuesList =
                await EmailBackendHelper.GetDefaults(new ServiceModel.DefaultValues.DefaultValuesData { User = strSenderEmailId, ContentLocation = string.Empty }).ConfigureAwait(false);

            if (defaultValuesList != null && defaultValuesList.Count > 0)
            {
                foreach (ServiceModel.DefaultValues.DefaultValuesDatum defaultValuesDatum in defaultValuesList)
                {
                    DefaultValue defaultValue = await EmailBackendHelper.GetDefaultValue(defaultValuesDatum, isCase, null, Globals.ThisAddIn.TpControl?.CurrentMailItem?.Body).ConfigureAwait(false);
                    if (defaultValue != null && !HasEmptyRequiredFields(defaultValue.Fields.ToList()))
                    {
                        defaultValuesDatum.Value = defaultValue.Contact;
                        defaultValues.Add(defaultValuesDatum);
                        break;
                    }
                }
            }
            #endregion

            return new DefaultValuesContext() { objEmailEntitiesList = objEmailEntitiesList, DefaultValues = defaultValues };
        }
#endif

        private static bool HasEmptyRequiredFields(List<IField> fields)
        {
            return fields.Any(field => field.Required && string.IsNullOrEmpty(field.Value));
        }


#if OLDER_VERSION // left out of the build: the send/archive upload queue of an older version: EmailQueueUtility, QueueTask, EmailTask, ReactiveAdd*, BackEndCaptureResult, RefLogHolder, SendEmailTaskAsync and its MainWindow members exist nowhere, and nothing in this program enqueues a task
        /// <summary>
        /// Process emails in the list
        /// </summary>
        public static async Task ProcessUploadEmailTasksAsync()
        {
            var retryTasks = new List<QueueTask>();

            // Outer loop polls the shared queue once a second and ends only when a full drain pass
            // leaves it empty. Tasks requeued for retry during a pass keep the loop alive; the
            // folder view reloads once, after everything has drained.
            while (EmailQueueUtility.EmailTasksList.Count != 0)
            {
                await Task.Delay(1000).ConfigureAwait(false);

                // Each dequeued task is handled in its own try/catch/finally, so one failing mail
                // never stops the rest of the queue from draining.
                while (EmailQueueUtility.EmailTasksList.TryDequeue(out QueueTask queueTask))
                {
                    ReactiveAddResult result = default;
                    EmailLoggingData emailLoggingData = null;
                    try
                    {
                        string folderLocation = queueTask.FolderLocation;
                        bool noDefaultValues = queueTask.NoDefaultValues;
                        bool updateDialog = queueTask.UpdateDialog;
                        System.Action actionOnSaved = queueTask.ActionOnSaved;
                        EmailTask emailTask = queueTask.EmailTask;
                        var emailEntryId = emailTask.MailItemAddInId;
                        // SendEmailTasks counts uploads in flight and is decremented only on the
                        // normal path. An exception, or the empty-mail `continue`, leaves it
                        // raised for this task. CurrentProcessingEmailCount is never decremented
                        // here.
                        GlobalAppSettings.Instance.SendEmailTasks += 1;
                        GlobalAppSettings.Instance.CurrentProcessingEmailCount += 1;

                        var mailItem = CytefenConnectContext.Instance.GlobalOutlook.GetNamespace("MAPI").GetItemFromID(emailEntryId) as MailItem;

                        // Removing before adding keeps exactly one subscription, however many
                        // tasks pass through this point.
                        Globals.ThisAddIn.TpControl.ObjMainWindow.SendOrArchiveEmailTasksCountListeners -= ActionOnSendOrArchiveEmailTasksCountChanged;
                        Globals.ThisAddIn.TpControl.ObjMainWindow.SendOrArchiveEmailTasksCountListeners += ActionOnSendOrArchiveEmailTasksCountChanged;

                        // A mail with no subject, no body text and no attachments is skipped, but
                        // the finally block still runs and archives it.
                        if (IsEmailEmpty(mailItem))
                        {
                            if (updateDialog)
                            {
                                Globals.ThisAddIn.TpControl.ObjMainWindow.IsArchiveAsyncCanceled = true;
                            }

                            continue;
                        }

                        emailLoggingData = await Globals.ThisAddIn.TpControl.SaveMailItemAsync(mailItem).ConfigureAwait(false);
                        var sendEmailResult = await SendEmailTaskAsync(queueTask, mailItem, noDefaultValues, folderLocation, emailLoggingData, actionOnSaved).ConfigureAwait(false);

                        if (updateDialog)
                        {
                            // result stays at its default unless updateDialog is set, so the
                            // conversation refresh on failure below only happens for dialog-driven
                            // uploads.
                            result = sendEmailResult == BackEndCaptureResult.Success ? ReactiveAddResult.Successfull : ReactiveAddResult.Failed;
                            Globals.ThisAddIn.TpControl.ObjMainWindow.UpdateReactiveAddMailLog(mailItem.GetSenderName(), mailItem.Subject, result, ReactiveAddActionType.Email);
                        }

                        switch (sendEmailResult)
                        {
                            case BackEndCaptureResult.RetryAsync:
                                // The task is parked here only until the finally block, which
                                // checks this list to tell a retry apart from a finished upload.
                                retryTasks.Add(queueTask);
                                break;
                            case BackEndCaptureResult.Failure:
                                var refLogHolder = new RefLogHolder(CytefenConnectContext.Instance.ConnectedCompanyId, mailItem.EntryID);
                                // Fire-and-forget: the failure log is written in the background
                                // and its outcome is not awaited or observed.
                                _ = Task.Run(() => refLogHolder.CreateLogAsync(emailLoggingData.RowKey));
                                break;
                        }

                        if (result == ReactiveAddResult.Failed)
                        {
                            await Globals.ThisAddIn.TpControl.UpdateConversationOnRetry().ConfigureAwait(false);
                        }

                        GlobalAppSettings.Instance.SendEmailTasks -= 1;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                        if (queueTask.UpdateDialog)
                        {
                            result = ReactiveAddResult.Failed;
                            Globals.ThisAddIn.TpControl.ObjMainWindow.UpdateReactiveAddMailLog(queueTask.EmailTask?.From?.Name, queueTask.EmailTask?.Subject, result, ReactiveAddActionType.Email);
                        }
                    }
                    finally
                    {
                        //Archive original email at the end for each EmailTask
                        try
                        {
                            // The mail is looked up again by entry id because the one from the try
                            // block may never have been assigned when an exception occurred there.
                            var emailEntryId = queueTask.EmailTask.MailItemAddInId;
                            var mailItem = CytefenConnectContext.Instance.GlobalOutlook.GetNamespace("MAPI").GetItemFromID(emailEntryId) as MailItem;
                            // Contains and Remove compare QueueTask instances by whatever equality
                            // that type defines. A task is removed right after it is handled, so
                            // the list holds at most the current task.
                            if (retryTasks.Contains(queueTask))
                            {
                                //Delete retrying email (because it won't move to the another folder until success sending) and remove from retrying list, because every email send in thread. Then will be added to new method for retrying if needed again               
                                mailItem.Delete();

                                retryTasks.Remove(queueTask);

                                // The comparison is inclusive. With a maximum of 3, a task is
                                // still requeued at RetryCount 3 and is only moved to the failed
                                // list once its count exceeds 3.
                                if (queueTask.RetryCount <= GlobalAppSettings.Instance.AutomaticUploadRetryMaximum)
                                {
                                    EmailQueueUtility.RequeueEmailTask(queueTask);
                                }
                                else
                                {
                                    Globals.ThisAddIn.TpControl?.ObjMainWindow?.uclActionPopUp?.ObjModel?.FailedUploadEmails?.Add(queueTask);
                                    Globals.ThisAddIn.TpControl?.ObjMainWindow?.ucContainer?.RetryEmailsListCount();
                                }
                            }
                            else if (emailLoggingData?.Entity1Ids?.StartsWith("00000000-0000-0000-0000-000000000000",
                                StringComparison.OrdinalIgnoreCase) == true)
                            {
                                mailItem?.Move(CytefenConnectContext.Instance.GlobalOutlook.GetNamespace("MAPI")
                                    .GetItemFromID(CytefenConnectContext.Instance.UserInfo.PrimarySendToFolderId));
                            }
                            else
                            {
                                mailItem?.Move(CytefenConnectContext.Instance.GlobalOutlook.GetNamespace("MAPI")
                                    .GetItemFromID(CytefenConnectContext.Instance.UserInfo.DefaultArchiveFolderId));
                            }

                            // While tasks are still waiting, only the button text is refreshed.
                            // When none are waiting, the upload is marked as ended and the UI is
                            // reset, showing the failed count if any uploads were given up on.
                            if (EmailQueueUtility.UploadEmailTasksCountWaiting > 0)
                            {
                                Globals.ThisAddIn.TpControl?.ObjMainWindow?.UpdateEmailUploadButtonStateText(EmailQueueUtility.UploadEmailTasksCountWaiting, GlobalAppSettings.Instance.SendEmailTasks, EmailQueueUtility.FailedUploadEmails.Count());
                            }
                            else
                            {
                                Globals.ThisAddIn.TpControl?.ObjMainWindow?.uclActionPopUp?.SetSavedEmailTaskList(null, null);
                                EmailQueueUtility.SendEmailUploadProcessEnded = true;
                                Globals.ThisAddIn.TpControl.ObjMainWindow.RemoveCloseEvent = true;
                                if (EmailQueueUtility.FailedUploadEmails.Any())
                                {
                                    Globals.ThisAddIn.TpControl?.ObjMainWindow?.ucContainer?.RetryEmailsListCount();
                                    Globals.ThisAddIn.TpControl?.ObjMainWindow?.UpdateEmailUploadButtonStateText(EmailQueueUtility.UploadEmailTasksCountWaiting, 0, EmailQueueUtility.FailedUploadEmails.Count());
                                }
                                else
                                {
                                    Globals.ThisAddIn.TpControl?.ObjMainWindow?.UpdateEmailUploadButtonStateText();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                        }
                    }
                }
            }

            // Runs once after the queue is fully drained, so the open folder shows the newly filed
            // items.
            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.LoadFilesAndFolder(Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.ObjModel.CurrentLocation);
        }
#endif


        #region PRIVATE METHODS
        private static bool IsEmailEmpty(MailItem mail)
        {
            try
            {
                // Spaces and line breaks are removed before the emptiness test. Tabs and other
                // whitespace still count as content.
                var subject = mail.Subject?.Replace(" ", String.Empty);
                var body = mail.Body;
                body = body?.Replace(" ", String.Empty).Replace("\r", String.Empty).Replace("\n", String.Empty);
                var attachments = mail.Attachments;

                if (String.IsNullOrEmpty(subject) && String.IsNullOrEmpty(body) &&
                    attachments.Count == 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            return false;
        }

        #endregion PRIVATE METHODS
    }
}
