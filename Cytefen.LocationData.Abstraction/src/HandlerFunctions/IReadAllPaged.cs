using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// ReadAll handler base
    /// </summary>
    public interface IReadAllPaged
    {
        /// <summary>
        /// Reads all child items in the current location.
        /// </summary>
        /// <param name="pageSize">The amount of records to return in <see cref="IPagedResult"/></param>
        /// <param name="parentContainer">Container to read all items in</param>
        /// <returns>Items in currect location as <see cref="IPagedResult"/></returns>
        [NotNull]
        [ItemNotNull]
        Task<IPagedResult> ReadAll(IContainerLocation parentContainer = null, int pageSize = 30);
    }
}
