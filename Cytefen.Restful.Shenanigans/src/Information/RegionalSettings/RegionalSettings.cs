/*
 * Turns a web's regional settings, read as an XML entry, into a RegionalSettings object whose
 * settable properties match the server's fields one to one. RestFactory.Parse finds the entry's
 * content properties and reads each field under the C# property's own name. It passes the inline
 * entry of the TimeZone link, which may be null, to the time zone factory's ParseOrDefault.
 * XmlNames supplies the element names Parse uses, borrowed from the item information parser. No
 * state is shared beyond those static names, so each call to Parse stands on its own.
 */
using System.Linq;
using System.Xml.Linq;

using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.Xml.Tools.ExtensionMethods;

using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.RegionalSettings
{
	/// <summary>
	/// The regional settings of a web (SP.RegionalSettings), with its time zone.
	/// </summary>
	public class RegionalSettings : IRegionalSettings
	{
		/// <summary>
		/// Numeric properties keep the width of the helper that fills them: short properties are
		/// read with GetElementValueAsShort and int properties with GetElementValueAsInt, so
		/// changing a property's type means changing its line in Parse too.
		/// </summary>
		public short AdjustHijriDays { get; set; }

		public short AlternateCalendarType { get; set; }

		public string AM { get; set; }

		public short CalendarType { get; set; }

		public short Collation { get; set; }

		public int CollationLCID { get; set; }

		public int DateFormat { get; set; }

		public string DateSeparator { get; set; }

		public string DecimalSeparator { get; set; }

		public string DigitGrouping { get; set; }

		public int FirstDayOfWeek { get; set; }

		public short FirstWeekOfYear { get; set; }

		public bool IsEastAsia { get; set; }

		public bool IsRightToLeft { get; set; }

		public bool IsUIRightToLeft { get; set; }

		public string ListSeparator { get; set; }

		public int LocaleId { get; set; }

		public string NegativeSign { get; set; }

		public int NegNumberMode { get; set; }

		public string PM { get; set; }

		public string PositiveSign { get; set; }

		public bool ShowWeeks { get; set; }

		public string ThousandSeparator { get; set; }

		public bool Time24 { get; set; }

		public int TimeMarkerPosition { get; set; }

		public string TimeSeparator { get; set; }

		public short WorkDayEndHour { get; set; }

		public short WorkDays { get; set; }

		public short WorkDayStartHour { get; set; }

		public ITimeZone TimeZone { get; set; }

		/// <summary>
		/// RestFactory is nested, so nameof in Parse resolves to the outer class's property names,
		/// and those names double as the XML element names; renaming a property changes the element
		/// that is read.
		/// </summary>
		[PublicAPI]
		public static class RestFactory
		{
			/// <summary>
			/// Reads the reply of _api/web/RegionalSettings?$expand=TimeZone; the time zone is the
			/// inline entry of the link titled "TimeZone", and null when there is none.
			/// </summary>
			[NotNull]
			public static RegionalSettings Parse([NotNull] XElement regionalSettingsEntryElement)
			{
				// The null-conditional chain turns a null argument, a missing content element and
				// a missing properties element into the same MalformedXmlException, which carries
				// the element as it was given.
				var properties = regionalSettingsEntryElement?.Element(XmlNames.Content)?.Element(XmlNames.Properties)
					?? throw new MalformedXmlException(
						"RegionalSettings.RestFactory: Can't find entry.content.properties",
						regionalSettingsEntryElement
					);

				// Only direct link children of the entry are searched, and the first whose title
				// attribute equals "TimeZone" wins. Casting a missing attribute to string yields
				// null, so untitled links are skipped. A link without an inline entry leaves
				// timeZoneEntry null.
				var timeZoneEntry = regionalSettingsEntryElement
					.Elements(XmlNames.Link)
					.FirstOrDefault(l => (string) l.Attribute(XmlNames.LinkTitle) == nameof(TimeZone))
					?.Element(XmlNames.Inline)
					?.Element(XmlNames.Entry);

				// A number or flag the helper returns as null becomes 0 or false, so an absent
				// value and a real zero read the same; string properties take whatever
				// GetElementAsStringWithNullCheck returns.
				return new RegionalSettings
				{
					AdjustHijriDays = properties.GetElementValueAsShort(XmlNames.Property(nameof(AdjustHijriDays))) ?? 0,
					AlternateCalendarType = properties.GetElementValueAsShort(XmlNames.Property(nameof(AlternateCalendarType))) ?? 0,
					AM = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(AM))),
					CalendarType = properties.GetElementValueAsShort(XmlNames.Property(nameof(CalendarType))) ?? 0,
					Collation = properties.GetElementValueAsShort(XmlNames.Property(nameof(Collation))) ?? 0,
					CollationLCID = properties.GetElementValueAsInt(XmlNames.Property(nameof(CollationLCID))) ?? 0,
					DateFormat = properties.GetElementValueAsInt(XmlNames.Property(nameof(DateFormat))) ?? 0,
					DateSeparator = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(DateSeparator))),
					DecimalSeparator = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(DecimalSeparator))),
					DigitGrouping = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(DigitGrouping))),
					FirstDayOfWeek = properties.GetElementValueAsInt(XmlNames.Property(nameof(FirstDayOfWeek))) ?? 0,
					FirstWeekOfYear = properties.GetElementValueAsShort(XmlNames.Property(nameof(FirstWeekOfYear))) ?? 0,
					IsEastAsia = properties.GetElementValueAsBool(XmlNames.Property(nameof(IsEastAsia))) ?? false,
					IsRightToLeft = properties.GetElementValueAsBool(XmlNames.Property(nameof(IsRightToLeft))) ?? false,
					IsUIRightToLeft = properties.GetElementValueAsBool(XmlNames.Property(nameof(IsUIRightToLeft))) ?? false,
					ListSeparator = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(ListSeparator))),
					LocaleId = properties.GetElementValueAsInt(XmlNames.Property(nameof(LocaleId))) ?? 0,
					NegativeSign = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(NegativeSign))),
					NegNumberMode = properties.GetElementValueAsInt(XmlNames.Property(nameof(NegNumberMode))) ?? 0,
					PM = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(PM))),
					PositiveSign = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(PositiveSign))),
					ShowWeeks = properties.GetElementValueAsBool(XmlNames.Property(nameof(ShowWeeks))) ?? false,
					ThousandSeparator = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(ThousandSeparator))),
					Time24 = properties.GetElementValueAsBool(XmlNames.Property(nameof(Time24))) ?? false,
					TimeMarkerPosition = properties.GetElementValueAsInt(XmlNames.Property(nameof(TimeMarkerPosition))) ?? 0,
					TimeSeparator = properties.GetElementAsStringWithNullCheck(XmlNames.Property(nameof(TimeSeparator))),
					WorkDayEndHour = properties.GetElementValueAsShort(XmlNames.Property(nameof(WorkDayEndHour))) ?? 0,
					WorkDays = properties.GetElementValueAsShort(XmlNames.Property(nameof(WorkDays))) ?? 0,
					WorkDayStartHour = properties.GetElementValueAsShort(XmlNames.Property(nameof(WorkDayStartHour))) ?? 0,
					TimeZone = global::Cytefen.Restful.Shenanigans.Information.RegionalSettings.TimeZone.RestFactory.ParseOrDefault(timeZoneEntry)
				};
			}

			/// <summary>
			/// The names are taken from the item information parser's XmlNames, so this reader
			/// matches elements in the same namespaces as that one.
			/// </summary>
			[PublicAPI]
			public static class XmlNames
			{
				[NotNull] public static XName Entry { get; } = ItemInformation.RestXmlFactory.XmlNames.Entry;
				[NotNull] public static XName Content { get; } = ItemInformation.RestXmlFactory.XmlNames.Content;
				[NotNull] public static XName Properties { get; } = ItemInformation.RestXmlFactory.XmlNames.Properties;
				[NotNull] public static XName Link { get; } = ItemInformation.RestXmlFactory.XmlNames.Link;
				[NotNull] public static XName LinkTitle { get; } = ItemInformation.RestXmlFactory.XmlNames.LinkTitle;
				[NotNull] public static XName Inline { get; } = ItemInformation.RestXmlFactory.XmlNames.Inline;

				/// <summary>
				/// Prefixes the name with the shared property namespace, so
				/// Property(nameof(LocaleId)) gives the XName of the LocaleId element in that
				/// namespace.
				/// </summary>
				[NotNull]
				public static XName Property([NotNull] string name) => ItemInformation.RestXmlFactory.XmlNames.PropertyNameSpace + name;
			}
		}
	}
}
