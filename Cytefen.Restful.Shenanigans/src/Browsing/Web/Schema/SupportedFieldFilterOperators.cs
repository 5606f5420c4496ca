/*
 * Decides which filter operators a field accepts from its type label, with a name-based exception
 * for Description. Fields get their labels from the schema provider's type mapping.
 */
using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Schema
{
    internal class SupportedFieldFilterOperators
    {
        public static IReadOnlyList<FilterOperator> GetFilterOperators(SharePointWebField fieldInformation)
        {
            // Description is treated as a Note field whatever type it maps to, so it allows only
            // Contains. The name match ignores case.
            if (fieldInformation.InternalName.Equals("Description", StringComparison.OrdinalIgnoreCase))
            {
                return GetByType("Note");
            }

            return GetByType(fieldInformation.TypeAsString);
        }

        private static IReadOnlyList<FilterOperator> GetByType(string typeAsString)
        {
            // The labels are matched exactly and with case, so "text" would not match "Text".
            switch (typeAsString)
            {
                case "DateTime":
                case "Number":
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
                    };
                case "Note":
                    return new[]
                    {
                        FilterOperator.Contains
                    };
                case "Text":
                    return new[]
                    {
                        FilterOperator.Equals,
                        FilterOperator.NotEquals,
                        FilterOperator.Contains,
                        FilterOperator.BeginsWith
                    };
                case "Boolean":
                    return new[]
                    {
                        FilterOperator.Equals,
                        FilterOperator.NotEquals
                    };
                // Any other label, including the "Guid" label that the schema provider produces,
                // gets an empty list, so no filter operator is offered for that field.
                default:
                    return new List<FilterOperator>();
            }
        }
    }
}
