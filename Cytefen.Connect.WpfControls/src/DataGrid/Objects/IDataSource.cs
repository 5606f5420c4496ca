/*
 * Pairs a DataView of rows to display with handler delegates for text changes, left mouse button
 * release and selection changes.
 */
using System.Data;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cytefen.Connect.WpfControls.DataGrid.Objects
{
    public interface IDataSource
    {
        DataView Data { get; set; }
        TextChangedEventHandler TextBoxTextChanged { get; set; }
        MouseButtonEventHandler OnMouseLeftButtonUp { get; set; }
        SelectionChangedEventHandler SelectionChanged { get; set; }
    }
}
