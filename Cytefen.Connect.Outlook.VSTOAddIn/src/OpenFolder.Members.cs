using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Office.Interop.Outlook;
using Cytefen.Connect.Common;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Resources.Resources;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using BaseUploadStatus = Cytefen.Connect.DataProvider.Base.BaseTypes.UploadStatus;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The members of this view that the pane (CytefenAdxOlForm pieces) calls and no other piece
    /// defines: the quick-access list switching, the back-button reset, the search entry points
    /// and the logging of several mails into a folder.
    /// </summary>
    public partial class OpenFolder
    {
        #region Quick access lists

        /// <summary>
        /// Shows the recent and most-used lists and the company links of the quick-access part (the pane calls it
        /// for the recent button and, after loading the company links, for the company-links button) and hides the
        /// others.
        /// </summary>
        public void RecentAndMostUsed()
        {
            ShowQuickAccessParts(auickAcessItemSourceBorder, mostUsedItemSourceBorder, tvRecentFolder, tvMostUsed, companylinksBorder);
        }

        /// <summary>
        /// Shows the recent-folder tree and the pinned folders of the quick-access part (the pane calls it for the
        /// pinned button) and hides the others.
        /// </summary>
        public void RecentTreeView()
        {
            ShowQuickAccessParts(tvRecentFolder, pinnedItemSourceBorder);
        }

        /// <summary>
        /// Shows the teams list of the quick-access part and hides the others.
        /// </summary>
        public void TeamsTreeView()
        {
            ShowQuickAccessParts(teamsBorder);
        }

        /// <summary>
        /// Shows the quick-access list a navigate tab index names: 1 company links, 4 my links,
        /// 5 teams. Any other index leaves the lists as they are.
        /// </summary>
        public void SelectNavigateTabItem(int tabIndex)
        {
            switch (tabIndex)
            {
                case 1: ShowQuickAccessParts(companylinksBorder); break;
                case 4: ShowQuickAccessParts(mylinksBorder); break;
                case 5: ShowQuickAccessParts(teamsBorder); break;
            }
        }

        /// <summary>
        /// Adds the most-used folders under the "Most used" node of the quick-access tree, the way
        /// LoadRecentTreeView adds the recent ones; folders already listed are skipped.
        /// </summary>
        public void LoadMostUsedTreeView(ObservableCollection<Cytefen.Connect.ViewModel.FolderViewModel> mostUsedFolders)
        {
            foreach (SiteNode node in trvQuickAccess.Items)
            {
                if (node.Name == CytefenResource.MostUsed)
                {
                    foreach (var folder in mostUsedFolders)
                    {
                        SiteNode childNode = new SiteNode()
                        {
                            Name = folder.LogLocationName,
                            LocationUrl = folder.PinnedFolderData.Location,
                            Icon = folder.FolderIcon ?? "sp_folder",
                            IsImageVisible = Visibility.Visible,
                            Parent = CytefenResource.MostUsed
                        };
                        if (folder.PinnedFolderData.Location.StartsWith("/"))
                        {
                            childNode.LocationUrl = folder.RootFolderPath + folder.PinnedFolderData.Location;
                        }
                        if (!node.Children.ToList().Exists(x => x.LocationUrl == childNode.LocationUrl))
                        {
                            node.Children.Add(childNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the teams into the quick-access tree again (the pane's LoadTeams) and shows the
        /// teams list; the background refresh (refresh true) only reloads them and leaves the
        /// list the user looks at as it is.
        /// </summary>
        public async Task ShowTeams(bool refresh)
        {
            teamsBorder.IsEnabled = false;
            await Globals.ThisAddIn.TpControl.LoadTeams();
            if (!refresh)
            {
                TeamsTreeView();
            }
            teamsBorder.IsEnabled = true;
        }

        /// <summary>
        /// Hides the message notification after five seconds (OpenFolderHideMessageNotificationAndStopTimer
        /// stops the timer on its first tick).
        /// </summary>
        private void StartTimer()
        {
            _timerToast.Interval = TimeSpan.FromSeconds(5);
            _timerToast.Tick -= OpenFolderHideMessageNotificationAndStopTimer;
            _timerToast.Tick += OpenFolderHideMessageNotificationAndStopTimer;
            _timerToast.Start();
        }

        private void ShowQuickAccessParts(params UIElement[] shownParts)
        {
            foreach (UIElement part in new UIElement[] { auickAcessItemSourceBorder, mostUsedItemSourceBorder, pinnedItemSourceBorder, companylinksBorder, mylinksBorder, teamsBorder, tvRecentFolder, tvMostUsed })
            {
                part.Visibility = shownParts.Contains(part) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        // The quick-access buttons hand their clicks to the pane (NavigateQuickAccessEvent and the others are
        // attached in CytefenAdxOlForm.Designer.cs). btnQuickAccess's Tag records the list shown last, which
        // NavigateQuickAccessClickedAsync shows again.
        private void BtnQuickAccess_Click(object sender, RoutedEventArgs e) => NavigateQuickAccessEvent?.Invoke(sender, e);

        // The search bar's back, collapse and search buttons: back to the home screen, the home pane, the search pane.
        private void BtnSearchExplorerBack_Click(object sender, RoutedEventArgs e) => BackButtonClickEvent?.Invoke(sender, e);

        private void BtnCollapse_Click(object sender, RoutedEventArgs e) => HomeSinglePaneEvent?.Invoke(sender, e);

        private void BtnGlobalSearch_Click(object sender, RoutedEventArgs e) => SearchSinglePaneEvent?.Invoke(sender, e);

        private void BtnRecentAndMostUsed_Click(object sender, RoutedEventArgs e) => RaiseQuickAccessEvent(RecentAndMostUsedEvent, "RecentFolder", sender, e);

        private void BtnFavorites_Click(object sender, RoutedEventArgs e) => RaiseQuickAccessEvent(FavouritesEvent, "Pinned", sender, e);

        private void BtnCompanylinks_Click(object sender, RoutedEventArgs e) => RaiseQuickAccessEvent(CompanyLinkEvent, "CompanyLinks", sender, e);

        private void BtnTeams_Click(object sender, RoutedEventArgs e) => RaiseQuickAccessEvent(TeamsEvent, "Teams", sender, e);

        private void RaiseQuickAccessEvent(EventHandler quickAccessEvent, string shownList, object sender, RoutedEventArgs e)
        {
            btnQuickAccess.Tag = shownList;
            quickAccessEvent?.Invoke(sender, e);
        }

        #endregion

        #region Navigation and search

        /// <summary>
        /// The container of the location the URL names, as its data source resolves it (type, web,
        /// list and folder URLs); null when the location no longer exists or the URL names none.
        /// </summary>
        private async Task<IContainerLocation> GetContainerLocationOrNullAsync(string locationUrl)
        {
            try
            {
                return await GetContainerByLocationInformationAsync(new SharePointLocationInformation(locationUrl)).ConfigureAwait(true);
            }
            catch (System.Exception exception)
            {
                Logger?.LogError(exception, "The location {url} could not be opened", locationUrl);
                return null;
            }
        }

        /// <summary>
        /// Forgets what the previous container left behind: its selected paths, refiners, grid
        /// filters and pages.
        /// </summary>
        private void ClearDataForNewContainer()
        {
            FileLocationPathList.Clear();
            FolderLocationPathList.Clear();
            FileFolderLocationPathList.Clear();
            _selectedRefiners.Clear();
            _filters.Clear();
            RefinerDataCollection?.Clear();
            _currentPage = null;
            _currentSearchPage = null;
            _getNextPageFunction = null;
        }

        /// <summary>
        /// Lists the items of the opened location (a library, list or folder) in the grid with the
        /// folder query; a later search is scoped to it.
        /// </summary>
        private async Task BindListItems(ILocationInformation locationInformation)
        {
            var info = (SharePointLocationInformation)locationInformation;
            CurrentFolderUrl = info.FolderUrl;
            CurrentWebUrl = info.WebUrl;
            await QueryDataAndUpdateGridAsync();
        }

        /// <summary>
        /// Forgets the folders visited so far, so the back button has nowhere to go and is hidden.
        /// </summary>
        public void ResetBackButtonData()
        {
            _formStateHandler.History.Clear();
            btnSearchExplorerBack.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reloads the folder the view shows; with no folder open there is nothing to reload.
        /// </summary>
        public async Task LoadCurrentView()
        {
            if (_formStateHandler.Current.ContainerLocation != null)
            {
                await ReloadOpenFolderItems(false);
            }
        }

        /// <summary>
        /// Shows the search results for the text in SearchTermTextBox, as StartSearch does when
        /// the typing timer fires.
        /// </summary>
        public async Task Instance_DisplaySearchResultAsync(object sender, EventArgs e)
        {
            await Dispatcher.Invoke(async () =>
            {
                StopSearch();
                txtBlockNoItem.Visibility = Visibility.Collapsed;
                openFolderPart.Visibility = Visibility.Collapsed;
                grdSearchExplorerResult.Visibility = Visibility.Visible;
                TelerikSearchGrid.SortDescriptors.Clear();
                _filters.Clear();
                _formStateHandler.Current.SearchValue = SearchTermTextBox.Text;
                await SearchEverything();
            });
        }

        /// <summary>
        /// Searches SharePoint for the given text (from the home search): the text is put into
        /// the search box and the results are shown at once.
        /// </summary>
        public async Task GlobalSeaarch(string searchText, bool fromHomeSearch)
        {
            Dispatcher.Invoke(() => SearchTermTextBox.Text = searchText);
            await Instance_DisplaySearchResultAsync(this, EventArgs.Empty);
        }

        #endregion

        #region Logging several mails to a folder

        /// <summary>
        /// Logs the mails (by entry ID; the Outlook selection when null) into the folder the view
        /// has open. Only a library or a folder can receive them, as in UploadMultipleFiles_OnClick.
        /// </summary>
        public async Task UploadSelectedMailsToParentFolder(List<string> mailIds)
        {
            try
            {
                if (_formStateHandler.Current.ContainerLocation == null)
                {
                    MessageBoxEx.Show(Globals.ThisAddIn.TpControl, CytefenResource.SelectFolder);
                    return;
                }

                var info = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                CurrentFolderUrl = info.FolderUrl;
                CurrentWebUrl = info.WebUrl;
                if (info.LocationType is SharePointLocationType.Drive or SharePointLocationType.Library or SharePointLocationType.Folder)
                {
                    await UploadSelectedMailsFolder(CurrentFolderUrl, CurrentWebUrl, mailIds).ConfigureAwait(true);
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        ModalPopUpHelper.ShowMessage("File can be uploaded only to a library or folder", CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    });
                }
            }
            catch (System.Exception error)
            {
                Logger?.LogError(error, "Something went wrong in {method}", nameof(UploadSelectedMailsToParentFolder));
            }
        }

        /// <summary>
        /// Logs the mails (by entry ID; the Outlook selection when null) into the given folder, one
        /// upload per mail through EmailController, with attachments as the setting says. A mail
        /// newly logged is marked as uploaded, and the folder view is reloaded afterwards.
        /// </summary>
        public async Task UploadSelectedMailsFolder(string folderUrl, string webUrl, List<string> mailIds)
        {
            try
            {
                bool uploadAttachments = CytefenConnectSettings.Instance.SettingUploadAttachments;
                List<MailItem> mailItems = GetMailItems(mailIds);
                List<Task<List<IUploadStatus>>> tasksList = mailItems
                    .Select(mailItem => EmailController.UploadMailAndAttachmentAsync(mailItem, webUrl, folderUrl, mailItem.Subject + ".eml", uploadAttachments))
                    .ToList();

                List<IUploadStatus> result = new ();
                bool needReload = false;
                for (int i = 0; i < tasksList.Count; i++)
                {
                    List<IUploadStatus> uploadResults = await tasksList[i].ConfigureAwait(true);
                    if (uploadResults != null && uploadResults.Count > 0)
                    {
                        result.AddRange(uploadResults);
                        // As in UploadMultipleFilesAsync, only a fresh, successful upload marks
                        // the mail as uploaded.
                        if (uploadResults[0].Status != BaseUploadStatus.Error && uploadResults[0].Status != BaseUploadStatus.MailAlreadyExist)
                        {
                            mailItems[i].MessageClass = "IPM.Note.CytefenConnect";
                            mailItems[i].Save();
                            needReload = true;
                        }
                    }
                }

                if (needReload)
                {
                    await ReloadOpenFolderItems(false);
                }

                EmailController.ShowPathUrlTooLongMessageIfAny(result);
            }
            catch (System.Exception error)
            {
                Logger?.LogError(error, "Something went wrong in {method}", nameof(UploadSelectedMailsFolder));
            }
        }

        /// <summary>
        /// The mails the entry IDs name, or the mails of the Outlook selection when there are no
        /// IDs, as RefreshMultipleFileUploadView gathers them; what is no mail is left out.
        /// </summary>
        private List<MailItem> GetMailItems(List<string> mailIds)
        {
            var mailItems = new List<MailItem>();
            if (mailIds == null)
            {
                foreach (var item in Globals.ThisAddIn.Application.ActiveExplorer().Selection)
                {
                    if (item is MailItem mailItem)
                    {
                        mailItems.Add(mailItem);
                    }
                }
            }
            else
            {
                NameSpace nameSpace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                foreach (var mailId in mailIds)
                {
                    try
                    {
                        if (nameSpace.GetItemFromID(mailId, Type.Missing) is MailItem mailItem)
                        {
                            mailItems.Add(mailItem);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger?.LogError(ex, "Something went wrong in {method}", nameof(GetMailItems));
                    }
                }
            }

            return mailItems;
        }

        #endregion
    }
}
