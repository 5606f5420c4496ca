/*
 * Turns a DataGridCell into the value stored in its row under the column's SortMemberPath, so a
 * cell template can bind to the cell and still show the row's data. It returns null when the input
 * is not a cell, when the cell's DataContext is not a DataRowView, or when the lookup throws.
 * ConvertBack is not supported.
 */
using System;
using System.Data;
using System.Globalization;

namespace Cytefen.Connect.WpfControls.DataGrid.Objects
{
    public class DataRowViewConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var cell = value as System.Windows.Controls.DataGridCell;
                if (cell == null)
                    return null;

                var dataRow = cell.DataContext as System.Data.DataRowView;
                if (dataRow == null)
                    return null;

                return dataRow.Row[cell.Column.SortMemberPath];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
