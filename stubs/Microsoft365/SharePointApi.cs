// Stand-in for SharePoint Online's REST API (/_api/...), written from what this project's SharePoint client (023)
// and location layer (018) send and read; only those endpoints. Every request needs a bearer token.
//
// The tenant folder holds the sites:
// - tenant.json "sites": [ { "url": "/" | "/sites/Sales", "title", "id"?, "properties": { property bag },
//       "lists": [ { "title", "url"? (library: the title; list: "Lists/" + title), "baseTemplate": 101 library | 100 list,
//                    "fields": [ { "name", "title"?, "type": Text|Note|Number|Currency|Boolean|DateTime|Choice|MultiChoice|User|Lookup|URL,
//                                  "required"?, "hidden"?, "choices"?: [..], "lookupList"? } ],
//                    "contentTypes": [ { "id": "0x0101...", "name" } ] } ],
//       "webs": [ subsites, the same shape, "url" relative to the parent ] } ].
//   A site with no "lists" gets its "Documents" library: at "Documents" for a OneDrive ("/personal/..."), where Graph
//   hands out a user's drive, else at "Shared Documents", where Graph hands out a team's library.
//   Every list has SharePoint's built-in fields (ID, Title, Created, Modified, Author, Editor, FileLeafRef in libraries...).
// - sharepoint/files/<server-relative url>: the folders and the files' bytes (files put there by hand get list items);
//   sharepoint/items.json: the list items (id, unique id, url, field values) and the site users.
// Endpoints (below any web's /_api/): contextinfo; web (Lists, getList/GetListUsingPath, fields, AllProperties,
// RegionalSettings, webs/webinfos, siteusers, ensureuser, CurrentUser, GetUserById); site; lists(guid'..') with
// RootFolder, Fields, ContentTypes, Views, Items(n), GetItems (CAML), RenderListDataAsStream,
// AddValidateUpdateItemUsingPath; Items(n)/ValidateUpdateListItem (a FileLeafRef value renames), File, Folder, recycle;
// GetFolderByServerRelativeUrl/Path (Folders, Files, Files/add(UsingPath), ListItemAllFields, ParentFolder, recycle,
// MoveTo(UsingPath)); web/Folders/add(UsingPath); GetFileByServerRelativeUrl/Path and GetFileById ($value,
// ListItemAllFields, recycle, MoveTo/CopyTo(UsingPath)); DELETE on those; search/postquery. Collections take $filter,
// $skip and $top. Replies are Atom XML, or JSON (odata=nometadata) when the Accept header asks for JSON; errors are
// m:error documents with SharePoint's codes (404 not found, -2130575257 exists, -2130575245 name not permitted).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft365.SharePoint;
using Newtonsoft.Json.Linq;

namespace Microsoft365
{
    public sealed partial class SharePointApi
    {
        private readonly Tenant _tenant;
        private readonly SpStore _store;

        public SharePointApi(Tenant tenant)
        {
            _tenant = tenant;
            _store = new SpStore(tenant);
        }

        /// <summary>The request being answered.</summary>
        private sealed class Call
        {
            public HttpListenerContext Context;
            public string Method;
            public string ContextUrl;   // server-relative url before /_api
            public List<string> Segments;
            public Dictionary<string, string> Query;
            public byte[] Body;
            public bool Json;
            public JObject BodyJson => Body.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(Body));
            public ISet<string> Expand => new HashSet<string>(Q("$expand").Split(',').Select(s => s.Trim()), StringComparer.OrdinalIgnoreCase);
            public string Q(string key) => Query.TryGetValue(key, out var v) ? v : "";
        }

        public void Handle(HttpListenerContext context)
        {
            var auth = context.Request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || auth.Length <= 7)
            {
                Error(context, 401, "-2147024891, System.UnauthorizedAccessException", "Access denied: no bearer token.");
                return;
            }
            var rawPath = context.Request.Url.AbsolutePath;
            var index = rawPath.IndexOf("/_api", StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                Error(context, 404, "-2147024894, System.IO.FileNotFoundException", "Not a REST address.");
                return;
            }
            byte[] body;
            using (var memory = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            var method = context.Request.Headers["X-HTTP-Method"] ?? context.Request.HttpMethod;
            var call = new Call
            {
                Context = context,
                Method = method.ToUpperInvariant(),
                ContextUrl = "/" + Uri.UnescapeDataString(rawPath.Substring(0, index)).Trim('/'),
                Segments = SplitSegments(Uri.UnescapeDataString(rawPath.Substring(index + 5).Trim('/'))),
                Query = ParseQuery(context.Request.Url.Query),
                Body = body,
                Json = (context.Request.Headers["Accept"] ?? "").Contains("json"),
            };
            try
            {
                Answer(call);
            }
            catch (SpError e)
            {
                Error(context, e.Status, e.Code, e.Message);
            }
        }

