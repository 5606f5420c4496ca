using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Query;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// QueryPaged handler base
    /// </summary>
    public interface IQueryPaged
    {
        /// <summary>
        /// Query the location.
        /// </summary>
        /// <param name="query">The query to use</param>
        /// <param name="scope">The scope of the search</param>
        /// <returns>An <see cref="IPagedResult"/> pointing to results of the query</returns>
        [NotNull]
        [ItemNotNull]
        Task<IPagedResult> QueryPaged(IQuery query, IScope scope = null);
    }
}
