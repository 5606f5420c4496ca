/*
 * Turns an incoming value into the date and time string that a field update expects.
 * DateTimeParsing.CoerceToDateTime produces a DateTime first, or null, in which case the field is
 * set to an empty string. A non-null value is converted to UTC, clamped to a fixed minimum and
 * maximum, and shifted into the site's time zone. It is then written as "yyyy-MM-dd HH:mm:ss". The
 * time zone is rebuilt from the regional settings' Bias and DaylightBias as a serialized
 * TimeZoneInfo string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class DateTimeFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        /// <summary>
        /// Filled by CreateTimeZoneInfo when DaylightBias is nonzero. {0} receives the negated Bias
        /// and {1} the negated DaylightBias inside a fixed adjustment rule.
        /// </summary>
        [NotNull]
        private const string SerializedTimeZoneWithDaylightSavingTemplate = "_;{0};_;_;_;[01:01:0001;12:31:9999;{1};[0;02:00:00;3;5;0;];[0;03:00:00;10;5;0;];];";

        /// <summary>
        /// Used when DaylightBias is zero. Only {0}, the negated Bias, is filled, and no adjustment
        /// rule is added.
        /// </summary>
        [NotNull]
        private const string SerializedTimeZoneTemplate = "_;{0};_;_;_;;";

        /// <summary>
        /// Lower bound for EnsureDateIsWithinSharePointMinMaxValues. Earlier dates are replaced by
        /// this value instead of being rejected.
        /// </summary>
        internal static readonly DateTime SharePointMinimumDateTimeValue = DateTime.Parse("1900-01-01T00:00:00.0000000Z");

        /// <summary>
        /// Upper bound for EnsureDateIsWithinSharePointMinMaxValues. Later dates are replaced by
        /// this value.
        /// </summary>
        internal static readonly DateTime SharePointMaximumDateTimeValue = DateTime.Parse("8900-12-31T00:00:00.0000000Z");

        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(CytefenHttpClientProvider clientProvider, ISharePointList targetList, IReadOnlyDictionary<string, IField> fieldInformationLookup, IField fieldInformation, IRegionalSettings regionalSettings, object? value)
        {

            // https://github.com/OfficeDev/PnP-JS-Core/blob/master/packages/sp/src/fields.ts (line 95 and down)
            // https://github.com/SharePoint/PnP-JS-Core/blob/master/packages/sp/src/utils/dateTimeFieldConverter.ts

            var convertedDateTime = DateTimeParsing.CoerceToDateTime(value);

            // CoerceToDateTime gave no date, so the field is cleared with an empty string instead
            // of raising an error.
            if (convertedDateTime == null)
            {
                var emptyReturnValue = new FieldNameAndJsonValue(fieldInformation.InternalName, default) { FieldValue = string.Empty };
                
                return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(new[] { emptyReturnValue });
            }

            var coercedDateTime = convertedDateTime.Value;

            // The null-forgiving operator only silences the compiler, because
            // AdjustTimeToMatchTimeZone still returns the UTC value unchanged when the time zone
            // is null.
            var timeZone = regionalSettings.TimeZone!;

            // The order matters: conversion to UTC comes first so the clamp compares UTC values,
            // and the time zone shift comes last. For example, 2016-11-15T09:38:42Z with a Bias of
            // -60 and a DaylightBias of 0 becomes 10:38:42, which gives "2016-11-15 10:38:42".
            var coercedDateTimeString                = CreateCorrectTimeStringForSharePoint(AdjustTimeToMatchTimeZone(EnsureDateIsWithinSharePointMinMaxValues(EnsureUTC(coercedDateTime)), timeZone), regionalSettings);

            var nameAndValue = new FieldNameAndJsonValue(fieldInformation.InternalName, default) { FieldValue = coercedDateTimeString };

            IReadOnlyList<FieldNameAndJsonValue> returnValue = new[] { nameAndValue };

            return Task.FromResult(returnValue);
        }

        /// <summary>
        /// Out-of-range dates are clamped rather than rejected, so a date in 1850 is stored as the
        /// minimum value.
        /// </summary>
        private static DateTime EnsureDateIsWithinSharePointMinMaxValues(DateTime utcDateTime)
        {
            if (utcDateTime < SharePointMinimumDateTimeValue)
                return SharePointMinimumDateTimeValue;
            if (utcDateTime > SharePointMaximumDateTimeValue)
                return SharePointMaximumDateTimeValue;

            return utcDateTime;
        }

        /// <summary>
        /// Local and Unspecified values both go through ToUniversalTime, and .NET treats an
        /// Unspecified value as local time in that call.
        /// </summary>
        private static DateTime EnsureUTC(DateTime dateTime)
        {
            switch (dateTime.Kind)
            {
                case DateTimeKind.Utc:
                    return dateTime;
                default:

                    // Converting to UTC is okay - even if it was unspecified.

                    return dateTime.ToUniversalTime();
            }
        }

        /// <summary>
        /// The result is a wall-clock time in the target zone, not a UTC value.
        /// </summary>
        private static DateTime AdjustTimeToMatchTimeZone(DateTime utcDateTime, ITimeZone? timeZone)
        {
            if (timeZone == null)
                return utcDateTime; // we don't modify it - then we have to assume the server has the same time zone as it was serialized at.

            var convertedTimeZoneInfo = CreateTimeZoneInfo(timeZone);

            var dateTimeTargetedAtTimeZone = TimeZoneInfo.ConvertTime(utcDateTime, convertedTimeZoneInfo);

            return dateTimeTargetedAtTimeZone;
        }

        /// <summary>
        /// Bias is negated because its sign is the opposite of the offset the serialized string
        /// expects. DaylightBias decides which of the two templates is used.
        /// </summary>
        [NotNull]
        private static TimeZoneInfo CreateTimeZoneInfo([NotNull] ITimeZone timeZone)
        {
            if (timeZone == null)
                throw new ArgumentNullException(nameof(timeZone));

            var timeZoneBiasNegated = -timeZone.Bias;

            // See: https://docs.microsoft.com/en-us/dotnet/api/system.timezoneinfo

            if (timeZone.DaylightBias != 0)
            {
                var daylightBiasNegated = -timeZone.DaylightBias;

                // Serialize the string like it's supposed to be.
                var constructedString = string.Format(SerializedTimeZoneWithDaylightSavingTemplate, timeZoneBiasNegated, daylightBiasNegated);

                var parsedTimeZoneInfo = TimeZoneInfo.FromSerializedString(constructedString);

                return parsedTimeZoneInfo;
            }

            {
                // Serialize the string like it's supposed to be.
                var constructedString = string.Format(SerializedTimeZoneTemplate, timeZoneBiasNegated);

                // A string that FromSerializedString cannot read makes this call throw, and the
                // caller does not catch it.
                var parsedTimeZoneInfo = TimeZoneInfo.FromSerializedString(constructedString);

                return parsedTimeZoneInfo;
            }
        }

        /// <summary>
        /// regionalSettings is not read. The "s" pattern is culture-invariant and gives
        /// yyyy-MM-ddTHH:mm:ss, and replacing the T yields the wanted form.
        /// </summary>
        private static string CreateCorrectTimeStringForSharePoint(DateTime dateTime, [NotNull] IRegionalSettings regionalSettings)
        {
            // The UpdateData function depends on strings that are formatted exactly like, for instance:
            // 2016-11-15 10:38:42
            return dateTime.ToString("s").Replace('T', ' ');
        }

        /// <summary>
        /// Starts from the culture for LocaleId, then copies in the site's AM and PM designators
        /// and its date and time separators.
        /// </summary>
        private static IFormatProvider CreateDateTimeFormatProvider([NotNull] IRegionalSettings regionalSettings)
        {
            // This method is intentionally left unused: the format used ignores the regional settings of the server.

            // Create a date time format information from the regional settings.
            // https://docs.microsoft.com/en-us/dotnet/api/system.globalization.datetimeformatinfo

            var culture = CultureInfo.GetCultureInfo(regionalSettings.LocaleId);

            // The clone is needed because the format info of a culture from GetCultureInfo is
            // read-only, so setting the designators on it directly would throw.
            var dateTimeFormatInfo = (DateTimeFormatInfo)culture.DateTimeFormat.Clone();

            dateTimeFormatInfo.AMDesignator     = regionalSettings.AM;
            dateTimeFormatInfo.PMDesignator     = regionalSettings.PM;

            dateTimeFormatInfo.DateSeparator    = regionalSettings.DateSeparator;
            dateTimeFormatInfo.TimeSeparator    = regionalSettings.TimeSeparator;

            return dateTimeFormatInfo;
        }
    }
}
