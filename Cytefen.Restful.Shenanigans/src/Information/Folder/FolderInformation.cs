/*
 * Turns an Atom XML entry from the REST API, describing one folder, into a FolderInformation
 * object. RestXmlFactory.Create requires the entry's content/properties element and reads each
 * folder property from it, using default values for properties that are absent. When the entry has
 * an inline-expanded "Properties" link, that nested entry becomes the folder's property bag.
 * XmlNames holds the namespaced element names the factory looks up.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.PropertyBag;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Folder
{
/// <summary>
/// Mutable data holder implementing IFolder; FolderEnsurer fills it from both folder lookups and
/// folder creation responses.
/// </summary>
public class FolderInformation : IFolder
{
	public string ObjectRestUrl { get; set; }

	public bool Exists { get; set; }

	public bool IsWOPIEnabled { get; set; }

	public int ItemCount { get; set; }

	public string Name { get; set; }

	public string ProgID { get; set; }

	public string ServerRelativeUrl { get; set; }

	public DateTime TimeCreated { get; set; }

	public DateTime TimeLastModified { get; set; }

	public Guid UniqueId { get; set; }

	public string WelcomePage { get; set; }

	public FolderPropertyBagInformation Properties { get; set; }

	/// <summary>
	/// Builds FolderInformation from a single Atom entry element, as returned by the folder REST
	/// endpoints.
	/// </summary>
	public static class RestXmlFactory
	{
		[NotNull]
		public static FolderInformation Create( XElement folderElement )
		{
			if( folderElement == null )
			{
				throw new ArgumentNullException( nameof( folderElement ) );
			}

			// The entry must contain content and then m:properties. Otherwise a
			// MalformedXmlException is thrown, carrying the whole entry for diagnosis.
			var propertiesElement = folderElement.Element( XmlNames.Content )?.Element( XmlNames.Properties );
			if( propertiesElement == null )
			{
				throw new MalformedXmlException(
					$"{nameof( FolderInformation )}.{nameof( RestXmlFactory )}: Can't find entry.content.properties",
					folderElement );
			}

			var folderElementRecordInfo = folderElement.Element( XmlNames.Content )?.Element( XmlNames.Properties );
			// Finds the atom link titled "Properties" whose m:inline wraps an entry. That entry
			// exists only when the response expanded the property bag; when it is absent,
			// Properties stays null.
			var propertyElement = folderElement?.Elements( XmlNames.Link ).FirstOrDefault( l =>
				l.Attribute( XmlNames.LinkTitle )?.Value == "Properties" )
			?.Element( XmlNames.Inline )?.Element( XmlNames.Entry );
			var folderPropertiesInfo =
				propertyElement != null ? FolderPropertyBagInformation.Create( propertyElement ) : null;

			// ObjectRestUrl comes from the entry's own atom id rather than from the properties
			// element. Missing typed values fall back to false, 0, DateTime.MinValue or
			// Guid.Empty.
			var folderInfo = new FolderInformation
			{
				ObjectRestUrl = folderElement.GetElementAsStringWithNullCheck( XmlNames.RestId ),
				Exists = folderElementRecordInfo?.GetElementValueAsBool(XmlNames.Exists) ?? false,
				IsWOPIEnabled = folderElementRecordInfo?.GetElementValueAsBool( XmlNames.IsWOPIEnabled ) ?? false,
				ItemCount = folderElementRecordInfo?.GetElementValueAsInt( XmlNames.ItemCount ) ?? 0,
				Name = folderElementRecordInfo?.GetElementAsStringWithNullCheck( XmlNames.Name ),
				ProgID = folderElementRecordInfo?.GetElementAsStringWithNullCheck( XmlNames.ProgID ),
				ServerRelativeUrl =
					folderElementRecordInfo?.GetElementAsStringWithNullCheck( XmlNames.ServerRelativeUrl ),
				TimeCreated =
					folderElementRecordInfo?.GetElementValueAsDateTime( XmlNames.TimeCreated ) ?? DateTime.MinValue,
				TimeLastModified =
					folderElementRecordInfo?.GetElementValueAsDateTime( XmlNames.TimeLastModified ) ?? DateTime.MinValue,
				UniqueId = folderElementRecordInfo?.GetElementValueAsGuid(XmlNames.UniqueId) ?? Guid.Empty,
				WelcomePage = folderElementRecordInfo?.GetElementAsStringWithNullCheck(XmlNames.WelcomePage),
				Properties = folderPropertiesInfo
			};

			return folderInfo;
		}

		/// <summary>
		/// Three namespaces are involved: Atom for the envelope and links, the metadata namespace
		/// for properties and inline, and the dataservices namespace for the individual folder
		/// values.
		/// </summary>
		internal static class XmlNames
		{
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
			public static readonly XName Properties = MetadataNameSpace + "properties";

			[NotNull]
			public static readonly XName Exists = PropertyNameSpace + "Exists";

			[NotNull]
			public static readonly XName IsWOPIEnabled = PropertyNameSpace + "IsWOPIEnabled";

			[NotNull]
			public static readonly XName ItemCount = PropertyNameSpace + "ItemCount";

			[NotNull]
			public static readonly XName Name = PropertyNameSpace + "Name";

			[NotNull]
			public static readonly XName ProgID = PropertyNameSpace + "ProgID";

			[NotNull]
			public static readonly XName ServerRelativeUrl = PropertyNameSpace + "ServerRelativeUrl";

			[NotNull]
			public static readonly XName TimeCreated = PropertyNameSpace + "TimeCreated";

			[NotNull]
			public static readonly XName TimeLastModified = PropertyNameSpace + "TimeLastModified";

			[NotNull]
			public static readonly XName UniqueId = PropertyNameSpace + "UniqueId";

			[NotNull]
			public static readonly XName WelcomePage = PropertyNameSpace + "WelcomePage";

			[NotNull]
			public static readonly XName Link = RootNameSpace + "link";

			/// <summary>
			/// Has no namespace because the title attribute on a link is unqualified.
			/// </summary>
			[NotNull]
			public static readonly XName LinkTitle = "title";

			[NotNull]
			public static readonly XName Inline = MetadataNameSpace + "inline";
		}
	}
}
}
