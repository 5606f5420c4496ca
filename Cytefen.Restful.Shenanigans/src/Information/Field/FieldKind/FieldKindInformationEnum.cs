/*
 * Field kinds, each with an explicit number from Invalid 0 to MaxItems 31, so every value is fixed
 * by its number and not by its place in the list. The warning suppressions cover the naming style
 * and members that nothing references.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Field.FieldKind;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
internal enum FieldKindInformationEnum
{
    Invalid = 0,
    Integer = 1,
    Text = 2,
    Note = 3,
    DateTime = 4,
    Counter = 5,
    Choice = 6,
    Lookup = 7,
    Boolean = 8,
    Number = 9,
    Currency = 10,
    /// <summary>
    /// URL keeps its uppercase name and the number 11.
    /// </summary>
    URL = 11,
    Computed = 12,
    Threading = 13,
    Guid = 14,
    MultiChoice = 15,
    GridChoice = 16,
    Calculated = 17,
    File = 18,
    Attachments = 19,
    User = 20,
    Recurrence = 21,
    CrossProjectLink = 22,
    ModStat = 23,
    Error = 24,
    ContentTypeId = 25,
    PageSeparator = 26,
    ThreadIndex = 27,
    WorkflowStatus = 28,
    AllDayEvent = 29,
    WorkflowEventType = 30,
    /// <summary>
    /// MaxItems is the last number, 31.
    /// </summary>
    MaxItems = 31
}
