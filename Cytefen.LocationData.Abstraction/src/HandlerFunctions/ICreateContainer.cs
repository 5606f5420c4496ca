using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// Create folder handler base
    /// </summary>
    public interface ICreateContainer
    {
        /// <summary>
        /// Creates the folder and returns an <see cref="IContainerLocation"/> pointing to the new folder
        /// </summary>
        /// <param name="parentContainer">Parent container</param>
        [NotNull]
        [ItemNotNull]
        Task<IContainerLocation> CreateContainer(IContainerLocation parentContainer = null);
    }
}
