/*
 * A named item with a checked state for check-box lists.
 */
using System.Windows;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface ICheckBoxItem
    {
        bool IsChecked { get; set; }
        string Name { get; set; }
    }
}
