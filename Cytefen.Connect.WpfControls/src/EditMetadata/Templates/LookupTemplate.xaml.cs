/*
 * Editor for a lookup metadata field given through LookupObject. Gaining and losing focus are
 * passed on to the object's OnGotFocus and OnLostFocus handlers, with the focused control as
 * sender. Root's DataContext is the control, so the XAML binds to LookupObject.
 */
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.WpfControls.EditMetadata.Templates
{
    public partial class LookupTemplate : UserControl
    {
        public static readonly DependencyProperty LookupObjectProperty =
            DependencyProperty.Register(nameof(LookupObject),
                typeof(ILookupMetadataObject),
                typeof(LookupTemplate),
                new PropertyMetadata(null));

        public LookupTemplate()
        {
            InitializeComponent();

            Root.DataContext = this;
        }

        public ILookupMetadataObject LookupObject
        {
            get => (ILookupMetadataObject)GetValue(LookupObjectProperty);

            set => SetValue(LookupObjectProperty, value);
        }

        private void ComboBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // LookupObject must be set before focus events arrive. Either handler may be null.
            LookupObject.OnGotFocus?.Invoke(sender, e);
        }

        private void ComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            LookupObject.OnLostFocus?.Invoke(sender, e);
        }
    }
}
