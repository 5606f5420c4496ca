using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.Search
{
    /// <summary>
    /// A search hit has fields and location information but no Handler, so it cannot be saved or
    /// deleted directly.
    /// </summary>
    public interface ISearchItem : IFieldValuesItem
    {
        /// <summary>
        /// Information about the current item
        /// </summary>
        ILocationInformation LocationInformation { get; }
    }
}
