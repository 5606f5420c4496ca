/*
 * Builds the update string for a URL field from either a UrlValue or a plain string. The URL is
 * written with its description, when present, as "url, description". Null returns the entry with
 * FieldValue left unset, and any other type raises MetadataCoercionException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Metadata.Values;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class UrlFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value)
        {
            var fieldUpdateValues = new FieldNameAndJsonValue(
                fieldInformation.InternalName);

            if (value == null)
            {
                return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(
                    new[]
                    {
                        fieldUpdateValues,
                    });
            }

            // The first switch turns a UrlValue into a string, so the second switch handles both
            // input shapes the same way. For example, a description "Home" yields "<url>, Home",
            // while a blank description leaves just the URL.
            switch (value)
            {
                case UrlValue url:
                    value = url.Url;

                    // If the user provided a description in their UrlValue object, let's use that when forming the
                    // final string.
                    if (!string.IsNullOrWhiteSpace(url.Description))
                    {
                        value = $"{value}, {url.Description}";
                    }

                    break;
            }

            switch (value)
            {
                // A string is passed through verbatim, so a caller may supply the "url,
                // description" form directly.
                case string stringValue:

                    fieldUpdateValues.FieldValue = stringValue;
                    return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(
                        new[]
                        {
                            fieldUpdateValues,
                        });
            }

            // Reached by input that is neither a string nor a UrlValue, and also by a UrlValue
            // whose Url is null and whose description is blank.
            throw new MetadataCoercionException(
                $"Unsupported DataType for {nameof(UniversalFieldValueCoercer)}. Does not know how to coerce type: " + value?.GetType().FullName);
        }
    }
}
