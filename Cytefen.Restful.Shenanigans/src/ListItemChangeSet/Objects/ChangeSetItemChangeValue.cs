/*
 * Immutable value for one field in a change: its name, its before and after values (either may be
 * null), and whether the values were withheld.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Objects
{
    public class ChangeSetItemChangeValue: IChangeSetItemChangeValue
    {
        public ChangeSetItemChangeValue([NotNull] string fieldName,
                                        [CanBeNull] object? beforeValue,
                                        [CanBeNull] object? afterValue,
                                        bool omitted = false)
        {
            Guard.IsNotNull(fieldName,
                            nameof(fieldName));

            FieldName = fieldName;
            BeforeValue = beforeValue;
            AfterValue = afterValue;
            // Omitted defaults to false. When it is true, both values are null because they were
            // withheld, not because the field was empty.
            Omitted = omitted;
        }


        public string FieldName { get; }
        public object? BeforeValue { get; }
        public object? AfterValue { get; }
        public bool Omitted { get; }
    }
}
