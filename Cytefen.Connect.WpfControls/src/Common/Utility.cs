using System;
using System.Globalization;
using Cytefen.Connect.Resources.Resources;

namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// Date and time display in the user's chosen time format (the TimeFormat setting: 24-hour or 12-hour).
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The user's time format setting, set when the settings are loaded.
        /// </summary>
        public static string TimeFormat { get; set; }

        /// <summary>
        /// The language code of the user interface (e.g. "en", "no"); it selects the culture of the
        /// shared resources (CytefenResource) the controls show.
        /// </summary>
        public static string Culture
        {
            get => CytefenResource.Culture?.Name;
            set => CytefenResource.Culture = string.IsNullOrEmpty(value) ? null : new CultureInfo(value);
        }

        /// <summary>
        /// Formats a date and time as the short date of the current culture followed by the time,
        /// in 24-hour form when timeFormat is the 24-hour option and in 12-hour form otherwise.
        /// A UTC value (toLocalTime) is first turned into local time.
        /// </summary>
        public static string DateTimeFormat(DateTime dateTime, string timeFormat, bool toLocalTime)
        {
            if (toLocalTime)
                dateTime = dateTime.ToLocalTime();

            var timePattern = string.Equals(timeFormat, CytefenResource.Settings_Option_24Hours, StringComparison.OrdinalIgnoreCase)
                ? "HH:mm"
                : "h:mm tt";
            return dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + timePattern, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The format string of a date column in the grid: the short date of the given culture
        /// (e.g. "nb-NO") and the time in the user's TimeFormat, as "{0:pattern}".
        /// </summary>
        public static string GetdateFormat(string culture)
        {
            var cultureInfo = string.IsNullOrEmpty(culture) ? CultureInfo.CurrentCulture : new CultureInfo(culture);
            var timePattern = string.Equals(TimeFormat, CytefenResource.Settings_Option_24Hours, StringComparison.OrdinalIgnoreCase)
                ? "HH:mm"
                : "h:mm tt";
            return "{0:" + cultureInfo.DateTimeFormat.ShortDatePattern + " " + timePattern + "}";
        }
    }
}
