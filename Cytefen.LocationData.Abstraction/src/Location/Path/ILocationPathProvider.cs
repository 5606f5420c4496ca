using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cytefen.LocationData.Abstraction.Location.Path
{
    /// <summary>
    /// Returns the path of the given location as an ordered list of items.
    /// </summary>
    public interface ILocationPathProvider
    {
        /// <summary>
        /// Builds path of the given <see cref="ILocationInformation"/>
        /// </summary>
        /// <param name="information"><see cref="ILocationInformation"/> for the location</param>
        Task<IReadOnlyList<ILocationPathItem>> GetLocationPath(ILocationInformation information);
    }
}
