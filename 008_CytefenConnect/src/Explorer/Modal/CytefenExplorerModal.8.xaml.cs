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
using Microsoft.Extensions.Logging;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Explorer.Modal
{
    /// <summary>
    /// The methods the other pieces call and did not hold. Where the add-in's own copy of this screen
    /// (009 OpenFolder / CytefenAdxOlForm.2) has them, they follow its logic on this screen's fields.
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
            await QueryDataAndUpdateTreeViewAsync();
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
            this.TelerikSearchGrid.ContextMenu = new System.Windows.Controls.ContextMenu { ItemsSource = new[] { pinItem } };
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
                confirmed = await PinnedFoldersController.Instance.DeletePinnedFolderAsync(folderAbsoluteUrl).ConfigureAwait(false);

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
            if (gridView.SelectedItems.Count > CytefenConnectSettings.Instance.DragFileCount)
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
    }
}
