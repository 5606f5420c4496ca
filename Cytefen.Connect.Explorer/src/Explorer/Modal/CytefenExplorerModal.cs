/*
 * Loads rows for the explorer modal's Telerik grid, either through a paged location query or
 * through a search, and turns the returned fields and values into grid columns and row records.
 * QueryDataAsync and SearchDataAsync read shared state from _formStateHandler.Current: search
 * value, selected favorite, grid filter, order list and refiners. QueryDataForTreeViewAsync reads
 * _formStateHandlerTemp instead. LoadDataAsync picks the path from QueryState. SetGridDataAsync
 * rebuilds the columns on the dispatcher thread and records each binding path in
 * _columnFieldsMapping. It then fills each DataGridRowRecord's Field list in the same order as the
 * columns' Field[n] bindings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Explorer.Modal;
using Cytefen.Connect.Explorer.Query;
using Cytefen.Connect.Explorer.Query.Builders;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Cytefen.Connect.Resources;

namespace Cytefen.Connect.Explorer.Modal
{
    public partial class CytefenExplorerModal : UserControl
    {
        /// <summary>
        /// Builds and runs a paged query for the current container location, with the favorite's
        /// saved query settings overriding the view's defaults. Returns null when view is null or
        /// when any step fails. On failure it logs the error, tries to step back to the previous
        /// state, and shows an error message.
        /// </summary>
        private async Task<IPagedResult> QueryDataAsync(IView view)
        {
            try
            {

                if (view != null)
                {

                    // The cast requires the current location to carry
                    // SharePointLocationInformation; any other type throws here and ends in the
                    // outer catch.
                    SharePointLocationInformation locationInformation = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;

                    var viewScope = view.ViewScope;
                    // This projection is lazy and may be replaced below by the favorite's custom
                    // view fields before ToArray runs it.
                    var viewFields = view.Fields.Select(f => new SelectCriteria(f));
                    var fields =
                        await _formStateHandler.Current.ContainerLocation.GetLocationHandlerFields();

                    // A selected favorite with a Query element in its settings supplies the view
                    // scope, the base filter, the order and the view fields for this query.
                    if (_formStateHandler.Current.SelectedFavorite != null)
                    {
                        var queryElement = _formStateHandler.Current.SelectedFavorite.Settings?.Element(Names.Query);
                        if (queryElement != null)
                        {
                            // Errors while reading the favorite's settings are only logged, so the
                            // query still runs with whatever values were set before the failure.
                            try
                            {
                                var filterElement = queryElement?.Element(Names.Filter);
                                viewScope = queryElement?.Element(Names.ViewScope)?.Value ?? viewScope;
                                // The base filter is built with the current search value, which is
                                // why FreeTextFilter is set further down only when no grid filter
                                // exists.
                                _formStateHandler.Current.GridFilter =
                                    CytefenQueryBuilder.CreateBaseFilterCriteria(filterElement, fields,
                                        _formStateHandler.Current.SearchValue);
                                // The saved order is loaded only while no order list exists, so a
                                // sort the user already chose is not replaced by the favorite's
                                // order.
                                if (_formStateHandler.Current.OrderByList == null)
                                {
                                    var orderElement = queryElement?.Element(Names.OrderBy);
                                    if (orderElement != null)
                                        _formStateHandler.Current.OrderByList =
                                            await CytefenQueryBuilder.CreateOrderByCriteria(orderElement, fields);
                                }

                                var viewFieldElement = queryElement?.Element(Names.ViewFields);
                                if (viewFieldElement != null)
                                {
                                    var customFields =
                                        await CytefenQueryBuilder.CreateViewFieldsCriretia(viewFieldElement, fields);
                                    // When the builder returns null, the view's own fields are
                                    // kept.
                                    viewFields = customFields ?? viewFields;
                                }
                            }
                            catch(Exception ex)
                            {
                                _loggerOld.LogError(ex.ToString(), "Something went wrong while building query in QueryDataAsync");
                            }
                        }
                    }

                    // Picks the first candidate sort field name that the location actually has;
                    // for example, if only the second candidate exists in fields, that one is
                    // used.
                    var defaultFieldToSort =
                    (GetDefaultSortFieldInternalNames(locationInformation.LocationType)).FirstOrDefault(pf =>
                    fields.ContainsKey(pf));

                    var sortField = string.IsNullOrWhiteSpace(defaultFieldToSort) ? null : fields[defaultFieldToSort];

                    // An explicit non-empty order list wins. Otherwise the default sort field is
                    // used when one was found; with neither, OrderBy stays null.
                    var orderCriteria =
                        (_formStateHandler.Current.OrderByList == null ||
                        _formStateHandler.Current.OrderByList.FieldOrders.Count <= 0)
                        ?
                        (sortField != null) ? new OrderByCriteria[] { new OrderByCriteria(sortField) } : null
                        : _formStateHandler.Current.OrderByList.FieldOrders.Select(itm => new OrderByCriteria(itm.Field, itm.Order));

                    var @query = new LocationDataQuery(_formStateHandler.Current.GridFilter)
                    {
                        Select = viewFields.ToArray(),
                        OrderBy = orderCriteria,
                        Options = new QueryOptions()
                        {
                            RowLimit = view.RowLimit < 50 ? 50 : view.RowLimit,
                            ViewScope = viewScope
                        }
                    };
                    // With a grid filter the search value is already part of the filter, so free
                    // text is added only when there is none.
                    if (_formStateHandler.Current.GridFilter == null)
                    {
                        @query.FreeTextFilter = _formStateHandler.Current.SearchValue;
                    }
                    return await _formStateHandler.Current.ContainerLocation.QueryPaged(@query, _formStateHandler.Current.ContainerLocation as IScope);
                }
            }
            catch (Exception ex)
            {
                _loggerOld.LogError(ex.Message);

                // If no previous state can be restored, the data for the current state is loaded
                // again.
                if (!_formStateHandler.PopPrevious())
                {
                    await LoadDataAsync(false);
                }
                // A 403 status gets the localized unauthorized text; every other failure shows the
                // full exception text.
                MessageBox.Show((ex as HttpRequestExceptionWithCode)?.StatusCode == 403 ? CytefenResource.UnAuthorized : ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Runs the same kind of paged query for the tree view, using the state in
        /// _formStateHandlerTemp. The location information is still taken from _formStateHandler.
        /// Errors are only logged, and null is returned.
        /// </summary>
        private async Task<IPagedResult> QueryDataForTreeViewAsync(IView view)
        {
            try
            {
                if (view != null)
                {
                    SharePointLocationInformation locationInformation = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;

                    var viewScope = view.ViewScope;
                    var viewFields = view.Fields.Select(f => new SelectCriteria(f));

                    if (_formStateHandlerTemp.Current.SelectedFavorite != null)
                    {
                        // Here the view scope is read directly from the favorite's settings root,
                        // not from a Query element as in QueryDataAsync.
                        viewScope = _formStateHandlerTemp.Current.SelectedFavorite.Settings?.Element(Names.ViewScope)?.Value ?? viewScope;
                    }
                    var defaultSortFieldInternalNames = (GetDefaultSortFieldInternalNames(locationInformation.LocationType));
                    // The default sort field is searched among the view's fields, not the
                    // location's fields; null internal names are compared as empty strings.
                    var sortField = view.Fields.FirstOrDefault(f => defaultSortFieldInternalNames.Contains(f?.InternalName ?? ""));
                    var orderCriteria =
                        (_formStateHandlerTemp.Current.OrderByList == null ||
                        _formStateHandlerTemp.Current.OrderByList.FieldOrders.Count <= 0)
                        ?
                        (sortField != null) ? new OrderByCriteria[] { new OrderByCriteria(sortField) } : null
                        : _formStateHandlerTemp.Current.OrderByList.FieldOrders.Select(itm => new OrderByCriteria(itm.Field, itm.Order));

                    var @query = new LocationDataQuery(_formStateHandlerTemp.Current.GridFilter)
                    {
                        Select = viewFields.ToArray(),
                        OrderBy = orderCriteria,
                        Options = new QueryOptions()
                        {
                            RowLimit = 200,
                            ViewScope = viewScope
                        },
                        FreeTextFilter = _formStateHandlerTemp.Current.SearchValue
                    };
                    return await _formStateHandlerTemp.Current.ContainerLocation
                        .QueryPaged(@query, _formStateHandlerTemp.Current.ContainerLocation as IScope)
                        .ConfigureAwait(true);
                }
            }

            catch (Exception ex)

            {

                _loggerOld.LogError(ex.ToString());

            }
            return null;
        }
        /// <summary>
        /// Swaps the location panel for the search refiner panel.
        /// </summary>
        public void HideLocationShowRefiner()
        {
            StackLocation.Visibility = Visibility.Collapsed;
            StackSearchRefiner.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Runs a free-text search through the search handler of the current result source.
        /// Selected refiners and the user's sort order are applied when present. Errors are logged
        /// and a generic notification is shown, and the method returns null.
        /// </summary>
        private async Task<IPagedSearchResult> SearchDataAsync(IView view)
        {
            try
            {
                if(view != null)
                { 
                var searchHandler =
                    await ((ISearchHandlerProvider)_formStateHandler.Current.ResultSource.DataSource)
                        .GetSearchHandler();

                // Refiners are combined with And, and only when at least one selection exists;
                // otherwise the query has no refiner criteria.
                var RefinerEntries = (_formStateHandler.Current.RefinerSelection != null && _formStateHandler.Current.RefinerSelection.Items.Count > 0)
                  ? new LocationData.Query.Refiner.RefinerEntryCollectionCriteria(_formStateHandler.Current.RefinerSelection, RefinerOperator.And)
                  : null;

                var sortCriterias =
                    _formStateHandler.Current.OrderByList != null && _formStateHandler.Current.OrderByList.FieldOrders.Count > 0
                        ? _formStateHandler.Current.OrderByList.FieldOrders.Select(itm => new OrderByCriteria(itm.Field, itm.Order))
                        : null;

                var searchTerm = _formStateHandler.Current.SearchValue;
                // The term is wrapped in wildcards on both sides: "report" becomes "*report*", and
                // "*abc" becomes "*abc*". An empty value becomes "*", since after the first step
                // it already starts with "*".
                if (!searchTerm.EndsWith("*")) searchTerm = searchTerm + "*";
                if (!searchTerm.StartsWith("*")) searchTerm = "*" + searchTerm;
                var query = new LocationDataQuery(RefinerEntries)
                {
                    Options = new QueryOptions()
                    {
                        View = view
                    },
                    FreeTextFilter = searchTerm,
                    OrderBy = sortCriterias
                };       
                return await searchHandler.Search(query, _formStateHandler.Current.ContainerLocation as IScope); 
                }
            }
            catch (Exception ex)
            {
                _loggerOld.LogError(ex.Message);
                MessageBox.Show("Something went wrong", "Notification");
            }
            return null;
        }

        /// <summary>
        /// Dispatches to the query path or the search path based on QueryState; fromBackButton is
        /// passed only to the search path.
        /// </summary>
        private async Task LoadDataAsync(bool fromBackButton = false)
        {
            if (_formStateHandler.Current.QueryState == QueryState.Query)
            {
                await QueryDataAndUpdateGridAsync(false);
            }
            else
            {
                await SearchDataAndUpdateGridAsync(false,fromBackButton);
            }
        }
        /// <summary>
        /// Rebuilds the grid columns from the view's fields, or from the favorite's custom fields
        /// when there are any. It then converts each row of gridPage into a DataGridRowRecord.
        /// Column n's Field[k] binding must match the position of that field's value in the
        /// record's Field list.
        /// </summary>
        private async Task SetGridDataAsync(DynamicListSource gridPage)
        {
            var defaultView = gridPage.View;
            IReadOnlyList<IField> fields = defaultView?.Fields;
            // ConfigureAwait(false) lets the rest of the method resume off the UI thread, which is
            // why all grid changes below go through Dispatcher.Invoke.
            var customfields = await GetCustomViewFieldsForFavourite().ConfigureAwait(false);

            if (customfields != null && customfields.Count() > 0)
            {
                fields = customfields.ToList().AsReadOnly();
            }
            // Without a view, a fresh Guid is used as the current view id.
            CurrentViewId = defaultView?.Id ?? Guid.NewGuid();
            // Hidden and null fields are dropped here; a null field list becomes an empty list,
            // which leaves only the first column.
            fields = fields
                    ?.Where(f => !ShouldHideColumnFromGridView(f))
                    .ToList() ?? new List<IField>();

            // The first column is permanent, so only columns after index 0 are removed and
            // remapped.
            var colCount = TelerikSearchGrid.Columns.Count;
            if (colCount > 1)
            {
                // new columns, clear the field mapping.
                _columnFieldsMapping.Clear();
            }
            Dispatcher.Invoke(() =>
            {
                while (colCount > 1)
                {
                    TelerikSearchGrid.Columns.RemoveAt(colCount - 1);
                    colCount--;
                }

                // Check doc icon first!
                var found = false;

                // The first DocIcon field becomes grid column 1, bound to Field[0]. Column 0 is
                // tagged with the same field so both can stand for the document icon.
                foreach(var field in fields)
                {
                    if (field.TypeAsString == "DocIcon")
                    {
                        TelerikSearchGrid.Columns[0].Tag = field;
                        TelerikSearchGrid.Columns.Add(new GridViewDataColumn()
                        {
                            UniqueName = field.InternalName,
                            Name = field.InternalName,
                            DataMemberBinding = new Binding($"Field[0]"),
                            Header = field.Title,
                            Tag = field,
                            IsFilterable = field.SupportedFilterOperators.Count > 0,
                            IsSortable = field.Sortable,
                            MinWidth = 30
                        });
                        found = true;
                        _columnFieldsMapping.AddOrUpdate("Field[0]", field.InternalName, (k, v) => field.InternalName);
                        break;
                    }
                }
                // start with index 1 if we have a DocIcon column as the first column.
                var start = found ? 1 : 0;

                foreach (var field in fields)
                {
                    if (field.TypeAsString != "DocIcon")
                    {
                        TelerikSearchGrid.Columns.Add(new GridViewDataColumn()
                        {
                            UniqueName = field.InternalName,
                            Name = field.InternalName,
                            DataMemberBinding = new Binding($"Field[{start}]"),
                            Header = field.Title,
                            Tag = field,
                            IsSortable = field.Sortable,
                            DataType =  field.TypeAsString.ToLower() == "datetime" ? typeof(DateTime) : typeof(string),
                            DataFormatString = GetDataFormat(field),
                            IsFilterable = field.SupportedFilterOperators.Count > 0,
                        });
                        _columnFieldsMapping.AddOrUpdate($"Field[{start}]", field.InternalName, (k, v) => field.InternalName);
                        start++;
                    }
                }
                // Reapplies the saved order as Telerik sort descriptors, looking up each column by
                // the field's internal name used as UniqueName.
                if (_formStateHandler.Current.OrderByList != null && _formStateHandler.Current.OrderByList.FieldOrders.Count > 0)
                {
                    foreach (var fldOrder in _formStateHandler.Current.OrderByList.FieldOrders)
                    {
                        var sortOrder = fldOrder.Order;
                        var fieldName = fldOrder.Field.InternalName;

                        var sortDirection = ListSortDirection.Ascending;
                        if (sortOrder == SortOrder.Descending)
                        {
                            sortDirection = ListSortDirection.Descending;
                        }

                        var descriptor = new ColumnSortDescriptor
                        {
                            Column = this.TelerikSearchGrid.Columns[fieldName],  // the column the sorting will applied to.
                            SortDirection = sortDirection // the direction to be applied on th column.
                        };
                        this.TelerikSearchGrid.SortDescriptors.Add(descriptor);
                    }
                }


                // Fewer than two columns means no field columns were added, so column visibility
                // is left unchanged.
                if (TelerikSearchGrid.Columns.Count < 2)
                    return;

                // Only a favorite with the "sp_itgen" icon and no DocIcon field shows column 0
                // hidden and column 1 visible. Every other case shows column 0 and hides column 1.
                if (_formStateHandler.Current.SelectedFavorite != null)
                {
                    if (_formStateHandler.Current.SelectedFavorite.Icon == "sp_itgen")
                    {
                        if (found)
                        {
                            TelerikSearchGrid.Columns[0].IsVisible = true;
                            TelerikSearchGrid.Columns[1].IsVisible = false;
                            return;
                        }
                        TelerikSearchGrid.Columns[0].IsVisible = false;
                        TelerikSearchGrid.Columns[1].IsVisible = true;
                        return;
                    }
                    else
                    {
                        TelerikSearchGrid.Columns[0].IsVisible = true;
                        TelerikSearchGrid.Columns[1].IsVisible = false;
                        return;
                    }
                }
                else
                {
                    TelerikSearchGrid.Columns[0].IsVisible = true;
                    TelerikSearchGrid.Columns[1].IsVisible = false;
                    return;
                }

            });



            // Filedata entries
            foreach (var row in gridPage)
            {
                // Each record's Field list must follow the column order built above: the DocIcon
                // value first, then the other fields in order.
                var rec = new DataGridRowRecord();

                // Render the DocIcon first!
                if (gridPage.View != null)
                {
                    // Only the first DocIcon field is rendered, which matches the single Field[0]
                    // column created for it.
                    foreach (var field in fields)
                    {
                        if (field.TypeAsString == "DocIcon")
                        {
                            foreach (KeyValuePair<string, IFieldValue> fv in row.FieldValueItem.FieldValues)
                            {
                                if (fv.Key == field.InternalName)
                                {
                                    var frender = await fv.Value.GetDisplayValue();
                                    rec.Field.Add(frender);
                                }
                            }
                            break;
                        }
                    }
                }

                // Values are added only for field names present in the row, in the order of
                // fields, not in the order of the row's values.
                foreach (var field in fields)
                {
                    if (field.TypeAsString != "DocIcon")
                    {
                        foreach (KeyValuePair<string, IFieldValue> fv in row.FieldValueItem.FieldValues)
                        {
                            if (fv.Key == field.InternalName)
                            {
                                var render = (await fv.Value.GetDisplayValue());
                                // DateTime display values are converted to local time before being
                                // stored; the type name is compared case-sensitively here.
                                if (field.TypeAsString == "DateTime" && render != null)
                                {
                                    var dt = (DateTime)render;
                                    render = dt;
                                    render = dt.ToLocalTime();
                                }
                                rec.Field.Add(render);
                            }
                        }
                    }
                }
                // The source row is kept on the record so later actions can reach the original
                // item.
                rec.DictionaryValue = row;
                // SearchRecords is appended to and not cleared in this method, so the filtered
                // list below includes every record already in it.
                SearchRecords.Add(rec);
            }

            // Records are filtered before they are published, so site asset rows never reach the
            // bound view model.
            var filteredRecords = SearchRecords.Where(sr => !ShouldBeFilteredOutOfTheGridView(sr)).ToList();

            // Publishing the results and rebuilding the row context menus happen on the UI thread,
            // because the code above may run off it.
            Dispatcher.Invoke(() =>
            {
                DataGridRowViewModel.SearchResults = filteredRecords;
                InitializeRowContextMenuItems();
            });

            _renderWatch.Stop();
        }

        /// <summary>
        /// A record is dropped when it is null, or when any of its values is in SiteAssetNames and
        /// its row item's runtime type is named SharePointRootFolder. Both conditions must hold for
        /// a non-null record.
        /// </summary>
        private static bool ShouldBeFilteredOutOfTheGridView(DataGridRowRecord rowRecord)
        {
            if (rowRecord == null
                || (rowRecord.Field != null
                && rowRecord.Field.Any(f => SiteAssetNames.Contains(f))
                && rowRecord.DictionaryValue?.FieldValueItem?.GetType().Name == "SharePointRootFolder"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null fields are hidden, as are fields whose non-blank internal name is in
        /// SillyColumnsWeShouldHide.
        /// </summary>
        private static bool ShouldHideColumnFromGridView(IField field)
        {
            if (field == null)
                return true;
            var intname = field.InternalName;
            if(!string.IsNullOrWhiteSpace(intname) && SillyColumnsWeShouldHide.Contains(intname) == true)
                return true;

            return false;
        }

        /// <summary>
        /// Returns an empty format for non-datetime fields. For datetime fields it returns the date
        /// format for the culture in CytefenConnectContext.
        /// </summary>
        private string GetDataFormat(IField field)
        {
            if (field.TypeAsString.ToLower() != "datetime")
                return string.Empty;

            return Utility.GetdateFormat(CytefenConnectContext.Instance.CurrentCulture);
        }
    }
}
