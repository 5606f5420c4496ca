/*
 * Reads auto-complete options from XML: the field names used for contact lookup, and the fields
 * where auto-complete is turned off. A null or missing section gives defaults, so CreateFromXml
 * always returns an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Options
{
    // Only using Field name values so far.
    internal class CytefenAutoCompleteOptions
    {
        [NotNull]
        public static CytefenAutoCompleteOptions CreateFromXml(XElement xElement)
        {
            // Reads the Name attribute of each Field under ContactLookupFields. The result stays
            // null when either element is missing.
            IReadOnlyList<string> contactLookupFields = xElement?.Element(XmlNames.ContactLookupFields)
                ?.Elements(XmlNames.Field)
                .Select(e => e.GetAttributeValueAsString(XmlNames.Name))
                .ToList();
            
            // An empty list falls back to Email, Email2 and Email3, so contact lookup always has
            // fields to use.
            if (contactLookupFields == null || contactLookupFields.Count == 0)
            {
                contactLookupFields = DefaultContactLookupFields;
            }

            // Unlike contact fields, a missing or empty DisableForFields list stays empty, meaning
            // nothing is disabled.
            var disableForFields = Array.Empty<string>() as IReadOnlyList<string>;

            var xDisableForFields = xElement?.Element(XmlNames.DisableForFields);
            if (xDisableForFields != null)
            {
                disableForFields = xDisableForFields.Elements(XmlNames.Field)
                    .Select(e => e.GetAttributeValueAsString(XmlNames.Name)).ToList();
            }

            return new CytefenAutoCompleteOptions(contactLookupFields, disableForFields);
        }

        private CytefenAutoCompleteOptions(
            [NotNull] IReadOnlyList<string> contactLookupFields,
            [NotNull] IReadOnlyList<string> disableForFields)
        {
            // Both lists must be non-null, and CreateFromXml always supplies one.
            ContactLookupFields = contactLookupFields ?? throw new ArgumentNullException(nameof(contactLookupFields));
            DisableForFields = disableForFields ?? throw new ArgumentNullException(nameof(disableForFields));
        }

        /// <summary>
        /// Element and attribute names read from the XML.
        /// </summary>
        private static class XmlNames
        {
            public const string ContactLookupFields = "ContactLookupFields";
            public const string DisableForFields = "DisableForFields";
            public const string Field = "Field";
            public const string Name = "Name";
        }

        [NotNull]
        public IReadOnlyList<string> ContactLookupFields { get; }

        [NotNull]
        public IReadOnlyList<string> DisableForFields { get; }

        [NotNull]
        private static readonly IReadOnlyList<string> DefaultContactLookupFields = new[]
        {
            "Email",
            "Email2",
            "Email3"
        };

    }
}
