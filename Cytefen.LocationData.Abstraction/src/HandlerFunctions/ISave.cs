using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    /// <summary>
    /// Save handler base
    /// </summary>
    public interface ISave
    {
        /// <summary>
        /// Saves the given item
        /// </summary>
        /// <param name="item">The item to save</param>
        /// <param name="overWrite">If true, the existing item (if any) will be overwritten</param>
        /// <returns></returns>
        [NotNull]
        Task Save(IHandlerItem item, bool overWrite = false);
    }
}
