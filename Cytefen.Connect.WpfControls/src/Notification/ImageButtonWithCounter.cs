/*
 * Extends the image button with a count badge: a TextBlock built in code, bound to this control's
 * Counter and BadgeColor, and added to the button's panel content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.Notification
{
    /// <summary>
    /// The image button of the notification and history pages in the side bar and bottom bar, with a badge
    /// showing Counter in BadgeColor while Counter is above zero.
    /// </summary>
    public class ImageButtonWithCounter : ImageButton.ImageButton
    {
        /// <summary>
        /// The callback only sets the badge's visibility, while the text follows through the
        /// binding. It runs only when the value changes, so the badge starts Collapsed to match the
        /// default of 0. A negative count such as -1 also hides it.
        /// </summary>
        public static readonly DependencyProperty CounterProperty = DependencyProperty.Register(
            nameof(Counter), typeof(int), typeof(ImageButtonWithCounter),
            new PropertyMetadata(0, (d, e) => ((ImageButtonWithCounter)d)._badge.Visibility = (int)e.NewValue > 0 ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty BadgeColorProperty = DependencyProperty.Register(
            nameof(BadgeColor), typeof(Brush), typeof(ImageButtonWithCounter), new PropertyMetadata(Brushes.Red));

        private readonly TextBlock _badge = new TextBlock { Foreground = Brushes.White, Padding = new Thickness(4, 0, 4, 0), Visibility = Visibility.Collapsed };

        public ImageButtonWithCounter()
        {
            // Source = this binds to the control's own properties rather than to its DataContext.
            // The cast below requires the base button's Content to be a Panel, or it throws
            // InvalidCastException.
            _badge.SetBinding(TextBlock.TextProperty, new Binding(nameof(Counter)) { Source = this });
            _badge.SetBinding(TextBlock.BackgroundProperty, new Binding(nameof(BadgeColor)) { Source = this });
            ((Panel)Content).Children.Add(_badge);
        }

        public int Counter
        {
            get => (int)GetValue(CounterProperty);
            set => SetValue(CounterProperty, value);
        }

        public Brush BadgeColor
        {
            get => (Brush)GetValue(BadgeColorProperty);
            set => SetValue(BadgeColorProperty, value);
        }
    }
}
