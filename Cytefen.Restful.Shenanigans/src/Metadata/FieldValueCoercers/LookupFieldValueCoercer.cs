/*
 * Builds the update string for a lookup field from a null, a string, a sequence of strings, an int
 * or a sequence of ints. Strings are first resolved to item ids through
 * LookupFieldHelper.GetMatchingIdsAsync against the list's parent web. The ids are then formatted
 * either as a ";#"-joined multi-value string or as a single id. The private method normalizes the
 * value through successive switch statements, each narrowing the shape the next one expects, and
 * GenerateFieldUpdateValuesAsync wraps the result in a single FieldNameAndJsonValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Metadata.Helpers;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class LookupFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        /// <summary>
        /// Placeholder text written after every id in multi-value output; it is never taken from
        /// the input.
        /// </summary>
        private const string DummyDisplayValue = "Display Value";
        private const string StandardSeparator = ";#";

        [NotNull]
        private async Task<string> MakeListItemFormUpdateValueCompatibleStringValueAsync(
            [NotNull] CytefenHttpClientProvider clientProvider,
            [NotNull] ISharePointList targetList,
            [NotNull] IField fieldInformation,
            [NotNull] IRegionalSettings regionalSettings,
            object value)
        {
            // The switches run in order and each may replace value. A lone string becomes a
            // one-element array, so the next switch can resolve it as a sequence, and the resolved
            // ids then fall into the int-sequence case.
            switch (value)
            {
                case null:
                    // Null returns early as an empty string and skips all later switches.
                    return string.Empty;
                case string singleStringValue:
                    value = new[]
                    {
                        singleStringValue,
                    };
                    break;
            }

            switch (value)
            {
                case IEnumerable<string> allStrings:
                    // GetLookupIdsAsync yields an IReadOnlyList<int>, which the IEnumerable<int>
                    // case further down accepts.
                    value = await GetLookupIdsAsync(
                        clientProvider,
                        targetList,
                        fieldInformation,
                        allStrings).ConfigureAwait(false);
                    break;
            }

            switch (value)
            {
                case int singleIntValue:
                    value = new[]
                    {
                        singleIntValue,
                    };
                    break;
            }

            switch (value)
            {
                // Resolved string ids, caller-supplied int arrays or lists, and a lone int wrapped
                // above all arrive here.
                case IEnumerable<int> ids:

                    // compile our available data first
                    var allIds = ids.ToList();
                    if (allIds.Count <= 0)
                    {
                        return string.Empty; // if truly passed, the field will be empty, null does nothing
                    }

                    var sharePointCultureInfo =
                        SharePointRegionalSettingsToCultureInfoHelper.GetOrParse(regionalSettings);

                    if (fieldInformation.AllowMultipleValues)
                    {
                        // Example: ids 3 and 7 give "3;#Display Value;#7;#Display Value".
                        var multiLookupFieldUpdateString = string.Join(
                            StandardSeparator,
                            allIds.Select(id => id.ToString(sharePointCultureInfo) + ";#" + DummyDisplayValue));

                        return multiLookupFieldUpdateString;
                    }

                    // A single-value field accepts at most one id; two or more strings or ids fail
                    // here rather than being cut down to one.
                    if (allIds.Count > 1)
                    {
                        const string message =
                            "LookupFieldValueCoercer cannot coerce Multiple lookup values to non-multi-value lookup-field: ";
                        throw new MetadataCoercionException(message + fieldInformation.InternalName);
                    }

                    // Uses default interpolation formatting, so id 5 becomes "5".
                    var singleIntFieldUpdateValue = $"{allIds.First()}";

                    // the display name is not included for single values
                    return singleIntFieldUpdateValue;
            }

            // Reached by any other type, such as a long, a double or an IEnumerable<object>.
            throw new MetadataCoercionException(
                $"{nameof(LookupFieldValueCoercer)} cannot coerce lookup values from value of Type: "
                + value.GetType().Name + ", value: " + value);
        }

        /// <summary>
        /// Delegates to LookupFieldHelper with the target list's ParentWebUrl; how strings are
        /// matched to items is decided there.
        /// </summary>
        [Pure]
        [NotNull]
        [ItemNotNull]
        private Task<IReadOnlyList<int>> GetLookupIdsAsync(
            [NotNull] CytefenHttpClientProvider clientProvider,
            [NotNull] ISharePointList targetList,
            [NotNull] IField fieldInformation,
            [NotNull] IEnumerable<string> lookupValues) =>
            LookupFieldHelper.GetMatchingIdsAsync(
                clientProvider,
                targetList.ParentWebUrl,
                fieldInformation,
                lookupValues);

        /// <summary>
        /// Always yields exactly one update entry, keyed by the field's internal name; exceptions
        /// from the conversion surface through the awaited task.
        /// </summary>
        public async Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value)
        {
            var parsedLookupValueString =
                await MakeListItemFormUpdateValueCompatibleStringValueAsync(
                    clientProvider,
                    targetList,
                    fieldInformation,
                    regionalSettings,
                    value).ConfigureAwait(false);

            var fieldUpdateValues = new FieldNameAndJsonValue(
                fieldInformation.InternalName)
            {
                FieldValue = parsedLookupValueString,
            };

            return new[]
            {
                fieldUpdateValues,
            };
        }
    }
}
