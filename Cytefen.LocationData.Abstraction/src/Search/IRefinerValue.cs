using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Search
{
    /// <summary>
    /// Represents a refiner value
    /// </summary>
    public interface IRefinerValue
    {
        /// <summary>
        /// Refiner group this value belongs to
        /// </summary>
        IRefinerEntry RefinerEntry { get; }

        /// <summary>
        /// Title of the value. Usually is the lookup value instead of the ID in this field. Example: Docx, Tasks, Events
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Token used by the search <see cref="Cytefen.LocationData.Abstraction.Query.IQuery"/>. Used to refine an <see cref="Cytefen.LocationData.Abstraction.Query.IQuery"/> query. Example: fileType = Docx
        /// </summary>
        string Token { get; }

        /// <summary>
        /// Value of the ID field based on the token used. Example: 1, 3, 5...
        /// </summary>
        string Value { get; }

        /// <summary>
        /// The amount of results will be returned if this filter is applied
        /// </summary>
        int Count { get; }
    }
}
