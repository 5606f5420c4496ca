using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    /// <summary>
    /// The "ContentType" field takes the content type's name as text. A content type id ("0x...")
    /// given instead is sent to the ContentTypeId field, which SharePoint sets by id.
    /// </summary>
    public partial class ContentTypeFieldValueCoercer
    {
        private const string ContentTypeIdFieldName = "ContentTypeId";

        public async Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object? value)
        {
            var values = await TextFieldValueCoercer.Instance
                .GenerateFieldUpdateValuesAsync(clientProvider, targetList, fieldInformationLookup, fieldInformation, regionalSettings, value)
                .ConfigureAwait(false);

            var text = values.Count == 1 ? values[0].FieldValue : null;
            if (text != null && text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                && fieldInformationLookup.ContainsKey(ContentTypeIdFieldName))
            {
                return new[] { new FieldNameAndJsonValue(ContentTypeIdFieldName, text) };
            }

            return values;
        }
    }
}