        private sealed class SpError : Exception
        {
            public SpError(int status, string code, string message) : base(message)
            {
                Status = status;
                Code = code;
            }

            public int Status { get; }
            public string Code { get; }
        }

        private static SpError NotFound(string what) => new SpError(404, "-2147024894, System.IO.FileNotFoundException", "File Not Found: " + what);
        private static SpError FolderNotFound(string what) => new SpError(404, "-2147024893, System.IO.DirectoryNotFoundException", "File Not Found: " + what);
        private static SpError BadRequest(string message) => new SpError(400, "-1, Microsoft.SharePoint.Client.InvalidClientQueryException", message);

        private static void Error(HttpListenerContext context, int status, string code, string message)
        {
            var m = Entity.M;
            var doc = new XElement(m + "error", new XAttribute(XNamespace.Xmlns + "m", m),
                new XElement(m + "code", code), new XElement(m + "message", new XAttribute(XNamespace.Xml + "lang", "en-US"), message));
            Microsoft365Server.Write(context, status, "application/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + doc);
        }

        private static List<string> SplitSegments(string path)
        {
            var segments = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (var c in path)
            {
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                if (c == '/' && depth == 0 && !quoted)
                {
                    if (current.Length > 0) segments.Add(current.ToString());
                    current.Clear();
                }
                else current.Append(c);
            }
            if (current.Length > 0) segments.Add(current.ToString());
            return segments;
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in query.TrimStart('?').Split('&').Where(p => p.Length > 0))
            {
                var at = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(at < 0 ? pair : pair.Substring(0, at));
                result[key] = at < 0 ? "" : Uri.UnescapeDataString(pair.Substring(at + 1).Replace('+', ' '));
            }
            return result;
        }

        /// <summary>A segment's name and its arguments: positional ones under "0", "1"..., named ones under their names.</summary>
        private static string Name(string segment, out Dictionary<string, string> args)
        {
            args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var open = segment.IndexOf('(');
            if (open < 0) return segment;
            var inner = segment.Substring(open + 1, segment.LastIndexOf(')') - open - 1);
            var parts = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            foreach (var c in inner)
            {
                if (c == '\'') quoted = !quoted;
                if (c == ',' && !quoted)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else current.Append(c);
            }
            if (inner.Length > 0) parts.Add(current.ToString());
            for (var i = 0; i < parts.Count; i++)
            {
                var m = Regex.Match(parts[i], @"^\s*([A-Za-z]\w*)\s*=(.*)$");
                args[m.Success ? m.Groups[1].Value : i.ToString()] = (m.Success ? m.Groups[2].Value : parts[i]).Trim();
            }
            return segment.Substring(0, open);
        }

        /// <summary>An argument's value: an @alias from the query string, a quoted string, guid'...' or a plain literal.</summary>
        private static string Arg(Call call, Dictionary<string, string> args, string key)
        {
            if (!args.TryGetValue(key, out var value)) return null;
            if (value.StartsWith("@")) value = call.Q(value);
            if (value.StartsWith("guid'", StringComparison.OrdinalIgnoreCase)) value = value.Substring(4);
            if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'")) value = value.Substring(1, value.Length - 2).Replace("''", "'");
            return value;
        }

        private string Absolute(string serverRelativeUrl) =>
            _tenant.BaseUrl.TrimEnd('/') + (serverRelativeUrl == "/" ? "" : serverRelativeUrl);

        /// <summary>A url as the client sends it (absolute or server-relative) made server-relative.</summary>
        private string ServerRelative(string url)
        {
            if (url == null) return null;
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) url = new Uri(url).AbsolutePath;
            url = Uri.UnescapeDataString(url);
            return "/" + url.Trim('/');
        }

        private void Reply(Call call, object result)
        {
            var context = call.Context;
            switch (result)
            {
                case null:
                    Microsoft365Server.Write(context, 200, "application/xml", "");
                    break;
                case byte[] bytes:
                    context.Response.StatusCode = 200;
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    break;
                case JToken json:
                    Microsoft365Server.Write(context, 200, "application/json;odata=nometadata", json.ToString());
                    break;
                case XElement xml:
                    Microsoft365Server.Write(context, 200, "application/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml);
                    break;
                case Entity entity:
                    if (call.Json) Reply(call, entity.ToJson());
                    else Microsoft365Server.Write(context, 200, "application/atom+xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + entity.ToAtomEntry());
                    break;
                case IEnumerable<Entity> entities:
                    if (call.Json) Reply(call, new JObject { ["value"] = Entity.JsonValue(entities.ToList()) });
                    else Microsoft365Server.Write(context, 200, "application/atom+xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Entity.ToAtomFeed(entities, Absolute(call.ContextUrl)));
                    break;
            }
        }
    }
}
