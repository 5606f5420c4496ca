using System;
using ConfigurationManager = System.Configuration.ConfigurationManager;
using System.IO;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Controllers.DataSource;
using Microsoft365;
using Newtonsoft.Json.Linq;
using SignIn;

// Mono loads the program's types racily when test classes run side by side (TypeLoadException): one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>
    /// A test-made tenant served by the Microsoft 365 stand-in under the SharePoint Online host name App.config names
    /// (the proxy setting sends that host to the stand-in on this machine), its first user signed in as the add-in finds
    /// them (token cache written where Configuration points the program), and the tenant's data source provider as the
    /// program builds it. The customer id, which the licence check gives, is set here: the tests start behind that check.
    /// </summary>
    internal static class StandIn
    {
        public static readonly string BaseUrl = ConfigurationManager.AppSettings["Microsoft365StandInUrl"];
        public static readonly string Root = BaseUrl.TrimEnd('/');
        public static readonly string Sales = Root + "/sites/Sales";
        public static readonly string Documents = Sales + "/Shared Documents";
        public static readonly string Folder;
        private static readonly Microsoft365Server Server;

        static StandIn()
        {
            Environment.SetEnvironmentVariable("http_proxy", ConfigurationManager.AppSettings["HttpProxy"]);
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1");
            Folder = Path.Combine(Path.GetTempPath(), "cytefen-sharepoint-tests-" + Guid.NewGuid().ToString("N"));
            var tenant = Path.Combine(Folder, "tenant");
            var offers = Path.Combine(tenant, "sharepoint", "files", "sites", "Sales", "Shared Documents", "Offers");
            Directory.CreateDirectory(offers);
            File.WriteAllText(Path.Combine(offers, "offer.txt"), "An offer");
            File.WriteAllText(Path.Combine(tenant, "tenant.json"), new JObject
            {
                ["users"] = new JArray(new JObject { ["id"] = "u1", ["displayName"] = "Ada Lovelace", ["mail"] = "ada@cytefen.test", ["userPrincipalName"] = "ada@cytefen.test", ["oneDrive"] = "/personal/ada_cytefen_test" }),
                ["sites"] = new JArray(
                    new JObject { ["url"] = "/", ["title"] = "Home" },
                    new JObject { ["url"] = "/personal/ada_cytefen_test", ["title"] = "Ada Lovelace" },
                    new JObject
                    {
                        ["url"] = "/sites/Sales", ["title"] = "Sales",
                        ["lists"] = new JArray(
                            new JObject
                            {
                                ["title"] = "Documents", ["url"] = "Shared Documents",
                                ["fields"] = new JArray(
                                    new JObject { ["name"] = "EmailSubject", ["title"] = "Subject" },
                                    new JObject { ["name"] = "EmailFrom", ["title"] = "From" },
                                    new JObject { ["name"] = "EmailDate", ["title"] = "Sent", ["type"] = "DateTime" },
                                    new JObject { ["name"] = "DocumentType", ["title"] = "Document type", ["type"] = "Choice", ["choices"] = new JArray("Contract", "Offer", "Mail") },
                                    new JObject { ["name"] = "Amount", ["type"] = "Number" }),
                            },
                            new JObject { ["title"] = "Cases", ["url"] = "Cases", ["fields"] = new JArray(new JObject { ["name"] = "Customer", ["required"] = true }) },
                            new JObject { ["title"] = "Customers", ["baseTemplate"] = 100 },
                            new JObject
                            {
                                ["title"] = "Case list", ["baseTemplate"] = 100, ["url"] = "Lists/CaseList",
                                ["fields"] = new JArray(
                                    new JObject { ["name"] = "CaseCustomer", ["title"] = "Customer", ["type"] = "Lookup", ["lookupList"] = "Customers", ["required"] = true },
                                    new JObject { ["name"] = "CaseStatus", ["title"] = "Status", ["type"] = "Choice", ["choices"] = new JArray("Open", "Closed") }),
                            }),
                        ["webs"] = new JArray(new JObject { ["url"] = "/Projects", ["title"] = "Projects" }),
                    }),
            }.ToString());

            Configuration.UserAppDataFolder = Path.Combine(Folder, "appdata");
            Configuration.CytefenTokenCachePathAndFileName = Path.Combine(Configuration.UserAppDataFolder, Configuration.CytefenTokenCacheFileName);
            SignedInUser.WriteCache("ada@cytefen.test", BaseUrl, Configuration.CytefenTokenCachePathAndFileName);

            Server = new Microsoft365Server(tenant, BaseUrl);
            Server.Start();

            CytefenConnectContext.Instance.UserEmailId = CytefenConnectHttpClientsProvider.Instance.GetLoggedInUserEmail().GetAwaiter().GetResult();
            CytefenConnectContext.Instance.CustomerId = "I0000042";
        }

        /// <summary>Runs the start above once, before a test touches the program's classes.</summary>
        public static void Ensure()
        {
        }

        /// <summary>The tenant's data source provider, as the add-in and the Explorer get it.</summary>
        public static Task<DataSourceProvider> DataSourcesAsync() => GlobalDataSourceProvider.SharePointProviderObjectAsync();

        /// <summary>A file or folder of the tenant, as the stand-in keeps it on disk.</summary>
        public static string OnDisk(string absoluteUrl) =>
            Path.Combine(Folder, "tenant", "sharepoint", "files", new Uri(absoluteUrl).AbsolutePath.Trim('/').Replace("%20", " ").Replace('/', Path.DirectorySeparatorChar));
    }
}
