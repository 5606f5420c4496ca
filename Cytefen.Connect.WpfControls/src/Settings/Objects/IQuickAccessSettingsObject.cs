/*
 * A settings entry listing check-box choices, with a click handler and a flag for showing a save
 * button.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface IQuickAccessSettingsObject : ISettingsObject, ISettingsGroup
    {
        ObservableCollection<CheckBoxItem> Choices { get; }
        RoutedEventHandler OnClick { get; set; }
        bool IsSaveButtonVisible { get; set; }
    }
}
