using System;
using System.IO;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Xunit;

// Mono loads the program's types racily when test classes run side by side (TypeLoadException): one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Cytefen.Connect.Explorer.Tests
{
    /// <summary>
    /// The Explorer's start outside WPF (ExplorerContextLoader, which the window runs when it loads): signed in through
    /// stubs/SignIn and served by the stand-ins (SignedInServices, linked from the controllers' tests).
    /// </summary>
    public class ExplorerStartTests
    {
        private const string Email = "ann@contoso.com";

        static ExplorerStartTests()
        {
            Configuration.UserAppDataFolder = Path.Combine(Path.GetTempPath(), "cytefen-explorer-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Configuration.UserAppDataFolder);
            Controllers.Tests.SignedInServices.Start(Email, "I0000042");
        }

        [Fact]
        public async Task Start_fills_the_context_with_the_signed_in_user_and_leaves_the_customer_empty_while_the_licence_is_refused()
        {
            CytefenConnectContext.Instance.UserEmailId = null;

            await ExplorerContextLoader.LoadAsync();

            Assert.Equal(Email, CytefenConnectContext.Instance.UserEmailId);
            Assert.Equal(string.Empty, CytefenConnectContext.Instance.CustomerId);
            Assert.Equal(0, CytefenConnectContext.Instance.ConnectedCompanyId);
        }
    }
}
