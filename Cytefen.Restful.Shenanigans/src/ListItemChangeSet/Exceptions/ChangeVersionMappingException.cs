/*
 * Exception for a list item whose changes could not be mapped to versions; it keeps the item's id
 * so callers can tell which item failed.
 */
using Cytefen.SharePoint.Abstractions.Exceptions;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Exceptions;


internal class ChangeVersionMappingException: CytefenSharePointException
{
    public ChangeVersionMappingException(int itemId,
                                         string? message)
        : base(message)
    {
        ItemId = itemId;
    }


    public int ItemId { get; }
}
