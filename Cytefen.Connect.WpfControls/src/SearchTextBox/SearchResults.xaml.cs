/*
 * Shows a list of search results in a user control and exposes its labels, menu visibilities and
 * sort flags as dependency properties that bindings inside the control read, since the constructor
 * makes the control itself the data context of its root element. Clicks, drops, mouse presses and
 * context-menu openings from inner elements are re-raised unchanged as public events, so a host
 * handles them without reaching into the template. A caller passes the full result list to
 * FilterSearchResultView, which refills the collection held by SearchFrameItems and points the
 * SearchResultItems1 list at it. The sort methods then reorder or refresh that same collection.
 * The drag handlers share the saved border look in two fields, so one drag's enter and leave must
 * pair up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.SearchTextBox
{
    /// <summary>
    /// Interaction logic for SearchResults.xaml.
    /// </summary>
    public partial class SearchResults : UserControl
    {
        /// <summary>
        /// Border background saved by the last DragEnter so it can be restored later. It stays null
        /// until the first drag enters any border, which is why RemoveDropFillerFromBorder falls
        /// back to a transparent brush. It is shared by every border, so the most recent DragEnter
        /// decides what gets restored.
        /// </summary>
        private Brush _previousFill = null;
        /// <summary>
        /// Border thickness saved by DragEnter, starting at zero on every side.
        /// </summary>
        private Thickness _previousThickness = new Thickness(0);
        /// <summary>
        /// Dotted brush copied from a named element in the markup, so the dashed style is defined
        /// there rather than built in code.
        /// </summary>
        private readonly Brush _dottedBorderBrush;
        /// <summary>
        /// Results last handed to SearchResultItems1 as its items source. FilterSearchResultView
        /// replaces it on each call.
        /// </summary>
        private IEnumerable<ISearchResult> _searchResults = new List<ISearchResult>();
        public SearchResults()
        {
            // Must run first: DottedBorderBrushDummy and Root are named elements created by
            // InitializeComponent, and they are null before it runs.
            this.InitializeComponent();
            _dottedBorderBrush = DottedBorderBrushDummy.BorderBrush;
            // Bindings inside Root resolve against this control, so the dependency properties
            // below are the values the markup shows.
            Root.DataContext = this;
        }

        /// <summary>
        /// Gets or sets if items sorted by user
        /// </summary>
        public bool ItemsSortedByUser
        {
            get
            {
                return (bool) GetValue(ItemsSortedByUserProperty);
            }

            set
            {
                SetValue(ItemsSortedByUserProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false. This class never reads it, so its meaning comes from bindings and
        /// callers.
        /// </summary>
        public static readonly DependencyProperty ItemsSortedByUserProperty =
            DependencyProperty.Register("ItemsSortedByUser", typeof(bool), typeof(SearchResults), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the filter value to filter search result
        /// </summary>
        public string FilterOfSearchResult
        {
            get
            {
                return (string)GetValue(FilterOfSearchResultProperty);
            }

            set
            {
                SetValue(FilterOfSearchResultProperty, value);
            }
        }

        /// <summary>
        /// Defaults to null. FilterSearchResultView takes its filter as a parameter and does not
        /// read this property.
        /// </summary>
        public static readonly DependencyProperty FilterOfSearchResultProperty =
            DependencyProperty.Register("FilterOfSearchResult", typeof(string), typeof(SearchResults), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets if items are sorted descending
        /// </summary>
        public bool ItemsSortedDescending
        {
            get
            {
                return (bool)GetValue(ItemsSortedDescendingProperty);
            }

            set
            {
                SetValue(ItemsSortedDescendingProperty, value);
            }
        }

        public static readonly DependencyProperty ItemsSortedDescendingProperty =
            DependencyProperty.Register("ItemsSortedDescending", typeof(bool), typeof(SearchResults), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets if items are sorted descending rank
        /// </summary>
        public bool ItemsSortedDescendingRank
        {
            get
            {
                return (bool)GetValue(ItemsSortedDescendingRankProperty);
            }

            set
            {
                SetValue(ItemsSortedDescendingRankProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false. SortSearchResultViewByRank does not read it, so any rank direction
        /// must come from bindings or from the list's own view.
        /// </summary>
        public static readonly DependencyProperty ItemsSortedDescendingRankProperty =
            DependencyProperty.Register("ItemsSortedDescendingRank", typeof(bool), typeof(SearchResults), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets SearchResultItems
        /// </summary>
        public ISearchResultCollection SearchResultItems
        {
            get
            {
                return (ISearchResultCollection)GetValue(SearchResultItemsProperty);
            }

            set
            {
                SetValue(SearchResultItemsProperty, value);
            }
        }

        /// <summary>
        /// Defaults to null. The filtering and sorting code works on SearchFrameItems instead.
        /// </summary>
        public static readonly DependencyProperty SearchResultItemsProperty =
            DependencyProperty.Register("SearchResultItems", typeof(ISearchResultCollection), typeof(SearchResults), new PropertyMetadata(null));


        /// <summary>
        /// Gets or sets SearchFrameItems
        /// </summary>
        public ISearchFrame SearchFrameItems
        {
            get
            {
                return (ISearchFrame)GetValue(SearchFrameItemsProperty);
            }

            set
            {
                SetValue(SearchFrameItemsProperty, value);
            }
        }

        /// <summary>
        /// Holds the collection that filtering and sorting rewrite. FilterSearchResultView
        /// dereferences it without a null check, so it must be set before that method is called.
        /// The sort methods skip their work when it is null.
        /// </summary>
        public static readonly DependencyProperty SearchFrameItemsProperty =
            DependencyProperty.Register("SearchFrameItems", typeof(ISearchFrame), typeof(SearchResults), new PropertyMetadata(null));


        /// <summary>
        /// Gets or sets PinnedOrUnpinnedMenu
        /// </summary>
        public string PinnedOrUnpinnedMenu
        {
            get
            {
                return (string)GetValue(PinnedOrUnpinnedMenuProperty);
            }

            set
            {
                SetValue(PinnedOrUnpinnedMenuProperty, value);
            }
        }

        public static readonly DependencyProperty PinnedOrUnpinnedMenuProperty =
            DependencyProperty.Register("PinnedOrUnpinnedMenu", typeof(string), typeof(SearchResults), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets OpenOrOpenInBrowserMenu
        /// </summary>
        public string OpenOrOpenInBrowserMenu
        {
            get
            {
                return (string)GetValue(OpenOrOpenInBrowserMenuProperty);
            }

            set
            {
                SetValue(OpenOrOpenInBrowserMenuProperty, value);
            }
        }

        public static readonly DependencyProperty OpenOrOpenInBrowserMenuProperty =
            DependencyProperty.Register("OpenOrOpenInBrowserMenu", typeof(string), typeof(SearchResults), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets LocationLink
        /// </summary>
        public string LocationLink
        {
            get
            {
                return (string)GetValue(LocationLinkProperty);
            }

            set
            {
                SetValue(LocationLinkProperty, value);
            }
        }

        public static readonly DependencyProperty LocationLinkProperty =
            DependencyProperty.Register("LocationLink", typeof(string), typeof(SearchResults), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets CopyMenuVisibility
        /// </summary>
        public Visibility CopyMenuVisibility
        {
            get
            {
                return (Visibility)GetValue(CopyMenuVisibilityProperty);
            }

            set
            {
                SetValue(CopyMenuVisibilityProperty, value);
            }
        }

        /// <summary>
        /// The menu visibility properties default to Visible, so every menu entry shows until a
        /// host collapses it.
        /// </summary>
        public static readonly DependencyProperty CopyMenuVisibilityProperty =
            DependencyProperty.Register("CopyMenuVisibility", typeof(Visibility), typeof(SearchResults), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets OpenFolderLink
        /// </summary>
        public string OpenFolderLink
        {
            get
            {
                return (string)GetValue(OpenFolderLinkProperty);
            }

            set
            {
                SetValue(OpenFolderLinkProperty, value);
            }
        }

        public static readonly DependencyProperty OpenFolderLinkProperty =
            DependencyProperty.Register("OpenFolderLink", typeof(string), typeof(SearchResults), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets NavigateToSiteMenuVisibility
        /// </summary>
        public Visibility NavigateToSiteMenuVisibility
        {
            get
            {
                return (Visibility)GetValue(NavigateToSiteMenuVisibilityProperty);
            }

            set
            {
                SetValue(NavigateToSiteMenuVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty NavigateToSiteMenuVisibilityProperty =
            DependencyProperty.Register("NavigateToSiteMenuVisibility", typeof(Visibility), typeof(SearchResults), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets RenameMenuVisibility
        /// </summary>
        public Visibility RenameMenuVisibility
        {
            get
            {
                return (Visibility)GetValue(RenameMenuVisibilityProperty);
            }

            set
            {
                SetValue(RenameMenuVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty RenameMenuVisibilityProperty =
            DependencyProperty.Register("RenameMenuVisibility", typeof(Visibility), typeof(SearchResults), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets DeleteMenuVisibility
        /// </summary>
        public Visibility DeleteMenuVisibility
        {
            get
            {
                return (Visibility)GetValue(DeleteMenuVisibilityProperty);
            }

            set
            {
                SetValue(DeleteMenuVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty DeleteMenuVisibilityProperty =
            DependencyProperty.Register("DeleteMenuVisibility", typeof(Visibility), typeof(SearchResults), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets PinnedOrUnpinnedMenuVisibility
        /// </summary>
        public Visibility PinnedOrUnpinnedMenuVisibility
        {
            get
            {
                return (Visibility)GetValue(PinnedOrUnpinnedMenuVisibilityProperty);
            }

            set
            {
                SetValue(PinnedOrUnpinnedMenuVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty PinnedOrUnpinnedMenuVisibilityProperty =
            DependencyProperty.Register("PinnedOrUnpinnedMenuVisibility", typeof(Visibility), typeof(SearchResults), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets SearchResultItemsVisibility
        /// </summary>
        public Visibility SearchResultItemsVisibility
        {
            get
            {
                return (Visibility)GetValue(SearchResultItemsVisibilityProperty);
            }

            set
            {
                SetValue(SearchResultItemsVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Visible, the same as NoResultsVisibility. Both panels show until
        /// FilterSearchResultView sets one of them to Collapsed.
        /// </summary>
        public static readonly DependencyProperty SearchResultItemsVisibilityProperty =
            DependencyProperty.Register("SearchResultItemsVisibility", typeof(Visibility), typeof(SearchResults), new PropertyMetadata(Visibility.Visible));


        /// <summary>
        /// Gets or sets NoResultsVisibility
        /// </summary>
        public Visibility NoResultsVisibility
        {
            get
            {
                return (Visibility)GetValue(NoResultsVisibilityProperty);
            }

            set
            {
                SetValue(NoResultsVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty NoResultsVisibilityProperty =
            DependencyProperty.Register("NoResultsVisibility", typeof(Visibility), typeof(SearchResults), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Events OpenMenuClick
        /// </summary>
        public event RoutedEventHandler OpenMenuClick;

        /// <summary>
        /// Events OpenFolderClick
        /// </summary>
        public event RoutedEventHandler OpenFolderClick;

        /// <summary>
        /// Events CopyShortCutMenuClick
        /// </summary>
        public event RoutedEventHandler CopyShortCutMenuClick;

        /// <summary>
        /// Events FolderOpenInBrowserClick
        /// </summary>
        public event RoutedEventHandler FolderOpenInBrowserClick;

        /// <summary>
        /// Events FolderPinnedClick
        /// </summary>
        public event RoutedEventHandler FolderPinnedClick;

        /// <summary>
        /// Events DeleteClick
        /// </summary>
        public event RoutedEventHandler DeleteClick;
        /// <summary>
        /// Events RenameClick
        /// </summary>
        public event RoutedEventHandler RenameClick;
        /// <summary>
        /// Events FileCopyClick
        /// </summary>
        public event RoutedEventHandler FileCopyClick;
        /// <summary>
        /// Each forwarder passes the inner element as sender and the original event args, so
        /// subscribers see the clicked menu element, not this control. With no subscribers, the
        /// null-conditional invoke does nothing.
        /// </summary>
        private void SearchResultMenu_OpenFolderClick(object sender, RoutedEventArgs e)
        {
            this.OpenFolderClick?.Invoke(sender, e);
        }

        private void SearchResultMenu_CopyShortCutMenuClick(object sender, RoutedEventArgs e)
        {
            this.CopyShortCutMenuClick?.Invoke(sender, e);
        }

        private void SearchResultMenu_DeleteClick(object sender, RoutedEventArgs e)
        {
            this.DeleteClick?.Invoke(sender, e);
        }
        private void SearchResultMenu_FileCopyClick(object sender, RoutedEventArgs e)
        {
            this.FileCopyClick?.Invoke(sender, e);
        }

        private void SearchResultMenu_RenameClick(object sender, RoutedEventArgs e)
        {
            this.RenameClick?.Invoke(sender, e);
        }

        private void SearchResultMenu_OpenMenuClick(object sender, RoutedEventArgs e)
        {
            this.OpenMenuClick?.Invoke(sender, e);
        }

        private void SearchResultMenu_FolderOpenInBrowserClick(object sender, RoutedEventArgs e)
        {
            this.FolderOpenInBrowserClick?.Invoke(sender, e);
        }

        private void SearchResultMenu_FolderPinnedClick(object sender, RoutedEventArgs e)
        {
            this.FolderPinnedClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Events BorderDrop
        /// </summary>
        public event DragEventHandler BorderDrop;
        /// <summary>
        /// Events OpenFolderNavigationButtonClick
        /// </summary>
        public event RoutedEventHandler OpenFolderNavigationButtonClick;
        /// <summary>
        /// Events SearchItemOnMouseDown
        /// </summary>
        public event RoutedEventHandler SearchItemOnMouseDown;
        /// <summary>
        /// Events UploadMailButton
        /// </summary>
        public event RoutedEventHandler UploadMailButton;
        /// <summary>
        /// Events SearchResultContextMenuOpening
        /// </summary>
        public event ContextMenuEventHandler SearchResultContextMenuOpening;
        /// <summary>
        /// Re-raises the drop as BorderDrop with the border as sender. Clearing the highlight is
        /// left to DragLeave or RemoveDropFillerFromBorder.
        /// </summary>
        private void BorderGridDrop_Drop(object sender, DragEventArgs e)
        {
            this.BorderDrop?.Invoke(sender, e);
        }

        /// <summary>
        /// Highlights a border while something is dragged over it. Senders that are not a Border
        /// are ignored.
        /// </summary>
        private void BorderGridDrop_DragEnter(object sender, DragEventArgs e)
        {
            if (sender is Border border)
            {
                // Saves the current look before changing it. DragLeave and
                // RemoveDropFillerFromBorder read these fields back.
                _previousFill = border.Background;
                _previousThickness = border.BorderThickness;
                // Light-blue fill built from RGB 230, 243, 255, with the dotted brush from the
                // markup as the border.
                border.Background = new SolidColorBrush(Color.FromRgb(230, 243, 255));
                border.BorderBrush = this._dottedBorderBrush;
                border.BorderThickness = _previousThickness;
                // The tooltip text is fixed and does not depend on what is being dragged.
                var toolTip = new ToolTip()
                {
                    Background = new SolidColorBrush(Colors.Black),
                    Foreground = new SolidColorBrush(Colors.White),
                    Content = "1 email",
                };
                border.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Restores the fill saved by DragEnter. The border brush becomes transparent rather than
        /// going back to its earlier brush, and the tooltip is removed.
        /// </summary>
        private void BorderGridDrop_DragLeave(object sender, DragEventArgs e)
        {
            if (sender is Border border)
            {
                border.Background = _previousFill;
                border.BorderBrush = new SolidColorBrush(Colors.Transparent);
                border.ToolTip = null;
            }
        }

        /// <summary>
        /// Removes drop filler from border of given sender.
        /// </summary>
        /// <remarks>
        /// Allows to remove drop target filler from border for cases when <see cref="SearchResults"/> does not receives DragLeave event.
        /// </remarks>
        /// <param name="sender">Restorable object.</param>
        public void RemoveDropFillerFromBorder (object sender)
        {
            if (sender is Border border)
            {
                // If no DragEnter has run yet, there is no saved fill, so transparent is used
                // instead of null.
                border.Background = _previousFill ?? new SolidColorBrush(Colors.Transparent);
                border.BorderBrush = new SolidColorBrush (Colors.Transparent);
                border.ToolTip = null;
            }
        }

        private void OpenFolderNavigationButton_Click(object sender, RoutedEventArgs e)
        {
            this.OpenFolderNavigationButtonClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Decides when a press on a result row raises SearchItemOnMouseDown, based on the row's
        /// location type.
        /// </summary>
        private void SearchItem_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a Border whose DataContext is an ISearchResult, meaning a row
            // created from the items source. Any other sender fails on the next line.
            var searchResult = (sender as Border).DataContext as ISearchResult;
            if (searchResult.LocationInformation.LocationType == Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationType.File)
            {
                // File rows need a double click. ClickCount is 1 on the first press and 2 on the
                // second, so only the second press raises the event.
                if (e.ClickCount >= 2)
                {
                    this.SearchItemOnMouseDown?.Invoke(sender, e);
                }
            }
            else
            {
                // Non-file rows raise on every press, so a double click on them raises the event
                // twice, with ClickCount 1 and then 2.
                this.SearchItemOnMouseDown?.Invoke(sender, e);
            }
        }
        /// <summary>
        /// FilterSearchResultView
        /// </summary>
        public void FilterSearchResultView(string filterValue, IList<ISearchResult> listSearchResults)
        {
            // Empties the shared collection first. The refill and the view update then run
            // together on the UI thread through Dispatcher.Invoke.
            this.SearchFrameItems.SearchResultCollection.Clear();
            // Invoke blocks until the delegate finishes, so the visibilities and items source are
            // final when the method returns.
            this.Dispatcher.Invoke(() =>
            {
                // Keys are matched exactly and are case-sensitive. Any unmatched value, including
                // null, keeps every result, just like "all". For example, with three results of
                // which one has IsFile set, "file" keeps one and "File" keeps all three.
                switch (filterValue)
                {
                    case "all":
                        foreach (var result in listSearchResults)
                        {
                            this.SearchFrameItems.SearchResultCollection?.Add(result);
                        }
                        break;
                    case "file":
                        foreach (var result in listSearchResults)
                        {
                            if (result.IsFile)
                            {
                                this.SearchFrameItems.SearchResultCollection?.Add(result);
                            }
                        }
                        break;
                    case "folder":
                        foreach (var result in listSearchResults)
                        {
                            if (result.IsFolder)
                            {
                                this.SearchFrameItems.SearchResultCollection?.Add(result);
                            }
                        }
                        break;
                    case "library":
                        foreach (var result in listSearchResults)
                        {
                            if (result.IsLibrary)
                            {
                                this.SearchFrameItems.SearchResultCollection?.Add(result);
                            }
                        }
                        break;
                    case "sites":
                        foreach (var result in listSearchResults)
                        {
                            if (result.IsSite)
                            {
                                this.SearchFrameItems.SearchResultCollection?.Add(result);
                            }
                        }
                        break;
                    default:
                        foreach (var result in listSearchResults)
                        {
                            this.SearchFrameItems.SearchResultCollection?.Add(result);
                        }
                        break;
                }

                // The list shown becomes the collection's ListOfSearchResult, not the caller's
                // listSearchResults, so later sorts of that collection show up in the list.
                _searchResults = new List<ISearchResult>();
                _searchResults = this.SearchFrameItems.SearchResultCollection.ListOfSearchResult;
                // Chooses between the results panel and the no-results panel. With one or more
                // matches the list is shown and the no-results panel is collapsed. With zero
                // matches the reverse happens.
                if (this.SearchFrameItems.SearchResultCollection.ListOfSearchResult.Count>=1)
                {
                    SearchResultItemsVisibility = Visibility.Visible;
                    NoResultsVisibility  = Visibility.Collapsed;
                    // Setting the source to null first forces the list to rebind. Assigning the
                    // same instance again would not change the property, so no new rows would be
                    // generated.
                    SearchResultItems1.ItemsSource = null;
                    SearchResultItems1.ItemsSource = _searchResults;
                }
                else
                {
                    // With no matches, the list is detached entirely rather than left bound to an
                    // empty sequence.
                    SearchResultItemsVisibility = Visibility.Collapsed;
                    NoResultsVisibility = Visibility.Visible;
                    SearchResultItems1.ItemsSource = null;
                }
            });
         
        }

        /// <summary>
        /// SortSearchResultViewByTitle
        /// </summary>
        public void SortSearchResultViewByTitle(bool sortValue)
        {
            // Does nothing when no frame or collection is set.
            if (this.SearchFrameItems?.SearchResultCollection != null)
            {
                // True sorts by title in ascending order and false in descending order, using
                // ordering methods of the collection.
                if (sortValue)
                {
                    // The ordered sequence is taken before the collection is cleared. The same
                    // items are then added back in that order on the UI thread.
                    var searchResults = this.SearchFrameItems.SearchResultCollection.OrderByTitle();
                    this.SearchFrameItems.SearchResultCollection.Clear();
                    this.Dispatcher.Invoke(() =>
                    {
                        foreach (var result in searchResults)
                        {
                            this.SearchFrameItems.SearchResultCollection.Add(result);
                        }
                    });
                }
                else
                {
                    var searchResults = this.SearchFrameItems.SearchResultCollection.OrderByDescendingTitle();
                    this.SearchFrameItems.SearchResultCollection.Clear();
                    this.Dispatcher.Invoke(() =>
                    {
                        foreach (var result in searchResults)
                        {
                            this.SearchFrameItems.SearchResultCollection.Add(result);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// SortSearchResultViewByRank
        /// </summary>
        public void SortSearchResultViewByRank()
        {
            // Does not reorder anything itself. It only refreshes the list's item view, so the
            // rank order comes from whatever ordering that view or the collection already has.
            this.Dispatcher.Invoke(() =>
            {
                // The check runs inside the dispatcher call, so the collection is read on the UI
                // thread. An empty or missing collection skips the refresh.
                if (this.SearchFrameItems?.SearchResultCollection != null &&
                    this.SearchFrameItems.SearchResultCollection.ListOfSearchResult.Any())
                {
                    // Refresh rebuilds the view of SearchResultItems1 from its current source, as
                    // set by FilterSearchResultView.
                    this.SearchResultItems1.Items.Refresh();
                }
            });
        }

        /// <summary>
        /// Re-raises the upload button's click as UploadMailButton with the button as sender.
        /// </summary>
        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            this.UploadMailButton?.Invoke(sender, e);
        }

        /// <summary>
        /// Forwards the context-menu opening with its original args, so a subscriber can inspect or
        /// cancel it through e.Handled before the menu appears.
        /// </summary>
        private void SearchResult_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.SearchResultContextMenuOpening?.Invoke(sender, e);
        }
    }
}
