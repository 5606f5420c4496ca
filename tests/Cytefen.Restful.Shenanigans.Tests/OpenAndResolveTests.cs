/*
 * Each test builds a Server that answers every request from a function it supplies. The Tenant
 * provider answers context info, the web's property bag and the web's own properties, and returns
 * null for anything else. Both resolver tests share one assertion helper. It expects a folder
 * solution titled from the web, with the name-based folder structure and no library.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.FileOpen.Web;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Case;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Contact;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList;
using Xunit;
using static Cytefen.Restful.Shenanigans.Tests.UploadAndListPagingTests;

namespace Cytefen.Restful.Shenanigans.Tests
{
    /// <summary>
    /// Opening a file in the browser editor, and resolving which solution a location belongs to,
    /// against replies the test gives.
    /// </summary>
    public class OpenAndResolveTests
    {
        [Fact]
        public async Task ACsvFileIsNotOpenedForEditing()
        {
            // The server answers null to every request. The test expects NotSupportedException for
            // a .csv path all the same.
            var client = new OfficeWebAppOpenClient(new CytefenHttpClientProvider(new Server(request => null), Web));

            await Assert.ThrowsAsync<NotSupportedException>(() => client.OpenFileAsync(Web + "/Docs/figures.csv"));
        }

        /// <summary>
        /// The web's property bag names the web itself as the site list web (list "Contacts") and as the
        /// case web; the web has no settings file.
        /// </summary>
        private static CytefenHttpClientProvider Tenant() => new CytefenHttpClientProvider(new Server(request =>
        {
            // Requests are matched by the end of their path. A request that matches none of the
            // checks below gets null.
            var path = request.RequestUri.AbsolutePath;
            if (SiteChangeTests.IsContextInfo(request)) return SiteChangeTests.ContextInfo;
            // The property bag points both the site list and the case settings at the same web,
            // /sites/s, with list name Contacts.
            if (path.EndsWith("/_api/web/AllProperties")) return @"{""SiteListRelativeWebUrl"":""/sites/s"",""SiteListName"":""Contacts"",""CaseRelativeWebUrl"":""/sites/s""}";
            // The web's own properties come back as an Atom entry with the title Customers and the
            // server-relative URL /sites/s.
            if (path.EndsWith("/_api/web"))
                return @"<entry xmlns=""http://www.w3.org/2005/Atom"" xmlns:d=""http://schemas.microsoft.com/ado/2007/08/dataservices"" xmlns:m=""http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"">
                           <content type=""application/xml""><m:properties><d:Title>Customers</d:Title><d:ServerRelativeUrl>/sites/s</d:ServerRelativeUrl></m:properties></content></entry>";
            return null;
        }), Web);

        private static async Task AssertNameStructuredWithoutLibraryAsync(CytefenSiteListSolutionResolver resolver)
        {
            // Resolves a folder path under the web's Docs library; the result must be a
            // CytefenFolderSolution or a type derived from it.
            var solution = Assert.IsAssignableFrom<CytefenFolderSolution>(await resolver.GetInformationAsync(Web + "/Docs/Acme"));

            // The title comes from the web entry. With no settings file, the structure is
            // BalanceFolderStructure's name and LibraryName stays null.
            Assert.Equal("Customers", solution.Title);
            Assert.Equal(BalanceFolderStructure.Name, solution.FolderStructure);
            Assert.Null(solution.LibraryName);
        }

        [Fact]
        public Task AContactSiteListWebWithoutASettingsFileStillResolves()
            => AssertNameStructuredWithoutLibraryAsync(new CytefenContactSolutionResolver(Tenant(), null, new NoSettingsFile()));

        [Fact]
        public Task ACaseWebWithoutASettingsFileStillResolves()
            => AssertNameStructuredWithoutLibraryAsync(new CytefenCaseSolutionResolver(Tenant(), null, new NoSettingsFile()));

        /// <summary>What the settings-file providers return when the web has no CytefenSettings/SiteSettings.xml.</summary>
        private sealed class NoSettingsFile : ISiteSettingsProvider
        {
            /// <summary>
            /// Returns a completed task holding null for every site URL.
            /// </summary>
            public Task<CytefenSiteSettings> GetSiteSettingsAsync(string siteUrl) => Task.FromResult<CytefenSiteSettings>(null);
        }
    }
}
