using System;
using System.IO;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Microsoft365;
using SignIn;

namespace Cytefen.Connect.SignIn.Tests
{
    /// <summary>
    /// Starts the Microsoft 365 stand-in on the tenant below and signs its first user in, as the add-in finds them:
    /// the token cache is written where Configuration points the program (a temporary folder), before anything
    /// creates CytefenConnectHttpClientsProvider, and the context's e-mail is taken from Graph as the add-in takes it.
    /// The customer id, which the licence check gives, is set here: the tests start behind that check.
    /// </summary>
    internal static class SignedInTenant
    {
        internal const string BaseUrl = "http://127.0.0.1:5711/";

        private const string TenantJson = @"{
  ""users"": [
    { ""id"": ""u1"", ""displayName"": ""Ann"", ""mail"": ""ann@contoso.test"", ""userPrincipalName"": ""ann@contoso.test"", ""oneDrive"": ""/personal/ann_contoso_test"" },
    { ""id"": ""u2"", ""displayName"": ""Bob"", ""mail"": ""bob@contoso.test"", ""userPrincipalName"": ""bob@contoso.test"", ""oneDrive"": ""/personal/bob_contoso_test"" }
  ],
  ""teams"": [
    { ""id"": ""t1"", ""displayName"": ""Sales"", ""site"": ""/sites/Sales"" },
    { ""id"": ""t2"", ""displayName"": ""Archive"", ""site"": ""/sites/Archive"" }
  ],
  ""sites"": [ { ""url"": ""/sites/Sales"", ""title"": ""Sales"" } ]
}";

        private static readonly Microsoft365Server Server;

        static SignedInTenant()
        {
            var folder = Path.Combine(Path.GetTempPath(), "cytefen-signin-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "tenant"));
            File.WriteAllText(Path.Combine(folder, "tenant", "tenant.json"), TenantJson);

            Configuration.UserAppDataFolder = Path.Combine(folder, "appdata");
            Configuration.CytefenTokenCachePathAndFileName = Path.Combine(Configuration.UserAppDataFolder, Configuration.CytefenTokenCacheFileName);
            SignedInUser.WriteCache("ann@contoso.test", BaseUrl, Configuration.CytefenTokenCachePathAndFileName);

            Server = new Microsoft365Server(Path.Combine(folder, "tenant"), BaseUrl);
            Server.Start();

            CytefenConnectContext.Instance.UserEmailId = CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail().GetAwaiter().GetResult();
            CytefenConnectContext.Instance.CustomerId = "I0000042";
        }

        /// <summary>Runs the start above once.</summary>
        internal static void Ensure()
        {
        }
    }
}
