/*
 * Converts a value for a number field to a double, scales it by 100 when the field is shown as a
 * percentage, and formats it with the culture from the list's regional settings. Null or blank
 * strings fall back to the field's DefaultValue. Values that cannot be converted raise
 * MetadataCoercionException. The static Instance provides a shared object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class NumberFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        [NotNull]
        public static NumberFieldValueCoercer Instance { get; } = new NumberFieldValueCoercer();

        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value)
        {
            var doubleValue = ConvertValueToDouble(value);
            // Scaling applies only to converted values, never to the DefaultValue fallback; e.g.
            // 0.25 on a percentage field becomes 25 before formatting.
            if (doubleValue != null && fieldInformation.ShowAsPercentage)
            {
                doubleValue *= 100;
            }

            var culture = SharePointRegionalSettingsToCultureInfoHelper.GetOrParse(regionalSettings);
            // The culture decides the decimal separator, so 1.5 is written as "1,5" under a
            // culture that uses a comma.
            var parsed = doubleValue?.ToString(culture) ?? fieldInformation.DefaultValue;
            var fieldUpdateValues = new FieldNameAndJsonValue(
                fieldInformation.InternalName)
            {
                FieldValue = parsed,
            };

            return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(
                new []
                {
                    fieldUpdateValues,
                });
        }

        private static double? ConvertValueToDouble(object? value)
        {
            switch (value)
            {
                case null:
                // Blank strings count as no value here, unlike in IntegerFieldValueCoercer, so
                // whitespace input takes the DefaultValue path instead of failing conversion.
                case string stringValue when string.IsNullOrWhiteSpace(stringValue):
                    return null;
                case IConvertible convertible:
                    try
                    {
                        return Convert.ToDouble(convertible);
                    }
                    catch (Exception exception)
                    {
                        throw new MetadataCoercionException(
                            "NumberFieldValueCoercer could not convert IConvertible-value: "
                            + value.GetType().FullName + " to Double. See Inner Exception for Details.",
                            exception);
                    }
            }

            // Reached only by non-null values that do not implement IConvertible.
            throw new MetadataCoercionException(
                "NumberFieldValueCoercer could not convert value of type: "
                + value.GetType().FullName + " to Double. Does not know how.");
        }
    }
}
