using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;
using System.Windows;
using Window = System.Windows.Window;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls;
using System.Windows.Media;
using Cytefen.Connect.Context;
using Cytefen.Connect.Common;
using Microsoft.Extensions.Logging;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Specialized;
using Cytefen.Connect.LoggerHelp;
using System.Windows.Documents;
using Cytefen.Restful.Shenanigans;
using Newtonsoft.Json;
using Cytefen.SharePoint.Abstractions;
using Cytefen.UrlUtilities;
using System.Runtime.Caching;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Resources;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.LocationData.SharePoint;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.Query;
using Microsoft.Win32;
using Cytefen.Logging.BaseInterfaces;
using Cytefen.Location;
using Cytefen.Connect.Azure.Base;
using Cytefen.Xml.Tools;
using Telerik.Windows.Data;
using Cytefen.Connect.Outlook.VSTOAddIn.Properties;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Toolkit.Diagnostics;
using System.Windows.Automation;
using static Cytefen.Connect.LoggerHelp.GetCallerName;
using AddinExpress.OL;
using System.Windows.Controls.Primitives;
using Serilog;

using EventArgs = System.EventArgs;
using Grid = System.Windows.Controls.Grid;
using System.Runtime.InteropServices;
using DataGrid = System.Windows.Controls.DataGrid;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// This class is the main control class that hosts the wpf control to the task pane
    /// </summary>
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        /// <summary>
        /// Occurs when user double clicks on node from folder navigation ccontrol.
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private void ShowOpenFolderViewCompanyLinkFromNavigateFolderDoubleClick(object sender, EventArgs e)
        {
            // The loader hides as soon as the async void chain reaches its first await, not when
            // the folder has finished loading.
            Globals.ThisAddIn.TpControl.ShowLoader();
            ShowOpenFolderViewFromNavigateCompanylinkFolder(e);
            Globals.ThisAddIn.TpControl.HideLoader();
        }
        /// <summary>
        /// Occurs when user double clicks on node from folder navigation ccontrol.
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private void ShowOpenFolderViewMyLinkFromNavigateFolderDoubleClick(object sender, EventArgs e)
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
            // This only catches exceptions thrown before the first await. Later failures are
            // caught inside ShowOpenFolderViewFromNavigateFolder.
            try
            {
                ShowOpenFolderViewFromNavigateMylinkFolder(e);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
            finally
            {
                Globals.ThisAddIn.TpControl.HideLoader();
            }
        }

        /// <summary>
        /// Occurs when user double clicks on node from folder navigation ccontrol.
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private void ShowOpenFolderViewTeamsFromNavigateFolderDoubleClick(object sender, EventArgs e)
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
            ShowOpenFolderViewFromNavigateTeamsFolder(e);
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// Handles ucNavigateFolder Double click
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private void ShowOpenFolderViewFromNavigateFavFolderDoubleClick(object sender, EventArgs e)
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
            ShowOpenFolderViewFromNavigateFavFolder(e);
            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// Handles ucOpenFolder back button Click
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private void NavigateFolderViewButtonBackEventClick(object sender, EventArgs e)
        {
            // The back action is split from the handler so that ClearUi can reuse it.
            NavigateFolderViewButtonBackEvent();
        }
        /// <summary>
        /// on back button click show the home screen
        /// </summary>
        private void NavigateFolderViewButtonBackEvent()
        {
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.StackSearchRefiner.Visibility = Visibility.Hidden;
            // Clearing the URL stops the next open from reusing the previous folder.
            mainWindow.ucOpenFolder.CurrentFolderUrl = string.Empty;
            mainWindow.ucOpenFolder.TelerikSearchGrid.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.SearchTermTextBox.Text = string.Empty;
            mainWindow.ucOpenFolder.btnSearchExplorerBack.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.txtBlockNoItem.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handles ucQuickAccess QuickAccessFolderDrop Event
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private void UcQuickAccess_QuickAccessFolderDropEvent(object sender, EventArgs e)
        {
            // A null folder is passed for an upload of the selected mails to the parent folder.
            mainWindow.ucOpenFolder.UploadSelectedMailsToParentFolder(null);
        }

        #region Event Methods
        /// <summary>
        /// Handles ucOpenFolder ShowLoggedMessage Event
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private async void UcOpenFolder_ShowLoggedMessage(object sender, EventArgs e)
        {
            // This compares exact types, so a subclass of EmailLogEventArgs takes the else branch
            // and is processed with an empty mail id.
            if (e.GetType() == typeof(EmailLogEventArgs))
            {
                // A log from the notification panel reloads the whole unlogged-mail list from its
                // XML store instead of refreshing the status of one mail.
                if (((EmailLogEventArgs)e).IsFromNotificationPanel)
                {
                    CytefenCommon.ReloadUnloggedMail(NotificationController.GetUnloggedMailsXmlToList(), true);
                }
                else
                {
                    await ProcessEmailStatus(((EmailLogEventArgs)e).MailId).ConfigureAwait(false);
                }
            }
            else
            {
                // Without a mail id, the status is processed with an empty string.
                await ProcessEmailStatus(string.Empty).ConfigureAwait(false);
            }

            // After ConfigureAwait(false) the code may no longer be on the UI thread, so Invoke
            // marshals the notice update to the form's thread.
            Invoke(() =>
            {
                mainWindow.ucOpenFolder.GrdMessageNotification.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.txtMessageNotification.Text = Resources.Resources.CytefenResource.MetadataMultipleUpdateNotification;
            });
            OpenFolderStartTimer();
        }
        private void OpenFolderStartTimer()
        {
            // The notice stays up for five seconds. The Tick handler stops the timer on its first
            // tick, so each start hides the notice once.
            _timer.Interval = TimeSpan.FromSeconds(5);
            // This handler is attached on every call and never detached in this class.
            _timer.Tick += OpenFolderHideMessageNotificationAndStopTimer;
            _timer.Start();
        }
        /// <summary>
        /// This runs on the timer's tick. Invoke moves the visibility change to the form's thread,
        /// and any failure is logged instead of being thrown from the tick.
        /// </summary>
        private void OpenFolderHideMessageNotificationAndStopTimer(object sender, EventArgs e)
        {
            try
            {
                Invoke(() =>
                {
                    mainWindow.ucOpenFolder.GrdMessageNotification.Visibility = Visibility.Hidden;
                });
                _timer.Stop();
            }
            catch (Exception ex)
            {
                LoggerUtility.LogError(ex, nameof(CytefenAdxOlForm), nameof(OpenFolderHideMessageNotificationAndStopTimer), _localFileLogger, _logger);
            }
        }

        /// <summary>
        /// Handles ucOpenFolder FailureLoggedMessage Event
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private async void UcOpenFolder_FailureLoggedMessage(object sender, EventArgs e)
        {
            if (e.GetType() == typeof(EmailLogEventArgs))
            {
                await ProcessEmailStatus(((EmailLogEventArgs)e).MailId).ConfigureAwait(false);
            }
            else
            {
                await ProcessEmailStatus(string.Empty).ConfigureAwait(false);
            }
            // This runs after the awaited status update, which may have resumed off the UI thread,
            // so the notice is set through Invoke.
            Invoke(() =>
            {
                mainWindow.ucOpenFolder.GrdMessageNotification.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.txtMessageNotification.Text = Resources.Resources.CytefenResource.MetadataMultipleUpdateNotification;
            });

            OpenFolderStartTimer();
            // The log history is refreshed only after the notice is shown and its timer started,
            // so a slow refresh does not delay the notice.
            await EmailController.RefreshLogHistoryAsync().ConfigureAwait(false);
        }

        private void DownloadActionClick(object sender, EventArgs e)
        {
            DownloadAction(sender, e);
        }

        private async void DownloadAction(object sender, EventArgs e)
        {
            try
            {
                var fileLocationPathList = mainWindow.ucOpenFolder.FileLocationPathList;
                // Only the first selected path is opened in the browser; any further selections
                // are ignored.
                if (fileLocationPathList != null && fileLocationPathList.Count > 0)
                {
                    var relativeFilePath = fileLocationPathList[0];
                    var absoluteFileUri = GetAbsoluteFileUrl(relativeFilePath); //Get the absolute file path of the file

                    DownloadHelper.OpenBrowserWithFileURI(absoluteFileUri);
                }
            }
            catch (WebException webException)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()}, {webException.GetExceptionMessageWithInner()}");
            }
            catch (Exception error)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()}, {error.ToStringWithInner()}");
            }
            finally
            {
                // The progress circle is hidden in every outcome, including when nothing was
                // selected or the URL could not be built.
                Globals.ThisAddIn.TpControl.HideProgressBar();
            }
        }

        /// <summary>
        /// Extracts File name from String
        /// </summary>
        /// <param name="fileDetails">The string to be manipulated to get the file</param>
        /// <returns>The file name</returns>
        private string GetTheFileName(string fileDetails)
        {
            // This returns the text after the last '/'. Example: "Shared/Docs/a.pdf" gives
            // "a.pdf". A string without '/' comes back whole, and one ending in '/' gives an empty
            // string.
            return fileDetails.Split('/').Last();
        }

        private void OpenActionClick(object sender, EventArgs e)
        {
            var fileLocationPathList = mainWindow.ucOpenFolder.FileLocationPathList;
            // A null or empty selection does nothing; only the first path is opened.
            if (fileLocationPathList != null)
            {
                if (fileLocationPathList.Count > 0)
                {
                    var relativeFilePath = fileLocationPathList[0];
                    var absoluteFileUrl = GetAbsoluteFileUrl(relativeFilePath); //Get the absolute file path of the file
                    // The file associations come from the add-in, so the file opens in the
                    // application registered for its extension.
                    FileOpeningHelper.OpenFile(Globals.ThisAddIn.FileAssociations,absoluteFileUrl,"");
                }
            }
        }

        private async void CopyActionClick(object sender, EventArgs e)
        {
            await CopyActionAsync(e).ConfigureAwait(false);
        }

        private async Task CopyActionAsync(EventArgs e)
        {
            try
            {
                var fileLocationPathList = mainWindow.ucOpenFolder.FileLocationPathList;
                // The selection list only decides whether to copy anything. The paths actually
                // copied come from GetFileAbsolutePathCollectionAsync; the clipboard is set back on
                // the UI thread, the only one it accepts.
                if (fileLocationPathList != null && fileLocationPathList.Count > 0)
                    AddFilesToClipBoard(await CytefenCommon.GetFileAbsolutePathCollectionAsync());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Extracts the file extension from a File name
        /// </summary>
        /// <param name="fileDetails">The file name</param>
        /// <returns>The File extension</returns>
        private string GetTheExtension(string fileDetails)
        {
            // This takes the text before the first _splitChar, then the part after its last dot.
            // Example: "a.b.pdf" gives "pdf". A name with no dot is returned whole.
            var name = fileDetails.Split(_splitChar)[0].Split('.');
            var extension = name[name.Length - 1];
            return extension;
        }

        /// <summary>
        /// Adds the list of file paths to clip board
        /// </summary>
        /// <param name="filePaths">The list of file paths to be copied</param>
        private void AddFilesToClipBoard(StringCollection filePaths)
        {
            try
            {
                // WPF rejects a null or empty drop list with an exception. Any failure here is
                // logged and reported to the user with the generic error message.
                System.Windows.Clipboard.SetFileDropList(filePaths);
            }
            catch (Exception error)
            {
                _logger.LogError(error.ToString());
                // The error popup is shown through Invoke and is parented to the current Outlook
                // window handle.
                Invoke(() =>
                {
                    ModalPopUpHelper.ShowMessage(Resources.Resources.CytefenResource.GenericErrorMessage,
                        Resources.Resources.CytefenResource.Error,
                        Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                });
            }
        }
        #region Event Navigate
        /// <summary>
        /// This is async void, so callers return at its first await and cannot observe when it
        /// finishes. Exceptions are caught and logged here.
        /// </summary>
        private async void ShowOpenFolderViewFromNavigateFolder(EventArgs e)
        {
            try
            {
                mainWindow.ucOpenFolder.Visibility = Visibility.Visible;

                // The history grid is given "CreatedOn", "LogDate" and "Descending" before the
                // link grids refresh.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                await mainWindow.ucOpenFolder.LogHistoryGrid.SortingAndGroupingGrid("CreatedOn", "LogDate", "Descending");
#endif
                // The six link grids are refreshed one after another, each awaited, in the same
                // order used by the other open-folder paths.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                await mainWindow.ucOpenFolder.FavoritesGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.RecentGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.CompanylinksGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.MylinksGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.TeamsGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.PinnedGridNFM.RefreshGridView();
#endif

#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                if (e is ADXBeforeFolderSelectEventArgs)
                {
                    ADXBeforeFolderSelectEventArgs ev = e as ADXBeforeFolderSelectEventArgs;
                    CytefenNavigateFolder selectedFolder = ev.Folder;

                    // A null folder shows the empty view. A placeholder named "All" is then
                    // created so the metadata calls below still have an object to work with.
                    if (selectedFolder == null)
                    {
                        await ShowEmptyOpenFolderView(e);
                        selectedFolder = new CytefenNavigateFolder();
                        selectedFolder.FolderName = "All";
                    }
                    else if (selectedFolder.FolderPath != - 1)
                    {
                        selectedFolder = await mainWindow.ucOpenFolder.FavoritesGridNFM.GetRecentFavoriteOrTeamFolderDetail(selectedFolder.FolderPath);
                        MetaDataController.AddProvidersFromFolder(selectedFolder);
                    }

                    // Refresh the metadata panel
                    MetaDataController.MetaDataControlRefresh(selectedFolder.AbsoluteUrl, selectedFolder.MdsgId, true);

                    // Set the metadata grid
                    MetaDataController.SetRefreshMetaDataGrids(selectedFolder.Folder, true);

                    //for multiple mail upload we should not update the recent link table
                    if (!selectedFolder.IsMultiUpload && !mainWindow.ucOpenFolder.IsOpenFolderInWizardMode)
                    {
                        mainWindow.ucOpenFolder.FavoritesGridNFM.CheckAndInsertRecentLinks(selectedFolder);
                    }
                    //Insert Enterprise search folder in RecentFolders table.
                    if (MetaDataController.IsEnterpriseSearchFolder(selectedFolder.FolderPath.ToString()) && !string.IsNullOrEmpty(MetaDataController.EnterpriseSearchQuery))
                    {
                        selectedFolder.FolderName = MetaDataController.EnterpriseSearchTitle;
                        selectedFolder.AbsoluteUrl = MetaDataController.EnterpriseSearchQuery;
                        selectedFolder.IsES = true;
                        selectedFolder.ESQuery = MetaDataController.EnterpriseSearchQuery;
                        mainWindow.ucOpenFolder.FavoritesGridNFM.CheckAndInsertRecentLinks(selectedFolder);
                    }
                }
#endif
                mainWindow.ucOpenFolder.BtnCloseExplorer.Visibility = Visibility.Visible;
                // This clears the search-origin flag that
                // ShowOpenFolderViewForMultipleMailUploadFromSearch sets.
                if (mainWindow.ucOpenFolder.IsNavigateFromSearch == true)
                {
                    mainWindow.ucOpenFolder.IsNavigateFromSearch = false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()} Error Message: {ex.ToString()}");
                // The folder name is logged with the null-conditional operator, so a null folder
                // still produces a log line.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                if (e is ADXBeforeFolderSelectEventArgs)
                {
                    ADXBeforeFolderSelectEventArgs ev = e as ADXBeforeFolderSelectEventArgs;
                    CytefenNavigateFolder selectedFolder = ev.Folder;
                    _logger.LogError($@"{GetCallerName.MemberFileAndLine()} Invalid folder : {selectedFolder?.FolderName}, Exception: {ex.ToString()}");
                }
#endif
            }
        }

        internal async Task<bool> ConfirmDeleteAndReloadPinnedFoldersAsync(string folderAbsoluteUrl)
        {
            bool confirmed = false;
            try
            {
                // This logs before the delete runs, so confirmed is always false at this point.
                _logger.LogInformation($@"{GetCallerName.MemberFileAndLine()}: confirmed={confirmed}, folderToDelete=''");

                // The pane asks, unpins and reloads the pinned list.
                confirmed = await HandleDeletePinnedFolderAsync(folderAbsoluteUrl).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()} :Error while opening sub folder {ex}");
            }

            // This returns false when the delete throws; otherwise it returns the result of
            // HandleDeletePinnedFolderAsync.
            return confirmed;
        }

        private async void ShowOpenFolderViewFromNavigateFavFolder(EventArgs e)
        {
            // The call is not awaited. This method returns while the folder view is still loading.
            ShowOpenFolderViewFromNavigateFolder(e);
        }
        private async void ShowOpenFolderViewFromNavigateCompanylinkFolder(EventArgs e)
        {
            // The tab is selected right after the load starts, not after it completes.
            ShowOpenFolderViewFromNavigateFolder(e);
            // Tab index 1 is used for company links, 4 for my links and 5 for teams.
            mainWindow.ucOpenFolder.SelectNavigateTabItem(1);
        }
        private async void ShowOpenFolderViewFromNavigateMylinkFolder(EventArgs e)
        {
            // Here the tab is selected before the load starts, which is the reverse of the
            // company-link order.
            mainWindow.ucOpenFolder.SelectNavigateTabItem(4);
            ShowOpenFolderViewFromNavigateFolder(e);
        }
        private async void ShowOpenFolderViewFromNavigateTeamsFolder(EventArgs e)
        {
            mainWindow.ucOpenFolder.SelectNavigateTabItem(5);
            ShowOpenFolderViewFromNavigateFolder(e);
        }
        #endregion
        /// <summary>
        /// Handles btnHistory Click Event, to show the LogHistory Pane
        /// </summary>
        /// <param name="sender">reference of the object that raised the event.</param>
        /// <param name="e">Event Data passed by the event</param>
        private async void LoadHistoryPane(object sender, EventArgs e)
        {
            try
            {
                // The history is refreshed before any screen is switched, so a failed refresh
                // leaves the current screen in place.
                await EmailController.RefreshLogHistoryAsync().ConfigureAwait(false);
                BottomBarClearSelection();
                BottomBarSelectHistory();
                HideAllScreens();
                ShowBottomBar();
                // After ConfigureAwait(false) this may be on a pool thread, so the history control
                // is updated through its own Dispatcher.
                mainWindow.ucHistory.Dispatcher.Invoke(() =>
                {
                    mainWindow.ucHistory.LoadLogHistoryControls();
                });
                mainWindow.ucHistory.Dispatcher.Invoke(() =>
                {
                    mainWindow.ucHistory.Visibility = Visibility.Visible;
                });
                HideBottomBarMessages();
            }
            catch (Exception ex)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()} Error Message: {ex}");
            }
            finally
            {
                // If the history pane did not become visible, for example because a step above
                // threw, the home screen is restored instead of leaving the pane blank.
                mainWindow.ucHistory.Dispatcher.Invoke(() =>
                {
                    if (mainWindow.ucHistory.Visibility != Visibility.Visible)
                    {
                        ObjMainWindow.ucContainer.Visibility = Visibility.Visible;
                        LoadSelectedEmailDetails();
                        BottomBarClearSelection();
                        BottomBarSelectHome();
                        ShowSearchPanel();
                        ShowNavigateView();
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                        mainWindow.ucContainer.BottomBarSettings.pnlPinned.Visibility = Visibility.Visible;
                        mainWindow.ucContainer.BottomBarSettings.pinnedsplitter.Visibility = Visibility.Visible;
                        mainWindow.ucContainer.grdSearchExplorerResult.Customise();
#endif
                    }
                });
            }
        }
        /// <summary>
        /// To load Contact panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadContactPane(object sender, EventArgs e)
        {
            // The contact pane takes the fully expanded task-pane width. The width change goes
            // through Invoke because it is a Windows Forms property.
            HideSideBar();
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "contact";
            BottomBarClearSelection();
            HideAllScreens();
            Invoke(() =>
            {
                Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth();
            });
            mainWindow.MainContent.Visibility = Visibility.Visible;
            mainWindow.ucContactContainer.Visibility = Visibility.Visible;
            // reload contact
            if (string.IsNullOrEmpty(mainWindow.ucContactContainer.SelectedDetailsId.Text.Trim()))
            {
                mainWindow.ucContactContainer.LoadResult(Resources.Resources.CytefenResource.All, false);
            }
            // The export button follows the ShowExportValue setting and is collapsed, not just
            // hidden, when the setting is off.
            mainWindow.ucContactContainer.ExportContactButton.Visibility = CytefenConnectSettings.Instance.ShowExportValue ? Visibility.Visible : Visibility.Collapsed;
            ShowBottomBar();
            HideBottomBarMessages();
            BottomBarSelectContact();
        }

        #endregion
        #region Event Fncs

        /// <summary>
        /// Hides the All the controls from the control task-pane
        /// </summary>
        private void HideAllScreens()
        {
            // The four main screens are hidden first, then the open-folder view, which uses its
            // own Invoke.
            Invoke(() =>
            {
                mainWindow.ucContainer.Visibility = Visibility.Hidden;
                mainWindow.ucContactContainer.Visibility = Visibility.Hidden;
                mainWindow.ucSetting.Visibility = Visibility.Hidden;
                mainWindow.ucHistory.Visibility = Visibility.Hidden;
            });
            HideOpenFolderView();
        }

        /// <summary>
        /// Shows the Home controls and hides the Search Result controls
        /// </summary>
        private void ShowHomeControlsAndHideSearchResult()
        {
            // The home controls are shown first, then the selected email's details are loaded into
            // them.
            ShowHomeControls();
            LoadSelectedEmailDetails();
        }

        /// <summary>
        /// Shows All the controls related to the home page
        /// </summary>
        private void ShowHomeControls()
        {
            BottomBarClearSelection();
            BottomBarSelectHome();
            ShowScrollOthers();
            ShowBorderGridDrop();
            ShowSearchPanel();
            ShowNavigateView();
            HideQuickAccessTopBar();
            HideEmailLogStatusView();
            HideMetaDataErrorView();
            HideMetadataParentGrid();
            HideMetaDataPanel();
            HideSearchResult();
            HideOpenFolderView();
            ShowBottomBar();
            HideUnloggedEmailPanel();
            HideTreeView();
        }
        private async void ShowOpenFolderView(EventArgs e)
        {
            // The active WPF window is activated first. The main window's native handle is then
            // brought to the foreground so the open-folder view gets focus.
            var nowWindow = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            if (nowWindow != null)
            {
                nowWindow.Activate();
                nowWindow.Focus();
            }
#if OLDER_VERSION // left out of the build: SWindowsHelper exists nowhere (CytefenRibbon.SetForegroundWindow is the same call), and mainWindow is a UserControl hosted in this pane, not a Window with a handle of its own
            SWindowsHelper.SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this.mainWindow).Handle);
