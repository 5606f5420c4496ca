/*
 * Extends a change record with the item, list, unique and web ids that identify a changed list
 * item; the XML factory creates it for changes of object type Item. Shared values and their checks
 * go through the base constructor first.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;
using Cytefen.Restful.Shenanigans.Information.Changes.Interfaces;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Objects
{
    /// <inheritdoc />
    /// <summary>
    /// Information about change on list item.
    /// </summary>
    public class ChangesListItemInformation : ChangesItemInformation, IChangesListItemInformation
    {
        /// <inheritdoc />
        public ChangesListItemInformation(
            string restObjectUrl,
            string changeToken,
            ChangeResponseType changeResponseType,
            ChangeObjectType changeObjectType,
            long changeNumber,
            Guid siteId,
            Guid webId,
            DateTime time,
            DateTime updated,
            Guid uniqueId,
            int itemId,
            Guid listId) : base(restObjectUrl, changeToken, changeResponseType, changeObjectType, changeNumber, siteId, time, updated)
        {
            // Runs after the base constructor has validated the url and token. These ids are
            // stored without checks.
            ItemId = itemId;
            ListId = listId;
            UniqueId = uniqueId;
            WebId = webId;
        }

        /// <inheritdoc />
        public int ItemId { get; }

        /// <inheritdoc />
        public Guid ListId { get; }

        /// <inheritdoc />
        public Guid UniqueId { get; }

        /// <inheritdoc />
        public Guid WebId { get; }
    }
}
