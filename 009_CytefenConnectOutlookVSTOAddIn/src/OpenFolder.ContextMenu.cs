using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Telerik.Windows;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The right-click menus of the grid (GridContextMenu) and the folder tree (TreeViewContextMenu): their items
    /// are filled when they open, from the clicked row (CreateFavoriteMenu) or else the defaults (OpenFolder.3), and
    /// a click hands the menu item on to the action its text names.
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
                item.FileOpenUrl = (ClickedRow2?.DataContext as SiteNode)?.LocationUrl;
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
                // CytefenResource.NewFolder: this view has no create-folder action to hand on to.
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
        }
    }
}
