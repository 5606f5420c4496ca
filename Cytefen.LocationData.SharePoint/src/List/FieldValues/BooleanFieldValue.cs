/*
 * Turns a Yes/No field's row value, or a value set by the caller, into a bool or null through one
 * shared conversion; reading prefers the stored companion value over the shown text.
 */
using System.Collections.Generic;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Yes/No fields as bool. The row shows "Yes"/"No" and holds the stored "1"/"0" under
    /// "Name.value".
    /// </summary>
    internal class BooleanFieldValue : BaseListFieldValue
    {
        public BooleanFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
        {
            // With no "Name.value" entry the shown text is converted instead, e.g. "Yes" gives
            // true.
            return ToBool(GetRowString(row, Field.InternalName + ".value") ?? rawValue);
        }

        protected override object ConvertSetValue(object value) => ToBool(value);

        private static object ToBool(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case bool b:
                    return b;
                case int i:
                    return i != 0;
                case long l:
                    return l != 0;
            }

            // Any other type goes by its trimmed text: "1", "true" or "yes" in any case give true,
            // other text such as "No" or "0" gives false, and blank text gives null.
            var text = value.ToString().Trim();
            if (text.Length == 0)
                return null;

            return text == "1" || text.Equals("true", System.StringComparison.OrdinalIgnoreCase) ||
                   text.Equals("yes", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
