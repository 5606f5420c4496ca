/*
 * Builds the update string for a taxonomy field by parsing the input into GUIDs and writing each
 * one as "Label|guid", joined by ";". A string is parsed as one GUID, items of any other
 * enumerable are parsed one by one, and any other value is parsed as one GUID, all through
 * GuidFieldValueCoercer.ParseGuid. Null returns the update entry with FieldValue left unset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class TaxonomyFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        private const string DummyLabel = "Label";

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
                return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(new[]
                {
                    fieldValues,
                });
            }

            var guids = new List<Guid>();
            switch (value)
            {
                // The string case must come before the IEnumerable case, because a string is
                // itself an enumerable of characters.
                case string single:
                    guids.Add(GuidFieldValueCoercer.ParseGuid(single));
                    break;
                case IEnumerable same:
                    foreach (var one in same)
                    {
                        guids.Add(GuidFieldValueCoercer.ParseGuid(one));
                    }

                    break;
                default:
                    guids.Add(GuidFieldValueCoercer.ParseGuid(value));
                    break;
            }

            var parts = new List<string>();

            foreach (var guid in guids)
            {
                // Example: two GUIDs give "Label|<first>;Label|<second>", each in the hyphenated D
                // format; an empty sequence gives an empty string.
                parts.Add($"{DummyLabel}|{guid:D}");
            }

            fieldValues.FieldValue = string.Join(";", parts);

            return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(new[]
            {
                fieldValues,
            });
        }
    }
}
