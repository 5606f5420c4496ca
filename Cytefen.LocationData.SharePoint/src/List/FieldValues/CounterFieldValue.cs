/*
 * Converts integer fields to int or null, using the same conversion for row values and set values,
 * so stored and assigned values both end up as int.
 */
using System.Collections.Generic;
using System.Globalization;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Item ids and integer fields, e.g. ID "12" gives 12; text that is no number gives null.
    /// </summary>
    internal class CounterFieldValue : BaseListFieldValue
    {
        public CounterFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row) => ToInt(rawValue);

        protected override object ConvertSetValue(object value) => ToInt(value);

        private static object ToInt(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case int i:
                    return i;
                case long l:
                    return (int)l;
                // A double is truncated toward zero, e.g. 3.9 gives 3 and -3.9 gives -3.
                case double d:
                    return (int)d;
                default:
                    // Other values go by their text, parsed in invariant culture: "12" or " -5 "
                    // parse, while "12.5" or "1,000" give null.
                    return int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)
                        ? result
                        : null;
            }
        }
    }
}
