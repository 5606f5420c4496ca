// Stand-in for Telerik UI for WPF (RadGridView and its columns, rows, cells, sorting and selection), written from
// this project's callers: an ItemsControl whose rows show one cell per column (CellTemplate, else the
// DataMemberBinding value), with a header row, row selection (single or extended, cancellable through
// SelectionChanging) and the SortDescriptors applied to the items' view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>A column or grid width: Auto (size to content) or a fixed number of pixels.</summary>
    public struct GridViewLength
    {
        public GridViewLength(double value)
        {
            Value = value;
            IsAuto = false;
        }

        /// <summary>
        /// This stub supports only Auto and a fixed pixel width. Telerik's GridViewLength also has
        /// star, SizeToCells and SizeToHeader units.
        /// </summary>
        public static GridViewLength Auto => new GridViewLength { IsAuto = true, Value = 1 };

        public bool IsAuto { get; private set; }

        public double Value { get; private set; }

        public static implicit operator GridViewLength(double value) => new GridViewLength(value);

        internal GridLength ToGridLength() => IsAuto ? GridLength.Auto : new GridLength(Value);
    }

    public abstract class GridViewColumn : FrameworkContentElement
    {
        /// <summary>The key the grid's Columns[string] indexer finds the column by.</summary>
        public string UniqueName { get; set; }

        public object Header { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public bool IsSortable { get; set; } = true;

        public bool IsFilterable { get; set; } = true;

        public bool ShowDistinctFilters { get; set; } = true;

        public double MinWidth { get; set; }

        private bool _isVisible = true;

        /// <summary>A hidden column has no header and no cells.</summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal event EventHandler VisibilityChanged;
    }

    public class GridViewDataColumn : GridViewColumn
    {
        /// <summary>The item property the cell shows, and the grid sorts by.</summary>
        public Binding DataMemberBinding { get; set; }

        public Type DataType { get; set; }

        /// <summary>A .NET format string ("{0:d}") for the cell text.</summary>
        public string DataFormatString { get; set; }
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        /// <summary>The column with this UniqueName, or null.</summary>
        public GridViewColumn this[string uniqueName] => this.FirstOrDefault(c => c.UniqueName == uniqueName);
    }

    /// <summary>A cell of the selection: the row's item and the column.</summary>
    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, GridViewColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }

        public GridViewColumn Column { get; }
    }

    public class RadGridView : GridViewDataControl
    {
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum GridViewSelectionUnit
    {
        FullRow,
        Cell,
        Mixed
    }

    /// <summary>Sorts the grid's items by a column's DataMemberBinding path.</summary>
    public class ColumnSortDescriptor : ISortDescriptor
    {
        public GridViewColumn Column { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }

    public class FilterOperatorsLoadingEventArgs : EventArgs
    {
        public FilterOperatorsLoadingEventArgs(GridViewColumn column, IEnumerable<FilterOperator> availableOperators)
        {
            Column = column;
            AvailableOperators = new ObservableCollection<FilterOperator>(availableOperators);
        }

        public GridViewColumn Column { get; }

        public ObservableCollection<FilterOperator> AvailableOperators { get; }

        public FilterOperator DefaultOperator1 { get; set; }

        public FilterOperator DefaultOperator2 { get; set; }
    }

    public class GridViewDistinctValuesLoadingEventArgs : EventArgs
    {
        public GridViewDistinctValuesLoadingEventArgs(GridViewColumn column, IEnumerable itemsSource)
        {
            Column = column;
            ItemsSource = itemsSource;
        }

        public GridViewColumn Column { get; }

        public IEnumerable ItemsSource { get; set; }
    }

    /// <summary>The header above a column.</summary>
    public class GridViewHeaderCell : ContentControl
    {
        public GridViewHeaderCell(GridViewColumn column)
        {
            Column = column;
            Content = column.Header;
            Padding = new Thickness(4, 2, 4, 2);
            FontWeight = FontWeights.SemiBold;
        }

        public GridViewColumn Column { get; }
    }

    /// <summary>A row of the grid; its DataContext is the row's data item.</summary>
    public class GridViewRow : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(GridViewRow), new PropertyMetadata(false, OnIsSelectedChanged));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        internal GridViewDataControl GridViewDataControl => ItemsControl.ItemsControlFromItemContainer(this) as GridViewDataControl;

        internal void BuildCells(IList<GridViewColumn> columns, GridViewLength columnWidth)
        {
            var panel = new Grid();
            for (int i = 0; i < columns.Count; i++)
            {
                panel.ColumnDefinitions.Add(new ColumnDefinition { Width = columnWidth.ToGridLength(), MinWidth = columns[i].MinWidth, SharedSizeGroup = "GridViewColumn" + i });
                FrameworkElement cell = CreateCell(columns[i]);
                Grid.SetColumn(cell, i);
                panel.Children.Add(cell);
            }
            Content = panel;
        }

        private FrameworkElement CreateCell(GridViewColumn column)
        {
            if (column.CellTemplate != null)
            {
                return new ContentPresenter { Content = DataContext, ContentTemplate = column.CellTemplate };
            }
            var text = new TextBlock { Margin = new Thickness(4, 2, 4, 2), TextTrimming = TextTrimming.CharacterEllipsis };
            if (column is GridViewDataColumn dataColumn && dataColumn.DataMemberBinding != null)
            {
                var binding = new Binding { Path = dataColumn.DataMemberBinding.Path, Mode = BindingMode.OneWay };
                if (!string.IsNullOrEmpty(dataColumn.DataFormatString))
                {
                    binding.StringFormat = dataColumn.DataFormatString;
                }
                text.SetBinding(TextBlock.TextProperty, binding);
            }
            return text;
        }

        private Point? _pendingSelectAt;

        /// <summary>
        /// A press selects the row; on a row that is part of a multiple selection the selection is kept until the
        /// button is released without dragging, so the selected rows can be dragged together.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            var grid = GridViewDataControl;
            if (grid == null)
            {
                return;
            }
            if (IsSelected && Keyboard.Modifiers == ModifierKeys.None && grid.SelectedItems.Count > 1)
            {
                _pendingSelectAt = e.GetPosition(this);
                return;
            }
            grid.SelectFromRow(this, Keyboard.Modifiers);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_pendingSelectAt != null)
            {
                Vector moved = e.GetPosition(this) - _pendingSelectAt.Value;
                if (Math.Abs(moved.X) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) >= SystemParameters.MinimumVerticalDragDistance)
                {
                    _pendingSelectAt = null;
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (_pendingSelectAt != null)
            {
                _pendingSelectAt = null;
                GridViewDataControl?.SelectFromRow(this, ModifierKeys.None);
            }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var row = (GridViewRow)d;
            if ((bool)e.NewValue)
            {
                row.Background = SystemColors.HighlightBrush;
                row.Foreground = SystemColors.HighlightTextBrush;
            }
            else
            {
                row.ClearValue(BackgroundProperty);
                row.ClearValue(ForegroundProperty);
            }
        }
    }

    /// <summary>The data grid itself: columns, rows, selection and sorting.</summary>
    public partial class GridViewDataControl : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(GridViewDataControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        private bool _updatingSelection;
        private bool _dataLoadedPending;
        private object _anchorItem;

        static GridViewDataControl()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(GridViewHeaderRow));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            root.AppendChild(header);
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            // Rows sit in a plain ItemsPresenter inside a ScrollViewer, so this stub creates a row
            // for every item. RadGridView virtualizes its rows by default and creates them only as
            // they scroll into view.
            scroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            root.AppendChild(scroll);
            TemplateProperty.OverrideMetadata(typeof(GridViewDataControl), new FrameworkPropertyMetadata(new ControlTemplate(typeof(GridViewDataControl)) { VisualTree = root }));
        }

        public GridViewDataControl()
        {
            Grid.SetIsSharedSizeScope(this, true);
            Columns.CollectionChanged += (s, e) =>
            {
                foreach (var column in e.NewItems?.OfType<GridViewColumn>() ?? Enumerable.Empty<GridViewColumn>())
                {
                    column.VisibilityChanged += (c, a) => RebuildRows();
                }
                RebuildRows();
            };
            SortDescriptors.CollectionChanged += (s, e) => ApplySorting();
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        /// <summary>Raised once the rows for new items are generated.</summary>
        public event EventHandler<EventArgs> DataLoaded;

        public event EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading;

        public event EventHandler<GridViewDistinctValuesLoadingEventArgs> DistinctValuesLoading;

        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        internal IList<GridViewColumn> VisibleColumns => Columns.Where(c => c.IsVisible).ToList();

        public SortDescriptorCollection SortDescriptors { get; } = new SortDescriptorCollection();

        /// <summary>Whether the user may filter the columns.</summary>
        public bool IsFilteringAllowed
        {
            get => _isFilteringAllowed;
            set
            {
                _isFilteringAllowed = value;
                RebuildRows();
            }
        }

        private bool _isFilteringAllowed = true;

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>One cell per selected row and column.</summary>
        public IList<GridViewCellInfo> SelectedCells =>
            SelectedItems.SelectMany(item => Columns.Select(column => new GridViewCellInfo(item, column))).ToList();

        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;

        /// <summary>
        /// SelectionUnit is stored but ignored in this stub, where a click always selects whole
        /// rows. In Telerik, Cell and Mixed let single cells be selected.
        /// </summary>
        public GridViewSelectionUnit SelectionUnit { get; set; } = GridViewSelectionUnit.FullRow;

        /// <summary>
        /// This stub has no cell editing, so cells stay read-only whatever IsReadOnly holds.
        /// Telerik lets the user edit cells while IsReadOnly is false.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// ShowGroupPanel is stored but has no effect in this stub, whose template holds only the
        /// header row and the rows. Telerik shows a group panel above the grid, where column
        /// headers can be dragged to group the rows.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;

        public bool AutoGenerateColumns { get; set; } = true;

        private GridViewLength _columnWidth = GridViewLength.Auto;

        public GridViewLength ColumnWidth
        {
            get => _columnWidth;
            set
            {
                _columnWidth = value;
                RebuildRows();
            }
        }

        /// <summary>Scrolls the row of the item into view.</summary>
        public void ScrollIntoView(object item)
        {
            (ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement)?.BringIntoView();
        }

        /// <summary>Asks the handlers which filter operators a column offers; raised when its filter popup opens.</summary>
        internal FilterOperatorsLoadingEventArgs OnFilterOperatorsLoading(GridViewColumn column)
        {
            var args = new FilterOperatorsLoadingEventArgs(column, (FilterOperator[])Enum.GetValues(typeof(FilterOperator)));
            bool text = !(column is GridViewDataColumn data) || data.DataType == null || data.DataType == typeof(string);
            args.DefaultOperator1 = text ? FilterOperator.Contains : FilterOperator.IsEqualTo;
            args.DefaultOperator2 = args.DefaultOperator1;
            FilterOperatorsLoading?.Invoke(this, args);
            return args;
        }

        /// <summary>Asks the handlers for the distinct values a column's filter lists; raised when its filter popup opens.</summary>
        internal GridViewDistinctValuesLoadingEventArgs OnDistinctValuesLoading(GridViewColumn column)
        {
            var args = new GridViewDistinctValuesLoadingEventArgs(column, DistinctValues(column));
            DistinctValuesLoading?.Invoke(this, args);
            return args;
        }

        private IEnumerable DistinctValues(GridViewColumn column)
        {
            var source = ItemsSource ?? Items;
            return source.Cast<object>().Select(item => GridViewValues.Evaluate(item, column)).Distinct().ToList();
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is GridViewRow;

        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var row = (GridViewRow)element;
            row.DataContext = item;
            row.BuildCells(VisibleColumns, ColumnWidth);
            row.IsSelected = SelectedItems.Contains(item);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            if (AutoGenerateColumns && Columns.Count == 0 && newValue != null)
            {
                Type itemType = newValue.Cast<object>().FirstOrDefault(i => i != null)?.GetType();
                foreach (var property in itemType?.GetProperties() ?? new System.Reflection.PropertyInfo[0])
                {
                    Columns.Add(new GridViewDataColumn { UniqueName = property.Name, Header = property.Name, DataMemberBinding = new Binding(property.Name), DataType = property.PropertyType });
                }
            }
            ApplySorting();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var gone = SelectedItems.Where(item => !Items.Contains(item)).ToList();
            if (gone.Count > 0)
            {
                ChangeSelection(gone, Array.Empty<object>(), cancellable: false);
            }
            if (!_dataLoadedPending)
            {
                // One DataLoaded for a burst of changes, once the rows are generated.
                _dataLoadedPending = true;
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    _dataLoadedPending = false;
                    DataLoaded?.Invoke(this, EventArgs.Empty);
                }));
            }
        }

        internal void SelectFromRow(GridViewRow row, ModifierKeys modifiers)
        {
            object item = ItemContainerGenerator.ItemFromContainer(row);
            if (item == DependencyProperty.UnsetValue)
            {
                return;
            }
            var wanted = new List<object>();
            bool extended = SelectionMode != SelectionMode.Single;
            if (extended && (modifiers & ModifierKeys.Shift) != 0 && _anchorItem != null && Items.Contains(_anchorItem))
            {
                int from = Items.IndexOf(_anchorItem), to = Items.IndexOf(item);
                for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                {
                    wanted.Add(Items[i]);
                }
            }
            else if ((extended && (modifiers & ModifierKeys.Control) != 0) || SelectionMode == SelectionMode.Multiple)
            {
                wanted.AddRange(SelectedItems);
                if (!wanted.Remove(item))
                {
                    wanted.Add(item);
                }
                _anchorItem = item;
            }
            else
            {
                wanted.Add(item);
                _anchorItem = item;
            }
            ChangeSelection(SelectedItems.Except(wanted).ToList(), wanted.Except(SelectedItems).ToList(), cancellable: true);
        }

        /// <summary>Raises SelectionChanging (a handler may cancel), then updates the selection and raises SelectionChanged.</summary>
        private bool ChangeSelection(IList<object> removed, IList<object> added, bool cancellable)
        {
            if (removed.Count == 0 && added.Count == 0)
            {
                return true;
            }
            if (cancellable)
            {
                var changing = new SelectionChangingEventArgs(null, this, removed.ToList(), added.ToList());
                SelectionChanging?.Invoke(this, changing);
                if (changing.Cancel)
                {
                    return false;
                }
            }
            _updatingSelection = true;
            try
            {
                foreach (var item in removed)
                {
                    SelectedItems.Remove(item);
                }
                foreach (var item in added)
                {
                    SelectedItems.Add(item);
                }
                SelectedItem = SelectedItems.Count > 0 ? SelectedItems[0] : null;
            }
            finally
            {
                _updatingSelection = false;
            }
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(null, this, removed.ToList(), added.ToList()));
            return true;
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems ?? Array.Empty<object>())
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is GridViewRow row)
                {
                    row.IsSelected = false;
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var row in Enumerable.Range(0, Items.Count).Select(i => ItemContainerGenerator.ContainerFromIndex(i)).OfType<GridViewRow>())
                {
                    row.IsSelected = false;
                }
            }
            foreach (var item in e.NewItems ?? Array.Empty<object>())
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is GridViewRow row)
                {
                    row.IsSelected = true;
                }
            }
            if (!_updatingSelection)
            {
                SetCurrentValue(SelectedItemProperty, SelectedItems.Count > 0 ? SelectedItems[0] : null);
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridViewDataControl)d;
            if (grid._updatingSelection)
            {
                return;
            }
            var added = e.NewValue != null ? new List<object> { e.NewValue } : new List<object>();
            if (!grid.ChangeSelection(grid.SelectedItems.Where(i => !Equals(i, e.NewValue)).ToList(), added.Except(grid.SelectedItems).ToList(), cancellable: true))
            {
                // A SelectionChanging handler cancelled: the previous item stays selected.
                grid._updatingSelection = true;
                try
                {
                    grid.SetCurrentValue(SelectedItemProperty, e.OldValue);
                }
                finally
                {
                    grid._updatingSelection = false;
                }
            }
        }

        /// <summary>Orders the items' view by each ColumnSortDescriptor's column path, in order.</summary>
        private void ApplySorting()
        {
            using (Items.DeferRefresh())
            {
                Items.SortDescriptions.Clear();
                foreach (var descriptor in SortDescriptors.OfType<ColumnSortDescriptor>())
                {
                    string path = (descriptor.Column as GridViewDataColumn)?.DataMemberBinding?.Path?.Path ?? descriptor.Column?.UniqueName;
                    if (!string.IsNullOrEmpty(path))
                    {
                        Items.SortDescriptions.Add(new SortDescription(path, descriptor.SortDirection));
                    }
                }
            }
        }

        private void RebuildRows()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                (ItemContainerGenerator.ContainerFromIndex(i) as GridViewRow)?.BuildCells(VisibleColumns, ColumnWidth);
            }
            ColumnsChanged?.Invoke(this, EventArgs.Empty);
        }

        internal event EventHandler ColumnsChanged;
    }

    /// <summary>The header row at the top of the grid's template: one header cell per column.</summary>
    internal class GridViewHeaderRow : Grid
    {
        private GridViewDataControl _grid;

        public GridViewHeaderRow()
        {
            Loaded += (s, e) =>
            {
                if (_grid == null && TemplatedParent is GridViewDataControl grid)
                {
                    _grid = grid;
                    _grid.ColumnsChanged += (o, a) => Build();
                    Build();
                }
            };
        }

        private void Build()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            var columns = _grid.VisibleColumns;
            for (int i = 0; i < columns.Count; i++)
            {
                var column = columns[i];
                ColumnDefinitions.Add(new ColumnDefinition { Width = _grid.ColumnWidth.ToGridLength(), MinWidth = column.MinWidth, SharedSizeGroup = "GridViewColumn" + i });
                var cell = new GridViewHeaderCell(column);
                cell.MouseLeftButtonUp += (s, e) => SortBy(column);
                if (_grid.IsFilteringAllowed && column.IsFilterable)
                {
                    var funnel = new Button { Content = "\u25BE", Padding = new Thickness(2, 0, 2, 0), Margin = new Thickness(4, 0, 0, 0), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
                    funnel.Click += (s, e) => new GridViewFilterPopup(_grid, column, funnel).IsOpen = true;
                    var header = new DockPanel();
                    DockPanel.SetDock(funnel, Dock.Right);
                    header.Children.Add(funnel);
                    header.Children.Add(new ContentPresenter { Content = column.Header });
                    cell.Content = header;
                }
                SetColumn(cell, i);
                Children.Add(cell);
            }
        }

        /// <summary>A click on a sortable header sorts by that column, ascending first, then flips.</summary>
        private void SortBy(GridViewColumn column)
        {
            if (!column.IsSortable)
            {
                return;
            }
            var current = _grid.SortDescriptors.OfType<ColumnSortDescriptor>().FirstOrDefault(d => d.Column == column);
            var direction = current != null && current.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            _grid.SortDescriptors.Clear();
            _grid.SortDescriptors.Add(new ColumnSortDescriptor { Column = column, SortDirection = direction });
        }
    }
}
