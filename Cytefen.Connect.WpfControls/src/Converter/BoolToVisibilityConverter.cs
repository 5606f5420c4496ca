/*
 * Maps a boxed Boolean to a Visibility value for one-way bindings; the static Instance lets markup
 * share one converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Cytefen.Connect.WpfControls.Converter
{
    /// <summary>
    /// Converts Booleans to Visibility enumerations.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Singleton instance for convenience where needed.
        /// </summary>
        public static BoolToVisibilityConverter Instance = new BoolToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            bool source;

            // Anything but a Boolean, including null or an unset nullable bool, throws instead of
            // falling back to a default visibility.
            if (value is Boolean)
            {
                source = (Boolean)value;
            }
            else
            {
                throw new NotSupportedException("BoolToVisibilityConverter only support converting Boolean values");
            }

            // False maps to Collapsed rather than Hidden, so the element also gives up its layout
            // space instead of leaving a blank gap.
            return source
              ? System.Windows.Visibility.Visible
              : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// ConvertBack not supported for this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException("BoolToVisibilityConverter can only convert one way");
        }
    }
}
