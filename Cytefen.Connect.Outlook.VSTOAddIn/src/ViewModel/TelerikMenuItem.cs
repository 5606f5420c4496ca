using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// One entry of the open-folder context menus (folder tree, favourites, grid rows): the text shown and the
    /// SharePoint addresses the clicked entry acts on (OpenFolder.ItemActionsAndTrees/.8/.9 read them from the menu item's DataContext).
    /// </summary>
    public class TelerikMenuItem
    {
        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>Address opened in the browser.</summary>
        public string FileOpenUrl { get; set; }

        /// <summary>Address of the folder or file the entry acts on.</summary>
        public string ItemUrl { get; set; }

        public string WebUrl { get; set; }

        public SharePointLocationType LocationType { get; set; }
    }
}
