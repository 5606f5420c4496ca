/*
 * Uploads named files into a new folder of Documents, queries them with the site's Documents
 * search view, and checks paging, totals and refiners. UploadAndQueryAsync returns the handler,
 * query and scope. A test may then change the query's options or filter and search again with the
 * same three. Each test uses its own folder name and term so that other tests' files don't match.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Refiner;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>Search through the data source's search handler, as the open-folder search pages it.</summary>
    public class SearchTests
    {
        public SearchTests()
        {
            StandIn.Ensure();
        }

        [Fact]
        public async Task SearchPagesItsRowsAndRefinesByFileType()
        {
            var (search, query, site) = await UploadAndQueryAsync("Zephyr", "*zephyr*", "zephyr plan.pdf", "zephyr budget.pdf", "zephyr notes.docx");
            // RowLimit sets the page size. With three matches and a limit of 2, the first page
            // holds 2 and GetNextPage returns the last 1, while TotalAmount counts all 3.
            query.Options.RowLimit = 2;

            var first = await search.Search(query, site);
            Assert.Equal(3, first.TotalAmount);
            Assert.Equal(2, first.Items.Count);
            var second = await first.GetNextPage();
            Assert.Single(second.Items);
            // Refiners come with the first result. FileType has one value per extension, here docx
            // and pdf.
            var fileTypes = first.Refiners.Single(r => r.Name == "FileType");
            Assert.Equal(new[] { "docx", "pdf" }, fileTypes.Values.Select(v => v.Title).OrderBy(t => t));

            var selection = new RefinerEntryCollection();
            // The pdf entry from the returned refiner is reused as the selection, with Or joining
            // the selected entries. One entry selects the two pdf files.
            selection.AddRefiner(fileTypes.Values.Single(v => v.Title == "pdf"));
            query.Filter = new RefinerEntryCollectionCriteria(selection, RefinerOperator.Or);
            var pdfs = await search.Search(query, site);
            Assert.Equal(2, pdfs.TotalAmount);
        }

        [Fact]
        public async Task TheModifiedRefinerKeepsSharePointsDatesAndReadsThemAsDays()
        {
            var (search, query, site) = await UploadAndQueryAsync("Quasar", "*quasar*", "quasar one.txt", "quasar two.txt");

            var modified = (await search.Search(query, site)).Refiners.Single(r => r.Name == "LastModifiedTime");
            // The value counts add up to the two uploaded files.
            Assert.Equal(2, modified.Values.Sum(v => v.Count));
            // Each Value keeps the ISO 8601 UTC form, with optional fractional seconds, while each
            // Title is the local short date. Both files were uploaded now, so only today's date
            // appears.
            Assert.All(modified.Values, v => Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d(\.\d+)?Z$", v.Value));
            Assert.Equal(new[] { DateTime.Now.ToShortDateString() }, modified.Values.Select(v => v.Title).Distinct());
        }

        /// <summary>Files uploaded into a new folder of Documents, and a query for them in the site's "Documents" search view.</summary>
        private static async Task<(ISearchHandler search, LocationDataQuery query, IScope site)> UploadAndQueryAsync(string folder, string term, params string[] names)
        {
            await new FolderOperations().CreateFolder(StandIn.Documents, folder);
            var upload = new UploadFile();
            foreach (var name in names)
                await upload.UploadSingleFileAsync(StandIn.Documents + "/" + folder, name, Encoding.UTF8.GetBytes(name));

            var information = new SharePointLocationInformation(StandIn.Sales);
            var dataSource = (await StandIn.DataSourcesAsync()).GetDataSourceByLocationInformation(information);
            // Search takes a scope, so the site container is cast with "as". The cast gives null
            // if the container isn't a scope.
            var site = await dataSource.GetContainerLocation(information) as IScope;
            var views = await dataSource.GetSearchViews(site);
            // The search handler is obtained through the ISearchHandlerProvider interface the data
            // source implements.
            var search = await ((ISearchHandlerProvider)dataSource).GetSearchHandler();
            // The query filters by free text and uses the view whose InternalName is Documents.
            // Single throws if there is no such view, or more than one.
            return (search, new LocationDataQuery { FreeTextFilter = term, Options = new QueryOptions { View = views.Single(v => v.InternalName == "Documents") } }, site);
        }
    }
}
