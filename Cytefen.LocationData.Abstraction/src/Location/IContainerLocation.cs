/*
 * A handler item with field values that also provides its title asynchronously.
 */
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Location
{
    public interface IContainerLocation : IHandlerItem, IFieldValuesItem
    {
        Task<string> GetTitle();
    }
}
