using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Threading;
using AddinExpress.OL;
using Cytefen.Connect.Common;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ADXTools;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.Properties;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Microsoft.Extensions.Logging;
using File = System.IO.File;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        public void HideSuperLoader()
        {
            Dispatcher currentDispatcher = ConnectWpfAppTools.GetCurrentDispatcher();
            // When LoaderViewModel is null, the super-loading flag stays set, so ShowLoader and
            // HideLoader keep returning early.
            if (LoaderViewModel != null)
            {
                currentDispatcher.Invoke(() => LoaderViewModel.IsLoading = false);
                _isSuperLoading = false;
            }
        }

        public void ShowLoader()
        {
            // While the super loader is showing, the normal loader is neither shown nor hidden and
            // no hide timer is started. Only HideSuperLoader clears the flag.
            if (_isSuperLoading) return;
            // Before the form's handle exists, Invoke would throw, so the view model is set on the
            // calling thread instead.
            if (IsHandleCreated)
                Invoke(new Action(() => { LoaderViewModel.IsLoading = true; }));
            else
                LoaderViewModel.IsLoading = true;

            StartTimerToHideLoader();
        }

        public void HideLoader()
        {
            if (_isSuperLoading) return;

            if (IsHandleCreated)
            {
                Invoke(new Action(() => { LoaderViewModel.IsLoading = false; }));
            }
            else
                LoaderViewModel.IsLoading = false;
        }

        private void StartTimerToHideLoader()
        {
            int totalRetryTimeInSeconds = 120;
            try
            {
                // If reading the settings throws, the 120-second default set above is kept and
                // only the error is logged.
                int maxRetries = CytefenConnectSettings.Instance.SettingContactFolderRetryCounter;
                int delay = CytefenConnectSettings.Instance.SettingContactFolderRetryTimeOut;
                // Total wait is retry count times per-retry delay, the delay being in
                // milliseconds; e.g. 10 retries × 12000 ms = 120 s. Integer division truncates, so
                // anything under 1000 ms in total gives 0.
                totalRetryTimeInSeconds = (maxRetries * delay) / 1000;
                // A zero or negative product (unset or non-positive settings) falls back to the
                // 120-second default.
                totalRetryTimeInSeconds = totalRetryTimeInSeconds > 0 ? totalRetryTimeInSeconds : 120;
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
            }

            // The timer is a safety net: if nothing calls HideLoader, the loader still disappears
            // after the same span the drop handler may spend waiting for the target folder.
            _hideLoaderTimer.Interval = TimeSpan.FromSeconds(totalRetryTimeInSeconds);
            // The handler is added on every call and removed only when the timer fires, so calling
            // ShowLoader again before the tick adds another subscription. The first tick removes
            // one of them and stops the timer.
            _hideLoaderTimer.Tick += HideLoaderAndStopTimer;
            _hideLoaderTimer.Start();
        }

        private void HideLoaderAndStopTimer(object sender, EventArgs e)
        {
            HideLoader();
            _hideLoaderTimer.Tick -= HideLoaderAndStopTimer;
            _hideLoaderTimer.Stop();
        }

        protected override Type GetContainerControlType()
        {
            return typeof(MyContainerPane);
        }

        #region Download folder

        private string GetAbsoluteFileUrl(string fileDetails)
        {
            // The input is expected to hold at least two parts split by _splitChar: a relative
            // path first and an absolute URI second. With fewer parts, the indexer throws.
            string[] splitData = fileDetails.Split(_splitChar);
            string filePath = splitData[0];
            filePath = filePath.TrimStart('/');
            Uri url = new Uri(splitData[1]);
            return url.GetLeftPart(UriPartial.Authority).TrimEnd('/') + "/" + filePath;
        }

        #endregion

