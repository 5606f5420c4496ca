// Stand-in for Telerik UI for WPF (RadButton, RadHyperlinkButton, RadBusyIndicator, RadWatermarkTextBox),
// written from this project's callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    /// <summary>A button drawn as a link.</summary>
    public class RadHyperlinkButton : RadButton
    {
    }

    /// <summary>Shows its content; while IsBusy the content takes no input and the wait cursor shows.</summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (RadBusyIndicator)d;
            bool busy = (bool)e.NewValue;
            indicator.IsHitTestVisible = !busy;
            indicator.Cursor = busy ? Cursors.Wait : null;
        }
    }

    public class RadWatermarkTextBox : TextBox
    {
    }
}
