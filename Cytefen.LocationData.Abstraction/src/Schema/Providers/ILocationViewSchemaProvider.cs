using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Schema.Providers
{
    /// <summary>
    /// Provides information about an <see cref="IView"/>
    /// </summary>
    public interface ILocationViewSchemaProvider
    {
        /// <summary>
        /// Gets all the Views on the given location
        /// </summary>
        /// <param name="location">Location to get the views from</param>
        /// <param name="viewType">View type to filter results by.<para><see cref="Cytefen.LocationData.Abstraction.Schema.ViewTypes.ViewTypeEdit"/></para><para><see cref="Cytefen.LocationData.Abstraction.Schema.ViewTypes.ViewTypeDisplay"/></para><para>Empty = Return all types</para></param>
        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<IView>> GetLocationViews(IContainerLocation location, string viewType = "");
    }
}
