using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Schema.Providers
{
    /// <summary>
    /// Provides information about an <see cref="IField"/> on a location
    /// </summary>
    public interface ILocationFieldSchemaProvider
    {
        /// <summary>
        /// Gets list of all the fields available in this location
        /// </summary>
        /// <param name="location"><see cref="IContainerLocation"/> to get the fields from</param>
        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyDictionary<string, IField>> GetLocationFields(IContainerLocation location);
    }
}
