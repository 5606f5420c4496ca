/*
 * A named, ordered setting with an optional toggle; since it extends ISettingsGroup, each setting
 * can also hold child settings.
 */
using System.Windows;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface ISettingsObject : ISettingsGroup
    {
        string Name { get; }
        string TagName { get; }
        int Order { get; set; }
        bool IsToggleVisible { get; set; }
        bool IsToggleEnabled { get; set; }
        RoutedEventHandler ToggleOnChecked { get; set; }
        RoutedEventHandler ToggleUnChecked { get; set; }
    }
}
