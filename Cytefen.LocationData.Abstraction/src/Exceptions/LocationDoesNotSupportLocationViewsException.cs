/*
 * Exception thrown by GetLocationHandlerViews when the location's handler is not an
 * ILocationViewSchemaProvider; it keeps the location for the catcher.
 */
using System;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.Exceptions
{
    public class LocationDoesNotSupportLocationViewsException : Exception
    {
        /// <summary>
        /// A null location still builds a message, with an empty type name.
        /// </summary>
        public LocationDoesNotSupportLocationViewsException(IContainerLocation containerLocation) : base($"IContainerLocation of type {containerLocation?.GetType().Name} does not support Location Views.")
        {
            ContainerLocation = containerLocation;
        }

        public IContainerLocation ContainerLocation { get; }
    }
}
