/*
 * Fetches and parses the context information that a site returns for an empty POST to its
 * /_api/contextinfo endpoint. Both the blocking and the async entry points first reduce the URL
 * with StripFileAndLastSlash, then post, throw on a non-success status, and hand the response text
 * to ParseContextInfo. The string overload parses the XML and passes its root element to the
 * XElement overload, which reads four namespace-qualified child elements named in XmlNames into a
 * new instance. A null client, blank URL, blank body or null root yields null instead of an
 * instance.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Tools;

namespace Cytefen.Restful.Shenanigans
{
    public class ContextInformation
    {
        [Obsolete("Uses blocking .Result. Use Async version if possible")]
        public static ContextInformation GetContextInformation(HttpClient httpClient, string url)
        {
            // Stripping runs before the null check, so a blank URL has already become an empty
            // string when it is rejected below.
            url = RestfulUrlTools.StripFileAndLastSlash(url);
            if (httpClient == null || string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            // Blocks on .Result. A failing status code throws rather than being parsed.
            var response = httpClient.PostAsync(url + "/_api/contextinfo", null).Result;
            response.EnsureSuccessStatusCode();
            var contextInfoXmlString = response.Content.ReadAsStringAsync().Result;
            return ParseContextInfo(contextInfoXmlString);
        }


        public static async Task<ContextInformation> GetContextInformationAsync(HttpClient httpClient, string url)
        {
            // NOTE: According to spec /_api/contextinfo can't deal with URLs that represent actual files. Minimizing risk of such an event by stripping such references
            url = RestfulUrlTools.StripFileAndLastSlash(url);
            if (httpClient == null  || string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            var response = await httpClient.PostAsync(url + "/_api/contextinfo", null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var contextInfoXmlString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return ParseContextInfo(contextInfoXmlString);
        }

        internal static ContextInformation ParseContextInfo(string contextInfoXmlString)
        {
            // An empty body returns null before XDocument.Parse, which would throw on it;
            // non-blank but malformed XML still throws.
            if (string.IsNullOrWhiteSpace(contextInfoXmlString))
            {
                return null;
            }

            // Only the root element is kept, and its children are matched by namespace-qualified
            // name, so children outside the data-services namespace are not found.
            var contextInfoElement = XDocument.Parse(contextInfoXmlString).Root;
            return ParseContextInfo(contextInfoElement);
        }

        internal static ContextInformation ParseContextInfo(XElement contextInfoElement)
        {
            if (contextInfoElement == null)
            {
                return null;
            }

            // Element returns the first matching direct child, and ?.Value turns a missing child
            // into a null property instead of an exception.
            var contextInfo = new ContextInformation
            {
                Digest = contextInfoElement.Element(XmlNames.FormDigestValueNode)?.Value,
                CsomVersion = contextInfoElement.Element(XmlNames.LibraryVersionNode)?.Value,
                SiteUrl = contextInfoElement.Element(XmlNames.SiteFullUrlNode)?.Value,
                WebUrl = contextInfoElement.Element(XmlNames.WebFullUrlNode)?.Value,
            };
            return contextInfo;
        }


        /// <summary>
        /// The protected constructor limits creation to the parse methods and subclasses, matching
        /// the protected setters below.
        /// </summary>
        protected ContextInformation() { }

        public string SiteUrl { get; protected set; }

        public string WebUrl { get; protected set; }

        public string Digest  { get; protected set; }

        public string CsomVersion  { get; protected set; }

        /// <summary>
        /// Each name is built from ContextInfoNamespace, so a lookup matches only elements that
        /// carry that namespace.
        /// </summary>
        internal class XmlNames
        {
            public static readonly XNamespace ContextInfoNamespace =
                (XNamespace)"http://schemas.microsoft.com/ado/2007/08/dataservices";
            public static readonly XName ResultNode = ContextInfoNamespace + "GetContextWebInformation";
            public static readonly XName FormDigestTimeoutSecondsNode = ContextInfoNamespace + "FormDigestTimeoutSeconds";
            public static readonly XName FormDigestValueNode = ContextInfoNamespace + "FormDigestValue";
            public static readonly XName LibraryVersionNode = ContextInfoNamespace + "LibraryVersion";
            public static readonly XName SiteFullUrlNode = ContextInfoNamespace + "SiteFullUrl";
            public static readonly XName WebFullUrlNode = ContextInfoNamespace + "WebFullUrl";
            public static readonly XName SupportedSchemaVersionCollectionNode = ContextInfoNamespace + "SupportedSchemaVersions";
            public static readonly XName SupportedSchemaVersionNode = ContextInfoNamespace + "element";
        }

    }
}
