/*
 * Holds values read from auto-complete schema XML: a field reference with a name and display name,
 * and a filter that keeps its CombineOperator attribute and its text content as strings.
 */
using System;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema.List.CytefenAutoComplete
{
	internal class FieldRef
	{
		[NotNull]
		public static FieldRef CreateFromXml(XElement xElement)
		{
			return new FieldRef
			{
				Name = xElement.GetAttributeValueAsString(XmlNames.Name),
				DisplayName = xElement.GetAttributeValueAsString(XmlNames.DisplayName)
			};
		}

		private static class XmlNames
		{
			public const string Name = "Name";
			public const string DisplayName = "DisplayName";
		}

		public string Name { get; private set; }
		public string DisplayName { get; private set; }
	}

	internal class Filter
	{
		[CanBeNull]
		public static Filter CreateFromXml([CanBeNull] XElement xElement)
		{
			// A missing filter element gives null rather than an empty Filter, so callers must
			// check the result.
			if (xElement == null)
				return null;

			// Value is the concatenated text of the element and its descendants with surrounding
			// whitespace trimmed, e.g. text "  Open  " becomes "Open".
			return new Filter
			{
				CombineOperator = xElement.GetAttributeValueAsString(XmlNames.CombineOperator),
				Value = xElement.Value.Trim()
			};
		}

		private static class XmlNames
		{
			public const string CombineOperator = "CombineOperator";
		}

		public string CombineOperator { get; private set; }
		public string Value { get; private set; }
	}
}
