/*
 * Resolves a display title for a field described in XML. It tries, in turn, a culture-specific
 * title from the field's Localization element, then its plain Title, and finally a lookup of its
 * Name through Localize.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Search
{
    using JetBrains.Annotations;

    using Localization;

    using Cytefen.Xml.Tools.ExtensionMethods;

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    static class LocalizationHelper
    {
        #region Internal Methods
        /// <summary>
        /// Example: with Name="Size", no Title, and a Value entry with Culture="de-DE" and
        /// Title="Groesse", a de-DE UI culture gives "Groesse". Under en-US, with no match, the
        /// call falls through to Localize.GetValue("Size", culture). A blank Name returns the
        /// Title, or "" if that is missing.
        /// </summary>
        internal static string GetLocalizedTitle(this XElement fieldXml, CultureInfo culture = null)
        {
            // Default value is the fields title or displayname
            var titleOrDisplayName = fieldXml.GetElementOrAttributeValueAsString(XmlNames.Title) ?? "";

            // If all else fails, use the Name
            var name = fieldXml.GetElementOrAttributeValueAsString(XmlNames.Name) ?? "";

            // no name found, return the title.
            if (string.IsNullOrWhiteSpace(name))
                return titleOrDisplayName;

            // Fall back to localized value, if any.
            var all = fieldXml.Element(XmlNames.Localization)?.Elements(XmlNames.Value).ToList();
            // all is null when there is no Localization element, and the lifted comparison null >
            // 0 is false, so the block is skipped.
            if (all?.Count > 0)
            {
                // culture is only defaulted inside this block, so without Value entries it reaches
                // Localize.GetValue still null when the caller passed none.
                culture = culture ?? CultureInfo.CurrentUICulture;
                // The culture match ignores case, and entries with a blank Title are passed over,
                // so a later entry for the same culture can still win.
                var localized =
                    all.FirstOrDefault(
                        f =>
                            (f.Attribute(XmlNames.Culture)?.Value.Equals(
                                 culture.Name,
                                 StringComparison.CurrentCultureIgnoreCase) ?? false) &&
                            !string.IsNullOrWhiteSpace(f.Attribute(XmlNames.Title)?.Value));
                if (localized != null)
                    return localized.GetAttributeValueAsString(XmlNames.Title) ?? name;
            }

            // Fallback 2
            if (!string.IsNullOrWhiteSpace(titleOrDisplayName) || string.IsNullOrWhiteSpace(name))
                return titleOrDisplayName;

            // Fallback 3
            return Localize.GetValue(name, culture);
        }
        #endregion

        static class XmlNames
        {
            #region Constant Fields
            [NotNull]
            public const string Name = nameof(Name);

            [NotNull]
            public const string Localization = nameof(Localization);

            [NotNull]
            public const string Value = nameof(Value);

            [NotNull]
            public const string Culture = nameof(Culture);

            [NotNull]
            public const string Title = nameof(Title);
            #endregion
        }
    }
}
