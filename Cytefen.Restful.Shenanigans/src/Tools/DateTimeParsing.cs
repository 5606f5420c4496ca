/*
 * Coerces loosely typed values into a nullable DateTime. Strings go through culture-aware
 * DateTime.Parse, other values go through Convert.ToDateTime when they implement IConvertible, and
 * null or whitespace input becomes null. Each conversion failure is rethrown as a plain Exception
 * that names the value and keeps the original as InnerException. A pattern-based variant uses
 * ParseExact against a list of accepted formats.
 */
using System;
using System.Globalization;
using Cytefen.Restful.Shenanigans.Tools;

namespace Cytefen.Restful.Shenanigans.Tools
{
    public static class DateTimeParsing
    {
        /// <summary>
        /// Converts an arbitrary value to a DateTime. Normally useful for situations where you need to convert values expected to be DateTime but aren't guaranteed to be
        /// </summary>
        /// <returns>Null if value is null. Otherwise non-null DateTime (which may still possibly be all zero's aka 0001-01-01T12:00:00Z)</returns>
        /// <exception cref="Exception">If for any reason a non-blank conversion fails</exception>
        public static DateTime? CoerceToDateTime(object value, IFormatProvider formatProvider = default)
        {
            // A whitespace-only string is treated like null, so "  " yields null instead of a
            // parse error.
            var isBlankString = value is string stringValue && string.IsNullOrWhiteSpace(stringValue);
            if (value == null || isBlankString)
            {
                return null;
            }

            // Without a provider the current thread culture decides, so "03/04/2020" is March 4
            // under en-US but 3 April under en-GB.
            formatProvider = formatProvider ?? CultureInfo.CurrentCulture;
            // Non-string values, DateTime included, go to ConvertDateTime; a DateTime implements
            // IConvertible and comes back unchanged.
            return value is string dateTimeString
                       ? ParseDateTime(dateTimeString, formatProvider, DateTimeStyles.None)
                       : ConvertDateTime(value, formatProvider);
        }

        public static DateTime? ConvertDateTime(object maybeDateTimeObject, IFormatProvider formatProvider)
        {
            // Convert.ToDateTime throws for types such as int or bool and for unparsable strings,
            // and both cases are wrapped with the type name and the value text.
            if (maybeDateTimeObject is IConvertible convertible)
            {
                try
                {
                    return Convert.ToDateTime(convertible, formatProvider);
                }
                catch (Exception ex)
                {
                    throw new Exception($"DateTimeParser was unable to convert value object of type: {convertible.GetType().Name}, with string-value: {convertible}", ex);
                }
            }
            // Null is checked only after the IConvertible test because null never matches that
            // pattern; any other non-convertible object throws below.
            if (maybeDateTimeObject == null)
            {
                return null;
            }
            throw new Exception($"{nameof(DateTimeParsing)} was unable to convert value object of type: {maybeDateTimeObject.GetType().Name}, with string-value: {maybeDateTimeObject}. It did not implement the {nameof(IConvertible)}-interface required for such a conversion.");
        }

        public static DateTime? ParseDateTimeWithPatterns(string dateTimeString, string[] patterns, IFormatProvider formatProvider, DateTimeStyles dateTimeStyles)
        {
            if (string.IsNullOrWhiteSpace(dateTimeString))
            {
                return null;
            }
            try
            {
                // ParseExact accepts the string when it matches any one of the patterns exactly,
                // and the provider supplies culture-specific parts such as month names.
                return DateTime.ParseExact(dateTimeString, patterns, formatProvider, dateTimeStyles);
            }
            catch (Exception ex)
            {
                throw new Exception($"{nameof(DateTimeParsing)} was unable to parse string-value: {dateTimeString}.", ex);
            }
        }

        public static DateTime? ParseDateTime(string dateTimeString, IFormatProvider formatProvider, DateTimeStyles dateTimeStyles)
        {
            if (string.IsNullOrWhiteSpace(dateTimeString))
            {
                return null;
            }

            try
            {
                return DateTime.Parse(dateTimeString, formatProvider, dateTimeStyles);
            }
            catch (Exception ex)
            {
                throw new Exception($"{nameof(DateTimeParsing)} was unable to parse string-value: {dateTimeString}.", ex);
            }
        }
    }
}
