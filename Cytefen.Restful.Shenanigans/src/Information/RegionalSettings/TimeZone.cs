/*
 * Holds a time zone's identifier, description and bias values, and builds one from an XML entry.
 * RestFactory.ParseOrDefault reads Id and Description from the entry's content/properties element.
 * It reads the three bias values from the Information element nested inside that properties
 * element, using the names defined in XmlNames.
 */
using System.Xml.Linq;

using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;
using Cytefen.SharePoint.Abstractions.Model;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.RegionalSettings
{
	public class TimeZone : ITimeZone
	{
		public int Id { get; set; }

		public string Description { get; set; }

		public int Bias { get; set; }

		public int DaylightBias { get; set; }

		public int StandardBias { get; set; }

		[PublicAPI]
		public static class RestFactory
		{
			/// <summary>
			/// Returns null for a null element, since the default of a class type is null. Throws
			/// MalformedXmlException naming the missing path when content/properties or
			/// properties/information cannot be found. Converting each individual value is left to
			/// the shared Int32Parser and StringParser instances.
			/// </summary>
			public static TimeZone ParseOrDefault([CanBeNull] XElement timeZoneEntryElement)
			{
				if (timeZoneEntryElement == null) return default;

				// The null-conditional on content lets a missing content element fall through to
				// the same exception as a missing properties element.
				var propertiesElement =
					timeZoneEntryElement.Element(XmlNames.Content)?.Element(
						XmlNames.Properties
					)
					?? throw new MalformedXmlException(
						"TimeZone.RestFactory: Can't find entry.content.properties",
						timeZoneEntryElement
					);

				var informationElement = propertiesElement.Element(XmlNames.Information)
					?? throw new MalformedXmlException(
						"TimeZone.RestFactory: Can't find entry.content.properties.information",
						timeZoneEntryElement
					);

				var id = Int32Parser.Instance.Parse(propertiesElement.Element(XmlNames.Id));

				var description = StringParser.Instance.Parse(propertiesElement.Element(XmlNames.Description));

				var bias = Int32Parser.Instance.Parse(informationElement.Element(XmlNames.Bias));

				var daylightBias = Int32Parser.Instance.Parse(
					informationElement.Element(XmlNames.DaylightBias)
				);

				var standardBias = Int32Parser.Instance.Parse(
					informationElement.Element(XmlNames.StandardBias)
				);

				return new TimeZone
				{
					Id = id,
					Description = description,
					Bias = bias,
					DaylightBias = daylightBias,
					StandardBias = standardBias
				};
			}

			/// <summary>
			/// Each name joins a namespace taken from ItemInformation's REST factory with the
			/// member name. Content and Properties are lowercased to "content" and "properties",
			/// while the remaining names keep their casing, such as Id or DaylightBias.
			/// </summary>
			[PublicAPI]
			public static class XmlNames
			{
				[NotNull]
				public static XName Content { get; } =
					ItemInformation.RestXmlFactory.XmlNames.RootNameSpace + nameof(Content).ToLowerInvariant();

				[NotNull]
				public static XName Properties { get; } =
					ItemInformation.RestXmlFactory.XmlNames.MetadataNameSpace + nameof(Properties).ToLowerInvariant();

				[NotNull]
				public static XName Description { get; } =
					ItemInformation.RestXmlFactory.XmlNames.PropertyNameSpace + nameof(Description);

				[NotNull]
				public static XName Id { get; } =
					ItemInformation.RestXmlFactory.XmlNames.PropertyNameSpace + nameof(Id);

				[NotNull]
				public static XName Information { get; } =
					ItemInformation.RestXmlFactory.XmlNames.PropertyNameSpace + nameof(Information);

				[NotNull]
				public static XName Bias { get; } =
					ItemInformation.RestXmlFactory.XmlNames.PropertyNameSpace + nameof(Bias);

				[NotNull]
				public static XName DaylightBias { get; } =
					ItemInformation.RestXmlFactory.XmlNames.PropertyNameSpace + nameof(DaylightBias);

				[NotNull]
				public static XName StandardBias { get; } =
					ItemInformation.RestXmlFactory.XmlNames.PropertyNameSpace + nameof(StandardBias);
			}
		}
	}
}
