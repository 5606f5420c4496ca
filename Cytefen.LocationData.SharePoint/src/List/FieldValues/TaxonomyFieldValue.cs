/*
 * Converts managed metadata values between four forms. The row's raw value is parsed into a list
 * of TaxonomyItem. A set value that is one term or a sequence of terms becomes a list. For display
 * the labels are joined with "; ", and for writing the list is reduced to term ids. Values of any
 * other type pass through each step unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Managed metadata fields as a list of TaxonomyItem (label and term id). Saved as the term
    /// ids.
    /// </summary>
    internal class TaxonomyFieldValue : BaseListFieldValue
    {
        public TaxonomyFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
            => JsonRowValues.ToList<TaxonomyItem>(rawValue);

        protected override object ConvertSetValue(object value)
        {
            switch (value)
            {
                case TaxonomyItem term:
                    return new List<TaxonomyItem> { term };
                case IEnumerable<TaxonomyItem> terms:
                    return terms.ToList();
                default:
                    return value;
            }
        }

        protected override object ToDisplayValue(object value)
            => value is IEnumerable<TaxonomyItem> terms ? string.Join("; ", terms.Select(t => t.Label)) : value;

        protected override object ToWritableValue(object value)
        {
            if (!(value is IEnumerable<TaxonomyItem> terms))
                return value;

            var termIds = terms.Select(t => t.TermID).ToList();
            if (Field.AllowMultipleValues)
                return termIds;

            // A single-value field gets only the first id; with no terms FirstOrDefault makes this
            // null.
            return termIds.FirstOrDefault();
        }
    }
}
