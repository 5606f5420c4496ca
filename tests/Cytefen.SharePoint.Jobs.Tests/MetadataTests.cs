/*
 * Uploads small files into Documents, sets typed values on their items, saves them, and reads them
 * back through a fresh lookup of the same location. LoggedFileAsync does the upload and lookup.
 * SaveHandlerItem is the call that sends the set values to the list.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>Editing a logged file's metadata through its item's field values, as the metadata panel saves them.</summary>
    public class MetadataTests
    {
        public MetadataTests()
        {
            StandIn.Ensure();
        }

        private static async Task<IContainerLocationItem> LoggedFileAsync(string name)
        {
            // Each file's content is its own name, and its item is found from the URL that the
            // upload status reports.
            var status = await new UploadFile().UploadSingleFileAsync(StandIn.Documents, name, Encoding.UTF8.GetBytes(name));
            var information = new SharePointLocationInformation(status.FullUrlToFile);
            return await (await StandIn.DataSourcesAsync()).GetDataSourceByLocationInformation(information).GetContainerLocationItem(information);
        }

        [Fact]
        public async Task TypedValuesAreSavedAndReadBack()
        {
            var file = await LoggedFileAsync("contract.txt");
            await file.FieldValues["DocumentType"].SetValue("Contract");
            // In the tenant, Amount is a Number field and EmailDate a DateTime field, so a double
            // and a UTC DateTime are passed.
            await file.FieldValues["Amount"].SetValue(1200.5);
            await file.FieldValues["EmailDate"].SetValue(new DateTime(2026, 3, 4, 10, 30, 0, DateTimeKind.Utc));
            await file.SaveHandlerItem();

            // A second file is uploaded between the save and the reread. Its DocumentType must
            // stay empty, showing that values stay on the item they were set on.
            var again = await LoggedFileAsync("contract-copy.txt");
            var reread = await (await StandIn.DataSourcesAsync()).GetDataSourceByLocationInformation(file.LocationInformation).GetContainerLocationItem(file.LocationInformation);
            Assert.Equal("Contract", await reread.FieldValues["DocumentType"].GetValue());
            // The number may come back as another numeric type, so it is converted to double
            // before comparing.
            Assert.Equal(1200.5, Convert.ToDouble(await reread.FieldValues["Amount"].GetValue()));
            // The read value is brought to UTC before comparing; DateTime equality ignores Kind,
            // so only the instant counts.
            Assert.Equal(new DateTime(2026, 3, 4, 10, 30, 0), ((DateTime)await reread.FieldValues["EmailDate"].GetValue()).ToUniversalTime());
            Assert.True(string.IsNullOrEmpty((string)await again.FieldValues["DocumentType"].GetValue()));
        }

        [Fact]
        public async Task AValueTheListRejectsFailsTheSaveAndChangesNothing()
        {
            var file = await LoggedFileAsync("poem.txt");
            // "Poem" is not among DocumentType's choices (Contract, Offer, Mail), so the save must
            // throw.
            await file.FieldValues["DocumentType"].SetValue("Poem");
            await file.FieldValues["EmailSubject"].SetValue("Verses");

            await Assert.ThrowsAnyAsync<Exception>(() => file.SaveHandlerItem());

            var reread = await (await StandIn.DataSourcesAsync()).GetDataSourceByLocationInformation(file.LocationInformation).GetContainerLocationItem(file.LocationInformation);
            // EmailSubject was part of the same failed save and is still empty, so a rejected
            // value fails the whole save.
            Assert.True(string.IsNullOrEmpty((string)await reread.FieldValues["EmailSubject"].GetValue()));
        }
    }
}
