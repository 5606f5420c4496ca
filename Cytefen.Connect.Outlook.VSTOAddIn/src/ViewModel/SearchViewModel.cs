/*
 * Holds the fields of one home-search result as plain auto-properties with no change notification,
 * so a bound list shows the values present when it binds. The four Is flags say what kind of item
 * the result is. The menu strings and Visibility properties shape its context menu, and the link
 * and path properties give the menu its targets.
 */
using System.Windows;
using System.Windows.Media;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.FileOpenDetails;
using Cytefen.Connect.WpfControls.SearchTextBox;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// One result of the home search (a site, library, folder or file), as the search list binds it;
    /// its menu handlers in the pane open LocationLink or ParentLocationLink.
    /// </summary>
    public class SearchViewModel : ISearchResult
    {
        public string Title { get; set; }
        public string UniqueId { get; set; }
        public string ParentFolderPath { get; set; }
        public ImageSource IconPath { get; set; }
        /// <summary>
        /// DropVisible is a Thickness rather than a Visibility, so the view uses it as a margin or
        /// border value.
        /// </summary>
        public Thickness DropVisible { get; set; }
        public string PinnedOrUnpinnedMenu { get; set; }
        public string OpenOrOpenContainMenu { get; set; }
        public Visibility NavigateToSiteMenuVisibility { get; set; }
        public Visibility CopyMenuVisibility { get; set; }
        public Visibility PinnedOrUnpinnedMenuVisibility { get; set; }
        public Visibility RenameMenuVisibility { get; set; }
        public Visibility DeleteMenuVisibility { get; set; }
        public string OpenOrOpenInBrowserMenu { get; set; }
        public string LocationLink { get; set; }
        public string ParentLocationLink { get; set; }
        public string OpenFolderLink { get; set; }
        public string SearchResultPath { get; set; }
        public string ParentWebUrl { get; set; }
        /// <summary>
        /// Rank is stored as given; nothing in this class sorts or compares results by it.
        /// </summary>
        public decimal Rank { get; set; }
        /// <summary>
        /// The kind flags are independent bools that nothing here keeps exclusive.
        /// </summary>
        public bool IsFile { get; set; }
        public bool IsFolder { get; set; }
        public bool IsLibrary { get; set; }
        public bool IsSite { get; set; }
        public IPinnedFolderInfo PinnedFolderInfo { get; set; }
        public INavigationInSearchCollection ListOfNavigationItem { get; set; }
        public IFileOpenDetails OpenInBrowserDetails { get; set; }
        public IFileOpenDetails OpenInApplicationDetails { get; set; }
        /// <summary>
        /// Icon is a string, kept apart from the ImageSource in IconPath.
        /// </summary>
        public string Icon { get; set; }
        public SharePointLocationInformation LocationInformation { get; set; }
    }
}
