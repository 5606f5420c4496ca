/*
 * Tests SharePointDataSource without network access. The shared factory builds a data source from
 * a stub HTTP client provider and optional settings XML. The first test checks that the search
 * schema merges the embedded default fields and views with those from the settings. The second
 * test checks that the location path for a folder starts at the host root and walks down to the
 * folder.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.LocationData.Query.Refiner;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Schema.Search;
using Xunit;

namespace Cytefen.LocationData.SharePoint.Tests
{
    public class DataSourceTests
    {
        /// <summary>
        /// Host is reused by the other SharePoint test classes through DataSourceTests.Host.
        /// </summary>
        internal const string Host = "https://127.0.0.1";

        /// <summary>
        /// With no settings, the data source relies on its embedded defaults only.
        /// </summary>
        internal static SharePointDataSource CreateDataSource(XElement settings = null)
            => new SharePointDataSource(new PlainHttpClientProvider(), Host, null,
                new SharePointDataSourceOptions { SettingsElement = settings });

        [Fact]
        public async Task SearchSchemaMergesEmbeddedDefaultsWithSettings()
        {
            // The settings rename Title, add a Customer field, and add a view "Mine" that also
            // lists an unknown field.
            var settings = XElement.Parse(
                "<Settings><Search><Schema>" +
                "<Fields><Field Name='Title' Title='Name' TypeAsString='Text' Retrievable='true' /><Field Name='Customer' TypeAsString='Text' Retrievable='true' /></Fields>" +
                "<Views><View Name='Mine' Title='Mine'><Fields><Field>Title</Field><Field>Customer</Field><Field>Unknown</Field></Fields></View></Views>" +
                "</Schema></Search></Settings>");
            var dataSource = CreateDataSource(settings);

            var fields = await dataSource.GetSearchFields();
            var views = await dataSource.GetSearchViews();

            // The Title set in the settings wins over the embedded default for the same field.
            Assert.Equal("Name", fields["Title"].Title);
            Assert.Equal("E-mail", Schema.Users.SharePointUserSchemaProvider.GetFields()["Email"].Title);
            // LastModifiedTime appears nowhere in the settings, so it comes from the embedded
            // defaults. The merge keeps them.
            Assert.True(fields.ContainsKey("LastModifiedTime"));
            // "All" and "Documents" are embedded views, and "Mine" comes from the settings.
            Assert.Equal(new[] { "All", "Documents", "Mine" }, views.Select(v => v.InternalName).OrderBy(n => n));
            Assert.True(views.Single(v => v.InternalName == "All").IsDefaultView);
            // Unknown is not in the schema, so it is dropped from the view. The remaining fields
            // keep their order.
            Assert.Equal(new[] { "Title", "Customer" }, views.Single(v => v.InternalName == "Mine").Fields.Select(f => f.InternalName));
            var documents = (SharePointSearchView)views.Single(v => v.InternalName == "Documents");
            Assert.IsType<FieldRefinerCriteria>(documents.Filter);
            // The embedded Documents view carries its own field refiner filter and a row limit of
            // 50.
            Assert.Equal(50, documents.RowLimit);
        }

        [Fact]
        public async Task LocationPathRunsFromTheSiteCollectionRootDownToTheFolder()
        {
            // The arguments are the type, the location URL, then the site, web, list and folder
            // URLs.
            var folder = new SharePointLocationInformation(SharePointLocationType.Folder, Host + "/sites/a/Docs/F",
                Host + "/sites/a", Host + "/sites/a", Host + "/sites/a/Docs", Host + "/sites/a/Docs/F");

            var path = await CreateDataSource().GetLocationPath(folder);

            var locations = path.Select(p => (SharePointLocationInformation)p.LocationInformation).ToList();
            // The host root is prepended even though no argument names it. The site and web share
            // one URL, which appears once.
            Assert.Equal(new[] { Host, Host + "/sites/a", Host + "/sites/a/Docs", Host + "/sites/a/Docs/F" },
                locations.Select(l => l.LocationUrl));
            Assert.Equal(new[] { "Web", "Web", "Library", "Folder" }, locations.Select(l => l.LocationType.ToString()));
        }

        private sealed class PlainHttpClientProvider : IHttpClientProvider
        {
            /// <summary>
            /// Each call returns a fresh HttpClient with no authentication.
            /// </summary>
            public Task<HttpClient> GetHttpClientAsync(string url) => Task.FromResult(new HttpClient());
        }
    }
}
