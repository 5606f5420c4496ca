/*
 * Editor for a date metadata field given through DatePickerMetadataObject. Gaining and losing
 * focus on the picker are passed on to the object's OnGotFocus and OnLostFocus handlers, with the
 * picker as sender. Root's DataContext is the control itself.
 */
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.WpfControls.EditMetadata.Templates
{
    public partial class DatePickerTemplate : UserControl
    {
        public static readonly DependencyProperty DatePickerMetadataObjectProperty =
            DependencyProperty.Register(nameof(DatePickerMetadataObject),
                typeof(IDatePickerMetadataObject),
                typeof(DatePickerTemplate),
                new PropertyMetadata(null));

        public DatePickerTemplate()
        {
            InitializeComponent();

            Root.DataContext = this;
        }

        public IDatePickerMetadataObject DatePickerMetadataObject
        {
            get => (IDatePickerMetadataObject)GetValue(DatePickerMetadataObjectProperty);

            set => SetValue(DatePickerMetadataObjectProperty, value);
        }

        private void DatePicker_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // DatePickerMetadataObject must be set before focus events arrive, or this throws. A
            // null handler is skipped.
            DatePickerMetadataObject.OnGotFocus?.Invoke(sender, e);
        }

        private void DatePicker_OnLostFocus(object sender, RoutedEventArgs e)
        {
            DatePickerMetadataObject.OnLostFocus?.Invoke(sender, e);
        }
    }
}
