using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Schema.Providers
{
    /// <summary>
    /// Provides information about an <see cref="IView"/>
    /// </summary>
    public interface ISearchViewSchemaProvider
    {
        /// <summary>
        /// Gets all the Views on the given scope
        /// </summary>
        /// <param name="scope">Scope to use</param>
        Task<IReadOnlyList<IView>> GetSearchViews(IScope scope = null);
    }
}
