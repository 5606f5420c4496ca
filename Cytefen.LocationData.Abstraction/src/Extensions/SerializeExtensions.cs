/*
 * Extension that turns a location's LocationInformation into XML through the location's own
 * serializer, throwing LocationDoesNotSupportSerializationException otherwise.
 */
using System;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.Exceptions;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Extensions
{
    public static class SerializeExtensions
    {
        [NotNull]
        public static XElement Serialize([NotNull] this IContainerLocation location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            // Here the location itself, not its Handler, must implement ISerializationProvider.
            if (location is ISerializationProvider provider)
                return provider.LocationInformationSerializer.Serialize(location.LocationInformation);

            throw new LocationDoesNotSupportSerializationException(location);
        }
    }
}
