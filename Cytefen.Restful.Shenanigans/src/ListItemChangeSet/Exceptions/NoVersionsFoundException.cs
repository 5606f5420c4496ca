/*
 * Exception for a list item that has no versions; both constructors record the item id, but only
 * the first passes a message to the base exception.
 */
using Cytefen.SharePoint.Abstractions.Exceptions;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Exceptions;

internal class NoVersionsFoundException : CytefenSharePointException
{
    public NoVersionsFoundException(int itemId,
                                    string? message) : base(message)
    {
        ItemId = itemId;
    }

    public NoVersionsFoundException(int itemId)
    {
        ItemId = itemId;
    }


    public int ItemId { get; }
}
