using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Search
{
    /// <summary>
    /// Represents an group of refiner values
    /// </summary>
    public interface IRefinerEntry
    {
        /// <summary>
        /// Name of the refiner. Example: File Type
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Title of the refiner. Example: File Type
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Type of the field that was "refined"
        /// </summary>
        string TypeAsString { get; }

        /// <summary>
        /// Refiner values. Example: Docx, Pdf
        /// </summary>
        IReadOnlyList<IRefinerValue> Values { get; }
    }
}
