using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Cytefen.Connect.WpfControls.PanelHeader.Objects
{

    /// <summary>
    /// Converts a string to a <see cref="Visibility"/> enum.<para>If the string value is NullOrEmpty it will assume the visibility is</para>
    /// <para/><see cref="Visibility.Collapsed"/>.
    /// </summary>
    public class HelpTextToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not a string, such as a number, counts as empty here and collapses the
        /// element.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty((value as string)) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// One-way only. A two-way binding that writes back throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
