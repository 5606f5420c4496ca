/*
 * Translation tables from the grid's filter vocabulary to the query layer's: filter menu text,
 * Telerik filter operators and Telerik logical composition operators. QueryBuilder uses the
 * Telerik tables to build its criteria.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Query;
using Telerik.Windows.Data;
using CytefenFilterOperator = Cytefen.LocationData.Abstraction.Schema.Information.FilterOperator;
using TelerikFilterOperator = Telerik.Windows.Data.FilterOperator;

namespace Cytefen.Connect.ViewModel.TelerikTools
{
    internal class Operators
    {
        /// <summary>
        /// These two texts are not keys in TextToCytefenFilterOperator, so they must be handled
        /// before any lookup there, or the lookup throws.
        /// </summary>
        public const string NoFilter = "No filter";
        public const string Custom = "Custom";

        /// <summary>
        /// These are shared static fields, so any edit to them is seen by every caller. Keys use
        /// the default case-sensitive string comparer, so "equals" is not found. The seven entries
        /// hold no greater-than or less-than texts, so those operators cannot come from text.
        /// </summary>
        public static Dictionary<string, CytefenFilterOperator> TextToCytefenFilterOperator = new Dictionary<string, CytefenFilterOperator>
        {
            { "Contains", CytefenFilterOperator.Contains },
            { "Starts with", CytefenFilterOperator.StartsWith },
            { "Ends with", CytefenFilterOperator.EndsWith },
            { "Equals", CytefenFilterOperator.Equal },
            { "Not equal to", CytefenFilterOperator.NotEqual },
            { "Is null", CytefenFilterOperator.IsNull },
            { "Is not null", CytefenFilterOperator.IsNotNull }
        };

        /// <summary>
        /// Eleven Telerik operators are mapped. Any other member of Telerik's FilterOperator, such
        /// as DoesNotContain or IsContainedIn, is not a key and makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<TelerikFilterOperator, CytefenFilterOperator> TelerikToCytefenFilterOperator = new Dictionary<TelerikFilterOperator, CytefenFilterOperator>
        {
            { TelerikFilterOperator.Contains, CytefenFilterOperator.Contains },
            { TelerikFilterOperator.StartsWith, CytefenFilterOperator.StartsWith },
            { TelerikFilterOperator.EndsWith, CytefenFilterOperator.EndsWith },
            { TelerikFilterOperator.IsEqualTo, CytefenFilterOperator.Equal },
            { TelerikFilterOperator.IsNotEqualTo, CytefenFilterOperator.NotEqual },
            { TelerikFilterOperator.IsNull, CytefenFilterOperator.IsNull },
            { TelerikFilterOperator.IsNotNull, CytefenFilterOperator.IsNotNull },
            { TelerikFilterOperator.IsGreaterThan, CytefenFilterOperator.GreaterThan },
            { TelerikFilterOperator.IsGreaterThanOrEqualTo, CytefenFilterOperator.GreaterThanOrEqual },
            { TelerikFilterOperator.IsLessThan, CytefenFilterOperator.LessThan },
            { TelerikFilterOperator.IsLessThanOrEqualTo, CytefenFilterOperator.LessThanOrEqual }
        };

        /// <summary>
        /// Both Telerik logical operators are present, so a lookup here cannot miss.
        /// </summary>
        public static Dictionary<FilterCompositionLogicalOperator, CombineOperator> TelerikToCytefenCombineOperator = new Dictionary<FilterCompositionLogicalOperator, CombineOperator>
        {
            { FilterCompositionLogicalOperator.And, CombineOperator.And },
            { FilterCompositionLogicalOperator.Or, CombineOperator.Or }
        };
    }
}
