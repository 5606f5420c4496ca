/*
 * Turns SharePoint REST Atom XML for list webhook subscriptions into WebhookInformation objects.
 * The properties have private setters and are set only by the nested RestXmlFactory. The factory
 * reads the subscription's REST URL from the entry's Atom id, and the other values from
 * content/properties in the dataservices namespace. A single entry or each entry child of a feed
 * goes through the same generic parser.
 */
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Metadata;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Information.List.Webhook
{
    public class WebhookInformation
    {
        public string ClientState { get; private set; }
        public string Resource { get; private set; }
        public DateTime ExpirationDateTime { get; private set; }

        public Guid Id { get; private set; }
        public string NotificationUrl { get; private set; }
        public string ObjectRestUrl { get; private set; }

        public static class RestXmlFactory
        {
            /// <summary>
            /// Atom namespace names cover entry, link, id and content. The metadata namespace holds
            /// the properties element, and the dataservices namespace holds each subscription
            /// field.
            /// </summary>
            internal static class XmlNames
            {
                [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
                [NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
                [NotNull] public static readonly XName Entry = RootNameSpace + "entry";
                [NotNull] public static readonly XName Link = RootNameSpace + "link";
                [NotNull] public static readonly XName RestId = RootNameSpace + "id";
                [NotNull] public static readonly XName Content = RootNameSpace + "content";
                [NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";
                [NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
                [NotNull] public static readonly XName ClientState = PropertyNameSpace + "clientState";
                [NotNull] public static readonly XName ExpirationDateTime = PropertyNameSpace + "expirationDateTime";
                [NotNull] public static readonly XName Id = PropertyNameSpace + "id";
                [NotNull] public static readonly XName NotificationUrl = PropertyNameSpace + "notificationUrl";
                [NotNull] public static readonly XName Resource = PropertyNameSpace + "resource";
            }

            /// <summary>
            /// Parses one entry. The result is null when the element carries a null attribute whose
            /// value converts to true.
            /// </summary>
            [CanBeNull]
            public static WebhookInformation CreateWebhookInformation(XElement listElement)
            {
                return CreateListInformationByType<WebhookInformation>(listElement);
            }

            [ItemNotNull]
            [NotNull]
            public static IReadOnlyList<WebhookInformation> CreateWebhookCollection(XElement listCollectionElement)
            {
                if(listCollectionElement == null) throw new ArgumentNullException(nameof(listCollectionElement));

                // Parses every direct entry child of the feed in document order. A feed with no
                // entries gives an empty list.
                return listCollectionElement.Elements(XmlNames.Entry).Select(CreateListInformationByType<WebhookInformation>).ToList();
            }

            /// <summary>
            /// Generic so that subclasses with a public parameterless constructor can be built the
            /// same way. The private setters are reachable from this nested class.
            /// </summary>
            [CanBeNull]
            public static T CreateListInformationByType<T>(XElement webHookElement)
                where T : WebhookInformation, new()
            {
                if(webHookElement == null) throw new ArgumentNullException(nameof(webHookElement));

                var nullAttribute = webHookElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);

                // Convert.ToBoolean accepts "true" or "false" in any case and throws
                // FormatException for any other value.
                if(nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
                {
                    return null;
                }

                // The entry must contain content/properties. If either element is missing, a
                // MalformedXmlException carrying the element is thrown.
                var propertiesElement = webHookElement.Element(XmlNames.Content)?.Element(XmlNames.Properties);

                if(propertiesElement == null)
                {
                    throw new MalformedXmlException("ListInformation.RestXmlFactory: Can't find entry.content.properties", webHookElement);
                }

                // A missing or unparseable id becomes Guid.Empty, and a missing expiration becomes
                // DateTime.MinValue. The string fields use the null-checking getter.
                var webhookInformation = new T
                {
                    ObjectRestUrl = webHookElement.GetElementAsStringWithNullCheck(XmlNames.RestId),
                    ClientState = propertiesElement.GetElementAsStringWithNullCheck(XmlNames.ClientState),
                    Id = propertiesElement.GetElementValueAsGuid(XmlNames.Id) ?? Guid.Empty,
                    NotificationUrl = propertiesElement.GetElementAsStringWithNullCheck(XmlNames.NotificationUrl),
                    Resource = propertiesElement.GetElementAsStringWithNullCheck(XmlNames.Resource),
                    ExpirationDateTime = propertiesElement.GetElementValueAsDateTime(XmlNames.ExpirationDateTime) ?? DateTime.MinValue
                };

                return webhookInformation;
            }
        }
    }
}
