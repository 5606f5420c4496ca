using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.ResultParser
{
    /// <summary>
    /// The XML namespaces of SharePoint's Atom replies.
    /// </summary>
    public static class CommonXNamespaces
    {
        // ReSharper disable InconsistentNaming
        /// <summary>
        /// The xml: prefix (xml:base).
        /// </summary>
        public static readonly XNamespace xml = XNamespace.Xml;

        /// <summary>
        /// The Atom namespace, the default namespace of feeds and entries.
        /// </summary>
        public static readonly XNamespace xmlns = "http://www.w3.org/2005/Atom";

        /// <summary>
        /// The OData metadata namespace (m:).
        /// </summary>
        public static readonly XNamespace m = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        // ReSharper restore InconsistentNaming
    }
}
