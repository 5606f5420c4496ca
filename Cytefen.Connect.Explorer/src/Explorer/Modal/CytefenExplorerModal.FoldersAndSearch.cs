/*
 * Creates folders in a SharePoint location, reloads the open folder, opens pinned and recent
 * folders, and runs a debounced keyword search that fills the shared Telerik result grid. Every
 * path ends in either QueryDataAndUpdateGridAsync, which lists a container through its default
 * "Display" view, or SearchDataAndUpdateGridAsync for search results. These paths share the state
 * in _formStateHandler.Current: the container, favourite, refiners, ordering, filter and history.
 * Grid queries are serialised by SemaphoreSlimQueryResults. A paging closure stored in
 * _getNextPageFunction keeps the view and custom fields of the last query so later pages render
 * with the same columns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.Explorer.Query.Builders;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Settings;
using Cytefen.Connect.LoggerHelp;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Restful.Shenanigans.Exceptions;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Cytefen.LocationData.Abstraction.Schema;
using ConnectWpfAppTools = Cytefen.Connect.WpfControls.ConnectWpfAppTools;
using Tools = Cytefen.Connect.Outlook.VSTOAddIn.Tools;
using FileMode = System.IO.FileMode;
using Image = System.Windows.Controls.Image;
using Newtonsoft.Json;

namespace Cytefen.Connect.Explorer.Modal
{
    public partial class CytefenExplorerModal : UserControl
    {

        #region Event Handlers

        

        /// <summary>
        /// Create Folder
        /// </summary>
        /// <param name="parentFolderUrl"></param>
        /// <param name="folderName"></param>
        /// <param name="showMessage"></param>
        /// <returns></returns>
        public async Task<bool> CreateFolder(string parentFolderUrl, string folderName, bool showMessage)
        {
            // The name is sanitised before it is stored in the item's "File" field, so the saved
            // folder name can differ from the text the caller passed in.
            folderName = Tools.SanitizeFileName(folderName);

            // The parent URL is resolved through whichever data source matches it, giving the
            // container that will hold the new folder.
            ILocationInformation testLocation = new SharePointLocationInformation(parentFolderUrl);
            var folderLocation = await DataSourceProvider.GetDataSourceByLocationInformation(testLocation).GetContainerLocation(testLocation);

            // CreateHandlerContainer only prepares an unsaved folder item; nothing reaches the
            // server until SaveHandlerItem runs below.
            var folderItem = await folderLocation.CreateHandlerContainer();

            // The field whose type is "File" carries the folder name. If the item has no such
            // field, the whole try block is skipped and the method returns true without saving
            // anything.
            var fieldValueNameOrTitle = folderItem.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "File");

            if (fieldValueNameOrTitle != null)
            {
                try
                {
                    await fieldValueNameOrTitle.SetValue(folderName);

                    // Every required field other than the name must hold a value or the save can
                    // be rejected. Number fields get 0, and all other types get the string "0".
                    var filedValuesList = folderItem.FieldValues.Values.Where(f => f.Field.Required && f.Field.TypeAsString != "File");

                    foreach (var fieldValue in filedValuesList)
                    {
                        if (fieldValue.Field.TypeAsString == "Number")
                        {
                            await fieldValue.SetValue(0).ConfigureAwait(true);
                        }
                        else
                        {
                            await fieldValue.SetValue("0").ConfigureAwait(true);
                        }
                    }

                    await folderItem.SaveHandlerItem();

                    // The ID is read after the save to tell whether the server created the item.
                    // If no "ID" field exists, no message is shown and the method returns true.
                    var fieldValueId = folderItem.FieldValues.Values.FirstOrDefault(f => f.Field.InternalName == "ID");
                    if (fieldValueId != null)
                    {
                        var folderId = await fieldValueId.GetValue();

                        // An ID that is null or not a boxed int throws here, inside the try, and
                        // ends in the general catch with a return of false. An ID of 0 shows
                        // "Folder not Created" when showMessage is set, and the method still falls
                        // through to return true.
                        if ((int)folderId > 0)
                        {
                            if (showMessage)
                            {
                                // Pointing the current state at the parent container first means
                                // the reload below lists the parent, so the new folder shows up in
                                // the grid.
                                _formStateHandler.Current.ContainerLocation = folderLocation;
                                await ReloadOpenFolderItems(true);
                            }

                        }
                        else
                        {
                            if (showMessage)
                            {
                                MessageBox.Show("Folder not Created");
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex is FolderPathTooLongException)
                {
                    // The popup is shown on the UI thread whether or not showMessage is set. A
                    // path that is too long is always reported to the user.
                    this.Dispatcher.Invoke(() =>
                    {
                        ModalPopUpHelper.ShowMessage($"{Cytefen.Connect.Resources.Resources.CytefenResource.PathUrlTooLongErrorMessage}.", Cytefen.Connect.Resources.Resources.CytefenResource.UploadError, Application.Current.MainWindow);
                    });
                    return false;
                }
                catch (Exception ex)
                {
                    _loggerOld.LogError(ex.ToString());
                    if (showMessage)
                    {
                        MessageBox.Show("Something went wrong!");
                    }

                    return false;

                }
            }

            return true;
        }

        #region Sync 

        /// <summary>
        /// Refresh current folder items via query instead of re-navigating
        /// </summary>
        public async Task ReloadOpenFolderItems(bool fromNewFolder = false)
        {
            // Dispatcher.Invoke with an async lambda returns the lambda's Task, so awaiting it
            // waits for the whole reload, not just the first synchronous part.
            await this.Dispatcher.Invoke(async () =>
            {
                // The three path lists are cleared before the new listing is loaded so stale
                // selections are not carried over to it.
                FileLocationPathList.Clear();
                FolderLocationPathList.Clear();
                FileFolderLocationPathList.Clear();

                DisableTopBarMenuView();
                SharePointLocationInformation openLocationInformation;

                // _locationInformation takes precedence when set. Otherwise the location of the
                // container already in the form state is reused. Either one must be a
                // SharePointLocationInformation, or the cast throws.
                if (_locationInformation != null)
                {
                    openLocationInformation = (SharePointLocationInformation)_locationInformation;
                }
                else
                {
                    openLocationInformation =
                        (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                }

                var containerUrl = openLocationInformation.FolderUrl;

                // After a folder is created, LocationUrl is used instead of FolderUrl, because
                // CreateFolder set the current container to the parent location itself.
                if (fromNewFolder)
                {
                    containerUrl = openLocationInformation.LocationUrl;
                }

                // If no URL can be derived, the method returns after the lists have already been
                // cleared and the top bar disabled.
                if (String.IsNullOrEmpty(containerUrl))
                {
                    return;
                }

                ILocationInformation topContainer = new SharePointLocationInformation(containerUrl);
                _formStateHandler.Current.ContainerLocation = await GetContainerByLocationInformationAsync(topContainer);

                // The favourite, ordering and grid filter are cleared so the reload shows the
                // plain folder contents rather than a filtered or saved-search view.
                _formStateHandler.Current.SelectedFavorite = null;
                _formStateHandler.Current.OrderByList = null;
                _formStateHandler.Current.GridFilter = null;

                // pushToHistory is false because a reload stays at the same location and should
                // not add a back-navigation step.
                await QueryDataAndUpdateGridAsync(pushToHistory: false);

                // Only a new folder rebuilds the tree view. A plain refresh leaves the tree as it
                // is.
                if (fromNewFolder)
                {
                    var isOneDrive = await OneDriveUrlVerifier.IsOneDriveUrl(openLocationInformation.ListUrl);
                    // The tree root defaults to the web URL. It widens to the site URL when child
                    // sites are shown, and a OneDrive URL overrides both with the list URL.
                    var treeViewUrl = openLocationInformation.WebUrl;

                    if (_showChildSites)
                    {
                        treeViewUrl = openLocationInformation.SiteUrl;
                    }

                    if (isOneDrive)
                    {
                        treeViewUrl = openLocationInformation.ListUrl;
                    }

                    LoadTreeView(treeViewUrl);
                }

                return;
            });



        }

        #endregion

        /// <summary>
        /// ShowDoubleClickPinned is async void, so HideLoader here runs as soon as that method
        /// reaches its first await that does not complete at once. The callee calls HideLoader
        /// again when it finishes.
        /// </summary>
        private void pinnedFolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowLoader();
            ShowDoubleClickPinned(e);
            HideLoader();
        }

        /// <summary>
        /// Double click from pinned folder
        /// </summary>
        /// <param name="e"></param>
        protected async void ShowDoubleClickPinned(EventArgs e)
        {
            // The clicked element's runtime type name picks the cast. A click on any type not
            // listed leaves source null, so nothing opens and only the loader is hidden.
            string type = ((RoutedEventArgs)e).OriginalSource.GetType().Name;
            FrameworkElement source = null;
            string openfromfolder = string.Empty;
            switch (type)
            {
                case "Image":
                    {
                        source = (Image)((RoutedEventArgs)e).OriginalSource;
                        break;
                    }
                case "TextBlock":
                    {
                        source = (TextBlock)((RoutedEventArgs)e).OriginalSource;
                        break;
                    }
                case "Grid":
                    {
                        source = (Grid)((RoutedEventArgs)e).OriginalSource;
                        break;
                    }
                case "Path":
                    {
                        source = (System.Windows.Shapes.Path)((RoutedEventArgs)e).OriginalSource;
                        break;
                    }
                case "Border":
                    {
                        source = (Border)((RoutedEventArgs)e).OriginalSource;
                        break;
                    }
                case "MenuItem":
                    {
                        source = (MenuItem)((RoutedEventArgs)e).OriginalSource;
                        break;
                    }
            }

            if (source != null)
            {
                // The element's DataContext is itself a FrameworkElement whose DataContext is the
                // FolderViewModel. The folder data sits two levels up from the clicked visual.
                var appRootUrl = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel).RootFolderPath;
                var resultLocationName = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel).PinnedFolderData.Location;

                openfromfolder = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel).PinnedFolderData.FolderName;

                if (resultLocationName.StartsWith("/"))
                {
                    resultLocationName = appRootUrl + resultLocationName;
                }

                var folderNameDetails = ((FrameworkElement)source?.DataContext).DataContext as FolderViewModel;

                // The pinned location is checked on the server before it is opened, so a deleted
                // or moved folder never starts a navigation.
                var locationIsStillExists = await CytefenCommon.IsLocationStillExistAsync(resultLocationName).ConfigureAwait(true);
                if (!locationIsStillExists)
                {
                    // When the menu label reads Unpin, the entry is currently pinned. The user is
                    // asked to remove the dead pin and the list is reloaded. Any other entry gets
                    // an invalid-link message instead.
                    if (folderNameDetails?.PinnedOrUnpinnedMenu == Cytefen.Connect.Resources.Resources.CytefenResource.Unpin)
                    {
                        await ConfirmDeleteAndReloadPinnedFoldersAsync(resultLocationName).ConfigureAwait(false);
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ModalPopUpHelper.ShowMessage(Cytefen.Connect.Resources.Resources.CytefenResource.InvalidLink, Cytefen.Connect.Resources.Resources.CytefenResource.Error, Application.Current.MainWindow);
                        });
                    }
                }
                else
                {
                    await OpenContainer(containerLocationUrl: resultLocationName, containerName: openfromfolder);

                    // After a successful open, the result grid replaces the open-folder panel.
                    grdSearchExplorerResult.Visibility = Visibility.Visible;
                    openFolderPart.Visibility = Visibility.Collapsed;
                }

            }
            HideLoader();
        }

        /// <summary>
        /// double click from recent folder
        /// </summary>
        /// <param name="e"></param>
        protected async void ShowDoubleClickRecent(EventArgs e)
        {
            // Recent folders run the same steps as pinned ones, but without the existence check.
            // They read the same PinnedFolderData fields and open the location directly.
            string openfromfolder = string.Empty;
            string type = ((RoutedEventArgs)e).OriginalSource.GetType().Name;
            switch (type)
            {
                case "Image":
                {
                    var source = (Image)((RoutedEventArgs)e).OriginalSource;

                    var appRootUrl = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .RootFolderPath;
                    var resultLocationName = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.Location;
                    openfromfolder = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.FolderName;

                    // A server-relative location is prefixed with the root folder path, the same
                    // way as for pinned folders.
                    if (resultLocationName.StartsWith("/"))
                    {
                        resultLocationName = appRootUrl + resultLocationName;
                    }
                    await OpenContainer(containerLocationUrl: resultLocationName, containerName: openfromfolder);
                    break;

                }
                case "TextBlock":
                {
                    var source = (TextBlock)((RoutedEventArgs)e).OriginalSource;

                    var appRootUrl = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .RootFolderPath;
                    var resultLocationName = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.Location;
                    openfromfolder = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.FolderName;

                    if (resultLocationName.StartsWith("/"))
                    {
                        resultLocationName = appRootUrl + resultLocationName;
                    }

                    await OpenContainer(containerLocationUrl: resultLocationName, containerName: openfromfolder);
                    break;
                }
                case "Grid":
                {
                    var source = (Grid)((RoutedEventArgs)e).OriginalSource;

                    var appRootUrl = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .RootFolderPath;
                    var resultLocationName = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.Location;
                    openfromfolder = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.FolderName;

                    if (resultLocationName.StartsWith("/"))
                    {
                        resultLocationName = appRootUrl + resultLocationName;
                    }

                    await OpenContainer(containerLocationUrl: resultLocationName, containerName: openfromfolder);
                    break;
                }
                case "Path":
                {
                    var source = (System.Windows.Shapes.Path)((RoutedEventArgs)e).OriginalSource;

                    var appRootUrl = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .RootFolderPath;
                    var resultLocationName = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.Location;
                    openfromfolder = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.FolderName;

                    if (resultLocationName.StartsWith("/"))
                    {
                        resultLocationName = appRootUrl + resultLocationName;
                    }

                    await OpenContainer(containerLocationUrl: resultLocationName, containerName: openfromfolder);
                    break;
                }
                case "Border":
                {
                    var source = (Border)((RoutedEventArgs)e).OriginalSource;

                    var appRootUrl = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .RootFolderPath;
                    var resultLocationName = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.Location;
                    openfromfolder = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.FolderName;

                    if (resultLocationName.StartsWith("/"))
                    {
                        resultLocationName = appRootUrl + resultLocationName;
                    }

                    await OpenContainer(containerLocationUrl: resultLocationName, containerName: openfromfolder);
                    break;
                }
                case "MenuItem":
                {
                    var source = (MenuItem)((RoutedEventArgs)e).OriginalSource;

                    var appRootUrl = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .RootFolderPath;
                    var resultLocationName = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.Location;
                    openfromfolder = (((FrameworkElement)source.DataContext).DataContext as FolderViewModel)
                        .PinnedFolderData.FolderName;

                    if (resultLocationName.StartsWith("/"))
                    {
                        resultLocationName = appRootUrl + resultLocationName;
                    }

                    await OpenContainer(containerLocationUrl: resultLocationName, containerName: openfromfolder);
                    break;
                }
            }


            // These visibility changes and HideLoader run even when the clicked element type
            // matched no case and nothing was opened.
            grdSearchExplorerResult.Visibility = Visibility.Visible;
            openFolderPart.Visibility = Visibility.Collapsed;
            HideLoader();
        }

        /// <summary>
        /// Back Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Closing only raises CloseEvent. With no subscriber, the button does nothing.
            CloseEvent?.Invoke(this, e);
        }

        #endregion

        #region Open PopUp

        #region  search

        private void SearchTermTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The returned Task is not awaited, so the handler returns to the text box right away
            // while any container reopening continues.
            SearchOnTextChange();
        }

        private async Task SearchOnTextChange()
        {
            var keyword = SearchTermTextBox.Text;
            // Every keystroke cancels a pending search first. StopSearch also detaches
            // StartSearch, so re-adding it below never leaves more than one subscription on the
            // timer.
            StopSearch();
            // Searching starts only from three characters, 500 ms after the last keystroke. For
            // example, typing "abc" quickly starts the timer on "c", and typing "d" within 500 ms
            // restarts it, so only "abcd" is searched.
            if (keyword.Length >= 3)
            {
                _selectedRefiners.Clear();
                _timer.Interval = TimeSpan.FromMilliseconds(500.0);
                _timer.Tick += new EventHandler(StartSearch);
                _timer.Start();
            }

            // Clearing the box while a container is open goes back to listing that container,
            // along with any saved favourite. One or two characters only cancel the pending
            // search.
            if (string.IsNullOrEmpty(keyword) && _formStateHandler.Current.ContainerLocation != null)
            {
                var location = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                await OpenContainer(containerLocationUrl: location.LocationUrl, containerName: "fromsearch", savedSearch: _formStateHandler.Current.SelectedFavorite);
            }
        }

        private async void StartSearch(object sender, EventArgs e)
        {
            try
            {
                // Stopping the timer on the first tick makes each debounce fire only once.
                StopSearch();

                // The first search can arrive before the control is initialised, so the data
                // sources are registered and the state initialised on demand.
                if (!_isInitializeState)
                {
                    if (DataSourceProvider == null)
                    {
                        await RegisterDataSourcesAsync();
                    }

                    InitializeState();
                }

                txtBlockNoItem.Visibility = Visibility.Collapsed;
                openFolderPart.Visibility = Visibility.Collapsed;
                grdSearchExplorerResult.Visibility = Visibility.Visible;

                // Sorting and column filters from the previous result are dropped, so a new search
                // starts unsorted and unfiltered.
                TelerikSearchGrid.SortDescriptors.Clear();
                _filters.Clear();
               
                // The search text is stored in the shared state before SearchEverything runs, so
                // its query and search paths read the new term.
                _formStateHandler.Current.SearchValue = SearchTermTextBox.Text;

                // SearchEverything is async void and is not awaited, so the visibility updates
                // below run while the search is still loading.
                SearchEverything();

                if (_formStateHandler.Current.ContainerLocation != null)
                {
                    var locationInformation = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;

                    // A folder can only be created inside a container, so the new-folder menu is
                    // hidden when the open location is a file or a list item, or when no location
                    // is open.
                    if (locationInformation.LocationType == SharePointLocationType.File ||
                        locationInformation.LocationType == SharePointLocationType.ListItem)
                    {
                        grdNewFolderMenu.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        grdNewFolderMenu.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    grdNewFolderMenu.Visibility = Visibility.Collapsed;
                }


                // The global search button appears only while a search runs inside an open
                // container, offering to widen the search beyond it.
                if (_formStateHandler.Current.ContainerLocation != null && !string.IsNullOrEmpty(_formStateHandler.Current.SearchValue))
                {
                    btnGlobalSearch.Visibility = Visibility.Visible;
                }
                else
                {
                    btnGlobalSearch.Visibility = Visibility.Collapsed;
                }

                _isAuthorShowMoreClicked = false;
            }
            catch
            {
                // ignored
            }

        }

        private void StopSearch()
        {
            _timer.Tick -= new EventHandler(StartSearch);
            _timer.Stop();
        }


        /// <summary>
        /// Runs on the UI thread, and Dispatcher.Invoke returns the lambda's Task so the await
        /// covers the whole query.
        /// </summary>
        private async void SearchEverything()
        {
            await this.Dispatcher.Invoke(async () =>
            {
                FileLocationPathList.Clear();
                FolderLocationPathList.Clear();
                FileFolderLocationPathList.Clear();

                DisableTopBarMenuView();
                // The refiner selection and ordering from the previous result are cleared so they
                // do not narrow the new keyword search.
                _formStateHandler.Current.RefinerSelection = null;
                _formStateHandler.Current.OrderByList = null;

                // A favourite whose ShowSites is not DocumentCenter is treated as a list query on
                // the container. Document-centre favourites, and searches with no favourite, go
                // through search instead.
                if (_formStateHandler.Current.SelectedFavorite != null)
                {
                    if (_formStateHandler.Current.SelectedFavorite?.ShowSites != Cytefen.Connect.WpfControls.Settings.CompanyLinks.ShowSitesTypes.DocumentCenter)
                    {
                        await QueryDataAndUpdateGridAsync();
                    }
                    else
                    {
                        await SearchDataAndUpdateGridAsync(true);
                        // Search results cannot be sorted by the first column, so sorting on it is
                        // turned off here. QueryDataAndUpdateGridAsync turns it back on for list
                        // queries.
                        this.TelerikSearchGrid.Columns[0].IsSortable = false;
                        this.TelerikSearchGrid.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    await SearchDataAndUpdateGridAsync(true);
                    this.TelerikSearchGrid.Columns[0].IsSortable = false;
                    this.TelerikSearchGrid.Visibility = Visibility.Visible;
                }
            });
        }

        #endregion

        #region Data Binding

        private void DataBindSearchControls()
        {
            // First throws if no search result sources are configured. At least one is required
            // when this runs.
            _formStateHandler.Current.ResultSource = _applicationSettings.SearchResultSources.First();
        }

        #endregion

        #endregion

        #region Template methods

        private Task<IContainerLocation> GetContainerByLocationInformationAsync(ILocationInformation locationInfo)
        {
            // The data source is chosen for the location first, and that data source then resolves
            // the container.
            return DataSourceProvider.GetDataSourceByLocationInformation(locationInfo).GetContainerLocation(locationInfo);
        }

        private async Task QueryDataAndUpdateGridAsync(bool pushToHistory = true)
        {

            // Serialises grid queries so overlapping loads do not interleave grid updates.
            // A later ConfigureAwait(false) is why a switch back to the main thread comes later.
            await SemaphoreSlimQueryResults.WaitAsync().ConfigureAwait(true);
            try
            {
                ShowLoader();
                var watch = Stopwatch.StartNew();

                // Make column sortable for a dataLocation query
                this.TelerikSearchGrid.Columns[0].IsSortable = true;

                // Refiners from any earlier result are cleared because a container listing starts
                // without them.
                _refinerHandler.Clear();
                var views = await _formStateHandler.Current.ContainerLocation.GetLocationHandlerViews("Display");

                // Get first or default view
                var view = views.FirstOrDefault(v => v.IsDefaultView);
                
                // Get Custom View Fields if Favorite has one
                var customViewFields = await GetCustomViewFieldsForFavourite().ConfigureAwait(false);

                // MUST HAVE FEATURE
                // If default view is null, then we hide our result. 
                var pagedResult = await QueryDataAsync(view);



                // The query time ends here. _renderWatch starts timing the grid rendering that
                // follows.
                watch.Stop();
                _renderWatch = Stopwatch.StartNew();

                await ConnectWpfAppTools.GetCurrentJoinableTaskFactory().SwitchToMainThreadAsync();

                // A container with no default "Display" view shows the no-items text and hides the
                // results, refiners and location bar. The same happens when the result or its
                // items are null.
                if (view == null)
                {

                    grdScrollSearchResults.Visibility = Visibility.Collapsed;
                    txtBlockNoItem.Visibility = Visibility.Visible;


                    StackSearchRefiner.Visibility = Visibility.Collapsed;
                    StackLocation.Visibility = Visibility.Collapsed;

                    return;
                }

                grdScrollSearchResults.Visibility = Visibility.Visible;
                txtBlockNoItem.Visibility = Visibility.Collapsed;

                this.TelerikSearchGrid.IsFilteringAllowed = true;
                DynamicListSource gridPage = new DynamicListSource(view);

                // Custom view fields from the favourite replace the view's own columns only when
                // there is at least one of them.
                if (customViewFields != null && customViewFields.Count() > 0)
                {
                    gridPage = new DynamicListSource(view, customViewFields);
                }

                if (pagedResult == null)
                {
                    grdScrollSearchResults.Visibility = Visibility.Collapsed;
                    txtBlockNoItem.Visibility = Visibility.Visible;

                    StackSearchRefiner.Visibility = Visibility.Collapsed;
                    StackLocation.Visibility = Visibility.Collapsed;

                    return;
                }

                if (pagedResult.Items == null)
                {
                    grdScrollSearchResults.Visibility = Visibility.Collapsed;
                    txtBlockNoItem.Visibility = Visibility.Visible;

                    StackSearchRefiner.Visibility = Visibility.Collapsed;
                    StackLocation.Visibility = Visibility.Collapsed;
                    return;
                }
                
                grdScrollSearchResults.Visibility = Visibility.Visible;
                txtBlockNoItem.Visibility = Visibility.Collapsed;

                TelerikSearchGrid.Visibility = Visibility.Visible;
                await gridPage.AddItemsAsync(pagedResult.Items).ConfigureAwait(true);
                // SearchRecords is replaced with an empty collection before SetGridDataAsync loads
                // the new page, so rows from the previous result are not kept.
                SearchRecords = new ObservableCollection<DataGridRowRecord> { };


                await SetGridDataAsync(gridPage).ConfigureAwait(true);
                // _currentPage and the closure below keep paging state. Each call fetches the next
                // page, replaces _currentPage, and renders it with the same view and custom fields
                // as the first page. Once GetNextPage is null, a call does nothing.
                _currentPage = pagedResult;
                _getNextPageFunction = async () =>
                {
                    if (_currentPage.GetNextPage != null)
                    {
                        ShowLoader();
                        watch = Stopwatch.StartNew();

                        var resultNextPage = await _currentPage.GetNextPage();
                        _currentPage = resultNextPage;

                        var nextGridPage = new DynamicListSource(view);
                        if (customViewFields != null && customViewFields.Count() > 0)
                        {
                            nextGridPage = new DynamicListSource(view, customViewFields);
                        }
                        await nextGridPage.AddItemsAsync(_currentPage.Items);

                        await SetGridDataAsync(nextGridPage);
                        HideLoader();
                    }
                };
                // Only navigations record history. The pushed state is marked as a Query and has
                // no refiner selection, so going back restores a plain listing.
                if (pushToHistory)
                {
                    _formStateHandler.Current.QueryState = QueryState.Query;

                    _formStateHandler.Current.RefinerSelection = null;

                    _formStateHandler.PushCurrent();
                }

                // The back button needs at least two history entries, the current one and one to
                // return to.
                btnSearchExplorerBack.Visibility = _formStateHandler.History.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                ChangeResultSourceToDefaultContainerResultSource();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The finally block still hides the loader
                // and releases the semaphore, which also happens on the early returns above.
                _loggerOld.LogError(ex.Message);
            }
            finally
            {
                HideLoader();
                SemaphoreSlimQueryResults.Release();
            }
        }

        private async Task<IEnumerable<IField>> GetCustomViewFieldsForFavourite()
        {
            // The result is null when there is no favourite, no Query element, no ViewFields
            // element, or an error. Callers treat null and empty alike and fall back to the view's
            // columns.
            IEnumerable<IField> customViewFields = null;
            if (_formStateHandler.Current.SelectedFavorite != null)
            {
                XElement query = _formStateHandler.Current.SelectedFavorite.Settings?.Element(Names.Query);
                if (query != null)
                {
                    try
                    {
                        var viewFieldsElement = query?.Element(Names.ViewFields);
                        if (viewFieldsElement != null)
                        {
                            // The ViewFields XML is matched against the container's own fields, so
                            // only fields that exist in the container can come back.
                            var fields = await _formStateHandler.Current.ContainerLocation.GetLocationHandlerFields();
                            customViewFields = await CytefenQueryBuilder.GetViewFields(viewFieldsElement, fields);
                        }
                    }
                    catch(Exception ex)
                    {
                        _loggerOld.LogError(ex.ToString(), "Something went wrong while getting view fields in QueryDataAndUpdateGridAsync");
                    }
                }
            }

            return customViewFields;
        }

        private async Task QueryDataAndUpdateTreeViewAsync(bool pushToHistory = false)
        {
            try
            {

                // The tree view is loaded from _formStateHandlerTemp, so filling the tree does not
                // touch the main grid's container, favourite or history.
                var views = await _formStateHandlerTemp.Current.ContainerLocation.GetLocationHandlerViews("Display");
                var view = views.FirstOrDefault(v => v.IsDefaultView);
                var pagedResult = await QueryDataForTreeViewAsync(view);

                // Without a default view, or without a result or items, the tree is left unchanged
                // and nothing is reported.
                if (view == null)
                {
                    return;
                }

                DynamicListSource gridPage = new DynamicListSource(view);


                if (pagedResult == null) return;

                if (pagedResult.Items == null) return;

                await gridPage.AddItemsAsync(pagedResult.Items);
                await SetTreeViewDataAsync(gridPage);

            }
            catch (Exception ex)
            {
                _loggerOld.LogError(ex.Message);
                // Unlike the grid query, a failure here is shown to the user as well as logged.
                MessageBox.Show("Something went wrong", "Notification");
            }
        }

        private void ChangeResultSourceToDefaultContainerResultSource()
        {
            this.Dispatcher.Invoke(() =>
            {
                // The default is the first configured source with ContainerScope set. If none has
                // it, ResultSource becomes null.
                SearchResultSource defaultSearchResultSource = _applicationSettings.SearchResultSources.FirstOrDefault(l => l.ContainerScope == true);

                _formStateHandler.Current.ResultSource = defaultSearchResultSource;
            });
        }

        #endregion


    }
}
