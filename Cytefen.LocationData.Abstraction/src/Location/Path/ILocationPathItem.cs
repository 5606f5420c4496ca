using System.Threading.Tasks;

namespace Cytefen.LocationData.Abstraction.Location.Path
{
    /// <summary>
    /// One step of a location path: the location and its title.
    /// </summary>
    public interface ILocationPathItem
    {
        /// <summary>
        /// Location information for the current item
        /// </summary>
        ILocationInformation LocationInformation { get; }

        /// <summary>
        /// Title of the location
        /// </summary>
        Task<string> GetTitle();
    }
}
