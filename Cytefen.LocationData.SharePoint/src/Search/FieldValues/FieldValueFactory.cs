/*
 * Picks the search field value wrapper from the field's type string. Boolean, DateTime, the four
 * numeric type names and DocIcon each map to their own class. Everything else becomes text, except
 * a field whose internal name is Path. Each call creates a new wrapper around the given field and
 * search item.
 */
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.SharePoint.Search.FieldValues
{
    internal class FieldValueFactory
    {
        public static IFieldValue CreateFieldValue(IField field, SharePointSearchBaseItem item)
        {
            IFieldValue result;

            // Matching is exact and case-sensitive, so "boolean" falls to the default branch. A
            // null type string lands there as well.
            switch(field.TypeAsString)
            {
                case "Boolean":
                    result = new BooleanFieldValue(field, item);
                    break;
                case "DateTime":
                    result = new DateFieldValue(field, item);
                    break;
                case "Integer":
                case "Decimal":
                case "Double":
                case "Number":
                    result = new NumberFieldValue(field, item);
                    break;
                case "DocIcon":
                    result = new DocIconTypeFieldValue(field, item);
                    break;
                default:
                    // The Path check only runs in the default branch. A Path field whose type is
                    // one of the listed cases gets that type's wrapper instead.
                    if (field.InternalName == "Path")
                    {
                        result = new PathFieldValue(field, item);
                    }
                    else
                    {
                        result = new TextFieldValue(field, item);
                    }

                    break;
            }
            return result;
        }
    }
}
