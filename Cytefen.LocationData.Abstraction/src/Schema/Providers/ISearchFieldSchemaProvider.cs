using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Schema.Providers
{
    /// <summary>
    /// Provides information about an <see cref="IField"/> on a search
    /// </summary>
    public interface ISearchFieldSchemaProvider
    {
        /// <summary>
        /// Gets list of all the fields available on the curretn location
        /// </summary>
        /// <param name="scope">Scope to use</param>
        Task<IReadOnlyDictionary<string, IField>> GetSearchFields(IScope scope = null);
    }
}
