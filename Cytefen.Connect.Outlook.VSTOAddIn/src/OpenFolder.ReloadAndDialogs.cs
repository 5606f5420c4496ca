using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class OpenFolder : System.Windows.Controls.UserControl
    {
        protected async Task ReloadOpenFolderItems(bool fromNewFolder = false)
        {
            try
            {
                // All three path lists are emptied before the container is re-resolved, so if
                // anything below throws, the view is left empty rather than showing stale entries
                // from the previous folder.
                FileLocationPathList.Clear();
                FolderLocationPathList.Clear();
                FileFolderLocationPathList.Clear();
                DisableTopBarMenuView();

                SharePointLocationInformation currentLocation = null;
                // In general, the "CurrentFolderUrl" is up-to-date with the current location, but if the current form state does not have a selected location, then use the "_locationInformation" as a backup (fail-safe)
                if (_formStateHandler.Current.ContainerLocation != null)
                    currentLocation = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                else if (_locationInformation != null)
                    currentLocation = (SharePointLocationInformation)_locationInformation;
                else
                    currentLocation = new SharePointLocationInformation(CurrentFolderUrl);

                var currentLocationFolderUrl = currentLocation.FolderUrl;

                // When creating a new sub-folder, the "currentLocation.FolderUrl" is going to point at the base folder, if sub-folders are not enabled. To overcome this, use the "currentLocation.LocationUrl" as a backup
                if (fromNewFolder && currentLocation.LocationType != SharePointLocationType.File)
                    currentLocationFolderUrl = currentLocation.LocationUrl;

                // With no usable folder URL, nothing is reloaded and the path lists stay empty.
                if (!string.IsNullOrEmpty(currentLocationFolderUrl))
                {
                    var containerLocationInformation = new SharePointLocationInformation(currentLocationFolderUrl);

                    // It is necessary to save the "_formState" object to local variable, because the call to the "GetContainerByLocationInformationAsync()" can cause many methods to trigger to reload the grid and form state,
                    // which will overwrite the selected "NavigationInformation". It should be safe to reference the Location objet obtained from the local context.
                    var localContext = _formStateHandler.Current;

                    localContext.ContainerLocation = await GetContainerByLocationInformationAsync(containerLocationInformation);
                    localContext = null; // prevent "Access to modified capture" errors

                    // Clear filtering controls when navigating to a new folder. This was necessary because when filters were applied after viewing a recent file in a different folder, the filter gets reapplied at the top of the form state handler, which was causing all rows to be filtered.
                    _formStateHandler.Current.SelectedFavorite = null;
                    _formStateHandler.Current.OrderByList = null;
                    _formStateHandler.Current.GridFilter = null;

                    // The grid is queried only after the filters are cleared, so the new folder's
                    // rows are not hidden by filters carried over from the previous view.
                    await QueryDataAndUpdateGridAsync(false);

                    if (fromNewFolder)
                    {
                        var boolean = await OneDriveUrlVerifier.IsOneDriveUrl(currentLocation.ListUrl);

                        var urlToLoad = currentLocation.WebUrl;

                        if (_showChildSites)
                            urlToLoad = currentLocation.SiteUrl;

                        // A OneDrive list is checked last and overrides the child-sites choice, so
                        // the tree is rooted at the list itself.
                        if (boolean)
                            urlToLoad = currentLocation.ListUrl;

                        LoadTreeView(urlToLoad);

                    }
                    currentLocation = null;
                }
            }
            catch (Exception exception)
            {
                Logger?.LogError(exception, "Something went wrong in {method}", nameof(ReloadOpenFolderItems));
            }
        }

        #region Delete

        private static bool IsSelectedAttachmentOfEmail(IUploadFile file, string entryId)
        {
            // This matches only selected non-email items that share the given EntryId, which means
            // attachments belonging to that email.
            return !file.IsEmail && file.Selected && file.EntryId == entryId;
        }

        private static bool IsFirstUploadedEmail(IUploadFile email, List<IUploadStatus> uploadResults)
        {
            // The caller must pass a non-empty list; with no upload results, indexing element 0
            // throws.
            return email.EntryId == uploadResults[0].EntryId;
        }

        private static void CloseDialog(ModalDialog dialog)
        {
            if (dialog != null)
                dialog.Close();
        }

        #region Delete a folder

        private async void DeleteFolder(ModalDialog dialog, string locationAbsoluteUrl)
        {
            CloseDialog(dialog);

            this.Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.ShowLoader());

            // The code after this await stays on the UI thread, where the reload below touches
            // the view.
            var (isDeleted, errorMessage) = await FolderOperations.DeleteFolderAsync(locationAbsoluteUrl);
            if (!isDeleted)
            {
                // Deletion failures are reported using the main window as owner, while
                // file-operation errors use the Outlook window handle.
                this.Dispatcher.Invoke(() => ModalPopUpHelper.ShowMessage($"{CytefenResource.DeleteFolderErrorMessage}: {errorMessage}", CytefenResource.Delete, Application.Current.MainWindow));
            }

            this.Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.HideLoader());

            // Reload folders view and verify the existing path.
            await this.ReloadOpenFolderItems(SharePointLocationType.Folder);
        }

        private static void ReloadUnloggedMailNotification(List<UnloggedEmails> refreshUnloggedMaill)
        {
            CytefenCommon.ReloadUnloggedMail(refreshUnloggedMaill, false);
            // The count is formatted into the resource text before the bar is shown or hidden, so
            // the text matches the list even when it is empty and the bar is hidden.
            Globals.ThisAddIn.TpControl.ObjMainWindow.ucContainer.txtNotificationLog.Text = string.Format(CytefenResource.NotificationLog, refreshUnloggedMaill.Count.ToString());
            // The bar is shown with its timer only when at least one unlogged email remains; an
            // empty list hides it.
            if (refreshUnloggedMaill.Count > 0)
                Globals.ThisAddIn.TpControl.ShowNotificationBarStartTimer();
            else
                Globals.ThisAddIn.TpControl.HideNotificationBar();
        }

        #endregion

        #region Rename Folder

        private async void RenameFileDialog(object parameter, ModalDialog dialog, string fileName, string fileWebUrl, string currentFolderUrLfull, string currentFolderUrl, RoutedEventArgs e)
        {
            var renameFile = (parameter as DialogModel).UserControl as RenameFile;
            var newName = renameFile.NewName + renameFile.FileExtension;

            CloseDialog(dialog);

            // The comparison ignores case, so a rename that only changes letter case (for example
            // "Report.docx" to "report.docx") is treated as no change and nothing is sent.
            if (string.Equals(newName, fileName, StringComparison.OrdinalIgnoreCase)) return;

            this.Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.ShowLoader());

            SharePointLocationType locationType;
            (bool result, string errorMessage) result;

            // An empty extension is what marks the item as a folder. A file whose name has no
            // extension would therefore be renamed through the folder path.
            if (string.IsNullOrEmpty(renameFile.FileExtension))
            {
                locationType = SharePointLocationType.Folder;
                result = await FolderOperations.RenameFolder(fileWebUrl, currentFolderUrLfull, currentFolderUrl, fileName, newName).ConfigureAwait(false);
            }
            else
            {
                locationType = SharePointLocationType.File;
                result = await FileOperations.RenameFile(fileWebUrl, currentFolderUrLfull, currentFolderUrl, fileName, newName).ConfigureAwait(false);
            }

            if (result.result)
            {
                LogHistoryCacheClear(e);

                // InvokeAsync with an async lambda returns once the lambda reaches its first
                // await, so the outer await does not wait for the reload to finish. Hiding the
                // loader first means it is never shown during the reload.
                await this.Dispatcher.InvokeAsync(async () =>
                {
                    Globals.ThisAddIn.TpControl.HideLoader();
                    await this.ReloadOpenFolderItems(locationType);
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    Globals.ThisAddIn.TpControl.HideLoader();
                    ModalPopUpHelper.ShowMessage(result.errorMessage, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);

                });

            }
        }

        #endregion

        #region Delete a file

        private async void DeleteFile(ModalDialog dialog, string fileAbsoluteUrl, RoutedEventArgs e)
        {
            CloseDialog(dialog);

            this.Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.ShowLoader());

            var isDeleted = await FileOperations.DeleteSingleFileBasedOnUrl(fileAbsoluteUrl);

            if (isDeleted)
            {
                // The history cache is cleared only after a successful delete; a failed delete
                // shows an error, but the folder view is reloaded either way.
                LogHistoryCacheClear(e);
            }
            else
            {
                this.Dispatcher.Invoke(() => ModalPopUpHelper.ShowMessage(CytefenResource.DeleteFileErrorMessage, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle));
            }

            this.Dispatcher.Invoke(() => Globals.ThisAddIn.TpControl.HideLoader());

            // The reload is started without being awaited, so this handler returns before the
            // folder view is refreshed; any exception stays inside ReloadOpenFolderItems, which
            // catches and logs its own failures.
            _ = this.ReloadOpenFolderItems(false).ConfigureAwait(false);
        }

        #endregion

        #endregion
    }
}
