/*
 * Assembles the permission details of one securable object from an XML entry plus values the
 * caller already has. Create stores the URLs and the sharing flag as given. It then walks content,
 * properties and permissionsInformation, and maps each element under links, principals and
 * siteAdmins through LinkInformation.RestXmlFactory.Create,
 * PrincipalInformation.RestXmlFactory.CreatePrincipal and
 * PrincipalInformation.RestXmlFactory.Create respectively. A missing level anywhere on that path
 * yields empty lists rather than an error, and hasUniquePermissions then falls back to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Extensions;

namespace Cytefen.Restful.Shenanigans.Information.Permission
{
	/// <summary>
	/// The list properties start as empty lists, so a newly constructed instance exposes no null
	/// collections unless a caller assigns one.
	/// </summary>
	public class SecurableInformation
	{
		public bool HasSharingInfo { [UsedImplicitly] get; set; }

		public bool HasUniqueRoleAssignments { [UsedImplicitly] get; set; }

		/// <summary>
		/// The empty-string defaults keep the NotNull contract for instances built outside the
		/// factory; the factory overwrites them with its arguments.
		/// </summary>
		[NotNull]
		public string WebUrl { [UsedImplicitly] get; set; } = "";

		[NotNull]
		public string ObjectRestUrl { [UsedImplicitly] get; set; } = "";

		[NotNull]
		public string ContextInfoUrl { [UsedImplicitly] get; set; } = "";

		[NotNull]
		public List<LinkInformation> LinksInformation { [UsedImplicitly] get; set; } = new List<LinkInformation>();

		/// <summary>
		/// Can hold null entries: CreatePrincipal returns null for an empty element, and the
		/// factory keeps those results in the list.
		/// </summary>
		[NotNull]
		public List<PrincipalInformation> PrincipalsInformation { [UsedImplicitly] get; set; } = new List<PrincipalInformation>();

		/// <summary>
		/// Filled by Create directly, because siteAdmins elements are principal elements themselves
		/// rather than role/principal wrappers. This list can also contain nulls for empty
		/// elements.
		/// </summary>
		[NotNull]
		public List<PrincipalInformation> SiteAdminsInformation { [UsedImplicitly] get; set; } = new List<PrincipalInformation>();

		public static class RestXmlFactory
		{
			[NotNull]
			public static SecurableInformation Create([NotNull] string webUrl,
			                                          [NotNull] string objectRestUrl,
			                                          bool hasSharingInfo,
			                                          [NotNull] string contextInfoUrl,
			                                          [NotNull] XElement entryElement)
			{
				// Only entryElement is checked for null; a missing content or properties child is
				// tolerated by the ?. chain below.
				if(entryElement == null) { throw new ArgumentNullException(nameof(entryElement)); }

				// Parse the additional information about sharing settings:
				var contentElement = entryElement.Element(XmlNames.Content)
				                                  ?.Element(XmlNames.Properties);

				// Every step uses ?., so a missing permissionsInformation element leaves all three
				// element lists null, and the initializer turns those into empty lists.
				var permissionsInformationElement = contentElement?.Element(XmlNames.PropertyNameSpace + "permissionsInformation");
				// ToList captures the matched elements once. For example, a links element with
				// three element children produces three LinkInformation objects, in document
				// order.
				var linkInformationElements       = permissionsInformationElement?.Element(XmlNames.PropertyNameSpace + "links")
				                                                          ?.Elements(XmlNames.PropertyNameSpace + "element")
				                                                          .ToList();
				var principalsInformationElements = permissionsInformationElement?.Element(XmlNames.PropertyNameSpace + "principals")
				                                                              ?.Elements(XmlNames.PropertyNameSpace + "element")
				                                                              .ToList();
				var siteAdminsInformationElements = permissionsInformationElement?.Element(XmlNames.PropertyNameSpace + "siteAdmins")
				                                                              ?.Elements(XmlNames.PropertyNameSpace + "element")
				                                                              .ToList();

				// Each mapping runs eagerly because of ToList. A single link element without
				// linkDetails therefore throws NoNullAllowedException here, and no
				// SecurableInformation is returned.
				var result = new SecurableInformation
					{
						WebUrl          = webUrl,
						ObjectRestUrl   = objectRestUrl,
						HasSharingInfo  = hasSharingInfo,
						ContextInfoUrl = contextInfoUrl,
						HasUniqueRoleAssignments = contentElement?.GetElementValueAsBool( XmlNames.PropertyNameSpace + "hasUniquePermissions", false ) ?? false,
						LinksInformation = linkInformationElements?.ToList()
						                                          .Select(LinkInformation.RestXmlFactory.Create)
						                                          .ToList() ?? new List<LinkInformation>(),
						PrincipalsInformation = principalsInformationElements?.ToList()
						                                                     .Select(PrincipalInformation.RestXmlFactory.CreatePrincipal)
						                                                     .ToList() ?? new List<PrincipalInformation>(),
						SiteAdminsInformation = siteAdminsInformationElements?.ToList()
						                                                     .Select(PrincipalInformation.RestXmlFactory.Create)
						                                                     .ToList() ?? new List<PrincipalInformation>()
					};

				return result;
			}

			/// <summary>
			/// Content and Properties locate the content wrapper and its properties block; all
			/// element names beneath them use PropertyNameSpace.
			/// </summary>
			public static class XmlNames
			{
				[NotNull]
				public static readonly XNamespace XmlNameSpace = "http://www.w3.org/XML/1998/namespace";

				[NotNull]
				public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

				[NotNull]
				public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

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
				public static readonly XName Feed = RootNameSpace + "feed";

				[NotNull]
				public static readonly XName Properties = MetadataNameSpace + "properties";
			}
		}
	}
}
