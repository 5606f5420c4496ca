using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// Delete handler base
    /// </summary>
    public interface IDelete
    {
        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="item">Item to delete</param>
        /// <returns></returns>
        [NotNull]
        Task Delete(IHandlerItem item);
    }
}
