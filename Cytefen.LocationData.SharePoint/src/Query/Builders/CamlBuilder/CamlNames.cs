/*
 * Holds the element and attribute names that the CAML query and filter builders share. Each value
 * is converted implicitly to an XName with no namespace.
 */
using System.Xml.Linq;

namespace Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder
{
    internal static class CamlNames
    {
        public static XName FieldRef = "FieldRef";
        public static XName Value = "Value";
        public static XName Type = "Type";
        public static XName Name = "Name";
        public static XName LookupId = "LookupId";
        public static XName Integer = "Integer";
        public static XName View = "View";
        public static XName Query = "Query";
        public static XName Where = "Where";
        public static XName RowLimit = "RowLimit";
        public static XName Paged = "Paged";
        /// <summary>
        /// Used as an attribute value (Paged, LookupId) rather than as a name, so XAttribute writes
        /// its text, "TRUE".
        /// </summary>
        public static XName TrueValue = "TRUE";
        public static XName ViewFields = "ViewFields";
        public static XName Ascending = "Ascending";
        public static XName OrderBy = nameof(OrderBy);
        public static XName Scope = "Scope";
    }
}
