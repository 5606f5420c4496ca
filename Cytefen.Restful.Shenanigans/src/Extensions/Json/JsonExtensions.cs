/*
 * Reads named properties of a System.Text.Json JsonElement as typed values, and turns whole
 * element trees into plain CLR objects. The getters come in two families: strict ones look up
 * through GetPropertyOrException and throw when the property is absent, while the OrNull,
 * OrDefault and OrEmpty ones look up through GetPropertyOrNull and return null or nothing. Both
 * families then check the value kind and throw the matching typed exception on a mismatch. For
 * whole trees, ToSensible dispatches to ToDictionary or ToList, which call ToSensible again for
 * every child value; ToPrimitive ends the recursion at leaves, mapping numbers to int, long or
 * double and strings to DateTime, Guid or string.
 */
namespace Cytefen.Restful.Shenanigans.Extensions.Json
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json;
    using CommunityToolkit.Diagnostics;
    using JetBrains.Annotations;

    [PublicAPI]
    public static class JsonExtensions
    {
        /// <summary>
        /// TryGetProperty throws InvalidOperationException when the receiver is not a JSON object,
        /// so calling this on an array or a scalar fails before any property exception. The
        /// Undefined test treats a default JsonElement as missing. A property holding JSON null has
        /// kind Null, so it passes here and the caller's kind check rejects it: {"a":null} read
        /// with GetPropertyAsString("a") gives JsonPropertyWasNotStringException, not
        /// JsonPropertyNotFoundException.
        /// </summary>
        private static JsonElement GetPropertyOrException(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            if (!jsonElement.TryGetProperty(propertyName, out var outProperty)
                || outProperty.ValueKind == JsonValueKind.Undefined)
                throw new JsonPropertyNotFoundException(propertyName);

            return outProperty;
        }

        /// <summary>
        /// Performs no check of propertyName itself; every public caller guards it first.
        /// </summary>
        private static JsonElement? GetPropertyOrNull(
            this JsonElement jsonElement,
            string propertyName)
        {
            if (!jsonElement.TryGetProperty(propertyName, out var outProperty)
                || outProperty.ValueKind == JsonValueKind.Undefined)
                return null;

            return outProperty;
        }

        /// <exception cref="ArgumentNullException"/>       
        /// <exception cref="JsonPropertyWasNotStringException"/>
        public static string GetPropertyAsStringOrDefault(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrNull(propertyName);

            // Null is returned only when the property is absent. A property present as JSON null
            // has kind Null and falls through to the throw below, so {"a":null} does not yield
            // null here.
            if (outProperty is null)
                return null;

            if (outProperty.Value.ValueKind != JsonValueKind.String)
                throw new JsonPropertyWasNotStringException(propertyName);

            return outProperty.Value.GetString();
        }

        /// <exception cref="ArgumentNullException"/>       
        /// <exception cref="JsonPropertyWasNotStringException"/>
        [NotNull]
        public static string GetPropertyAsString(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrException(propertyName);

            if (outProperty.ValueKind != JsonValueKind.String)
                throw new JsonPropertyWasNotStringException(propertyName);

            return outProperty.GetString();
        }

        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="JsonPropertyWasNotNumberException"/>   
        public static double GetPropertyAsDouble(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrException(propertyName);

            if (outProperty.ValueKind != JsonValueKind.Number)
                throw new JsonPropertyWasNotNumberException(propertyName);

            return outProperty.GetDouble();
        }

        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="JsonPropertyWasNotNumberException"/>
        public static int GetPropertyAsInt(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrException(propertyName);

            if (outProperty.ValueKind != JsonValueKind.Number)
                throw new JsonPropertyWasNotNumberException(propertyName);

            // GetInt32 throws FormatException when the number does not fit an Int32 exactly, so
            // 1.5 and 3000000000 both fail even though their kind is Number.
            return outProperty.GetInt32();
        }

        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="JsonPropertyWasNotBooleanException"/>
        public static bool GetPropertyAsBool(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrException(propertyName);

            // JSON booleans have two value kinds rather than one, so both True and False must be
            // accepted.
            if (outProperty.ValueKind != JsonValueKind.True && outProperty.ValueKind != JsonValueKind.False)
                throw new JsonPropertyWasNotBooleanException(propertyName);

            return outProperty.GetBoolean();
        }

        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="JsonPropertyWasNotObjectException"/>
        public static JsonElement? GetPropertyAsJsonElementOrNull(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrNull(propertyName);

            if (outProperty == null)
                return null;

            // An absent property gives null, but a present value that is not an object throws,
            // including JSON null and arrays.
            if (outProperty.Value.ValueKind != JsonValueKind.Object)
                throw new JsonPropertyWasNotObjectException(propertyName);

            return outProperty;
        }

        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="JsonPropertyWasNotObjectException"/>
        public static JsonElement GetPropertyAsJsonElement(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrException(propertyName);

            if (outProperty.ValueKind != JsonValueKind.Object)
                throw new JsonPropertyWasNotObjectException(propertyName);

            return outProperty;
        }

        /// <summary>
        /// Because this method uses yield, the guards and the lookup run only when enumeration
        /// starts, not at the call. A missing or non-array property yields nothing, and non-object
        /// items are skipped silently: for [{"x":1}, 2, null] only the first item is yielded.
        /// </summary>
        [NotNull]
        public static IEnumerable<JsonElement> GetPropertyAsEnumerableOfJsonElementsOrEmpty(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrNull(propertyName);

            if (outProperty != null && outProperty.Value.ValueKind == JsonValueKind.Array)
                foreach (var jsonValue in outProperty.Value.EnumerateArray())
                {
                    if (jsonValue.ValueKind == JsonValueKind.Object)
                        yield return jsonValue;
                }
        }
        
        /// <summary>
        /// Also deferred until enumeration starts. Items are checked one at a time, so for
        /// [{"x":1}, 5] the consumer receives the first object before the second item throws
        /// JsonPropertyWasNotObjectException, which names the array property.
        /// </summary>
        [NotNull]
        public static IEnumerable<JsonElement> GetPropertyAsEnumerableOfJsonElements(
            this JsonElement jsonElement,
            [NotNull] string propertyName)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));
            Guard.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            var outProperty = jsonElement.GetPropertyOrException(propertyName);

            if (outProperty.ValueKind != JsonValueKind.Array)
                throw new JsonPropertyWasNotArrayException(propertyName);
            
            foreach (var jsonValue in outProperty.EnumerateArray())
            {
                if (jsonValue.ValueKind != JsonValueKind.Object)
                    throw new JsonPropertyWasNotObjectException(propertyName);
                
                yield return jsonValue;
            }
        }
        
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        [PureAttribute]
        [NotNull]
        public static IReadOnlyDictionary<string, object> ToDictionary(this JsonElement jsonElement)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));

            if (jsonElement.ValueKind != JsonValueKind.Object)
                throw new ArgumentException(
                    $"{nameof(JsonElement)}'s {nameof(JsonValueKind)} must be {JsonValueKind.Object}",
                    nameof(jsonElement));

            // Values are stored with the indexer rather than Add, so when the JSON repeats a
            // property name, the later occurrence in document order replaces the earlier one
            // instead of throwing. For {"a":1,"a":2}, the result maps "a" to 2.
            var propertyDict = new Dictionary<string, object>();

            var properties = jsonElement.EnumerateObject();
            foreach (var property in properties)
            {
                var key = property.Name;
                // Recursion through ToSensible converts nested objects and arrays into nested
                // dictionaries and lists of any depth.
                var value = property.Value.ToSensible();
                propertyDict[key] = value;
            }

            return propertyDict;
        }
        
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        [PureAttribute]
        [NotNull]
        public static IReadOnlyList<object> ToList(this JsonElement jsonElement)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));

            if (jsonElement.ValueKind != JsonValueKind.Array)
                throw new ArgumentException(
                    $"{nameof(JsonElement)}'s {nameof(JsonValueKind)} must be {JsonValueKind.Array}",
                    nameof(jsonElement));

            var array = jsonElement.EnumerateArray();
            var list = new List<object>();
            foreach (var item in array)
            {
                // Items keep their array order; JSON nulls become null entries, so the list length
                // always equals the array length.
                var convertedItem = item.ToSensible();
                list.Add(convertedItem);
            }

            return list;
        }
        
        [PureAttribute]
        public static object ToSensible(this JsonElement jsonElement)
        {
            // Undefined is routed through ToPrimitive, which maps it to null just as it maps Null.
            // The default branch covers only kinds outside the enum.
            switch (jsonElement.ValueKind)
            {
                case JsonValueKind.Array:
                    return jsonElement.ToList();
                case JsonValueKind.Object:
                    return jsonElement.ToDictionary();
                case JsonValueKind.Undefined:
                case JsonValueKind.String:
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False:
                case JsonValueKind.Null:
                    return jsonElement.ToPrimitive();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        [PureAttribute]
        public static object ToPrimitive(this JsonElement jsonElement)
        {
            Guard.IsNotNull(jsonElement, nameof(jsonElement));

            switch (jsonElement.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                // ToSensible never sends containers here; only a direct caller passing an object
                // or array reaches this throw.
                case JsonValueKind.Object:
                case JsonValueKind.Array:
                    throw new NotSupportedException();
                case JsonValueKind.String:
                    // GetString gives the unescaped text, which AsStringOrDateTime may turn into a
                    // DateTime or a Guid.
                    return jsonElement.GetString().AsStringOrDateTime();
                case JsonValueKind.Number:
                    return jsonElement.ToIntOrLongOrDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <see href="https://devblogs.microsoft.com/dotnet/try-the-new-system-text-json-apis/">System.Text.Json background and examples</see>
        /// <param name="jsonElement">the element that the Client has provided</param>
        /// <returns>a parsed object</returns>
        [NotNull, PureAttribute]
        public static object ToIntOrLongOrDouble(this JsonElement jsonElement)
        {
            if (jsonElement.ValueKind != JsonValueKind.Number)
                throw new ArgumentException(
                    $"{nameof(JsonElement)}'s {nameof(JsonValueKind)} must be {JsonValueKind.Number}",
                    nameof(jsonElement));
            // A decimal point marks a double; exponent forms such as 1e3 and integers beyond the
            // long range also fall back to a double below.
            if (jsonElement.GetRawText().IndexOf('.') >= 0)
            {
                return jsonElement.GetDouble();
            }

            // The value is a whole number
            if (!jsonElement.TryGetInt64(out var result))
                return jsonElement.GetDouble();
            // Whole numbers in the Int32 range come back boxed as int and larger ones as long. 42
            // returns int 42, while 3000000000 passes TryGetInt64 but fails this range test and
            // returns long.
            if (result <= int.MaxValue && result >= int.MinValue)
                return (int) result;
            return result;
        }

        [PureAttribute]
        private static object AsStringOrDateTime(this string rawString)
        {
            // JsonElement.GetString returns null only for a Null element, which ToPrimitive has
            // already handled, so this guard serves other callers.
            if (rawString == null)
                return null;
            // Only strings ending in "Z" are tried as dates; an offset such as "+01:00" stays a
            // string. With default styles, DateTime.TryParse converts a "Z" value to local time,
            // so the result's Kind is Local.
            if (rawString.EndsWith("Z") && DateTime.TryParse(rawString, out var dateTime))
            {
                return dateTime;
            }

            // A length of 36 matches the hyphenated 8-4-4-4-12 Guid form. The length test keeps
            // braced, parenthesised or plain 32-digit strings as strings, even though
            // Guid.TryParse would accept them.
            if (rawString.Length == 36 && Guid.TryParse(rawString, out var guid))
                return guid;

            return rawString;
        }
    }
}
