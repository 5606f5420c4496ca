/*
 * Loads the folder view's data. SearchEverything resets the shared form state and then picks a
 * path: a favourite that does not target the Document Center runs a list query, and anything else
 * runs a search. QueryDataAndUpdateGridAsync fetches the default "Display" view, queries one page,
 * fills the Telerik grid and stores a closure that loads later pages. Queries are serialized by
 * SemaphoreSlimQueryResults, and UI changes go through the Dispatcher because awaits with
 * ConfigureAwait(false) may resume off the UI thread. QueryDataForTreeViewAsync builds a similar
 * paged query from the separate _formStateHandlerTemp state.
 */
using System;
using Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.UrlUtilities;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.LocationData.Abstraction.Search;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Web;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.Toolkit.Diagnostics;
using Cytefen.Connect.LoggerHelp;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class OpenFolder : UserControl
    {
        private async Task SearchEverything()
        {
            // The flag is raised before the dispatcher work starts and is not cleared anywhere in
            // this file.
            IsNavigateFromSearch = true;
            // Invoke with an async lambda returns the lambda's Task, so the outer await waits for
            // the whole query or search, not just its first synchronous part.
            await Dispatcher.Invoke(async () =>
            {
                // All three path lists are emptied so paths from the previous result set do not
                // carry over into the new one.
                FileLocationPathList.Clear();
                FolderLocationPathList.Clear();
                FileFolderLocationPathList.Clear();

                DisableTopBarMenuView();

                // Refiners and sort order from the previous run are dropped, so the new request
                // starts unfiltered and in default order.
                _formStateHandler.Current.RefinerSelection = null;
                _formStateHandler.Current.OrderByList = null;

                // A favourite whose ShowSites is not DocumentCenter is queried directly, and the
                // method returns before the search-grid tweaks. With no favourite, or a Document
                // Center favourite, the search path runs.
                if (_formStateHandler.Current.SelectedFavorite != null && _formStateHandler.Current.SelectedFavorite?.ShowSites !=
                    WpfControls.Settings.CompanyLinks.ShowSitesTypes.DocumentCenter)
                {
                    await QueryDataAndUpdateGridAsync();
                    return;
                }
                await SearchDataAndUpdateGridAsync();
                // After a search the first column is made unsortable; QueryDataAndUpdateGridAsync
                // sets it back to sortable.
                TelerikSearchGrid.Columns[0].IsSortable = false;
                TelerikSearchGrid.Visibility = Visibility.Visible;
            });
        }
        private void DataBindSearchControls()
        {
            // First throws if SearchResultSources is empty, so at least one source must be
            // configured before binding.
            _formStateHandler.Current.ResultSource = 
                _applicationSettings.SearchResultSources.First();
        }
        private Task<IContainerLocation> GetContainerByLocationInformationAsync(ILocationInformation locationInfo)
        {
            var dataSource = Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(locationInfo);

            // The cast throws InvalidCastException when the resolved data source does not
            // implement IContainerLocationProvider.
            var provider = (IContainerLocationProvider) dataSource;

            return provider.GetContainerLocation(locationInfo);
        }

        /// <summary>
        /// Query Execution Implementation
        /// </summary>
        private async Task QueryDataAndUpdateGridAsync(bool pushToHistory = true)
        {
            try
            {
                // The semaphore keeps overlapping queries from interleaving grid updates.
                // ConfigureAwait(false) lets the wait resume on any thread, which is why the
                // explicit switch to the main thread follows.
                await SemaphoreSlimQueryResults.WaitAsync().ConfigureAwait(false);
                ShowProgressBar();

                var watch = Stopwatch.StartNew();

                await WpfControls.ConnectWpfAppTools.GetCurrentJoinableTaskFactory().SwitchToMainThreadAsync();

                TelerikSearchGrid.Columns[0].IsSortable = true;

                _refinerHandler.Clear();
                // Only the view flagged IsDefaultView is used. If none is flagged, view is null
                // and the empty-state branch below hides the results.
                var views = await _formStateHandler.Current.ContainerLocation.GetLocationHandlerViews("Display");

                var view = views.FirstOrDefault(v => v.IsDefaultView);
                // After this ConfigureAwait(false) the method may continue on a pool thread, so
                // the later UI updates go through Dispatcher.Invoke.
                var customViewFields = await GetCustomViewFieldsForFavourite().ConfigureAwait(false);
                var pagedResult = await QueryDataAsync(view);

                watch.Stop();

                // Started once the query has returned, so it times the work that follows rather
                // than the query itself.
                _renderWatch = Stopwatch.StartNew();

                if (view == null)
                {
                    Dispatcher.Invoke(() => {
                        grdScrollSearchResults.Visibility = Visibility.Hidden;
                        txtBlockNoItem.Visibility = Visibility.Visible;
                        StackSearchRefiner.Visibility = Visibility.Hidden;
                        StackLocation.Visibility = Visibility.Hidden;
                    });
                    return;
                }
                else
                {
                    Dispatcher.Invoke(() => {
                        grdScrollSearchResults.Visibility = Visibility.Visible;
                        txtBlockNoItem.Visibility = Visibility.Hidden;
                        TelerikSearchGrid.IsFilteringAllowed = true;
                    });
                }
                DynamicListSource gridPage = new DynamicListSource(view);
                // The two-argument constructor is used only when the favourite supplied at least
                // one field; a null or empty result keeps the view-only source.
                if (customViewFields is not null && customViewFields.Count() > 0)
                {
                    gridPage = new DynamicListSource(view, customViewFields);
                }
                // A null result, or a result with null Items, shows the "no item" message and
                // hides refiners and location, the same as a missing view.
                if (pagedResult == null)
                {
                    Dispatcher.Invoke(() =>
                    {
                        grdScrollSearchResults.Visibility = Visibility.Hidden;
                        txtBlockNoItem.Visibility = Visibility.Visible;
                        StackSearchRefiner.Visibility = Visibility.Hidden;
                        StackLocation.Visibility = Visibility.Hidden;
                    });
                    return;
                }
                else if (pagedResult.Items == null)
                {
                    Dispatcher.Invoke(() =>
                    {
                        grdScrollSearchResults.Visibility = Visibility.Hidden;
                        txtBlockNoItem.Visibility = Visibility.Visible;
                        StackSearchRefiner.Visibility = Visibility.Hidden;
                        StackLocation.Visibility = Visibility.Hidden;
                    });
                    return;
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        grdScrollSearchResults.Visibility = Visibility.Visible;
                        txtBlockNoItem.Visibility = Visibility.Hidden;
                        TelerikSearchGrid.Visibility = Visibility.Visible;
                    });
                }

                await gridPage.AddItemsAsync(pagedResult.Items);
                // A fresh empty collection is assigned before the first page is set, so this
                // query's rows start from nothing.
                SearchRecords = new ObservableCollection<DataGridRowRecord>();
                await SetGridDataAsync(gridPage);

                _currentPage = pagedResult;

                // The closure captures view and customViewFields, so each later page uses the same
                // columns as the first. Each call replaces _currentPage with the next page: page
                // 1, then page 2, then page 3. Once GetNextPage is null, calls do nothing.
                _getNextPageFunction = async () =>
                {
                    if (_currentPage.GetNextPage is not null)
                    {
                        ShowProgressBar();
                        watch = Stopwatch.StartNew();
                        var nextPage = await _currentPage.GetNextPage();
                        _currentPage = nextPage;

                        DynamicListSource nextGridPage = new DynamicListSource(view);
                        if (customViewFields is not null && customViewFields.Count() > 0)
                        {
                            nextGridPage = new DynamicListSource(view, customViewFields);
                        }

                        await nextGridPage.AddItemsAsync(_currentPage.Items);
                        await SetGridDataAsync(nextGridPage);

                        HideProgressBar();
                    }
                };

                // With pushToHistory false the state is shown without adding a history entry.
                // Otherwise it is marked as a Query with no refiner selection and pushed.
                if (pushToHistory)
                {
                    _formStateHandler.Current.QueryState =  QueryState.Query;
                    _formStateHandler.Current.RefinerSelection = null;
                    _formStateHandler.PushCurrent();
                }

                Dispatcher.Invoke(() =>
                {
                    // The back button appears only when history holds more than one entry. For
                    // example, a count of 2 is visible and a count of 1 is collapsed.
                    btnSearchExplorerBack.Visibility = _formStateHandler.History.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                });

                // After each successful query the result source resets to the first
                // container-scoped source.
                ChangeResultSourceToDefaultContainerResultSource();
            }
            catch (Exception exception)
            {
                #pragma warning disable CS8604
                Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                #pragma warning restore CS8604
            }
            finally
            {
                // The finally block runs on each exit, including the early returns and logged
                // exceptions, so the progress bar is hidden and the semaphore released.
                HideProgressBar();
                SemaphoreSlimQueryResults.Release();
            }
        }

        /// <summary>
        /// Retrieve Query Fields
        /// </summary>
        private async Task<IEnumerable<IField>> GetCustomViewFieldsForFavourite()
        {
            // Null, not an empty sequence, is returned when there is no favourite, no Query
            // element or no ViewFields element, or when reading the fields fails.
            IEnumerable<IField>? customViewFields = null;

            if (_formStateHandler.Current.SelectedFavorite is not null)
            {
                var QueryElement = _formStateHandler.Current.SelectedFavorite.Settings?.Element(Names.Query);
                if (QueryElement != null)
                {
                    try
                    {
                        var viewFieldsElement = QueryElement?.Element(Names.ViewFields);
                        if (viewFieldsElement is not null)
                        {
                            // The container's field map is needed to resolve the entries of the
                            // ViewFields element into IField instances.
                            var fieldInternalNameMap = await _formStateHandler.Current.ContainerLocation.GetLocationHandlerFields();
                            customViewFields = CytefenQueryBuilder.GetViewFields(viewFieldsElement, fieldInternalNameMap);
                        }
                    }
                    catch (Exception exception)
                    {
#pragma warning disable CS8604
                        // The error is logged and swallowed, so the caller gets null and keeps the
                        // view's own columns.
                        Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
#pragma warning restore CS8604
                    }
                }
            }

            return customViewFields;
        }

        private void ChangeResultSourceToDefaultContainerResultSource()
        {
            this.Dispatcher.Invoke(() =>
            {
                // When no source has ContainerScope set, this yields null and ResultSource becomes
                // null.
                var container = _applicationSettings.SearchResultSources.FirstOrDefault(l => l.ContainerScope == true);
                _formStateHandler.Current.ResultSource = container;
            });
        }

        private async Task<IPagedResult>? QueryDataForTreeViewAsync(IView view)
        {
            try
            {
                if (view != null)
                {

                    // The cast throws for a non-SharePoint location; the catch below logs it and
                    // the method returns null.
                    var locationInfo = (SharePointLocationInformation) _formStateHandler.Current.ContainerLocation.LocationInformation;
                    var viewScope = view.ViewScope;
                    var selectCriteria = view.Fields.Select(f => new SelectCriteria(f));

                    if (_formStateHandlerTemp.Current.SelectedFavorite is not null)
                    {
                        // A ViewScope element in the favourite's settings overrides the view's
                        // scope. Missing settings or a missing element keep the view's own scope.
                        viewScope = _formStateHandlerTemp.Current.SelectedFavorite.Settings?.Element(Names.ViewScope)?.Value ?? viewScope;
                    }

                    var defaultSortFieldInternalNames = GetDefaultSortFieldInternalNames(locationInfo.LocationType);

                    // The first view field, in view order, whose internal name is in the location
                    // type's default list becomes the default sort. For example, fields A, B, C
                    // with only B listed give B. A null internal name is compared as "".
                    var firstSortByField = view.Fields.FirstOrDefault(f => defaultSortFieldInternalNames.Contains(f?.InternalName ?? ""));

                    IEnumerable<OrderByCriteria>? orderBy;

                    // Explicit sort orders take precedence. With none, the query sorts descending
                    // by the default field, or has no OrderBy when no field matched.
                    if (_formStateHandlerTemp.Current.OrderByList is null || _formStateHandlerTemp.Current.OrderByList.FieldOrders.Count <= 0)
                    {
                        var orderByCriteria = firstSortByField is null
                        ? null
                        : new[]
                        {
                        new OrderByCriteria(firstSortByField, SortOrder.Descending)
                        };

                        orderBy = orderByCriteria;
                    }
                    else
                    {
                        orderBy = _formStateHandlerTemp.Current.OrderByList.FieldOrders.Select(itm => new OrderByCriteria(itm.Field, itm.Order));
                    }

                    // Requests one page of at most 200 rows with all the view's fields, filtered
                    // by the grid filter and the free-text search value.
                    var query = new LocationDataQuery(_formStateHandlerTemp.Current.GridFilter)
                    {
                        Select = selectCriteria.ToArray(),
                        OrderBy = orderBy,
                        Options = new QueryOptions
                        {
                            RowLimit = 200,
                            ViewScope = viewScope
                        },
                        FreeTextFilter = _formStateHandlerTemp.Current.SearchValue
                    };

                    // A container that implements IScope passes itself as the scope; any other
                    // container uses the unscoped overload.
                    if (_formStateHandlerTemp.Current.ContainerLocation is IScope scoped)
                    {
                        return
                        await _formStateHandlerTemp.Current.ContainerLocation.QueryPaged(query, scoped);
                    }
                    return await _formStateHandlerTemp.Current.ContainerLocation.QueryPaged(query);
                }
            }
            catch (Exception exception)
            {
                #pragma warning disable CS8604
                Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
                #pragma warning restore CS8604
            }

            // Reached for a null view, or after an exception has been logged.
            return null;
        }
    }
}
