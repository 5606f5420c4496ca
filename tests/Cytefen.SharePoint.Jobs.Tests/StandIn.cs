using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers.DataSource;
using Cytefen.LocationData.SharePoint;
using Microsoft365;
using Newtonsoft.Json.Linq;

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>
    /// A test-made tenant served by the Microsoft 365 stand-in on the address App.config names, and the SharePoint
    /// data source built as DataSourceProvider registers it.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public static readonly string BaseUrl = ConfigurationManager.AppSettings["Microsoft365StandInUrl"];
        public static readonly string Root = BaseUrl.TrimEnd('/');

        public StandIn()
        {
            Folder = Path.Combine(Path.GetTempPath(), "cytefen-tenant-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "tenant.json"), new JObject
            {
                ["users"] = new JArray(new JObject { ["id"] = Guid.NewGuid(), ["displayName"] = "Ada Lovelace", ["mail"] = "ada@cytefen.test", ["userPrincipalName"] = "ada@cytefen.test", ["oneDrive"] = "/personal/ada_cytefen_test" }),
                ["sites"] = new JArray(
                    new JObject { ["url"] = "/", ["title"] = "Home" },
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
                            new JObject { ["title"] = "Cases", ["baseTemplate"] = 101, ["url"] = "Cases", ["fields"] = new JArray(new JObject { ["name"] = "Customer", ["required"] = true }) }),
                        ["webs"] = new JArray(new JObject { ["url"] = "/Projects", ["title"] = "Projects" }),
                    }),
            }.ToString());
            var offers = Path.Combine(Folder, "sharepoint", "files", "sites", "Sales", "Shared Documents", "Offers");
            Directory.CreateDirectory(offers);
            File.WriteAllText(Path.Combine(offers, "offer.txt"), "An offer");
            Server = new Microsoft365Server(Folder, BaseUrl);
            Server.Start();
        }

        public string Folder { get; }

        public Microsoft365Server Server { get; }

        /// <summary>The tenant's data source as DataSourceProvider registers it.</summary>
        public SharePointDataSource DataSource() =>
            new SharePointDataSource(new HttpClientProviderWrapper(url => Task.FromResult(Client(url))), Root, null, new SharePointDataSourceOptions());

        private static HttpClient Client(string url)
        {
            var client = new HttpClient { BaseAddress = new Uri(url) };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "test");
            return client;
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
