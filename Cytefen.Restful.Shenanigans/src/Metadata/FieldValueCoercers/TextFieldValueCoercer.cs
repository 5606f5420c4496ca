/*
 * Turns any value for a text-like field into text in one update entry keyed by the field's
 * internal name. Other coercers reuse it through the shared Instance. Null becomes an empty
 * string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.MagicMirror;
using Cytefen.MagicMirror.AssemblyIndexerObjects;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class TextFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        [NotNull]
        public static TextFieldValueCoercer Instance { get; } = new TextFieldValueCoercer();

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
                fieldUpdateValues.FieldValue = string.Empty;
            }
            else
            {
                string asString;
                try
                {
                    // ValueConverter is tried first. When it reports IncompatibilityException,
                    // interpolation falls back to the value's ToString. Any other exception from
                    // the converter propagates.
                    asString = ValueConverter.ConvertValue<string>(value);
                }
                catch (IncompatibilityException)
                {
                    asString = $"{value}";
                }

                fieldUpdateValues.FieldValue = asString;
            }

            return Task.FromResult<IReadOnlyList<FieldNameAndJsonValue>>(
                new[]
                {
                    fieldUpdateValues,
                });
        }
    }
}
