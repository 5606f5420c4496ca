/*
 * Pairs the field metadata after a change with the optional metadata before it. The nested Factory
 * builds a pair from version records by taking each version's Metadata, so the before values stay
 * null when no earlier version is given.
 */
using System.Collections.Generic;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues.Objects
{
    internal class ChangeBeforeAfterValue
    {
        public ChangeBeforeAfterValue([NotNull] IReadOnlyDictionary<string, object> afterValues,
            [CanBeNull] IReadOnlyDictionary<string, object> beforeValues = null)
        {
            Guard.IsNotNull(afterValues, nameof(afterValues));
            
            BeforeValues = beforeValues;
            AfterValues = afterValues;
        }

        /// <summary>
        /// The setters are public, so the not-null rule on AfterValues is enforced only by the
        /// constructor.
        /// </summary>
        [CanBeNull] public IReadOnlyDictionary<string, object> BeforeValues { get; set; }
        [NotNull] public IReadOnlyDictionary<string, object> AfterValues { get; set; }

        public class Factory
        {
            /// <summary>
            /// Guards only afterVersion itself. Its Metadata must also be non-null, or the
            /// constructor's guard throws.
            /// </summary>
            public static ChangeBeforeAfterValue Create(IItemVersionInformation afterVersion,
                IItemVersionInformation beforeVersion = null)
            {
                Guard.IsNotNull(afterVersion, nameof(afterVersion));

                var beforeMetadata = beforeVersion?.Metadata;
                return new ChangeBeforeAfterValue(afterVersion.Metadata, beforeMetadata);
            }
        }
    }
}
