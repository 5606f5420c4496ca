/*
 * A settings entry offering radio-button choices under one group name, with handlers for checked,
 * unchecked and click events.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Cytefen.Connect.WpfControls.Settings.Objects
{
    public interface IRadioButtonSettingsObject : ISettingsObject, ISettingsGroup
    {
        ObservableCollection<Choice> Choices { get; }
        RoutedEventHandler OnChecked { get; set; }
        RoutedEventHandler UnChecked { get; set; }
        RoutedEventHandler OnClick { get; set; }
        string RadioGroupName { get; }
    }
}
