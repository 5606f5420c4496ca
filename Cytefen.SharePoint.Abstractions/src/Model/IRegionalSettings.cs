/*
 * Exposes SharePoint regional settings as read-only values. They cover calendar and collation
 * choices, date, time and number formatting symbols, locale and week layout, working hours, and
 * the time zone as a nested ITimeZone.
 */
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model
{
    [PublicAPI]
    public interface IRegionalSettings
    {
        short AdjustHijriDays { get; }
        short AlternateCalendarType { get; }
        string AM { get; }
        short CalendarType { get; }
        short Collation { get; }
        int CollationLCID { get; }
        int DateFormat { get; }
        string DateSeparator { get; }
        string DecimalSeparator { get; }
        string DigitGrouping { get; }
        int FirstDayOfWeek { get; }
        short FirstWeekOfYear { get; }
        bool IsEastAsia { get; }
        bool IsRightToLeft { get; }
        bool IsUIRightToLeft { get; }
        string ListSeparator { get; }
        int LocaleId { get; }
        string NegativeSign { get; }
        int NegNumberMode { get; }
        string PM { get; }
        string PositiveSign { get; }
        bool ShowWeeks { get; }
        string ThousandSeparator { get; }
        bool Time24 { get; }
        int TimeMarkerPosition { get; }
        string TimeSeparator { get; }
        short WorkDayEndHour { get; }
        short WorkDays { get; }
        short WorkDayStartHour { get; }

        /// <summary>
        /// The time zone is a separate object, so its bias values are read through ITimeZone rather
        /// than here.
        /// </summary>
        ITimeZone TimeZone { get; }
    }
}
