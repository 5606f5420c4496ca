/*
 * Top-level model for a list render response, together with its parser. Parse inspects the raw
 * JSON first. When the root object has a Row or row property, the body is treated as bare list
 * data and wrapped, and every other property keeps its default. Otherwise the whole body is bound
 * to this type, with ListData, ListSchema and ViewMetadata filled from nested objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    public class RenderListDataAsStreamJsonResponse
    {
        public string wpq { get; set; }
        /// <summary>
        /// Typed as object so that any JSON shape is accepted without a dedicated model.
        /// </summary>
        public object Templates { get; set; }
        public ListDataJsonResponse ListData { get; set; }
        public ListSchemaJsonResponse ListSchema { get; set; }
        public ViewSchemaJsonResponse ViewMetadata { get; set; }
        public List<ContenTypeJsonResponse> ListContentTypes { get; set; }
        public bool EnableAttachments { get; set; }
        public string BaseViewID { get; set; }
        public string ListTemplateType { get; set; }
        public string listBaseType { get; set; }
        public bool noGroupCollapse { get; set; }
        public bool InlineEdit { get; set; }
        public bool NavigateForFormsPages { get; set; }
        public object BasePermissions { get; set; }
        public bool CreatedFromExcel { get; set; }
        public bool CreatedFromExisting { get; set; }
        public bool CurrentUserIsSiteAdmin { get; set; }
        public bool IsAppWeb { get; set; }
        public bool AllowGridMode { get; set; }
        public bool inGridMode { get; set; }
        public string listTemplate { get; set; }
        /// <summary>
        /// Bound from the JSON key listName, so the property name differs from the wire name;
        /// removing the attribute would leave listId unset.
        /// </summary>
        [JsonProperty("listName")] public string listId { get; set; }
        public string rootFolder { get; set; }
        public string view { get; set; }
        public string viewTitle { get; set; }
        public string listUrlDir { get; set; }
        public string HttpPath { get; set; }
        public string HttpRoot { get; set; }
        public string NoScriptEnabled { get; set; }
        public string imagesPath { get; set; }
        public string PortalUrl { get; set; }
        public string SendToLocationName { get; set; }
        public string SendToLocationUrl { get; set; }
        public bool RecycleBinEnabled { get; set; }
        public string OfficialFileName { get; set; }
        public string OfficialFileNames { get; set; }
        public string WriteSecurity { get; set; }
        public string SiteTitle { get; set; }
        public string ListTitle { get; set; }
        public string displayFormUrl { get; set; }
        public string newFormUrl { get; set; }
        public string editFormUrl { get; set; }
        public string ctxId { get; set; }
        public string isXslView { get; set; }
        public string IsClientRendering { get; set; }
        public string CurrentUserId { get; set; }
        public bool isModerated { get; set; }
        public bool EnableRequestSignOff { get; set; }
        public bool isForceCheckout { get; set; }
        public bool EnableMinorVersions { get; set; }
        public bool verEnabled { get; set; }
        public bool recursiveView { get; set; }
        public bool WorkflowsAssociated { get; set; }
        public bool ContentTypesEnabled { get; set; }
        public bool DocumentLibraryCalloutOfficeWebAppPreviewersDisabled { get; set; }
        public int RegionalSettingsTimeZoneBias { get; set; }
        public bool NewWOPIDocumentEnabled { get; set; }
        public int NewWOPIDocumentTypes { get; set; }
        public bool canUserCreateMicrosoftForm { get; set; }
        public bool AllowCreateFolder { get; set; }
        public bool CanShareLinkForNewDocument { get; set; }
        public bool VisioDrawingCreationEnabled { get; set; }
        public int SiteTemplateId { get; set; }
        public bool TenantTagPolicyEnabled { get; set; }
        public bool WebExcludeFromOfflineClient { get; set; }
        public bool ExcludeFromOfflineClient { get; set; }

        /// <summary>
        /// Throws ArgumentException when the body is null, empty or only whitespace, before any
        /// JSON is parsed.
        /// </summary>
        internal static RenderListDataAsStreamJsonResponse Parse(string responseBody)
        {
            if (string.IsNullOrWhiteSpace(responseBody))
                throw new System.ArgumentException(nameof(responseBody));

            // Full response shape: everything is deserialized in one pass.
            if (!IsSimpleResultType(responseBody))
                return JsonConvert.DeserializeObject<RenderListDataAsStreamJsonResponse>(responseBody);

            // Bare list data: only ListData is set, so ListSchema, ViewMetadata and
            // ListContentTypes stay null and callers must check them.
            var listData = JsonConvert.DeserializeObject<ListDataJsonResponse>(responseBody);
            return new RenderListDataAsStreamJsonResponse()
            {
                ListData = listData,
            };
        }

        /// <summary>
        /// Parses the body only to check its root keys. A body that is not a JSON object, such as a
        /// top-level array, throws here from JObject.Parse. The body is parsed twice in total: once
        /// here and once by the deserializer.
        /// </summary>
        private static bool IsSimpleResultType(string responseBody)
        {
            var jsonObject = JObject.Parse(responseBody);

            // Both spellings are checked because JObject.Property matches names case-sensitively;
            // for example, a root of {"row":[...]} also counts as bare list data.
            return jsonObject.Property("Row") is not null || jsonObject.Property("row")  is not null;
        }
    }
}
