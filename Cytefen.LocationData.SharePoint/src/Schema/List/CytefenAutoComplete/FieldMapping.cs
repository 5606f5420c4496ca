/*
 * Reads one auto-complete field mapping from an XML element's Source, Target and IsKeyMapping
 * attributes into an object whose values are fixed after creation.
 */
using System;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema.List.CytefenAutoComplete
{
	internal class FieldMapping
	{
		[NotNull]
		public static FieldMapping CreateFromXml([NotNull] XElement xElement, string internalFieldName)
		{
			var target = xElement.GetAttributeValueAsString(XmlNames.Target);

			// IsSelfMapping compares Target with the given internal field name, ignoring case
			// under the current culture, so Target "title" with internalFieldName "Title" gives
			// true; a null Target or a null IsKeyMapping result yields false.
			return new FieldMapping
			{
				Source = xElement.GetAttributeValueAsString(XmlNames.Source),
				Target = target,
				IsSelfMapping = target?.Equals(internalFieldName, StringComparison.CurrentCultureIgnoreCase) ?? false,
				IsKeyMapping = xElement.GetAttributeValueAsBool(XmlNames.IsKeyMapping) ?? false,
			};
		}

		private static class XmlNames
		{
			public const string Source = "Source";
			public const string Target = "Target";
			public const string IsKeyMapping = "IsKeyMapping";
		}

		public string Source { get; private set; }
		public string Target { get; private set; }
		public bool IsKeyMapping { get; private set; }
		public bool IsSelfMapping { get; private set; }
	}
}
