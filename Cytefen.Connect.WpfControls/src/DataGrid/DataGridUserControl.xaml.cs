/*
 * Hosts a data grid bound to the DataSource property, filters its rows as the user types into
 * per-column text boxes, and passes drop, mouse, selection and title-click events on to handlers
 * set by the owner. Each filter text box has a column name as its DataContext. Non-blank texts are
 * kept in a dictionary and joined into one DataView.RowFilter of LIKE clauses combined with AND.
 * Filtering needs the grid's ItemsSource to be a DataView. A column generated for the title
 * property is swapped for a template column built from the TitleTemplate resource.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.WpfControls.DataGrid.Objects;

namespace Cytefen.Connect.WpfControls.DataGrid
{
    public partial class DataGridUserControl : UserControl
    {
        /// <summary>
        /// Invoked on a drop onto the grid, with this control as sender and the DragEventArgs as
        /// arguments.
        /// </summary>
        public EventHandler DropEventHandler;

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register(nameof(DataSource),
                typeof(IDataSource),
                typeof(DataGridUserControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Maps a bracketed column name such as "[Title]" to the raw search text for that column.
        /// The key is already in the form a RowFilter expression needs, and the brackets let names
        /// containing spaces work.
        /// </summary>
        private readonly IDictionary<string, string> _filterDictionary = new Dictionary<string, string>();

        private readonly object _searchResultProcessLock = new object();
        private SelectionChangedEventHandler _onSelectionChanged;

        public DataGridUserControl()
        {
            InitializeComponent();
            // Bindings inside Root resolve against this control, so the XAML can reach DataSource.
            Root.DataContext = this;
        }

        public IDataSource DataSource
        {
            get => (IDataSource)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        private void OnTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var textBox = (TextBox)sender;
                var search = textBox.Text;
                // Any exception from here on, such as a failed cast when the source is not a
                // DataView, is handled by the catch below.
                var dataView = (DataView)CollectionViewSource.GetDefaultView(RootGrid.ItemsSource).SourceCollection;

                // Text made only of whitespace removes that column's filter instead of filtering
                // on spaces.
                if (search.Trim() == string.Empty)
                    _filterDictionary.Remove("[" + textBox.DataContext + "]");
                else
                    _filterDictionary["[" + textBox.DataContext + "]"] = search;

                if (_filterDictionary.Count > 0)
                {
                    var filter = string.Empty;
                    foreach (var filterPair in _filterDictionary)
                        filter += string.Format(filterPair.Key + " LIKE '%{0}%'", EscapeLikeValue(filterPair.Value)) + " AND ";
                    filter = filter.Substring(0, filter.Length - 5);
                    dataView.RowFilter = filter;
                }
                else
                {
                    // An empty RowFilter shows every row again.
                    dataView.RowFilter = string.Empty;
                }
            }
            catch
            {
                // A filter that cannot be evaluated is dropped so the other filters keep working.
                if (sender is TextBox failedTextBox)
                    _filterDictionary.Remove("[" + failedTextBox.DataContext + "]");
            }
        }

        /// <summary>
        /// Escapes text for use inside a quoted LIKE pattern. The wildcards * and % and the bracket
        /// characters are each wrapped in brackets so they match literally. A single quote is
        /// doubled so it does not end the literal. Example: "50%" becomes "50[%]" and "O'Neil"
        /// becomes "O''Neil".
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            var builder = new StringBuilder(value.Length);
            foreach (var character in value)
            {
                switch (character)
                {
                    case '*':
                    case '%':
                    case '[':
                    case ']':
                        builder.Append('[').Append(character).Append(']');
                        break;
                    case '\'':
                        builder.Append("''");
                        break;
                    default:
                        builder.Append(character);
                        break;
                }
            }

            return builder.ToString();
        }

        private void RootGrid_OnDrop(object sender, DragEventArgs e)
        {
            DropEventHandler?.Invoke(this, e);
        }

        public EventHandler MouseEnterEventHandler { get; set; }

        private void RootGrid_OnMouseEnter(object sender, MouseEventArgs e)
        {
            MouseEnterEventHandler?.Invoke(this, e);
        }

        public EventHandler MouseLeaveEventHandler { get; set; }

        /// <summary>
        /// This handler passes on the original sender, while the enter and wheel handlers pass this
        /// control.
        /// </summary>
        private void RootGrid_OnMouseLeave(object sender, MouseEventArgs e)
        {
            MouseLeaveEventHandler?.Invoke(sender, e);
        }

        public EventHandler PreviewMouseWheelEventHandler { get; set; }

        private void RootGrid_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            PreviewMouseWheelEventHandler?.Invoke(this, e);
        }

        /// <summary>
        /// When the generated property's name equals the localized TitleHeader text, the column is
        /// replaced by a template column that keeps the header settings and has sorting turned off.
        /// SortMemberPath still holds the property name, and DataRowViewConverter reads that path
        /// to fetch the cell value.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                lock (_searchResultProcessLock)
                {
                    DataTemplate dataTemplate = null;

                    if (e.PropertyName == CytefenResource.TitleHeader)
                        dataTemplate = (DataTemplate)Resources["TitleTemplate"];

                    if (dataTemplate != null)
                    {
                        var templateColumn = new DataGridTemplateColumn
                        {
                            CellTemplate = dataTemplate,
                            Header = e.Column.Header,
                            HeaderTemplate = e.Column.HeaderTemplate,
                            HeaderStringFormat = e.Column.HeaderStringFormat,
                            SortMemberPath = e.PropertyName,
                            CanUserSort = false
                        };
                        e.Column = templateColumn;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void ResultGridTitle_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var senderTextBlock = (TextBlock)sender;
            // The clicked title text block is the sender. DataSource must be set here, or a
            // NullReferenceException is thrown.
            this.DataSource.OnMouseLeftButtonUp?.Invoke(senderTextBlock, e);
        }

        private void RootGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // DataSource must be set before the selection changes. The handler itself may be null.
            DataSource.SelectionChanged?.Invoke(sender, e);
        }
    }
}
