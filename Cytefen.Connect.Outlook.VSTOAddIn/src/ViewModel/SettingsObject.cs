/*
 * Settings objects for a text box and a toggle button, built on SettingsObject. The text box one
 * holds plain settable values and event handlers; the toggle button's IsSelected signals a change
 * only when the value actually flips.
 */
using System.Windows;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.Connect.WpfControls.Settings;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class TextBoxSettingsObject : SettingsObject, ITextBoxSettingsObject
    {
        public string TextValue { get; set; }
        public bool AcceptsReturn { get; set; }
        public bool VerticalScrollBarVisibility { get; set; }
        public double MinHeight { get; set; }
        public System.Windows.Input.KeyEventHandler OnKeyDown { get; set; }
        public RoutedEventHandler OnLostFocus { get; set; }
    }

    public class ToggleButtonSettingsObject : SettingsObject, IToggleButtonSettingsObject
    {
        private bool _isSelected;
        public RoutedEventHandler OnChecked { get; set; }
        public RoutedEventHandler UnChecked { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigning true over true returns early, so a repeated set does not re-notify
                // bindings.
                if (Equals(_isSelected, value))
                {
                    return;
                }

                _isSelected = value;
                SignalPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
