/*
 * Turns one item's ordered change records into change values that carry before/after field
 * metadata taken from that item's version history. CreateChangeValueItemsAsync reduces delete and
 * move-away sets to a single bare value. Otherwise it loads all versions once and wraps them in a
 * VersionHandler, which reserves versions as they are consumed. It then walks the changes with an
 * ItemReader. Each change type picks its version differently, and reservations persist across the
 * walk, so the order of the changes decides which version each one receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Changes.Interfaces;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues.Objects;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Exceptions;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Extensions;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues
{
    internal class ChangeValueProvider
    {
        public ChangeValueProvider([NotNull] IListItemVersionProvider itemVersionProvider, [NotNull] ILogger logger)
        {
            Guard.IsNotNull(itemVersionProvider, nameof(itemVersionProvider));
            Guard.IsNotNull(logger, nameof(logger));

            _itemVersionProvider = itemVersionProvider;
            _logger = logger;
        }

        [NotNull] private readonly IListItemVersionProvider _itemVersionProvider;
        [NotNull] private readonly ILogger _logger;

        /// <summary>
        /// The ItemId of the first entry is used for every result, so all changes are assumed to
        /// belong to one item. Null or empty input throws through the guards.
        /// </summary>
        public async Task<IReadOnlyList<ChangeValueItem>> CreateChangeValueItemsAsync(IReadOnlyList<IChangesListItemInformation> itemChanges)
        {
            Guard.IsNotNull(itemChanges, nameof(itemChanges));
            Guard.IsNotEmpty(itemChanges, nameof(itemChanges));

            var itemId = itemChanges.First().ItemId;
            
            // When the set is classed as a delete, the version history is never loaded and one
            // DeleteObject value with no before/after data is returned.
            if (itemChanges.IsDeletedItemChanges())
            {
                return new List<ChangeValueItem>()
                {
                    new(itemId, Information.Changes.Enums.ChangeResponseType.DeleteObject)
                };
            }
            
            // Checked after the delete case, so a set matching both yields DeleteObject; a move
            // away also gets one bare value and needs no version lookup.
            if (itemChanges.IsMoveAwayItemChanges())
            {
                return new List<ChangeValueItem>()
                {
                    new(itemId, Information.Changes.Enums.ChangeResponseType.MoveAway)
                };
            }

            return await CreateChangeValuesAsync(itemChanges);
        }

        /// <summary>
        /// Produces one value per change, in change order. The exception is a MoveInto directly
        /// followed by a SystemUpdate: that pair yields a single MoveInto value whether or not a
        /// version matches the SystemUpdate's time.
        /// </summary>
        private async Task<IReadOnlyList<ChangeValueItem>> CreateChangeValuesAsync(IReadOnlyList<IChangesListItemInformation> itemChanges)
        {
            Guard.IsNotNull(itemChanges, nameof(itemChanges));
            Guard.IsNotEmpty(itemChanges, nameof(itemChanges));

            var firstInfo = itemChanges.First();
            var itemId = firstInfo.ItemId;

            var changeValues = new List<ChangeValueItem>();

            // Get item versions and init version handler
            var versions = new VersionHandler(await _itemVersionProvider.GetAllItemVersionsAsync(itemId));

            // Init reader for itemChanges colletcion
            var changesReader = new ItemReader<IChangesListItemInformation>(itemChanges);

            // The reader starts on the first change, and the guards ensure there is one, so
            // do/while handles it before the first ReadNext. The loop ends when ReadNext returns
            // null past the last change.
            do
            {
                var change = changesReader.Current;
                
                var response = change.ChangeType;
                var time = change.Time;

                switch (response)
                {
                    case Information.Changes.Enums.ChangeResponseType.Add:
                    {
                        // Returns the first entry of the version list only if no earlier change
                        // reserved it. A second Add therefore gets null and throws.
                        var version = versions.TakeFirst(); /*/!\ ASSUMPTION: First version is a add version /!\ */

                        if (version == null)
                        {
                            throw new ChangeVersionMappingException(itemId, "Unable to get version for add change");
                        }
                        
                        var value = ChangeBeforeAfterValue.Factory.Create(version);
                        changeValues.Add(new ChangeValueItem(itemId, response, value));
                        break;
                    }
                    case Information.Changes.Enums.ChangeResponseType.Restore:
                    {
                        // Restore reserves nothing. It reads the version stamped exactly at the
                        // change time, or else the first listed version older than that time; if
                        // neither exists, the value is null.
                        var restoreVersion = versions.GetByCurrentOrBeforeDate(time);
                        var value = restoreVersion == null ? null : ChangeBeforeAfterValue.Factory.Create(restoreVersion);
                        changeValues.Add(new ChangeValueItem(itemId, response, value));
                        break;
                    }
                    case Information.Changes.Enums.ChangeResponseType.MoveInto:
                    {
                        // If SystemUpdate follows a MoveInto the version mapping is slightly different compared to an ordinary update and therefore
                        var nextChange = changesReader.PeakNext();

                        // The following SystemUpdate is consumed here. The unreserved version
                        // stamped at its time becomes the MoveInto's after values, with no before
                        // values.
                        if (nextChange is {ChangeType: Information.Changes.Enums.ChangeResponseType.SystemUpdate})
                        {
                            // Do forward
                            changesReader.ReadNext();

                            var version = versions.TakeByDate(nextChange.Time);

                            if (version != null)
                            {
                                changeValues.Add(new ChangeValueItem(itemId, response, ChangeBeforeAfterValue.Factory.Create(version)));
                                break;
                            }
                        }
                        
                        // Fallback used when no SystemUpdate follows or no version matches its
                        // time. In the second case the SystemUpdate stays consumed and gets no
                        // value of its own.
                        var moveIntoVersion = versions.GetByCurrentOrBeforeDate(time);
                        var value = moveIntoVersion == null ? null : ChangeBeforeAfterValue.Factory.Create(moveIntoVersion);
                        changeValues.Add(new ChangeValueItem(itemId, response, value));
                        break;
                    }
                    case Information.Changes.Enums.ChangeResponseType.SystemUpdate:
                    case Information.Changes.Enums.ChangeResponseType.Update:
                    {
                        // Reserves the first unreserved version whose Modified equals the change
                        // time exactly, so two updates at the same instant map to two different
                        // versions. The before version is the entry just ahead in the list: index
                        // 3 pairs with index 2, and index 0 has no before.
                        var afterVersion = versions.TakeByDate(time);
                        var beforeVersion = afterVersion == null ? null : versions.GetVersionBefore(afterVersion);

                        var value = afterVersion == null ? null : ChangeBeforeAfterValue.Factory.Create(afterVersion, beforeVersion);
                        changeValues.Add(new ChangeValueItem(itemId, response, value));
                        break;
                    }
                    case Information.Changes.Enums.ChangeResponseType.Rename:
                    {
                        // Rename reads the first version without reserving it and uses only its
                        // FileRef and FileDirRef, as after values with no before.
                        var version = versions.GetFirst();
                        var valueDictionary = version == null ? null : CreateRenameChangeMetadata(version);
                        var value = valueDictionary == null ? null : new ChangeBeforeAfterValue(valueDictionary);
                        changeValues.Add(new ChangeValueItem(itemId, response, value));
                        break;
                    }
                    // These change types carry no before/after data.
                    case Information.Changes.Enums.ChangeResponseType.DeleteObject:
                    case Information.Changes.Enums.ChangeResponseType.MoveAway:
                    case Information.Changes.Enums.ChangeResponseType.ScopeAdd:
                    case Information.Changes.Enums.ChangeResponseType.ScopeDelete:
                    case Information.Changes.Enums.ChangeResponseType.RoleAssignmentAdd:
                    case Information.Changes.Enums.ChangeResponseType.RoleAssignmentDelete:
                        changeValues.Add(new ChangeValueItem(itemId, response));
                        break;
                    // Any other change type aborts the whole item, and the values built so far are
                    // discarded.
                    default: throw new Exception($"Not supported change type {response} for list items");
                }
            } while (changesReader.ReadNext() != null);

            return changeValues;
        }

        /// <summary>
        /// The keys are the fixed names FileRef and FileDirRef, and each value is taken directly
        /// from the version.
        /// </summary>
        private IReadOnlyDictionary<string, object> CreateRenameChangeMetadata(IItemVersionInformation versionInfo)
        {
            return new Dictionary<string, object>()
            {
                {"FileRef", versionInfo.FileRef},
                {"FileDirRef", versionInfo.FileDirRef}
            };
        }
    }
}
