/*
 * Exception for a failed save that keeps the IHandlerItem and any inner exception.
 */
using System;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.Abstraction.Exceptions
{
    public class SaveHandlerItemException : Exception
    {
        /// <summary>
        /// A null message leaves only the fixed prefix and newline, because concatenating null adds
        /// nothing.
        /// </summary>
        public SaveHandlerItemException(IHandlerItem item, string message = null, Exception innerException = null) : base($"Error saving handler item.\n" + message, innerException)
        {
            Item = item;
        }

        public IHandlerItem Item { get; }
    }
}
