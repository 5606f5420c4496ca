/*
 * Handles clicks on a grid row of the explorer modal. Double-clicks only open SharePoint file
 * items. Single clicks navigate into a new container: Linklist favorites go through a location
 * builder, which can create a missing folder and poll until it appears. Container rows are used
 * directly, and search containers are resolved through their location information. Every
 * successful navigation writes the new container and location into the shared form state and the
 * URL fields, clears the path lists and reloads the grid. Afterwards the tree view, the new-folder
 * menu and the global search button are updated from the current container.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Resolvers;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Controllers.DataSource.LocationResolvers;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Search;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Thread = System.Threading.Thread;

namespace Cytefen.Connect.Explorer.Modal
{
    public partial class CytefenExplorerModal : UserControl
    {
        public delegate Point GetPosition(IInputElement element);

        /// <summary>
        /// Because the handler is async void, every exception, including failed casts of row data
        /// or location information, is caught and logged here instead of being passed to the
        /// caller.
        /// </summary>
        private async void ViewDetails_DataCellDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var logger = CytefenExplorerModal._loggerOld;
            try
            {
                if (((GridViewRow)sender).DataContext == null)
                {
                    return;
                }
                // Set only by the single-click branches that switch container; it decides below
                // whether the tree view is reloaded.
                var isNavigated = false;
                // Assumes the row's DataContext is a DataGridRowRecord; any other type throws and
                // ends up in the outer catch.
                var vr = ((DataGridRowRecord)((GridViewRow)sender).DataContext).DictionaryValue;
                // The double-click path never navigates; it only opens items whose SharePoint
                // location type is File, through either the container item or the search item
                // interface.
                if (e.ClickCount >= 2)
                {
                    // With no current container, files open regardless of favorite; with a
                    // container, opening is skipped while a Linklist favorite is selected.
                    if (_formStateHandler.Current.ContainerLocation == null)
                    {
                        if (vr.FieldValueItem is IContainerLocationItem)
                        {
                            if (((SharePointLocationInformation)((IHandlerItem)vr.FieldValueItem).LocationInformation).LocationType.Equals(SharePointLocationType.File))
                            {
                                OpenFileDefault(vr.FieldValueItem);
                            }
                        }
                        else if (vr.FieldValueItem is ISearchItem && ((SharePointLocationInformation)((ISearchItem)vr.FieldValueItem).LocationInformation).LocationType.Equals(SharePointLocationType.File))
                        {
                            OpenFileDefault(vr.FieldValueItem);
                        }
                    }
                    else if (_formStateHandler.Current.SelectedFavorite?.Type?.Equals("Linklist") != true)
                    {
                        if (vr.FieldValueItem is IContainerLocationItem)
                        {
                            if (((SharePointLocationInformation)((IHandlerItem)vr.FieldValueItem).LocationInformation).LocationType.Equals(SharePointLocationType.File))
                            {
                                OpenFileDefault(vr.FieldValueItem);
                            }
                        }
                        else if (vr.FieldValueItem is ISearchItem && ((SharePointLocationInformation)((ISearchItem)vr.FieldValueItem).LocationInformation).LocationType.Equals(SharePointLocationType.File))
                        {
                            OpenFileDefault(vr.FieldValueItem);
                        }
                    }
                }
                else if (e.ClickCount == 1)
                {
                    // In a Linklist favorite the row is not a location itself; the favorite's
                    // settings hold a LocationInformationBuilder element that maps the row to a
                    // location schema.
                    if (_formStateHandler.Current.SelectedFavorite?.Type?.Equals("Linklist") == true)
                    {
                        try
                        {
                            var locationInformationBuilder = _formStateHandler.Current.SelectedFavorite.Settings.Element(Names.LocationInformationBuilder);

                            // Without a builder element nothing happens; the finally blocks still
                            // hide the loader.
                            if (locationInformationBuilder == null)
                            {
                                return;
                            }

                            var builder = LocationBuilderFactory.CreatBuilder(locationInformationBuilder);
                            var xElementValue = await builder.BuildAsync(vr.FieldValueItem,DataSourceProvider);
                            // For Contact favorites an empty LocationUrl means the target folder
                            // does not exist yet, so the user is asked whether to create it.
                            if (_formStateHandler.Current.SelectedFavorite?.ShowSites?.Equals("Contact") == true &&
                            string.IsNullOrEmpty(xElementValue.Element("LocationUrl")?.Value))
                            {
                                if (MessageBox.Show(CytefenResource.CompanyFolderCreate, "Cytefen Connect",
                                        MessageBoxButton.YesNo).Equals(MessageBoxResult.No))
                                    return;

                                ShowLoader();
                                var ds = DataSourceProvider.GetDataSourceByLocationSchema(xElementValue);
                                // The ID field value is unboxed to int, which throws if the field
                                // holds any other type.
                                var rowID = (int)await vr.FieldValueItem.FieldValues["ID"].GetValue();
                                var resultItem = await TriggerCompanyEventReceiverToCreateFolder(_formStateHandler.Current.SelectedFavorite, rowID);
                                IHandlerItem handlerItem = resultItem;
                                xElementValue = await builder.BuildAsync(handlerItem, DataSourceProvider);
                                // Polling runs while LocationUrl stays empty and trycount is 30
                                // down to 0, so at most 31 rounds of 500 ms, about 15.5 seconds of
                                // delays plus call time.
                                int trycount = 30;
                                int delay = 500;
                                while (string.IsNullOrEmpty(xElementValue.Element("LocationUrl")?.Value) && trycount >= 0)
                                {
                                    await Task.Delay(delay);
                                    // Reloads the item through the data source chosen from the
                                    // first built schema, so each rebuild sees values written
                                    // after the folder was created.
                                    var resultItemInner = await ds.GetContainerLocationItem(handlerItem.LocationInformation);
                                    handlerItem = resultItemInner;
                                    xElementValue = await builder.BuildAsync(handlerItem, DataSourceProvider);
                                    trycount--;
                                }
                                // If the folder URL never appears, the handler gives up without
                                // navigating or showing a message.
                                if (string.IsNullOrEmpty(xElementValue.Element("LocationUrl")?.Value))
                                {
                                    return;
                                }
                            }

                            // The built schema picks the data source, whose serializer turns the
                            // schema into location information; that information is then resolved
                            // to a container.
                            var locationInformation = DataSourceProvider.GetDataSourceByLocationSchema(xElementValue).LocationInformationSerializer.DeSerialize(xElementValue);
                            var tempCurrent = _formStateHandler.Current;
                            var container = await GetContainerByLocationInformationAsync(locationInformation);
                            tempCurrent.ContainerLocation = container;
                            // Clearing the favorite ends Linklist mode, so later clicks on the new
                            // grid use the container branches; ordering and filter are reset for
                            // the new list.
                            _formStateHandler.Current.SelectedFavorite = null;
                            _formStateHandler.Current.OrderByList = null;
                            _formStateHandler.Current.GridFilter = null;
                            SharePointLocationInformation LI = ((SharePointLocationInformation)(_formStateHandler.Current.ContainerLocation.LocationInformation));
                            _locationInformation = _formStateHandler.Current.ContainerLocation.LocationInformation;
                            CurrentFolderUrl = LI.FolderUrl;
                            CurrentWebUrl = LI.WebUrl;
                            // Falls back to LocationUrl when the location has no FolderUrl.
                            if (string.IsNullOrEmpty(CurrentFolderUrl))
                            {
                                CurrentFolderUrl = LI.LocationUrl;
                            }
                            IsSite = false;
                            // The path lists are emptied before the grid is queried, so entries
                            // from the previous location do not carry over.
                            FileLocationPathList.Clear();
                            FolderLocationPathList.Clear();
                            FileFolderLocationPathList.Clear();
                            DisableTopBarMenuView();
                            await QueryDataAndUpdateGridAsync();
                            isNavigated = true;
                        }
                        catch (Exception exception)
                        {
                            logger.LogError(exception.Message);
                        }
                        finally
                        {
                            // Hides the loader shown for folder creation; the outer finally hides
                            // it again, so both calls run on this path.
                            HideLoader();
                        }
                    }
                    else if (vr.FieldValueItem is IContainerLocation)
                    {
                        _formStateHandler.Current.ContainerLocation = (IContainerLocation)vr.FieldValueItem;
                        _formStateHandler.Current.OrderByList = null;
                        _formStateHandler.Current.GridFilter = null;
                        _locationInformation = ((IContainerLocation)vr.FieldValueItem).LocationInformation;

                        var li = ((SharePointLocationInformation)(_locationInformation));
                        CurrentFolderUrl = li.FolderUrl;
                        CurrentWebUrl = li.WebUrl;
                        IsSite = false;
                        FileLocationPathList.Clear();
                        FolderLocationPathList.Clear();
                        FileFolderLocationPathList.Clear();
                        DisableTopBarMenuView();
                        isNavigated = true;
                        await QueryDataAndUpdateGridAsync();

                        // The search box label is updated only after the grid query finishes,
                        // using the new container's title.
                        TxtSearchBlock.Text = CytefenResource.SearchIn + " " + await _formStateHandler.Current.ContainerLocation.GetTitle();
                    }
                    else
                    {
                        // Search results that are containers are resolved to a real container from
                        // their location information; other single-clicked rows do nothing here.
                        if (vr.FieldValueItem is ISearchContainer)
                        {
                            var tempCurrent = _formStateHandler.Current;
                            var container = await GetContainerByLocationInformationAsync(((ISearchItem)vr.FieldValueItem).LocationInformation);
                            tempCurrent.ContainerLocation = container;
                            _formStateHandler.Current.OrderByList = null;
                            _formStateHandler.Current.GridFilter = null;

                            _locationInformation = ((ISearchItem)vr.FieldValueItem).LocationInformation;

                            var li = ((SharePointLocationInformation)(_locationInformation));
                            CurrentFolderUrl = li.FolderUrl;
                            CurrentWebUrl = li.WebUrl;
                            IsSite = false;
                            FileLocationPathList.Clear();
                            FolderLocationPathList.Clear();
                            FileFolderLocationPathList.Clear();
                            DisableTopBarMenuView();
                            isNavigated = true;
                            await QueryDataAndUpdateGridAsync();

                            TxtSearchBlock.Text = CytefenResource.SearchIn + " " + await _formStateHandler.Current.ContainerLocation.GetTitle();
                        }
                    }
                }

                // This runs after every branch that did not return early, including double-clicks
                // and single clicks that did not navigate.
                if (_formStateHandler.Current.ContainerLocation != null)
                {
                    var info = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
                    var isOneDrive = await OneDriveUrlVerifier.IsOneDriveUrl(info.ListUrl);
                    if (isNavigated)
                    {
                        StackLocation.Visibility = Visibility.Visible;
                        trvFolderView.Visibility = Visibility.Visible;
                        // Later checks override earlier ones: WebUrl by default, SiteUrl when
                        // child sites are shown, FolderUrl when opened from a case, and ListUrl
                        // for OneDrive.
                        string loadTreeViewUrl = info.WebUrl;
                        if (_showChildSites)
                        {
                            loadTreeViewUrl = info.SiteUrl;
                        }
                        else
                        {
                            loadTreeViewUrl = info.WebUrl;
                        }
                        if (_isFromCase)
                        {
                            loadTreeViewUrl = info.FolderUrl;
                        }
                        if (isOneDrive)
                        {
                            loadTreeViewUrl = info.ListUrl;
                        }
                        LoadTreeView(loadTreeViewUrl);
                        HideRefinerShowLocation();
                    }
                    // OneDrive locations reload the tree from ListUrl even without navigation;
                    // after a navigation this loads the same URL a second time.
                    if (isOneDrive)
                    {
                        string loadTreeViewUrl = info.ListUrl;
                        LoadTreeView(loadTreeViewUrl);
                        HideRefinerShowLocation();
                    }

                    // The new-folder menu is hidden only when the current location type is Web; it
                    // stays visible when there is no container.
                    if (info.LocationType == SharePointLocationType.Web)
                    {
                        grdNewFolderMenu.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        grdNewFolderMenu.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    grdNewFolderMenu.Visibility = Visibility.Visible;
                }
                // Reached only when no early return happened, so cancelled or failed Linklist
                // navigations leave the button as it was.
                btnGlobalSearch.Visibility=Visibility.Collapsed;
            }
            catch (Exception exception)
            {
                logger.LogError(exception.Message);
            }
            finally
            {
                // Runs on every exit, including early returns and logged errors; it hides the
                // loader through the control's Dispatcher.
                Dispatcher.Invoke(HideLoader);
            }
        }

    }
}
