/*
 * Maps each FilterOperator to the CAML element name the filter builders emit for it. Builders
 * index this table directly, so an operator missing from it raises KeyNotFoundException.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions
{
    internal class CamlFilterOperators
    {
        /// <summary>
        /// Comparison operators use CAML's short names, such as Eq, Geq and Neq.
        /// </summary>
        public static readonly Dictionary<FilterOperator, string> OperatorMappings = new()
        {
            {FilterOperator.BeginsWith, "BeginsWith"},
            {FilterOperator.Contains, "Contains"},
            {FilterOperator.Equals, "Eq"},
            {FilterOperator.GreaterThanOrEqual, "Geq"},
            {FilterOperator.GreaterThan, "Gt"},
            {FilterOperator.IsNotNull, "IsNotNull"},
            {FilterOperator.IsNull, "IsNull"},
            {FilterOperator.LessThan, "Lt"},
            {FilterOperator.LessThanOrEqual, "Leq"},
            {FilterOperator.NotEquals, "Neq"},
            {FilterOperator.In, "In"},
        };
    }
}
