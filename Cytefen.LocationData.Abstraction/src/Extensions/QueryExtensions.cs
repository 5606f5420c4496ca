/*
 * Extension methods that run paged queries or full reads through the location's handler, casting
 * it to IQueryPaged or IReadAllPaged, which throws InvalidCastException if the handler lacks that
 * function.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Query;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class QueryExtensions
    {
        [NotNull]
        public static Task<IPagedResult> QueryPaged([NotNull] this IContainerLocation containerLocation, IQuery query, IScope scope = null)
        {
            if (containerLocation == null)
                throw new ArgumentNullException(nameof(containerLocation));

            // With no scope given, the location itself becomes the scope when it implements
            // IScope; otherwise null is passed on to the handler.
            scope = scope ?? containerLocation as IScope;

            return ((IQueryPaged)containerLocation.Handler).QueryPaged(query, scope);
        }

        [NotNull]
        public static Task<IPagedResult> ReadAll([NotNull] this IContainerLocation containerLocation, int pageSize = 30)
        {
            if (containerLocation == null)
                throw new ArgumentNullException(nameof(containerLocation));

            // The location is passed as the parent container, and pageSize defaults to 30, the
            // same default IReadAllPaged declares.
            return ((IReadAllPaged)containerLocation.Handler).ReadAll(containerLocation, pageSize);
        }
    }
}
