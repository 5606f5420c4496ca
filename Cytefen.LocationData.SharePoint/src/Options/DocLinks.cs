/*
 * Reads document-link options from an optional XML element: an IncrementVersion flag read from an
 * attribute, and the texts of Exception elements nested under an Exceptions child. When the
 * element itself is null, both null-conditional chains stop early, and the result is false and an
 * empty list. An Exceptions child that has no Exception elements also yields an empty list, so
 * Exceptions is never null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Options
{
    internal class DocLinks
    {
        public static DocLinks CreateFromXml([CanBeNull] XElement xElement)
        {
            var link = new DocLinks
            {
                IncrementVersion = xElement?.GetAttributeValueAsBool(XmlNames.IncrementVersion) ?? false,
                Exceptions =
                    xElement?.Element(XmlNames.Exceptions)?.Elements(XmlNames.Exception)
                        .Select(v => v.Value)
                        .ToList() ?? new List<string>()
            };
            return link;
        }


        public bool IncrementVersion { get; private set; }
        public IReadOnlyList<string> Exceptions { get; private set; }


        private static class XmlNames
        {
            public const string IncrementVersion = "IncrementVersion";

            public const string Exceptions = "Exceptions";

            public const string Exception = "Exception";
        }
    }
}
