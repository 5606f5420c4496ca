using Cytefen.LocationData.Abstraction.Location.Serialization;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.DataSource.Functions
{
    /// <summary>
    /// SerializeExtensions.Serialize checks for this on the location itself.
    /// </summary>
    public interface ISerializationProvider
    {
        /// <summary>
        /// Returns a serializer for location informations
        /// </summary>
        [NotNull]
        ISerializer LocationInformationSerializer { get; }
    }
}