#if OLDER_VERSION // left out of the build: an older version of the drop on a logged mail's folder (ExplorerUtilities, ItemUploadController and the drop-folder fields exist nowhere); the built handler for TopBarAndContainer.FolderDrop is GrdRecommendedFolderDrop_OnDrop (CytefenAdxOlForm.RecommendationsAndEmailDetails)
        async private void LoggedEmailDetails_OnFolderDrop(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                // The out flag marks a drag with several files. Only a single-file drag with no
                // HTML URL is rejected.
                string htmlFileUrl = ExplorerUtilities.GetHtmlFileUrlFromExplorerDataObject(e.Data, out bool isMultipleFilesSent);

                // When the e-mail is already in the list, the folder data is used at once.
                // Otherwise the code polls below until the drop folder is ready.
                if (_emailAdded)
                {
                    ShowLoader();

                    // Hide TreeView and statusbar after email has been added to list
                    if (isMultipleFilesSent == false && string.IsNullOrEmpty(htmlFileUrl))
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                        HideLoader();
                        return;
                    }

                    // Hide TreeView and statusbar after email has been shown to User
                    HideRecommendationsView();
                    HideEmailLogStatusView();

                    var emailLogEventArgs = new EmailLogEventArgs();
                    emailLogEventArgs.HtmlFileUrl = htmlFileUrl;
                    emailLogEventArgs.DestinationLocation = _droppedFolderPath;
                    if (_selectedFiles != null)
                    {
                        emailLogEventArgs.Attachments = _selectedFiles;
                        emailLogEventArgs.IsNoEmail = _selectedFilesIsNoEmail;
                    }
                    var destinationLocator = string.Empty;
                    // A null property dictionary or a missing key leaves DestinationLocator unset.
                    if (_droppedFolderExtraProperties?.TryGetValue("destinationLocator",
                            out destinationLocator) ?? false)
                    {
                        emailLogEventArgs.DestinationLocator = destinationLocator;
                    }

                    var uploadResults = await ItemUploadController.Instance.LogEmailsToCytefenAsync(emailLogEventArgs);

                    ProcessUploadResults(uploadResults, emailLogEventArgs);
                }
                else
                {
                    int targetFolderRetryCounter = 0;
                    ShowLoader();
                    // Polls up to the configured retry count, waiting the configured timeout each
                    // time, so the wait is at most count × timeout milliseconds. This matches the
                    // hide-loader timer span.
                    while (!_isDropFolderPopulated && targetFolderRetryCounter < CytefenConnectSettings.Instance.SettingContactFolderRetryCounter)
                    {
                        targetFolderRetryCounter++;
                        //To wait until the target folder is populated from dictionary droppedExtraProperties
                        await Task.Delay(CytefenConnectSettings.Instance.SettingContactFolderRetryTimeOut);
                    }

                    if (!_isDropFolderPopulated)
                    {
                        // One last blocking pause before the final check. It runs on the calling
                        // thread, so the UI stalls for 1.5 s.
                        Thread.Sleep(1500); //Delayed response - retry - just before dropping
                    }

                    // Called again because the hide timer may have fired during the wait. It is
                    // ignored while the super loader is up.
                    ShowLoader();

                    if (_isDropFolderPopulated)
                    {
                        // Hide TreeView and statusbar after folder has been dragged
                        Dispatcher.Invoke(HideRecommendationsView);
                        Dispatcher.Invoke(HideEmailLogStatusView);

                        var emailLogEventArgs = new EmailLogEventArgs();
                        emailLogEventArgs.HtmlFileUrl = htmlFileUrl;
                        emailLogEventArgs.DestinationLocation = _droppedFolderPath;
                        if (_selectedFiles != null)
                        {
                            emailLogEventArgs.Attachments = _selectedFiles;
                            emailLogEventArgs.IsNoEmail = _selectedFilesIsNoEmail;
                        }
                        var destinationLocator = string.Empty;
                        if (_droppedFolderExtraProperties?.TryGetValue("destinationLocator", out destinationLocator) ??
                               false)
                        {
                            emailLogEventArgs.DestinationLocator = destinationLocator;
                        }
                        var uploadResults = await ItemUploadController.Instance.LogEmailsToCytefenAsync(emailLogEventArgs);

                        ProcessUploadResults(uploadResults, emailLogEventArgs);
                    }
                    else
                    {
                        // With no folder ready, the drop is refused and the loader is cleared
                        // right away instead of waiting for the timer.
                        e.Effects = System.Windows.DragDropEffects.None;
                        HideLoader();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // The loader is hidden before rethrowing so a failed upload does not leave the
                // spinner up. In an async void handler, the rethrow reaches the synchronization
                // context, not the caller.
                HideLoader();
                _logger.LogError(ex.ToString());
                throw;
            }
        }
