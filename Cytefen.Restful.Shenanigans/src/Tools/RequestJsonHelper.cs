using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Cytefen.Restful.Shenanigans.Tools
{
    /* NOTE:
     * Helper class for handling common JSON-involved tasks when making REST-request. E.g. request for:
     * -Creation of new item in a specific folder
     * -Updating an item with changed metadata values
     * -etc.
     * ------
     * Error mismatch should always yield valid JSON:
     * Correct: { "SomeJsonProperty" : "Some valid JSON is here", "SomeOtherProperty" : 234 }
     * Wrong: { “SomeJsonProperty” : “Some valid JSON is here”, “SomeOtherProperty” : 234 } NOTICE: “ ”-chars are invalid, because they're not the mostly just ASCII ”-chars
     */
    [PublicAPI]
    public static class RequestJsonHelper
    {
        // Template-initialization for form-values (metadata), used for e.g. item creation and updating
        [NotNull]
        private static readonly string CreateNewItemJsonTemplate = @"{{ ""listItemCreateInfo"": {0}, ""formValues"": {1}, ""bNewDocumentUpdate"": {2} }}";

        /// <summary>
        /// The doubled braces are literal JSON braces under string.Format. Single braces are the
        /// placeholders.
        /// </summary>
        [NotNull]
        private static readonly string UpdateItemJsonTemplate = @"{{ ""formValues"": {0}, ""bNewDocumentUpdate"": {1} }}";

        /// <summary>
        /// {0} goes inside a JSON string unescaped, so the folder path must not contain quotes or
        /// backslashes.
        /// </summary>
        [NotNull]
        private static readonly string ListItemCreationInformationJsonFragmentTemplate = @"{{ ""FolderPath"": {{ ""DecodedUrl"": ""{0}"" }}, ""UnderlyingObjectType"": {1} }}";

        /// <summary>
        /// FieldName {0} is inserted raw. FieldValue {1} must already be a JSON literal.
        /// </summary>
        [NotNull]
        private static readonly string FormValueJsonFragmentTemplate = @"{{ ""__metadata"": {{ ""type"": ""SP.ListItemFormUpdateValue"" }}, ""FieldName"": ""{0}"", ""FieldValue"": {1} }}";

        /// <summary>
        /// Media type header for verbose json (the type used across the world of REST)
        /// </summary>
        [NotNull]
        public static MediaTypeHeaderValue VerboseJsonHeaderValue { get; } = MediaTypeHeaderValue.Parse("application/json;odata=verbose") ?? throw new InvalidOperationException("json verbose media type header is no longer a thing");

        //// Generates for example: "[{ "__metadata": { "type": "SP.ListItemFormUpdateValue" }, "FieldName": "Title", "FieldValue": "NewCustomFolderName!" }]"
        /// <summary>
        /// "Creates form value JSON fragment from key values.<br />
        /// Generates for example: "[{ "__metadata": { "type": "SP.ListItemFormUpdateValue" }, "FieldName": "Title", "FieldValue": "NewCustomFolderName!" }, ...]"
        /// </summary>
        [NotNull]
        private static string CreateFormValuesJsonFragment([NotNull] IEnumerable<KeyValuePair<string, string>> values) => "[" + string.Join(", ", values.Select(kv => CreateFormValueJsonFragment(kv.Key, kv.Value))) + "]";

        //// Generates for example: "{ "__metadata": { "type": "SP.ListItemFormUpdateValue" }, "FieldName": "Title", "FieldValue": "NewCustomFolderName!" }"
        /// <summary>
        /// Generates for example: "{ "__metadata": { "type": "SP.ListItemFormUpdateValue" }, "FieldName": "Title", "FieldValue": "NewCustomFolderName!" }"
        /// </summary>
        [NotNull]
        private static string CreateFormValueJsonFragment([NotNull] string field, [NotNull] object value)
        {
            // Convert object to string and then add escape sequences (if this seems like a performance hit, we can always do this at the source)
            var valueString = JsonConvert.ToString(value);
            // JsonConvert.ToString quotes and escapes the value, so "a\"b" arrives as a valid JSON
            // string. The field name gets no such treatment.
            return string.Format(FormValueJsonFragmentTemplate, field, valueString);
        }

        //// Generates for example: "{ "FolderPath": { "DecodedUrl": "/libraryfolderurl/" }, "UnderlyingObjectType": 1 }"
        /// <summary>
        /// Generates for example: "{ "FolderPath": { "DecodedUrl": "/libraryfolderurl/" }, "UnderlyingObjectType": 1 }"
        /// </summary>
        [NotNull]
        private static string CreateListItemCreationInformationJsonFragment([NotNull] string targetFolderPath, CreationInformationType objectType)
            => string.Format(ListItemCreationInformationJsonFragmentTemplate, targetFolderPath, (int)objectType);

        /// <summary>
        /// Generates a complete json-payload for creating for example: a new item (or file). 
        /// </summary>
        [NotNull]
        public static string GenerateCreateItemJsonPayload([NotNull] string targetFolderPath, [NotNull] IEnumerable<KeyValuePair<string, string>> validJsonItemMetadataValues)
        {
            // Only the values are checked. A null folder path formats as an empty DecodedUrl.
            Guard.IsNotNull(validJsonItemMetadataValues, nameof(validJsonItemMetadataValues));
            // Object type 1 in the example output corresponds to FileOrItem here.
            var listItemCreationInformationJson = CreateListItemCreationInformationJsonFragment(targetFolderPath, CreationInformationType.FileOrItem);
            // An empty sequence gives "[]", which still makes valid JSON.
            var formValuesJson = CreateFormValuesJsonFragment(validJsonItemMetadataValues);
            // bNewDocumentUpdate is always false on creation.
            return string.Format(CreateNewItemJsonTemplate, listItemCreationInformationJson, formValuesJson, "false");
        }
        /// <summary>
        /// Generates a complete json-payload for updating form-values of an item
        /// </summary>
        [NotNull]
        public static string GenerateUpdateItemJsonPayload([NotNull] IEnumerable<KeyValuePair<string, string>> validJsonItemMetadataValues, bool overwriteVersion)
        {
            Guard.IsNotNull(validJsonItemMetadataValues, nameof(validJsonItemMetadataValues));

            var formValuesJson = CreateFormValuesJsonFragment(validJsonItemMetadataValues);
            // bool.ToString gives "True"/"False", and lowercasing turns it into a JSON literal.
            return string.Format(UpdateItemJsonTemplate, formValuesJson, overwriteVersion.ToString().ToLowerInvariant());
        }
    }
}
