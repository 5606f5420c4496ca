/*
 * Fills the folder view's grid in two ways: a paged list query on the current container location,
 * or a search on the result source that also builds refiner panels. QueryDataAsync builds a
 * LocationDataQuery from the view's fields, a selected favorite's saved query XML and the form
 * state's sort order, and returns the paged result. SearchDataAndUpdateGridAsync picks a search
 * view and fetches results through SearchDataAsync. It then refills the grid and refiner
 * collections, keeps the page and a next-page delegate, and can push the form state into history.
 * Both read and write the shared _formStateHandler.Current state, and both log exceptions and show
 * a popup instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.Sorting;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.RefinerOptions;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
	public partial class OpenFolder : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Returns null when view is null or when any step throws, so callers must handle a null
		/// result.
		/// </summary>
		private async Task<IPagedResult> QueryDataAsync(IView view)
		{
			try
			{
				if (view != null)
				{
					// The cast requires SharePoint location information; any other type throws
					// into the outer catch and yields null.
					SharePointLocationInformation locationInformation = (SharePointLocationInformation)_formStateHandler.Current.ContainerLocation.LocationInformation;
					string viewScope = view.ViewScope;
					// By default every field of the view is selected; a favorite's ViewFields can
					// replace this below.
					IEnumerable<SelectCriteria> selectCriteria = view.Fields.Select((IField f) => new SelectCriteria(f));
					IReadOnlyDictionary<string, IField> fields = await _formStateHandler.Current.ContainerLocation.GetLocationHandlerFields();
					if (_formStateHandler.Current.SelectedFavorite != null)
					{
						XElement xElement = _formStateHandler.Current.SelectedFavorite.Settings?.Element(Names.Query);
						if (xElement != null)
						{
							// A bad favorite query is only logged, and the query still runs with
							// whatever was already set, such as an overridden scope or filter.
							try
							{
								XElement filterElement = xElement?.Element(Names.Filter);
								viewScope = xElement?.Element(Names.ViewScope)?.Value ?? viewScope;
								// Each time a favorite is applied, GridFilter is overwritten with
								// its saved filter combined with the current search value.
								_formStateHandler.Current.GridFilter = CytefenQueryBuilder.CreateBaseFilterCriteria(filterElement, fields, _formStateHandler.Current.SearchValue);
								// The favorite's saved order is used only when no OrderByList
								// exists yet, so an order already in the state wins.
								if (_formStateHandler.Current.OrderByList == null)
								{
									XElement orderByElement = xElement?.Element(Names.OrderBy);
									if (orderByElement != null)
									{
										_formStateHandler.Current.OrderByList = CytefenQueryBuilder.CreateOrderByCriteria(orderByElement, fields);
									}
								}
								XElement viewFieldsElement = xElement?.Element(Names.ViewFields);
								if (viewFieldsElement != null)
								{
									IEnumerable<SelectCriteria> viewFieldsCriteria = CytefenQueryBuilder.CreateViewFieldsCriteria(viewFieldsElement, fields);
									IEnumerable<SelectCriteria> enumerable = viewFieldsCriteria;
									// If the builder returns null, the view's own fields stay
									// selected.
									if (viewFieldsCriteria == null)
									{
										enumerable = selectCriteria;
									}
									selectCriteria = enumerable;
								}
							}
							catch (Exception exception)
							{
								Logger.LogError(exception, "Something went wrong while building query in {file}", Logger.GetCallingMemberDetailsWithFilePath());
							}
						}
					}
					// Takes the first default sort name for this location type that exists in
					// fields and is sortable. For example, if the first candidate is missing and
					// the second is sortable, the second is used; if none match, the result is
					// null.
					string sortFieldInternalName = (from name in GetDefaultSortFieldInternalNames(locationInformation.LocationType)
						where !string.IsNullOrWhiteSpace(name) && fields.TryGetValue(name, out var value) && value.Sortable
						select name).FirstOrDefault();
					// The indexer cannot miss here because the name was already found through
					// TryGetValue.
					IField iField = string.IsNullOrWhiteSpace(sortFieldInternalName) ? null : fields[sortFieldInternalName];
					IEnumerable<OrderByCriteria> orderByCriteria;
					// An OrderByList with at least one field wins; otherwise the default sort
					// field is used, or OrderBy is null when no sortable default exists.
					if (_formStateHandler.Current.OrderByList == null || _formStateHandler.Current.OrderByList.FieldOrders.Count <= 0)
					{
						OrderByCriteria[] source;
						if (iField == null)
						{
							source = null;
						}
						else
						{
							OrderByCriteria[] array = new OrderByCriteria[1]
							{
								new OrderByCriteria(iField)
							};
							source = array;
						}
						orderByCriteria = source;
					}
					else
					{
						orderByCriteria = _formStateHandler.Current.OrderByList.FieldOrders.Select((OrderCriteria itm) => new OrderByCriteria(itm.Field, itm.Order));
					}
					// RowLimit has a floor of 50: a view limit of 30 becomes 50, while 100 stays
					// 100.
					LocationDataQuery locationDataQuery = new LocationDataQuery(_formStateHandler.Current.GridFilter, null, null)
					{
						Select = selectCriteria.ToArray(),
						OrderBy = orderByCriteria,
						Options = new QueryOptions
						{
							RowLimit = ((view.RowLimit >= 50) ? view.RowLimit : 50),
							ViewScope = viewScope
						}
					};
					// Free text is sent only when no filter is set; in the favorite path the
					// search value has already gone into the filter.
					if (_formStateHandler.Current.GridFilter == null)
					{
						locationDataQuery.FreeTextFilter = _formStateHandler.Current.SearchValue;
					}
					// Scope is null when the location does not implement IScope.
					IScope scope = _formStateHandler.Current.ContainerLocation as IScope;
					return await _formStateHandler.Current.ContainerLocation.QueryPaged(locationDataQuery, scope);
				}
			}
			catch (Exception exception2)
			{
				Logger.LogError(exception2, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
				// The popup is shown through the Dispatcher so that it runs on the UI thread.
				Dispatcher.Invoke(delegate
				{
					ModalPopUpHelper.ShowMessage("Something went wrong", global::Cytefen.Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
				});
			}
			return null;
		}

		private async Task SearchDataAndUpdateGridAsync(bool fromBackButton = false, bool pushToHistory = true)
		{
			try
			{
				try
				{
					ShowLocalProgressBar();
					// A container-scoped source without a container returns at once; the finally
					// block still hides the progress bar.
					if (_formStateHandler.Current.ResultSource.ContainerScope && _formStateHandler.Current.ContainerLocation == null)
					{
						return;
					}
					// Sources that are not container-scoped clear the location, so GetSearchViews
					// is called with a null scope.
					if (!_formStateHandler.Current.ResultSource.ContainerScope)
					{
						_formStateHandler.Current.ContainerLocation = null;
					}
					Stopwatch watch = Stopwatch.StartNew();
					IReadOnlyList<IView> views = await _formStateHandler.Current.ResultSource.DataSource.GetSearchViews(_formStateHandler.Current.ContainerLocation as IScope);
					IView view = views.FirstOrDefault((IView v) => v.IsDefaultView);
					// A named view replaces the default one; if no view has that id, view becomes
					// null even when a default exists.
					if (!string.IsNullOrWhiteSpace(_formStateHandler.Current.ResultSource.View))
					{
						view = views.FirstOrDefault((IView v) => v.Id == _formStateHandler.Current.ResultSource.View);
					}
					IPagedSearchResult searchResult = await SearchDataAsync(view);
					watch.Stop();
					_renderWatch = Stopwatch.StartNew();
					// A missing view only shows a message; the search still goes on with a null
					// view.
					if (view == null)
					{
						Dispatcher.Invoke(() => ShowSearchViewNotFound());
					}
					Dispatcher.Invoke(() => ClearSearchGrid());
					DynamicListSource listSource = new DynamicListSource(view);
					// The no-results message is shown, and then the grid is shown anyway.
					if (searchResult == null || searchResult.Items == null)
					{
						Dispatcher.Invoke(() => ShowNoSearchResults());
					}
					Dispatcher.Invoke(() => ShowSearchGrid());
					if (searchResult != null && searchResult.Items != null)
					{
						await listSource.AddItemsAsync(searchResult.Items);
					}
					SearchRecords = new ObservableCollection<DataGridRowRecord>();
					await SetGridDataAsync(listSource);
					if (searchResult != null)
					{
						// Refiners are rebuilt only when some are returned; otherwise the earlier
						// RefinerDataCollection stays as it is.
						if (searchResult.Refiners.Count > 0)
						{
							RefinerDataCollection = new ObservableCollection<RefinerDataViewModel>();
							foreach (IRefinerEntry refiner in searchResult.Refiners)
							{
								RefinerDataViewModel refinerDataViewModel = new RefinerDataViewModel();
								List<IRefinerData> list = new List<IRefinerData>();
								refinerDataViewModel.Title = refiner.Title;
								if (refiner.Name == "contentclass")
								{
									refinerDataViewModel.Title = global::Cytefen.Connect.Resources.Resources.CytefenResource.DocumentType;
								}
								refinerDataViewModel.ShowMore = true;
								foreach (IRefinerValue value in refiner.Values)
								{
									string count = Convert.ToString(value.Count);
									string title = Convert.ToString(value.Title);
									string type = title + " (" + count + ")";
									// FilesAndFolders entries show no count: "Docs" instead of
									// "Docs (12)".
									if (refiner.Name == "FilesAndFolders")
									{
										type = title;
									}
									bool isChecked = false;
									// Values with an empty title get no entry at all.
									if (title != string.Empty)
									{
										// An entry is checked when any value already selected
										// under the same refiner name has the same title.
										if (_formStateHandler.Current.RefinerSelection?.Items.Count > 0)
										{
											IEnumerable<KeyValuePair<string, List<IRefinerValue>>> enumerable = _formStateHandler.Current.RefinerSelection?.Items.Where((KeyValuePair<string, List<IRefinerValue>> x) => x.Key == refiner.Name);
											foreach (KeyValuePair<string, List<IRefinerValue>> item in enumerable)
											{
												foreach (IRefinerValue selectedValue in item.Value)
												{
													if (title == selectedValue.Title)
													{
														isChecked = true;
													}
												}
											}
										}
										list.Add(new RefinerData
										{
											Type = title,
											TypeWithCount = type,
											Refiners = searchResult.Refiners,
											IsChecked = isChecked,
											RefinerName = refiner.Name
										});
									}
								}
								List<IRefinerData> visibleRefinerData;
								// With _showHideDefaultCount 5 and 8 entries, 5 are visible and
								// all 8 go to RefinerDataAll; ShowMore is true and ShowLess is
								// false.
								if (list.Count > _showHideDefaultCount)
								{
									List<IRefinerData> list2 = list.Take(_showHideDefaultCount).ToList();
									visibleRefinerData = list2;
								}
								else
								{
									visibleRefinerData = list;
								}
								ObservableCollection<IRefinerData> refinerData = new ObservableCollection<IRefinerData>(visibleRefinerData);
								refinerDataViewModel.RefinerData = refinerData;
								refinerDataViewModel.RefinerDataAll = new ObservableCollection<IRefinerData>(list);
								refinerDataViewModel.ShowMore = list.Count > _showHideDefaultCount;
								refinerDataViewModel.RefinerShowMore = list.Count > _showHideDefaultCount;
								refinerDataViewModel.RefinerShowLess = list.Count <= _showHideDefaultCount;
								RefinerDataCollection.Add(refinerDataViewModel);
							}
							HideLocationShowRefiner();
						}
						_currentSearchPage = searchResult;
						// The delegate captures this view and stopwatch for loading later pages.
						_getNextPageFunction = () => LoadNextSearchPageAsync(view, watch);
					}
					// Before PushCurrent records the state, GridFilter is cleared, the query state
					// becomes Search and RefinerSelection is replaced by its Clone().
					if (pushToHistory)
					{
						_formStateHandler.Current.GridFilter = null;
						_formStateHandler.Current.QueryState = QueryState.Search;
						_formStateHandler.Current.RefinerSelection = _formStateHandler.Current.RefinerSelection?.Clone();
						_formStateHandler.PushCurrent();
					}
					// The back button is shown only when history has more than one entry.
					btnSearchExplorerBack.Visibility = ((_formStateHandler.History.Count > 1) ? Visibility.Visible : Visibility.Collapsed);
					if (_formStateHandler.Current.SearchValue != null)
					{
						// The search box is updated only when a search value exists;
						// fromBackButton is passed on.
						Dispatcher.Invoke(() => UpdateSearchBox(fromBackButton));
					}
				}
				catch (Exception exception)
				{
					Logger.LogError(exception, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
					Dispatcher.Invoke(delegate
					{
						ModalPopUpHelper.ShowMessage("Something went wrong", global::Cytefen.Connect.Resources.Resources.CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
					});
				}
			}
			finally
			{
				// Runs on every path, including the early return and the catch.
				HideLocalProgressBar();
			}
		}
	}
}
