/*
 * Turns a value for an integer field into one field update. The value is converted to Int32,
 * formatted with the culture derived from the list's regional settings, and paired with the
 * field's internal name. A null value falls back to the field's DefaultValue, and values that
 * cannot be converted raise MetadataCoercionException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class IntegerFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value)
        {
            var culture = SharePointRegionalSettingsToCultureInfoHelper.GetOrParse(regionalSettings);
            // Null input yields null from ConvertValueToInt, so the ?? falls through to
            // DefaultValue; e.g. the double 41.6 is rounded by Convert.ToInt32 to 42 and written
            // as "42".
            var parsed = ConvertValueToInt(value)?.ToString(culture) ?? fieldInformation.DefaultValue;
            var fieldUpdateValues = new FieldNameAndJsonValue(
                fieldInformation.InternalName)
            {
                FieldValue = parsed,
            };

            return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(
                new[]
                {
                    fieldUpdateValues,
                });
        }

        private static int? ConvertValueToInt(object? value)
        {
            switch (value)
            {
                case null:
                    return null;
                // Strings, numbers, booleans and other IConvertible types go through
                // Convert.ToInt32; a non-numeric string or an out-of-range number throws there and
                // is wrapped with the source type name.
                case IConvertible convertible:

                    try
                    {
                        return Convert.ToInt32(convertible);
                    }
                    catch (Exception exception)
                    {
                        throw new MetadataCoercionException(
                            "IntegerFieldValueCoercer could not convert IConvertible-value: "
                            + value.GetType().FullName + " to Int32. See Inner Exception for Details.",
                            exception);
                    }
            }

            // Reached only by non-null values that do not implement IConvertible.
            throw new MetadataCoercionException(
                "IntegerFieldValueCoercer could not convert value of type: "
                + value.GetType().FullName + " to Int32. Does not know how.");
        }
    }
}
