/*
 * Hosts a radio-button and toggle-button settings row and forwards their checked, unchecked and
 * click events to matching delegates on the bound IRadioButtonSettingsObject, passing sender and
 * args unchanged. The control keeps no state of its own, so RadioButtonSettingsObject must be set
 * before any event fires; delegates left null are skipped.
 */
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.Settings.Objects;

namespace Cytefen.Connect.WpfControls.Settings.Templates
{
    public partial class RadioButtonTemplate : UserControl
    {
        public static readonly DependencyProperty RadioButtonSettingsObjectProperty = DependencyProperty.Register(
            nameof(RadioButtonSettingsObject),
            typeof(IRadioButtonSettingsObject),
            typeof(RadioButtonTemplate),
            new PropertyMetadata(null));

        public IRadioButtonSettingsObject RadioButtonSettingsObject
        {
            get => (IRadioButtonSettingsObject)GetValue(RadioButtonSettingsObjectProperty);
            set => SetValue(RadioButtonSettingsObjectProperty, value);
        }

        public static readonly DependencyProperty ChoicesProperty = DependencyProperty.Register(
            nameof(Choices),
            typeof(IChoice),
            typeof(RadioButtonTemplate),
            new PropertyMetadata(null));

        public IChoice Choices
        {
            get => (IChoice)GetValue(ChoicesProperty);
            set => SetValue(ChoicesProperty, value);
        }

        public RadioButtonTemplate()
        {
            InitializeComponent();
            // Makes this control the binding source, so the XAML can reach
            // RadioButtonSettingsObject and Choices.
            Root.DataContext = this;
        }

        #region RadioButton Events
        private void RadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            RadioButtonSettingsObject.OnChecked?.Invoke(sender,e);
        }

        /// <summary>
        /// This can also fire when another radio button in the same group becomes checked, not only
        /// on direct user action.
        /// </summary>
        private void RadioButton_OnUnChecked(object sender, RoutedEventArgs e)
        {
            RadioButtonSettingsObject.UnChecked?.Invoke(sender, e);
        }
        #endregion

        #region ToggleButton Events
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            RadioButtonSettingsObject.ToggleOnChecked?.Invoke(sender, e);
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            RadioButtonSettingsObject.ToggleUnChecked?.Invoke(sender, e);
        }
        #endregion
        /// <summary>
        /// Click fires on every click, even on an already checked button, while Checked fires only
        /// when the state changes, so OnClick also sees repeat selections.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButtonSettingsObject.OnClick?.Invoke(sender, e);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButtonSettingsObject.ToggleOnChecked?.Invoke(sender, e);
        }
    }
}
