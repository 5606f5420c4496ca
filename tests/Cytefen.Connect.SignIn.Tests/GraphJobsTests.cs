using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Authentication;
using Xunit;

// Mono loads the program's types racily when test classes run side by side (TypeLoadException): one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Cytefen.Connect.SignIn.Tests
{
    /// <summary>
    /// The Graph jobs through the program's own sign-in path (token cache, silent MSAL, bearer header) and the
    /// Microsoft 365 stand-in.
    /// </summary>
    public class GraphJobsTests
    {
        public GraphJobsTests()
        {
            SignedInTenant.Ensure();
        }

        [Fact]
        public async Task Provider_gives_the_tenant_url_and_the_signed_in_users_mail()
        {
            Assert.Equal("http://127.0.0.1:5711", await CytefenConnectHttpClientsProvider.Instance.GetTenantUrl());
            Assert.Equal("ann@contoso.test", await CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail());
        }

        [Fact]
        public async Task Teams_lists_the_joined_teams_with_their_libraries_and_drops_a_team_whose_drive_cannot_be_read()
        {
            var teams = await TeamsController.Instance.GetTeamsAsync();

            var team = Assert.Single(teams);
            Assert.Equal("t1", team.Id);
            Assert.Equal("Sales", team.Name);
            Assert.Equal("http://127.0.0.1:5711/sites/Sales/Shared Documents", team.LibraryUrl);
            Assert.Equal("http://127.0.0.1:5711/sites/Sales", team.WebUrl);
        }

        [Fact]
        public async Task OneDrive_gives_the_signed_in_users_library()
        {
            Assert.Equal("http://127.0.0.1:5711/personal/ann_contoso_test/Documents", await OneDriveController.Instance.GetOneDriveUrlAsync());
        }
    }
}