#endif

            HideMessageNotification();
            mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            ButtonsNOpenFolderChangesOnFolderNavigate();
#endif
            // The folder tree is emptied before the grids refresh so the previous folder's nodes
            // are not shown.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            await NavigateController.EmptyTreeViewForOpenFolderAsync();
#endif

            // Refresh the favourite list
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            await mainWindow.ucOpenFolder.FavoritesGridNFM.RefreshGridView();
            await mainWindow.ucOpenFolder.RecentGridNFM.RefreshGridView();
#endif

#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            if (e is ADXBeforeFolderSelectEventArgs)
            {
                ADXBeforeFolderSelectEventArgs ev = e as ADXBeforeFolderSelectEventArgs;
                CytefenNavigateFolder selectedFolder = ev.Folder;
                // A null folder gets the same placeholder handling as in
                // ShowOpenFolderViewFromNavigateFolder, but without that method's try/catch.
                if (selectedFolder == null)
                {
                    await ShowEmptyOpenFolderView(e);
                    selectedFolder = new CytefenNavigateFolder();
                    selectedFolder.FolderName = "All";
                }
                else if (selectedFolder.FolderPath != -1)
                {
                    selectedFolder = await mainWindow.ucOpenFolder.FavoritesGridNFM.GetRecentFavoriteOrTeamFolderDetail(selectedFolder.FolderPath);
                    MetaDataController.AddProvidersFromFolder(selectedFolder);
                }

                // Refresh the metadata panel
                MetaDataController.MetaDataControlRefresh(selectedFolder.AbsoluteUrl, selectedFolder.MdsgId, false);

                // Set the metadata grid
                MetaDataController.SetRefreshMetaDataGrids(selectedFolder.Folder, false);

                //for multiple mail upload we should not update the recent link table
                if (!selectedFolder.IsMultiUpload && !mainWindow.ucOpenFolder.IsOpenFolderInWizardMode)
                {
                    mainWindow.ucOpenFolder.FavoritesGridNFM.CheckAndInsertRecentLinks(selectedFolder);
                }
                if (MetaDataController.IsEnterpriseSearchFolder(selectedFolder.FolderPath.ToString()) && !string.IsNullOrEmpty(MetaDataController.EnterpriseSearchQuery))
                {
                    selectedFolder.FolderName = MetaDataController.EnterpriseSearchTitle;
                    selectedFolder.AbsoluteUrl = MetaDataController.EnterpriseSearchQuery;
                    selectedFolder.IsES = true;
                    selectedFolder.ESQuery = MetaDataController.EnterpriseSearchQuery;
                    mainWindow.ucOpenFolder.FavoritesGridNFM.CheckAndInsertRecentLinks(selectedFolder);
                }
            }
