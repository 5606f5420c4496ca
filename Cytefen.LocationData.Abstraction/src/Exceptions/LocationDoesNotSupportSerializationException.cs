/*
 * Exception thrown by Serialize when the location itself is not an ISerializationProvider; it
 * keeps the location for the catcher.
 */
using System;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.Exceptions
{
    public class LocationDoesNotSupportSerializationException : Exception
    {
        /// <summary>
        /// A null location still builds a message, with an empty type name.
        /// </summary>
        public LocationDoesNotSupportSerializationException(IContainerLocation containerLocation) : base($"IContainerLocation of type {containerLocation?.GetType().Name} does not support serialization.")
        {
            ContainerLocation = containerLocation;
        }

        public IContainerLocation ContainerLocation { get; }
    }
}
