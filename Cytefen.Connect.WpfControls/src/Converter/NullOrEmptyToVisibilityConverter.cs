/*
 * Maps null, strings and collections to Visibility: non-blank strings and non-empty collections
 * give Visible, while null, blank strings and empty collections give Collapsed. A parameter that
 * converts to true inverts the result.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Cytefen.Connect.WpfControls.Converter
{
    /// <summary>
    /// Converts Nulls to Visibility Collapsed, and non-empty strings or collections to Visibility Visible.
    /// </summary>
    public class NullOrEmptyToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Singleton instance for convenience where needed.
        /// </summary>
        public static NullOrEmptyToVisibilityConverter Instance = new NullOrEmptyToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Despite its name, this holds true when the value counts as present, which means
            // Visible; it stays null for unsupported types.
            bool? _isEmpty = null;

            if (value == null)
            {
                _isEmpty = false;
            }
            else
            {
                var s = value as String;
                if (s != null)
                {
                    // Text made only of whitespace counts as empty, so "  " yields Collapsed.
                    _isEmpty = !String.IsNullOrWhiteSpace(s);
                }
                else
                {
                    var c = value as ICollection;
                    if (c != null)
                    {
                        _isEmpty = c.Count > 0;
                    }
                }
            }

            if (!_isEmpty.HasValue)
            {
                // Any type other than a string or an ICollection, such as an int, throws here.
                throw new NotSupportedException("NullOrEmptyToVisibilityConverter unsupported type: " + value.GetType().Name);
            }

            if (parameter != null)
            {
                try
                {
                    // Example: an empty collection gives false, and the parameter "True" flips it
                    // to true, so the result is Visible. A parameter like "abc" makes ToBoolean
                    // throw; the exception is caught and the result is left unflipped.
                    if (System.Convert.ToBoolean(parameter))
                    {
                        _isEmpty = _isEmpty == null ? null : !_isEmpty.Value;
                    }
                }
                catch
                {
                    // eat something here since no logging possible
                }
            }

            return _isEmpty.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// ConvertBack not supported for this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("NullOrEmptyToVisibilityConverter can only convert one way");
        }
    }
}
