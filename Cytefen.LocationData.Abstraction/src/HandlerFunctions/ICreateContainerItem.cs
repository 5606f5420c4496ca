using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// Create item handler base
    /// </summary>
    public interface ICreateContainerItem
    {
        /// <summary>
        /// Creates the item and returns a <see cref="IContainerLocationItem"/> pointing to the new item
        /// </summary>
        /// <param name="parentContainer">Parent container</param>
        [NotNull]
        [ItemNotNull]
        Task<IContainerLocationItem> CreateItem(IContainerLocation parentContainer = null);
    }
}
