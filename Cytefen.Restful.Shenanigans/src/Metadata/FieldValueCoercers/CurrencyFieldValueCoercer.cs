/*
 * Coerces currency fields exactly as number fields, by handing every argument unchanged to the
 * shared NumberFieldValueCoercer instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class CurrencyFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(CytefenHttpClientProvider clientProvider, ISharePointList targetList, IReadOnlyDictionary<string, IField> fieldInformationLookup, IField fieldInformation, IRegionalSettings regionalSettings, object? value)
        {
            // The returned task and list are the number coercer's own, so any change in number
            // handling also applies here.
            return NumberFieldValueCoercer.Instance.GenerateFieldUpdateValuesAsync(clientProvider, targetList, fieldInformationLookup, fieldInformation, regionalSettings, value);
        }
    }
}
