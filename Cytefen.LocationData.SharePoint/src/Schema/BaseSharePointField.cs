/*
 * Abstract base for SharePoint field descriptions. Subclasses must supply the type string. Unless
 * they override them, the other virtual properties stay null or false, because none of them is
 * assigned here.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Schema.List;

namespace Cytefen.LocationData.SharePoint.Schema
{
    internal abstract class BaseSharePointField
    {
        public abstract string TypeAsString { get; }

        public virtual IReadOnlyList<string> Choices { get; }

        public virtual bool AllowMultipleValues { get; }

        /// <summary>
        /// The operators are looked up from TypeAsString on every read. A subclass that overrides
        /// TypeAsString therefore also changes this list, unless it overrides this property too.
        /// </summary>
        public virtual IReadOnlyList<FilterOperator> SupportedFilterOperators => SupportedFieldFilters.GetFilterOperators(TypeAsString);

        public IReadOnlyList<RefinerOperator> SupportedRefinerOperators { get; }

        public virtual bool ReadOnly { get; }

        public virtual bool Required { get; }
    }
}
