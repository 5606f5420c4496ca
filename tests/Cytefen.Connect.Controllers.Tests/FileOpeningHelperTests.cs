/*
 * Checks how FileOpeningHelper.GetFileWebUrl chooses a browser URL for a file from its parsed file
 * association. With the OfficeWebApp web method, a docx opens through the site's Doc.aspx, keyed
 * by the file's guid. A pdf falls back to the library's AllItems.aspx preview with the file and
 * its folder as server-relative paths. An association without a Web method leaves the file URL as
 * given.
 */
using System.Threading.Tasks;
using Cytefen.Connect.ViewModel;
using Xunit;

namespace Cytefen.Connect.Controllers.Tests
{
    public class FileOpeningHelperTests
    {
        private const string Tenant = "https://contoso.sharepoint.com";
        private const string Web = Tenant + "/sites/p1";
        private const string Folder = Web + "/Shared Documents/Contracts";

        /// <summary>
        /// Builds one association whose Application element carries an extra Key attribute and
        /// whose Web element names the OfficeWebApp method; only the extension changes between
        /// tests.
        /// </summary>
        private static FileAssociation Associations(string ext)
        {
            var xml = "<FileAssociations>" +
                      "<FileAssociation Ext='" + ext + "' Default='Web'><Application Type='ms-word' Arguments='ofe' Key='HKEY_X' /><Web Method='OfficeWebApp' /></FileAssociation>" +
                      "</FileAssociations>";
            return FileOpeningHelper.ParseFileAssociations(xml)[0];
        }

        [Fact]
        public async Task OfficeFilesOpenInOfficeOnlineByGuid()
        {
            var fileAssociation = Associations("docx");

            var url = await FileOpeningHelper.GetFileWebUrl(Folder + "/a.docx", fileAssociation, Web, Folder, "abc-1", Tenant);

            // The guid "abc-1" is wrapped in braces, and the site path "/sites/p1" goes between
            // the tenant's ":w:/r" segment and "/_layouts/15/Doc.aspx". Attributes the parser has
            // no property for, such as Key, end up in OtherAttributes.
            Assert.Equal(Tenant + "/:w:/r/sites/p1/_layouts/15/Doc.aspx?sourcedoc={abc-1}&action=interactivepreview", url);
            Assert.Equal("ms-word", fileAssociation.Application.Type);
            Assert.Equal("HKEY_X", fileAssociation.Application.OtherAttributes["Key"]);
        }

        [Fact]
        public async Task OtherFilesFallBackToTheLibraryPreview()
        {
            var url = await FileOpeningHelper.GetFileWebUrl(Folder + "/a.pdf", Associations("pdf"), Web, Folder, "{abc-1}", Tenant);

            Assert.Equal(Web + "/Shared Documents/Forms/AllItems.aspx?id=/sites/p1/Shared Documents/Contracts/a.pdf&parent=/sites/p1/Shared Documents/Contracts&action=interactivepreview", url);
        }

        [Fact]
        public async Task WithoutAWebMethodTheFileUrlIsKept()
        {
            Assert.Equal(Folder + "/a.txt", await FileOpeningHelper.GetFileWebUrl(Folder + "/a.txt", new FileAssociation(), Web, Folder, "g", Tenant));
        }
    }
}
