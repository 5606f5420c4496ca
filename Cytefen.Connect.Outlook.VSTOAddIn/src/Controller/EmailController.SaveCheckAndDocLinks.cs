using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.SharePoint;
using Cytefen.ServiceModel.Emails;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{

    public static partial class EmailController
    {
        public static async Task<bool?> MailSavedCorrectly(IEmailParser emailParser, ServiceModel.Emails.EmailLoggingData fullMailData)
        {
            //get conversation ID
            var mailItem = ((Microsoft.Office.Interop.Outlook._NameSpace)(Globals.ThisAddIn.Application.GetNamespace("MAPI"))).GetItemFromID(fullMailData.EmailData.EntryId, Type.Missing) as Microsoft.Office.Interop.Outlook.MailItem;

            // Item2 of the identifiers is taken as the conversation ID; this has to run before the
            // required-data check, which may depend on it.
            var result = await emailParser.GetMailIndentificatorsAsync(mailItem.CreateMailItemWrapper()).ConfigureAwait(false);
            var conversationId = result.Item2;

            // add conversation ID to mailData to log
            fullMailData.EmailData.ConversationId = conversationId;

            // Returns null, not false, so callers can tell incomplete data from a lookup that the
            // tracking service answered as not saved.
            if (!fullMailData.HasRequiredData())
                return null;


            //wait for callback and resolve async 
            bool verify = false;
            System.Net.Http.HttpClient client = CytefenConnectHttpClientsProviderExtensionMethods.GetEmailTrackingHttpClient(AuthHandler);
            HttpContent content = CreateByteArrayContent(fullMailData);

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, $"{EmailTrackingBaseUrl}/_api/emailtracking/SetLookupAsync?hostUrl={TenantUrl}&customerId={CytefenConnectContext.Instance.CustomerId}");
            requestMessage.Content = content;
            requestMessage.Headers.Add("X-CUSTID", CytefenConnectContext.Instance.ConnectedCompanyId.ToString());
            var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
            if (response != null && response.IsSuccessStatusCode)
            {
                var stringVerify = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The body must be a plain true or false; anything else makes bool.Parse throw,
                // and this method does not catch it.
                verify = bool.Parse(stringVerify);
            }

            // A failed or missing response yields false, the same as a service answer of not
            // saved.
            return verify;
        }

#if OLDER_VERSION // left out of the build: an older history view update that nothing calls; it needs ThisAddIn.Utilities.ShowPastEmailTrackingData_New, which exists nowhere (the history view is LogHistory.getHistoryLogs, see RefreshLogHistoryAsync)
        public static async Task UpdateHistory()
        {
            var history = await GetLogHistoryAsync("", null).ConfigureAwait(false);

            // The history view is WPF, so it is updated through the add-in dispatcher rather than
            // on the thread the fetch resumed on after ConfigureAwait(false).
            await Globals.ThisAddIn.Dispatcher.InvokeAsync(() => Globals.ThisAddIn.Utilities.ShowPastEmailTrackingData_New(history));

            await PopulateMetadataErrorCountAsync();
        }
#endif

        public static async Task<PinnedRootObject> SavePinnedFolderAsync(PinnedFolderData pinnedFolder)
        {
            try
            {
                // The icon is looked up only when none was supplied; a failed lookup is logged and
                // the folder is still saved without an icon.
                if (pinnedFolder.Icon == null)
                {
                    try
                    {
                        var locationInformation = new Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation(pinnedFolder.Location);

                        var dataSource = (IContainerLocationProvider)Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInformation);
                        var location = await dataSource.GetContainerLocation(locationInformation);

                        var fieldValue = location.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "DocIcon");
                        if (fieldValue is not null)
                        {
                            // A DocIcon field whose display value is not a string falls back to
                            // the generic folder icon; when no DocIcon field exists the icon stays
                            // null.
                            pinnedFolder.Icon = await fieldValue.GetDisplayValue() as string ?? "sp_folder";
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger.LogError(ex.ToString(), "Something went wrong in {methodName}");
                    }
                }

                var user = SettingsController.GetUserDetails(CurrentUserEmail);
                // The customer ID from the context replaces whatever the settings returned, so the
                // saved folder is tied to the connected customer.
                user.ClientId = CytefenConnectContext.Instance.CustomerId;

                pinnedFolder.ClientId = user.ClientId;
                pinnedFolder.UserId = user.UserId;

                System.Net.Http.HttpClient client = CytefenConnectHttpClientsProviderExtensionMethods.GetEmailTrackingHttpClient(AuthHandler);

                string url = $"{EmailTrackingBaseUrl}/_api/emailtracking/SavePinnedFolderAsync?hostUrl={TenantUrl}";
                var body = JsonConvert.SerializeObject(pinnedFolder);

                var requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
                requestMessage.Headers.Add("X-CUSTID", CytefenConnectContext.Instance.ConnectedCompanyId.ToString());
                requestMessage.Content = new StringContent(body, Encoding.UTF8, "application/json");

                var response = await client
                    .SendAsync(requestMessage)
                    .ConfigureAwait(false);

                PinnedRootObject savedItem = null;

                // A failed status returns null, the same result as an exception, so callers cannot
                // tell the two apart.
                if (response != null && response.IsSuccessStatusCode)
                {
                    var stringVerify = await response.Content.ReadAsStringAsync();
                    savedItem = JsonConvert.DeserializeObject<PinnedRootObject>(stringVerify);
                }

                return savedItem;
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("SavePinnedFolderAsync", 1943));
            }

            return null;
        }

        /// <summary>
        /// Updates the attachment doc link asynchronous.
        /// </summary>
        /// <param name="emailUploadResult">The email upload result.</param>
        /// <param name="emailAttachment">The email attachment.</param>
        /// <param name="attachmentUploadResult">The attachment upload result.</param>
        /// <param name="emailTrackingAttachmentlinkingTasks">The email tracking attachment linking tasks.</param>
        public static async Task UpdateAttachmentDocLinkAsync(IUploadStatus emailUploadResult, Cytefen.ServiceModel.Emails.EmailAttachment emailAttachment, IUploadStatus attachmentUploadResult, List<Task> emailTrackingAttachmentlinkingTasks)
        {
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath("UpdateAttachmentDocLinkAsync", 557, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\Controller\\EmailController.cs"));

            try
            {
                // link the email to the attachment and vice versa
                if (emailUploadResult?.UploadItem?.FieldValues?.ContainsKey("DocLink") == true
                && attachmentUploadResult.UploadItem.FieldValues["DocLink"] is not null)
                {
                    // it takes a second or two for sharepoint to create a doc link on intial save so we need this heare
                    int docLinkUpdateDelay = CytefenConnectSettings.Instance.SettingDocLinkUpdateDelay;
                    // A setting of zero or a negative value falls back to 2000 ms; for example a
                    // setting of 0 waits 2 seconds, a setting of 500 waits half a second.
                    docLinkUpdateDelay = docLinkUpdateDelay > 0 ? docLinkUpdateDelay : 2000;

                    await Task.Delay(docLinkUpdateDelay);
                    var attachmentToUpdate = attachmentUploadResult.UploadItem;
                    // The item is re-read after the delay because the copy held from the upload
                    // predates the doc link field being filled in, and setting a value on that
                    // stale copy would be lost or rejected on save.
                    attachmentUploadResult.UploadItem = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(attachmentToUpdate.LocationInformation).GetContainerLocationItem(attachmentToUpdate.LocationInformation);
                    await attachmentUploadResult.UploadItem.FieldValues["DocLink"].SetValue(emailUploadResult.UploadItem);

                    // The save is queued rather than awaited, so the caller owns these tasks and
                    // must await the list before treating the links as written.
                    emailTrackingAttachmentlinkingTasks.Add(attachmentUploadResult.UploadItem.SaveHandlerItem(false));
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogError(string.Format("Email upload - Attachment -{0} - Error - {1}", emailAttachment.Name, ex), Array.Empty<object>());
            }
            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath("UpdateAttachmentDocLinkAsync", 576, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\Controller\\EmailController.cs"));
        }

        /// <summary>
        /// Updates the attachments doclinks on email asynchronously.
        /// </summary>
        /// <param name="emailUploadResult">The email upload result.</param>
        /// <param name="attachmentItems">The attachment items.</param>
        /// <param name="emailTrackingAttachmentlinkingTasks">The email tracking attachment linking tasks.</param>
        public static async Task UpdateAttachmentsDocLinksOnEmailAsync(IUploadStatus emailUploadResult, List<Cytefen.LocationData.Abstraction.Location.IContainerLocationItem> attachmentItems, List<Task> emailTrackingAttachmentlinkingTasks)
        {
            // Runs only once per linking pass: if the per-attachment path already queued link
            // saves, or there are no attachment items, nothing is re-fetched or re-saved, so the
            // delay below is not paid for nothing.
            if (emailTrackingAttachmentlinkingTasks.Count > 0 || attachmentItems.Count < 1)
                return;

            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath("UpdateAttachmentLinkFromEmail", 590, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\Controller\\EmailController.cs"));

            // it takes a second or two for sharepoint to create a doc link on intial save so we need this heare
            int docLinkUpdateDelay = CytefenConnectSettings.Instance.SettingDocLinkUpdateDelay;
            docLinkUpdateDelay = docLinkUpdateDelay > 0 ? docLinkUpdateDelay : 2000;

            await Task.Delay(docLinkUpdateDelay);

            //get emailData
            var emailItem = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(emailUploadResult.UploadItem.LocationInformation).GetContainerLocationItem(emailUploadResult.UploadItem.LocationInformation);
            foreach (var item in attachmentItems)
            {
                //get attachment data
                var attachmentItem = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(item.LocationInformation).GetContainerLocationItem(item.LocationInformation);

                // Indexing throws if an attachment item has no DocLink field; unlike the
                // per-attachment method there is no catch here, so one bad item stops the loop and
                // the exception reaches the caller.
                await attachmentItem.FieldValues["DocLink"].SetValue(emailItem);
                emailTrackingAttachmentlinkingTasks.Add(attachmentItem.SaveHandlerItem(false));
            }
            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath("UpdateAttachmentLinkFromEmail", 606, "C:\\actions-runner\\_work\\Cytefen.Connect.ClientSide\\Cytefen.Connect.ClientSide\\Cytefen.Connect.Outlook.VSTOAddIn\\Controller\\EmailController.cs"));
        }
    }
}
