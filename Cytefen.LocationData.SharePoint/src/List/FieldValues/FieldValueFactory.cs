/*
 * Maps the type name of a SharePoint field to the value class that converts its row values and set
 * values, so each item field gets its converter when it is created.
 */
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Picks the value class for a list field by its type name.
    /// </summary>
    internal static class FieldValueFactory
    {
        public static ISharePointFieldValue CreateFieldValue(ISharePointField field, SharePointBaseListItem item)
        {
            // Matching is by exact, case-sensitive string, so a type name spelled any other way
            // falls through to text.
            switch (field.TypeAsString)
            {
                case "Counter":
                case "Integer":
                    return new CounterFieldValue(field, item);
                case "Number":
                case "Decimal":
                case "Double":
                case "Currency":
                    return new NumberFieldValue(field, item);
                case "DateTime":
                    return new DateTimeFieldValue(field, item);
                case "Boolean":
                    return new BooleanFieldValue(field, item);
                // Single and multi lookups share one class, which picks one id or a list of ids
                // from the field's AllowMultipleValues when the value is written.
                case "Lookup":
                case "LookupMulti":
                    return new LookupFieldValue(field, item);
                case "User":
                case "UserMulti":
                    return new UserFieldValue(field, item);
                case "TaxonomyFieldType":
                case "TaxonomyFieldTypeMulti":
                    return new TaxonomyFieldValue(field, item);
                case "MultiChoice":
                    return new MultiChoiceFieldValue(field, item);
                case "URL":
                    return new UrlFieldValue(field, item);
                case "FileContent":
                    return new FileContentFieldValue(field, item);
                case "DocLink":
                    return new DocLinkFieldValue(field, item);
                // Any type name not listed here, such as Text or Choice, gets the text value
                // class.
                default:
                    return new TextFieldValue(field, item);
            }
        }
    }
}
