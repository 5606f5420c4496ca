/*
 * Fills the OpenFolder window's search grid and folder tree from a page of list data
 * (DynamicListSource). SetGridDataAsync builds grid columns on the UI thread, binding each one to
 * a position "Field[n]" and recording that position's field internal name in _columnFieldsMapping.
 * It then builds one DataGridRowRecord per row, appending values in that same order, and publishes
 * the filtered records to DataGridRowViewModel. GetChilds and GetChildsRecursive resolve a
 * container into the temporary form state, await QueryDataAndUpdateTreeViewAsync, and read
 * TreeViewRecords (built by SetTreeViewDataAsync), treating Field[0] as the icon and Field[1] as
 * the node name. The remaining members supply context-menu items, clicked-element lookups,
 * notification hiding and a row hit test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Cytefen.Connect.Common;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.TelerikControls;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Query;
using Cytefen.LocationData.Abstraction.Schema;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Toolkit.Diagnostics;
using Microsoft.VisualStudio.Threading;
using Newtonsoft.Json;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Cytefen.Connect.Outlook.VSTOAddIn;

public partial class OpenFolder
{
    /// <summary>
    /// Column 0 already exists and is kept. The first DocIcon field adds a column bound to
    /// "Field[0]", and each other field is bound to the next position. For example, fields
    /// [DocIcon, Title, Modified] give DocIcon→Field[0], Title→Field[1] and Modified→Field[2].
    /// Fields [Title, Modified] with no icon give Title→Field[0] and Modified→Field[1].
    /// </summary>
    [SuppressMessage(category: "ReSharper", checkId: "AccessToModifiedClosure")]
    private async Task SetGridDataAsync(DynamicListSource gridPage)
    {
        var defaultView = gridPage.View;
        // A non-empty set of custom fields for the favourite replaces the view's fields.
        // ConfigureAwait(false) lets the rest of the method run off the UI thread, which is why
        // grid changes below go through Dispatcher.Invoke.
        var customFields = await GetCustomViewFieldsForFavourite().ConfigureAwait(false);
        var fields = defaultView?.Fields;

        if (customFields != null && customFields.Count() > 0)
        {
            fields = customFields.ToList().AsReadOnly();
        }
        
        // A page with no view still gets a view id, a newly generated one.
        CurrentViewId = defaultView?.Id ?? Guid.NewGuid();

        // After this line fields is never null. A missing view with no custom fields becomes an
        // empty list, so the loops below simply add nothing.
        fields = fields?.Where(predicate: f => !ShouldHideColumnFromGridView(field: f)).ToList() ?? new List<IField>();

        // count is captured by the column-removal lambda and decremented inside it.
        var count = TelerikSearchGrid.Columns.Count;

        // The mapping is cleared only when field columns from an earlier fill are present. On a
        // first fill with only column 0 it is left as is.
        if (count > 1)
        {
            _columnFieldsMapping.Clear();
        }

        // Invoke blocks until the UI thread has run the callback, so the columns and their mapping
        // exist before the row values below are built.
        Dispatcher.Invoke(
            callback: () =>
        {
            // Removes columns from the end down to index 1, so column 0 survives. For example,
            // count 5 removes indices 4, 3, 2 and 1.
            while (count > 1)
            {
                TelerikSearchGrid.Columns.RemoveAt(index: count - 1);
                count--;
            }
            var isFiledIcon = false;
            foreach (var field in fields)
            {
                // Only the first DocIcon field gets a column, because of the break below. Column 0
                // is also tagged with that field.
                if (field.TypeAsString == "DocIcon")
                {
                    TelerikSearchGrid.Columns[index: 0].Tag = field;
                    TelerikSearchGrid.Columns.Add(item: new GridViewDataColumn
                                                        {
                                                             UniqueName = field.InternalName,
                                                             Name = field.InternalName,
                                                             DataMemberBinding = new Binding(path: "Field[0]"),
                                                             Header = field.Title,
                                                             Tag = field,
                                                             IsFilterable =
                                                                 field.SupportedFilterOperators.Count > 0,
                                                             IsSortable = field.Sortable,
                                                             MinWidth = 30 // restrict wasted column space
                                                         });
                    isFiledIcon = true;
                    _columnFieldsMapping.AddOrUpdate(
                        key: "Field[0]", 
                        addValue: field.InternalName, 
                        updateValueFactory: (k, v) => field.InternalName);
                    break;
                }
            }

            // Non-icon fields start at Field[1] when the icon took Field[0], otherwise at
            // Field[0]. This must match the order in which row values are appended later.
            var index = 1;
            if (!isFiledIcon)
            {
                index = 0;
            }

            foreach (var field in fields)
            {
                if (field.TypeAsString == "DocIcon") continue;
                // DataType is DateTime when the type name is "datetime" in any letter case,
                // otherwise string. GetDataFormat supplies a date format only for those same
                // fields.
                TelerikSearchGrid.Columns.Add(item: new GridViewDataColumn
                                                    {
                                                        UniqueName = field.InternalName,
                                                        Name = field.InternalName,
                                                        DataMemberBinding =
                                                            new Binding(path: $"Field[{index}]"),
                                                        Header = field.Title,
                                                        Tag = field,
                                                        IsSortable = field.Sortable,
                                                        DataType =
                                                            field.TypeAsString.ToLower() == "datetime"
                                                                ? typeof(DateTime)
                                                                : typeof(string),
                                                        DataFormatString = GetDataFormat(field: field),
                                                        IsFilterable = field.SupportedFilterOperators.Count > 0
                                                    });
                // The mapping is keyed by binding path with the field's internal name as the
                // value. A repeated path overwrites the earlier name.
                _columnFieldsMapping.AddOrUpdate(
                         key: $"Field[{index}]",
                         addValue: field.InternalName,
                         updateValueFactory: (k, v) => field.InternalName);
                index++;
            }

            // Sort descriptors are rebuilt from the current form state's ordering. Each field's
            // internal name is used as the column's unique name. Descending maps to Descending,
            // and every other SortOrder value to Ascending.
            if (_formStateHandler.Current.OrderByList != null &&
                _formStateHandler.Current.OrderByList.FieldOrders.Count > 0)
            {
                foreach (var fieldOrder in _formStateHandler.Current.OrderByList.FieldOrders)
                {
                    var order = fieldOrder.Order;
                    var col = fieldOrder.Field.InternalName;
                    var orderDirection = ListSortDirection.Ascending;
                    if (order == SortOrder.Descending)
                    {
                        orderDirection = ListSortDirection.Descending;
                    }

                    var sortDescriptor = new ColumnSortDescriptor
                                         {
                                              Column = TelerikSearchGrid.Columns[col],
                                              SortDirection = orderDirection
                                          };
                    TelerikSearchGrid.SortDescriptors.Add(item: sortDescriptor);
                }
            }

            // With no field columns only column 0 exists, so it is shown. The early return skips
            // the rules below that index column 1.
            if (TelerikSearchGrid.Columns.Count < 2)
            {
                TelerikSearchGrid.Columns[index: 0].IsVisible = true;
                return;
            }

            // Exactly one of columns 0 and 1 is shown. Column 1 is visible only for a favourite
            // with icon "sp_itgen" when there is no DocIcon field, and in that case column 1 is
            // the first non-icon field. In every other case column 0 is shown and column 1 hidden.
            if (_formStateHandler.Current.SelectedFavorite != null)
            {
                if (_formStateHandler.Current.SelectedFavorite.Icon == "sp_itgen")
                {
                    if (isFiledIcon)
                    {
                        TelerikSearchGrid.Columns[index: 0].IsVisible = true;
                        TelerikSearchGrid.Columns[index: 1].IsVisible = false;
                    }
                    else
                    {
                        TelerikSearchGrid.Columns[index: 0].IsVisible = false;
                        TelerikSearchGrid.Columns[index: 1].IsVisible = true;
                    }
                }
                else
                {
                    TelerikSearchGrid.Columns[index: 0].IsVisible = true;
                    TelerikSearchGrid.Columns[index: 1].IsVisible = false;
                }
            }
            else
            {
                TelerikSearchGrid.Columns[index: 0].IsVisible = true;
                TelerikSearchGrid.Columns[index: 1].IsVisible = false;
            }
        });

        // Each row becomes one record whose Field list positions line up with the Field[n]
        // bindings set above.
        foreach (DictionaryValue row in gridPage)
        {
            var rec = new DataGridRowRecord();

            // The icon value is added first, so it lines up with the "Field[0]" icon column.
            if (fields != null)
            {
                foreach (var field in fields!)
                {
                    if (field.TypeAsString != "DocIcon") continue;
                    // Every entry whose key matches is added. A missing key adds an empty value,
                    // so later values in the row keep their positions.
                    var found = false;
                    foreach (var item in row.FieldValueItem.FieldValues)
                    {
                        if (item.Key == field.InternalName)
                        {
                            var value = await item.Value.GetDisplayValue();
                            rec.Field.Add(item: value);
                            found = true;
                        }
                    }

                    if (!found) rec.Field.Add(item: null);
                    // Only the first DocIcon field is read, matching the single icon column.
                    break;
                }
            }

            // Non-icon values are appended in the same field order used to create the columns. A
            // null is added when the key is absent, keeping later positions aligned.
            foreach (var field in fields)
            {
                if (field.TypeAsString == "DocIcon") continue;
                var found = false;
                foreach (var item in row.FieldValueItem.FieldValues)
                {
                    if (item.Key == field.InternalName)
                    {
                        var value = await item.Value.GetDisplayValue();

                        #region DateTimeType

                        // Only a type name spelled exactly "DateTime" reaches this branch. The
                        // value is cast to DateTime and shown in local time, and null values pass
                        // through unchanged.
                        if (field.TypeAsString == "DateTime")
                        {
                            if (value != null)
                            {
                                var valueType = (DateTime) value;
                                value = (DateTime) value;
                                value = valueType.ToLocalTime();
                            }
                        }
                        #endregion

                        rec.Field.Add(item: value);
                        found = true;
                    }
                }

                if (!found) rec.Field.Add(item: null);
            }

            // The record keeps the source row, which the filter below reads to find the item's
            // runtime type.
            rec.DictionaryValue = row;
            SearchRecords.Add(item: rec);
        }

        // Filtering runs over the whole SearchRecords collection, not only the rows added in this
        // call.
        var filteredRecords = SearchRecords
                              .Where(predicate: sr => !ShouldBeFilteredOutOfTheGridView(rowRecord: sr))
                              .ToList();

        // The results and the row context menu are both set on the UI thread.
        Dispatcher.Invoke(callback: () =>
        {
            DataGridRowViewModel.SearchResults = filteredRecords;

            InitializeRowContextMenuItems();
        });
        // The render stopwatch stops only after the results have been handed to the view model.
        _renderWatch.Stop();
    }

    #region Silly Extra Logic 

    /// <summary>
    /// A null record is always dropped. Otherwise a record is dropped only when both hold: one of
    /// its values is in SiteAssetNames, and its underlying item's runtime type name is
    /// "SharePointRootFolder".
    /// </summary>
    private static bool ShouldBeFilteredOutOfTheGridView(DataGridRowRecord rowRecord)
    {
        if (rowRecord == null || (rowRecord.Field != null &&
                                  rowRecord.Field.Any(f => SiteAssetNames.Contains(value: f)) &&
                                  rowRecord.DictionaryValue?.FieldValueItem?.GetType().Name == "SharePointRootFolder"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null field is always hidden. Otherwise the column is hidden only when the internal name is
    /// non-blank and listed in SillyColumnsWeShouldHide.
    /// </summary>
    private static bool ShouldHideColumnFromGridView(IField field)
    {
        if (field == null) return true;

        var iName = field.InternalName;

        if (!string.IsNullOrWhiteSpace(value: iName) &&
            SillyColumnsWeShouldHide.Contains(item: iName)) return true;

        return false;
    }

    #endregion

    #region Data Format

    /// <summary>
    /// An empty string means no format for non-date fields. Date fields get the date format for the
    /// context's current culture.
    /// </summary>
    private string GetDataFormat(IField field)
    {
        if (field.TypeAsString.ToLower() != "datetime")
        {
            return string.Empty;
        }

        return WpfControls.Common.Utility.GetdateFormat(
            culture: Context.CytefenConnectContext.Instance.CurrentCulture); 
    }

    #endregion

    /// <summary>
    /// Replaces TreeViewRecords with a new collection, one record per row. Values are appended in
    /// view field order, only for keys that are present, with no placeholder for missing ones, so
    /// positions can shift. A page without a view gives records with empty Field lists. The tree
    /// code reads Field[0] and Field[1] from these records.
    /// </summary>
    private async Task SetTreeViewDataAsync( 
        DynamicListSource gridPage
    )
    {
        var defaultView = gridPage.View;
        TreeViewRecords = new ObservableCollection<DataGridRowRecord>();

        foreach (DictionaryValue row in gridPage)
        {
            var rec = new DataGridRowRecord();

            if (gridPage.View != null)
            {
                foreach (var field in defaultView.Fields)
                {
                    foreach (var item in row.FieldValueItem.FieldValues)
                    {
                        if (item.Key == field.InternalName)
                        {                            
                            var value = await item.Value.GetDisplayValue();
                            rec.Field.Add(item: value);
                        }
                    }
                }
            }

            rec.DictionaryValue = row;
            TreeViewRecords.Add(item: rec);
        }
    }

    /// <summary>
    /// If the node has a LocationUrl, its container is opened first. Children are queried only when
    /// the node has none yet, so clicking an already-filled node does not query again.
    /// </summary>
    private async void trvFolderView_ItemClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        var selItem = (SiteNode)((RadTreeView)sender).SelectedItem;

        if (!string.IsNullOrEmpty(value: selItem.LocationUrl))
        {
            await OpenContainer(locationUrl: selItem.LocationUrl,
                         openfromfolder: selItem.Name,
                         fromTree: true,
                         isFromTeams: _isFromTeams, isFromCase: _isFromCase);
        }

        if (selItem.Children.Count == 0)
        {
            await GetChilds(selItem: selItem, locationUrl: selItem.LocationUrl);
        }
    }

    /// <summary>
    /// Load on demand is simply switched off for the node. Its children come from GetChilds when
    /// the node is clicked.
    /// </summary>
    private void trvFolderView_LoadOnDemand(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        var selItem = ((FrameworkElement)e.OriginalSource).DataContext as SiteNode;
        selItem.IsLoadOnDemandEnabled = false;
    }

    /// <summary>
    /// The target container is resolved into the temporary form state before querying. The node's
    /// children are then rebuilt from TreeViewRecords. Any exception, including a failed cast
    /// below, is logged and not rethrown.
    /// </summary>
    private async Task GetChilds(SiteNode selItem, string locationUrl)
    {
        try
        {
            var info = new SharePointLocationInformation(locationUrl);
            var state = _formStateHandlerTemp.Current;
            state.ContainerLocation = await GetContainerByLocationInformationAsync(info);

            var x = (SharePointLocationInformation) _formStateHandlerTemp
                                                    .Current.ContainerLocation.LocationInformation;

            var currentlocationInformation = _formStateHandler.Current.ContainerLocation != null
                                                 ? (SharePointLocationInformation) _formStateHandler.Current
                                                                                   .ContainerLocation
                                                                                   .LocationInformation
                                                 : FileFolderLocationPathList.Count > 0
                                                     ? new SharePointLocationInformation(
                                                         FileFolderLocationPathList[index: 0])
                                                     : _locationInformation != null
                                                         ? (SharePointLocationInformation)
                                                         _locationInformation
                                                         : null;

            // This query is awaited before TreeViewRecords is read, so the rows come from the
            // container just set.
            await QueryDataAndUpdateTreeViewAsync(allSiteSearch: false);

            ILocationInformation LoInfo = null;

            // Existing children are removed before the new rows are added, so repeated loads do
            // not duplicate nodes.
            selItem.Children.Clear();
            foreach (var row in TreeViewRecords)
            {
                var dic = row.DictionaryValue;
                var itemType = dic.FieldValueItem;
                // Checks run in a fixed order: handler item, then container location, then search
                // container, then search item. The first match supplies the location.
                if (itemType is IHandlerItem handlerItem)
                {
                    LoInfo = handlerItem.LocationInformation;
                }
                else if (dic.FieldValueItem is IContainerLocation containerLocation)
                {
                    LoInfo = containerLocation.LocationInformation;
                }
                else if (dic.FieldValueItem is ISearchContainer searchContainer)
                {
                    LoInfo = searchContainer.LocationInformation;
                }
                else if (itemType is ISearchItem searchItem)
                {
                    LoInfo = searchItem.LocationInformation;
                }


                if (LoInfo != null)
                {
                    // The location is hard-cast to SharePointLocationInformation, so any other
                    // location type throws an exception into the catch block.
                    var l = (SharePointLocationInformation)LoInfo; 
                  
                        // Only rows whose first value (the icon) is sp_itdl, sp_web, sp_folder or
                        // folder become child nodes. Field[1] is used as the node's name.
                        if (Convert.ToString(value: row.Field[0]) == "sp_itdl" ||
                    Convert.ToString(value: row.Field[0]) == "sp_web" ||
                    Convert.ToString(value: row.Field[0]) == "sp_folder" ||
                    Convert.ToString(value: row.Field[0]) == "folder")
                        {
                            var chdItem = new SiteNode
                                          {
                                              Name = Convert.ToString(value: row.Field[index: 1]),
                                              LocationUrl = l.LocationUrl,
                                              Icon = Convert.ToString(value: row.Field[index: 0]),
                                              IsExpanded = false,
                                              IsSelected = false
                                          };
                            // Nodes that LooksLikeItMightBeSiteAssets flags are left out of the
                            // tree.
                            if (chdItem != null && !LooksLikeItMightBeSiteAssets(chdItem))
                            {
                                selItem.Children.Add(item: chdItem);
                            }
                        }
                }
            }

            // Setting IsExpanded to false and then true leaves the node expanded, and the value
            // changes even when the node was already expanded.
            selItem.IsExpanded = false;
            selItem.IsExpanded = true;
        }
        catch (Exception e)
        {
            Logger.LogError(exception: e,
                            message:
                            "Something went wrong in {file}",
                            args: Logger
                                     .GetCallingMemberDetailsWithFilePath());
        }
    }

    /// <summary>
    /// Works like GetChilds but also opens the tree down to the current location, and it differs in
    /// three ways. It has no try/catch, it does not clear existing children, and it includes sp_web
    /// rows only when _showChildSites is set.
    /// </summary>
    private async Task GetChildsRecursive(SiteNode selItem, string locationUrl)
    {
        var recursive = false;
        var recursiveLocation = string.Empty;

        var info = new SharePointLocationInformation(locationUrl);
        var state = _formStateHandlerTemp.Current;
        state.ContainerLocation = await GetContainerByLocationInformationAsync(info);

        var x = (SharePointLocationInformation) _formStateHandlerTemp
                                                .Current.ContainerLocation.LocationInformation;

        // The current location comes from the form state's container, else the first
        // FileFolderLocationPathList entry, else _locationInformation. When none of these is
        // available it stays null and no path is expanded.
        SharePointLocationInformation currentlocationInformation = null;
        if (_formStateHandler.Current.ContainerLocation != null)
        {
            currentlocationInformation = (SharePointLocationInformation) _formStateHandler.Current
                                                                             .ContainerLocation
                                                                             .LocationInformation;
        }
        else if (FileFolderLocationPathList.Count > 0)
        {
            currentlocationInformation =
                new SharePointLocationInformation(
                    url: FileFolderLocationPathList[index: 0]);
        }
        else if (_locationInformation != null)
        {
            currentlocationInformation =
                (SharePointLocationInformation) _locationInformation;
        }

        await QueryDataAndUpdateTreeViewAsync(allSiteSearch: false);

        SiteNode super = null;
        ILocationInformation LoInfo = null;

        foreach (var row in TreeViewRecords)
        {
            var dic = row.DictionaryValue;
            var itemType = dic.FieldValueItem;
            if (itemType is IHandlerItem handlerItem)
            {
                LoInfo = handlerItem.LocationInformation;
            }
            else if (dic.FieldValueItem is IContainerLocation containerLocation)
            {
                LoInfo = containerLocation.LocationInformation;
            }
            else if (dic.FieldValueItem is ISearchContainer searchContainer)
            {
                LoInfo = searchContainer.LocationInformation;
            }
            else if (itemType is ISearchItem searchItem)
            {
                LoInfo = searchItem.LocationInformation;
            }

            if (LoInfo != null)
            {
                 var l = (SharePointLocationInformation)LoInfo;
                 var flag = false;
                        if (_showChildSites)
                        {
                            if (Convert.ToString(value: row.Field[0]) == "sp_web" ||
                                Convert.ToString(value: row.Field[0]) == "sp_itdl" ||
                                Convert.ToString(value: row.Field[0]) == "sp_folder" ||
                                Convert.ToString(value: row.Field[0]) == "folder")
                            {
                                flag = true;
                            }
                        }
                        else
                        {
                            if (Convert.ToString(value: row.Field[0]) == "sp_itdl" ||
                                Convert.ToString(value: row.Field[0]) == "sp_folder" ||
                                Convert.ToString(value: row.Field[0]) == "folder")
                            {
                                flag = true;
                            }
                        }

                        if (flag)
                        {
                            var newSelected = false;
                            var expanded = false;

                            // This is a substring test on URLs. For example, current
                            // ".../Docs/A/B" contains child ".../Docs/A", so that child is
                            // expanded and selected, and recursion continues at ".../Docs/A".
                            if (currentlocationInformation != null &&
                                currentlocationInformation.LocationUrl
                                                          .Contains(value: l.FolderUrl))
                            {
                                expanded = true;
                                newSelected = true;
                                recursive = true;
                                recursiveLocation = l.FolderUrl;

                                var chdItem = new SiteNode
                                              {
                                                  Name = Convert.ToString(value: row.Field[index: 1]),
                                                  LocationUrl = l.LocationUrl,
                                                  Icon = Convert.ToString(
                                                      value: row.Field[index: 0]),
                                                  IsExpanded = expanded,
                                                  IsSelected = newSelected
                                              };
                                // The last child that matches the current location becomes the
                                // node the recursion descends into.
                                super = chdItem;
                                if (chdItem != null && !LooksLikeItMightBeSiteAssets(chdItem))
                                {
                                    selItem.Children.Add(item: chdItem);
                                    // An exact URL match means the current location itself has
                                    // been reached, so descent stops. Example: recursing at
                                    // ".../Docs/A" finds child ".../Docs/A/B" equal to the current
                                    // location and ends there.
                                    if (currentlocationInformation.LocationUrl == l.FolderUrl)
                                    {
                                        recursive = false;
                                    }
                                }
                            }
                            else
                            {
                                var chdItem = new SiteNode
                                              {
                                                  Name = Convert.ToString(value: row.Field[index: 1]),
                                                  LocationUrl = l.LocationUrl,
                                                  Icon = Convert.ToString(
                                                      value: row.Field[index: 0]),
                                                  IsExpanded = expanded,
                                                  IsSelected = newSelected
                                              };

                                if (chdItem != null && !LooksLikeItMightBeSiteAssets(chdItem))
                                {
                                    selItem.Children.Add(item: chdItem);
                                }
                            }
                        }
            }
        }

        selItem.IsExpanded = false;
        selItem.IsExpanded = true;

        if (recursive)
        {
            // Recurses into the matched child using its folder URL, one level per call, until
            // recursive is no longer set.
            await GetChildsRecursive(selItem: super, locationUrl: recursiveLocation);
        }
    }

    #region DataGridContextMenu

    /// <summary>
    /// The grid row menu is rebuilt with a single Pin item each time grid data is set.
    /// </summary>
    private void InitializeRowContextMenuItems()
    {
        var menuItemsCollection = new ObservableCollection<TelerikMenuItem>
                                  {
                                      new TelerikMenuItem
                                      {
                                          Text = Connect.Resources.Resources.CytefenResource.Pin,
                                      }
                                  };

        RowContextMenuItems = menuItemsCollection;
    }

    private ObservableCollection<TelerikMenuItem> RowContextMenuItems { get; set; }
    #endregion
    #region TreeViewContextMenu

    /// <summary>
    /// The tree menu holds a single "open in browser" item.
    /// </summary>
    private void InitializeTreeViewContextMenuItems()
    {
        var menuItemsCollection = new ObservableCollection<TelerikMenuItem>
                                  {
                                      new TelerikMenuItem
                                      {
                                          Text = Connect.Resources.Resources.CytefenResource.OpenInBrowser,
                                      }
                                  };

        TreeViewContextMenuItems = menuItemsCollection;
    }

    private ObservableCollection<TelerikMenuItem> TreeViewContextMenuItems { get; set; }
    #endregion

    #region Helper methods
    /// <summary>
    /// Each of these properties asks its context menu for the clicked element of the given type.
    /// </summary>
    private GridViewHeaderCell ClickedHeader => GridContextMenu
        .GetClickedElement<GridViewHeaderCell>();
    private GridViewRow ClickedRow => GridContextMenu.GetClickedElement<GridViewRow>();

    private FrameworkElement ClickedTreeViewElement => TreeViewContextMenu
        .GetClickedElement<FrameworkElement>();

    /// <summary>
    /// Hides the add-in's browser view and shows its sidebar instead.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Globals.ThisAddIn.TpControl.HideBrowserShowSideBar();
    }

    /// <summary>
    /// The notification is hidden on the UI thread because this handler may run off it. Stopping
    /// _timerToast keeps it from firing again until it is restarted.
    /// </summary>
    private void OpenFolderHideMessageNotificationAndStopTimer(object sender, EventArgs e)
    {
        this.Dispatcher.Invoke(callback: () =>
        {
            GrdMessageNotification.Visibility = Visibility.Collapsed;
        });
        _timerToast.Stop();
    }
    #endregion

    /// <summary>
    /// Converts the mouse position into the target's coordinates and checks whether it falls within
    /// the target's descendant bounds. A null target, a null delegate or any exception gives false.
    /// </summary>
    private bool GetMouseTargetRowTelerik(Visual theTarget, GetPosition position)
    {
        try
        {
            if (theTarget == null || position == null) return false;

            Rect bounds = VisualTreeHelper.GetDescendantBounds(reference: theTarget);
            Point mousePos = position((IInputElement)theTarget);
            return bounds.Contains(point: mousePos);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Returns null when no container has been generated for that index, for example because the
    /// row is virtualized, or when the container is not a GridViewRow.
    /// </summary>
    private GridViewRow GetRowItemTelerik(int index)
    {
        return TelerikSearchGrid.ItemContainerGenerator.ContainerFromIndex(index: index) as GridViewRow;
    }
}
