/*
 * Turns an incoming value into the hyphenated text form of a Guid for one field update, returned
 * as a single-entry list. A null value leaves FieldValue unset. A string is parsed and a Guid is
 * used as it is, while any other type raises MetadataCoercionException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class GuidFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(CytefenHttpClientProvider clientProvider, ISharePointList targetList, IReadOnlyDictionary<string, IField> fieldInformationLookup, IField fieldInformation, IRegionalSettings regionalSettings, object? value)
        {
            var nameAndValue = new FieldNameAndJsonValue(fieldInformation.InternalName, default);

            // A null value returns the entry as constructed, without assigning FieldValue.
            if (value == default)
                return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(new[] { nameAndValue });

            var guidValue = ParseGuid(value);

            // "D" writes 32 hex digits in 8-4-4-4-12 groups separated by hyphens.
            nameAndValue.FieldValue = guidValue.ToString("D");

            return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(new[] { nameAndValue });
        }

        internal static Guid ParseGuid([NotNull] object value)
        {
            switch (value)
            {
                case string strVal:
                    // This is dispatched to the string overload, where Guid.Parse throws its own
                    // exception on bad text. That exception is not wrapped in
                    // MetadataCoercionException.
                    return ParseGuid(strVal);
                case Guid guidVal:
                    return guidVal;
                default:
                    throw new MetadataCoercionException("GuidFieldValueCoercer  doesn't know how to coerce value of type: " + value.GetType().FullName);
            }
        }

        internal static Guid ParseGuid([NotNull] string value)
        {
            return Guid.Parse(value);
        }
    }
}
