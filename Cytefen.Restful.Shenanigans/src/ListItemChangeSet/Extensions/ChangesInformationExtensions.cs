/*
 * Extension helpers for an item's change records from the change feed. GroupItemChangesById splits
 * a mixed feed into one list per item id, sorted by change number. The predicate helpers then
 * classify each item's list, and GetChangeTimeRange bounds it in time. The delete and move-away
 * checks look only at the newest change. The add and move-into checks accept a match anywhere in
 * the list, so one list can satisfy more than one predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;
using Cytefen.Restful.Shenanigans.Information.Changes.Interfaces;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Extensions
{
    internal static class ChangesInformationExtensions
    {
        public static IReadOnlyList<(int ItemId, List<IChangesListItemInformation> Changes)> GroupItemChangesById(this IReadOnlyList<IChangesListItemInformation> changeCollection)
        {
            Guard.IsNotNull(changeCollection,
                            nameof(changeCollection));

            // Groups appear in the order each id is first seen, and each group is sorted ascending
            // by ChangeNumber. For example, changes (id 5, #9), (id 3, #2) and (id 5, #4) become
            // [(5, [#4, #9]), (3, [#2])]. OrderBy is stable, so equal change numbers keep their
            // input order.
            return changeCollection.GroupBy((i) => { return i.ItemId; }).Select((k) => { return (ItemId: k.Key, Changes: k.OrderBy((o) => { return o.ChangeNumber; }).ToList()); }).ToList();
        }

        public static bool IsDeletedItemChanges(this IReadOnlyList<IChangesListItemInformation> changeCollection)
        {
            Guard.IsNotNull(changeCollection,
                            nameof(changeCollection));

            // Only the change with the highest ChangeNumber decides the result, so an item deleted
            // and then re-added reads as not deleted. An empty list gives a null from
            // LastOrDefault, and null never equals DeleteObject, so the result is false.
            return changeCollection.OrderBy((o) => { return o.ChangeNumber; }).LastOrDefault()?.ChangeType == ChangeResponseType.DeleteObject;
        }

        public static bool IsMoveAwayItemChanges(this IReadOnlyList<IChangesListItemInformation> changeCollection)
        {
            Guard.IsNotNull(changeCollection,
                            nameof(changeCollection));

            // Same newest-change rule as the delete check. For an empty list it also returns
            // false.
            return changeCollection.OrderBy((o) => { return o.ChangeNumber; }).LastOrDefault()?.ChangeType == ChangeResponseType.MoveAway;
        }

        public static bool IsMoveIntoItemChanges(this IReadOnlyList<IChangesListItemInformation> changeCollection)
        {
            Guard.IsNotNull(changeCollection,
                            nameof(changeCollection));

            // Unlike the delete and move-away checks, this one is true if any change in the list
            // is a MoveInto, whatever its position.
            return changeCollection.Any((c) => { return c.ChangeType == ChangeResponseType.MoveInto; });
        }

        public static bool IsAddItemChanges(this IReadOnlyList<IChangesListItemInformation> changeCollection)
        {
            Guard.IsNotNull(changeCollection,
                            nameof(changeCollection));

            return changeCollection.Any((c) => { return c.ChangeType == ChangeResponseType.Add; });
        }

        public static (DateTime Earliest, DateTime Latest) GetChangeTimeRange(this IReadOnlyList<IChangesListItemInformation> currentItemChanges)
        {
            Guard.IsNotNull(currentItemChanges,
                            nameof(currentItemChanges));
            // The empty check rejects the list with an ArgumentException before Min and Max run,
            // since they would otherwise throw InvalidOperationException on an empty sequence.
            Guard.IsNotEmpty(currentItemChanges,
                             nameof(currentItemChanges));

            DateTime earliest = currentItemChanges.Min((i) => i.Time);
            DateTime latest = currentItemChanges.Max((i) => i.Time);

            return (earliest, latest);
        }
    }
}
