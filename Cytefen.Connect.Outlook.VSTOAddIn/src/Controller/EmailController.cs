#region Using Directives

using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.SharePoint.Abstractions;
using Microsoft.Office.Interop.Outlook;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Action = System.Action;
using MessageBox = System.Windows.MessageBox;
using Cytefen.Connect.DataProvider.Base;

#endregion Using Directives

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static partial class EmailController

    {
        private static CytefenConnectHttpClientsProvider AuthHandler => CytefenConnectHttpClientsProvider.Instance;
        private static HttpClient _authenticatedClient;

        private static Cytefen.Connect.LoggerHelp.LoggerHelpSingleton LoggerNew => Cytefen.Connect.LoggerHelp.LoggerHelpSingleton.Instance;

        private static string TenantUrl => Cytefen.Connect.Context.CytefenConnectContext.Instance.TenantUrl;
        private static string CurrentUserEmail => Cytefen.Connect.Context.CytefenConnectContext.Instance.UserEmailId;
        private static string CurrentUserName => Cytefen.Connect.Context.CytefenConnectContext.Instance.CurrentUserName;
        private static string EmailTrackingBaseUrl => System.Configuration.ConfigurationManager.AppSettings["EmailTrackingServiceBaseAddress"]?.TrimEnd('/');

        public static async Task<List<IUploadStatus>> UploadMailAndAttachmentAsync(MailItem eMail, string webUrl, string folderUrl,
                     string fileName, bool uploadAttachments = false,
                     List<IAttachmentFile> selectedAttachments = null, string postFix = "", bool isCase = false, bool uploadMail = true)
        {
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            // An empty message is rejected before any task is queued, and the caller gets an empty
            // list rather than null.
            if (IsEmailEmpty(eMail))
            {
                // The warning is raised through the add-in dispatcher because this method may
                // continue off the UI thread after an await.
                Globals.ThisAddIn.Dispatcher.Invoke(delegate
                {
                    Common.MessageBoxEx.Show(Globals.ThisAddIn.TpControl, CytefenResource.EmptyEmail,
                    CytefenResource.UploadError
                    );
                });
                return new List<IUploadStatus>();
            }

            // The upload task starts before its row is shown, so the transfer runs while the task
            // list entry is built; the row and task are then added together on the UI thread.
            Task<List<IUploadStatus>> uploadTask = ProcessUploadNewAsync(eMail, webUrl, folderUrl, fileName, uploadAttachments, selectedAttachments, postFix, isCase, uploadMail);
            UploadMailsViewModel selectedMail = new UploadMailsViewModel
            {
                SenderName = eMail.SenderName,
                Subject = eMail.Subject,
                MailItem = eMail,
                UploadStatus = Cytefen.Connect.WpfControls.SearchExplorer.UploadStatus.Uploading,
            };
            List<IUploadAttachment> attachments = new();
            foreach (Attachment attach in eMail.Attachments)
            {
                // Embedded attachments are skipped so the task list shows only the files a user
                // would see as attachments.
                if (IsEmbeddedAttachment(eMail, attach)) continue;
                UploadMailsViewModel.UploadAttachmentsViewModel attach1 = new UploadMailsViewModel.UploadAttachmentsViewModel();
                attach1.Name = attach.FileName;
                attachments.Add(attach1);
            }

            selectedMail.Attachments = attachments;
            Globals.ThisAddIn.Dispatcher.Invoke(delegate
            {
                Globals.ThisAddIn.EmailUploadTask.UploadMails.Add(selectedMail);
                Globals.ThisAddIn.EmailUploadTask.UploadTasks.Add(uploadTask);
            });
            // ConfigureAwait(true) resumes on the captured context, which the following UI and
            // Outlook calls rely on.
            List<IUploadStatus> uploadResults = await uploadTask.ConfigureAwait(true);
            // Awaited after this upload finishes so the shared task list is processed with this
            // upload's task already complete.
#if OLDER_VERSION // left out of the build: drains the send/archive queue (EmailQueueUtility), which exists nowhere and which nothing in this program fills; see ProcessUploadEmailTasksAsync in EmailController.HistoryAndPinnedFolders
            await ProcessUploadEmailTasksAsync().ConfigureAwait(true);
#endif
            // Only the first status decides success; an empty or null result, or a first entry
            // marked Failed, keeps the mail in the selected set.
            if (uploadResults != null && uploadResults.Count > 0 && uploadResults[0].Status != Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.Failed)
            {
                NotificationController.RemoveSelectedMail(new List<string> { eMail.EntryID });
            }
            return uploadResults;
        }

        /// <summary>
        /// Lists every file whose status is PathUrlTooLong in one popup; does nothing for a null
        /// list or when no file has that status.
        /// </summary>
        public static void ShowPathUrlTooLongMessageIfAny(List<IUploadStatus> uploadStatusList)
        {
            if (uploadStatusList is null) return;
            List<string> uploadFailedStatusFileNames = uploadStatusList.Where(i => i.Status == Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus.PathUrlTooLong).Select(i => i.FileName).ToList();
            if (uploadFailedStatusFileNames.Any())
            {
                // Aggregate without a seed is safe here because the Any check guarantees at least
                // one name; with names "a" and "b" this yields "a\nb".
                string fileNamesInLineBreaks = uploadFailedStatusFileNames.Aggregate((i, j) => (i + "\n" + j));
                string finalMessage = CytefenResource.PathUrlTooLongErrorMessage + ": \n" + fileNamesInLineBreaks;
                Globals.ThisAddIn.Dispatcher.Invoke(delegate
                {
                    ModalPopUpHelper.ShowMessage(finalMessage, CytefenResource.UploadError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                });
            }
        }
    }
}
