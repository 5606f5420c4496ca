/*
 * Holds one change to a list item: its mapped change type and the per-field values involved. The
 * nested Factory builds it from a ChangeValueItem and picks one of three shapes. With no
 * before/after data, it creates a change with no values. With only after values, every field is
 * reported as newly set. With both sides, each field yielded by CompareMetadata is reported with
 * its original and new value. In every shape, a field named in the omit list is still listed, but
 * its values are nulled and it is flagged as omitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues.Objects;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;
using Cytefen.Restful.Shenanigans.Information.Item.Versions;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Diff;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Objects
{
    public class ChangeSetItemChange: IChangeSetItemChange
    {
        public ChangeSetItemChange(ItemChangeType changeType,
                                   [NotNull] IReadOnlyList<ChangeSetItemChangeValue> changedValues)
        {
            Guard.IsNotNull(changedValues,
                            nameof(changedValues));

            ChangeType = changeType;
            ChangedValues = changedValues;
        }


        public ItemChangeType ChangeType { get; }
        public IReadOnlyList<IChangeSetItemChangeValue> ChangedValues { get; }


        internal class Factory
        {
            /// <summary>
            /// omitFieldValueList is matched against field names with default string equality,
            /// which is case-sensitive and ordinal.
            /// </summary>
            public static ChangeSetItemChange Create(ChangeValueItem changeValueItem,
                                                     IReadOnlyList<string> omitFieldValueList)
            {
                // The raw change type is translated to the public ItemChangeType before any
                // branching, so all three shapes carry the mapped type.
                ItemChangeType changeType = ChangeSetTypeMapping.Map(changeValueItem.ChangeType);

                // Without before/after data, the result has an empty value list rather than a null
                // one.
                if (changeValueItem.BeforeAfterValue == null)
                {
                    return Create(changeType);
                }


                ChangeBeforeAfterValue? beforeAfterValue = changeValueItem.BeforeAfterValue;

                if (beforeAfterValue == null)
                {
                    throw new Exception(message: $"ChangeItem {changeValueItem.ItemId} is not deleted, and is missing version");
                }

                IReadOnlyDictionary<string, object?>? beforeValues = beforeAfterValue.BeforeValues;
                IReadOnlyDictionary<string, object?>? afterValues = beforeAfterValue.AfterValues;


                // A missing before side means there is nothing to compare against, so the
                // after-only overload lists every field with a null before value. If afterValues
                // is also null, that overload's guard throws ArgumentNullException.
                if (beforeValues == null)
                {
                    return Create(changeType,
                                  afterValues,
                                  omitFieldValueList);
                }


                return Create(changeType,
                              beforeValues,
                              afterValues,
                              omitFieldValueList);
            }
            

            private static ChangeSetItemChange Create(ItemChangeType changeType)
            {
                return new ChangeSetItemChange(changeType,
                                               new List<ChangeSetItemChangeValue>());
            }

            /// <summary>
            /// Both sides are required here. The rows come from CompareMetadata on before against
            /// after, one per key/value entry it yields.
            /// </summary>
            private static ChangeSetItemChange Create(ItemChangeType changeType,
                                                      IReadOnlyDictionary<string, object?> beforeValues,
                                                      IReadOnlyDictionary<string, object?> afterValues,
                                                      IReadOnlyList<string> omitFieldValueList)
            {
                Guard.IsNotNull(afterValues,
                                nameof(afterValues));
                Guard.IsNotNull(beforeValues,
                                nameof(beforeValues));


                List<ChangeSetItemChangeValue> compareItemChanges = beforeValues
                                                                    .CompareMetadata(afterValues)
                                                                    .Select((k) =>
                                                                            {
                                                                                string fieldName = k.Key;
                                                                                bool omitValue = omitFieldValueList.Contains(fieldName);
                                                                                // Omitted fields keep their row, so consumers can
                                                                                // see the field changed, but both values are
                                                                                // blanked. For example, with "Secret" in the omit
                                                                                // list, the row is ("Secret", null, null, true).
                                                                                object? beforeValue = omitValue ? null : k.Value.OriginalValue;
                                                                                object? afterValue = omitValue ? null : k.Value.NewValue;

                                                                                return new ChangeSetItemChangeValue(fieldName,
                                                                                                                    beforeValue,
                                                                                                                    afterValue,
                                                                                                                    omitValue);
                                                                            })
                                                                    .ToList();

                return new ChangeSetItemChange(changeType,
                                               compareItemChanges);
            }

            private static ChangeSetItemChange Create(ItemChangeType changeType,
                                                      IReadOnlyDictionary<string, object?> afterValues,
                                                      IReadOnlyList<string> omitFieldValueList)
            {
                Guard.IsNotNull(afterValues,
                                nameof(afterValues));

                // Each after-side entry becomes one row with a null before value, in the
                // dictionary's enumeration order.
                List<ChangeSetItemChangeValue> addedItemChanges = afterValues
                                                                  .Select((k) =>
                                                                          {
                                                                              string fieldName = k.Key;
                                                                              bool omitValue = omitFieldValueList.Contains(fieldName);
                                                                              object? afterValue = omitValue ? null : k.Value;

                                                                              return new ChangeSetItemChangeValue(fieldName,
                                                                                                                  null,
                                                                                                                  afterValue,
                                                                                                                  omitValue);
                                                                          })
                                                                  .ToList();
                return new ChangeSetItemChange(changeType,
                                               addedItemChanges);
            }
        }
    }
}
