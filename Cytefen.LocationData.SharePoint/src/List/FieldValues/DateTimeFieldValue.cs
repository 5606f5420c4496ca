using System;
using System.Collections.Generic;
using System.Globalization;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Date fields as DateTime. The row's ISO value ("Modified." when dates are read in UTC) is
    /// preferred to the text formatted for the site.
    /// </summary>
    internal class DateTimeFieldValue : BaseListFieldValue
    {
        public DateTimeFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
        {
            var text = GetRowString(row, Field.InternalName + ".") ?? rawValue?.ToString();
            return ToDateTime(text);
        }

        protected override object ConvertSetValue(object value) => value is DateTime ? value : ToDateTime(value?.ToString());

        private static object ToDateTime(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date))
                return date;

            return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? date : null;
        }
    }
}
