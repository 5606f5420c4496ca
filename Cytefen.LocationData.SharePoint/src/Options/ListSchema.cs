/*
 * Holds list schema options, namely the field names hidden in edit forms.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Options
{
    internal class ListSchema
    {
        public static readonly string[] DefaultHiddenEditFields =
        {
            "ContactPersonID",
            "ContactPersonCompanyID",
            "ContentType",
            "DocLink"
        };

        private static class XmlNames
        {
            public const string Field = "Field";
            public const string Name = "Name";
            /// <summary>
            /// The XML element actually read is named "HiddenEditFields".
            /// </summary>
            public const string HiddenViewFields = "HiddenEditFields";
        }

        /// <summary>
        /// Without xml or a HiddenEditFields element, the defaults are copied into a new list. An
        /// element with no Field children gives an empty list rather than the defaults.
        /// </summary>
        public static ListSchema CreateFromXml([CanBeNull] XElement xml)
        {
            return new ListSchema
            {
                HiddenEditFields = xml?.Element(XmlNames.HiddenViewFields)
                    ?.Elements(XmlNames.Field)
                    .Select(f => f.GetAttributeValueAsString(XmlNames.Name)).ToList()
                    ?? DefaultHiddenEditFields.ToList()
            };
        }

        [NotNull]
        public IReadOnlyList<string> HiddenEditFields { get; private set; }
    }
}
