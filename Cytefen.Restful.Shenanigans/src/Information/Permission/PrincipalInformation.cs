/*
 * Parses principal entries from the same XML payloads into PrincipalInformation objects. Create
 * reads the fields of a principal element directly. CreatePrincipal expects a wrapper element
 * holding a role value and a principal child: it calls Create on that child and then stores the
 * role. Both methods return null for a missing or empty element, and the enum-typed PrincipalType
 * and RoleType are filled through their int-typed twin properties.
 */
using System.Data;
using System.Xml.Linq;
using Cytefen.Model.Enums;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Permission
{
    public class PrincipalInformation
    {
        public int Id { [UsedImplicitly] get; set; }

        [CanBeNull]
        public string Name { [UsedImplicitly] get; set; }

        [CanBeNull]
        public string Email { [UsedImplicitly] get; set; }

        [CanBeNull]
        public string LoginName { [UsedImplicitly] get; set; }

        [CanBeNull]
        public string UserPrincipalName { [UsedImplicitly] get; set; }

        [CanBeNull]
        public string JobTitle { [UsedImplicitly] get; set; }

        /// <summary>
        /// An int view over PrincipalType with no backing field of its own. Setting it casts the
        /// int to the enum, and C# accepts values that have no named member, so the -1 default used
        /// by Create is stored as (PrincipalType)-1 without an exception.
        /// </summary>
        public int PrincipalTypeAsInt
        {
            [UsedImplicitly] get => (int) PrincipalType;
            set => PrincipalType = (PrincipalType) value;
        }

        public PrincipalType PrincipalType { [UsedImplicitly] get; set; }

        /// <summary>
        ///     String RoleDefinitionBindings - Site group or FormRoleType
        /// </summary>
        public int RoleTypeAsInt
        {
            // Follows the same pattern as PrincipalTypeAsInt: it reads and writes RoleType, so a
            // -1 from CreatePrincipal becomes (SecurableRoleType)-1.
            [UsedImplicitly] get => (int) RoleType;
            set => RoleType = (SecurableRoleType) value;
        }

        public SecurableRoleType RoleType { [UsedImplicitly] get; set; }

        public bool IsActive { [UsedImplicitly] get; set; }

        public bool IsExternal { [UsedImplicitly] get; set; }

        /// <summary>
        /// A stateless factory with two entry points, one for bare principal elements and one for
        /// role-plus-principal wrappers.
        /// </summary>
        public static class RestXmlFactory
        {
            [CanBeNull]
            public static PrincipalInformation CreatePrincipal([CanBeNull] XElement entryElement)
            {
                // IsEmpty is true for an element with no content, such as a self-closing tag, so a
                // present but contentless wrapper gives null just like a missing one.
                if (entryElement == null || entryElement.IsEmpty)
                {
                    return null;
                }

                // The role is read from the wrapper before the principal child is parsed, with -1
                // passed as the helper's default argument.
                var roleInfoTypeAsInt = entryElement.GetElementValueAsInt(XmlNames.PropertyNameSpace + "role", -1);

                // A non-empty wrapper that has no principal child throws NoNullAllowedException
                // instead of returning null. Only a missing or empty wrapper yields null.
                var result = Create(entryElement.Element(XmlNames.PropertyNameSpace + "principal")
                    ?? throw new NoNullAllowedException());

                // Reached when the principal child exists but is empty, because Create returns
                // null for it; the role read above is then discarded.
                if (result == null)
                {
                    return null;
                }

                // Set after Create because Create never touches RoleType, which would otherwise
                // keep the enum's zero value.
                result.RoleTypeAsInt = roleInfoTypeAsInt;

                return result;
            }

            [CanBeNull]
            public static PrincipalInformation Create([CanBeNull] XElement entryElement)
            {
                // The same null-or-empty rule as CreatePrincipal: an empty principal element gives
                // null, not an object filled with defaults.
                if (entryElement == null || entryElement.IsEmpty)
                {
                    return null;
                }

                // These element names are lowercase, unlike the capitalised names read in
                // LinkInformation. RoleType is not set here, so it keeps the enum's zero value
                // unless CreatePrincipal assigns it.
                var result = new PrincipalInformation
                {
                    Id                = entryElement.GetElementValueAsInt(XmlNames.PropertyNameSpace + "id", -1),
                    Name              = entryElement.GetElementAsStringWithNullCheck(XmlNames.PropertyNameSpace + "name"),
                    Email             = entryElement.GetElementAsStringWithNullCheck(XmlNames.PropertyNameSpace + "email"),
                    LoginName         = entryElement.GetElementAsStringWithNullCheck(XmlNames.PropertyNameSpace + "loginName"),
                    UserPrincipalName = entryElement.GetElementAsStringWithNullCheck(XmlNames.PropertyNameSpace + "userPrincipalName"),
                    JobTitle          = entryElement.GetElementAsStringWithNullCheck(XmlNames.PropertyNameSpace + "jobTitle"),
                    PrincipalTypeAsInt = entryElement.GetElementValueAsInt(XmlNames.PropertyNameSpace + "principalType", -1),
                    IsActive          = entryElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "isActive", false),
                    IsExternal        = entryElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "isExternal", false)
                };

                return result;
            }

            /// <summary>
            /// PropertyNameSpace supplies every element name used by the methods above; a child in
            /// any other namespace is not found.
            /// </summary>
            public static class XmlNames
            {
                [NotNull]
                public static readonly XNamespace XmlNameSpace = "http://www.w3.org/XML/1998/namespace";

                [NotNull]
                public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

                [NotNull]
                public static readonly XNamespace MetadataNameSpace =
                    "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

                [NotNull]
                public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

                [NotNull]
                public static readonly XName Entry = RootNameSpace + "entry";

                [NotNull]
                public static readonly XName RestId = RootNameSpace + "id";

                [NotNull]
                public static readonly XName Content = RootNameSpace + "content";

                [NotNull]
                public static readonly XName Link = RootNameSpace + "link";

                [NotNull]
                public static readonly XName LinkTitle = "title";

                [NotNull]
                public static readonly XName Inline = MetadataNameSpace + "inline";

                [NotNull]
                public static readonly XName Properties = MetadataNameSpace + "properties";
            }
        }
    }
}
