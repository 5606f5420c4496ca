using System.Linq;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.Query;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    [Collection("stand-in")]
    public class BrowseTests
    {
        [Fact]
        public async Task AUrlResolvesToItsSiteLibraryAndFolderAndEachLevelLists()
        {
            using (var standIn = new StandIn())
            {
                var dataSource = standIn.DataSource();
                var folder = await dataSource.GetContainerLocation(new SharePointLocationInformation(StandIn.Root + "/sites/Sales/Shared Documents/Offers"));
                var resolved = (SharePointLocationInformation)folder.LocationInformation;
                Assert.Equal(SharePointLocationType.Folder, resolved.LocationType);
                Assert.Equal(StandIn.Root + "/sites/Sales", resolved.WebUrl);
                Assert.Equal(StandIn.Root + "/sites/Sales/Shared Documents", resolved.ListUrl);

                var files = (await folder.ReadAll()).Items;
                Assert.Equal("offer.txt", (string)await files.Single().FieldValues["FileLeafRef"].GetValue());

                var web = await dataSource.GetContainerLocation(new SharePointLocationInformation(StandIn.Root + "/sites/Sales"));
                var children = (await web.QueryPaged(new LocationDataQuery())).Items.Select(i => ((SharePointLocationInformation)i.LocationInformation).LocationUrl).ToList();
                Assert.Contains(StandIn.Root + "/sites/Sales/Shared Documents", children);
                Assert.Contains(StandIn.Root + "/sites/Sales/Projects", children);

                var library = await dataSource.GetContainerLocation(new SharePointLocationInformation(StandIn.Root + "/sites/Sales/Shared Documents"));
                Assert.Equal("Offers", await ((Cytefen.LocationData.Abstraction.Location.IContainerLocation)(await library.ReadAll()).Items.Single()).GetTitle());
            }
        }
    }
}
