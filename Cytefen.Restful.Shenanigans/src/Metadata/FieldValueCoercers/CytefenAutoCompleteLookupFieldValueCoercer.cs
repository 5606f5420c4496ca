/*
 * Handles fields recognized as Cytefen auto-complete lookup fields by handing every argument
 * unchanged to a private static TextFieldValueCoercer. Such a field therefore receives the same
 * single text update that a plain text field would get.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class CytefenAutoCompleteLookupFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        [NotNull]
        private static TextFieldValueCoercer TextFieldValueCoercer { get; } = new TextFieldValueCoercer();

        /// <summary>
        /// No lookup ids are resolved here; the value is only turned into text, with null becoming
        /// an empty string.
        /// </summary>
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value) =>
            TextFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                clientProvider,
                targetList,
                fieldInformationLookup,
                fieldInformation,
                regionalSettings,
                value);
    }
}
