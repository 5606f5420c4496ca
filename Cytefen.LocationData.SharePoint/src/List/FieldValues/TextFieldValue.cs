using System.Collections.Generic;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Text, note, choice, file name and every type without a value class of its own: the row's
    /// text as it is.
    /// </summary>
    internal class TextFieldValue : BaseListFieldValue
    {
        public TextFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row) => rawValue?.ToString();

        protected override object ConvertSetValue(object value) => value is string || value == null ? value : value.ToString();
    }
}
