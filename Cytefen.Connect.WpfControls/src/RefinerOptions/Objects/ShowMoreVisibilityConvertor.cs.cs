/*
 * Maps a value to Visible when System.Convert.ToBoolean yields true and to Collapsed otherwise;
 * null and 0 give Collapsed, while 5 or "True" give Visible. ConvertBack returns its input
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Cytefen.Connect.WpfControls.RefinerOptions.Objects
{
    internal class ShowMoreVisibilityConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToBoolean(value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
