using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.MultipleFileUpload;
using Cytefen.Connect.Resources.Resources;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The multiple-file upload panel of this view (the mails and attachments of the Outlook
    /// selection, listed by RefreshMultipleFileUploadView and sent by UploadMultipleFilesAsync),
    /// its loader, the notice shown after an upload, and the step that turns a drop of several
    /// mails on a quick-access folder into an upload to that folder.
    /// </summary>
    public partial class OpenFolder
    {
        /// <summary>
        /// Height of one row of the upload panel's list.
        /// </summary>
        private const double MultipleFileUploadRowHeight = 24;

        /// <summary>
        /// How long the panel waits for RefreshMultipleFileUploadView to list the files: 25 ticks
        /// of 200 ms.
        /// </summary>
        private const int MultipleFileUploadPanelWaitTicks = 25;

        /// <summary>
        /// Opens the multiple-file upload panel tall enough for fileCountForUpload rows. The pane
        /// starts RefreshMultipleFileUploadView just before without awaiting it, so a timer looks
        /// every 200 ms whether the list is in and opens the panel then; when after five seconds
        /// there is still nothing to upload, the panel stays closed. The task ends when the timer
        /// has decided.
        /// </summary>
        public Task ExpandMultipleFileUploadPanelWithTimer(int fileCountForUpload = 5)
        {
            var decided = new TaskCompletionSource<bool>();
            Dispatcher.Invoke(() =>
            {
                int ticks = 0;
                var timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher) { Interval = TimeSpan.FromMilliseconds(200) };
                timer.Tick += (sender, e) =>
                {
                    ticks++;
                    bool filesListed = MultipleFileUploadViewModel.Files?.Count > 0;
                    if (!filesListed && ticks < MultipleFileUploadPanelWaitTicks)
                    {
                        return;
                    }

                    timer.Stop();
                    grdMultipleFileUpload.DataContext = MultipleFileUploadViewModel;
                    lstMultipleFileUpload.MaxHeight = fileCountForUpload * MultipleFileUploadRowHeight;
                    grdMultipleFileUpload.Visibility = filesListed ? Visibility.Visible : Visibility.Collapsed;
                    decided.TrySetResult(filesListed);
                };
                timer.Start();
            });
            return decided.Task;
        }

        private void ShowMultipleFileUploadLoader()
        {
            Dispatcher.Invoke(() => MultipleFileUploadLoader.Visibility = Visibility.Visible);
        }

        private void HideMultipleFileUploadLoader()
        {
            Dispatcher.Invoke(() => MultipleFileUploadLoader.Visibility = Visibility.Collapsed);
        }

        /// <summary>
        /// Tells under the view that the files were uploaded; the notice hides itself after five
        /// seconds (OpenFolderHideMessageNotificationAndStopTimer).
        /// </summary>
        private void ShowMessageNotificationAndStartTimer()
        {
            Dispatcher.Invoke(() =>
            {
                txtMessageNotification.Text = CytefenResource.UploadFilesSuccess;
                GrdMessageNotification.Visibility = Visibility.Visible;
                StartTimer();
            });
        }

        /// <summary>
        /// A tick in the upload panel changes what can be uploaded.
        /// </summary>
        private void MultipleFileUploadSelection_Click(object sender, RoutedEventArgs e)
        {
            UploadFilesStatusManager.CalculateCanUploadAllFiles();
        }

        /// <summary>
        /// Several mails dropped on a quick-access folder (recent, pinned, most used, company or
        /// my links, Teams): the drop handlers have put the folder into ParentFolderUrl and its
        /// web into ParentWebUrl, and UploadMultipleFilesAsync, called next, sends the rows of the
        /// upload panel (the Outlook selection) to CurrentWebUrl/CurrentFolderUrl. The view then
        /// leaves quick access and opens that folder, once the upload has started.
        /// </summary>
        private void NavigateQuickAccessUploadSelectedMailsToParentFolder()
        {
            CurrentFolderUrl = ParentFolderUrl;
            CurrentWebUrl = ParentWebUrl;
            string folderUrl = ParentFolderUrl;
            Dispatcher.InvokeAsync(() => OpenContainer(folderUrl, folderUrl));
        }

        /// <summary>
        /// The pane shows the outcome of a mail logged from this view as it does for its own
        /// uploads.
        /// </summary>
        private void ProcessUploadResults(List<IUploadStatus> uploadResults, EmailLogEventArgs emailLogEventArgs)
        {
            Globals.ThisAddIn.TpControl.ProcessUploadResults(uploadResults, emailLogEventArgs);
        }
    }
}
