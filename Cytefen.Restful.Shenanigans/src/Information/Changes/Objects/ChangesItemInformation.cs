/*
 * Holds one SharePoint change read from an Atom feed entry of the REST change log, and builds it
 * from that XML. CreateByXml reads the category term from the entry, the change token from its
 * content/properties block, and common values from both. It throws when any required one is
 * missing. The category term decides the object type: Item changes also need item, list, unique
 * and web ids and produce the list-item subclass, while every other type produces the base class.
 * The change number is taken from the last semicolon-separated part of the token.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;
using Cytefen.Restful.Shenanigans.Information.Changes.Interfaces;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Objects
{
    /// <inheritdoc />
    /// <summary>
    /// Change details for an item.
    /// </summary>
    public class ChangesItemInformation : IChangesItemInformation
    {
        /// <summary>
        /// Both strings must be non-empty and not whitespace, or Guard throws before any property
        /// is set; the other values are stored as given.
        /// </summary>
        public ChangesItemInformation(
            string restObjectUrl,
            string changeToken,
            ChangeResponseType changeResponseType,
            ChangeObjectType changeObjectType,
            long changeNumber,
            Guid siteId,
            DateTime time,
            DateTime updated)
        {
            Guard.IsNotNullOrWhiteSpace(restObjectUrl, nameof(restObjectUrl));
            Guard.IsNotNullOrWhiteSpace(changeToken, nameof(changeToken));

            RestObjectUrl = restObjectUrl;
            ChangeToken = changeToken;
            ChangeType = changeResponseType;
            ChangeObjectType = changeObjectType;
            ChangeNumber = changeNumber;
            SiteId = siteId;
            Time = time;
            Updated = updated;
        }

        [NotNull]
        public string RestObjectUrl { get; }

        [NotNull]
        public string ChangeToken { get; }

        /// <inheritdoc />
        public ChangeResponseType ChangeType { get; }

        /// <inheritdoc />
        public ChangeObjectType ChangeObjectType { get; }

        /// <inheritdoc />
        public long ChangeNumber { get; }

        /// <inheritdoc />
        public Guid SiteId { get; }

        /// <inheritdoc />
        public DateTime Time { get; }

        /// <inheritdoc />
        public DateTime Updated { get; }
    }

    /// <summary>
    /// Class for creating ChangesItemInformation depending <see cref="ChangeObjectType"/>.
    /// </summary>
    internal class ChangesItemInformationFactory
    {
        /// <summary>
        /// Removed from the category term to leave the bare type name; for example, SP.ChangeItem
        /// becomes Item.
        /// </summary>
        private static readonly string ChangePrefix = "SP.Change";

        /// <summary>
        /// The entry and its content, id, updated and category elements are in the Atom namespace.
        /// The properties wrapper is in the metadata namespace, and each property inside it is in
        /// the data services namespace.
        /// </summary>
        internal static class XmlNames
        {
            public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
            public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

            public static readonly XName Content = RootNameSpace + "content";
            public static readonly XName Properties = MetadataNameSpace + "properties";
            public static readonly XName UpdatedElement = RootNameSpace + "updated";
            public static readonly XName RestObjectUrlElement = RootNameSpace + "id";
            public static readonly XName CategoryElement = RootNameSpace + "category";
            /// <summary>
            /// A plain attribute with no namespace, read from the category element.
            /// </summary>
            public static readonly XName TermAttribute = "term";
            public static readonly XName ChangeTokenElement = PropertyNameSpace + "ChangeToken";
            public static readonly XName StringValueElement = PropertyNameSpace + "StringValue";
            public static readonly XName ChangeTypeElement = PropertyNameSpace + "ChangeType";
            public static readonly XName SiteIdElement = PropertyNameSpace + "SiteId";
            public static readonly XName TimeElement = PropertyNameSpace + "Time";
            public static readonly XName ItemIdElement = PropertyNameSpace + "ItemId";
            public static readonly XName ListIdElement = PropertyNameSpace + "ListId";
            public static readonly XName UniqueIdElement = PropertyNameSpace + "UniqueId";
            public static readonly XName UserIdElement = PropertyNameSpace + "UserId";
            public static readonly XName ViewIdElement = PropertyNameSpace + "ViewId";
            public static readonly XName WebIdElement = PropertyNameSpace + "WebId";
            public static readonly XName GroupIdElement = PropertyNameSpace + "GroupId";
            public static readonly XName ContentTypeIdElement = PropertyNameSpace + "ContentTypeId";
            public static readonly XName FieldIdElement = PropertyNameSpace + "FieldId";
        }

        public static IChangesItemInformation CreateByXml(XElement xElement)
        {
            // The properties block sits under the entry's content element. If either element is
            // absent, the result is null and a MalformedXmlException carrying the entry is thrown.
            var contentEntry = xElement.Element(XmlNames.Content)?.Element(XmlNames.Properties);
            if (contentEntry is null)
            {
                throw new MalformedXmlException("ChangesItemInformation.CreateByXml: Can't find entry.content.", xElement);
            }

            // A missing category element throws a plain Exception.
            var changeCategoryTerm = (xElement.Element(XmlNames.CategoryElement) ?? throw new Exception("Invalid change xml. Missing category element"))
                    .GetAttributeValueAsString(XmlNames.TermAttribute);

            var changeTokenElement = contentEntry.Element(XmlNames.ChangeTokenElement);
            // The token is the StringValue child of the ChangeToken element, not the ChangeToken
            // text itself.
            var changeToken = changeTokenElement?.GetElementValueAsString(XmlNames.StringValueElement);
            if (changeToken is null)
            {
                throw new Exception("Invalid change xml. Missing changeToken element");
            }

            // Id and updated come from the entry element itself, while site id and time come from
            // the properties block.
            var restObjectUrl = xElement.GetElementValueAsString(XmlNames.RestObjectUrlElement) ?? throw new Exception("Invalid change xml. Missing RestObjectUrlElement element");
            var siteId = contentEntry.GetElementValueAsGuid(XmlNames.SiteIdElement) ?? throw new Exception("Invalid change xml. Missing Site element");
            var time = contentEntry.GetElementValueAsDateTime(XmlNames.TimeElement) ?? throw new Exception("Invalid change xml. Missing Time element");
            var updatedTime = xElement.GetElementValueAsDateTime(XmlNames.UpdatedElement) ?? throw new Exception("Invalid change xml. Missing UpdatedElement element");

            var objectType = GetChangeObject(changeCategoryTerm);
            // For a token such as 1;3;<guid>;637000000000000000;42, the change number is 42.
            var changeNumber = GetChangeNumber(changeToken);

            // change type should always be set in REST api, however adding this to make it more defensive 
            var changeResponseType = GetElementValueAsEnum(contentEntry.Element(XmlNames.ChangeTypeElement), ChangeResponseType.NoChange);

            //check for list specific information
            if (objectType == ChangeObjectType.Item)
            {
                // These four ids are read only for Item changes. A missing one throws, so an Item
                // entry never falls back to the base class.
                var itemId = contentEntry.GetElementValueAsInt(XmlNames.ItemIdElement) ?? throw new Exception("Invalid change xml. Missing property ItemId for change of type Item");
                var listId = contentEntry.GetElementValueAsGuid(XmlNames.ListIdElement) ?? throw new Exception("Invalid change xml. Missing property ListId for change of type Item");
                var uniqueId = contentEntry.GetElementValueAsGuid(XmlNames.UniqueIdElement) ?? throw new Exception("Invalid change xml. Missing property UniqueId for change of type Item");
                var webId = contentEntry.GetElementValueAsGuid(XmlNames.WebIdElement) ?? throw new Exception("Invalid change xml. Missing Web element");

                return new ChangesListItemInformation(restObjectUrl, changeToken, changeResponseType, objectType, changeNumber, siteId, webId, time, updatedTime, uniqueId, itemId, listId);
            }

            // Every non-Item type, including Unknown, ends here.
            return new ChangesItemInformation(restObjectUrl, changeToken, changeResponseType, objectType, changeNumber, siteId, time, updatedTime);
        }

        private static TEnum GetElementValueAsEnum<TEnum>(XElement element, TEnum defaultValue)
        {
            // Only integer text is accepted. A missing element or non-numeric text, including an
            // enum member name, gives the default.
            if (!int.TryParse(element?.Value, out var number))
            {
                return defaultValue;
            }

            // The parsed number must match one of the enum's declared values, so an undefined
            // number also gives the default.
            if (element is not null && Enum.IsDefined(typeof(TEnum), number))
            {
                // Parses the same text again, now known to be a defined number.
                return (TEnum)Enum.Parse(typeof(TEnum), element.Value);
            }

            return defaultValue;
        }

        private static ChangeObjectType GetChangeObject(string value)
        {
            var propertyPrefixOfChangeTerm = ChangePrefix;

            // Replace strips the prefix wherever it appears. Enum.TryParse here is case-sensitive
            // and also accepts numeric strings, and an unmatched name maps to Unknown.
            if (!Enum.TryParse<ChangeObjectType>(value.Replace(propertyPrefixOfChangeTerm, ""), out var correspondingChangeType))
            {
                return ChangeObjectType.Unknown;
            }

            return correspondingChangeType;
        }

        private static long GetChangeNumber(string changeToken)
        {
            var tokenSplit = changeToken.Split(';');
            // Split always yields at least one part, so the last part is never null. A token
            // ending in ';' gives an empty last part, which fails to parse.
            var split = tokenSplit.LastOrDefault();
            if (long.TryParse(split, out var number))
            {
                return number;
            }

            // A non-numeric last part aborts creation of the whole entry.
            throw new Exception("Unable to read ChangeNumber from changeToken " + changeToken);
        }
    }
}
