using Cytefen.LocationData.Abstraction.HandlerFunctions;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Location
{
    /// <summary>
    /// Every item carries its own handler, which performs save, delete and create for it.
    /// </summary>
    public interface IHandlerItem : IFieldValuesItem
    {
        /// <summary>
        /// Returns a handler for the home location class
        /// </summary>
        [NotNull]
        IHandler Handler { get; }

        /// <summary>
        /// Informations about the current location
        /// </summary>
        ILocationInformation LocationInformation { get; }
    }
}
