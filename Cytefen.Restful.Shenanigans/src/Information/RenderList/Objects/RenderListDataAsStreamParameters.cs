using System.Xml.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.RenderList.Objects
{
    /// <summary>
    /// The body of a RenderListDataAsStream request (SP.RenderListDataParameters). With no view XML
    /// the server uses the view named in the url, or the default view; unset parts are left out.
    /// </summary>
    [PublicAPI]
    public class RenderListDataAsStreamParameters
    {
        [CanBeNull]
        public XElement ViewXml { get; set; }

        /// <summary>
        /// The folder whose items are read, instead of the list's root folder.
        /// </summary>
        [CanBeNull]
        public string FolderServerRelativeUrl { get; set; }

        /// <summary>
        /// Whether dates come back in UTC rather than in the web's time zone.
        /// </summary>
        public bool? DatesInUtc { get; set; }

        [NotNull]
        public string CreateRequestBody()
        {
            var parameters = new JObject
            {
                ["__metadata"] = new JObject { ["type"] = "SP.RenderListDataParameters" }
            };

            if (ViewXml != null)
            {
                parameters["ViewXml"] = ViewXml.ToString(SaveOptions.DisableFormatting);
            }

            if (!string.IsNullOrWhiteSpace(FolderServerRelativeUrl))
            {
                parameters["FolderServerRelativeUrl"] = FolderServerRelativeUrl;
            }

            if (DatesInUtc.HasValue)
            {
                parameters["DatesInUtc"] = DatesInUtc.Value;
            }

            return new JObject { ["parameters"] = parameters }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
