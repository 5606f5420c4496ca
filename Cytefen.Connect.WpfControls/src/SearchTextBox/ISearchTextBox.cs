/*
 * Lets callers show or hide the search box's filter and sort icons.
 */
using System.Windows;

namespace Cytefen.Connect.WpfControls.SearchTextBox
{
    public interface ISearchTextBox
    {
        Visibility FilterIconVisibility { get; set; }
        Visibility SortIconVisibility { get; set; }
    }
}
