/*
 * Builds the context menu for a SharePoint folder, library or file shown in the add-in, and opens
 * the pin dialog that adds a folder to the user's favorites. CreateFavoriteMenu tests the item
 * against four interfaces in a fixed order and uses the first that matches. Containers get folder
 * actions, while files get open, copy, download, delete and rename actions. For files it resolves
 * the parent folder and picks a file association from the extension to decide which open actions
 * appear. AddToFavorite reads the control's current location and selected link item, climbs from a
 * document to its folder, and passes that folder's URLs to the pin dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Connect.Controllers;
using System.Runtime.CompilerServices;
using Cytefen.Connect.Resources.Resources;
using Telerik.Windows.Controls;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.ServiceModel;
using Cytefen.ServiceModel.Emails;
using Cytefen.UrlUtilities;
using Cytefen.Xml.Tools;
using Microsoft.VisualStudio.Threading;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder : UserControl
    {
        /// <summary>
        /// Create the favorite menu for the context menu
        /// </summary>
        public async System.Threading.Tasks.Task<ObservableCollection<TelerikMenuItem>> CreateFavoriteMenu(IFieldValuesItem fieldValuesItem)
        {
            // Items go in the order they are added, and an item matching none of the four
            // interfaces gets this empty collection back.
            var menuList = new ObservableCollection<TelerikMenuItem>();
            // The tenant URL is read once up front and passed to the browser-URL builder in both
            // file branches.
            var linkedToUrl = CytefenConnectContext.Instance.TenantUrl;

            // The checks run from search container through search item, container location and
            // container location item. An object implementing more than one of these interfaces is
            // handled only by the first branch it matches.
            if (fieldValuesItem is ISearchContainer searchContainer)
            {
                // The cast requires a SharePoint-backed location; any other LocationInformation
                // type throws InvalidCastException here.
                var LocationInformation = (SharePointLocationInformation)searchContainer.LocationInformation;

                // For folders the browser target is the folder URL itself, so no file association
                // lookup is needed.
                var openInBrowser = new TelerikMenuItem
                {
                    IsEnabled = true,
                    Text = CytefenResource.OpenInBrowser,
                    FileOpenUrl = LocationInformation.FolderUrl
                };
                menuList.Add(openInBrowser);
                // This shortcut carries both the folder URL and the site URL, whereas the
                // search-file shortcut further down carries only the item URL.
                var copyShotcut = new TelerikMenuItem
                {
                    Text = CytefenResource.CopyShortcut,
                    IsEnabled = true,
                    ItemUrl = LocationInformation.FolderUrl,
                    WebUrl = LocationInformation.WebUrl,
                };
                menuList.Add(copyShotcut);
                // Group-by-library entries get no New folder action, and every other container
                // type does.
                if (LocationInformation.LocationType != SharePointLocationType.GroupByLibrary)
                {
                    var newFolder = new TelerikMenuItem
                    {
                        Text = CytefenResource.NewFolder,
                        IsEnabled = true,
                        ItemUrl = LocationInformation.FolderUrl,
                        WebUrl = ""
                    };
                    menuList.Add(newFolder);
                }

                // Delete and Rename are offered only for plain containers, so libraries and
                // group-by entries keep just the browse, shortcut and new-folder actions.
                if (LocationInformation.LocationType == SharePointLocationType.Container)
                {
                    var delete = new TelerikMenuItem
                    {
                        Text = CytefenResource.Delete,
                        IsEnabled = true,
                        ItemUrl = LocationInformation.FolderUrl,
                        WebUrl = LocationInformation.WebUrl,
                        LocationType = LocationInformation.LocationType
                    };
                    menuList.Add(delete);
                    var rename = new TelerikMenuItem
                    {
                        Text = CytefenResource.Rename,
                        IsEnabled = true,
                        ItemUrl = LocationInformation.FolderUrl,
                        WebUrl = LocationInformation.WebUrl,
                        LocationType = LocationInformation.LocationType
                    };
                    menuList.Add(rename);
                }
            }
            else
            {
                // For file results, the parent folder and the UniqueId and Path fields feed the
                // open-URL builders. The Path value also becomes the URL that every other action
                // targets.
                if (fieldValuesItem is ISearchItem searchItem)
                {
                    var LocationInformation = (SharePointLocationInformation)searchItem.LocationInformation;
                    // This is awaited before any item is built because GetFileWebUrl needs the
                    // parent folder URL; the result is cast to the SharePoint type like the item's
                    // own location.
                    var parentLocationInformation = (SharePointLocationInformation)await LocationInformation.GetParentLocationInformation();

                    // TryGetValue leaves the out variable null when the field is missing, and the
                    // conditional then passes null to Convert.ToString instead of awaiting a
                    // display value.
                    fieldValuesItem.FieldValues.TryGetValue("UniqueId", out var uniqueIdFieldValue);
                    var uniqueId = Convert.ToString(uniqueIdFieldValue != null ? await uniqueIdFieldValue.GetDisplayValue() : null);
                    // Path holds the file URL. It is the source of the extension and of every
                    // ItemUrl in this branch.
                    fieldValuesItem.FieldValues.TryGetValue("Path", out var fileLocationFieldValue);
                    var fileLocation = Convert.ToString(fileLocationFieldValue != null ? await fileLocationFieldValue.GetDisplayValue() : null);
                    fieldValuesItem.FieldValues.TryGetValue("ParentLink", out var parentLinkFieldValue);
                    _ = Convert.ToString(parentLinkFieldValue != null ? await parentLinkFieldValue.GetDisplayValue() : null);

                    var webUrl = LocationInformation.WebUrl;
                    // LocationUrl (the parent folder URL) and searchlocationUrl (the file's own
                    // URL) differ only in spelling, and the web-URL builder needs both.
                    var LocationUrl = parentLocationInformation.FolderUrl;
                    var searchlocationUrl = Convert.ToString(fileLocation);

                    // The extension is everything after the last dot, lowercased:
                    // ".../Reports/Q1.Summary.DOCX" gives "docx". With no dot, LastIndexOf returns
                    // -1, the start becomes 0, and the whole URL is used as the extension.
                    var fileExtension = searchlocationUrl.Substring(searchlocationUrl.LastIndexOf('.') + 1).ToLower();
                    // Ext is matched with a substring test, so the first association whose Ext
                    // text contains the extension wins. For example, "doc" would also match an
                    // entry whose Ext is "docx", which makes the order of FileAssociations
                    // significant.
                    var fileAssociation = Globals.ThisAddIn.FileAssociations
                        .Where(x => x.Ext.Contains(fileExtension)).FirstOrDefault();
                    // When no association mentions the extension, the entry whose Ext is "default"
                    // in any letter case is used instead.
                    if (fileAssociation == null)
                        fileAssociation = Globals.ThisAddIn.FileAssociations
                            .Where(fa => fa.Ext.ToLower() == "default").FirstOrDefault();

                    var webUri = string.Empty;
                    // A non-null Web setting means the file type can be opened in the browser, so
                    // the URL is computed and the item added. Otherwise this file gets no browser
                    // item.
                    if (fileAssociation.Web != null)
                    {
                        // The file URL, association, site URL, parent folder URL, unique id and
                        // tenant URL all go to the helper, which builds the browser link from
                        // them.
                        webUri = await FileOpeningHelper.GetFileWebUrl(searchlocationUrl, fileAssociation
                            , webUrl, LocationUrl, uniqueId, linkedToUrl);
                        var openInBrowser1 = new TelerikMenuItem
                        {
                            IsEnabled = true,
                            Text = CytefenResource.OpenInBrowser,
                            FileOpenUrl = webUri
                        };
                        menuList.Add(openInBrowser1);
                    }

                    // The application item depends only on whether the association names a desktop
                    // application, independent of the browser item, so a file can get both, one or
                    // neither.
                    if (fileAssociation.Application != null)
                    {
                        var openIDesktop = new TelerikMenuItem
                        {
                            IsEnabled = true,
                            Text = CytefenResource.OpenInApplication
                        };
                        // PDF files open straight from their file URL, and every other extension
                        // goes through GetFileApplicationUrl with the association. The comparison
                        // ignores case even though the extension is already lowercased.
                        if (string.Equals("pdf", fileExtension, StringComparison.OrdinalIgnoreCase))
                        {
                            openIDesktop.FileOpenUrl = searchlocationUrl;
                        }
                        else
                        {
                            webUri = FileOpeningHelper.GetFileApplicationUrl(searchlocationUrl, fileAssociation);
                            openIDesktop.FileOpenUrl = webUri;
                        }

                        menuList.Add(openIDesktop);
                    }

                    // Copy is offered only for Document-type locations, while the shortcut,
                    // download, delete and rename items follow for every file result.
                    if (LocationInformation.LocationType == SharePointLocationType.Document)
                    {
                        var copy = new TelerikMenuItem
                        {
                            Text = CytefenResource.Copy,
                            IsEnabled = true,
                            ItemUrl = searchlocationUrl
                        };
                        menuList.Add(copy);
                    }

                    // This shortcut carries no site URL and no location type, unlike the container
                    // shortcut above.
                    var copyShotcut = new TelerikMenuItem
                    {
                        Text = CytefenResource.CopyShortcut,
                        IsEnabled = true,
                        ItemUrl = searchlocationUrl,
                    };
                    menuList.Add(copyShotcut);
                    // Download, Delete and Rename all target the file URL together with the site
                    // URL. Delete and Rename also carry the location type, so whatever handles
                    // them can tell a file from a container.
                    var download = new TelerikMenuItem
                    {
                        Text = CytefenResource.Download,
                        IsEnabled = true,
                        ItemUrl = searchlocationUrl,
                        WebUrl = webUrl
                    };
                    menuList.Add(download);
                    var delete = new TelerikMenuItem
                    {
                        Text = CytefenResource.Delete,
                        IsEnabled = true,
                        ItemUrl = searchlocationUrl,
                        WebUrl = webUrl,
                        LocationType = LocationInformation.LocationType
                    };
                    menuList.Add(delete);
                    var rename = new TelerikMenuItem
                    {
                        Text = CytefenResource.Rename,
                        IsEnabled = true,
                        ItemUrl = searchlocationUrl,
                        WebUrl = webUrl,
                        LocationType = LocationInformation.LocationType
                    };
                    menuList.Add(rename);

                }
                else
                {
                    // This builds the same folder menu as the search-container branch, but from a
                    // browsed container location rather than a search result.
                    if (fieldValuesItem is IContainerLocation containerLocation)
                    {
                        var LocationInformation = (SharePointLocationInformation)containerLocation.LocationInformation;

                        var openInBrowser = new TelerikMenuItem
                        {
                            IsEnabled = true,
                            Text = CytefenResource.OpenInBrowser,
                            FileOpenUrl = LocationInformation.FolderUrl
                        };
                        menuList.Add(openInBrowser);
                        var copyShotcut = new TelerikMenuItem
                        {
                            Text = CytefenResource.CopyShortcut,
                            IsEnabled = true,
                            ItemUrl = LocationInformation.FolderUrl,
                            WebUrl = LocationInformation.WebUrl,
                        };
                        menuList.Add(copyShotcut);
                        if (LocationInformation.LocationType != SharePointLocationType.GroupByLibrary)
                        {
                            var newFolder = new TelerikMenuItem
                            {
                                Text = CytefenResource.NewFolder,
                                IsEnabled = true,
                                ItemUrl = LocationInformation.FolderUrl,
                                WebUrl = ""
                            };
                            menuList.Add(newFolder);
                        }

                        if (LocationInformation.LocationType == SharePointLocationType.Container)
                        {
                            var delete = new TelerikMenuItem
                            {
                                Text = CytefenResource.Delete,
                                IsEnabled = true,
                                ItemUrl = LocationInformation.FolderUrl,
                                WebUrl = LocationInformation.WebUrl,
                                LocationType = LocationInformation.LocationType
                            };
                            menuList.Add(delete);
                            var rename = new TelerikMenuItem
                            {
                                Text = CytefenResource.Rename,
                                IsEnabled = true,
                                ItemUrl = LocationInformation.FolderUrl,
                                WebUrl = LocationInformation.WebUrl,
                                LocationType = LocationInformation.LocationType
                            };
                            menuList.Add(rename);
                        }
                    }
                    else
                    {
                        // Browsed files get the same menu as search files, but the file URL comes
                        // from the location's own LocationUrl rather than from a Path field.
                        if (fieldValuesItem is IContainerLocationItem containerLocationItem)
                        {
                            var LocationInformation = (SharePointLocationInformation)containerLocationItem.LocationInformation;

                            var parentLocationInformation = (SharePointLocationInformation)await LocationInformation.GetParentLocationInformation();

                            // uniqueId stays empty when the item has no UniqueId field, and
                            // GetFileWebUrl then receives that empty id.
                            containerLocationItem.FieldValues.TryGetValue("UniqueId", out var uniqueIdFieldValue);
                            var uniqueId = string.Empty;
                            if (uniqueIdFieldValue != null)
                                uniqueId = Convert.ToString(await uniqueIdFieldValue.GetDisplayValue());
                            var webUrl = LocationInformation.WebUrl;
                            var LocationUrl = parentLocationInformation.FolderUrl;
                            // locationUrl (the file's own URL) and LocationUrl (the parent folder
                            // URL) differ only in case; the web-URL builder needs both.
                            var locationUrl = LocationInformation.LocationUrl;
                            // The extension follows the same rule as the search branch: the text
                            // after the last dot, lowercased, or the whole URL when there is no
                            // dot.
                            var fileExtension = locationUrl.Substring(locationUrl.LastIndexOf('.') + 1).ToLower();
                            var fileAssociation = Globals.ThisAddIn.FileAssociations
                                .Where(x => x.Ext.Contains(fileExtension)).FirstOrDefault();
                            if (fileAssociation == null)
                                fileAssociation = Globals.ThisAddIn.FileAssociations
                                    .Where(fa => fa.Ext.ToLower() == "default").FirstOrDefault();
                            var webUri = string.Empty;
                            if (fileAssociation.Web != null)
                            {
                                webUri = await FileOpeningHelper.GetFileWebUrl(locationUrl, fileAssociation
                                    , webUrl, LocationUrl, uniqueId, linkedToUrl);
                                var openInBrowser1 = new TelerikMenuItem
                                {
                                    IsEnabled = true,
                                    Text = CytefenResource.OpenInBrowser,
                                    FileOpenUrl = webUri
                                };
                                menuList.Add(openInBrowser1);
                            }

                            if (fileAssociation.Application != null)
                            {
                                var openIDesktop = new TelerikMenuItem
                                {
                                    IsEnabled = true,
                                    Text = CytefenResource.OpenInApplication
                                };
                                // As in the search branch, PDF opens from the raw file URL, and
                                // other types get an application URL built from the association.
                                if (string.Equals("pdf", fileExtension, StringComparison.OrdinalIgnoreCase))
                                {
                                    openIDesktop.FileOpenUrl = locationUrl;
                                }
                                else
                                {
                                    webUri = FileOpeningHelper.GetFileApplicationUrl(locationUrl, fileAssociation);
                                    openIDesktop.FileOpenUrl = webUri;
                                }

                                menuList.Add(openIDesktop);
                            }

                            // Unlike the search branch, every item built here, including Copy and
                            // Copy shortcut, carries the location type.
                            if (LocationInformation.LocationType == SharePointLocationType.Document)
                            {
                                var copy = new TelerikMenuItem
                                {
                                    Text = CytefenResource.Copy,
                                    IsEnabled = true,
                                    ItemUrl = locationUrl,
                                    LocationType = LocationInformation.LocationType
                                };
                                menuList.Add(copy);
                            }

                            var copyShotcut = new TelerikMenuItem
                            {
                                Text = CytefenResource.CopyShortcut,
                                IsEnabled = true,
                                ItemUrl = locationUrl,
                                LocationType = LocationInformation.LocationType
                            };
                            menuList.Add(copyShotcut);
                            var download = new TelerikMenuItem
                            {
                                Text = CytefenResource.Download,
                                IsEnabled = true,
                                ItemUrl = locationUrl,
                                WebUrl = webUrl,
                                LocationType = LocationInformation.LocationType
                            };
                            menuList.Add(download);
                            var delete = new TelerikMenuItem
                            {
                                Text = CytefenResource.Delete,
                                IsEnabled = true,
                                ItemUrl = locationUrl,
                                WebUrl = webUrl,
                                LocationType = LocationInformation.LocationType
                            };
                            menuList.Add(delete);
                            var rename = new TelerikMenuItem
                            {
                                Text = CytefenResource.Rename,
                                IsEnabled = true,
                                ItemUrl = locationUrl,
                                WebUrl = webUrl,
                                LocationType = LocationInformation.LocationType
                            };
                            menuList.Add(rename);
                        }
                    }
                }
            }
            // The list is empty when no branch matched. Otherwise it holds two to five items for
            // folders and four to seven for files, depending on location type and association.
            return menuList;
        }

        /// <summary>
        /// Add the workspace to the favorite
        /// </summary>
        private async System.Threading.Tasks.Task AddToFavorite(string locationUrl = null)
        {
            // The control's current location must be SharePoint-backed; the cast throws otherwise.
            var sharePointLocationInformation = (SharePointLocationInformation)this._locationInformation;
            IContainerLocation containerLocation;
            // A document is not pinned itself; instead a new location info is built from its
            // parent's LocationUrl, and that folder's container is fetched from the data source
            // serving it. Any other location type goes straight to the container lookup.
            if (sharePointLocationInformation.LocationType == SharePointLocationType.Document)
            {
                sharePointLocationInformation = new Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation(((SharePointLocationInformation)await sharePointLocationInformation.GetParentLocationInformation()).LocationUrl);
                containerLocation = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(sharePointLocationInformation).GetContainerLocation(sharePointLocationInformation);
            }
            else
                containerLocation = await GetContainerByLocationInformationAsync(sharePointLocationInformation);
            // The container's title is the default favorite name, used unless the selected link
            // item supplies one.
            var title = await containerLocation.GetTitle();
            try
            {
                // A selected link list item overrides the title with its Title field, but only
                // when that value is a non-empty string.
                if (this._selectedLinkListItem != null)
                {
                    // The string cast below throws if Title holds a non-string value. That
                    // failure, or any other failure reading the field, lands in the catch, which
                    // logs it and keeps the container title.
                    var webTitle =
                        await this._selectedLinkListItem?.FieldValues["Title"]?.GetValue();
                    if (!string.IsNullOrEmpty((string)webTitle))
                        title = (string)webTitle;
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
            // The pin data is taken from the container's location info, so for a document it
            // describes the parent folder, not the file.
            var sharePointLocationInformationParent =
                (SharePointLocationInformation)containerLocation.LocationInformation;
            // No dialog is shown when neither the container nor the link item produced a title.
            if (!string.IsNullOrEmpty(title))
            {

                // The folder, list and site URLs come from the container, and the customer and
                // user identity come from the shared context. The folder name is prefilled with
                // the resolved title.
                EmailController.ShowPinRenameDialog(new PinnedFolderData
                {
                    FolderName = title,
                    ClientId = CytefenConnectContext.Instance.CustomerId,
                    Location = (sharePointLocationInformationParent).LocationUrl,
                    ParentLocation = (sharePointLocationInformationParent).ListUrl,
                    UserId = CytefenConnectContext.Instance.UserEmailId,
                    WebUrl = (sharePointLocationInformationParent).SiteUrl
                }, true, true);
            }
        }
    }
}
