using System.Threading.Tasks;

namespace Cytefen.LocationData.Abstraction.Location
{
    /// <summary>
    /// Stored identity of a location; the parent is fetched asynchronously.
    /// </summary>
    public interface ILocationInformation
    {
        /// <summary>
        /// Type of the location
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Gets the parent location
        /// </summary>
        /// <returns></returns>
        Task<ILocationInformation> GetParentLocationInformation();
    }
}
