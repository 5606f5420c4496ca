/*
 * Parses one Atom entry from a REST XML response into a UserInformation whose setters are private.
 * The factory requires the entry's content/properties element, reads each scalar from that
 * element, and takes the object URL from the entry's own id element. Missing numeric and boolean
 * values fall back to defaults instead of failing. The nested UserId block goes to a separate
 * parser only when it is present. XmlNames holds the qualified names that the factory and
 * UserOperationProvider use to walk the feed.
 */
using System;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;
using Cytefen.Restful.Shenanigans.Information.Metadata.Values;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.User
{
    /// <summary>Basic user information</summary>
    public class UserInformation
    {
        /// <summary>The 'id' field of an entry. A relative url that can be used to get the object</summary>
        public string ObjectRestUrl { get; private set; }

        /// <summary>
        /// Falls back to 0 when GetElementValueAsInt yields null.
        /// </summary>
        public int Id { get; private set; }

        public bool IsHiddenInUI { get; private set; }

        public string LoginName { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// Falls back to 1 rather than 0 when the parser yields null; see Create.
        /// </summary>
        public int PrincipalType { get; private set; }

        public string Email { get; private set; }

        public string Expiration { get; private set; }

        public bool IsEmailAuthenticationGuestUser { get; private set; }

        public bool IsShareByEmailGuestUser { get; private set; }

        public bool IsSiteAdmin { get; private set; }

        /// <summary>
        /// Null when the properties element has no UserId child.
        /// </summary>
        public UserIdInfo UserId { get; private set; }

        public string UserPrincipalName { get; private set; }

        public static class RestXmlFactory
        {
            public static UserInformation Create(XElement entryElement)
            {
                if (entryElement == null) { throw new ArgumentNullException(nameof(entryElement)); }

                // child element is called 'content' which again has a child called 'properties'
                XElement firstInnerPropertiesElement = entryElement.Element(XmlNames.Content)?.Element(XmlNames.Properties);
                // A missing content element and a missing properties element both end up here,
                // because the null-conditional Element call turns either gap into null. The entry
                // is passed to the exception along with the message.
                if (firstInnerPropertiesElement == null)
                {
                    throw new MalformedXmlException("UserInformation.RestXmlFactory: Can't find entry.content.properties", entryElement);
                }

                // The 'properties' element should contain a metadata element in like in e.g.:
                // <m:properties>
                //   <d:Id m:type="Edm.Int32">11</d:Id>
                //   <d:IsHiddenInUI m:type="Edm.Boolean">false</d:IsHiddenInUI>
                //   <d:PrincipalType m:type="Edm.Int32">1</d:PrincipalType>
                //   <d:Expiration m:null="true" />
                //   <d:IsEmailAuthenticationGuestUser m:type="Edm.Boolean">false</d:IsEmailAuthenticationGuestUser>
                //   <d:IsShareByEmailGuestUser m:type="Edm.Boolean">false</d:IsShareByEmailGuestUser>
                //   <d:IsSiteAdmin m:type="Edm.Boolean">false</d:IsSiteAdmin>
                //   <d:UserId m:type="SP.UserIdInfo">
                //     <d:NameIdIssuer>urn:federation:microsoftonline</d:NameIdIssuer>
                //   </d:UserId>
                // </m:properties>
                XElement objectElement = firstInnerPropertiesElement;

                // UserId is a complex value with child elements, so UserIdInfoParser parses it
                // instead of a string read.
                XElement userIdElement = objectElement.Element(XmlNames.UserId);
                UserIdInfo userIdInfo = userIdElement != null ? UserIdInfoParser.Instance.Parse(userIdElement) : null;

                // ObjectRestUrl is the Atom id of the entry itself, and every other scalar comes
                // from the properties element. With the sample above, Id becomes 11 and
                // PrincipalType becomes 1. A missing IsSiteAdmin element gives false, and a
                // missing PrincipalType still gives 1 because of its explicit fallback.
                return new UserInformation
                {
                    ObjectRestUrl = entryElement.GetElementAsStringWithNullCheck(XmlNames.RestId),
                    Id = objectElement.GetElementValueAsInt(XmlNames.Id) ?? default,
                    IsHiddenInUI = objectElement.GetElementValueAsBool(XmlNames.IsHiddenInUI) ?? default,
                    LoginName = objectElement.GetElementAsStringWithNullCheck(XmlNames.LoginName),
                    Title = objectElement.GetElementAsStringWithNullCheck(XmlNames.Title),
                    PrincipalType = objectElement.GetElementValueAsInt(XmlNames.PrincipalType) ?? 1,
                    Email = objectElement.GetElementAsStringWithNullCheck(XmlNames.Email),
                    Expiration = objectElement.GetElementAsStringWithNullCheck(XmlNames.Expiration),
                    IsEmailAuthenticationGuestUser = objectElement.GetElementValueAsBool(XmlNames.IsEmailAuthenticationGuestUser) ?? default,
                    IsShareByEmailGuestUser = objectElement.GetElementValueAsBool(XmlNames.IsShareByEmailGuestUser) ?? default,
                    IsSiteAdmin = objectElement.GetElementValueAsBool(XmlNames.IsSiteAdmin) ?? default,
                    UserId = userIdInfo,
                    UserPrincipalName = objectElement.GetElementAsStringWithNullCheck(XmlNames.UserPrincipalName)
                };
            }

            /// <summary>
            /// Structural elements (entry, id, content, link) use the Atom namespace, properties
            /// and inline use the metadata namespace, and each user field uses the data-services
            /// property namespace. LinkTitle has no namespace, so it only matches an unqualified
            /// title name.
            /// </summary>
            public static class XmlNames
            {
                [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
                [NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
                [NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

                /// <summary>
                /// UserOperationProvider selects the children of the feed root by this name to
                /// split a user list into single entries.
                /// </summary>
                public static readonly XName Entry = RootNameSpace + "entry";
                public static readonly XName RestId = RootNameSpace + "id";
                public static readonly XName Content = RootNameSpace + "content";
                public static readonly XName Link = RootNameSpace + "link";
                public static readonly XName LinkTitle = "title";
                public static readonly XName Inline = MetadataNameSpace + "inline";
                public static readonly XName Properties = MetadataNameSpace + "properties";

                public static readonly XName Id = PropertyNameSpace + "Id";
                public static readonly XName IsHiddenInUI = PropertyNameSpace + "IsHiddenInUI";
                public static readonly XName LoginName = PropertyNameSpace + "LoginName";
                public static readonly XName Title = PropertyNameSpace + "Title";
                public static readonly XName PrincipalType = PropertyNameSpace + "PrincipalType";
                public static readonly XName Email = PropertyNameSpace + "Email";
                public static readonly XName Expiration = PropertyNameSpace + "Expiration";
                public static readonly XName IsEmailAuthenticationGuestUser = PropertyNameSpace + "IsEmailAuthenticationGuestUser";
                public static readonly XName IsShareByEmailGuestUser = PropertyNameSpace + "IsShareByEmailGuestUser";
                public static readonly XName IsSiteAdmin = PropertyNameSpace + "IsSiteAdmin";
                public static readonly XName UserId = PropertyNameSpace + "UserId";
                public static readonly XName UserPrincipalName = PropertyNameSpace + "UserPrincipalName";
            }
        }
    }
}
