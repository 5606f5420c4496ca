/*
 * Exception for an item that was not found, keeping the requested id; the message always starts
 * with the id line.
 */
using System;

namespace Cytefen.LocationData.SharePoint.Exceptions
{
    internal class ItemNotFoundException : Exception
    {
        public int Id { get; }

        /// <summary>
        /// A null message adds nothing after the newline, so id 7 gives "Could not find item with
        /// id: 7\n".
        /// </summary>
        public ItemNotFoundException(int id, string message = null, Exception innerException = null)
            : base($"Could not find item with id: {id}\n" + message, innerException)
        {
            Id = id;
        }
    }
}
