/*
 * Wraps one refiner element of schema XML: CreateFromXml reads its TypeAsString and Name
 * attributes and keeps the whole element as Schema, which SearchRefinerEntry later reads for
 * title, combine operator and predefined values.
 */
using JetBrains.Annotations;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.LocationData.SharePoint.Search.Refiners
{
    internal class RefinerDefinition
    {
        public string Name { get; set; }
        public string TypeAsString { get; set; }
        public XElement Schema { get; set; }

        /// <summary>
        /// Schema is the same element that was passed in, not a copy, so any later change to that
        /// element shows through Schema.
        /// </summary>
        public static RefinerDefinition CreateFromXml(XElement element)
        {
            var typeAsString = element.GetAttributeValueAsString(XmlNames.TypeAsString);
            var name = element.GetAttributeValueAsString(XmlNames.Name);
            return new RefinerDefinition
            {
                TypeAsString = typeAsString,
                Name = name,
                Schema = element
            };
        }


        private static class XmlNames
        {
            [NotNull] public const string TypeAsString = "TypeAsString";

            [NotNull] public const string Name = "Name";
        }
    }
}
