/*
 * One-way binding converter that formats a DateTime for display through the shared date formatter.
 */
using System;
using System.Dynamic;
using System.Globalization;
using System.Windows.Data;
using Cytefen.Connect.Resources.Resources;

namespace Cytefen.Connect.WpfControls.UnloggedNotification.Object
{
    public class SentOnDateFormatConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws for null or any value that is not a DateTime.
            return Common.Utility.DateTimeFormat((DateTime)value, CytefenResource.Settings_Option_24Hours, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Two-way bindings through this converter fail when they write back.
            throw new NotSupportedException();
        }

    }
}
