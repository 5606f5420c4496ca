/*
 * Reads list metadata options from attributes of the given element.
 */
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Options
{
    internal class Metadata
    {
        /// <summary>
        /// AllowRequiredFileFieldValuesToBeEmpty defaults to true when xml is null or the attribute
        /// helper yields null.
        /// </summary>
        public static Metadata CreateFromXml([CanBeNull] XElement xml)
        {
            return new Metadata
            {
                AllowRequiredFileFieldValuesToBeEmpty =
                    xml?.GetAttributeValueAsBool(XmlNames.AllowRequiredFileFieldValuesToBeEmpty) ?? true
            };
        }

        private static class XmlNames
        {
            public const string AllowRequiredFileFieldValuesToBeEmpty = "AllowRequiredFileFieldValuesToBeEmpty";
        }

        public bool AllowRequiredFileFieldValuesToBeEmpty { get; set; }
    }
}
