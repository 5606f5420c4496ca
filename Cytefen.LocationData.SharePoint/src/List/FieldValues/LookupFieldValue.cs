using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Lookup fields as a list of LookupItem (id and shown value). Saved as the looked-up item
    /// ids: one id for a single lookup, a list of ids for a multi lookup.
    /// </summary>
    internal class LookupFieldValue : BaseListFieldValue
    {
        public LookupFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
            => JsonRowValues.ToList<LookupItem>(rawValue);

        /// <summary>
        /// Takes LookupItems, item ids, or anything else the item update resolves itself (e.g. the
        /// looked-up value as text).
        /// </summary>
        protected override object ConvertSetValue(object value)
        {
            switch (value)
            {
                case LookupItem item:
                    return new List<LookupItem> { item };
                case IEnumerable<LookupItem> items:
                    return items.ToList();
                case int id:
                    return new List<LookupItem> { new LookupItem { LookupId = id } };
                case IEnumerable<int> ids:
                    return ids.Select(i => new LookupItem { LookupId = i }).ToList();
                default:
                    return value;
            }
        }

        protected override object ToDisplayValue(object value)
            => value is IEnumerable<LookupItem> items ? string.Join("; ", items.Select(i => i.LookupValue)) : value;

        protected override object ToWritableValue(object value)
        {
            if (!(value is IEnumerable<LookupItem> items))
                return value;

            var ids = items.Select(i => i.LookupId).ToList();
            if (Field.AllowMultipleValues)
                return ids;

            return ids.Count > 0 ? ids[0] : null;
        }
    }
}
