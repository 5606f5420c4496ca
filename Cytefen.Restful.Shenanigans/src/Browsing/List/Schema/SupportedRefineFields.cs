using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Information.Field;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Schema
{
    /// <summary>
    /// Determine if a field supports the refine operation.
    /// </summary>
    internal class SupportedRefineFields
    {

        /// <summary>
        /// Determines if the given field supports refines.
        /// </summary>
        /// <param name="fieldInformation">Information on the field.</param>
        /// <returns>Returns true if the given field supports refines, else false.</returns>
        public static bool IsRefineField(FieldInformation fieldInformation)
        {
            // Matching is ordinal and case-sensitive on the raw type name; unlike the filter
            // operators, "User" fields qualify here.
            if (RefinerFieldTypes.Contains(fieldInformation.TypeAsString))
                return true;

            // Name matching applies only to a non-blank internal name; "ContentType" qualifies
            // even if its type is not listed.
            if (!string.IsNullOrWhiteSpace(fieldInformation.InternalName) && RefinerFieldNames.Contains(fieldInformation.InternalName))
                return true;

            return false;
        }

        /// <summary>
        /// Types of fields considered for refining.
        /// </summary>
        private static readonly IReadOnlyList<string> RefinerFieldTypes = new List<string>
        {
            "DateTime",
            "Lookup",
            "LookupMulti",
            "User",
            "Choice",
            "MultiChoice",
            "CytefenLookup",
            "Text",
            "Number",
            "Boolean",
            "TaxonomyFieldType"  ,
            "TaxonomyFieldTypeMulti",
            "Calculated",
            "CytefenLookup"
        };

        /// <summary>
        /// Names of fields considered for refining.
        /// </summary>
        private static readonly IReadOnlyList<string> RefinerFieldNames = new List<string>
        {
            "ContentType"
        };
    }
}
