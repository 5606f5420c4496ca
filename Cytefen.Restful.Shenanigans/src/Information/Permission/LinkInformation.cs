/*
 * Turns one sharing-link entry from an XML payload into a LinkInformation object. The static
 * Create method finds the entry's linkDetails child in the data-service property namespace and
 * copies each of its child values into the matching property of a new instance. The three
 * principal children (CreatedBy, LastModifiedBy, PasswordLastModifiedBy) are handed to
 * PrincipalInformation.RestXmlFactory.Create. The nested XmlNames class holds the namespaces and
 * names these lookups are built from.
 */
using System;
using System.Data;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using JetBrains.Annotations;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Permission
{
	/// <summary>
	/// A plain settable data holder whose properties are all filled in one pass by
	/// RestXmlFactory.Create; nothing in the class checks how the flags combine.
	/// </summary>
	public class LinkInformation
	{
		public bool AllowsAnonymousAccess { [UsedImplicitly] get; set; }

		public bool BlocksDownload { [UsedImplicitly] get; set; }

		/// <summary>
		/// Created, Expiration, LastModified and PasswordLastModified are nullable DateTime values,
		/// so a link can carry no value for any of them; all four are read with
		/// GetElementValueAsDateTime.
		/// </summary>
		public DateTime? Created { [UsedImplicitly] get; set; }

		/// <summary>
		/// Null when the CreatedBy child is absent or empty, because
		/// PrincipalInformation.RestXmlFactory.Create returns null in both cases; the other two
		/// principal properties behave the same way.
		/// </summary>
		[CanBeNull]
		public PrincipalInformation CreatedBy { [UsedImplicitly] get; set; }

		[CanBeNull]
		public string Description { [UsedImplicitly] get; set; }

		public bool Embeddable { [UsedImplicitly] get; set; }

		public DateTime? Expiration { [UsedImplicitly] get; set; }

		public bool HasExternalGuestInvitees { [UsedImplicitly] get; set; }

		public bool IsActive { [UsedImplicitly] get; set; }

		public bool IsAddressBarLink { [UsedImplicitly] get; set; }

		public bool IsCreateOnlyLink { [UsedImplicitly] get; set; }

		public bool IsDefault { [UsedImplicitly] get; set; }

		public bool IsEditLink { [UsedImplicitly] get; set; }

		public bool IsFormsLink { [UsedImplicitly] get; set; }

		/// <summary>
		/// Unlike every other field, this one is filled from the outer entry element's isInherited
		/// child (lowercase i), not from linkDetails.
		/// </summary>
		public bool IsInherited { [UsedImplicitly] get; set; }

		public bool IsReviewLink { [UsedImplicitly] get; set; }

		public bool IsUnhealthy { [UsedImplicitly] get; set; }

		public DateTime? LastModified { [UsedImplicitly] get; set; }

		[CanBeNull]
		public PrincipalInformation LastModifiedBy { [UsedImplicitly] get; set; }

		public bool LimitUseToApplication { [UsedImplicitly] get; set; }

		/// <summary>
		/// See 3.2.5.90.1.6.1 ShareLinkKind clienttemplates.pdf
		/// </summary>
		public int LinkKind { [UsedImplicitly] get; set; }

		public DateTime? PasswordLastModified { [UsedImplicitly] get; set; }

		[CanBeNull]
		public PrincipalInformation PasswordLastModifiedBy { [UsedImplicitly] get; set; }

		public bool RequiresPassword { [UsedImplicitly] get; set; }

		public bool RestrictedShareMembership { [UsedImplicitly] get; set; }

		/// <summary>
		/// ShareId is a non-nullable Guid, so a missing value cannot appear as null here; it is
		/// whatever GetElementValueAsGuid gives back.
		/// </summary>
		public Guid ShareId { [UsedImplicitly] get; set; }

		/// <summary>
		/// Null only when the ShareTokenString element is missing. If the element is present but
		/// empty, the property is an empty string, since XElement.Value is read directly.
		/// </summary>
		[CanBeNull]
		public string ShareTokenString { [UsedImplicitly] get; set; }

		/// <summary>
		/// Read the same way as ShareTokenString: null when the Url element is missing, otherwise
		/// its text, which may be empty.
		/// </summary>
		[CanBeNull]
		public string Url { [UsedImplicitly] get; set; }

		/// <summary>
		/// A stateless factory that holds the knowledge of the XML layout; the data class itself
		/// has no parsing logic.
		/// </summary>
		public static class RestXmlFactory
		{
			[NotNull]
			public static LinkInformation Create([NotNull] XElement entryElement)
			{
				// A null entry throws here, whereas PrincipalInformation's factory returns null.
				// When a list of elements is mapped through this method, a null element raises an
				// exception instead of producing a null item.
				if(entryElement == null) { throw new ArgumentNullException(nameof(entryElement)); }

				// Every link field except isInherited lives under linkDetails. If that child is
				// missing, the whole parse fails with NoNullAllowedException and no partly filled
				// object is returned.
				var contentElement = entryElement.Element(XmlNames.PropertyNameSpace + "linkDetails")
				                     ?? throw new NoNullAllowedException();

				// Each flag passes false as the default argument to GetElementValueAsBool, and
				// LinkKind passes -1 to GetElementValueAsInt. Element names are matched
				// case-sensitively, so they must keep the capitalised spelling shown.
				return new LinkInformation
				{
					AllowsAnonymousAccess       = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "AllowsAnonymousAccess",       false),
					BlocksDownload              = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "BlocksDownload",              false),
					Created                     = contentElement.GetElementValueAsDateTime(XmlNames.PropertyNameSpace + "Created"),
					CreatedBy                   = PrincipalInformation.RestXmlFactory.Create(contentElement.Element(XmlNames.PropertyNameSpace + "CreatedBy")),
					Description                 = contentElement.GetElementAsStringWithNullCheck(XmlNames.PropertyNameSpace + "Description"),
					Embeddable                  = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "Embeddable",                 false),
					Expiration                  = contentElement.GetElementValueAsDateTime(XmlNames.PropertyNameSpace + "Expiration"),
					HasExternalGuestInvitees    = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "HasExternalGuestInvitees",   false),
					IsActive                    = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsActive",                    false),
					IsAddressBarLink            = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsAddressBarLink",            false),
					IsCreateOnlyLink            = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsCreateOnlyLink",            false),
					IsDefault                   = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsDefault",                   false),
					IsEditLink                  = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsEditLink",                  false),
					IsFormsLink                 = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsFormsLink",                 false),
					IsInherited                 = entryElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "isInherited",                   false),
					IsReviewLink                = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsReviewLink",                false),
					IsUnhealthy                 = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "IsUnhealthy",                 false),
					LastModified                = contentElement.GetElementValueAsDateTime(XmlNames.PropertyNameSpace + "LastModified"),
					LastModifiedBy              = PrincipalInformation.RestXmlFactory.Create(contentElement.Element(XmlNames.PropertyNameSpace + "LastModifiedBy")),
					LimitUseToApplication       = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "LimitUseToApplication",       false),
					LinkKind                    = contentElement.GetElementValueAsInt(XmlNames.PropertyNameSpace + "LinkKind", -1),
					PasswordLastModified        = contentElement.GetElementValueAsDateTime(XmlNames.PropertyNameSpace + "PasswordLastModified"),
					PasswordLastModifiedBy      = PrincipalInformation.RestXmlFactory.Create(contentElement.Element(XmlNames.PropertyNameSpace + "PasswordLastModifiedBy")),
					RequiresPassword            = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "RequiresPassword",            false),
					RestrictedShareMembership   = contentElement.GetElementValueAsBool(XmlNames.PropertyNameSpace + "RestrictedShareMembership",   false),
					ShareId                     = contentElement.GetElementValueAsGuid(XmlNames.PropertyNameSpace + "ShareId"),
					ShareTokenString            = contentElement.Element(XmlNames.PropertyNameSpace + "ShareTokenString")?.Value,
					Url                         = contentElement.Element(XmlNames.PropertyNameSpace + "Url")?.Value
				};
			}

			/// <summary>
			/// Namespace and name constants for this factory. Each XName joins a namespace with a
			/// local name, so a lookup matches only elements in that exact namespace.
			/// </summary>
			public static class XmlNames
			{
				[NotNull]
				public static readonly XNamespace XmlNameSpace = "http://www.w3.org/XML/1998/namespace";

				[NotNull]
				public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

				[NotNull]
				public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

				/// <summary>
				/// Namespace of the data-service property elements; every child lookup in Create is
				/// built by appending a local name to it.
				/// </summary>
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

				/// <summary>
				/// Has no namespace, so it matches only an unqualified name.
				/// </summary>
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
