using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Location.Values;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Hyperlink fields as UrlValue: the address is the row's value, the description is under
    /// "Name.desc". Saved as "address, description".
    /// </summary>
    internal class UrlFieldValue : BaseListFieldValue
    {
        public UrlFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
        {
            var url = rawValue?.ToString();
            if (string.IsNullOrWhiteSpace(url))
                return null;

            return new UrlValue(url, GetRowString(row, Field.InternalName + ".desc"));
        }

        protected override object ConvertSetValue(object value) => value is string url ? new UrlValue(url) : value;

        protected override object ToWritableValue(object value) => value is UrlValue url ? url.ToString() : value;
    }
}
