/*
 * Formats a multi-choice field value as one string, with every choice enclosed by ";#" delimiters.
 * Null becomes an empty string, a single string is first split on ";#", and any sequence of
 * strings is joined. Other types raise MetadataCoercionException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class MultiChoiceFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        private const          string   MultiLookupSplitString = ";#";
        /// <summary>
        /// Array form of the separator, needed by the string.Split overload that takes string
        /// separators.
        /// </summary>
        private static readonly string[] MultiLookupSplitStrings =
        {
            MultiLookupSplitString,
        };

        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value)
        {
            var fieldValues = new FieldNameAndJsonValue(
                fieldInformation.InternalName);

            if (value == null)
            {
                fieldValues.FieldValue = string.Empty;
                return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(new[]
                {
                    fieldValues,
                });
            }

            switch (value)
            {
                case string stringValue:
                    // Splitting lets callers pass an already delimited string. RemoveEmptyEntries
                    // drops the empty pieces around a leading or trailing ";#", so ";#A;#B;#" and
                    // "A;#B" both become [A, B].
                    value = stringValue.Split(
                        MultiLookupSplitStrings,
                        StringSplitOptions.RemoveEmptyEntries);
                    break;
            }

            switch (value)
            {
                case IEnumerable<string> values:
                    // Example: [A, B] gives ";#A;#B;#". An empty sequence, including a string that
                    // splits into nothing, gives ";#;#".
                    fieldValues.FieldValue = MultiLookupSplitString
                                             + string.Join(MultiLookupSplitString, values)
                                             + MultiLookupSplitString;
                    return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(new[]
                    {
                        fieldValues,
                    });
            }

            throw new MetadataCoercionException(
                $"{nameof(MultiChoiceFieldValueCoercer)} does not know how to coerce type: " + value.GetType().FullName + ", value: " + value);
        }
    }
}