#endif
            // The folder the args carry (the list item they were raised from) is opened in the view.
            await OpenLocationFromArgsAsync(e);
            if (mainWindow.ucOpenFolder.IsNavigateFromSearch == true)
            {
                mainWindow.ucOpenFolder.IsNavigateFromSearch = false;
            }

        }

        /// <summary>
        /// Opens in the open-folder view the location of the item the routed args were raised on (the
        /// DataContext of their OriginalSource): a recent folder, a suggestion, a pinned folder, a team, a
        /// company or personal link, or a logged mail. Args wrapped in MultipleMailUploadEventArgs carry the
        /// unfiled mails, which the upload panel then lists in place of the selected mails. Any other source
        /// opens nothing.
        /// </summary>
        private async Task OpenLocationFromArgsAsync(EventArgs e)
        {
            try
            {
                var wrapped = e as MultipleMailUploadEventArgs;
                var item = (((wrapped?.OriginalEventArgs ?? e) as RoutedEventArgs)?.OriginalSource as FrameworkElement)?.DataContext;
                // A suggested folder (013 TreeView) or a folder's menu (FolderNameMenu) stands for its folder.
                item = (item as Cytefen.Connect.WpfControls.Recommendations.TreeView)?.FolderName ?? (item as Cytefen.Connect.WpfControls.FolderNameMenu)?.FolderNameDetails ?? item;
                string url;
                string title;
                ViewModel.Favorite favorite = null;
                bool isNavigateFromSearch = false, isFromTeams = false;
                switch (item)
                {
                    case IFolderName folder:
                        url = folder.LogLocationPath;
                        title = folder.LogLocationName;
                        break;
                    case ViewModel.LogSuggestionData suggestion:
                        url = suggestion.LoglocationPath;
                        title = suggestion.LoglocationName;
                        break;
                    case Cytefen.Connect.ViewModel.Location location:
                        // A site-relative Url gets the WebUrl in front.
                        url = location.Url.StartsWith("/") ? location.WebUrl + location.Url : location.Url;
                        title = location.DisplayName;
                        break;
                    case Team team:
                        url = team.LibraryUrl;
                        title = team.Name;
                        isFromTeams = true;
                        break;
                    case Cytefen.Connect.WpfControls.Settings.CompanyLinks.ICompanyLink companyLink:
                        favorite = new ViewModel.Favorite(companyLink.Title, companyLink.Icon, companyLink.Location, companyLink.Settings, companyLink.Type, null, companyLink.ShowSitesType);
                        url = companyLink.Location.Element("LocationUrl")?.Value;
                        title = companyLink.Title;
                        break;
                    case Cytefen.Connect.WpfControls.Settings.MyLinks.IMyLink myLink:
                        favorite = new ViewModel.Favorite(myLink.Title, myLink.Icon, myLink.Location, myLink.Settings, myLink.Type, null, myLink.ShowSitesType);
                        url = myLink.Location.Element("LocationUrl")?.Value;
                        title = myLink.Title;
                        break;
                    case ViewModel.ConversationItem conversationItem:
                        url = conversationItem.EmailDataContainer.Location;
                        title = conversationItem.EmailDataContainer.EmailStatusData.LogLocationName;
                        isNavigateFromSearch = true;
                        break;
                    case Cytefen.Connect.WpfControls.Common.LoggedEmailDetails loggedEmailDetails:
                        url = ((ViewModel.LoggedEmailViewModel)loggedEmailDetails.LoggedEmailViewModel).EmailDataContainer.Location;
                        title = ((ViewModel.LoggedEmailViewModel)loggedEmailDetails.LoggedEmailViewModel).LogLocationName;
                        isNavigateFromSearch = true;
                        break;
                    default:
                        return;
                }

                Invoke(new Action(() => Globals.ThisAddIn.TpControl.Width = SizeController.GetCompletelyExpandedTaskPaneWidth()));
                await mainWindow.ucOpenFolder.RefreshMultipleFileUploadView(wrapped?.MailIds);
                _ = mainWindow.ucOpenFolder.ExpandMultipleFileUploadPanelWithTimer();
                await mainWindow.ucOpenFolder.OpenContainer(url, title, favorite, isNavigateFromSearch, isFromTeams: isFromTeams, teamLocationUrl: isFromTeams ? url : "");
            }
            catch (Exception ex)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()} Error Message: {ex}");
            }
        }

        private void ShowNavigateFromHomeSearchView(EventArgs e)
        {
            // The returned Task is discarded, so failures surface only through the logging inside
            // ShowEmptyOpenFolderView.
            ShowEmptyOpenFolderView(e, true);
        }
        private async void ShowOpenFolderViewFromNavButton(EventArgs e)
        {
            // This is not awaited; the drag zone is hidden before the folder view finishes
            // loading.
            ShowOpenFolderView(e);
            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
        }
        private async void ShowOpenFolderViewFromStackPanel(EventArgs e)
        {
            ShowOpenFolderView(e);
        }
        private async void ShowOpenLibraryView(EventArgs e)
        {
            ShowOpenFolderView(e);
            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
            // Libraries are loaded only when Library_Siteopen is 1. The library button is then
            // made bold and the site button semi-bold.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            if (Library_Siteopen == 1)
            {
                mainWindow.ucOpenFolder.GetLibraryForSite(sitenameforlibraries);
                ObjMainWindow.ucContainer.btnNavigateSite.FontWeight = FontWeights.SemiBold;
                ObjMainWindow.ucContainer.btnNavigateLibrary.FontWeight = FontWeights.Bold;

            }
#endif
        }
        private async void ShowOpenSiteView(EventArgs e)
        {
            ShowOpenFolderView(e);
            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
            // For the site view the weights are reversed: site bold, library semi-bold.
            ObjMainWindow.ucContainer.btnNavigateLibrary.FontWeight = FontWeights.SemiBold;
            ObjMainWindow.ucContainer.btnNavigateSite.FontWeight = FontWeights.Bold;
        }
        private async void ShowOpenFolderViewFromPinned(EventArgs e)
        {
            ShowOpenFolderView(e);
        }
        private async void ShowOpenFolderViewFromRecent(EventArgs e)
        {
            ShowOpenFolderView(e);
        }
        #endregion

        private async void ShowOpenFolderViewFromLogHistory(EventArgs e)
        {
            // Opening from log history goes through the multi-upload path, which shows the bottom
            // bar and the metadata status; the logged mail's folder is then opened.
            ShowOpenFolderViewForMultipleMailUpload(e);
            await OpenLocationFromArgsAsync(e);
        }
        #region Event Navigate From Double Click
        private async void ShowOpenFolderViewFromPinnedDoubleClick(EventArgs e)
        {
            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
            ShowOpenFolderView(e);
        }
        private async void ShowOpenFolderViewFromRecentDoubleClick(EventArgs e)
        {
            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
            ShowOpenFolderView(e);
        }
        private async void ShowOpenFolderViewFromCompanyLinkDoubleClick(EventArgs e)
        {
            // The buttons are reset and the tree emptied before ShowOpenFolderView, which does the
            // same again.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            ButtonsNOpenFolderChangesOnFolderNavigate();
            await NavigateController.EmptyTreeViewForOpenFolderAsync();
#endif

            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
            ShowOpenFolderView(e);
            // These visibility changes run while ShowOpenFolderView is still awaiting, so they can
            // interleave with its updates.
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.btnSearchExplorerBack.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.btnCollapse.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = Visibility.Visible;
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            ((System.Windows.Controls.TreeView)mainWindow.ucOpenFolder.trvFolderView).ItemsSource = await NavigateController.GetCompanyLinkBindingModels();
#endif
            mainWindow.ucOpenFolder.StackSearchRefiner.Visibility = Visibility.Visible;
        }


        private async void ShowOpenFolderViewFromMyLinkDoubleClick(EventArgs e)
        {
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            ButtonsNOpenFolderChangesOnFolderNavigate();
            await NavigateController.EmptyTreeViewForOpenFolderAsync();
#endif
            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
            ShowOpenFolderView(e);
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.btnSearchExplorerBack.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.btnCollapse.Visibility = Visibility.Visible;
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            ((System.Windows.Controls.TreeView)mainWindow.ucOpenFolder.trvFolderView).ItemsSource = await CytefenCommon.GetFoldersAsTreeViewItemSourceAsync(Resources.CytefenResource.MyLinksKey);
#endif
            mainWindow.ucOpenFolder.StackSearchRefiner.Visibility = Visibility.Visible;
        }
        private async void ShowOpenFolderViewFromTeamsClick(EventArgs e)
        {
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            ButtonsNOpenFolderChangesOnFolderNavigate();
            await NavigateController.EmptyTreeViewForOpenFolderAsync();
#endif
            mainWindow.ucOpenFolder.dragzoneOuter.Visibility = Visibility.Hidden;
            ShowOpenFolderView(e);
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.btnSearchExplorerBack.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.btnCollapse.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = Visibility.Visible;
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
            ((System.Windows.Controls.TreeView)mainWindow.ucOpenFolder.trvFolderView).ItemsSource = await NavigateController.GetTeamsBindingModels();
#endif
            mainWindow.ucOpenFolder.StackSearchRefiner.Visibility = Visibility.Visible;
        }
        #endregion

        #region Event OpenFolder
        private void ClearUi()
        {
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = Visibility.Visible;
            // openFolderPart is made visible here, but the back event called below hides it again,
            // so it ends up hidden.
            mainWindow.ucOpenFolder.openFolderPart.Visibility = Visibility.Visible;
            mainWindow.ucOpenFolder.TelerikSearchGrid.Visibility = Visibility.Hidden;
            mainWindow.ucOpenFolder.fav.Background = System.Windows.Media.Brushes.White;
            mainWindow.ucOpenFolder.recent.Background = System.Windows.Media.Brushes.White;
            // Favourites and recent get a white background while company links get light gray.
            mainWindow.ucOpenFolder.companylinks.Background = new SolidColorBrush(Color.FromRgb(228, 228, 228));
            NavigateFolderViewButtonBackEvent();
            EnableQuickAccessControls();
        }

        /// <summary>
        /// Shows the Open folder view if there is no valid configurations exist
        /// </summary>
        private async Task ShowOpenFolderViewFromQuickAccess(EventArgs e)
        {
            try
            {
                string path = string.Empty;
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                ADXBeforeFolderSelectEventArgs ev = null;
                if (e is ADXBeforeFolderSelectEventArgs)
                {
                    ev = e as ADXBeforeFolderSelectEventArgs;
                    if (ev.Folder != null)
                        path = ev.Folder.AbsoluteUrl;
                    // The selection is always cancelled when event arguments are present; this
                    // view handles the folder itself.
                    ev.Cancel = true;
                }
#endif

                // When there is no folder, the upload status is reset with an empty path.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                Helpers.CytefenHelper.SetQuickUploadButtonStatusToUnloadUsingUploadFolder(path);
#endif
                ObjMainWindow.ucOpenFolder.CurrentFolderUrl = "";
                ClearUi();

                mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                await mainWindow.ucOpenFolder.LogHistoryGrid.SortingAndGroupingGrid("CreatedOn", "LogDate", "Descending");
                await mainWindow.ucOpenFolder.FavoritesGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.RecentGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.CompanylinksGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.MylinksGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.TeamsGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.PinnedGridNFM.RefreshGridView();
#endif

#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                // The metadata panel is filled only when a folder exists and
                // UploadFolderToQuickAccess is set.
                if (ev != null && ev.Folder != null && mainWindow.ucOpenFolder.UploadFolderToQuickAccess)
                {
                    MetaDataController.AddProvidersFromFolder(ev.Folder);

                    // Refresh the metadata panel
                    MetaDataController.MetaDataControlRefresh(ev.Folder.AbsoluteUrl);

                    // Set the metadata grid
                    MetaDataController.SetRefreshMetaDataGrids(ev.Folder.Folder);


                    Helpers.CytefenHelper.ShowMetaDataPanel();
                    Helpers.CytefenHelper.ShowMetaDataFolder();
                    FolderMetaDataGrid.Visibility = Visibility.Visible;
                    MetaDataMessage.Visibility = Visibility.Collapsed;
                    MetaDataPanelGrid.Visibility = Visibility.Visible;
                    ObjMainWindow.ucOpenFolder.TeamsGridNFM.IsQuickUploadOpen = false;
                    // The folder is renamed to the search title and its URL is replaced by the
                    // query, but no recent link is added on this path.
                    if (MetaDataController.IsEnterpriseSearchFolder(ev.Folder.FolderPath.ToString()) && !string.IsNullOrEmpty(MetaDataController.EnterpriseSearchQuery))
                    {
                        ev.Folder.FolderName = MetaDataController.EnterpriseSearchTitle;
                        ev.Folder.AbsoluteUrl = MetaDataController.EnterpriseSearchQuery;
                        ev.Folder.IsES = true;
                        ev.Folder.ESQuery = MetaDataController.EnterpriseSearchQuery;
                    }
                }
#endif
                ;
                mainWindow.ucOpenFolder.BtnQuickAccessClose.Visibility = Visibility.Visible;
                mainWindow.ucOpenFolder.BtnCloseExplorer.Visibility = Visibility.Hidden;

                // The grid formatting task is discarded, so this method does not wait for it, and
                // its failures are not caught here.
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                _ = ((RadGridView)ObjMainWindow.ucOpenFolder.TelerikSearchGrid).FormatGridSearchAsync().ConfigureAwait(false);
#endif
            }
            catch (Exception ex)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()} Error Message: {ex}");
            }
        }

        /// <summary>
        /// Shows the Open folder view if there is no valid configurations exist
        /// </summary>
        private async void ShowOpenFolderViewForMultipleMailUpload(EventArgs e)
        {
            try
            {
                mainWindow.ucOpenFolder.Visibility = Visibility.Visible;
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                await mainWindow.ucOpenFolder.LogHistoryGrid.SortingAndGroupingGrid("CreatedOn", "LogDate", "Descending");
                await mainWindow.ucOpenFolder.FavoritesGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.RecentGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.CompanylinksGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.MylinksGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.TeamsGridNFM.RefreshGridView();
                await mainWindow.ucOpenFolder.PinnedGridNFM.RefreshGridView();
#endif
                ShowBottomBar();
#if OLDER_VERSION // left out of the build: older navigation code (ADX folder-select args, CytefenNavigateFolder, MetaDataController, NavigateController, the *GridNFM grids and metadata panels of an earlier pane), which exists nowhere in this program; the open-folder view (OpenFolder.OpenContainer) does this work now
                if (e is ADXBeforeFolderSelectEventArgs)
                {
                    ADXBeforeFolderSelectEventArgs ev = e as ADXBeforeFolderSelectEventArgs;

                    // The event caption is kept in inspectorCaptionDefault for later use.
                    inspectorCaptionDefault = ev.Caption;

                    if (ev.Folder != null)
                    {
                        MetaDataController.AddProvidersFromFolder(ev.Folder);

                        #region Refresh MetaData

                        // Refresh the metadata panel
                        MetaDataController.MetaDataControlRefresh(ev.Folder.AbsoluteUrl, ev.Folder.MdsgId);
                        // Metadata grids are shown only for a positive MdsgId. Zero or a negative
                        // value shows the metadata message instead.
                        if (ev.Folder.MdsgId > 0)
                        {
                            // Set the metadata grid
                            MetaDataController.SetRefreshMetaDataGrids(ev.Folder.Folder);

                            FolderMetaDataGrid.Visibility = Visibility.Visible;
                            MetaDataMessage.Visibility = Visibility.Collapsed;
                            MetaDataPanelGrid.Visibility = Visibility.Visible;
                            ObjMainWindow.ucOpenFolder.TeamsGridNFM.IsQuickUploadOpen = false;
                        }
                        else
                        {
                            FieldAndGropGrid.Visibility = Visibility.Collapsed;
                            MetaDataMessage.Visibility = Visibility.Visible;
                            MetaDataPanelGrid.Visibility = Visibility.Visible;
                        }
                        #endregion Refresh MetaData
                    }

                    //This logic is used when date picker will be shown copy emails will be hidden, in order to not have a free space need to
                    //make some adjustments in the user control.
                        mainWindow.ucOpenFolder.tdpDateTime.Visibility = Visibility.Collapsed;
                        mainWindow.ucOpenFolder.pnlMetaData.Visibility = Visibility.Visible;
                        mainWindow.ucOpenFolder.DueDateMultipleDockPanel.Visibility = Visibility.Hidden;
                        mainWindow.ucOpenFolder.pnlDueDateForEmail.Visibility = Visibility.Collapsed;
                        ShowProgressHeaderText("Upload");
                    // Any date picker still open is closed, and the flags tell CloseAllDatePickers
                    // which ones were visible.
                    if (mainWindow.ucOpenFolder.rdpDateRange.IsVisible == true || mainWindow.ucOpenFolder.dpSelectedDate.IsVisible == true || mainWindow.ucOpenFolder.dpDateFrom.IsVisible == true) //close date picker if opened
                    {
                        bool isDateRangePopupVisible = mainWindow.ucOpenFolder.rdpDateRange.IsVisible == true;
                        bool isSingleDatePopupVisible = mainWindow.ucOpenFolder.dpSelectedDate.IsVisible == true;
                        bool isDueDatePopupVisible = mainWindow.ucOpenFolder.dpDateFrom.IsVisible == true;

                        mainWindow.ucOpenFolder.CloseAllDatePickers(isDateRangePopupVisible,isSingleDatePopupVisible, isDueDatePopupVisible);
                    }
                }
#endif
                // Column widths are applied even when the event arguments are not folder-selection
                // arguments.
#if OLDER_VERSION // left out of the build: an open-folder view member of an older version: no piece of OpenFolder defines it and no "manage columns" settings exist in this program
                mainWindow.ucOpenFolder.SetColumnWidthFromManageColumns();
#endif
            }
            catch (Exception error)
            {
                _logger.LogError($@"{GetCallerName.MemberFileAndLine()}Error Message: {error}");
            }
        }

        private async void ShowOpenFolderViewForMultipleMailUploadFromSearch(EventArgs e)
        {
            // The flag is set before the view opens and is cleared by the navigate paths or by
            // selecting home.
            mainWindow.ucOpenFolder.IsNavigateFromSearch = true;
            ShowOpenFolderViewForMultipleMailUpload(e);
        }

        /// <summary>
        /// Hides the Open Folder view
        /// </summary>
        private void HideOpenFolderView()
        {
            Invoke(() =>
            {
                mainWindow.ucOpenFolder.Visibility = Visibility.Hidden;
                mainWindow.ucOpenFolder.TelerikSearchGrid.Visibility = Visibility.Hidden;
                mainWindow.ucOpenFolder.SearchTermTextBox.Text = string.Empty;
            });
        }
        #endregion

        #region Hide
        /// <summary>
        /// Hides the ucNotificationMessages and ucMessageNotification controls
        /// </summary>
        private void HideBottomBarMessages()
        {
            Invoke(() =>
            {
                // These inner calls use Invoke themselves, so nested calls here run on the form's
                // thread.
                HideNotificationBar();
                HideMessageNotification();
            });
        }

        /// <summary>
        /// Hides the ucMessageNotification control
        /// </summary>
        private void HideMessageNotification()
        {
            Invoke(() =>
            {
                mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Hides the Metadata message notification
        /// </summary>
        private void HideMetadataMessageNotifiation()
        {
            Invoke(() =>
            {
                // The height is set to zero along with hiding, so the hidden grid takes no layout
                // space.
                mainWindow.ucContainer.GrdMetadataMessageNotification.Height = 0;
                mainWindow.ucContainer.GrdMetadataMessageNotification.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Hides the ContactToastMessage Notifications
        /// </summary>
        private void HideContactToastNotifiation()
        {
            Invoke(() =>
            {
                // The height is set to zero so the hidden toast leaves no gap in the contact pane.
                mainWindow.ucContactContainer.GridContactToastMessageParent.Height = 0;
                mainWindow.ucContactContainer.GridContactToastMessageParent.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Shows the ucBottomBar control
        /// </summary>
        private void ShowBottomBar()
        {
            Invoke(() =>
            {
                bottombar.Visibility = Visibility.Visible;
                bottombar.grdBottomBar.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Hides the ucBottomBar control
        /// </summary>
        private void HideBottomBar()
        {
            // Invoke needs a window handle, so before the handle exists the bar is hidden directly
            // on the current thread.
            if (IsHandleCreated)
            {
                Invoke(() =>
                {
                    bottombar.Visibility = Visibility.Hidden;
                    bottombar.grdBottomBar.Visibility = Visibility.Hidden;
                });
            }
            else
            {
                bottombar.Visibility = Visibility.Hidden;
                bottombar.grdBottomBar.Visibility = Visibility.Hidden;
            }
        }
        #endregion
        #region Select Bottom Bar
        /// <summary>
        /// Sets the Images for the Selected Bottom bar button
        /// </summary>
        private void BottomBarSelectHome()
        {
            Invoke(() =>
            {
                // The stored value is one of "home", "notification", "history", "contact" or
                // "setting".
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "home";
                // Selecting home always clears the search-origin flag.
                ObjMainWindow.ucOpenFolder.IsNavigateFromSearch = false;
                bottombar.btnHome.Background = System.Windows.Application.Current.TryFindResource("ButtonSelected") as System.Windows.Media.SolidColorBrush;
                bottombar.btnHome.Image = System.Windows.Application.Current.TryFindResource("Image-Home-Selected") as System.Windows.Media.ImageSource;
            });
        }
        /// <summary>
        /// This does not use Invoke, so callers must already be on the UI thread.
        /// </summary>
        private void BottomBarSelectNotification()
        {
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "notification";
            bottombar.btnBottomBarNotification.Background = System.Windows.Application.Current.TryFindResource("ButtonSelected") as System.Windows.Media.SolidColorBrush; ;
            bottombar.btnBottomBarNotification.Image = System.Windows.Application.Current.TryFindResource("Image-Notification-Selected") as System.Windows.Media.ImageSource;
            // The button row is set to a fixed width of 338 while notifications are selected.
            bottombar.grdBottomBarButtons.Width = 338d;
            bottombar.btnHome.BorderThickness = new System.Windows.Thickness(1, 0, 0, 0);
            bottombar.btnHome.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        /// <summary>
        /// Sets the Images for the Selected Bottom bar button
        /// </summary>
        private void BottomBarSelectHistory()
        {
            Invoke(() =>
            {
                Globals.ThisAddIn.PreviousBottomBarButtonSelection = "history";
                bottombar.btnBottomBarHistory.Background = System.Windows.Application.Current.TryFindResource("ButtonSelected") as System.Windows.Media.SolidColorBrush; ;
                bottombar.btnBottomBarHistory.Image = System.Windows.Application.Current.TryFindResource("Image-History-Selected") as System.Windows.Media.ImageSource;
            });
        }

        /// <summary>
        /// Sets the Images for the Selected Bottom bar button
        /// </summary>
        private void BottomBarSelectContact()
        {
            // This does not use Invoke. LoadContactPane calls it after setting the same selection
            // value.
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "contact";
            bottombar.btnBottomBarContact.Background = System.Windows.Application.Current.TryFindResource("ButtonSelected") as System.Windows.Media.SolidColorBrush;
            bottombar.btnBottomBarContact.Image = System.Windows.Application.Current.TryFindResource("Image-Contact-Selected") as System.Windows.Media.ImageSource;
            bottombar.btnHome.BorderThickness = new System.Windows.Thickness(1, 0, 0, 0);
            bottombar.btnHome.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        /// <summary>
        /// Sets the Images for the Selected Bottom bar button
        /// </summary>
        private void BottomBarSelectSettings()
        {
            // This does not use Invoke, so it must be called on the UI thread.
            Globals.ThisAddIn.PreviousBottomBarButtonSelection = "setting";
            bottombar.btnSettings.Background = System.Windows.Application.Current.TryFindResource("ButtonSelected") as System.Windows.Media.SolidColorBrush;
            bottombar.btnSettings.Image = System.Windows.Application.Current.TryFindResource("Image-Setting-Selected") as System.Windows.Media.ImageSource;
        }
        #endregion
    }
}
