using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUps;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The right-click menus of the grid (GridContextMenu) and the folder tree (TreeViewContextMenu): their items
    /// are filled when they open, from the clicked row (CreateFavoriteMenu) or else the defaults (OpenFolder.GridAndTreeData), and
    /// a click hands the menu item on to the action its text names. The grid's selection fills FileLocationPathList,
    /// which the toolbar's buttons act on, and "New folder" (menu item or the button in grdNewFolderMenu) creates a folder.
    /// </summary>
    public partial class OpenFolder
    {
        private async void GridContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            GridContextMenu.ItemsSource = null;
            try
            {
                var fieldValuesItem = (ClickedRow?.DataContext as DataGridRowRecord)?.DictionaryValue?.FieldValueItem;
                var items = fieldValuesItem != null ? await CreateFavoriteMenu(fieldValuesItem) : null;
                GridContextMenu.ItemsSource = items?.Count > 0 ? items : RowContextMenuItems;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
        }

        /// <summary>The tree's items act on the clicked folder node.</summary>
        private void TreeViewContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            foreach (var item in TreeViewContextMenuItems ?? new ObservableCollection<TelerikMenuItem>())
            {
                item.FileOpenUrl = (ClickedTreeViewElement?.DataContext as SiteNode)?.LocationUrl;
            }
            TreeViewContextMenu.ItemsSource = TreeViewContextMenuItems;
        }

        private async void ContextMenu_ItemClick(object sender, RadRoutedEventArgs e)
        {
            var item = (e.OriginalSource as FrameworkElement)?.DataContext as TelerikMenuItem;
            try
            {
                if (item == null)
                    return;
                if (item.Text == CytefenResource.OpenInBrowser || item.Text == CytefenResource.OpenInApplication)
                    Process.Start(item.FileOpenUrl?.EncodeUrlForSpecialChars());
                else if (item.Text == CytefenResource.CopyShortcut)
                    ClipboardHelper.CopyToClipboard("<a href=\"" + item.ItemUrl.EncodeUrlForSpecialChars() + "\">" + item.ItemUrl + "</a>", item.ItemUrl);
                else if (item.Text == CytefenResource.Copy || item.Text == CytefenResource.Download)
                {
                    // The pane's copy and download act on FileLocationPathList: here the clicked row.
                    FileLocationPathList.Clear();
                    FileLocationPathList.AddRange(PrepareDragfiles(new ObservableCollection<object> { ClickedRow.DataContext }));
                    if (item.Text == CytefenResource.Copy)
                        BtnSingleCopy_Click(sender, e);
                    else
                        BtnSingleDownload_Click(sender, e);
                }
                else if (item.Text == CytefenResource.Delete && item.LocationType == SharePointLocationType.Container)
                    DeleteLinkOptionMenu_Click(sender, e);
                else if (item.Text == CytefenResource.Delete)
                    DeleteSingleFile(sender, e);
                else if (item.Text == CytefenResource.Rename)
                    RenameSingleFile(sender, e);
                else if (item.Text == CytefenResource.Pin)
                    await AddToFavorite();
                else if (item.Text == CytefenResource.NewFolder)
                    CreateNewFolder(item.ItemUrl);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
        }

        /// <summary>The toolbar's selection: one row shows the single-item toolbar, several the multiple one, none hides both.</summary>
        private void TelerikSearchGrid_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            FileLocationPathList.Clear();
            FileLocationPathList.AddRange(PrepareDragfiles(TelerikSearchGrid.SelectedItems));
            if (FileLocationPathList.Count == 1)
                HideMultipleTopBarMenuView(FileLocationPathList[0]);
            else if (FileLocationPathList.Count > 1)
                ShowMultipleTopBarMenuView();
            else
                DisableTopBarMenuView();
        }

        /// <summary>The new-folder button of grdNewFolderMenu creates the folder in the open folder.</summary>
        private void BtnNewFolder_Click(object sender, RoutedEventArgs e)
        {
            CreateNewFolder(CurrentFolderUrl);
        }

        /// <summary>
        /// Asks for the name in the create-folder dialog, creates the folder in <paramref name="parentFolderUrl"/>
        /// and reloads the view at the folder that holds it.
        /// </summary>
        private void CreateNewFolder(string parentFolderUrl)
        {
            ModalDialog dialog = null;
            var dialogModel = ModalPopUpHelper.CreateDialogModelObjectForCreateFolder(parentFolderUrl, async parameter =>
            {
                var folderName = ((parameter as DialogModel)?.UserControl as CreateFolderPopUpUserControl)?.FolderName;
                CloseDialog(dialog);
                if (string.IsNullOrEmpty(parentFolderUrl) || string.IsNullOrEmpty(folderName))
                    return;
                Globals.ThisAddIn.TpControl.ShowLoader();
                var result = await new FolderOperations().CreateFolder(parentFolderUrl, folderName);
                Globals.ThisAddIn.TpControl.HideLoader();
                if (!result.isSuccess)
                {
                    ModalPopUpHelper.ShowMessage(result.message, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    return;
                }
                if (result.containerLocation != null)
                    _formStateHandler.Current.ContainerLocation = result.containerLocation;
                await ReloadOpenFolderItems(true);
            }, _ => CloseDialog(dialog));
            dialog = ModalPopUpHelper.CreateModalDialogObject(dialogModel, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            dialog.ShowDialog();
        }
    }
}
