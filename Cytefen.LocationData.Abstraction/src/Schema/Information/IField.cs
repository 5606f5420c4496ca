using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Schema.Information
{
    public interface IField
    {
        /// <summary>
        /// Title of the field
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Internal Name of the field
        /// </summary>
        string InternalName { get; }

        /// <summary>
        /// Field type
        /// </summary>
        string TypeAsString { get; }

        /// <summary>
        /// List of choice columns
        /// </summary>
        IReadOnlyList<string> Choices { get; }

        /// <summary>
        /// If lookup field, gets the container to look up values from
        /// </summary>
        Task<IContainerLocation> GetLookupContainer();

        /// <summary>
        /// Gets if multiple values are allowed
        /// </summary>
        bool AllowMultipleValues { get; }

        /// <summary>
        /// If field is read only
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// If field is required
        /// </summary>
        bool Required { get; }

        /// <summary>
        /// If field is sortable
        /// </summary>
        bool Sortable { get; }

        /// <summary>
        /// Default value
        /// </summary>
        string DefaultValue { get; }
        
        /// <summary>
        /// List of supported filter operators
        /// </summary>
        IReadOnlyList<FilterOperator> SupportedFilterOperators { get; }
        
        /// <summary>
        /// Refiner operators this field supports, from the RefinerOperator enum.
        /// </summary>
        IReadOnlyList<RefinerOperator> SupportedRefinerOperators { get; }
    }
}
