/*
 * A toggle setting with its selected state and checked and unchecked handlers.
 */
using System.Windows;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface IToggleButtonSettingsObject : ISettingsObject, ISettingsGroup
    {
        bool IsSelected { get; set; }
        RoutedEventHandler OnChecked { get; set; }
        RoutedEventHandler UnChecked { get; set; }
    }
}
