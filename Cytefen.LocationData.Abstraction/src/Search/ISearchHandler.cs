using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Query;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Search
{
    /// <summary>
    /// Supports searches
    /// </summary>
    public interface ISearchHandler
    {
        /// <summary>
        /// Executes an <see cref="IQuery"/> on the given <see cref="IScope"/>
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="scope">Scope to run in</param>
        Task<IPagedSearchResult> Search(IQuery query, IScope scope = null);
    }
}
