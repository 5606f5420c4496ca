/*
 * Turns an incoming value into the text form of a boolean for one field update, returned as a
 * single-entry list in an already completed task. Strings matching a small built-in set of yes and
 * no words are checked first, ignoring case. Any other IConvertible value goes through
 * Convert.ToBoolean. A null value makes the field's DefaultValue the update value, and every other
 * input raises MetadataCoercionException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class BooleanFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        [NotNull]
        public static BooleanFieldValueCoercer Instance { get; } = new BooleanFieldValueCoercer();

        [NotNull]
        [ItemNotNull]
        private static readonly HashSet<string> BuiltInTrueStringValues = new HashSet<string>(new[] { "Ja", "Yes" }, StringComparer.OrdinalIgnoreCase);

        [NotNull]
        [ItemNotNull]
        private static readonly HashSet<string> BuiltInFalseStringValues = new HashSet<string>(new[] { "Nei", "No" }, StringComparer.OrdinalIgnoreCase);

        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(CytefenHttpClientProvider clientProvider, ISharePointList targetList, IReadOnlyDictionary<string, IField> fieldInformationLookup, IField fieldInformation, IRegionalSettings regionalSettings, object? value)
        {
            // ConvertValueToBool returns null only for a null input, and only then does the
            // field's DefaultValue apply. Otherwise the invariant culture gives "True" or "False".
            var nameAndValue = new FieldNameAndJsonValue(fieldInformation.InternalName, default) { FieldValue = ConvertValueToBool(value)?.ToString(CultureInfo.InvariantCulture) ?? fieldInformation.DefaultValue };

            IReadOnlyList<FieldNameAndJsonValue> returnValue = new[] { nameAndValue };

            return Task.FromResult(returnValue);
        }

        private static bool? ConvertValueToBool(object? value)
        {
            if (value == null)
                return default;

            // A string in neither set falls through to the IConvertible branch, so "true" is still
            // accepted by Convert.ToBoolean while "maybe" ends in the wrapped exception.
            if (value is string strVal)
            {
                if (BuiltInTrueStringValues.Contains(strVal))
                    return true;

                if (BuiltInFalseStringValues.Contains(strVal))
                    return false;
            }

            // Numbers are handled here as well: a nonzero number gives true and zero gives false.
            if (value is IConvertible convertible)
            {
                try
                {
                    var convertedBoolValue = Convert.ToBoolean(convertible);

                    return convertedBoolValue;
                }
                catch (Exception ex)
                {
                    // The original conversion error is kept as the inner exception.
                    throw new MetadataCoercionException("BooleanFieldValueCoercer could not convert IConvertible-value: " + value.GetType().FullName + " to Boolean. See Inner Exception for Details.", ex);
                }
            }

            // Only types that do not implement IConvertible reach this line.
            throw new MetadataCoercionException("BooleanFieldValueCoercer could not convert value of type: " + value.GetType().FullName + " to Boolean. Does not know how.");
        }
    }
}
