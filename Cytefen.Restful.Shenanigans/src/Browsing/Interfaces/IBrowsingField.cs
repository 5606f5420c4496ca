/*
 * Describes a field as shown while browsing a list: its title, internal name, type name, whether
 * it can be sorted, which filter operators apply, and an async way to fetch its distinct values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Interfaces
{
    public interface IBrowsingField
    {
        [NotNull] string Title { get; }

        [NotNull] string InternalName { get; }

        [NotNull] string TypeAsString { get; }
        
        bool Sortable { get; }
        
        /// <summary>
        /// The returned task may complete with null instead of a list.
        /// </summary>
        [NotNull] [ItemCanBeNull]
        Task<IReadOnlyList<DistinctValue>> GetDistinctValuesAsync(CancellationToken? cancellationToken = null);
        
        [NotNull] IReadOnlyList<FilterOperator> SupportedFilterOperators { get; }
    }
}
