// Stand-in for Microsoft 365: the tenant, a folder on disk. Its tenant.json names the users, sites and teams
// (each part reads the keys it serves); the SharePoint part keeps the sites' content below the same folder:
// { "users": [ { "id", "displayName", "mail", "userPrincipalName", "oneDrive": "/personal/user_domain" } ],
//   "teams": [ { "id", "displayName", "site": "/sites/Sales" } ],
//   "sites": [ ...read by the SharePoint part; each has a server-relative "url"... ] }
// The first user is the signed-in user ("me").
using System.IO;
using Newtonsoft.Json.Linq;

namespace Microsoft365
{
    public sealed class Tenant
    {
        public Tenant(string folder, string baseUrl)
        {
            Folder = Path.GetFullPath(folder);
            BaseUrl = baseUrl;
            var file = Path.Combine(Folder, "tenant.json");
            Json = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }

        /// <summary>The folder the tenant is kept in.</summary>
        public string Folder { get; }

        /// <summary>The stand-in's own address, e.g. http://127.0.0.1:5710/: the root site's URL.</summary>
        public string BaseUrl { get; }

        /// <summary>tenant.json as read at the start.</summary>
        public JObject Json { get; }
    }
}
