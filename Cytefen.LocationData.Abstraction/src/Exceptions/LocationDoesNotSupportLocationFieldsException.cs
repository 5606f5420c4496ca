/*
 * Exception thrown by GetLocationHandlerFields when the location's handler is not an
 * ILocationFieldSchemaProvider; it keeps the location for the catcher.
 */
using System;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.Exceptions
{
    public class LocationDoesNotSupportLocationFieldsException : Exception
    {
        /// <summary>
        /// A null location still builds a message, with an empty type name.
        /// </summary>
        public LocationDoesNotSupportLocationFieldsException(IContainerLocation containerLocation) : base($"IContainerLocation of type {containerLocation?.GetType().Name} does not support Location Fields.")
        {
            ContainerLocation = containerLocation;
        }

        public IContainerLocation ContainerLocation { get; }
    }
}
