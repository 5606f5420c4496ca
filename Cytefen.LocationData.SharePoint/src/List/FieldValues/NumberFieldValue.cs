/*
 * Converts number and currency fields to double or null, reading the row's unformatted companion
 * first and sending set values through the same conversion.
 */
using System.Collections.Generic;
using System.Globalization;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Number and currency fields as double. The row shows the number formatted for the site
    /// ("1,234.5"); its unformatted value is under the field name with a trailing dot ("Num.").
    /// </summary>
    internal class NumberFieldValue : BaseListFieldValue
    {
        public NumberFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
        {
            // If the row lacks the "Num." companion, the shown text is parsed instead.
            var text = GetRowString(row, Field.InternalName + ".") ?? rawValue?.ToString();
            return ToDouble(text);
        }

        protected override object ConvertSetValue(object value) => value is string text ? ToDouble(text) : ToDouble(value);

        private static object ToDouble(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                // Numeric types convert to double directly, without going through text.
                case double d:
                    return d;
                case int i:
                    return (double)i;
                case long l:
                    return (double)l;
                case decimal m:
                    return (double)m;
                case float f:
                    return (double)f;
                default:
                    var text = value.ToString();
                    if (string.IsNullOrWhiteSpace(text))
                        return null;
                    // Text is parsed in invariant culture, allowing thousands separators, sign and
                    // exponent, e.g. "1,234.5" gives 1234.5 and "1e3" gives 1000; text that does
                    // not parse gives null.
                    return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result)
                        ? result
                        : null;
            }
        }
    }
}
