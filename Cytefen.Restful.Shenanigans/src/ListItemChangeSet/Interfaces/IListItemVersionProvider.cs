using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;

/// <summary>
/// Supplies every version of an item, so that change sets can be worked out by comparing one
/// version with the next.
/// </summary>
internal interface IListItemVersionProvider
{
    /// <summary>
    /// This retrieves all the current versions of an item. (As such we can compute change sets and other deltas).
    /// </summary>
    /// <param name="itemId">An item's unique identifier.</param>
    /// <returns>The collection of all item versions for an item.</returns>
    Task<IReadOnlyList<IItemVersionInformation>> GetAllItemVersionsAsync(int itemId);
}
