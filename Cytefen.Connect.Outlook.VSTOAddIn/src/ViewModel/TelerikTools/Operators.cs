/*
 * Holds static lookup tables that translate filter choices into Cytefen query operators. The
 * tables take either the text labels shown to the user or Telerik.Windows.Data filter and logical
 * operators. Every table is a public static field, so all callers share one instance, and an entry
 * added or changed at runtime is seen everywhere.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using System.Collections.Generic;
using Cytefen.Connect.WpfControls;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.TelerikTools
{
    /// <summary>
    /// Comparison Operator Names
    /// </summary>
    internal class Operators
    {
        #region Fields

        /// <summary>
        /// The no filter
        /// </summary>
        public const string NoFilter = "No filter";

        /// <summary>
        /// The custom
        /// </summary>
        public const string Custom = "Custom";

        /// <summary>
        /// Maps seven text labels to operators, one each. NoFilter and Custom are not keys, so
        /// callers must handle those labels before a lookup. Otherwise the indexer throws
        /// KeyNotFoundException, and TryGetValue returns false.
        /// </summary>
        public static Dictionary<string, FilterOperator> TextToCytefenFilterOperator = new Dictionary
            <string, FilterOperator>
            {

                {"Contains", FilterOperator.Contains},
                {"Starts with", FilterOperator.StartsWith},
                {"Ends with", FilterOperator.EndsWith},
                {"Equals", FilterOperator.EqualTo},
                {"Not equal to", FilterOperator.NotEqualTo},
                {"Is null", FilterOperator.IsNull},
                {"Is not null", FilterOperator.IsNotNull}
            };
        /// <summary>
        /// Has eleven entries, including the four ordering comparisons that the text table lacks.
        /// Any other Telerik operator has no entry here.
        /// </summary>
        public static Dictionary
            <Telerik.Windows.Data.FilterOperator, FilterOperator> TelerikToCytefenFilterOperator
                = new Dictionary<Telerik.Windows.Data.FilterOperator, FilterOperator>
                {
                    {Telerik.Windows.Data.FilterOperator.Contains, FilterOperator.Contains},
                    {Telerik.Windows.Data.FilterOperator.StartsWith, FilterOperator.StartsWith},
                    {Telerik.Windows.Data.FilterOperator.EndsWith, FilterOperator.EndsWith},
                    {Telerik.Windows.Data.FilterOperator.IsEqualTo, FilterOperator.EqualTo},
                    {Telerik.Windows.Data.FilterOperator.IsNotEqualTo, FilterOperator.NotEqualTo},
                    {Telerik.Windows.Data.FilterOperator.IsNull, FilterOperator.IsNull},
                    {Telerik.Windows.Data.FilterOperator.IsNotNull, FilterOperator.IsNotNull},
                    {Telerik.Windows.Data.FilterOperator.IsLessThan, FilterOperator.LessThan},
                    {Telerik.Windows.Data.FilterOperator.IsLessThanOrEqualTo, FilterOperator.LessThanOrEqualTo},
                    {Telerik.Windows.Data.FilterOperator.IsGreaterThan, FilterOperator.GreaterThan},
                    {Telerik.Windows.Data.FilterOperator.IsGreaterThanOrEqualTo, FilterOperator.GreaterThanOrEqualTo}
                };

        /// <summary>
        /// Maps And to And and Or to Or. These two entries are the only logical operators this
        /// table can translate.
        /// </summary>
        public static Dictionary<Telerik.Windows.Data.FilterCompositionLogicalOperator, CombineOperator> TelerikToCytefenCombineOperator
            = new Dictionary<Telerik.Windows.Data.FilterCompositionLogicalOperator, CombineOperator>
            {
                {Telerik.Windows.Data.FilterCompositionLogicalOperator.And, CombineOperator.And},
                {Telerik.Windows.Data.FilterCompositionLogicalOperator.Or, CombineOperator.Or}
            };

        #endregion Fields
    }
}
