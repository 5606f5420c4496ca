// Stand-in for Microsoft Graph v1.0, written from this project's callers (007's CytefenConnectHttpClientsProvider,
// TeamsController and OneDriveController, through the Microsoft.Graph stand-in's request API). It answers the GETs they
// make from tenant.json: me, me/drive, me/joinedTeams, sites/root, teams/{id} and groups/{id}/drive/root. "me" is the
// first user (tokens are opaque, so a request only has to carry one); every team is joined by that user. The URLs
// handed out lead to the SharePoint part of this program: a team's library is found only when its site is listed in
// "sites", otherwise its drive is not found.
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft365
{
    public sealed class GraphApi
    {
        private readonly Tenant _tenant;

        public GraphApi(Tenant tenant)
        {
            _tenant = tenant;
        }

        /// <summary>The root site's URL, as Graph gives it (no trailing slash).</summary>
        private string RootUrl => _tenant.BaseUrl.TrimEnd('/');

        public void Handle(HttpListenerContext context)
        {
            var authorization = context.Request.Headers["Authorization"] ?? string.Empty;
            if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || authorization.Substring(7).Trim().Length == 0)
            {
                WriteError(context, 401, "InvalidAuthenticationToken", "Access token is empty.");
                return;
            }

            if (context.Request.HttpMethod != "GET")
            {
                WriteError(context, 405, "Request_BadRequest", "Only GET is served.");
                return;
            }

            var segments = context.Request.Url.AbsolutePath.Substring("/v1.0/".Length).Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var first = segments[0].ToLowerInvariant();
            var byId = first == "teams" || first == "groups";
            var route = first + "|" + string.Join("/", segments.Skip(byId ? 2 : 1)).ToLowerInvariant();
            var me = Entries("users").FirstOrDefault();
            var team = byId && segments.Length > 1 ? Entries("teams").FirstOrDefault(t => string.Equals((string)t["id"], segments[1], StringComparison.OrdinalIgnoreCase)) : null;

            JObject answer;
            switch (route)
            {
                case "me|":
                    answer = me == null ? null : new JObject { ["id"] = me["id"], ["displayName"] = me["displayName"], ["mail"] = me["mail"], ["userPrincipalName"] = me["userPrincipalName"] };
                    break;
                case "me|drive":
                    answer = (string)me?["oneDrive"] == null ? null : new JObject { ["driveType"] = "business", ["webUrl"] = UrlOf((string)me["oneDrive"], "Documents") };
                    break;
                case "me|joinedteams":
                    answer = new JObject { ["value"] = new JArray(Entries("teams").Select(TeamOf)) };
                    break;
                case "sites|root":
                    answer = new JObject { ["id"] = new Uri(_tenant.BaseUrl).Authority, ["webUrl"] = RootUrl };
                    break;
                case "teams|":
                    answer = team == null ? null : TeamOf(team);
                    break;
                case "groups|drive/root":
                    answer = team == null || !SiteIsKept((string)team["site"]) ? null : new JObject { ["name"] = "root", ["webUrl"] = UrlOf((string)team["site"], "Shared Documents") };
                    break;
                default:
                    WriteError(context, 400, "BadRequest", $"Resource not found for the segment '{segments[0]}'.");
                    return;
            }

            if (answer == null)
                WriteError(context, 404, "ResourceNotFound", "Resource not found.");
            else
                Microsoft365Server.Write(context, 200, "application/json", answer.ToString(Formatting.None));
        }

        private IJEnumerable<JObject> Entries(string key) => (_tenant.Json[key] as JArray ?? new JArray()).Children<JObject>();

        private JObject TeamOf(JObject team) =>
            new JObject { ["id"] = team["id"], ["displayName"] = team["displayName"], ["webUrl"] = (string)team["site"] == null ? null : UrlOf((string)team["site"]) };

        /// <summary>True when "sites" lists a site whose "url" is this server-relative path.</summary>
        private bool SiteIsKept(string site) =>
            site != null && Entries("sites").Any(s => string.Equals(((string)s["url"] ?? string.Empty).Trim('/'), site.Trim('/'), StringComparison.OrdinalIgnoreCase));

        /// <summary>An absolute URL below the root, escaped as Graph gives it (a space is %20).</summary>
        private string UrlOf(params string[] path) => RootUrl + Uri.EscapeUriString("/" + string.Join("/", path.Select(p => p.Trim('/'))));

        private static void WriteError(HttpListenerContext context, int status, string code, string message) =>
            Microsoft365Server.Write(context, status, "application/json", new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } }.ToString(Formatting.None));
    }
}
