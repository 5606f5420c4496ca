/*
 * Decides which filter operators a field offers. A small set of SharePoint internal names is
 * checked first, and each is mapped onto a type's operator set; every other field is looked up by
 * its TypeAsString. Both lookups are exact, case-sensitive string matches. An unrecognized type
 * yields an empty list, so the public method never returns null.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Schema
{
    /// <summary>
    /// Determine available filter operators per field.
    /// </summary>
    internal class SupportedFieldFilterOperators
    {
        /// <summary>
        /// Get all supported filter operators for the given field.
        /// </summary>
        /// <param name="fieldInformation">Field to support a filter on.</param>
        /// <returns>A list containing supported filter operators.</returns>
        public static IReadOnlyList<FilterOperator> GetFilterOperators(FieldInformation fieldInformation)
        {
            var operatorsForName = GetByName( fieldInformation.InternalName );
            // For example, FileLeafRef gets the Text operators whatever its own type string is,
            // while a field named Title of type Text reaches GetByType through the null returned
            // by GetByName.
            return operatorsForName ?? GetByType( fieldInformation.TypeAsString );
        }

        [CanBeNull]
        private static IReadOnlyList<FilterOperator> GetByName( string internalName)
        {
            // A null internal name falls to default and returns null, which hands the decision to
            // the type lookup.
            switch (internalName)
            {
                // These file and title link columns are treated as text, so they gain Contains and
                // BeginsWith.
                case "FileLeafRef":
                case "FileRef":
                case "DocIcon":
                case "LinkTitleNoMenu":
                case "LinkTitle":
                case "LinkTitle2":
                case "LinkFilenameNoMenu":
                case "LinkFilename":
                case "LinkFilename2":
                    return GetByType("Text");

                // Content type columns are filtered like lookups: equality, null checks and In
                // only.
                case "ContentType":
                case "ContentTypeId":
                    return GetByType("Lookup");

                default:
                    return null;
            }
        }

        private static IReadOnlyList<FilterOperator> GetByType( string typeAsString)
        {
            // Each call returns a newly allocated collection, and a null type falls to the default
            // case.
            switch (typeAsString)
            {
                // Counter, number and date columns get the ordering comparisons but not Contains
                // or BeginsWith.
                case "Counter":
                case "Number":
                case "DateTime":
                    return new[]
                           {
                               FilterOperator.Equals,
                               FilterOperator.GreaterThan,
                               FilterOperator.GreaterThanOrEqual,
                               FilterOperator.IsNotNull,
                               FilterOperator.IsNull,
                               FilterOperator.LessThan,
                               FilterOperator.LessThanOrEqual,
                               FilterOperator.NotEquals,
                               FilterOperator.In
                           };

                // Note columns get Contains and the null checks, but not Equals or In.
                case "Note":
                    return new[]
                           {
                               FilterOperator.Contains,
                               FilterOperator.IsNotNull,
                               FilterOperator.IsNull
                           };

                case "Text":
                case "CytefenLookup":
                    return new[]
                           {
                               FilterOperator.Equals,
                               FilterOperator.NotEquals,
                               FilterOperator.Contains,
                               FilterOperator.BeginsWith,
                               FilterOperator.IsNotNull,
                               FilterOperator.IsNull,
                               FilterOperator.In
                           };

                // Boolean, lookup, choice, calculated and taxonomy types get equality, null checks
                // and In, but no ordering and no text matching.
                case "Boolean":
                case "Lookup":
                case "Choice":
                case "Calculated":
                case "LookupMulti":
                case "MultiChoice":
                case "TaxonomyFieldType":
                case "TaxonomyFieldTypeMulti":
                    return new[]
                           {
                               FilterOperator.Equals,
                               FilterOperator.NotEquals,
                               FilterOperator.IsNotNull,
                               FilterOperator.IsNull,
                               FilterOperator.In
                           };

                default:
                    // The result is empty rather than null, so an unlisted type such as User, or a
                    // differently cased "text", offers no operators.
                    return new List<FilterOperator>();
            }
        }
    }
}
