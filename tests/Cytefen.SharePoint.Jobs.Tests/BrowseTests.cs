/*
 * Resolves URLs of the tenant StandIn builds into container locations and checks the level each
 * one resolves to and what each level lists. Every lookup follows the same steps: a
 * SharePointLocationInformation is built from a URL, the provider picks the data source for it,
 * and that data source returns the container.
 */
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    public class BrowseTests
    {
        public BrowseTests()
        {
            // Ensure has an empty body. Touching StandIn runs its static constructor once per run,
            // which writes the tenant, starts the server and signs the user in.
            StandIn.Ensure();
        }

        [Fact]
        public async Task AUrlResolvesToItsSiteLibraryAndFolderAndEachLevelLists()
        {
            var dataSources = await StandIn.DataSourcesAsync();
            // The tenant already holds an Offers folder with offer.txt inside the Documents
            // library.
            var info = new SharePointLocationInformation(StandIn.Documents + "/Offers");
            var dataSource = dataSources.GetDataSourceByLocationInformation(info);
            var folder = await dataSource.GetContainerLocation(info);
            // Resolving a folder URL also fills in the web and the list that contain it. Here
            // those are the Sales site and the Documents library.
            var resolved = (SharePointLocationInformation)folder.LocationInformation;
            Assert.Equal(SharePointLocationType.Folder, resolved.LocationType);
            Assert.Equal(StandIn.Sales, resolved.WebUrl);
            Assert.Equal(StandIn.Documents, resolved.ListUrl);

            // Field values are read asynchronously, so Task.WhenAll awaits each item's FileLeafRef
            // read together.
            var files = await Task.WhenAll((await folder.ReadAll()).Items.Select(i => i.FieldValues["FileLeafRef"].GetValue()));
            Assert.Contains("offer.txt", files);

            var web = await dataSource.GetContainerLocation(new SharePointLocationInformation(StandIn.Sales));
            // A web's query lists both its libraries and its subwebs. Sales therefore yields the
            // Documents library and the Projects subweb.
            var children = (await web.QueryPaged(new LocationDataQuery())).Items.Select(i => ((SharePointLocationInformation)i.LocationInformation).LocationUrl).ToList();
            Assert.Contains(StandIn.Documents, children);
            Assert.Contains(StandIn.Sales + "/Projects", children);

            var library = await dataSource.GetContainerLocation(new SharePointLocationInformation(StandIn.Documents));
            // OfType keeps only container items (the folders) before their titles are read.
            var titles = await Task.WhenAll((await library.ReadAll()).Items.OfType<IContainerLocation>().Select(i => i.GetTitle()));
            Assert.Contains("Offers", titles);

            // The signed-in user's OneDrive URL resolves at library level, not at site level.
            var oneDrive = new SharePointLocationInformation(await OneDriveController.Instance.GetOneDriveUrlAsync());
            var drive = await dataSources.GetDataSourceByLocationInformation(oneDrive).GetContainerLocation(oneDrive);
            Assert.Equal(SharePointLocationType.Library, ((SharePointLocationInformation)drive.LocationInformation).LocationType);
        }
    }
}
