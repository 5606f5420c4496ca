/*
 * Turns Atom-formatted REST XML into WebInformation objects. CreateWebInformationCollection walks
 * the direct entry children of a feed element and passes each one to CreateWebInformation. That
 * method finds the entry's content/properties element and reads each field from it, using a fixed
 * default wherever a typed helper yields null. XmlNames holds the qualified names both methods
 * look up; they must match the incoming namespaces, or entries are skipped and the properties
 * lookup fails. The objects produced are plain mutable property bags with no link back to the XML.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

#endregion

#pragma warning disable CA1724

namespace Cytefen.Restful.Shenanigans.Information.Web
{
	/// <summary>
	/// Holds one web's settings as filled in by RestXmlFactory; setters are public, so values can
	/// be changed after parsing, and nothing writes them back to the XML.
	/// </summary>
	[PublicAPI]
	public class WebInformation
	{
		/// <summary>
		/// Unlike every other property, this comes from the entry's Atom id element rather than
		/// from the properties block.
		/// </summary>
		public string ObjectRestUrl { get; set; }
		public bool AllowRssFeeds { get; set; }
		public string AlternateCssUrl { get; set; }
		public Guid AppInstanceId { get; set; }
		/// <summary>
		/// Parsed through the short-typed helper to fit Int16; falls back to 0.
		/// </summary>
		public Int16 Configuration { get; set; }
		/// <summary>
		/// Both date properties fall back to DateTime.MinValue, so that value means no date was
		/// obtained.
		/// </summary>
		public DateTime Created { get; set; }
		/// <summary>
		/// Read one level deeper, from a StringValue child of the CurrentChangeToken element; it
		/// stays null when that element is missing.
		/// </summary>
		public string CurrentChangeToken { get; set; }
		public string CustomMasterUrl { get; set; }
		public string Description { get; set; }
		public bool DocumentLibraryCalloutOfficeWebAppPreviewersDisabled { get; set; }
		public bool EnableMinimalDownload { get; set; }
		public Guid Id { get; set; }
		public bool IsMultilingual { get; set; }
		public int Language { get; set; }
		public DateTime LastItemModifiedDate { get; set; }
		public string MasterUrl { get; set; }
		public bool OverwriteTranslationsOnChange { get; set; }
		public bool QuickLaunchEnabled { get; set; }
		public bool RecycleBinEnabled { get; set; }
		public string ServerRelativeUrl { get; set; }
		public string SiteLogoUrl { get; set; }
		public bool SyndicationEnabled { get; set; }
		public string ThemedCssFolderUrl { get; set; }
		public string Title { get; set; }
		public bool TreeViewEnabled { get; set; }
		public int UIVersion { get; set; }
		public bool UIVersionConfigurationEnabled { get; set; }
		public string Url { get; set; }
		public string WebTemplate { get; set; }

		/// <summary>
		/// Stateless factory: every call builds fresh objects from the element it is given.
		/// </summary>
		public static class RestXmlFactory
		{
			#region XML Parsing

			[ItemNotNull]
			[NotNull]
			public static IReadOnlyList<WebInformation> CreateWebInformationCollection(XElement webCollectionElement)
			{
				if (webCollectionElement == null)
				{
					throw new ArgumentNullException(nameof(webCollectionElement));
				}

				// Elements matches only direct children named entry in the Atom namespace, so
				// other children are ignored and an empty feed gives an empty list. ToList runs
				// the parsing eagerly, so a MalformedXmlException from any single entry aborts the
				// whole call here instead of surfacing later during enumeration.
				return (from bewWebElement in webCollectionElement.Elements(XmlNames.Entry)
					select CreateWebInformation(bewWebElement)).ToList();
			}

			/// <summary>
			/// Despite the parameter name, this expects a single Atom entry element.
			/// </summary>
			[NotNull]
			public static WebInformation CreateWebInformation(XElement listElement)
			{
				if (listElement == null)
				{
					throw new ArgumentNullException(nameof(listElement));
				}

				// The null-conditional chain turns a missing content or properties element into
				// null instead of a NullReferenceException, so the check below can report it.
				var contentProperties = listElement.Element(XmlNames.Content)?.Element(XmlNames.Properties);

				if (contentProperties == null)
				{
					// The offending entry is attached to the exception so callers can inspect it.
					throw new MalformedXmlException("WebInformation.RestXmlFactory: Can't find entry.content.properties", listElement);
				}

				// Whenever a typed helper returns null, ?? supplies a default. AllowRssFeeds,
				// EnableMinimalDownload, QuickLaunchEnabled, RecycleBinEnabled and
				// SyndicationEnabled default to true; the other booleans default to false; Guids
				// default to Guid.Empty and numbers to 0. For example, a null result reads as
				// enabled for RecycleBinEnabled but as disabled for TreeViewEnabled. Callers
				// cannot tell a default from a real value, and the string properties get no
				// default.
				var result =
					new WebInformation
						{
							ObjectRestUrl = listElement.GetElementAsStringWithNullCheck(XmlNames.RestId),
							AllowRssFeeds = contentProperties.GetElementValueAsBool(XmlNames.AllowRssFeeds) ?? true,
							AlternateCssUrl = contentProperties.GetElementAsStringWithNullCheck(XmlNames.AlternateCssUrl),
							AppInstanceId = contentProperties.GetElementValueAsGuid(XmlNames.AppInstanceId) ?? Guid.Empty,
							Configuration = contentProperties.GetElementValueAsShort(XmlNames.Configuration) ?? 0,
							Created = contentProperties.GetElementValueAsDateTime(XmlNames.Created) ?? DateTime.MinValue,
							CurrentChangeToken = contentProperties.Element(XmlNames.CurrentChangeToken)?.GetElementAsStringWithNullCheck(XmlNames.StringValue),
							CustomMasterUrl = contentProperties.GetElementAsStringWithNullCheck(XmlNames.CustomMasterUrl),
							Description = contentProperties.GetElementAsStringWithNullCheck(XmlNames.Description),
							DocumentLibraryCalloutOfficeWebAppPreviewersDisabled =
								contentProperties.GetElementValueAsBool(XmlNames.DocumentLibraryCalloutOfficeWebAppPreviewersDisabled) ?? false,
							EnableMinimalDownload = contentProperties.GetElementValueAsBool(XmlNames.EnableMinimalDownload) ?? true,
							Id = contentProperties.GetElementValueAsGuid(XmlNames.Id) ?? Guid.Empty,
							IsMultilingual = contentProperties.GetElementValueAsBool(XmlNames.IsMultilingual) ?? false,
							Language = contentProperties.GetElementValueAsInt(XmlNames.Language) ?? 0,
							LastItemModifiedDate =
								contentProperties.GetElementValueAsDateTime(XmlNames.LastItemModifiedDate) ?? DateTime.MinValue,
							MasterUrl = contentProperties.GetElementAsStringWithNullCheck(XmlNames.MasterUrl),
							OverwriteTranslationsOnChange = contentProperties.GetElementValueAsBool(XmlNames.OverwriteTranslationsOnChange) ?? false,
							QuickLaunchEnabled = contentProperties.GetElementValueAsBool(XmlNames.QuickLaunchEnabled) ?? true,
							RecycleBinEnabled = contentProperties.GetElementValueAsBool(XmlNames.RecycleBinEnabled) ?? true,
							ServerRelativeUrl = contentProperties.GetElementAsStringWithNullCheck(XmlNames.ServerRelativeUrl),
							SiteLogoUrl = contentProperties.GetElementAsStringWithNullCheck(XmlNames.SiteLogoUrl),
							SyndicationEnabled = contentProperties.GetElementValueAsBool(XmlNames.SyndicationEnabled) ?? true,
							ThemedCssFolderUrl = contentProperties.GetElementAsStringWithNullCheck(XmlNames.ThemedCssFolderUrl),
							Title = contentProperties.GetElementAsStringWithNullCheck(XmlNames.Title),
							TreeViewEnabled = contentProperties.GetElementValueAsBool(XmlNames.TreeViewEnabled) ?? false,
							UIVersion = contentProperties.GetElementValueAsInt(XmlNames.UIVersion) ?? 0,
							UIVersionConfigurationEnabled = contentProperties.GetElementValueAsBool(XmlNames.UIVersionConfigurationEnabled) ?? false,
							Url = contentProperties.GetElementAsStringWithNullCheck(XmlNames.Url),
							WebTemplate = contentProperties.GetElementAsStringWithNullCheck(XmlNames.WebTemplate)
						};

				return result;
			}

			/// <summary>
			/// Three namespaces are in play: Atom for the envelope (entry, id, content), the
			/// metadata namespace for the properties wrapper, and PropertyNameSpace for the
			/// individual fields.
			/// </summary>
			internal static class XmlNames
			{
				[NotNull]
				public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

				[NotNull]
				public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

				[NotNull]
				public static readonly XName Entry = RootNameSpace + "entry";

				[NotNull]
				public static readonly XName Link = RootNameSpace + "link";

				/// <summary>
				/// Has no namespace, so it matches only an unqualified title attribute or element.
				/// </summary>
				[NotNull]
				public static readonly XName LinkTitle = "title";

				[NotNull]
				public static readonly XName Inline = MetadataNameSpace + "inline";

				[NotNull]
				public static readonly XName RestId = RootNameSpace + "id";

				[NotNull]
				public static readonly XName Content = RootNameSpace + "content";

				[NotNull]
				public static readonly XName Properties = MetadataNameSpace + "properties";

				/// <summary>
				/// Static fields initialize in textual order. Each name built from
				/// PropertyNameSpace must stay below this line; otherwise it would see a null
				/// namespace while the class initializes.
				/// </summary>
				[NotNull]
				public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

				[NotNull]
				public static readonly XName AllowRssFeeds = PropertyNameSpace + "AllowRssFeeds";

				[NotNull]
				public static readonly XName AlternateCssUrl = PropertyNameSpace + "AlternateCssUrl";

				[NotNull]
				public static readonly XName AppInstanceId = PropertyNameSpace + "AppInstanceId";

				[NotNull]
				public static readonly XName Configuration = PropertyNameSpace + "Configuration";

				[NotNull]
				public static readonly XName Created = PropertyNameSpace + "Created";

				/// <summary>
				/// Names the wrapper only; the token text itself is read through StringValue.
				/// </summary>
				[NotNull]
				public static readonly XName CurrentChangeToken = PropertyNameSpace + "CurrentChangeToken";

				[NotNull]
				public static readonly XName StringValue = PropertyNameSpace + "StringValue";

				[NotNull]
				public static readonly XName CustomMasterUrl = PropertyNameSpace + "CustomMasterUrl";

				[NotNull]
				public static readonly XName Description = PropertyNameSpace + "Description";

				[NotNull]
				public static readonly XName DocumentLibraryCalloutOfficeWebAppPreviewersDisabled =
					PropertyNameSpace + "DocumentLibraryCalloutOfficeWebAppPreviewersDisabled";

				[NotNull]
				public static readonly XName EnableMinimalDownload = PropertyNameSpace + "EnableMinimalDownload";

				/// <summary>
				/// Not the same as RestId: this is the property-namespace Id parsed into a Guid,
				/// while RestId is the Atom id that feeds ObjectRestUrl.
				/// </summary>
				[NotNull]
				public static readonly XName Id = PropertyNameSpace + "Id";

				[NotNull]
				public static readonly XName IsMultilingual = PropertyNameSpace + "IsMultilingual";

				[NotNull]
				public static readonly XName Language = PropertyNameSpace + "Language";

				[NotNull]
				public static readonly XName LastItemModifiedDate = PropertyNameSpace + "LastItemModifiedDate";

				[NotNull]
				public static readonly XName MasterUrl = PropertyNameSpace + "MasterUrl";

				[NotNull]
				public static readonly XName OverwriteTranslationsOnChange = PropertyNameSpace + "OverwriteTranslationsOnChange";

				[NotNull]
				public static readonly XName QuickLaunchEnabled = PropertyNameSpace + "QuickLaunchEnabled";

				[NotNull]
				public static readonly XName RecycleBinEnabled = PropertyNameSpace + "RecycleBinEnabled";

				[NotNull]
				public static readonly XName ServerRelativeUrl = PropertyNameSpace + "ServerRelativeUrl";

				[NotNull]
				public static readonly XName SiteLogoUrl = PropertyNameSpace + "SiteLogoUrl";

				[NotNull]
				public static readonly XName SyndicationEnabled = PropertyNameSpace + "SyndicationEnabled";

				[NotNull]
				public static readonly XName ThemedCssFolderUrl = PropertyNameSpace + "ThemedCssFolderUrl";

				[NotNull]
				public static readonly XName Title = PropertyNameSpace + "Title";

				[NotNull]
				public static readonly XName TreeViewEnabled = PropertyNameSpace + "TreeViewEnabled";

				/// <summary>
				/// Read as an int with a default of 0, the same as Language.
				/// </summary>
				[NotNull]
				public static readonly XName UIVersion = PropertyNameSpace + "UIVersion";

				[NotNull]
				public static readonly XName UIVersionConfigurationEnabled = PropertyNameSpace + "UIVersionConfigurationEnabled";

				[NotNull]
				public static readonly XName Url = PropertyNameSpace + "Url";

				[NotNull]
				public static readonly XName WebTemplate = PropertyNameSpace + "WebTemplate";
			}

			#endregion
		}
	}
}