#endif

#if OLDER_VERSION // left out of the build: an older version of the recommendation-tree upload (ItemUploadController exists nowhere); the built upload for a drop on a suggested folder is GrdRecommendedFolderDrop_OnDrop (CytefenAdxOlForm.QuickAccessClicks), attached to TopBarAndContainer.TreeViewDrop/TreeViewUploadButtonClick
        async private void TreeView_EmailUploadHandler(object sender, EventArgs e)
        {
            try
            {
                // A cast result of null is passed on as it is when the event args are of another
                // type.
                var emailLogEventArgs = e as EmailLogEventArgs;

                ShowLoader();

                // Hide TreeView and statusbar after email has been added to list
                HideRecommendationsView();
                HideEmailLogStatusView();

                var uploadResults = await ItemUploadController.Instance.LogEmailsToCytefenAsync(emailLogEventArgs);

                ProcessUploadResults(uploadResults, emailLogEventArgs);
            }
            catch (Exception ex)
            {
                HideLoader();
                _logger.LogError(ex.ToString());
                throw;
            }
        }
#endif

        internal void ProcessUploadResults(List<IUploadStatus> uploadResults, EmailLogEventArgs emailLogEventArgs)
        {
            if (uploadResults != null && uploadResults.Count > 0)
            {
                // Only the first result is checked for "already logged". Any further results are
                // taken to be attachments uploaded alongside that e-mail.
                if (uploadResults[0].Status == BaseTypes.UploadStatus.EmailAlreadyLogged)
                {
                    if (uploadResults.Count > 1)
                    {
                        // This flag lets the success notification report attachments only, since
                        // the e-mail itself was already stored.
                        emailLogEventArgs.UploadedOnlyAttachments = true;
                        Invoke(new Action(() =>
                        {
                            // This is only used for attachments getting logged when email already exists
                            ShowLoggedNotification(this, emailLogEventArgs);
                        }));
                    }
                    else
                    {
                        Invoke(new Action(() =>
                        {
                            UcContainer_RefreshHomeScreenEvent(this, emailLogEventArgs);
                        }));
                    }
                }
                else
                {
                    // One result that did not upload successfully turns the whole batch into a
                    // failure notification.
                    var allSuccess = true;
                    foreach (var uploadStatus in uploadResults)
                    {
                        if (uploadStatus.Status != BaseTypes.UploadStatus.UploadedSuccessfully)
                        {
                            allSuccess = false;
                        }
                    }

                    if (allSuccess)
                    {
                        Invoke(new Action(() =>
                        {
                            ShowLoggedNotification(this, emailLogEventArgs);
                        }));
                    }
                    else
                    {
                        Invoke(new Action(() =>
                        {
                            ShowFailureLoggedNotification(this, emailLogEventArgs);
                        }));
                    }
                }
            }
            else
            {
                // A null or empty result list makes no notification; it only refreshes the home
                // screen.
                Invoke(new Action(() =>
                {
                    UcContainer_RefreshHomeScreenEvent(this, emailLogEventArgs);
                }));
            }
        }

        private void RefreshUnLoggedNotification()
        {
            List<UnloggedEmails> refreshUnloggedMaill = NotificationController.GetUnloggedMailsXmlToList();
            Invoke(new Action(() =>
            {
                CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, false);
                // The count is read before the null check below, so a null list throws here inside
                // the Invoke.
                Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.txtNotificationLog.Text = string.Format(CytefenResource.NotificationLog, refreshUnloggedMaill.Count.ToString());
                if (refreshUnloggedMaill != null && refreshUnloggedMaill.Count > 0)
                {
                    ShowNotificationBarStartTimer();
                }
                else
                {
                    HideNotificationBar();
                }
            }));
        }

        public void ShowNotificationBarStartTimer()
        {
            ShowNotificationBar();
            _unloggedMailNotificationtimer.Interval = TimeSpan.FromSeconds(15);
            // The handler is added on each call but the hide method only stops the timer and never
            // removes it, so repeated calls build up duplicate handlers on the same tick.
            _unloggedMailNotificationtimer.Tick += HideNotificationBarAndStopTimer;
            _unloggedMailNotificationtimer.Start();
        }

        private void HideNotificationBarAndStopTimer(object sender, EventArgs e)
        {
            HideNotificationBar();
            _unloggedMailNotificationtimer.Stop();
        }

        private void ShowNotificationBar()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.GridNotificationParent.Visibility = System.Windows.Visibility.Visible;
                // Height is set together with Visibility, and HideNotificationBar resets it to 0,
                // so the bar takes no space when collapsed.
                mainWindow.ucContainer.GridNotificationParent.Height = 59;
            }));
        }

        public void HideNotificationBar()
        {
            try
            {
                Invoke(new Action(() =>
                {
                    mainWindow.ucContainer.GridNotificationParent.Visibility = System.Windows.Visibility.Collapsed;
                    mainWindow.ucContainer.GridNotificationParent.Height = 0;
                }));
            }
            catch (Exception ex)
            {
                // Invoke can fail when the form's handle is gone, for example during shutdown; the
                // error is logged instead of being thrown.
                LoggerUtility.LogError(ex, "ThisAddIn", nameof(HideNotificationBar), _localFileLogger, _logger);
            }
        }

        private void ShowMailStatusTextBarStartTimer()
        {
            ShowMailStatusTextBar();
            _mailStatusTextTimer.Interval = TimeSpan.FromSeconds(15);
            // As with the notification timer, each call adds another Tick handler that is never
            // removed.
            _mailStatusTextTimer.Tick += HideMailStatusTextBarAndStopTimer;
            _mailStatusTextTimer.Start();
        }

        private void ShowExpiryBarStartTimer()
        {
            // The returned task is not awaited, so the timer starts before the licence lookup
            // finishes, and any exception from the lookup is not seen here.
            ShowExpiryBar();
            _showExpiryBarTimer.Interval = TimeSpan.FromSeconds(15);
            _showExpiryBarTimer.Tick += HideExpiryBarAndStopTimer;
            _showExpiryBarTimer.Start();
        }

        private void HideExpiryBarAndStopTimer(object sender, EventArgs e)
        {
            HideExpiryBar();
            _showExpiryBarTimer.Stop();
        }

        private void HideMailStatusTextBarAndStopTimer(object sender, EventArgs e)
        {
            HideMailStatusTextBar();
            _mailStatusTextTimer.Stop();
        }

        private void ShowMailStatusTextBar()
        {
            Invoke(new Action(() => { mainWindow.ucContainer.GridMailStatusTextParent.Visibility = System.Windows.Visibility.Visible; }));
        }

        public void HideMailStatusTextBar()
        {
            Invoke(new Action(() => { mainWindow.ucContainer.GridMailStatusTextParent.Visibility = System.Windows.Visibility.Collapsed; }));
        }

        private async Task ShowExpiryBar()
        {
            var _expiryInfo = await LicenseController.Instance.GetCustomerLicenseExpiriondaysAsync(CytefenConnectContext.Instance.ConnectedCompanyId, CytefenConnectContext.Instance.UserId);

            var expiryAlertText = $"{CytefenResource.License} {CytefenResource.License_Expiring}";

            if (_expiryInfo != null)
            {
                // A negative day count means no warning is shown and the bar is collapsed. Zero
                // picks the "expiring today" wording, and a trial licence gets its own prefix.
                if (_expiryInfo.Days >= 0)
                {
                    if (_expiryInfo.LicenceType == "TRIAL")
                    {
                        expiryAlertText = $"{CytefenResource.License_Trial} {CytefenResource.License_Expiring}";
                        if (_expiryInfo.Days == 0)
                        {
                            expiryAlertText = $"{CytefenResource.License_Trial} {CytefenResource.License_ExpiringToday}";
                        }
                    }
                    else if (_expiryInfo.Days == 0)
                    {
                        expiryAlertText = $"{CytefenResource.License} {CytefenResource.License_ExpiringToday}";
                    }

                    // The resource text may hold a "{0}" placeholder for the remaining days; e.g.
                    // 5 days puts "5" in its place.
                    expiryAlertText = expiryAlertText.Replace("{0}", _expiryInfo.Days.ToString());

                    Invoke(new Action(() =>
                    {
                        // Exceptions while updating the UI are swallowed, so a failed update
                        // leaves the bar as it was and does not break the licence check.
                        try
                        {
                            mainWindow.ucContainer.txtAboutToExpireNotificationLog.Text = expiryAlertText;
                            mainWindow.ucContainer.GridAboutToExpireNotification.Visibility = System.Windows.Visibility.Visible;
                        }
                        catch
                        {
                            // ignored
                        }
                    }));
                }
                else
                {
                    Invoke(new Action(() =>
                    {
                        try
                        {
                            mainWindow.ucContainer.GridAboutToExpireNotification.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        catch
                        {
                            // ignored
                        }
                    }));
                }
            }
            else
            {
                Invoke(new Action(() =>
                {
                    try
                    {
                        mainWindow.ucContainer.GridAboutToExpireNotification.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    catch
                    {
                        // ignored
                    }
                }));
            }
        }

        public void HideExpiryBar()
        {
            Invoke(new Action(() => { mainWindow.ucContainer.GridAboutToExpireNotification.Visibility = System.Windows.Visibility.Collapsed; }));
        }

        /// <summary>
        /// Sets this TaskPanes WPF scale using a LayoutTransform on the surface of the control itself.
        /// </summary>
        /// <param name="scaleFactor">The new scale factor to apply</param>
        private void SetWpfScale(double scaleFactor)
        {
            // xaml-level scale magic happening below
            var finalScaleFactor = scaleFactor * _initialScalingErrorOffset;

            var scaleTransform = new ScaleTransform(
                finalScaleFactor, // WidthScale
                finalScaleFactor // HeightScale
            );
            mainWindow.LayoutTransform = scaleTransform;

            // Set a resource in the App.xaml level for others to get the scale (for example it allows tooltips to be properly sized)
            SizeController.SetScaleFactor(scaleFactor);
            // The same transform object is shared as an application resource so that tooltips and
            // other parts outside this tree scale to match.
            System.Windows.Application.Current.Resources["TooltipScaleTransform"] = scaleTransform;
        }

        private void ADXPowerPointTaskPane1_ADXDPIChanged(object sender, AddinExpress.OL.ADXOlForm.ADXDPIChangedEventArgs e)
        {
            // Make a percentage from the double based on the initial 96 DPI (basis of 100%)
            var scaleFactorPercentage = ((double)e.DPI) / 96;
            SetWpfScale(scaleFactorPercentage);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposal is sent to the WPF application dispatcher so the hosted WPF content is torn
            // down on its owning thread. This blocks if that dispatcher is busy or has shut down.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }));
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(65, 300);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CytefenTaskPane";
            this.Text = "Cytefen Connect";
            this.Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "CytefenConnectEmb.ico"));
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitializePanels()
        {
            mainWindowElementHost = new ElementHost();
            // The child controls are taken from MainWindow here, so bottombar and sidebar are only
            // usable after this method runs.
            mainWindow = new MainWindow();
            bottombar = mainWindow.ucBottomBar;
            sidebar = mainWindow.ucSideBar;
            this.mainWindowElementHost.AutoSize = true;
            this.mainWindowElementHost.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.mainWindowElementHost.Dock = DockStyle.Fill;
            this.mainWindowElementHost.Location = new System.Drawing.Point(0, 0);
            this.mainWindowElementHost.Margin = new System.Windows.Forms.Padding(0);
            this.mainWindowElementHost.Name = "mainWindowElementHost";
            this.mainWindowElementHost.Size = new System.Drawing.Size(65, 800);
            this.mainWindowElementHost.TabIndex = 6;
            this.mainWindowElementHost.Text = "mainWindowElementHost";
            this.mainWindowElementHost.Child = mainWindow;
            Controls.Add(this.mainWindowElementHost);
        }

        #endregion

        private void ShowOKButtonStatus()
        {
            Globals.ThisAddIn.TpControl.ShowFormThreadSafe();
            mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
            sidebar.Visibility = System.Windows.Visibility.Visible;
            sidebar.grdSideBar.Visibility = System.Windows.Visibility.Visible;
        }

        private void HidePinInstructions()
        {
            try
            {
                mainWindow.ucOpenFolder.Visibility = System.Windows.Visibility.Collapsed;
                bottombar.Visibility = System.Windows.Visibility.Collapsed;
                bottombar.grdBottomBar.Visibility = System.Windows.Visibility.Collapsed;
                mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
                sidebar.Visibility = System.Windows.Visibility.Visible;
                sidebar.grdSideBar.Visibility = System.Windows.Visibility.Visible;
            }
            catch
            {

            }
        }

        private void ExceedLicenceMessageWidthChange()
        {
            mainWindow.ucContainer.OfflineCtr.GrdMessageLicensesExceed.Width = SizeController.GetDoubleTaskPaneWidth();
        }

        private void ShowFolderNavigationView()
        {
            mainWindow.ucOpenFolder.openFolderPart.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.StackLocation.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ShowLoggingHistoryView()
        {
            mainWindow.ucHistory.Visibility = System.Windows.Visibility.Visible;
        }

        private void ErrorNotificationBarDesign()
        {
            mainWindow.ucOpenFolder.GrdMessageNotification.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.GrdMessageNotification.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 192, 203));
            mainWindow.ucOpenFolder.txtMessageNotification.Text = CytefenResource.InvalidLink;
        }

        private void ErrorNotificationBarDesignForsubfolder()
        {
            mainWindow.ucOpenFolder.GrdMessageNotification.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.GrdMessageNotification.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 192, 203));
            mainWindow.ucOpenFolder.txtMessageNotification.Text = CytefenResource.InvalidLink;
        }

        private void BottomBarDesign()
        {
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "home";
            ObjMainWindow.ucOpenFolder.IsNavigateFromSearch = false;
            bottombar.btnHome.Background = System.Windows.Application.Current.TryFindResource("ButtonSelected") as SolidColorBrush;
            bottombar.btnHome.Image = System.Windows.Application.Current.TryFindResource("Image-Home-Selected") as ImageSource;
        }

        private void ShowHistoryImage()
        {
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "history";
            bottombar.btnBottomBarHistory.Background = System.Windows.Application.Current.TryFindResource("ButtonSelected") as SolidColorBrush;
            bottombar.btnBottomBarHistory.Image = System.Windows.Application.Current.TryFindResource("Image-History-Selected") as ImageSource;
        }

        private void MetadataNotification()
        {
            // The notification only shows when the active explorer has at least one item selected;
            // otherwise nothing changes, including the history reload.
            if (Globals.ThisAddIn.Application.ActiveExplorer().Selection.Count > 0)
            {
                mainWindow.ucContainer.rectMetadataMessageNotification.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(204, 225, 255));
                mainWindow.ucContainer.GrdMetadataMessageNotification.Visibility = System.Windows.Visibility.Visible;
                mainWindow.ucContainer.GrdMetadataMessageNotification.Height = 60;
                mainWindow.ucContainer.txtMetadataMessageNotification.Text = CytefenResource.MetadataUpdateSuccessMessage;
                mainWindow.ucHistory.LoadLogHistory();
                StartTimer();
            }
        }

        private void HideConversationHeader()
        {
            ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Visible;
            ConversationHeaderViewModel.HeaderInfo = CytefenResource.ConversationHistoryBody;
            mainWindow.ucContainer.GrdConversationCtr.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ShowSelectEmailViewAndHideRecommendations()
        {
            ShowSelectEmailView();
            HideRecommendationsView();
            HideEmailLogStatusView();
            // Clearing the stored ID makes the next selection count as new even when it is the
            // same mail.
            _previouslySelectedMailId = string.Empty;
        }

        private void HideSelectedFilesForUploadPanel()
        {
            mainWindow.ucOpenFolder.SelectedEmails.Clear();
        }
    }
}
