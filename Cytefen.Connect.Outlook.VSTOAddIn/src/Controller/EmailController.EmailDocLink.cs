using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.Connect.Context;
using Cytefen.Connect.Resources.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static partial class EmailController
    {
        /// <summary>
        /// Links the stored attachments to the stored message through its "DocLink" field. Any
        /// failure is logged and swallowed, so the caller never sees an exception from here.
        /// </summary>
        private static async Task UpdateEmailDocLinkAsync(IUploadStatus emailUploadResult, List<IContainerLocationItem> attachmentItems, List<Task> emailTrackingAttachmentlinkingTasks)
        {
            try
            {
                LoggerNew.LogInformation("Entered in {Method}",LoggerNew.GetCallingMemberDetailsWithFilePath());
                
                // Only for Email
                if (emailUploadResult?.UploadItem?.FieldValues?.ContainsKey("DocLink") == true &&
                    emailUploadResult.UploadItem.FieldValues["DocLink"] != null)
                {
                    /// Need delay here beacuse, as we are updating the folder to SP for attachments,
                    /// SP need some delay to keep the SQL data sync with SP content
                    /// This need to be done for all attachments created in SP.
                    var delayTimeBetweenAttachments = CytefenConnectSettings.Instance.SettingDocLinkUpdateDelay;
                    // A setting of zero or below falls back to 2000 ms, so the wait always
                    // happens.
                    delayTimeBetweenAttachments = delayTimeBetweenAttachments > 0 ? delayTimeBetweenAttachments : 2000;
                    await Task.Delay(delayTimeBetweenAttachments);

                    IHandlerItem emailUploaded = emailUploadResult.UploadItem;
                    var dataSource = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(emailUploaded.LocationInformation);
                    // The item is fetched again by its location before the field is set, so the
                    // value is written on the fresh copy and the stale upload item is replaced in
                    // the result.
                    emailUploadResult.UploadItem = await dataSource.GetContainerLocationItem(emailUploaded.LocationInformation);
                    await emailUploadResult.UploadItem.FieldValues["DocLink"].SetValue(attachmentItems);

                    // The save is not awaited here; the caller owns the list and must await it, so
                    // save errors do not reach this catch.
                    emailTrackingAttachmentlinkingTasks.Add(emailUploadResult.UploadItem.SaveHandlerItem(false));
                }
            }
            catch (Exception ex)
            {
                // Reads FileName only, so a null emailUploadResult would throw here rather than be
                // logged.
                Logger.LogError($"Email upload - Email -{emailUploadResult.FileName} - Error - {ex}");
            }

            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
        }
        
#if OLDER_VERSION // left out of the build: a repeat of the public UploadMailAndAttachmentAsync in EmailController.cs (the built, fuller copy, which also takes selectedAttachments); this private copy is called by nobody and reads a selectedAttachments it does not declare
        private static async Task<List<IUploadStatus>> UploadMailAndAttachmentAsync(
            MailItem eMail,
            string webUrl,
            string folderUrl,
            string fileName,
            bool uploadAttachments,
            string postFix,
            bool isCase,
            bool uploadMail)
        {
            LoggerNew.LogInformation("Entered in {Method}",LoggerNew.GetCallingMemberDetailsWithFilePath());

            // An empty message shows the error on the dispatcher thread and returns an empty list,
            // so callers must handle zero results.
            if (IsEmailEmpty(eMail))
            {
                Globals.ThisAddIn.Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show(
                        Globals.ThisAddIn.TpControl,
                        CytefenResource.EmptyEmail,
                        CytefenResource.UploadError);
                });
                return new List<IUploadStatus>();
            }
            // The upload starts before the progress entry is built, so it runs while attachments
            // are listed.
            var uploadTask = ProcessUploadNewAsync(
                    eMail,
                    webUrl,
                    folderUrl,
                    fileName,
                    uploadAttachments,
                    selectedAttachments,
                    postFix,
                    isCase,
                    uploadMail);

            UploadMailsViewModel selectedMail = new UploadMailsViewModel()
            {
                SenderName = eMail.SenderName,
                Subject = eMail.Subject,
                MailItem = eMail,
                UploadStatus = UploadStatus.InProgress
            };
            List<IUploadAttachment> attachments = new List<IUploadAttachment>();
            foreach (Attachment attachment in eMail.Attachments)
            {
                // Embedded attachments are left out so the progress list shows only real
                // attachments.
                if (!IsEmbeddedAttachment(eMail, attachment))
                {
                    IUploadAttachment uploadAttachment = new UploadMailsViewModel.UploadAttachmentsViewModel();
                    uploadAttachment.Name = attachment.FileName;
                    attachments.Add(uploadAttachment);
                }
            }
            selectedMail.Attachments = attachments;

            // Both collections are changed on the dispatcher thread because they back the progress
            // display.
            Globals.ThisAddIn.Dispatcher.Invoke(() =>
            {
                Globals.ThisAddIn.EmailUploadTask.UploadMails.Add(selectedMail);
                Globals.ThisAddIn.EmailUploadTask.UploadTasks.Add(uploadTask);
            });
            // ConfigureAwait(true) keeps the continuation on the captured context for the later UI
            // calls.
            var uploadResult = await uploadTask.ConfigureAwait(true);
            await ProcessUploadEmailTasksAsync().ConfigureAwait(true);
            
            // Only the first result is checked; if it is not FileUploaded, the message is removed
            // from the notification selection by EntryID.
            if (uploadResult != null && uploadResult.Count > 0 && uploadResult[0].Status != DataProvider.Base.BaseTypes.UploadStatus.FileUploaded)
            {
                NotificationController.RemoveSelectedMail(new List<string>(){ eMail.EntryID });
            }

            return uploadResult;
        }
#endif
    }
}
