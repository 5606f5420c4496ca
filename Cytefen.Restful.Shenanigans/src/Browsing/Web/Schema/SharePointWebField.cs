/*
 * Describes one queryable property as a browsing field, taking its name and its type label from
 * the schema provider. It gets its supported filter operators from SupportedFieldFilterOperators
 * according to that type label. Every field reports itself as sortable and returns no distinct
 * values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Schema
{
    internal class SharePointWebField : IBrowsingField
    {
        /// <inheritdoc />
        public string Title { get; }

        /// <inheritdoc />
        public string InternalName { get; }

        /// <inheritdoc />
        public string TypeAsString { get; }

        /// <inheritdoc />
        public bool Sortable => true;

        public SharePointWebField(string internalName, string typeAsString)
        {
            InternalName = internalName;
            // Title is the same as the internal name, because no separate display name is given.
            Title = InternalName;
            TypeAsString = typeAsString;
        }

        /// <inheritdoc />
        public Task<IReadOnlyList<DistinctValue>> GetDistinctValuesAsync(CancellationToken? cancellationToken = null)
        {
            // Completes at once with an empty list, because distinct values are not looked up for
            // these fields.
            return Task.FromResult((IReadOnlyList<DistinctValue>) new List<DistinctValue>());
        }

        /// <inheritdoc />
        public IReadOnlyList<FilterOperator> SupportedFilterOperators =>
            SupportedFieldFilterOperators.GetFilterOperators(this);
    }
}
