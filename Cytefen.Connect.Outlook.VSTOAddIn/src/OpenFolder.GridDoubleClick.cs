/*
 * Handles clicks on rows of the location grid in the folder browser control. A double click on a
 * row whose location type is File opens it with OpenFileDefault. A single click navigates into the
 * clicked container or search container. For a "Linklist" favorite, a single click instead builds
 * the target location from the favorite's builder settings, and can ask to create a contact's
 * company folder and then poll until its URL exists. After navigating, it resets the shared form
 * state and the search box, requeries the grid, reloads the tree view and sets the visibility of
 * the new-folder menu.
 */
#region Assemblies

using System;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Common;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.DataSource.LocationResolvers;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.Outlook.VSTOAddIn.Properties;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Site;
using Cytefen.Xml.Tools;
using JetBrains.Annotations;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.Exceptions;
using Microsoft.Toolkit.Diagnostics;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Serilog;
using Telerik.Windows.Controls.GridView;
using File = System.IO.File;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using Path = System.IO.Path;
using CytefenResource = Cytefen.Connect.Resources.Resources.CytefenResource;

#endregion

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    ///     Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder : UserControl
    {
        #region private methods

        /// <summary>
        /// Because this is an async void event handler, an exception here would not reach the
        /// caller, so the whole body is wrapped in a catch that logs the error.
        /// </summary>
        private async void TelerikSearchGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Rows without a data context are ignored. The early return still runs the outer
                // finally, so the progress bar is hidden.
                if (((GridViewRow)sender).DataContext == null) return;

                // Only the single-click navigation paths set this to true; it decides further down
                // whether the tree view is reloaded.
                bool goIntoFolder = false;

                var data = ((DataGridRowRecord)((GridViewRow)sender).DataContext).DictionaryValue;

                // A ClickCount of 2 or more only opens files and never navigates; a ClickCount of
                // exactly 1 only navigates.
                if (e.ClickCount >= 2)
                {
                    // While a container is open, rows of a "Linklist" favorite are not opened on
                    // double click. With no container open, both item kinds are checked whatever
                    // the favorite is.
                    if (_formStateHandler.Current.ContainerLocation != null)
                    {
                        if (!(_formStateHandler.Current.SelectedFavorite?.Type?.Equals("Linklist") == true))
                            if (data.FieldValueItem is IContainerLocationItem containerLocationItem)
                            {
                                // Only File locations are opened; folders, lists and sites do
                                // nothing on double click. The cast throws if the location
                                // information is not SharePoint-based, and the outer catch logs
                                // that exception.
                                if (((SharePointLocationInformation)containerLocationItem.LocationInformation).LocationType ==
                                    SharePointLocationType.File)
                                {
                                    OpenFileDefault(data.FieldValueItem);
                                }
                            }
                            else if (data.FieldValueItem is ISearchItem searchItem)
                            {
                                if (((SharePointLocationInformation)searchItem.LocationInformation).LocationType ==
                                    SharePointLocationType.File)
                                {
                                    OpenFileDefault(data.FieldValueItem);
                                }
                            }
                    }
                    else
                    {
                        if (data.FieldValueItem is IContainerLocationItem containerLocationItem)
                        {
                            if (((SharePointLocationInformation)containerLocationItem.LocationInformation).LocationType ==
                                SharePointLocationType.File)
                            {
                                OpenFileDefault(data.FieldValueItem);
                            }
                        }
                        else if (data.FieldValueItem is ISearchItem searchItem)
                        {
                            if (((SharePointLocationInformation)searchItem.LocationInformation).LocationType ==
                                SharePointLocationType.File)
                            {
                                OpenFileDefault(data.FieldValueItem);
                            }
                        }
                    }
                }
                else if (e.ClickCount == 1)
                {
                    // For a "Linklist" favorite the clicked row is an item, not a location, so its
                    // target is computed by the builder configured in the favorite's settings.
                    if (_formStateHandler.Current.SelectedFavorite?.Type?.Equals("Linklist") == true)
                        try
                        {
                            var favouriteSettings = _formStateHandler.Current.SelectedFavorite.Settings.Element(Names.LocationInformationBuilder);
                            // With no builder settings nothing happens. The inner finally still
                            // calls HideLoader, even though ShowLoader was never called.
                            if (favouriteSettings == null) return;

                            var builder = LocationBuilderFactory.CreatBuilder(favouriteSettings);
                            var locationSchema = await builder.BuildAsync(data.FieldValueItem, Globals.ThisAddIn.DataSourceProvider);

                            // A "Contact" favorite whose built schema has an empty LocationUrl
                            // means the company folder does not exist yet, so the user is asked
                            // whether to create it.
                            if (_formStateHandler.Current.SelectedFavorite?.ShowSites?.Equals("Contact") == true &&
                                string.IsNullOrEmpty(locationSchema.Element("LocationUrl")?.Value))
                            {
                                var message = MessageBox.Show(CytefenResource.CompanyFolderCreate, "Cytefen Connect",
                                    MessageBoxButton.YesNo);
                                if (message == MessageBoxResult.No)
                                {
                                    return;
                                }

                                // The inner finally hides this loader on every exit from the inner
                                // try, including the returns and logged errors below.
                                Globals.ThisAddIn.TpControl.ShowLoader();

                                // The data source is resolved from the first schema and is reused
                                // for every re-fetch in the polling loop.
                                IDataSource iDataSource =
                                    Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationSchema(locationSchema);
                                // The contact's "ID" field value is unboxed to int; any other
                                // value type throws and is logged by the inner catch.
                                var contactID = (int)await data.FieldValueItem.FieldValues["ID"].GetValue();

                                var containerLocationItemFirstInstance =
                                    await TriggerCompanyEventReceiverToCreateFolder(_formStateHandler.Current.SelectedFavorite, contactID);
                                IHandlerItem containerLocationItem = containerLocationItemFirstInstance;

                                // The schema is rebuilt from the item returned by the creation
                                // trigger, since the first schema had no URL.
                                locationSchema =
                                    await builder.BuildAsync(containerLocationItem, Globals.ThisAddIn.DataSourceProvider);

                                var numberOfRetries = CytefenConnectSettings.Instance.SettingContactFolderRetryCounter;
                                // A configured count of zero or less falls back to 120 retries.
                                numberOfRetries = numberOfRetries > 0 ? numberOfRetries : 120;
                                var retryTimeOut = CytefenConnectSettings.Instance.SettingContactFolderRetryTimeOut;
                                // A configured timeout of zero or less falls back to 1000
                                // milliseconds between attempts.
                                retryTimeOut = retryTimeOut > 0 ? retryTimeOut : 1000;
                                // The condition is numberOfRetries >= 0, so a count of 120 allows
                                // up to 121 attempts. At 1000 ms each, that is a wait of at least
                                // about 121 seconds before giving up.
                                while (string.IsNullOrEmpty(locationSchema.Element("LocationUrl")?.Value) &&
                                    numberOfRetries >= 0)
                                {
                                    // Each re-fetch is preceded by a delay, which gives the folder
                                    // creation time to finish before the item is read again.
                                    await Task.Delay(retryTimeOut);
                                    // The item is re-read by the location information of the
                                    // previous instance, and the schema is rebuilt from the fresh
                                    // copy.
                                    var containerLocationItemSecondInstance =
                                        await iDataSource.GetContainerLocationItem(containerLocationItem
                                            .LocationInformation);
                                    containerLocationItem = containerLocationItemSecondInstance;

                                    locationSchema = await builder.BuildAsync(containerLocationItem,
                                        Globals.ThisAddIn.DataSourceProvider);

                                    numberOfRetries -= 1;
                                }

                                // If the URL is still empty after all attempts, the click ends
                                // silently with no navigation.
                                if (string.IsNullOrEmpty(locationSchema.Element("LocationUrl")?.Value)) return;
                            }

                            // The serializer of the data source that matches the schema turns the
                            // schema back into location information.
                            var info = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationSchema(locationSchema)
                                .LocationInformationSerializer.DeSerialize(locationSchema);

                            // The favorite, ordering and filter are cleared, so later clicks take
                            // the normal container path instead of the "Linklist" branch.
                            _formStateHandler.Current.ContainerLocation = await GetContainerByLocationInformationAsync(info);
                            _formStateHandler.Current.SelectedFavorite = null;
                            _formStateHandler.Current.OrderByList = null;
                            _formStateHandler.Current.GridFilter = null;
                            _locationInformation = _formStateHandler.Current.ContainerLocation.LocationInformation;
                            var locationInformation = (SharePointLocationInformation)_locationInformation;
                            CurrentFolderUrl = locationInformation.FolderUrl;
                            CurrentWebUrl = locationInformation.WebUrl;


                            // Only this path falls back to LocationUrl when the location has no
                            // FolderUrl.
                            if (string.IsNullOrEmpty(CurrentFolderUrl))
                                CurrentFolderUrl = locationInformation.LocationUrl;
                            IsSite = false;
                            FileLocationPathList.Clear();
                            FolderLocationPathList.Clear();
                            FileFolderLocationPathList.Clear();
                            DisableTopBarMenuView();

                            // The search text is cleared before the requery, so the grid lists the
                            // new container's contents instead of filtering them.
                            _formStateHandler.Current.SearchValue = "";
                            SearchTermTextBox.Text = "";
                            await QueryDataAndUpdateGridAsync(true);

                            goIntoFolder = true;
                        }
                        catch (Exception ex)
                        {
                            // Errors here are logged and swallowed, and goIntoFolder stays false.
                            // ContainerLocation may already have been replaced if the failure came
                            // after it was set.
                            Logger.LogError(ex, "Something went wrong in {file}",
                                Logger.GetCallingMemberDetailsWithFilePath());
                        }
                        finally
                        {
                            Globals.ThisAddIn.TpControl.HideLoader();
                        }
                    else
                    {
                        // Rows that are neither a container nor a search container fall through
                        // with no navigation. The block below then acts on the container that is
                        // already open.
                        switch (data.FieldValueItem)
                        {
                            // A container row is used directly as the new container location.
                            case IContainerLocation locationItem:
                                _formStateHandler.Current.ContainerLocation = locationItem;
                                _formStateHandler.Current.OrderByList = null;
                                _formStateHandler.Current.GridFilter = null;
                                _locationInformation = locationItem.LocationInformation;
                                var locationInformation = (SharePointLocationInformation)_locationInformation;

                                CurrentFolderUrl = locationInformation.FolderUrl;
                                CurrentWebUrl = locationInformation.WebUrl;

                                IsSite = false;
                                FileLocationPathList.Clear();
                                FolderLocationPathList.Clear();
                                FileFolderLocationPathList.Clear();
                                DisableTopBarMenuView();

                                goIntoFolder = true;
                                _formStateHandler.Current.SearchValue = "";
                                SearchTermTextBox.Text = "";
                                await QueryDataAndUpdateGridAsync(true);

                                // The title is read after the requery and shown as the "search in"
                                // label for the new location.
                                var title = await _formStateHandler.Current.ContainerLocation.GetTitle();
                                TxtSearchBlock.Text = CytefenResource.SearchIn + " " + title;

                                break;
                            // A search result is resolved to a full container from its location
                            // information. _locationInformation still takes the search result's
                            // information, not the resolved container's.
                            case ISearchContainer searchLocation:
                                _formStateHandler.Current.ContainerLocation =  await GetContainerByLocationInformationAsync(searchLocation.LocationInformation);
                                _formStateHandler.Current.OrderByList = null;
                                _formStateHandler.Current.GridFilter = null;
                                _locationInformation = searchLocation.LocationInformation;
                                var info = (SharePointLocationInformation)_locationInformation;

                                CurrentFolderUrl = info.FolderUrl;
                                CurrentWebUrl = info.WebUrl;

                                IsSite = false;
                                FileLocationPathList.Clear();
                                FolderLocationPathList.Clear();
                                FileFolderLocationPathList.Clear();
                                DisableTopBarMenuView();

                                goIntoFolder = true;
                                _formStateHandler.Current.SearchValue = "";
                                SearchTermTextBox.Text = "";
                                await QueryDataAndUpdateGridAsync(true);

                                var searchTitle = await _formStateHandler.Current.ContainerLocation.GetTitle();
                                TxtSearchBlock.Text = CytefenResource.SearchIn + " " + searchTitle;

                                break;
                        }
                    }
                }

                // This block runs for any click, including a double click that opened a file, as
                // long as a container is open.
                if (_formStateHandler.Current.ContainerLocation != null)
                {
                    var sharePointLocationInformation =
                        (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                    // The check is made on the list URL of the current container.
                    var isOneDrive = await OneDriveUrlVerifier.IsOneDriveUrl(sharePointLocationInformation.ListUrl);

                    //open the tree view folder/file.
                    if (goIntoFolder)
                    {
                        StackLocation.Visibility = Visibility.Visible;
                        trvFolderView.Visibility = Visibility.Visible;
                        var uri = sharePointLocationInformation.WebUrl;
                        // The tree root is the site URL when child sites are shown, and the web
                        // URL otherwise.
                        if (_showChildSites)
                        {
                            uri = sharePointLocationInformation.SiteUrl;
                        }
                        else
                        {
                            uri = sharePointLocationInformation.WebUrl;
                        }

                        // A case context overrides the root with the folder URL; otherwise a
                        // OneDrive location roots the tree at its list URL.
                        if (_isFromCase)
                            uri = sharePointLocationInformation.FolderUrl;
                        else if (isOneDrive) uri = sharePointLocationInformation.ListUrl;

                        LoadTreeView(uri);
                        HideRefinerShowLocation();
                    }

                    // This OneDrive reload also runs when goIntoFolder is false, so the tree is
                    // set to the OneDrive list even after a double click on a file.
                    if (isOneDrive)
                    {
                        var onedriveUrl = sharePointLocationInformation.ListUrl;
                        LoadTreeView(onedriveUrl);
                        HideRefinerShowLocation();
                    }

                    //verify if the new folder button should be displayed
                    if (sharePointLocationInformation.LocationType == SharePointLocationType.Site ||
                        sharePointLocationInformation.LocationType == SharePointLocationType.Web)
                    {
                        grdNewFolderMenu.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        grdNewFolderMenu.Visibility = Visibility.Visible;
                    }
                }

                // The early returns and any caught exception skip this, so the global search
                // button keeps its visibility in those cases.
                btnGlobalSearch.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }
            finally
            {
                // HideProgressBar is run through the Dispatcher, and it runs after every path,
                // including early returns and logged errors.
                Dispatcher.Invoke(() => { HideProgressBar(); });
            }
        }
        #endregion
    }
}
