/*
 * Names SharePoint field kinds with explicit numbers, so a raw kind such as IField.FieldTypeKind
 * can be cast to this enum.
 */
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model
{
    /// <summary>
    /// The SharePoint field types.
    /// </summary>
    [PublicAPI]
    // ReSharper disable InconsistentNaming
    public enum SharePointFieldType
    {
        AllDayEvent = 29,
        Attachments = 19,
        Boolean = 8,
        Calculated = 17,
        Choice = 6,
        Computed = 12,
        ContentTypeId = 25,
        Counter = 5,
        CrossProjectLink = 22,
        Currency = 10,
        DateTime = 4,
        Error = 24,
        File = 18,
        Geolocation = 31,
        GridChoice = 16,
        Guid = 14,
        Integer = 1,
        Invalid = 0,
        Location = 33,
        Lookup = 7,
        MaxItems = 34,
        ModStat = 23,
        MultiChoice = 15,
        Note = 3,
        Number = 9,
        OutcomeChoice = 32,
        PageSeparator = 26,
        Recurrence = 21,
        Text = 2,
        ThreadIndex = 27,
        Threading = 13,
        URL = 11,
        /// <summary>
        /// Url and ComputedField are aliases of URL and Computed, so each pair compares equal and
        /// ToString may return either name.
        /// </summary>
        Url = URL,
        ComputedField = Computed,
        /// <summary>
        /// Thumbnail shares the value 34 with MaxItems, so a kind of 34 matches both names and
        /// cannot tell them apart.
        /// </summary>
        Thumbnail = 34,
        User = 20,
        WorkflowEventType = 30,
        WorkflowStatus = 28,
    }
    // ReSharper restore InconsistentNaming
}
