/*
 * Handles note fields by passing every argument to the shared TextFieldValueCoercer.Instance. A
 * note value is therefore turned into text exactly as a text value is, with null becoming an empty
 * string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class NoteFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        /// <summary>
        /// Returns the text coercer's task directly, without awaiting it.
        /// </summary>
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value)
        {
            return TextFieldValueCoercer.Instance.GenerateFieldUpdateValuesAsync(
                clientProvider,
                targetList,
                fieldInformationLookup,
                fieldInformation,
                regionalSettings,
                value);
        }
    }
}
