/*
 * Builds a read-only description of a search result source from an XML element, resolving its data
 * source through a DataSourceProvider; only CreateFromXml sets the properties, since their setters
 * are private.
 */
using System.Xml.Linq;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.LocationData.Abstraction.DataSource;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    class SearchResultSource
    {
        public static SearchResultSource CreateFromXml(XElement element,
            DataSourceProvider dataSourceProvider)
        {
            // A null result for the ContainerScope attribute defaults to false; the Location child
            // element, which XElement.Element returns as null when absent, is handed to the
            // provider as is.
            var data = new SearchResultSource()
            {
                Name = element.GetAttributeValueAsString(XmlNames.Name),
                Title = element.GetAttributeValueAsString(XmlNames.Title),
                View = element.GetAttributeValueAsString(XmlNames.View),
                ContainerScope = element.GetAttributeValueAsBool(XmlNames.ContainerScope) ?? false,
                DataSource = dataSourceProvider
                    .GetDataSourceByLocationSchema(element.Element(XmlNames.Location)),
            };

            return data;
        }

        public string Name { get; private set; }
        public string Title { get; private set; }
        public string View { get; private set; }
        public IDataSource DataSource { get; private set; }
        public bool ContainerScope { get; private set; }

        private static class XmlNames
        {
            public static readonly XName Name = "Name";
            public static readonly XName Title = "Title";
            public static readonly XName View = "View";
            public static readonly XName ContainerScope = "ContainerScope";
            public static readonly XName Location = "Location";
        }
    }
}
