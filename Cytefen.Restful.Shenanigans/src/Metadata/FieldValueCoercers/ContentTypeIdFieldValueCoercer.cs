/*
 * Coerces content type id fields exactly as text fields, by handing every argument unchanged to
 * the shared TextFieldValueCoercer instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class ContentTypeIdFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(CytefenHttpClientProvider clientProvider, ISharePointList targetList, IReadOnlyDictionary<string, IField> fieldInformationLookup, IField fieldInformation, IRegionalSettings regionalSettings, object? value)
        {
            // The returned task and list are the text coercer's own, so any change in text
            // handling also applies here.
            return TextFieldValueCoercer.Instance.GenerateFieldUpdateValuesAsync(clientProvider, targetList, fieldInformationLookup, fieldInformation, regionalSettings, value);
        }
    }
}
