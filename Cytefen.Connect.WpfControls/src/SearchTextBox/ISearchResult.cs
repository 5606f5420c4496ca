/*
 * Describes one search hit for display: title, id, paths and links, rank, kind flags, icon,
 * context-menu labels and visibilities, and details for opening it in a browser or an application.
 */
using System.Windows;
using Microsoft.Toolkit.Diagnostics;
using Cytefen.Connect.WpfControls.FileOpenDetails;
using System.Windows.Media;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.WpfControls.SearchTextBox
{
    public interface ISearchResult
    {
        string Title { get; set; }
        string UniqueId { get; set; }
        string ParentFolderPath { get; set; }
        ImageSource IconPath { get; set; }
        /// <summary>
        /// Typed as Thickness, unlike the Visibility members below.
        /// </summary>
        Thickness DropVisible { get; set; }
        string PinnedOrUnpinnedMenu { get; set; }
        string OpenOrOpenContainMenu { get; set; }
        Visibility NavigateToSiteMenuVisibility { get; set; }
        Visibility CopyMenuVisibility { get; set; }
        Visibility PinnedOrUnpinnedMenuVisibility { get; set; }
        Visibility RenameMenuVisibility { get; set; }
        Visibility DeleteMenuVisibility { get; set; }
        string OpenOrOpenInBrowserMenu { get; set; }
        string LocationLink { get; set; }
        string ParentLocationLink { get; set; }
        string OpenFolderLink { get; set; }
        string SearchResultPath { get; set; }
        string ParentWebUrl { get; set; }
        /// <summary>
        /// Decimal, so ranks compare exactly, without binary floating-point rounding.
        /// </summary>
        decimal Rank { get; set; }
        /// <summary>
        /// These four kind flags are independent; nothing here requires exactly one of them to be
        /// true.
        /// </summary>
        bool IsFile { get; set; }
        bool IsFolder { get; set; }
        bool IsLibrary { get; set; }
        bool IsSite { get; set; }
        IPinnedFolderInfo PinnedFolderInfo { get; set; }



        /// <summary>
        /// Folder names and open parameters for navigating from this result.
        /// </summary>
        INavigationInSearchCollection ListOfNavigationItem { get; set; }
        IFileOpenDetails OpenInBrowserDetails { get; set; }
        IFileOpenDetails OpenInApplicationDetails { get; set; }
        string Icon { get; set; }
        SharePointLocationInformation LocationInformation { get; set; }

     


    }
}
