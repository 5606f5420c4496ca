/*
 * Converts multi-choice values to a list of strings both when read from the row and when set, and
 * joins them with "; " for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Multi-choice fields as a list of the chosen texts; the row holds them as a JSON array or as
    /// ";#"-separated text.
    /// </summary>
    internal class MultiChoiceFieldValue : BaseListFieldValue
    {
        public MultiChoiceFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
        {
            // Text not starting with "[" is ";#"-separated, e.g. ";#Red;#Blue;#" gives Red and
            // Blue; JSON text, arrays and null go to JsonRowValues.
            if (rawValue is string text && !text.TrimStart().StartsWith("["))
                return Split(text);

            return JsonRowValues.ToList<string>(rawValue);
        }

        protected override object ConvertSetValue(object value)
        {
            switch (value)
            {
                case string text:
                    return Split(text);
                // Any other sequence of strings is copied into a new list; a value of any other
                // type is kept unchanged.
                case IEnumerable<string> choices:
                    return choices.ToList();
                default:
                    return value;
            }
        }

        protected override object ToDisplayValue(object value)
            => value is IEnumerable<string> choices ? string.Join("; ", choices) : value;

        /// <summary>
        /// Empty entries are dropped, so leading and trailing separators add no empty choices.
        /// </summary>
        private static List<string> Split(string text)
            => text.Split(new[] { ";#" }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }
}
