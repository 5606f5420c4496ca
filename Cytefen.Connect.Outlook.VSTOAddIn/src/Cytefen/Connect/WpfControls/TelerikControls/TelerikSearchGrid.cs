/*
 * Rebuilds the grid's columns on each new ColumnsSource value: existing columns are dropped, then
 * each IField entry adds a column with its title, sort flag and internal name, and any other
 * non-null entry adds one named by its ToString. Each column binds through an indexer path, so
 * rows must expose an indexer keyed by that name.
 */
using System.Collections;
using System.Windows;
using System.Windows.Data;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Telerik.Windows.Controls;

namespace Cytefen.Connect.WpfControls.TelerikControls
{
    /// <summary>
    /// The open-folder result grid: a <see cref="RadGridView"/> whose columns come from the fields of the
    /// current list schema (<see cref="ColumnsSource"/>), one column per field bound to the row's value of
    /// that field's internal name.
    /// </summary>
    public class TelerikSearchGrid : RadGridView
    {
        /// <summary>
        /// The callback runs only when the value changes, so assigning the same collection instance
        /// again does not rebuild the columns.
        /// </summary>
        public static readonly DependencyProperty ColumnsSourceProperty = DependencyProperty.Register(
            nameof(ColumnsSource), typeof(IEnumerable), typeof(TelerikSearchGrid),
            new PropertyMetadata(null, (d, e) => ((TelerikSearchGrid)d).BuildColumns((IEnumerable)e.NewValue)));

        public IEnumerable ColumnsSource
        {
            get => (IEnumerable)GetValue(ColumnsSourceProperty);
            set => SetValue(ColumnsSourceProperty, value);
        }

        private void BuildColumns(IEnumerable fields)
        {
            Columns.Clear();
            if (fields == null)
            {
                return;
            }

            foreach (var entry in fields)
            {
                if (entry is IField field)
                {
                    Columns.Add(new GridViewDataColumn
                    {
                        UniqueName = field.InternalName,
                        Header = field.Title,
                        IsSortable = field.Sortable,
                        DataMemberBinding = new Binding("[" + field.InternalName + "]")
                    });
                }
                else if (entry != null)
                {
                    var name = entry.ToString();
                    // For example, an entry whose ToString gives "Title" yields a column named and
                    // headed "Title", bound to "[Title]".
                    Columns.Add(new GridViewDataColumn { UniqueName = name, Header = name, DataMemberBinding = new Binding("[" + name + "]") });
                }
            }
        }
    }
}
