/*
 * Field types with explicit numbers from 0 to 36, so each member keeps its value whatever its
 * place in the source. Invalid is 0, the value of an uninitialized variable. Changing any number
 * changes how stored or cast integers map back to members.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.List.Schema
{
    public enum CytefenSharePointFieldType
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
        Geolocation = 31,
        OutcomeChoice = 32,
        Location = 33,
        MaxItems = 34,
        Unknown = 35,
        CytefenLookup = 36,
    }
}
