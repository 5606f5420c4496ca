using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.WpfControls.Settings.Templates
{
    /// <summary>
    /// An on/off setting on the settings page. Its DataContext is the IToggleButtonSettingsObject;
    /// the toggle sees this template as its DataContext.
    /// </summary>
    public partial class ToggleButtonTemplate : UserControl
    {
        public ToggleButtonTemplate()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        private IToggleButtonSettingsObject SettingsObject => DataContext as IToggleButtonSettingsObject;

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            SettingsObject?.OnChecked?.Invoke(sender, e);
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            SettingsObject?.UnChecked?.Invoke(sender, e);
        }
    }
}
