/*
 * Drives a folder-browsing panel in the Outlook add-in. It fills a tree view from the default
 * display view of the current container location. It routes quick-access tree selections either to
 * the task pane's own panels or to opening a container. It opens SharePoint search results and
 * container items in the browser or a desktop application, chosen by the add-in's file
 * associations. The fields _isFromTeams, _isFromCase, _teamslocationUrl and _caseLocationUrl are
 * reset at the start of each quick-access open and filled from the selected node before
 * OpenContainer is called.
 */
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Settings;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Query;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.Logging.BaseInterfaces;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Tools = Cytefen.Connect.Lormenex.Tools;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder : UserControl
    {
        #region Methods

        /// <summary>
        /// Loads the display views of the container held by _formStateHandlerTemp, picks the one
        /// flagged as default, queries its items, wraps them in a DynamicListSource built on that
        /// view and passes it to SetTreeViewDataAsync.
        /// </summary>
        private async Task QueryDataAndUpdateTreeViewAsync(bool allSiteSearch = false)
        {
            try
            {
                var lstView = await _formStateHandlerTemp.Current.ContainerLocation.GetLocationHandlerViews(nameof(Cytefen.LocationData.SharePoint.Schema.ViewType.Display));
                var view = lstView.FirstOrDefault(v => v.IsDefaultView);
                var result = await QueryDataForTreeViewAsync(view);

                // Results are only shown when a default view exists and the query returned an item
                // collection; otherwise the tree view is left as it was.
                if (view != null)
                {
                    var dynamicListSource = new DynamicListSource(view, null);
                    if (result != null && result.Items != null)
                    {
                        await dynamicListSource.AddItemsAsync(result.Items);
                        await SetTreeViewDataAsync(dynamicListSource);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the view lookup, query or tree update is logged with caller
                // details and reduced to a generic message. Dispatcher.Invoke shows it on the UI
                // thread, owned by the current Outlook window.
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                this.Dispatcher.Invoke(() =>
                {
                    ModalPopUpHelper.ShowMessage("Something went wrong", CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                });
            }
        }

        /// <summary>
        /// This method get and populate recent SharePoint  Container and Items.
        /// </summary>
        /// <returns>None</returns>
        private async Task OpenQuickAccessItem(SiteNode selItem)
        {
            // Reset per selection so Teams or case flags from an earlier node never reach the
            // OpenContainer calls below.
            _isFromTeams = false;
            _isFromCase = false;
            _teamslocationUrl = string.Empty;
            // The loader shown here is hidden on every exit path, including the early return for a
            // pinned location that no longer exists.
            Globals.ThisAddIn.TpControl.ShowLoader();
            Globals.ThisAddIn.TpControl.EnableQuickAccessControls();

            // Top-level category nodes are matched by their localized display name. Each one
            // switches the task pane to that panel; a node matching none of them falls through to
            // the Parent check.
            if (selItem.Name == CytefenResource.CompanyLinks)
            {
                Globals.ThisAddIn.TpControl.ShowCompanylinks();
            }
            else if (selItem.Name == CytefenResource.MyLinks)
            {
                Globals.ThisAddIn.TpControl.ShowMylinks();
            }
            else if (selItem.Name == CytefenResource.Recent)
            {
                await Globals.ThisAddIn.TpControl.ShowRecent();
            }
            else if (selItem.Name == CytefenResource.Pinned)
            {
                await Globals.ThisAddIn.TpControl.ShowPinned();
            }
            else if(selItem.Name == CytefenResource.Teams)
            {
                await ShowTeams(false);
            }

            // Only child nodes have a Parent and open an actual location; top-level categories
            // stop after the panel switch above.
            if (selItem.Parent != null)
            {
                if (selItem.Parent == CytefenResource.Teams)
                {
                    _isFromTeams = true;
                }
                if(selItem.Parent == CytefenResource.CompanyLinks || selItem.Parent == CytefenResource.MyLinks)
                {
                    if(selItem.Favorite != null)
                    {
                        if (selItem.Favorite?.ShowSites == WpfControls.Settings.CompanyLinks.ShowSitesTypes.Case)
                        {
                            var siteUrl = selItem.Favorite.Location.Element("SiteUrl")?.Value;
                            var caseUrl = selItem.LocationUrl;
                            var uriBuilder = new Uri(caseUrl);
                            var domain = uriBuilder.GetLeftPart(UriPartial.Authority).TrimEnd('/');
                            _caseLocationUrl = $"{domain}{siteUrl}";
                            _isFromCase = true;
                        }
                    }
                }
            
                StackLocation.Visibility = Visibility.Visible;
                trvFolderView.Visibility = Visibility.Visible;
                // A pinned location is checked for existence before opening. If it is gone and its
                // menu offers Unpin, the user is asked to confirm removal and the pinned list
                // reloads; otherwise an invalid-link error is logged and shown.
                if (selItem.Parent == CytefenResource.Pinned)
                {
                    FolderViewModel pinnedFolderViewModel = selItem.FolderViewModel;
                    //if location exist perform normal redirection
                    if (!await CytefenCommon.IsLocationStillExistAsync(pinnedFolderViewModel?.PinnedFolderData?.Location).ConfigureAwait(true))
                    {
                        if (pinnedFolderViewModel?.PinnedOrUnpinnedMenu == CytefenResource.Unpin)
                        {
                            //show confirm message box
                            _ = await Globals.ThisAddIn.TpControl.ConfirmDeleteAndReloadPinnedFoldersAsync(pinnedFolderViewModel?.PinnedFolderData?.Location).ConfigureAwait(false);
                        }
                        else
                        {
                            Logger.LogError(CytefenResource.InvalidLink, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                            this.Dispatcher.Invoke(() =>
                            {
                                ModalPopUpHelper.ShowMessage(CytefenResource.InvalidLink, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                            });
                        }

                        // Leaving here skips OpenContainer, so the result grid and folder part
                        // keep their current visibility.
                        StartTimer();
                        Globals.ThisAddIn.TpControl.HideLoader();
                        return;
                    }
                }

                // Company and personal links pass their favorite object, which carries the
                // ShowSites setting. Other children pass no favorite, the Teams flag and the
                // location URL again as the last argument.
                if (selItem.Parent == CytefenResource.CompanyLinks || selItem.Parent == CytefenResource.MyLinks)
                {
                    await OpenContainer(selItem.LocationUrl, selItem.Name, selItem.Favorite, false, false, false, _isFromCase);
                }
                else
                {
                    await OpenContainer(selItem.LocationUrl, selItem.Name, null, false, false, _isFromTeams, _isFromCase, selItem.LocationUrl);
                }

                // Once a container has opened, the result grid takes the place of the open-folder
                // part.
                grdSearchExplorerResult.Visibility = Visibility.Visible;
                openFolderPart.Visibility = Visibility.Collapsed;
            }

            Globals.ThisAddIn.TpControl.HideLoader();
        }

        /// <summary>
        /// Opens the given SharePoint item in the browser or in its application.
        /// </summary>
        /// <param name="fieldValueItem">FieldValueItem</param>
        private async Task OpenSharePointItem(IFieldValuesItem fieldValueItem)
        {
            // The tenant URL is passed to the web URL builder in both branches.
            string tenantURL = CytefenConnectContext.Instance.TenantUrl;
            // Both branches resolve a file association and open the item the same way. They differ
            // in where the path comes from: search items use their "Path" field, while container
            // items use their own location URL.
            if (fieldValueItem is ISearchItem)
            {
                SharePointLocationInformation siteUrlInfo = (SharePointLocationInformation)((ISearchItem)fieldValueItem).LocationInformation;

                ILocationInformation parentLocationInfo = await siteUrlInfo.GetParentLocationInformation();

                // Field values are looked up by name, and GetDisplayValue is awaited synchronously
                // through Result.
                fieldValueItem.FieldValues.TryGetValue("UniqueId", out IFieldValue uniqueIdValue);
                var UniqueId = Convert.ToString(uniqueIdValue?.GetDisplayValue().Result);
                fieldValueItem.FieldValues.TryGetValue("Path", out IFieldValue pathField);
                var path = Convert.ToString(pathField?.GetDisplayValue().Result);
                fieldValueItem.FieldValues.TryGetValue("ParentLink", out _);

                SharePointLocationInformation locInfo = (SharePointLocationInformation)parentLocationInfo;
                var rootWeb = siteUrlInfo.WebUrl;
                var folderUrl = locInfo.FolderUrl;
                var filePath = path;

                // The extension is the lowercased text after the last dot:
                // "/sites/a/Docs/Report.DOCX" gives "docx". A path with no dot has LastIndexOf -1,
                // so the whole path is used.
                var fileExtension = filePath.Substring(filePath.LastIndexOf('.') + 1).ToLower();

                // Extensions are compared case-insensitively. When no entry matches, the entry
                // whose Ext is "default" is used instead.
                var fileAssociation = Globals.ThisAddIn.FileAssociations.Where(fa => fa.Ext.ToLower() == fileExtension).FirstOrDefault();

                if (fileAssociation == null)
                    fileAssociation = Globals.ThisAddIn.FileAssociations.Where(fa => fa.Ext.ToLower() == "default").FirstOrDefault();

                var webUrl = string.Empty;

                // A Default of "web" builds a browser URL from the site, folder, unique id and
                // tenant; "application" builds an application URL from the path alone. Any other
                // value opens nothing. Process.Start hands the encoded URL to the shell.
                if (fileAssociation.Default.ToLower() == "web") //Open in browser
                {
                    webUrl = await FileOpeningHelper.GetFileWebUrl(filePath, fileAssociation, rootWeb, folderUrl, UniqueId, tenantURL);

                    Process.Start(webUrl?.EncodeUrlForSpecialChars());
                }
                else if (fileAssociation.Default.ToLower() == "application") //Open App
                {
                    var applicationUrl = FileOpeningHelper.GetFileApplicationUrl(filePath, fileAssociation);

                    Process.Start(applicationUrl?.EncodeUrlForSpecialChars());
                }
            }
            else if (fieldValueItem is IContainerLocationItem)
            {
                // Container items use their own location information. Its parent supplies the
                // folder URL passed to the web URL builder.
                SharePointLocationInformation siteUrlInfo = (SharePointLocationInformation)((IContainerLocationItem)fieldValueItem).LocationInformation;

                ILocationInformation parentLocationInfo = await siteUrlInfo.GetParentLocationInformation();

                fieldValueItem.FieldValues.TryGetValue("UniqueId", out IFieldValue uniqueIdFieldValue);
                var UniqueId = Convert.ToString(uniqueIdFieldValue?.GetDisplayValue().Result);

                SharePointLocationInformation locInfo = (SharePointLocationInformation)parentLocationInfo;
                var rootWeb = siteUrlInfo.WebUrl;
                var locationUrl = locInfo.FolderUrl;
                var filePath = siteUrlInfo.LocationUrl;

                // Same extension rule as for search items, applied here to the item's location
                // URL, so "…/Plan.xlsx" resolves to the "xlsx" association.
                var fileExtension = filePath.Substring(filePath.LastIndexOf('.') + 1).ToLower();

                var fileAssociation = Globals.ThisAddIn.FileAssociations.Where(fa => fa.Ext.ToLower() == fileExtension).FirstOrDefault();

                if (fileAssociation == null)
                    fileAssociation = Globals.ThisAddIn.FileAssociations.Where(fa => fa.Ext.ToLower() == "default").FirstOrDefault();

                var webUrl = string.Empty;

                // The web and application branches match the search-item branch, except that the
                // folder URL comes from the container's parent location.
                if (fileAssociation.Default.ToLower() == "web") //Open in browser
                {
                    webUrl = await FileOpeningHelper.GetFileWebUrl(filePath, fileAssociation, rootWeb, locationUrl, UniqueId, tenantURL);

                    Process.Start(webUrl?.EncodeUrlForSpecialChars());
                }
                else if (fileAssociation.Default.ToLower() == "application") //Open App
                {
                    var applicationUrl = FileOpeningHelper.GetFileApplicationUrl(filePath, fileAssociation);

                    Process.Start(applicationUrl?.EncodeUrlForSpecialChars());
                }
            }
        }

        #endregion
    }
}
