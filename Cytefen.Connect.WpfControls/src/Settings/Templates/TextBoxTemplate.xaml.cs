using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.WpfControls.Settings.Templates
{
    /// <summary>
    /// A text setting on the settings page. Its DataContext is the ITextBoxSettingsObject; the inner
    /// controls see this template as their DataContext, so a handler gets the setting from the
    /// sender's DataContext.DataContext.
    /// </summary>
    public partial class TextBoxTemplate : UserControl
    {
        public TextBoxTemplate()
        {
            InitializeComponent();
            Root.DataContext = this;
        }

        private ITextBoxSettingsObject SettingsObject => DataContext as ITextBoxSettingsObject;

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsObject?.ToggleOnChecked?.Invoke(sender, e);
        }

        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            SettingsObject?.OnKeyDown?.Invoke(sender, e);
        }

        private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            SettingsObject?.OnLostFocus?.Invoke(sender, e);
        }
    }
}
