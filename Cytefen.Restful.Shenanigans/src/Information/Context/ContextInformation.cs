/*
 * Turns the XML body of a SharePoint context info response into a ContextInformation object whose
 * values cannot change after parsing. The nested RestXmlFactory reads each property from a child
 * element in the data services namespace declared in XmlNames. It also computes an Expires time
 * from the digest timeout at the moment of parsing. The properties have private setters, and in
 * the shown code the factory's object initializer is the only place that sets them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Context
{
    /// <summary>
    /// A context information that has concrete the ContextFullUrl, FormDigestTimeoutSeconds, FormDigestValue, LibraryVersion, SiteFullUrl, SupportedSchemaVersions and WebFullUrl values
    /// </summary>
    public class ContextInformation : IContextInformation, IContextInformationOnlySite, IContextSiteUrlInformation, IRequestDigestInformation, IVersionContextInformation, IContextSiteAndWebUrlInformation, IContextWebUrlInformation
    {
        /// <summary>
        /// Used to determine whether the form digest from the context info has expired or not
        /// </summary>
        public DateTime Expires { get; private set; }
        public int FormDigestTimeoutSeconds { get; private set; }
        public string FormDigestValue { get; private set; }
        public string LibraryVersion { get; private set; }
        public string SiteFullUrl { get; private set; }
        public IReadOnlyList<string> SupportedSchemaVersions { get; private set; }
        public string WebFullUrl { get; private set; }

        /// <summary>
        /// Contains methods that transform rest xml or context info service responses into instances of ContextInformation
        /// </summary>
        public static class RestXmlFactory
        {
            /// <summary>
            /// Element names are namespace-qualified, so an element with the same local name in
            /// another namespace is not matched.
            /// </summary>
            internal static class XmlNames
            {
                [NotNull]
                public static readonly XNamespace PropertyNameSpace = (XNamespace)"http://schemas.microsoft.com/ado/2007/08/dataservices";

                [NotNull]
                public static readonly XName FormDigestTimeoutSeconds = PropertyNameSpace + "FormDigestTimeoutSeconds";

                [NotNull]
                public static readonly XName FormDigestValue = PropertyNameSpace + "FormDigestValue";

                [NotNull]
                public static readonly XName LibraryVersion = PropertyNameSpace + "LibraryVersion";

                [NotNull]
                public static readonly XName SiteFullUrl = PropertyNameSpace + "SiteFullUrl";

                [NotNull]
                public static readonly XName SupportedSchemaVersions = PropertyNameSpace + "SupportedSchemaVersions";

                [NotNull]
                public static readonly XName WebFullUrl = PropertyNameSpace + "WebFullUrl";
            }

            /// <summary>
            /// A null element is rejected up front; every property is then read through the
            /// extension helpers on contextElement.
            /// </summary>
            public static ContextInformation CreateContextInformation(XElement contextElement)
            {
                if (contextElement == null)
                {
                    throw new ArgumentNullException("contextElement");
                }

                // A null result from the helper becomes a timeout of 0.
                var num = contextElement.GetElementValueAsInt(XmlNames.FormDigestTimeoutSeconds) ?? 0;
                // Five minutes (300 seconds) are taken off the timeout, so the digest counts as
                // expired before its full lifetime ends. A timeout of 1800 gives 1500 seconds, and
                // a timeout of 0 gives -300, which puts Expires five minutes in the past.
                var timeSpan = TimeSpan.FromSeconds(num - 300);
                // Expires is based on local DateTime.Now, so anything compared against it must
                // also use local time.
                var expiresWhen = DateTime.Now + timeSpan;
                
                return new ContextInformation
                {
                    Expires = expiresWhen,
                    FormDigestTimeoutSeconds = num,
                    FormDigestValue = contextElement.GetElementAsStringWithNullCheck(XmlNames.FormDigestValue),
                    LibraryVersion = contextElement.GetElementAsStringWithNullCheck(XmlNames.LibraryVersion),
                    SiteFullUrl = contextElement.GetElementAsStringWithNullCheck(XmlNames.SiteFullUrl),
                    SupportedSchemaVersions = contextElement.GetElementAsStringCollection(XmlNames.SupportedSchemaVersions),
                    WebFullUrl = contextElement.GetElementAsStringWithNullCheck(XmlNames.WebFullUrl)
                };
            }
        }
    }
}
