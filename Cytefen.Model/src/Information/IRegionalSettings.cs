using JetBrains.Annotations;

namespace Cytefen.Model.Information
{
	/// <summary>
	/// Specifies the regional settings on a SharePoint list or document library
	/// </summary>
	[PublicAPI]
	public interface IRegionalSettings
	{

		/// <summary>
		/// Gets a Short that contains the number of adjusted days ahead or back for current Hijri date as specified in the regional settings of the site.
		/// </summary>
		short AdjustHijriDays { get; }

		/// <summary>
		/// Gets a value that specifies the calendar type used for the alternative calendar.
		/// </summary>
		short AlternateCalendarType { get; }

		/// <summary>
		/// Gets the custom string for the AM designator.
		/// </summary>
		string AM { get; }

		/// <summary>
		/// Gets the calendar type.
		/// </summary>
		short CalendarType { get; }

		/// <summary>
		/// Gets a value that specifies the collation used for sorting and ordering to be used for scenarios where the user is doing a query without specifying a collation.
		/// </summary>
		short Collation { get; }

		/// <summary>
		/// Gets a Integer that specifies the LCID used for the Collation.
		/// </summary>
		int CollationLCID { get; }

		/// <summary>
		/// Gets an Integer that contains the date format for the regional settings object.
		/// </summary>
		int DateFormat { get; }

		/// <summary>
		/// Gets the string to use as a separator for date values.
		/// </summary>
		string DateSeparator { get; }

		/// <summary>
		/// Gets the string to use as the decimal separator.
		/// </summary>
		string DecimalSeparator { get; }

		/// <summary>
		/// Gets the string to use for grouping digits.
		/// </summary>
		string DigitGrouping { get; }

		/// <summary>
		/// Gets an Integer that contains the first day of the week.
		/// </summary>
		int FirstDayOfWeek { get; }

		/// <summary>
		/// Gets a value that specifies the first week of the year as defined by the rules that are defined in the regional settings.
		/// </summary>
		short FirstWeekOfYear { get; }

		/// <summary>
		/// Gets a value that specifies whether the geographical site location is set to East Asia.
		/// </summary>
		bool IsEastAsia { get; }

		/// <summary>
		/// Gets the read direction of the text.
		/// </summary>
		bool IsRightToLeft { get; }

		/// <summary>
		/// Gets a value that specifies whether the language selected for the site's user interface is read from right-to-left (RTL), for instance, working with Arabic or Hebrew.
		/// </summary>
		bool IsUIRightToLeft { get; }

		/// <summary>
		/// Gets the string to use as a list separator.
		/// </summary>
		string ListSeparator { get; }

		/// <summary>
		/// Gets an ID that corresponds to an LCID for the current selected language, defined in Winnls.h (Windows).
		/// </summary>
		int LocaleId { get; }

		/// <summary>
		/// Gets the string to use as a negative sign.
		/// </summary>
		string NegativeSign { get; }

		/// <summary>
		/// Gets the negative number mode.
		/// </summary>
		int NegNumberMode { get; }

		/// <summary>
		/// Gets the custom string for the PM designator.
		/// </summary>
		string PM { get; }

		/// <summary>
		/// Gets the string to use as a positive sign.
		/// </summary>
		string PositiveSign { get; }

		/// <summary>
		/// Gets a value that specifies whether to show week numbers.
		/// </summary>
		bool ShowWeeks { get; }

		/// <summary>
		/// Gets the string to use as a thousands separator.
		/// </summary>
		string ThousandSeparator { get; }

		/// <summary>
		/// Gets a value that specifies whether a 24-hour clock is used instead of the 12-hour clock.
		/// </summary>
		bool Time24 { get; }

		/// <summary>
		/// Gets an Integer that specifies whether to use a leading zero on hours, minutes, and seconds.
		/// </summary>
		int TimeMarkerPosition { get; }

		/// <summary>
		/// Gets the string to use as a time separator.
		/// </summary>
		string TimeSeparator { get; }

		/// <summary>
		/// Gets the hour at which a working day ends.
		/// </summary>
		short WorkDayEndHour { get; }

		/// <summary>
		/// Gets the set of selected days of the week that are considered working (or business) days.
		/// </summary>
		short WorkDays { get; }

		/// <summary>
		/// Gets the hour at which a standard working day starts.
		/// </summary>
		short WorkDayStartHour { get; }

		/// <summary>
		/// Gets a value that specifies the regional time zone.
		/// </summary>
		ITimeZone TimeZone { get; }


	}

}
