/*
 * Exercises folder create, rename and delete, and file upload, overwrite check, rename, download
 * and delete in the Documents library. Each effect is checked in the directory tree that
 * StandIn.OnDisk maps URLs into. CreateFolder is an instance call, while the rename, delete and
 * content calls are static. The tenant lasts for the whole run, so each test creates its own
 * folders.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Resources.Resources;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>The open-folder view's folder and file actions, through 007's FolderOperations, FileOperations and UploadFile.</summary>
    public class FolderAndFileTests
    {
        public FolderAndFileTests()
        {
            StandIn.Ensure();
        }

        [Fact]
        public async Task AFolderIsCreatedRenamedAndDeleted()
        {
            var created = await new FolderOperations().CreateFolder(StandIn.Documents, "Quotes");
            Assert.True(created.isSuccess, created.message);
            Assert.True(Directory.Exists(StandIn.OnDisk(StandIn.Documents + "/Quotes")));

            // RenameFolder is given the site, the library's absolute URL and its server-relative
            // path, then the old and new folder names.
            await FolderOperations.RenameFolder(StandIn.Sales, StandIn.Documents, "/sites/Sales/Shared Documents", "Quotes", "Quotes 2026");
            Assert.True(Directory.Exists(StandIn.OnDisk(StandIn.Documents + "/Quotes 2026")));
            // The old directory must be gone, showing that the rename moves the folder rather than
            // copying it.
            Assert.False(Directory.Exists(StandIn.OnDisk(StandIn.Documents + "/Quotes")));

            var deleted = await FolderOperations.DeleteFolderAsync(StandIn.Documents + "/Quotes 2026");
            Assert.True(deleted.isSuccess, deleted.message);
            Assert.False(Directory.Exists(StandIn.OnDisk(StandIn.Documents + "/Quotes 2026")));
        }

        [Fact]
        public async Task RenamingAFolderOntoATakenNameGivesTheAlreadyExistsMessage()
        {
            await new FolderOperations().CreateFolder(StandIn.Documents, "Taken");
            await new FolderOperations().CreateFolder(StandIn.Documents, "Moving");

            // Renaming onto a taken name returns a failed result carrying
            // FolderAlreadyExistsMessage instead of throwing. The source folder stays where it
            // was.
            var renamed = await FolderOperations.RenameFolder(StandIn.Sales, StandIn.Documents, "/sites/Sales/Shared Documents", "Moving", "Taken");
            Assert.False(renamed.isSuccess);
            Assert.Equal(CytefenResource.FolderAlreadyExistsMessage, renamed.message);
            Assert.True(Directory.Exists(StandIn.OnDisk(StandIn.Documents + "/Moving")));
        }

        [Fact]
        public async Task AFileIsUploadedCheckedForOverwriteRenamedDownloadedAndDeleted()
        {
            await new FolderOperations().CreateFolder(StandIn.Documents, "Files");
            var folderUrl = StandIn.Documents + "/Files";
            var upload = new UploadFile();
            var status = await upload.UploadSingleFileAsync(folderUrl, "notes.txt", Encoding.UTF8.GetBytes("first"));
            Assert.Equal(BaseTypes.UploadStatus.Created, status.Status);

            // notes_001.txt is uploaded so that a suffixed copy of notes.txt already exists.
            await upload.UploadSingleFileAsync(folderUrl, "notes_001.txt", Encoding.UTF8.GetBytes("copy"));
            // Each name maps to a number. notes.txt, with notes_001.txt present, gives 2.
            // other.txt, which is absent, gives 1.
            var suffixes = await upload.GetExistingFileListAsync(new List<string> { "notes.txt", "other.txt" }, folderUrl);
            Assert.Equal(2, suffixes["notes.txt"]);
            Assert.Equal(1, suffixes["other.txt"]);
            // Without overWrite, uploading under an existing name is refused with AlreadyExists.
            // With overWrite: true, the same call replaces the file and reports Created.
            var again = await upload.UploadSingleFileAsync(folderUrl, "notes.txt", Encoding.UTF8.GetBytes("second"));
            Assert.Equal(BaseTypes.UploadStatus.AlreadyExists, again.Status);
            var overwritten = await upload.UploadSingleFileAsync(folderUrl, "notes.txt", Encoding.UTF8.GetBytes("second"), overWrite: true);
            Assert.Equal(BaseTypes.UploadStatus.Created, overwritten.Status);

            await FileOperations.RenameFile(StandIn.Sales, folderUrl, "/sites/Sales/Shared Documents/Files", "notes.txt", "minutes.txt");
            // Reading "second" back shows that the overwrite took effect and that the rename kept
            // the content.
            Assert.Equal("second", Encoding.UTF8.GetString(await FileOperations.GetFileContentAsync(folderUrl + "/minutes.txt")));

            // DeleteSingleFileBasedOnUrl reports its outcome as a bool, and the file must also be
            // gone from disk.
            Assert.True(await FileOperations.DeleteSingleFileBasedOnUrl(folderUrl + "/minutes.txt"));
            Assert.False(File.Exists(StandIn.OnDisk(folderUrl + "/minutes.txt")));
        }
    }
}
