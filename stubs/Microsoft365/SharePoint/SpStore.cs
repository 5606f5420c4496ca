// Stand-in for SharePoint Online: the sites, lists, fields, items and file bytes of the tenant folder
// (schema in tenant.json's "sites", content in sharepoint/items.json and sharepoint/files/; see SharePointApi.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft365.SharePoint
{
    public sealed class SpWeb
    {
        public string Url;            // server-relative, "/" or "/sites/Sales" or "/sites/Sales/Sub"
        public string Title;
        public Guid Id;
        public bool IsSite;           // a site collection's root web
        public SpWeb Parent;
        public JObject Properties = new JObject();
        public List<SpList> Lists = new List<SpList>();
        public SpWeb Site => IsSite || Parent == null ? this : Parent.Site;
    }

    public sealed class SpField
    {
        public string InternalName, Title, Type;
        public Guid Id;
        public bool Required, ReadOnly, Hidden, BuiltIn;
        public List<string> Choices = new List<string>();
        public string LookupList; // Lookup: the target list's title in the same web
    }

    public sealed class SpList
    {
        public SpWeb Web;
        public Guid Id;
        public string Title;
        public string Url;            // root folder, server-relative
        public int BaseTemplate;      // 101 library, 100 list
        /// <summary>
        /// Only templates 101 and 700 count as libraries here, whereas SharePoint Online also gives
        /// BaseType 1 to other library templates such as 119 (Site Pages) and 109 (picture
        /// libraries).
        /// </summary>
        public int BaseType => BaseTemplate == 101 || BaseTemplate == 700 ? 1 : 0;
        public List<SpField> Fields = new List<SpField>();
        public List<JObject> ContentTypes = new List<JObject>();
        public SpField Field(string name) => Fields.FirstOrDefault(f => string.Equals(f.InternalName, name, StringComparison.OrdinalIgnoreCase)
                                                                    || string.Equals(f.Title, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A list item: a file, a folder or a plain item. Its values are kept under the fields' internal names.</summary>
    public sealed class SpItem
    {
        public Guid ListId;
        public int Id;
        public Guid UniqueId;
        public int FSObjType;         // 0 file or item, 1 folder
        public string FileRef;        // server-relative url of the file or folder (items: list url + "/" + id + "_.000")
        public DateTime Created, Modified;
        public int AuthorId, EditorId;
        public int Version = 1;
        public JObject Values = new JObject();
        [JsonIgnore] public string Name => FileRef.Substring(FileRef.LastIndexOf('/') + 1);
        [JsonIgnore] public string ParentUrl => FileRef.Substring(0, Math.Max(0, FileRef.LastIndexOf('/')));
    }

    public sealed class SpUser
    {
        public int Id;
        public string LoginName, Title, Email;
    }

    public sealed class SpStore
    {
        private readonly string _folder;
        public readonly List<SpWeb> Webs = new List<SpWeb>();
        public List<SpItem> Items = new List<SpItem>();
        public List<SpUser> Users = new List<SpUser>();

        public SpStore(Tenant tenant)
        {
            _folder = Path.Combine(tenant.Folder, "sharepoint");
            foreach (JObject site in (tenant.Json["sites"] as JArray ?? new JArray()).OfType<JObject>())
                AddWeb(site, null);
            foreach (JObject user in (tenant.Json["users"] as JArray ?? new JArray()).OfType<JObject>())
                EnsureUser((string)user["userPrincipalName"] ?? (string)user["mail"], (string)user["displayName"], (string)user["mail"]);
            var state = Path.Combine(_folder, "items.json");
            if (File.Exists(state))
            {
                var json = JObject.Parse(File.ReadAllText(state));
                Items = json["items"].ToObject<List<SpItem>>();
                foreach (var user in json["users"].ToObject<List<SpUser>>().Where(u => Users.All(k => k.Id != u.Id)))
                    Users.Add(user);
            }
            foreach (var list in Webs.SelectMany(w => w.Lists))
                AddItemsForFilesOnDisk(list, list.Url);
        }

        private void AddWeb(JObject json, SpWeb parent)
        {
            var url = "/" + ((string)json["url"] ?? "").Trim('/');
            var web = new SpWeb
            {
                Url = parent == null ? url : (parent.Url.TrimEnd('/') + url),
                Title = (string)json["title"] ?? url.Substring(url.LastIndexOf('/') + 1),
                Id = (Guid?)json["id"] ?? StableGuid("web:" + url),
                IsSite = parent == null,
                Parent = parent,
                Properties = json["properties"] as JObject ?? new JObject(),
            };
            Webs.Add(web);
            var lists = json["lists"] as JArray ?? new JArray(new JObject { ["title"] = "Documents", ["url"] = url.StartsWith("/personal/") ? "Documents" : "Shared Documents" });
            foreach (JObject list in lists.OfType<JObject>())
                web.Lists.Add(CreateList(web, list));
            foreach (JObject sub in (json["webs"] as JArray ?? new JArray()).OfType<JObject>())
                AddWeb(sub, web);
        }

        private static SpList CreateList(SpWeb web, JObject json)
        {
            var template = (int?)json["baseTemplate"] ?? 101;
            var title = (string)json["title"] ?? "Documents";
            var list = new SpList
            {
                Web = web,
                Title = title,
                BaseTemplate = template,
                Id = (Guid?)json["id"] ?? StableGuid("list:" + web.Url + "/" + title),
            };
            var url = (string)json["url"] ?? (template == 101 ? title : "Lists/" + title);
            list.Url = web.Url.TrimEnd('/') + "/" + url.Trim('/');
            void BuiltIn(string name, string type, string display = null, bool readOnly = true, bool hidden = false) =>
                list.Fields.Add(new SpField { InternalName = name, Title = display ?? name, Type = type, ReadOnly = readOnly, Hidden = hidden, BuiltIn = true, Id = StableGuid("field:" + name) });
            BuiltIn("ID", "Counter");
            BuiltIn("ContentTypeId", "ContentTypeId", hidden: true);
            BuiltIn("ContentType", "Computed", "Content Type");
            BuiltIn("Title", "Text", readOnly: false);
            BuiltIn("Modified", "DateTime");
            BuiltIn("Created", "DateTime");
            BuiltIn("Author", "User", "Created By");
            BuiltIn("Editor", "User", "Modified By");
            BuiltIn("GUID", "Guid", hidden: true);
            BuiltIn("FileRef", "Computed", "URL Path", hidden: true);
            BuiltIn("FileDirRef", "Computed", "Path", hidden: true);
            BuiltIn("FSObjType", "Computed", "Item Type", hidden: true);
            BuiltIn("UniqueId", "Computed", "Unique Id", hidden: true);
            if (list.BaseType == 1)
            {
                BuiltIn("FileLeafRef", "File", "Name", readOnly: false);
                BuiltIn("File_x0020_Size", "Computed", "File Size", hidden: true);
            }
            foreach (JObject f in (json["fields"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var name = (string)f["name"];
                list.Fields.Add(new SpField
                {
                    InternalName = name,
                    Title = (string)f["title"] ?? name,
                    Type = (string)f["type"] ?? "Text",
                    Required = (bool?)f["required"] ?? false,
                    Hidden = (bool?)f["hidden"] ?? false,
                    Choices = f["choices"]?.ToObject<List<string>>() ?? new List<string>(),
                    LookupList = (string)f["lookupList"],
                    Id = StableGuid("field:" + list.Id + name),
                });
            }
            var baseCt = list.BaseType == 1 ? "0x0101" : "0x01";
            list.ContentTypes.Add(new JObject { ["id"] = baseCt + "00" + list.Id.ToString("N").ToUpperInvariant(), ["name"] = list.BaseType == 1 ? "Document" : "Item" });
            list.ContentTypes.Add(new JObject { ["id"] = "0x012000" + list.Id.ToString("N").ToUpperInvariant(), ["name"] = "Folder" });
            foreach (JObject ct in (json["contentTypes"] as JArray ?? new JArray()).OfType<JObject>())
                list.ContentTypes.Add(ct);
            return list;
        }

        /// <summary>Files and folders put into sharepoint/files/ by hand get their list items.</summary>
        private void AddItemsForFilesOnDisk(SpList list, string folderUrl)
        {
            var dir = DiskPath(folderUrl);
            if (!Directory.Exists(dir)) return;
            foreach (var sub in Directory.GetDirectories(dir))
            {
                var url = folderUrl + "/" + Path.GetFileName(sub);
                if (ItemAt(url) == null) AddItem(list, url, 1, null);
                AddItemsForFilesOnDisk(list, url);
            }
            foreach (var file in Directory.GetFiles(dir))
            {
                var url = folderUrl + "/" + Path.GetFileName(file);
                if (ItemAt(url) == null) AddItem(list, url, 0, null);
            }
        }

        /// <summary>
        /// Webs, lists and fields that have no id in the json get this MD5-derived id, so the same
        /// url or name gives the same id on every run, whereas SharePoint Online assigns random ids
        /// and keeps fixed well-known ids for its built-in fields.
        /// </summary>
        public static Guid StableGuid(string key)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key.ToLowerInvariant())));
        }

        public string DiskPath(string serverRelativeUrl) =>
            Path.Combine(_folder, "files", serverRelativeUrl.Trim('/').Replace('/', Path.DirectorySeparatorChar));

        public void Save()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "items.json"),
                new JObject { ["items"] = JArray.FromObject(Items), ["users"] = JArray.FromObject(Users) }.ToString());
        }

        /// <summary>The deepest web whose url the server-relative url starts with.</summary>
        public SpWeb WebOf(string url) =>
            Webs.Where(w => IsUnder(url, w.Url)).OrderByDescending(w => w.Url.Length).FirstOrDefault();

        public SpList ListOf(string url) =>
            Webs.SelectMany(w => w.Lists).Where(l => IsUnder(url, l.Url)).OrderByDescending(l => l.Url.Length).FirstOrDefault();

        public static bool IsUnder(string url, string parent)
        {
            url = url.TrimEnd('/');
            parent = parent.TrimEnd('/');
            return parent.Length == 0 || url.Equals(parent, StringComparison.OrdinalIgnoreCase)
                   || url.StartsWith(parent + "/", StringComparison.OrdinalIgnoreCase);
        }

        public SpItem ItemAt(string url) =>
            Items.FirstOrDefault(i => string.Equals(i.FileRef, url.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));

        public IEnumerable<SpItem> ItemsOf(SpList list) => Items.Where(i => i.ListId == list.Id);

        public SpItem AddItem(SpList list, string fileRef, int fsObjType, string contentTypeId, int authorId = 0)
        {
            // The new Id is one above the list's current highest, so after the highest item is
            // deleted its Id is given out again, whereas SharePoint Online never reuses item ids
            // within a list.
            var id = ItemsOf(list).Select(i => i.Id).DefaultIfEmpty(0).Max() + 1;
            var now = DateTime.UtcNow;
            var item = new SpItem
            {
                ListId = list.Id,
                Id = id,
                UniqueId = Guid.NewGuid(),
                FSObjType = fsObjType,
                FileRef = fileRef ?? list.Url + "/" + id + "_.000",
                Created = now,
                Modified = now,
                AuthorId = authorId,
                EditorId = authorId,
            };
            item.Values["ContentTypeId"] = contentTypeId ?? (string)list.ContentTypes[fsObjType == 1 ? 1 : 0]["id"];
            item.Values["Title"] = null;
            Items.Add(item);
            if (fsObjType == 1) Directory.CreateDirectory(DiskPath(item.FileRef));
            return item;
        }

        public SpUser EnsureUser(string login, string title = null, string email = null)
        {
            if (string.IsNullOrEmpty(login)) return null;
            var name = login.Contains("|") ? login.Substring(login.LastIndexOf('|') + 1) : login;
            var user = Users.FirstOrDefault(u => string.Equals(u.Email, name, StringComparison.OrdinalIgnoreCase)
                                              || string.Equals(u.LoginName, "i:0#.f|membership|" + name, StringComparison.OrdinalIgnoreCase)
                                              || string.Equals(u.Title, name, StringComparison.OrdinalIgnoreCase));
            if (user != null) return user;
            user = new SpUser { Id = Users.Select(u => u.Id).DefaultIfEmpty(9).Max() + 1, LoginName = "i:0#.f|membership|" + name, Title = title ?? name, Email = email ?? name };
            Users.Add(user);
            return user;
        }
    }
}
