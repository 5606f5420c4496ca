using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Connect.Controllers.DataSource;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The search result sources the explorer's search offers: everything the user can reach in the
    /// tenant, and the open location (ContainerScope). The first is the default result source.
    /// </summary>
    internal class ApplicationSettings
    {
        // Both search the tenant's SharePoint (no location URL: the tenant's data source); the
        // second is narrowed to the open container by the search view.
        private const string SearchResultSourcesXml =
            "<SearchResultSources>" +
            "<SearchResultSource Name='Everything' Title='Everything' ContainerScope='false'><Location /></SearchResultSource>" +
            "<SearchResultSource Name='ThisLocation' Title='This location' ContainerScope='true'><Location /></SearchResultSource>" +
            "</SearchResultSources>";

        private readonly DataSourceProvider _dataSourceProvider;
        private readonly List<SearchResultSource> _searchResultSources = new List<SearchResultSource>();

        public ApplicationSettings(DataSourceProvider dataSourceProvider)
        {
            _dataSourceProvider = dataSourceProvider;
        }

        public IReadOnlyList<SearchResultSource> SearchResultSources => _searchResultSources;

        /// <summary>
        /// (Re)creates the result sources on the current data source provider.
        /// </summary>
        public void Load()
        {
            _searchResultSources.Clear();
            foreach (XElement element in XElement.Parse(SearchResultSourcesXml).Elements("SearchResultSource"))
            {
                _searchResultSources.Add(SearchResultSource.CreateFromXml(element, _dataSourceProvider));
            }
        }
    }
}
