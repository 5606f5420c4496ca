/*
 * Collects per-list options from the List element of a settings document: auto-complete from
 * CytefenLookup, plus schema, metadata and document link settings. Each child factory receives
 * null when xml, List or its own element is absent, and then supplies its own defaults.
 */
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Options
{
    internal class ListOptions
    {
        public static ListOptions CreateFromXml([CanBeNull] XElement xml)
        {
            var listOptions = new ListOptions();

            // CytefenAutoCompleteOptions.CreateFromXml never returns null, which keeps the
            // NotNull contract on this property.
            listOptions.CytefenAutoComplete = CytefenAutoCompleteOptions.CreateFromXml(xml
                ?.Element(XmlNames.List)?.Element(XmlNames.CytefenLookup));
            // ListSchema.CreateFromXml also always returns an instance, so Schema is never null
            // here.
            listOptions.Schema = ListSchema.CreateFromXml(xml
                ?.Element(XmlNames.List)?.Element(XmlNames.Schema));
            // Metadata.CreateFromXml likewise always returns an instance, with its flag defaulting
            // to true.
            listOptions.Metadata = LocationData.SharePoint.Options.Metadata.CreateFromXml(xml
                ?.Element(XmlNames.List)?.Element(XmlNames.Metadata));
            listOptions.DocLinks = LocationData.SharePoint.Options.DocLinks.CreateFromXml(xml
                ?.Element(XmlNames.List)?.Element(XmlNames.DocumentLinks));

            return listOptions;
        }

        [NotNull]
        public CytefenAutoCompleteOptions CytefenAutoComplete { get; set; }
        
        [NotNull]
        public ListSchema Schema { get; set; }

        public Metadata Metadata { get; set; }

        public DocLinks DocLinks { get; set; }
        
        private static class XmlNames
        {
            public const string List = "List";
            public const string CytefenLookup = "CytefenLookup";
            public const string Schema = "Schema";
            public const string Metadata = "Metadata";
            public const string DocumentLinks = "DocumentLinks";
        }
    }
}
