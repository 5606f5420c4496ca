/*
 * Tests the results the upload and folder actions give when SharePoint refuses them: an upload
 * fails by throwing or by a Failed status with an error, and folder creation by a false isSuccess
 * with a message. xUnit builds a new instance for each test, so the constructor calls
 * StandIn.Ensure before every test.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>What the upload and folder actions give back when SharePoint refuses them.</summary>
    public class ErrorPathTests
    {
        public ErrorPathTests()
        {
            StandIn.Ensure();
        }

        [Fact]
        public async Task AFolderThatDoesNotExistFailsTheUploadAndTheNewFolder()
        {
            // The add-in shows its "invalid link" message for this exception (it names SharePointLocationInformation).
            var upload = await Assert.ThrowsAnyAsync<Exception>(() => new UploadFile().UploadSingleFileAsync(StandIn.Documents + "/Nowhere", "a.txt", Encoding.UTF8.GetBytes("a")));
            // The thrown message must name this type, since that text is what the add-in matches
            // for its message.
            Assert.Contains("Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation", upload.Message);

            // Folder creation returns a tuple rather than throwing, so failure is read from
            // isSuccess and message.
            var created = await new FolderOperations().CreateFolder(StandIn.Documents + "/Nowhere", "Child");
            Assert.False(created.isSuccess);
            Assert.NotEmpty(created.message);
        }

        [Fact]
        public async Task AnUploadSharePointRefusesReportsItsMessage()
        {
            // A file name containing "?" is refused, and SharePoint's reason is kept in Error.
            var status = await new UploadFile().UploadSingleFileAsync(StandIn.Documents, "what?.txt", Encoding.UTF8.GetBytes("a"));

            Assert.Equal(BaseTypes.UploadStatus.Failed, status.Status);
            Assert.Contains("not permitted", status.Error);
        }

        [Fact]
        public async Task AnUploadIntoAListThatHoldsNoFilesFails()
        {
            // Customers sits under Lists, the target here for a list that holds no files, so the
            // upload ends Failed with an error.
            var status = await new UploadFile().UploadSingleFileAsync(StandIn.Sales + "/Lists/Customers", "a.txt", Encoding.UTF8.GetBytes("a"));

            Assert.Equal(BaseTypes.UploadStatus.Failed, status.Status);
            Assert.NotEmpty(status.Error);
        }
    }
}
