/*
 * One changed field: its name is never null, its before and after values may be null, and Omitted
 * is a separate flag.
 */
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;

public interface IChangeSetItemChangeValue
{
    [NotNull]
    string FieldName { get; }

    [CanBeNull]
    object BeforeValue { get; }

    [CanBeNull]
    object AfterValue { get; }

    bool Omitted { get; }
}
