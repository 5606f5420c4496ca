/*
 * Builds the JSON body of a filter-data request. The constructor fixes the field name, ViewXml may
 * be set afterwards, and CreateRequestBody serializes both, with the request type, into a compact
 * object under a single "parameters" key.
 */
using System.Xml.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.RenderList.Objects
{
    /// <summary>
    /// The body of a RenderListFilterData request (SP.RenderListFilterDataParameters): the field whose
    /// values are listed and, optionally, the view whose query limits them.
    /// </summary>
    [PublicAPI]
    public class RenderListFieldFilterDataProviderParameters
    {
        public RenderListFieldFilterDataProviderParameters([NotNull] string fieldInternalName)
        {
            FieldInternalName = fieldInternalName;
        }

        [NotNull]
        public string FieldInternalName { get; }

        [CanBeNull]
        public XElement ViewXml { get; set; }

        [NotNull]
        public string CreateRequestBody()
        {
            // ExcludeFieldFilteringHtml is always sent as true; no property changes it.
            var parameters = new JObject
            {
                ["__metadata"] = new JObject { ["type"] = "SP.RenderListFilterDataParameters" },
                ["FieldInternalName"] = FieldInternalName,
                ["ExcludeFieldFilteringHtml"] = true
            };

            // Null view XML leaves the key out entirely; otherwise the element is sent as one
            // unindented string.
            if (ViewXml != null)
            {
                parameters["ViewXml"] = ViewXml.ToString(SaveOptions.DisableFormatting);
            }

            return new JObject { ["parameters"] = parameters }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
