/*
 * Groups an item's versions by their exact Created timestamp, so versions saved at the same
 * instant can be treated as one step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Extensions
{
    internal static class ItemVersionExtensions
    {
        public static IReadOnlyList<(DateTime CreatedTime, List<IItemVersionInformation> Versions)> GroupItemVersionsByTime(this IReadOnlyList<IItemVersionInformation> changeCollection)
        {
            Guard.IsNotNull(changeCollection,
                            nameof(changeCollection));

            // Groups appear in order of first occurrence, and each group is sorted ascending by
            // VersionNumber. Timestamps must match exactly, including sub-second parts, to share a
            // group.
            return changeCollection.GroupBy((i) => { return i.Created; }).Select((k) => { return (CreatedTime: k.Key, Versions: k.OrderBy((o) => o.VersionNumber).ToList()); }).ToList();
        }
    }
}
