using AddinExpress.OL;
using Cytefen.Connect.Context;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Microsoft.Extensions.Logging;
using System;
using System.Windows;
using Exception = System.Exception;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        #region Notification
        /// <summary>
        /// Each branch is picked by ExpandEventSourceProperty, which names the view to show. Most
        /// branches also store PreviousBottomBarButtonSelection so a later "expand" can return to
        /// the same view.
        /// </summary>
        private async void btnHome_Click(object sender, EventArgs e)
        {
            // Main content is made visible before any branch runs, so branches that only switch
            // inner views depend on it.
            mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucContainer.Visibility = System.Windows.Visibility.Visible;

            ShowBottomBar();
            HideSideBar();
            if(ExpandEventSourceProperty == "sidebarnotification")
            {
                // Remembered as "notification". This value matches no case in the "expand" branch,
                // so a later expand falls through to SelectPreviousSelectedBottomBarButton.
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "notification";
                HideOpenFolderView();
                LoadUnloggedEmail(sender, e);
            }
            else if(ExpandEventSourceProperty == "home")
            {
                // Width changes go through Invoke so the task pane is resized on the form's
                // thread.
                Invoke(new Action(
                    () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));

                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "home";

                // Quick access data is awaited before the home controls are shown, so they appear
                // with their data already loaded.
                await LoadQuickAccessData();

                ShowHomeControlsAndHideSearchResult();
            }
            else if (ExpandEventSourceProperty == "sidebarerrormetadata")
            {
                Invoke(new Action(
                    () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));

                ShowHomeControlsAndHideSearchResult();
                // The metadata error view reuses the home layout. Recommendation and quick access
                // are then collapsed so that only the error and failure message stay in view.
                ShowMetaDataErrorView();
                ShowFailedMessage();
                CollapseRecommendation();
                CollapseQuickAccess();
                HideQuickAccessTopBar();
            }
            else if (ExpandEventSourceProperty == "sidebarmaillogged")
            {
                Invoke(new Action(
                    () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));

                ShowHomeControlsAndHideSearchResult();
                // The argument is passed as a hex colour string without a leading '#'.
                ShowEmailLogSuccessView("EDF5FF");
                CollapseRecommendation();
                CollapseQuickAccess();
                HideQuickAccessTopBar();
            }
            else if(ExpandEventSourceProperty == "expand")
            {
                // The width saved at the last collapse is restored first. Each case below then
                // resizes again for the view it reopens.
                Globals.ThisAddIn.TpControl.Width = Globals.ThisAddIn.PreviousTaskPaneWidth;

                // Contact and navigate use the completely expanded width. Search, setting and
                // history use the normal expanded width.
                if (Globals.ThisAddIn.PreviousBottomBarButtonSelection == "contact")
                {
                    BottomBarClearSelection();
                    HideAllScreens();

                    Invoke(new Action(
                        () => Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth()));


                    mainWindow.ucContactContainer.Visibility = System.Windows.Visibility.Visible;

                    ShowBottomBar();
                    HideBottomBarMessages();
                    BottomBarSelectContact();
                }
                else if (Globals.ThisAddIn.PreviousBottomBarButtonSelection == "search")
                {
                    Invoke(new Action(
                               () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));
                    BottomBarClearSelection();
                    HideAllScreens();
                    ShowBottomBar();
                    ShowSearchTaskPane(sender, e);
                    HideBottomBarMessages();
                }
                else if (Globals.ThisAddIn.PreviousBottomBarButtonSelection == "navigate")
                {
                    Invoke(new Action(
                        () => Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth()));
                    BottomBarClearSelection();
                    HideAllScreens();
                    ShowBottomBar();
                    Globals.ThisAddIn.PreviousBottomBarButtonSelection = "navigate";
                    // The folder selection menus and the empty-folder text are hidden before the
                    // view is shown, so nothing left over from an earlier session appears.
                    mainWindow.ucOpenFolder.grdFolderSelectMenu.Visibility = System.Windows.Visibility.Collapsed;
                    mainWindow.ucOpenFolder.grdMultiSelectMenu.Visibility = System.Windows.Visibility.Collapsed;
                    mainWindow.ucOpenFolder.grdSingleSelectMenu.Visibility = System.Windows.Visibility.Collapsed;
                    mainWindow.ucOpenFolder.txtBlockNoItem.Visibility = System.Windows.Visibility.Collapsed;
                    mainWindow.ucOpenFolder.Visibility = System.Windows.Visibility.Visible;

                    Invoke(new Action(() => Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth()));
                    // The completely expanded width is stored so that a later "expand" restores
                    // this same size on line 69.
                    Globals.ThisAddIn.PreviousTaskPaneWidth = SizeController.GetCompletelyExpandedTaskPaneWidth();

                    // The current folder view is reloaded before the bottom bar messages are
                    // hidden.
                    await mainWindow.ucOpenFolder.LoadCurrentView();
                    HideBottomBarMessages();
                }
                else if (Globals.ThisAddIn.PreviousBottomBarButtonSelection == "setting")
                {
                    Invoke(new Action(
                        () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));
                    BottomBarClearSelection();
                    HideAllScreens();
                    ShowBottomBar();
                    mainWindow.ucSetting.Visibility = System.Windows.Visibility.Visible;
                    BottomBarSelectSettings();
                }
                else if (Globals.ThisAddIn.PreviousBottomBarButtonSelection == "history")
                {
                    Invoke(new Action(
                                () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));
                    BottomBarClearSelection();
                    HideAllScreens();
                    ShowBottomBar();
                    mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
                    mainWindow.ucHistory.Visibility = System.Windows.Visibility.Visible;
                    BottomBarSelectHistory();
                    // ConfigureAwait(false) can resume this method off the UI thread. The return
                    // right after it makes sure no UI work runs once the await completes.
#if OLDER_VERSION // left out of the build: drains the send/archive upload queue of an older version (EmailController.ProcessUploadEmailTasksAsync, left out: EmailQueueUtility exists nowhere and nothing fills it)
                    await EmailController.ProcessUploadEmailTasksAsync().ConfigureAwait(false);
#endif
                    return;
                }
                else
                {
                    // The fallback for any other stored selection, including "home" and
                    // "notification".
                    SelectPreviousSelectedBottomBarButton();
                    await LoadQuickAccessData().ConfigureAwait(false);
                }
            }
            else if (ExpandEventSourceProperty == "history")
            {
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "history";

                Invoke(new Action(
                               () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));
                BottomBarClearSelection();
                HideAllScreens();
                ShowBottomBar();
                mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
                mainWindow.ucHistory.Visibility = System.Windows.Visibility.Visible;
                BottomBarSelectHistory();
                // The history list is loaded before pending uploads run, so the user sees the log
                // while the queued emails are processed.
                mainWindow.ucHistory.LoadLogHistory();
                // This is the last statement in the branch. The continuation may not run on the UI
                // thread, so the return keeps any later code from touching controls.
#if OLDER_VERSION // left out of the build: drains the send/archive upload queue of an older version (EmailController.ProcessUploadEmailTasksAsync, left out: EmailQueueUtility exists nowhere and nothing fills it)
                await EmailController.ProcessUploadEmailTasksAsync().ConfigureAwait(false);
#endif
                return;
            }
            else if (ExpandEventSourceProperty == "setting")
            {
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "setting";

                Invoke(new Action(
                               () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));
                BottomBarClearSelection();
                HideAllScreens();
                ShowBottomBar();
                mainWindow.ucSetting.Visibility = System.Windows.Visibility.Visible;
                mainWindow.ucSetting.GetSettings(CytefenConnectContext.Instance.UserEmailId);
                BottomBarSelectSettings();
            }
            else if (ExpandEventSourceProperty == "contact")
            {
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "contact";
                BottomBarClearSelection();
                HideAllScreens();

                Invoke(new Action(
                    () => Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth()));

                mainWindow.ucContactContainer.Visibility = System.Windows.Visibility.Visible;
                ShowBottomBar();
                HideBottomBarMessages();
                BottomBarSelectContact();

                //Load the result once when the contact button clicked
                if (string.IsNullOrEmpty(mainWindow.ucContactContainer.SelectedDetailsId.Text.Trim()))
                    mainWindow.ucContactContainer.LoadResult(CytefenResource.All, false);

                // Export visibility is read from settings every time the view opens, so a changed
                // setting takes effect on the next open.
                mainWindow.ucContactContainer.ExportContactButton.Visibility = CytefenConnectSettings.Instance.ShowExportValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;


            }
            else
            {
                HideNotificationBar();
            }
        }

        /// <summary>
        /// The button's DataContext is expected to be a Location. Its Url may be relative to the
        /// site.
        /// </summary>
        private async void btnOpenFolderTasks_Click(object sender, EventArgs e)
        {
            mainWindow.ucOpenFolder.openFolderPart.Visibility = System.Windows.Visibility.Visible;

            var loc = ((FrameworkElement)((RoutedEventArgs)e).Source).DataContext as Cytefen.Connect.ViewModel.Location;
            var Url = loc.Url;
            // A Url starting with "/" is relative and gets WebUrl prepended. For example, WebUrl W
            // and Url "/docs/a" give W + "/docs/a". Any other Url is used as it stands.
            if (Url.StartsWith("/"))
            {
                Url = loc.WebUrl + Url;
            }

            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(Url, loc.DisplayName);

            // Folder parts are made visible again after the open completes, and the search result
            // grid is collapsed so the opened container replaces it.
            mainWindow.ucOpenFolder.openFolderPart.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.StackLocation.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region BeforeUploadStatus

        /// <summary>
        /// Runs after an import. The panel switches to history and then processes the pending
        /// uploads.
        /// </summary>
        private async void Lormenex_AfterImportEvent(object sender, EventArgs e)
        {
            // This is an async void handler, so an exception escaping it would not reach the
            // caller. The catch logs the exception instead of letting it propagate.
            try
            {
                // The progress bar is shown first so it stays visible while the screens are reset
                // and uploads run.
                ShowProgressBar();
                HideSideBar();
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "history";
                BottomBarClearSelection();
                HideAllScreens();

                Invoke(new Action(
                    () => Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth()));

                mainWindow.MainContent.Visibility = System.Windows.Visibility.Visible;
                mainWindow.ucHistory.LoadLogHistory();
                // History visibility is set through Invoke so it is applied on the form's thread.
                Invoke(new Action(() =>
                {
                    mainWindow.ucHistory.Visibility = System.Windows.Visibility.Visible;
                }));
                ShowBottomBar();
                BottomBarSelectHistory();
                // Awaited last, so the history view and bottom bar are already in place while the
                // uploads run.
#if OLDER_VERSION // left out of the build: drains the send/archive upload queue of an older version (EmailController.ProcessUploadEmailTasksAsync, left out: EmailQueueUtility exists nowhere and nothing fills it)
                await EmailController.ProcessUploadEmailTasksAsync().ConfigureAwait(false);
#endif
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,ex.Message);
            }
        }
        #endregion
    }
}
