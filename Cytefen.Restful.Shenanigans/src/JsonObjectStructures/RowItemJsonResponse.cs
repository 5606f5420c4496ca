/*
 * Holds one row of JSON item data for Newtonsoft.Json, with every property bound through
 * JsonProperty. Explicit names map JSON keys that are not valid C# identifiers, such as keys with
 * "_x0020_" for spaces or with dotted suffixes.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    public class RowItemJsonResponse
    {
        [JsonProperty]
        public int ID { get; set; }

        [JsonProperty]
        public String Title { get; set; }

        [JsonProperty]
        public String PermMask { get; set; }

        [JsonProperty]
        public int FSObjType { get; set; }

        [JsonProperty]
        public String ContentTypeId { get; set; }

        [JsonProperty]
        public String FileRef { get; set; }

        /// <summary>
        /// The dotted key is matched literally as one property name; it is not read as a path into
        /// a nested object.
        /// </summary>
        [JsonProperty("FileRef.urlencode")]
        public String FileRefUrlencode { get; set; }

        [JsonProperty("FileRef.urlencodeasurl")]
        public String FileRefUrlencodeasurl { get; set; }

        [JsonProperty("FileRef.urlencoding")]
        public String FileRefUrlencoding { get; set; }

        /// <summary>
        /// Sizes and child counts are kept as strings, so any numeric parsing is left to callers.
        /// </summary>
        [JsonProperty]
        public String SMTotalSize { get; set; }

        [JsonProperty]
        public String FileLeafRef { get; set; }

        [JsonProperty("Created_x0020_Date")]
        public String CreatedDate { get; set; }

        [JsonProperty("File_x0020_Type")]
        public String FileType { get; set; }

        /// <summary>
        /// Three keys differ only in their last suffix, and each binds to its own property.
        /// </summary>
        [JsonProperty("HTML_x0020_File_x0020_Type.File_x0020_Type.mapall")]
        public String HtmlFileIconMapAll{ get; set; }

        [JsonProperty("HTML_x0020_File_x0020_Type.File_x0020_Type.mapcon")]
        public String HtmlFileIconMapCon { get; set; }

        [JsonProperty("HTML_x0020_File_x0020_Type.File_x0020_Type.mapico")]
        public String HtmlFileIconMapIco{ get; set; }

        [JsonProperty]
        public String ItemChildCount { get; set; }

        [JsonProperty]
        public String FolderChildCount { get; set; }
    }
}
