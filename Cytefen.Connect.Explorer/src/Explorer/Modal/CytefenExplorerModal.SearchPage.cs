/*
 * Runs a search for the current form state and loads the results grid and refiner panel, and
 * resolves locations for items of a link-list favorite. LoadNextSearchPageAsync reads the current
 * state from _formStateHandler and picks a view from the result source's data source. It runs
 * SearchDataAsync, builds refiner view models with already-selected values checked, and stores a
 * next-page delegate before pushing the state to history. The two link-list helpers read a
 * LocationInformationBuilder element from the selected favorite's settings and build a location
 * XElement from the item. One returns its LocationUrl and the other the container's location
 * information, falling back to empty or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.DataSource.LocationResolvers;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Outlook.VSTOAddIn;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.RefinerOptions;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint;
using Cytefen.ServiceModel.Emails;
using Cytefen.Xml.Tools;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Exception = System.Exception;
using Location = Cytefen.LocationData.Abstraction.Location;
using Point = System.Windows.Point;
using TreeView = System.Windows.Controls.TreeView;
using Binding = System.Windows.Data.Binding;
using Resources = Cytefen.Connect.Resources.Resources;

namespace Cytefen.Connect.Explorer.Modal
{
    /// <summary>
    /// Interaction logic for CytefenExplorerModal.xaml
    /// </summary>
    public partial class CytefenExplorerModal
    {
        /// <summary>
        /// Loads search results for the current state; fromBackButton is passed on to the paging
        /// closure, and pushToHistory false leaves history untouched.
        /// </summary>
        private async Task LoadNextSearchPageAsync(bool fromBackButton = false, bool pushToHistory = true)
        {
            try
            {
                // The loader shown here is hidden in finally on every exit, including the early
                // return below.
                ShowLocalLoader();
                // A container-scoped source needs a container location, so without one no search
                // runs.
                if (this._formStateHandler.Current.ResultSource.ContainerScope && this._formStateHandler.Current.ContainerLocation == null)
                {
                    return;
                }

                // For sources that are not container-scoped, any stale container is cleared so
                // GetSearchViews receives a null scope.
                if (!this._formStateHandler.Current.ResultSource.ContainerScope)
                {
                    this._formStateHandler.Current.ContainerLocation = null;
                }

                // watch1 is stopped after the search and not read here; _renderWatch then times
                // the rendering that follows.
                Stopwatch watch1 = Stopwatch.StartNew();
                IReadOnlyList<IView> views = await this._formStateHandler.Current.ResultSource.DataSource
                    .GetSearchViews(this._formStateHandler.Current.ContainerLocation as IScope);

                // The default view is taken first, but a configured View id overrides it; if no
                // view has that id, view becomes null even when a default exists.
                IView? view = views.FirstOrDefault(v => v.IsDefaultView);
                if (!string.IsNullOrWhiteSpace(this._formStateHandler.Current.ResultSource.View))
                {
                    view = views.FirstOrDefault(v =>
                        v.Id.Equals(this._formStateHandler.Current.ResultSource.View));
                }

                IPagedSearchResult searchResult = await this.SearchDataAsync(view);
                watch1.Stop();
                this._renderWatch = Stopwatch.StartNew();
                if (view == null)
                {
                    this.Dispatcher?.Invoke(() => this.btnViewDropdown.Visibility = Visibility.Hidden);
                }

                // view?.Title yields a null text when no view was found.
                this.Dispatcher?.Invoke(() => this.btnViewDropdown.Content = new TextBlock { Text = view?.Title });
                this.TelerikSearchGrid.IsFilteringAllowed = false;
                // The source is built from the chosen view and filled with the result items, then
                // handed to SetGridDataAsync; SearchRecords is reset just before so the grid
                // starts from a new collection.
                var dynamicListSource = new DynamicListSource(view, null);
                if (searchResult.Items == null)
                {
                    this.Dispatcher?.Invoke(() => this.RefinerPanel.Visibility = Visibility.Collapsed);
                }

                this.Dispatcher?.Invoke(() => this.RefinerPanel.Visibility = Visibility.Visible);
                await dynamicListSource.AddItemsAsync(searchResult.Items);
                this.SearchRecords = new ObservableCollection<DataGridRowRecord>();
                await this.SetGridDataAsync(dynamicListSource);
                // The refiner collection is rebuilt only when refiners came back; otherwise
                // RefinerDataCollection keeps its previous contents.
                if (searchResult.Refiners.Count > 0)
                {
                    this.RefinerDataCollection = new ObservableCollection<RefinerDataViewModel>();
                    foreach (IRefinerEntry refiner in searchResult.Refiners)
                    {
                        var refinerModel = new RefinerDataViewModel();
                        var typesList = new List<IRefinerData>();
                        refinerModel.Title = refiner.Title;
                        // The contentclass refiner is shown under the localized document-type
                        // title instead of its own.
                        if (refiner.Name == "contentclass")
                        {
                            refinerModel.Title = Cytefen.Connect.Resources.Resources.CytefenResource.DocumentType;
                        }

                        refinerModel.ShowMore = true;
                        foreach (IRefinerValue x in refiner.Values)
                        {
                            string count = Convert.ToString(x.Count);
                            string title = Convert.ToString(x.Title);
                            // For example, title "Word" with count 12 gives "Word (12)"; values of
                            // the FilesAndFolders refiner show the bare title.
                            string typeName = $"{title} ({count})";
                            if (refiner.Name == "FilesAndFolders")
                            {
                                typeName = title;
                            }

                            bool isCheck = false;
                            // Values with an empty title are skipped entirely, so they never count
                            // toward the show-more threshold.
                            if (title != string.Empty)
                            {
                                // A value is checked when the saved selection has an entry for the
                                // same refiner name holding a value with an equal Title; matching
                                // is by title text only.
                                if (this._formStateHandler.Current.RefinerSelection?.Items.Count > 0)
                                {
                                    IEnumerable<KeyValuePair<string, List<IRefinerValue>>>? matched = this._formStateHandler.Current.RefinerSelection?.Items
                                        .Where(x => x.Key == refiner.Name);
                                    foreach (var item in matched)
                                    {
                                        foreach (var valueItem in item.Value)
                                        {
                                            if (title == valueItem.Title)
                                            {
                                                isCheck = true;
                                            }
                                        }
                                    }
                                }

                                typesList.Add(new RefinerData()
                                {
                                    Type = title,
                                    TypeWithCount = typeName,
                                    Refiners = searchResult.Refiners,
                                    IsChecked = isCheck,
                                    RefinerName = refiner.Name,
                                });
                            }
                        }

                        List<IRefinerData> refinerData;
                        // If the threshold were 5 and there were 8 values, RefinerData would hold
                        // the first 5 and RefinerDataAll all 8, with ShowMore and RefinerShowMore
                        // true and RefinerShowLess false; with 5 or fewer, all are shown and
                        // RefinerShowLess is true.
                        if (typesList.Count > CytefenExplorerModal._showHideDefaultCount)
                        {
                            refinerData = typesList.Take(CytefenExplorerModal._showHideDefaultCount).ToList();
                        }
                        else
                        {
                            refinerData = typesList;
                        }

                        var refinerDataList =
                            new ObservableCollection<IRefinerData>(refinerData);
                        refinerModel.RefinerData = refinerDataList;
                        refinerModel.RefinerDataAll = new ObservableCollection<IRefinerData>(typesList);
                        refinerModel.ShowMore = (typesList.Count > CytefenExplorerModal._showHideDefaultCount);
                        refinerModel.RefinerShowMore = (typesList.Count > CytefenExplorerModal._showHideDefaultCount);
                        refinerModel.RefinerShowLess = !(typesList.Count > CytefenExplorerModal._showHideDefaultCount);
                        this.RefinerDataCollection.Add(refinerModel);
                    }

                    this.HideLocationShowRefiner();
                }

                // _currentSearchPage and _getNextPageFunction form the paging state; the closure
                // captures this view and fromBackButton so later pages are loaded in the same
                // view.
                this._currentSearchPage = searchResult;
                // Paging asks for the next page of this search, in this view (NextPageClosure).
                this._getNextPageFunction = new NextPageClosure { view = view, searchView = new SearchViewClosure { ui = this, fromBackButton = fromBackButton } }.LoadNextPageAsync;

                // Before PushCurrent, the grid filter is cleared, the state is marked as a search,
                // and RefinerSelection is replaced by a Clone() of itself.
                if (pushToHistory)
                {
                    this._formStateHandler.Current.GridFilter = null;
                    this._formStateHandler.Current.QueryState = QueryState.Search;
                    this._formStateHandler.Current.RefinerSelection = this._formStateHandler.Current.RefinerSelection?.Clone();
                    this._formStateHandler.PushCurrent();
                }
                // The back button appears only when history holds more than one state.
                btnSearchExplorerBack.Visibility = this._formStateHandler.History.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

                // The total count text is updated only when the state has a SearchValue.
                if (this._formStateHandler.Current.SearchValue != null)
                {
                    this.Dispatcher.Invoke(() => this.DataReloadCounterTextBlock.Text = this._currentSearchPage.TotalAmount.ToString(CultureInfo.CurrentCulture));
                }
            }
            catch (Exception e)
            {
                // Only the message is logged and the exception is swallowed, so callers see a
                // completed task.
                _loggerOld.LogError(e.Message);
            }
            finally
            {
                this.HideLocalLoader();
            }
        }

        /// <summary>
        /// Resolves the location URL of a link list item.
        /// </summary>
        /// <param name="fieldValueItem">The field value item.</param>
        /// <returns>The location URL, or an empty string.</returns>
        private async Task<string> GetLinkListLocationUrlAsync(IFieldValuesItem fieldValueItem)
        {
            // Only favorites whose Type equals "Linklist" exactly (ordinal, case-sensitive) are
            // handled; a null favorite or type also yields an empty string.
            if (this._formStateHandler.Current.SelectedFavorite?.Type?.Equals("Linklist") != true)
            {
                return string.Empty;
            }

            try
            {
                // The builder configuration lives in the favorite's settings XML; without that
                // element no location can be built.
                XElement builderSettings = this._formStateHandler.Current.SelectedFavorite.Settings.Element(CytefenExplorerModal.Names.LocationInformationBuilder);
                if (builderSettings == null)
                {
                    return string.Empty;
                }

                XElement location = await LocationBuilderFactory.CreatBuilder(builderSettings).BuildAsync(fieldValueItem, this.DataSourceProvider);
                // The built XElement is expected to contain LocationUrl; if it does not, the
                // exception is caught below and an empty string is returned.
                return location.Element("LocationUrl").Value;
            }
            catch (Exception ex)
            {
                _loggerOld.LogError(ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the location information of the container of a link list item.
        /// </summary>
        /// <param name="fieldValueItem">The field value item.</param>
        /// <returns>The location information, or null.</returns>
        private async Task<ILocationInformation?> GetLinkListLocationInformationAsync(IFieldValuesItem fieldValueItem)
        {
            if (this._formStateHandler.Current.SelectedFavorite?.Type?.Equals("Linklist") != true)
            {
                return null;
            }

            try
            {
                // The item is stored before any further check, so _selectedLinkListItem is set
                // even when null is returned for missing builder settings or a failure.
                this._selectedLinkListItem = fieldValueItem;
                XElement builderSettings = this._formStateHandler.Current.SelectedFavorite.Settings.Element(CytefenExplorerModal.Names.LocationInformationBuilder);
                if (builderSettings == null)
                {
                    return null;
                }

                XElement locationSchema = await LocationBuilderFactory.CreatBuilder(builderSettings).BuildAsync(fieldValueItem, this.DataSourceProvider);
                // The data source is chosen by the built schema and its serializer turns the
                // schema into location information; that is then resolved to its container, whose
                // location information is returned instead of the item's own.
                ILocationInformation locationInformation = this.DataSourceProvider.GetDataSourceByLocationSchema(locationSchema)
                    .LocationInformationSerializer.DeSerialize(locationSchema);
                IContainerLocation container = await this.GetContainerByLocationInformationAsync(locationInformation);
                return container.LocationInformation;
            }
            catch (Exception ex)
            {
                // The full exception is logged and null is returned, so callers must handle a
                // missing location.
                _loggerOld.LogError(ex.ToString());
                return null;
            }
        }
    }
}
