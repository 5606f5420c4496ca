/*
 * Runs searches against the current container location and binds the results to the Telerik search
 * grid, one page at a time. SearchFolderAsync and OpenSearchResultLocation prepare the shared
 * state in _formStateHandler.Current: the result view, container, search value, ordering and
 * refiner selection. Both then call QueryDataAndUpdateGridAsync, which either rebinds the previous
 * result or runs page 1 of a PagedSearchQuery. Results are wrapped in a DynamicListSource and
 * handed to SetGridDataAsync, which keeps that source in _items. LoadMoreDataAsync later follows
 * _currentSearchPage.GetNextPage and appends each new page to that same source.
 */
using Cytefen.Connect.Controllers.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Tracer = Cytefen.Connect.Common.LogHelper;
using Cytefen.Connect.Outlook.VSTOAddIn.Taskpane.Controls;
using System.Windows.Controls;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Common;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.WpfControls.Settings.Fields;
using Cytefen.Connect.WpfControls.Settings.Queries;
using Cytefen.Connect.WpfControls.Settings.Queries.SortByFields;
using Cytefen.Connect.WpfControls.Settings.Views.Corresponding;
using Cytefen.Connect.WpfControls.Settings.Views.Standard;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.Connect.WpfControls.SearchExplorer.Eventsargs;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Traversal;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.Outlook.VSTOAddIn.Common.Custom_Folders;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls.Settings.Actions.Search;
using Cytefen.Connect.WpfControls.Settings.SearchExplorer;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for OpenFolder.xaml
    /// </summary>
    public partial class OpenFolder
    {
        #region Search Folder
        /// <summary>
        /// Sets the given view as the result source, clears grid filters and sorting, and runs the
        /// query. The panel visibility is set before the query and set again after it. When
        /// fromBackButton is true, the previous result is rebound instead of running a new query.
        /// Any exception is logged, clears ResultSource and shows a generic error message; it is
        /// not rethrown.
        /// </summary>
        public async Task SearchFolderAsync(Cytefen.LocationData.Abstraction.Schema.Information.IView view, bool fromBackButton)
        {
            try
            {
                // A blank search hides the result grid. The "no items" text then depends on null
                // versus non-null: "" or "  " shows it, while null hides it.
                if (string.IsNullOrWhiteSpace(this._formStateHandler.Current.SearchValue))
                {
                    grdScrollSearchResults.Visibility = Visibility.Collapsed;
                    if (_formStateHandler.Current.SearchValue != null)
                        txtBlockNoItem.Visibility = Visibility.Visible;
                    else
                        txtBlockNoItem.Visibility = Visibility.Collapsed;
                    // With the null-conditional chain, a missing handler, state or selection makes
                    // the comparison false, so the refiner panel collapses.
                    if (_formStateHandler?.Current?.RefinerSelection?.Items.Count > 0)
                        StackSearchRefiner.Visibility = Visibility.Visible;
                    else StackSearchRefiner.Visibility = Visibility.Collapsed;
                    StackLocation.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grdScrollSearchResults.Visibility = Visibility.Visible;
                    txtBlockNoItem.Visibility = Visibility.Collapsed;
                    this.TelerikSearchGrid.IsFilteringAllowed = false;
                }
                var resultSource = view;
                // A view that is not a View throws InvalidCastException here. The catch block
                // below handles it.
                _formStateHandler.Current.ResultSource = (View)resultSource;
                // Filters and sort descriptors from the previous view are dropped so they do not
                // apply to the grid of the new view.
                _filters.Clear();
                TelerikSearchGrid.SortDescriptors.Clear();
                StackLocation.Visibility = Visibility.Collapsed; 
                await this.QueryDataAndUpdateGridAsync(fromBackButton);
                // The same visibility rules are applied again once the query has finished. On the
                // non-blank branch the grid control itself is also made visible.
                if (string.IsNullOrWhiteSpace(this._formStateHandler.Current.SearchValue))
                {
                    grdScrollSearchResults.Visibility = Visibility.Collapsed;
                    if (_formStateHandler.Current.SearchValue != null)
                        txtBlockNoItem.Visibility = Visibility.Visible;
                    else
                        txtBlockNoItem.Visibility = Visibility.Collapsed;
                    if (_formStateHandler.Current.RefinerSelection?.Items.Count > 0)
                        StackSearchRefiner.Visibility = Visibility.Visible;
                    else StackSearchRefiner.Visibility = Visibility.Collapsed;
                    StackLocation.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grdScrollSearchResults.Visibility = Visibility.Visible;
                    txtBlockNoItem.Visibility = Visibility.Collapsed;
                    TelerikSearchGrid.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exception)
            {
                // ResultSource is cleared so the state no longer points at the view whose query
                // failed. The message box uses the current Outlook window handle as its owner.
                Track.Exception(exception);
                _formStateHandler.Current.ResultSource = null;
                ModalPopUpHelper.ShowMessage("Something went wrong", CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
 
            }
            finally
            {
                // Runs after both success and failure. A state change is recorded only for a
                // search that came neither from back navigation nor from the single-pane view, and
                // only after refiners have first loaded.
                HideProgressBar();
                if (!fromBackButton && !this._fromSinglePanView)
                {
                    if (_refinerInitiallyLoaded)
                        _formStateHandler.CaptureStateChange();
                }

                // When restoring, the search box is refilled from the saved state.
                // _fromSinglePanView is a one-shot flag: it is reset here, and the caret is placed
                // after the last character before focus is given.
                if (fromBackButton || _fromSinglePanView)
                {
                    SearchTermTextBox.Text = _formStateHandler.Current.SearchValue;
                    if (_fromSinglePanView)
                    {
                        _fromSinglePanView = false;
                        SearchTermTextBox.Select(SearchTermTextBox.Text.Length, 0);
                        SearchTermTextBox.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh RefinerSelection and replaces the current one with it. A null schema
        /// gives an empty selection. Entries whose Name is already present are skipped, so the
        /// first one wins. For example, A(selected), B, A(unselected) gives two refiners, with A
        /// selected.
        /// </summary>
        private void SetRefinerSelection(IEnumerable<IRefinerEntry> refinerSchema)
        {
            refinerSchema = refinerSchema?.ToList() ?? new List<IRefinerEntry>();

            var refinerSelection = new Cytefen.Connect.WpfControls.Settings.Search.RefinerSelection();

            foreach (var refiner in refinerSchema)
            {
                var match = refinerSelection.Items.FirstOrDefault(r => r.Name == refiner.Name);
                if (match != null)
                    continue;

                refinerSelection.Items.Add(new Cytefen.Connect.WpfControls.Settings.Search.Refiner
                {
                    Name = refiner.Name,
                    Selected      = refiner.Selected,
                });
            }

            _formStateHandler.Current.RefinerSelection = refinerSelection;
        }
        #endregion

        #region New Folder 
        /// <summary>
        /// Opens a container as the new browse location and resets the search state for it. When
        /// fromTree is true, navigation history and the child-site flag are kept. Otherwise both
        /// start fresh. Exceptions are not caught here and reach the caller.
        /// </summary>
        public async Task OpenSearchResultLocation(bool fromTree)
        {

            _filters.Clear();
            TelerikSearchGrid.SortDescriptors.Clear();

            FileLocationPathList.Clear();
            FolderLocationPathList.Clear();
            FileFolderLocationPathList.Clear();
            DisableTopBarMenuView();
            if (!fromTree)
                _formStateHandler.History.Clear();

            // Favorite path: the data source is picked by the favorite's location schema. If
            // deserialization yields null, the container and selected favorite are left as they
            // were. DocumentCenter sets _showChildSites and Case sets _isFromCase; neither flag is
            // cleared in this branch.
            if (this._favorite != null)
            {
                var dataSource = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationSchema(this._favorite.Location);
                var locationInfo = dataSource.LocationInformationSerializer.DeSerialize(this._favorite.Location);
                if (locationInfo != null)
                {

                    var folder = await dataSource.GetContainerLocation(locationInfo);
                    this._formStateHandler.Current.ContainerLocation = folder;
                    this._formStateHandler.Current.SelectedFavorite = this._favorite;
                }
                if (this._favorite.ShowSites != null)
                {
                    if (this._favorite.ShowSites == WpfControls.Settings.CompanyLinks.ShowSitesTypes.DocumentCenter)
                        this._showChildSites = true;
                    if (this._favorite.ShowSites == WpfControls.Settings.CompanyLinks.ShowSitesTypes.Case)
                        this._isFromCase = true;
                }
            }
            else
            {
                // URL path: for Teams, when the resolved container's SiteUrl is the same as
                // _locationUrl, the lookup is repeated with _teamslocationUrl.
                var searchLocation = new SharePointLocationInformation(this._locationUrl);
                var folder = await GetContainerByLocationInformationAsync(searchLocation);
                if (_isFromTeams && ((SharePointLocationInformation)folder.LocationInformation).SiteUrl == _locationUrl)
                {
                    searchLocation = new SharePointLocationInformation(this._teamslocationUrl);
                    folder = await GetContainerByLocationInformationAsync(searchLocation);
                }

                this._formStateHandler.Current.ContainerLocation = folder;
                this._formStateHandler.Current.SelectedFavorite = null;
                if (!fromTree)
                    _showChildSites = false;
            }

            // The search value is reset to an empty string, not null, along with ordering and grid
            // filter, so the query below lists the container's content.
            this._formStateHandler.Current.SearchValue = String.Empty;
            this._formStateHandler.Current.OrderByList = null;
            this._formStateHandler.Current.GridFilter = null;
            this._formStateHandler.Current.QueryState = QueryState.Query;

            // Passing false runs a new query for the opened container.
            await this.QueryDataAndUpdateGridAsync(false);
            TelerikSearchGrid.Visibility = Visibility.Visible;
            // The container is assumed to carry SharePoint location information. Any other type
            // throws InvalidCastException.
            var folderLocation = (SharePointLocationInformation)this._formStateHandler.Current.ContainerLocation.LocationInformation;
            var locationTitle = await this._formStateHandler.Current.ContainerLocation.GetTitle();
            this.TxtSearchBlock.Text = $"{CytefenResource.SearchIn} {locationTitle}";
            this.CurrentFolderUrl = folderLocation.FolderUrl;
            this.CurrentWebUrl = folderLocation.WebUrl;

            // Current and parent URLs both start out pointing at the opened folder.
            this.ParentFolderUrl = folderLocation.FolderUrl;
            this.ParentWebUrl = folderLocation.WebUrl;

            IsSite = false;
            this.HideRefinerShowLocation();

            // The folder tree is loaded only when the open was not triggered from the tree itself.
            if (!fromTree)
            {
                if (_favorite != null)
                {
                    // ProjectList and Case favorites hide the location panel and folder tree. For
                    // other favorites, the tree root is chosen the same way as for a plain URL.
                    if (this._favorite.ShowSites != WpfControls.Settings.CompanyLinks.ShowSitesTypes.ProjectList && this._favorite.ShowSites != WpfControls.Settings.CompanyLinks.ShowSitesTypes.Case)
                    {
                        string url = folderLocation.WebUrl;
                        if (_showChildSites)
                            url = folderLocation.SiteUrl;
                        else
                            url = folderLocation.WebUrl;



                        // Root priority: the case flag uses _locationUrl, then OneDrive uses the
                        // list URL, otherwise the site or web URL chosen above. For example, a
                        // DocumentCenter favorite sets _showChildSites, so the tree is rooted at
                        // SiteUrl.
                        if (this._isFromCase)
                            this.LoadTreeView(this._locationUrl);
                        else if (this._isFromOneDrive)
                            this.LoadTreeView(folderLocation.ListUrl);
                        else
                            this.LoadTreeView(url);
                        StackLocation.Visibility = Visibility.Visible;
                        this.trvFolderView.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        StackLocation.Visibility = Visibility.Collapsed;
                        this.trvFolderView.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    string url = folderLocation.WebUrl;
                    if (_showChildSites)
                        url = folderLocation.SiteUrl;
                    else
                        url = folderLocation.WebUrl;



                    if (this._isFromCase)
                        this.LoadTreeView(this._locationUrl);
                    else if (this._isFromOneDrive)
                        this.LoadTreeView(folderLocation.ListUrl);
                    else
                        this.LoadTreeView(url);
                    StackLocation.Visibility = Visibility.Visible;
                    this.trvFolderView.Visibility = Visibility.Visible;
                }
            }
            // Creating a new folder is offered only below the site level. Root and Site locations
            // hide the menu.
            if (folderLocation.LocationType == SharePointLocationType.Root || folderLocation.LocationType == SharePointLocationType.Site)
            {
                this.grdNewFolderMenu.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.grdNewFolderMenu.Visibility = Visibility.Visible;
            }

            if (this.trvQuickAccess.Items != null)
            {
                // Quick-access nodes are collapsed and focus moves to the folder tree.
                this.trvQuickAccess.CollapseAll();
                this.trvFolderView.Focus();
            }
            if (this._formStateHandler.Current.ContainerLocation != null && !string.IsNullOrEmpty(this._formStateHandler.Current.SearchValue))
                this.btnGlobalSearch.Visibility = Visibility.Visible;
            else
                this.btnGlobalSearch.Visibility = Visibility.Collapsed;
            this.MultipleFileUploadViewModel.UploadButtonEnabled = true;
            HideProgressBar();
        }

        /// <summary>
        /// Same deduplication as the typed overload, but members are bound at run time. A schema
        /// without Count, Name or Selected throws a binder exception. A non-empty schema is also
        /// passed to a new SaveSearchWindow via GetResultSourceRefinerSchema before the selection
        /// is built.
        /// </summary>
        private void SetRefinerSelection(dynamic refinerSchema)
        {
            refinerSchema = refinerSchema ?? new List<IRefinerEntry>();
            var refinerSelection = new Cytefen.Connect.WpfControls.Settings.Search.RefinerSelection();
            if (refinerSchema != null && refinerSchema?.Count > 0)
            {
                var saveSearchWindow = new Views.SaveSearchWindow();
                saveSearchWindow.GetResultSourceRefinerSchema(refinerSchema);
            }
            foreach (var refiner in refinerSchema)
            {
                var match = refinerSelection.Items.FirstOrDefault(r => r.Name == refiner.Name);
                if (match != null)
                    continue;

                refinerSelection.Items.Add(new Cytefen.Connect.WpfControls.Settings.Search.Refiner
                {
                    Name = refiner.Name,
                    Selected = refiner.Selected,
                });
            }

            this._formStateHandler.Current.RefinerSelection = refinerSelection;
        }
        /// <summary>
        /// Selection changes only navigate when the tree is initialized, focused and has keyboard
        /// focus. A change while the tree lacks focus is ignored. The selected node must be a
        /// HandlerItem; its inner _handlerItem is opened with false as the second argument.
        /// </summary>
        private void FolderView_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            if ((TelerikTreeView)sender != null && ((TelerikTreeView)sender).SelectedItem != null && ((TelerikTreeView)sender).IsTreeViewFocused && ((TelerikTreeView)sender).IsKeyboardFocused && ((TelerikTreeView)sender).IsFocused && ((TelerikTreeView)sender).IsInitialized)
            {
                HandlerItem handlerItem = (HandlerItem)((TelerikTreeView)sender).SelectedItem;
                SetKeyboardAction(trvFolderView);
                QuickAccessTree_item_click(handlerItem._handlerItem, false);

            }
        }
        #endregion 

        #region Query Data

        /// <summary>
        /// A null schema is treated as empty. The sequence is materialized once, reusing an
        /// existing array. The result is the first default view, else the first view, else null.
        /// For example, [A, B(default)] returns B, and [A, B] returns A.
        /// </summary>
        private View GetDefaultResultSource(IEnumerable<IView> schema)
        {
            if (schema == null)
                schema = new List<IView>();

            var enumerable = schema as IView[] ?? schema.ToArray();
            var defaultSchema = enumerable.FirstOrDefault(view => view.IsDefaultView);
            return (View)defaultSchema ?? (View)enumerable.FirstOrDefault();
        }

        /// <summary>
        /// With fromBackButton true, the grid gets _previousSearchResult and no query runs.
        /// Otherwise page 1 is requested with the configured page size and no cancellation, and the
        /// grid's columns and rows are rebuilt from that page.
        /// </summary>
        public async Task QueryDataAndUpdateGridAsync(bool fromBackButton)
        {
            if (fromBackButton)
            {
                TelerikSearchGrid.ItemsSource = _previousSearchResult;
            }
            else
            {
                    var pageSize = SearchExplorerSettings.Current.QueryPageSize;
                    _currentSearchPage = await _formStateHandler.Current.ContainerLocation?.Search(
                        new PagedSearchQuery(_formStateHandler.Current.SearchValue, this.GetSearchFields(), this.GetRefinersAndFacets(), this.GetOrderByList(), this.GetViewFields(), new PagingOptions(1, pageSize), QueryState.Query), cancellationToken: CancellationToken.None);

                    var view = this.GetViewFromCurrentSearchPage();
                    var dynamicSource = new DynamicListSource(view);
                    await dynamicSource.AddItemsAsync(this._currentSearchPage.Items);

                    await this.SetGridDataAsync(dynamicSource);
                
            }
            // Refiners come from _searchPage, not from the page just queried. The collection is
            // titled with the favorite's display name when a favorite is open, else with the
            // search value. It reads the selection through a callback, so it sees the selection at
            // the time of the call.
            if (this._formStateHandler.Current.RefinerSelection?.Items.Count > 0)
            {
                StackSearchRefiner.Visibility = Visibility.Visible;
                if (_searchPage?.Refiners != null)
                {
                    this._currentSearchPage.RefinersCollection = new RefinersCollection(this._favorite != null ? this._favorite.DisplayName : this._formStateHandler.Current.SearchValue, this._searchPage.Refiners, () => _formStateHandler.Current.RefinerSelection?.ToList(), null);
                }
                this.GetRefinerResults();
            }
            else StackSearchRefiner.Visibility = Visibility.Collapsed;

            }

        /// <summary>
        /// Keeps only those projected fields of the current ResultSource that have an entry in
        /// _viewFields, keyed by internal name. For example, projected Title, Modified and X with
        /// no X entry gives two fields. ResultSource must be set, and two fields with the same
        /// InternalName make ToDictionary throw.
        /// </summary>
        private IReadOnlyDictionary<string, IField> GetViewFields()
        {
            var results = this._formStateHandler.Current.ResultSource;
            var fields = (from pf in results.ProjectedFields where this._viewFields.ContainsKey(pf.Name) select this._viewFields[pf.Name]).ToDictionary(k => k.InternalName, f => (IField)f);

            return fields;
        }

        private void GetRefinerResults()
        {
            if (_formStateHandler.Current.RefinerSelection == null)
                return;
        }
        #endregion

        #region Search Result
        /// <summary>
        /// Resets the filters, sorting and check-all toggle, then starts the query without awaiting
        /// it. The method therefore returns before the grid is refilled.
        /// </summary>
        public void UpdateGridColumns(string resultSource)
        {
            _filters.Clear();
            TelerikSearchGrid.SortDescriptors.Clear();
            _toggleSelect.CheckAllFlag = true;
            _toggleSelect.ToggleIsVisible = false;
            _ = this.QueryDataAndUpdateGridAsync(false);
        }

        /// <summary>
        /// Picks the grid view from the current page's refiners. Any DynamicDateRangeRefinerInfo
        /// selects the date-refiner view, otherwise the plain dynamic list view is used. Both keys
        /// must exist in _viewFields or the indexer throws.
        /// </summary>
        private IView GetViewFromCurrentSearchPage()
        {
            var refiners = this._currentSearchPage.Refiners ?? new List<IRefinerEntry>();
            var hasDynamicDateRefiner = refiners.Any(r => r.RefinerInfo is DynamicDateRangeRefinerInfo);

            if (hasDynamicDateRefiner)
            {
                return this._viewFields["siteviewDynamicListDateRefiners"];
            }

            return this._viewFields["siteviewDynamicList"];
        }

        /// <summary>
        /// Runs the current search with no ordering and default paging options, then binds the
        /// items using the caller's view rather than one derived from the page.
        /// </summary>
        public async Task SearchDataOnCurrentLocation(View view)
        {
            _currentSearchPage = await _formStateHandler.Current.ContainerLocation?.Search(
                        new PagedSearchQuery(_formStateHandler.Current.SearchValue, this.GetSearchFields(), this.GetRefinersAndFacets(), new List<OrderByCriteria>(), this.GetViewFields(), new PagingOptions(), QueryState.Query), cancellationToken: CancellationToken.None);

            await this.SetGridDataAsync(this._currentSearchPage.Items, view);
        }

        public async Task SetGridDataAsync(IEnumerable<HandlerItem> items, View view)
        {
            var dynamicSource = new DynamicListSource(view);
            await dynamicSource.AddItemsAsync(items);

            await this.SetGridDataAsync(dynamicSource);
        }

        /// <summary>
        /// The source is kept in _items so LoadMoreDataAsync can append to it. Columns come from
        /// the accessor schema, and the source's data becomes the grid rows.
        /// </summary>
        public async Task SetGridDataAsync(IDynamicListSource items)
        {
            _items = items;

            TelerikSearchGrid.ColumnsSource = _items.Accessor.Schema.Values;
            TelerikSearchGrid.ItemsSource = _items.Data;
            await LoadNewRowsIfNecessary();
        }

        /// <summary>
        /// Returns immediately, without showing progress, when there is no next page. Otherwise
        /// _currentSearchPage is replaced by the next page. The items go into the existing _items
        /// source when it is a DynamicListSource, so rows accumulate; any other source is replaced
        /// by a new one.
        /// </summary>
        public async Task LoadMoreDataAsync(int page)
        {
            if (this._currentSearchPage.GetNextPage == null)
                return;

            this.ShowLocalProgressBar();
            var watch = Stopwatch.StartNew();
            this._currentSearchPage = await this._currentSearchPage.GetNextPage();
            var view = this.GetViewFromCurrentSearchPage();
            var dynamicSource = this._items as DynamicListSource ?? new DynamicListSource(view);
            await dynamicSource.AddItemsAsync(this._currentSearchPage.Items);

            // The newly fetched page is appended to the current grid source.
            await this.SetGridDataAsync(dynamicSource);

            this.HideLocalProgressBar();
        }
        #endregion
    }
}
