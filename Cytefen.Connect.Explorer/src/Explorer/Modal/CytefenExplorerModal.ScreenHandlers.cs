using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.Query.Refiner;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.ServiceModel.Emails;
using Microsoft.Extensions.Logging;
using Telerik.Windows;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Explorer.Modal
{
    /// <summary>
    /// The methods the other pieces call and did not hold. Where the add-in's own copy of this screen
    /// (009 OpenFolder / CytefenAdxOlForm.Navigation) has them, they follow its logic on this screen's fields.
    /// </summary>
    public partial class CytefenExplorerModal
    {
        /// <summary>
        /// New navigation state, the configured search result sources, and the search box caption
        /// (009 OpenFolder.InitializeState).
        /// </summary>
        public void InitializeState()
        {
            this._formStateHandler = new NavigateStateHandler();
            this._formStateHandler.History.Clear();

            this._applicationSettings = new ApplicationSettings(DataSourceProvider);
            this._applicationSettings.Load();

            DataBindSearchControls();
            this._isInitializeState = true;
            this.IsNavigateFromSearch = false;
            this.TxtSearchBlock.Text = CytefenResource.SearchInSharepoint;
        }

        /// <summary>
        /// Opens a SharePoint container (a folder, list or site) in the grid, optionally with a
        /// favourite's saved query.
        /// </summary>
        public async Task OpenContainer(string containerLocationUrl, string containerName, Favorite savedSearch = null)
        {
            if (!this._isInitializeState)
            {
                if (DataSourceProvider == null)
                {
                    await RegisterDataSourcesAsync();
                }

                InitializeState();
            }

            var locationInformation = new SharePointLocationInformation(containerLocationUrl);
            // A reload (ReloadOpenFolderItems) opens this container, not the place opened before.
            this._locationInformation = null;
            this._formStateHandler.Current.SelectedFavorite = savedSearch;
            this._formStateHandler.Current.ContainerLocation = await GetContainerByLocationInformationAsync(locationInformation);
            ChangeResultSourceToDefaultContainerResultSource();

            this.CurrentFolderUrl = containerLocationUrl;
            this.SearchTermTextBox.Text = string.Empty;
            this.openFolderPart.Visibility = Visibility.Collapsed;
            this.grdSearchExplorerResult.Visibility = Visibility.Visible;
            this.TelerikSearchGrid.Visibility = Visibility.Visible;
            HideRefinerShowLocation();

            await QueryDataAndUpdateGridAsync();
            LoadTreeView(containerLocationUrl);
        }

        /// <summary>
        /// Fills the folder tree for a container once per URL.
        /// </summary>
        private async void LoadTreeView(string siteUrl)
        {
            if (string.IsNullOrEmpty(siteUrl) || siteUrl == this._lastLoadedTreeViewUrl)
            {
                return;
            }

            this._lastLoadedTreeViewUrl = siteUrl;
            this.trvFolderView.Visibility = Visibility.Visible;
            // The tree is queried from the temporary state's container (QueryDataAndUpdateTreeViewAsync).
            this._formStateHandlerTemp.Current.ContainerLocation = await GetContainerByLocationInformationAsync(new SharePointLocationInformation(siteUrl));
            await QueryDataAndUpdateTreeViewAsync();
        }

        /// <summary>
        /// A tree node that is a folder, list or site opens in the grid.
        /// </summary>
        private async void TrvFolderView_Selected(object sender, RadRoutedEventArgs e)
        {
            if (this.trvFolderView.SelectedItem is Cytefen.Connect.ViewModel.DataGridRowRecord row && row.DictionaryValue?.FieldValueItem is IContainerLocation container)
            {
                await OpenContainer(((SharePointLocationInformation)container.LocationInformation).LocationUrl, Convert.ToString(row.Field.ElementAtOrDefault(1)));
            }
        }

        /// <summary>
        /// Scrolled to the end of the grid: the next page of the query or search (009 OpenFolder.OnScrollChanged).
        /// </summary>
        private async void OnScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            var scrollViewer = (System.Windows.Controls.ScrollViewer)sender;
            if (_requestingData || _getNextPageFunction == null || e.VerticalChange <= 0 || scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight)
            {
                return;
            }

            _requestingData = true;
            try
            {
                await _getNextPageFunction();
            }
            finally
            {
                _requestingData = false;
            }
        }

        /// <summary>
        /// A refiner value ticked or cleared: the selection is rebuilt from every ticked value and the
        /// search runs again (009 OpenFolder.RefinerCheckBox_Checked). A box that the rebuilt list ticks
        /// again changes nothing.
        /// </summary>
        private async void RefinerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var box = (System.Windows.Controls.CheckBox)sender;
            if (!(box.DataContext is Cytefen.Connect.WpfControls.RefinerOptions.IRefinerData refinerData)
                || (box.IsChecked == true) == (_selectedRefiners.TryGetValue(refinerData.Type, out var name) && name == refinerData.RefinerName))
            {
                return;
            }

            if (box.IsChecked == true)
            {
                _selectedRefiners.AddOrUpdate(refinerData.Type, refinerData.RefinerName, (k, v) => refinerData.RefinerName);
            }
            else
            {
                _selectedRefiners.TryRemove(refinerData.Type, out _);
            }

            var selection = new RefinerEntryCollection();
            foreach (var selected in _selectedRefiners)
            {
                foreach (var refiner in refinerData.Refiners.Where(r => r.Name == selected.Value))
                {
                    foreach (var value in refiner.Values.Where(v => v.Title == selected.Key))
                    {
                        selection.AddRefiner(value);
                    }
                }
            }

            _formStateHandler.Current.RefinerSelection = selection;
            DisableTopBarMenuView();
            await SearchDataAndUpdateGridAsync(true);
        }

        /// <summary>
        /// Back: the previous state of the history, queried or searched again.
        /// </summary>
        private async void BtnSearchExplorerBack_Click(object sender, RoutedEventArgs e)
        {
            if (_formStateHandler.PopPrevious())
            {
                await LoadDataAsync(true);
            }
        }

        /// <summary>
        /// The search beyond the open container: the first result source, which has no container scope.
        /// </summary>
        private async void BtnGlobalSearch_Click(object sender, RoutedEventArgs e)
        {
            DataBindSearchControls();
            btnGlobalSearch.Visibility = Visibility.Collapsed;
            await SearchDataAndUpdateGridAsync(true);
        }

        /// <summary>
        /// The search's result sources to choose from; the search runs again in the chosen one.
        /// </summary>
        private void BtnViewDropdown_Click(object sender, RoutedEventArgs e)
        {
            var menu = new System.Windows.Controls.ContextMenu { PlacementTarget = btnViewDropdown };
            foreach (var source in _applicationSettings?.SearchResultSources ?? new List<SearchResultSource>())
            {
                var item = new System.Windows.Controls.MenuItem { Header = source.Title, IsChecked = source == _formStateHandler.Current.ResultSource };
                item.Click += async (s, a) =>
                {
                    _formStateHandler.Current.ResultSource = source;
                    await SearchDataAndUpdateGridAsync(true);
                };
                menu.Items.Add(item);
            }

            menu.IsOpen = true;
        }

        /// <summary>
        /// The company links, my links and teams of the quick access lists (the window calls this once
        /// the context is filled). A list that fails to load stays empty.
        /// </summary>
        public async Task LoadQuickAccessListsAsync()
        {
            async Task<System.Collections.IEnumerable> Load(Func<Task<System.Collections.IEnumerable>> load)
            {
                try
                {
                    return await load();
                }
                catch (Exception ex)
                {
                    _loggerOld.LogError(ex.ToString());
                    return null;
                }
            }

            lstCompanyLinks.ItemsSource = await Load(async () => await QuickAccessExplorerController.Instance.LoadCompanyLinks());
            lstMyLinks.ItemsSource = await Load(async () => await QuickAccessExplorerController.Instance.LoadMyLinks());
            lstTeams.ItemsSource = await Load(async () => await QuickAccessExplorerController.Instance.GetTeamsAsync());
        }

        /// <summary>
        /// A team opens at its library (a relative library URL lies under the team's site).
        /// </summary>
        private async void Teams_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstTeams.SelectedItem is Team team)
            {
                await OpenContainer(team.LibraryUrl?.Contains(team.WebUrl) == true ? team.LibraryUrl : team.WebUrl + team.LibraryUrl, team.Name);
            }
        }

        /// <summary>
        /// Files dropped on a company link, my link, team or pinned folder go there; the item's Tag names its list.
        /// </summary>
        private void QuickAccessItem_OnDrop(object sender, System.Windows.DragEventArgs e)
        {
            this.UploadFileAsync(sender, e, (string)((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// Files dropped on the grid go to the open folder.
        /// </summary>
        private void TelerikSearchGrid_Drop(object sender, System.Windows.DragEventArgs e)
        {
            this.UploadFileAsync(sender, e, "Grid");
        }

        /// <summary>
        /// The new-folder button: the name from the create-folder dialog, the folder made in the open
        /// folder by CreateFolder.
        /// </summary>
        private void BtnNewFolder_Click(object sender, RoutedEventArgs e)
        {
            var parentFolderUrl = CurrentFolderUrl;
            Cytefen.Connect.WpfControls.ModalPopUps.ModalDialog dialog = null;
            dialog = ModalPopUpHelper.CreateModalDialogObject(ModalPopUpHelper.CreateDialogModelObjectForCreateFolder(parentFolderUrl, async parameter =>
            {
                dialog?.Close();
                var folderName = ((parameter as DialogModel)?.UserControl as CreateFolderPopUpUserControl)?.FolderName;
                if (!string.IsNullOrEmpty(parentFolderUrl) && !string.IsNullOrEmpty(folderName))
                {
                    await CreateFolder(parentFolderUrl, folderName, true);
                }
            }, parameter => dialog?.Close()), null, Application.Current.MainWindow);
            dialog?.ShowDialog();
        }

        /// <summary>
        /// Rows for the folder tree: every field of the view, in the view's order (009
        /// OpenFolder.SetTreeViewDataAsync).
        /// </summary>
        private async Task SetTreeViewDataAsync(DynamicListSource gridPage)
        {
            var defaultView = gridPage.View;
            TreeViewRecords = new ObservableCollection<Cytefen.Connect.ViewModel.DataGridRowRecord>();

            foreach (DictionaryValue row in gridPage)
            {
                var rec = new Cytefen.Connect.ViewModel.DataGridRowRecord();

                if (gridPage.View != null)
                {
                    foreach (var field in defaultView.Fields)
                    {
                        foreach (var item in row.FieldValueItem.FieldValues)
                        {
                            if (item.Key == field.InternalName)
                            {
                                var value = await item.Value.GetDisplayValue();
                                rec.Field.Add(item: value);
                            }
                        }
                    }
                }

                rec.DictionaryValue = row;
                TreeViewRecords.Add(item: rec);
            }

            this.trvFolderView.ItemsSource = TreeViewRecords;
        }

        /// <summary>
        /// A search for the current state, with refiners and paging; pushToHistory records it for
        /// the back button.
        /// </summary>
        private Task SearchDataAndUpdateGridAsync(bool pushToHistory, bool fromBackButton = false)
        {
            return LoadNextSearchPageAsync(fromBackButton, pushToHistory);
        }

        /// <summary>
        /// Hides the folder-menu bar (009 OpenFolder.DisableTopBarMenuView, this screen's one menu).
        /// </summary>
        public void DisableTopBarMenuView()
        {
            grdNewFolderMenu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The counterpart of HideLocationShowRefiner (009 OpenFolder.HideRefinerShowLocation).
        /// </summary>
        public void HideRefinerShowLocation()
        {
            StackLocation.Visibility = Visibility.Visible;
            StackSearchRefiner.Visibility = Visibility.Collapsed;
            trvFolderView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The grid rows' context menu: pin (009 OpenFolder.InitializeRowContextMenuItems).
        /// </summary>
        private void InitializeRowContextMenuItems()
        {
            var pinItem = new RadMenuItem { Header = CytefenResource.Pin };
            pinItem.Click += async (s, e) => await PinSelectedRowAsync();
            var newFolderItem = new RadMenuItem { Header = CytefenResource.NewFolder };
            newFolderItem.Click += (s, e) =>
            {
                var createFolder = new CreateFolderClosure { owner = this, parentFolderUrl = CurrentFolderUrl };
                createFolder.dialog = ModalPopUpHelper.CreateModalDialogObject(ModalPopUpHelper.CreateDialogModelObjectForCreateFolder(CurrentFolderUrl, createFolder.OnCreateFolderConfirmed, createFolder.OnCreateFolderCancelled), null, Application.Current.MainWindow);
                createFolder.dialog?.ShowDialog();
            };
            var renameItem = new RadMenuItem { Header = CytefenResource.Rename };
            renameItem.Click += (s, e) =>
            {
                var url = SelectedRowLocation()?.LocationUrl;
                if (url == null)
                {
                    return;
                }

                var folderUrl = url.Substring(0, url.LastIndexOf('/'));
                var rename = new RenameItemClosure
                {
                    owner = this,
                    fileName = Outlook.VSTOAddIn.Tools.GetTheFileName(url),
                    fileWebUrl = SelectedRowLocation().WebUrl,
                    currentFolderUrLfull = folderUrl,
                    currentFolderUrl = folderUrl.Replace(new Uri(folderUrl).GetLeftPart(UriPartial.Authority), string.Empty)
                };
                rename.dialog = ModalPopUpHelper.CreateModalDialogObject(ModalPopUpHelper.CreateDialogModelForRename(rename.fileName, rename.OnRenameConfirmed, rename.OnRenameCancelled), null, Application.Current.MainWindow);
                rename.dialog?.ShowDialog();
            };
            var deleteItem = new RadMenuItem { Header = CytefenResource.Delete };
            deleteItem.Click += (s, e) =>
            {
                var url = SelectedRowLocation()?.LocationUrl;
                if (url != null)
                {
                    var deleteFile = new DeleteFileClosure { owner = this, fileAbsoluteUrl = url };
                    deleteFile.dialog = ModalPopUpHelper.ShowDeleteModal(Application.Current.MainWindow, Outlook.VSTOAddIn.Tools.GetTheFileName(url), 1, deleteFile.OnDeleteConfirmed);
                    deleteFile.dialog?.ShowDialog();
                }
            };
            this.TelerikSearchGrid.ContextMenu = new System.Windows.Controls.ContextMenu { ItemsSource = new[] { pinItem, newFolderItem, renameItem, deleteItem } };
        }

        /// <summary>
        /// The location of the grid's selected row (a list item or a search result), or null.
        /// </summary>
        private SharePointLocationInformation SelectedRowLocation()
        {
            return RowLocation(this.TelerikSearchGrid.SelectedItem);
        }

        /// <summary>
        /// The location of a grid row (a list item or a search result), or null.
        /// </summary>
        private static SharePointLocationInformation RowLocation(object row)
        {
            var item = (row as Cytefen.Connect.ViewModel.DataGridRowRecord)?.DictionaryValue?.FieldValueItem;
            return (SharePointLocationInformation)(item is ISearchItem searchItem ? searchItem.LocationInformation : (item as IHandlerItem)?.LocationInformation);
        }

        /// <summary>
        /// Pins the selected row, or the open container, in the e-mail tracking service (as 009
        /// OpenFolder.AddToFavoriteFromTreeview builds the pin).
        /// </summary>
        private async Task PinSelectedRowAsync()
        {
            var location = SelectedRowLocation() ?? (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation?.LocationInformation;
            if (location == null)
            {
                return;
            }

            var pinnedFolder = new PinnedFolderData
            {
                FolderName = Uri.UnescapeDataString(Outlook.VSTOAddIn.Tools.GetTheFileName(location.LocationUrl.TrimEnd('/'))),
                ClientId = CytefenConnectContext.Instance.CustomerId,
                Location = location.LocationUrl,
                ParentLocation = location.ListUrl,
                UserId = CytefenConnectContext.Instance.UserEmailId,
                WebUrl = location.SiteUrl,
            };
            await EmailTrackingApiHelper.SavePinnedFolderAsync(pinnedFolder, await _authHandler.GetTenantUrl());
        }

        /// <summary>
        /// Asks before unpinning a folder, removes the pin, and reloads the pinned list. False when
        /// the user cancels or the delete fails (009 CytefenAdxOlForm.HandleDeletePinnedFolderAsync
        /// and ConfirmDeleteAndReloadPinnedFoldersAsync).
        /// </summary>
        private async Task<bool> ConfirmDeleteAndReloadPinnedFoldersAsync(string folderAbsoluteUrl)
        {
            bool deleteConfirm = false;
            this.Dispatcher.Invoke(() => ModalPopUpHelper.ShowConfirmationMessage(CytefenResource.DeletePinnedFolderConfirmation, CytefenResource.UnPinFolder, "UnPinFolder", "Cancel", _ =>
            {
                deleteConfirm = true;
            }, Application.Current.MainWindow));

            if (!deleteConfirm)
            {
                return false;
            }

            bool confirmed = false;
            try
            {
                // The pin is deleted by its key (the list holds each pin's Url relative to its WebUrl).
                var pin = this.ObjNavigateViewModel.PinnedFolders.FirstOrDefault(p => folderAbsoluteUrl == (p.Url.StartsWith("/") ? p.WebUrl + p.Url : p.Url));
                confirmed = pin != null && await EmailController.DeletePinnedFolderAsync(pin.RowKey).ConfigureAwait(false);

                var pinnedFolders = await EmailController.GetPinnedFoldersAsync(_currentUserEMail, CytefenConnectContext.Instance.CustomerId);
                this.Dispatcher.Invoke(() =>
                {
                    this.ObjNavigateViewModel.PinnedFolders.Clear();
                    foreach (PinnedViewModel pinnedViewModel in pinnedFolders)
                    {
                        pinnedViewModel.Url = pinnedViewModel.Url.Replace(pinnedViewModel.WebUrl, string.Empty);
                        this.ObjNavigateViewModel.PinnedFolders.Add(pinnedViewModel);
                    }
                });
            }
            catch (Exception ex)
            {
                _loggerOld.LogError($"Error while deleting pinned folder {ex}");
            }

            return confirmed;
        }

        /// <summary>
        /// Rows dragged out of the grid are copied; more than the allowed number cancels the drag
        /// (009 OpenFolder.OnGridViewRowDragInitialize).
        /// </summary>
        private void OnGridViewRowDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.Copy;
            var gridView = (Telerik.Windows.Controls.GridView.GridViewDataControl)sender;
            if (gridView.SelectedItems.Count <= CytefenConnectSettings.Instance.DragFileCount)
            {
                // The rows' files are downloaded to a new temporary folder first and handed over as a
                // file drop (009 OpenFolder.DownloadFileFromSharePoint).
                var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                var files = new List<string>();
                foreach (var row in gridView.SelectedItems)
                {
                    var location = RowLocation(row);
                    if (location?.LocationType == SharePointLocationType.File)
                    {
                        var filePath = Path.Combine(folder, Uri.UnescapeDataString(Outlook.VSTOAddIn.Tools.GetTheFileName(location.LocationUrl)));
                        File.WriteAllBytes(filePath, Task.Run(() => FileOperations.GetFileContentAsync(location.LocationUrl)).GetAwaiter().GetResult());
                        files.Add(filePath);
                    }
                }

                args.Data = new System.Windows.DataObject(System.Windows.DataFormats.FileDrop, files.ToArray());
            }
            else
            {
                args.Data = null;
                args.DragVisual = null;
                args.Handled = false;
                args.Cancel = true;
                this.Dispatcher.Invoke(() => MessageBox.Show(CytefenResource.ExceedingFileCountErrorMessageForDrag, CytefenResource.MessageTypeInformation));
            }
        }

        private void TelerikSearchGrid_GiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
            e.SetCursor(Cursors.Cross);
            e.Handled = true;
        }

        private void TelerikSearchGrid_DragLeave(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Opens a file by its URL, with the program its file association names or else the
        /// default one.
        /// </summary>
        private void OpenFileDefault(IFieldValuesItem fieldValuesItem)
        {
            var locationInformation = fieldValuesItem is ISearchItem searchItem
                ? searchItem.LocationInformation
                : ((IHandlerItem)fieldValuesItem).LocationInformation;
            FileOpeningHelper.OpenFile(FileAssociations ?? new List<FileAssociation>(), ((SharePointLocationInformation)locationInformation).LocationUrl);
        }

        /// <summary>
        /// Saves the company's row of the favourite's list again, so that the list's item event
        /// receiver creates the company folder; the caller then waits for its URL. Returns the row.
        /// </summary>
        private async Task<IHandlerItem> TriggerCompanyEventReceiverToCreateFolder(Favorite favorite, int rowId)
        {
            var listLocation = new SharePointLocationInformation(favorite.Location.Element("LocationUrl")?.Value);
            var container = await GetContainerByLocationInformationAsync(listLocation);
            var fields = await container.GetLocationHandlerFields();
            var result = await container.QueryPaged(new LocationDataQuery(new FieldFilterCriteria(fields["ID"], FilterOperator.Eq, rowId)));
            var companyItem = result.Items.First();
            await companyItem.SaveHandlerItem();
            return companyItem;
        }

        /// <summary>
        /// The upload window's count of the dropped files still waiting (GlobalVar.SelectedFiles).
        /// </summary>
        private void UpdateUploadFileWindow(object sender, EventArgs e)
        {
            MultipleFileUploadViewModel.NoOfItems = (GlobalVar.SelectedFiles?.Count ?? 0).ToString();
        }

        /// <summary>
        /// Uploads the dropped files (GlobalVar.SelectedFiles) into the folder; files that exist
        /// there already go to the overwrite/rename dialog. Then the folder is reloaded.
        /// </summary>
        private async Task UploadMultipelFilesAsync(string websiteUrl, string folderUrl, object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                ShowLoader();
                var uploadResults = new List<IUploadStatus>();
                foreach (var filePath in GlobalVar.SelectedFiles)
                {
                    // A dropped folder is made in the target, and its tree copied into it.
                    if (Directory.Exists(filePath))
                    {
                        var folderName = Path.GetFileName(filePath.TrimEnd('\\', '/'));
                        if (await CreateFolder(folderUrl, folderName, false))
                        {
                            await CreateFolderRecursive(folderUrl + "/" + Outlook.VSTOAddIn.Tools.SanitizeFileName(folderName), filePath, false);
                        }

                        continue;
                    }

                    var (uploadStatus, _) = await EmailController.UploadEmailAttachmentsByPath(filePath, Path.GetFileName(filePath), folderUrl);
                    uploadResults.Add(uploadStatus);
                }

                var existingFiles = uploadResults.Where(r => r.Status == BaseTypes.UploadStatus.FileAlreadyExists).ToList();
                if (existingFiles.Count > 0)
                {
                    var fileSuffixes = await EmailController.GetExistingFileList(existingFiles.Select(f => f.FileName).ToList(), folderUrl);
                    await EmailController.ProcessExistingFilesWithNewPopUp(existingFiles, fileSuffixes);
                }

                GlobalVar.SelectedFiles = null;
                // The reload opens the folder uploaded to.
                _locationInformation = (await GetContainerByLocationInformationAsync(new SharePointLocationInformation(folderUrl))).LocationInformation;
                await ReloadOpenFolderItems();
            }
            catch (Exception ex)
            {
                _loggerOld.LogError(ex.ToString());
            }
            finally
            {
                HideLoader();
            }
        }

        /// <summary>
        /// The create-folder closure (CytefenExplorerModal.Closures) reloads the container that the form
        /// state holds.
        /// </summary>
        private Task ReloadOpenFolderItems(bool? getContainer)
        {
            if (getContainer == true)
            {
                _locationInformation = null;
            }

            return ReloadOpenFolderItems();
        }

        /// <summary>
        /// The rename closure (CytefenExplorerModal.Closures) reloads the open folder, which holds the renamed
        /// file or folder.
        /// </summary>
        private Task ReloadOpenFolderItems(SharePointLocationType locationType)
        {
            return ReloadOpenFolderItems();
        }

        /// <summary>
        /// The search closure of CytefenExplorerModal.Closures: the screen it shows results on, and whether the
        /// search came from the back button.
        /// </summary>
        private sealed partial class SearchViewClosure
        {
            public CytefenExplorerModal ui;

            public bool fromBackButton;
        }
    }
}
