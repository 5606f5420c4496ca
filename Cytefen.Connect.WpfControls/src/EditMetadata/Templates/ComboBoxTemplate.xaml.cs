/*
 * Editor for a combo-box metadata field given through ComboBoxMetadataObject. Gaining and losing
 * focus are passed on to the object's OnGotFocus and OnLostFocus handlers, with the focused
 * control as sender. Root's DataContext is the control, so the XAML binds to the property.
 */
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.WpfControls.EditMetadata.Templates
{
    public partial class ComboBoxTemplate : UserControl
    {
        public static readonly DependencyProperty ComboBoxMetadataObjectProperty =
            DependencyProperty.Register(nameof(ComboBoxMetadataObject),
                typeof(IComboBoxMetadataObject),
                typeof(ComboBoxTemplate),
                new PropertyMetadata(null));

        public ComboBoxTemplate()
        {
            InitializeComponent();

            Root.DataContext = this;
        }

        public IComboBoxMetadataObject ComboBoxMetadataObject
        {
            get => (IComboBoxMetadataObject)GetValue(ComboBoxMetadataObjectProperty);

            set => SetValue(ComboBoxMetadataObjectProperty, value);
        }

        private void ComboBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // ComboBoxMetadataObject must be set before the control gets focus. Either handler may
            // be null.
            ComboBoxMetadataObject.OnGotFocus?.Invoke(sender, e);
        }

        private void ComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            ComboBoxMetadataObject.OnLostFocus?.Invoke(sender, e);
        }
    }
}
