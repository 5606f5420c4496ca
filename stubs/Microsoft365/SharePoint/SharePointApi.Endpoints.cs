// Stand-in for SharePoint Online's REST API: the endpoints, walked segment by segment from web or site down to
// lists, items, folders and files, then the reply for the object reached (see SharePointApi.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft365.SharePoint;
using Newtonsoft.Json.Linq;

namespace Microsoft365
{
    public sealed partial class SharePointApi
    {
        private sealed class FolderRef { public string Url; public SpWeb Web; }
        private sealed class FileRef { public SpItem Item; }
        private sealed class Collection { public string Kind; public object Owner; }

        private void Answer(Call call)
        {
            var first = Name(call.Segments.FirstOrDefault() ?? "", out _);
            if (first.Equals("contextinfo", StringComparison.OrdinalIgnoreCase))
            {
                Reply(call, ContextInfo(call.ContextUrl));
                return;
            }
            if (first.Equals("search", StringComparison.OrdinalIgnoreCase))
            {
                Reply(call, Search(call));
                return;
            }
            var web = _store.WebOf(call.ContextUrl) ?? throw NotFound(call.ContextUrl);
            object current = null;
            foreach (var segment in call.Segments)
            {
                var name = Name(segment, out var args).ToLowerInvariant();
                current = Step(call, current, web, name, args);
            }
            if (call.Method == "DELETE" && (current is FileRef || current is FolderRef || current is SpItem))
                current = Delete((current as FileRef)?.Item ?? current as SpItem ?? _store.ItemAt(((FolderRef)current).Url)
                                 ?? throw BadRequest("A list or web root can't be deleted"));
            else if (current is Func<object> action) current = action();
            Reply(call, Render(call, current));
        }

        private object Step(Call call, object current, SpWeb web, string name, Dictionary<string, string> args)
        {
            switch (current)
            {
                case null when name == "web": return web;
                case null when name == "site": return new Collection { Kind = "site", Owner = web.Site };
                case SpWeb w: return WebStep(call, w, name, args);
                case SpList l: return ListStep(call, l, name, args);
                case SpItem i: return ItemStep(call, i, name, args);
                case FolderRef f: return FolderStep(call, f, name, args);
                case FileRef f: return FileStep(call, f, name, args);
                case Collection c: return CollectionStep(call, c, name, args);
            }
            throw BadRequest("Unsupported segment " + name);
        }

        private object WebStep(Call call, SpWeb web, string name, Dictionary<string, string> args)
        {
            switch (name)
            {
                case "lists" when args.Count == 0: return new Collection { Kind = "lists", Owner = web };
                case "lists":
                    var id = Guid.Parse(Arg(call, args, "0"));
                    return web.Lists.FirstOrDefault(l => l.Id == id) ?? throw ListNotFound(id.ToString());
                case "getlist":
                case "getlistusingpath":
                    var url = ServerRelative(Arg(call, args, "0") ?? Arg(call, args, "DecodedUrl"));
                    return _store.ListOf(url) ?? throw ListNotFound(url);
                case "getfolderbyserverrelativeurl":
                case "getfolderbyserverrelativepath":
                    return Folder(ServerRelative(Arg(call, args, "0") ?? Arg(call, args, "decodedUrl")));
                case "getfilebyserverrelativeurl":
                case "getfilebyserverrelativepath":
                    return File(ServerRelative(Arg(call, args, "0") ?? Arg(call, args, "decodedUrl")));
                case "getfilebyid":
                    var unique = Guid.Parse(Arg(call, args, "0"));
                    return _store.Items.FirstOrDefault(i => i.UniqueId == unique && i.FSObjType == 0) is SpItem file
                        ? new FileRef { Item = file } : throw NotFound(unique.ToString());
                case "folders": return new Collection { Kind = "folders", Owner = new FolderRef { Url = web.Url, Web = web } };
                case "webs": return new Collection { Kind = "webs", Owner = web };
                // This gives the same collection as webs, whereas SharePoint's webinfos returns
                // SP.WebInformation objects rather than full webs.
                case "webinfos": return new Collection { Kind = "webs", Owner = web };
                case "allproperties": return new Collection { Kind = "properties", Owner = web };
                case "regionalsettings": return new Collection { Kind = "regional", Owner = web };
                case "siteusers": return new Collection { Kind = "users", Owner = web };
                // The current user is the store's first user whatever credentials came with the
                // request, whereas SharePoint returns the user who made the call; CurrentUserId
                // uses the same first user as the author of new items.
                case "currentuser": return _store.Users.FirstOrDefault() ?? throw NotFound("current user");
                case "getuserbyid":
                    var userId = int.Parse(Arg(call, args, "0"));
                    return _store.Users.FirstOrDefault(u => u.Id == userId) ?? throw UserNotFound(userId.ToString());
                case "ensureuser":
                    var logon = Arg(call, args, "0") ?? (string)call.BodyJson["logonName"];
                    return (Func<object>)(() =>
                    {
                        var user = _store.EnsureUser(logon) ?? throw UserNotFound(logon);
                        _store.Save();
                        return user;
                    });
                case "rootfolder": return Folder(web.Url);
                case "fields": return new Collection { Kind = "webfields", Owner = web };
            }
            throw BadRequest("Unsupported web segment " + name);
        }

        private static SpError ListNotFound(string what) =>
            new SpError(404, "-2130575322, Microsoft.SharePoint.SPException", "List '" + what + "' does not exist at site.");

        private static SpError UserNotFound(string what) =>
            new SpError(404, "-2146232832, Microsoft.SharePoint.SPException", "The specified user " + what + " could not be found.");

        private object Folder(string url)
        {
            url = url.TrimEnd('/');
            if (url.Length == 0) url = "/";
            var web = _store.Webs.FirstOrDefault(w => w.Url.Equals(url, StringComparison.OrdinalIgnoreCase));
            var list = _store.ListOf(url);
            var item = _store.ItemAt(url);
            if (web != null) return new FolderRef { Url = web.Url, Web = web };
            if (list != null && list.Url.Equals(url, StringComparison.OrdinalIgnoreCase)) return new FolderRef { Url = list.Url, Web = list.Web };
            if (item?.FSObjType == 1) return new FolderRef { Url = item.FileRef, Web = _store.WebOf(url) };
            throw FolderNotFound(url);
        }

        private object File(string url) =>
            _store.ItemAt(url) is SpItem item && item.FSObjType == 0 && System.IO.File.Exists(_store.DiskPath(item.FileRef))
                ? new FileRef { Item = item } : throw NotFound(url);

        private object ListStep(Call call, SpList list, string name, Dictionary<string, string> args)
        {
            switch (name)
            {
                case "rootfolder": return Folder(list.Url);
                case "fields" when args.Count == 0: return new Collection { Kind = "fields", Owner = list };
                case "fields":
                    var fieldId = Guid.Parse(Arg(call, args, "0"));
                    return list.Fields.FirstOrDefault(f => f.Id == fieldId) is SpField field ? FieldEntity(list, field) : throw NotFound(fieldId.ToString());
                case "contenttypes": return new Collection { Kind = "contenttypes", Owner = list };
                case "views": return new Collection { Kind = "views", Owner = list };
                case "items" when args.Count == 0: return new Collection { Kind = "items", Owner = list };
                case "items":
                case "getitembyid":
                    var id = int.Parse(Arg(call, args, "0"));
                    return _store.ItemsOf(list).FirstOrDefault(i => i.Id == id)
                           ?? throw new SpError(404, "-2147024809, System.ArgumentException", "Item does not exist. It may have been deleted by another user.");
                case "getitems": return (Func<object>)(() => GetItems(call, list));
                case "renderlistdataasstream": return (Func<object>)(() => RenderListData(call, list));
                case "addvalidateupdateitemusingpath": return (Func<object>)(() => AddValidateUpdateItem(call, list));
            }
            throw BadRequest("Unsupported list segment " + name);
        }

        private object ItemStep(Call call, SpItem item, string name, Dictionary<string, string> args)
        {
            var list = ListById(item.ListId);
            switch (name)
            {
                case "validateupdatelistitem": return (Func<object>)(() => ValidateUpdateListItem(call, list, item));
                case "file" when item.FSObjType == 0: return new FileRef { Item = item };
                case "folder" when item.FSObjType == 1: return Folder(item.FileRef);
                case "recycle": return (Func<object>)(() => Delete(item));
                case "fieldvaluesastext": return new Collection { Kind = "text", Owner = item };
            }
            throw BadRequest("Unsupported item segment " + name);
        }

        private object FolderStep(Call call, FolderRef folder, string name, Dictionary<string, string> args)
        {
            switch (name)
            {
                case "folders": return new Collection { Kind = "folders", Owner = folder };
                case "files": return new Collection { Kind = "files", Owner = folder };
                case "listitemallfields":
                    return _store.ItemAt(folder.Url) ?? (object)new Entity("SP.ListItem", Absolute(folder.Url));
                case "parentfolder":
                    return Folder(folder.Url.Substring(0, Math.Max(0, folder.Url.LastIndexOf('/'))));
                case "recycle":
                    return (Func<object>)(() => Delete(_store.ItemAt(folder.Url) ?? throw BadRequest("A list or web root can't be deleted")));
                case "movetousingpath":
                case "moveto":
                    var target = ServerRelative(Arg(call, args, "DecodedUrl") ?? Arg(call, args, "newUrl") ?? Arg(call, args, "0"));
                    return (Func<object>)(() => Move(_store.ItemAt(folder.Url), target, false));
            }
            throw BadRequest("Unsupported folder segment " + name);
        }

        private object FileStep(Call call, FileRef file, string name, Dictionary<string, string> args)
        {
            switch (name)
            {
                case "$value": return System.IO.File.ReadAllBytes(_store.DiskPath(file.Item.FileRef));
                case "listitemallfields": return file.Item;
                case "recycle": return (Func<object>)(() => Delete(file.Item));
                case "moveto":
                case "movetousingpath":
                case "copyto":
                case "copytousingpath":
                    var target = ServerRelative(Arg(call, args, "DecodedUrl") ?? Arg(call, args, "newUrl") ?? Arg(call, args, "strNewUrl") ?? Arg(call, args, "0"));
                    // The flags argument counts as overwrite only when it is exactly 1 or true. In
                    // SharePoint it is a bit mask, so a value such as 9, which includes the
                    // Overwrite bit, also overwrites there but not here.
                    var overwrite = (Arg(call, args, "bOverWrite") ?? Arg(call, args, "overwrite") ?? Arg(call, args, "flags") ?? "false");
                    return (Func<object>)(() => Move(file.Item, target, name.StartsWith("copy"), overwrite == "true" || overwrite == "1"));
            }
            throw BadRequest("Unsupported file segment " + name);
        }

        private object CollectionStep(Call call, Collection collection, string name, Dictionary<string, string> args)
        {
            switch (collection.Kind + "/" + name)
            {
                case "site/rootweb": return collection.Owner;
                case "folders/addusingpath":
                case "folders/add":
                    var url = ServerRelative(Arg(call, args, "DecodedUrl") ?? Arg(call, args, "0"));
                    var parent = (FolderRef)collection.Owner;
                    if (!url.StartsWith(parent.Url == "/" ? "/" : parent.Url + "/", StringComparison.OrdinalIgnoreCase))
                        url = parent.Url.TrimEnd('/') + url;
                    return (Func<object>)(() => CreateFolder(url));
                case "files/addusingpath":
                case "files/add":
                    var folder = (FolderRef)collection.Owner;
                    var fileName = Arg(call, args, "DecodedUrl") ?? Arg(call, args, "url");
                    var overwrite = Arg(call, args, "overwrite") ?? "false";
                    return (Func<object>)(() => Upload(call, folder, fileName, overwrite.Equals("true", StringComparison.OrdinalIgnoreCase)));
                case "fields/getbyinternalnameortitle":
                    var list = (SpList)collection.Owner;
                    return list.Field(Arg(call, args, "0")) is SpField field ? FieldEntity(list, field) : throw NotFound("field");
                case "users/getbyemail":
                case "users/getbyloginname":
                    var key = Arg(call, args, "0");
                    return _store.Users.FirstOrDefault(u => u.Email.Equals(key, StringComparison.OrdinalIgnoreCase) || u.LoginName.Equals(key, StringComparison.OrdinalIgnoreCase))
                           ?? throw UserNotFound(key);
                case "users/getbyid":
                    var id = int.Parse(Arg(call, args, "0"));
                    return _store.Users.FirstOrDefault(u => u.Id == id) ?? throw UserNotFound(id.ToString());
            }
            throw BadRequest("Unsupported segment " + collection.Kind + "/" + name);
        }

        private SpList ListById(Guid id) => _store.Webs.SelectMany(w => w.Lists).First(l => l.Id == id);

        private XElement ContextInfo(string url)
        {
            var web = _store.WebOf(url) ?? throw NotFound(url);
            var info = new Entity("SP.ContextWebInformation", null)
                .Set("FormDigestTimeoutSeconds", 1800)
                .Set("FormDigestValue", "0x" + Guid.NewGuid().ToString("N").ToUpperInvariant() + "," + DateTime.UtcNow.ToString("dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " -0000")
                .Set("LibraryVersion", "16.0.24322.12001")
                .Set("SiteFullUrl", Absolute(web.Site.Url))
                .Set("SupportedSchemaVersions", new[] { "14.0.0.0", "15.0.0.0" })
                .Set("WebFullUrl", Absolute(web.Url));
            var element = info.PropertiesElement(Entity.D + "GetContextWebInformation", info.Type);
            element.Add(new XAttribute(XNamespace.Xmlns + "d", Entity.D), new XAttribute(XNamespace.Xmlns + "m", Entity.M));
            return element;
        }

        // ---- writes ----

        private object CreateFolder(string url)
        {
            var existing = _store.ItemAt(url);
            if (existing?.FSObjType == 1) return Folder(url);
            var list = _store.ListOf(url) ?? throw FolderNotFound(url);
            var parent = url.Substring(0, url.LastIndexOf('/'));
            Folder(parent);
            CheckName(url.Substring(url.LastIndexOf('/') + 1));
            if (existing != null) throw Exists(url);
            _store.AddItem(list, url, 1, null, CurrentUserId());
            _store.Save();
            return Folder(url);
        }

        private int CurrentUserId() => _store.Users.FirstOrDefault()?.Id ?? 0;

        private static SpError Exists(string url) =>
            new SpError(400, "-2130575257, Microsoft.SharePoint.SPException", "A file or folder with the name " + url + " already exists.");

        /// <summary>SharePoint Online's rule for file and folder names.</summary>
        private static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny("\"*:<>?/\\|".ToCharArray()) >= 0 || name.EndsWith(".") || name.StartsWith(" ")
                || name.StartsWith("~$") || name.Equals("_vti_", StringComparison.OrdinalIgnoreCase))
                throw new SpError(400, "-2130575245, Microsoft.SharePoint.SPException", "The file or folder name \"" + name + "\" contains characters that are not permitted.");
        }

        private object Upload(Call call, FolderRef folder, string fileName, bool overwrite)
        {
            var list = _store.ListOf(folder.Url);
            if (list == null || list.BaseType != 1) throw FolderNotFound(folder.Url);
            CheckName(fileName);
            var url = folder.Url + "/" + fileName;
            var item = _store.ItemAt(url);
            if (item != null && (!overwrite || item.FSObjType == 1)) throw Exists(url);
            if (item == null) item = _store.AddItem(list, url, 0, null, CurrentUserId());
            else
            {
                item.Modified = DateTime.UtcNow;
                item.Version++;
            }
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_store.DiskPath(url)));
            System.IO.File.WriteAllBytes(_store.DiskPath(url), call.Body);
            _store.Save();
            return new FileRef { Item = item };
        }

        /// <summary>
        /// Recycle and DELETE both end here: the item, everything under its path and its disk file
        /// or folder are removed at once, and the returned Guid is new and random. SharePoint's
        /// Recycle instead moves the object to the recycle bin, from which it can be restored, and
        /// returns that recycle-bin item's id.
        /// </summary>
        private object Delete(SpItem item)
        {
            var doomed = _store.Items.Where(i => SpStore.IsUnder(i.FileRef, item.FileRef)).ToList();
            foreach (var i in doomed) _store.Items.Remove(i);
            var path = _store.DiskPath(item.FileRef);
            if (item.FSObjType == 1 && Directory.Exists(path)) Directory.Delete(path, true);
            else if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
            _store.Save();
            return new Entity("Edm.Guid", null).Set("Recycle", Guid.NewGuid());
        }

        private object Move(SpItem item, string target, bool copy, bool overwrite = false)
        {
            if (item == null) throw BadRequest("A list or web root can't be moved");
            var targetList = _store.ListOf(target) ?? throw FolderNotFound(target);
            Folder(target.Substring(0, target.LastIndexOf('/')));
            CheckName(target.Substring(target.LastIndexOf('/') + 1));
            var existing = _store.ItemAt(target);
            if (existing != null && existing != item)
            {
                if (!overwrite || existing.FSObjType == 1) throw Exists(target);
                Delete(existing);
            }
            var from = item.FileRef;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_store.DiskPath(target)));
            if (copy)
            {
                var copied = _store.AddItem(targetList, target, item.FSObjType, (string)item.Values["ContentTypeId"], CurrentUserId());
                copied.Values = (JObject)item.Values.DeepClone();
                System.IO.File.Copy(_store.DiskPath(from), _store.DiskPath(target), true);
            }
            else
            {
                var fromPath = _store.DiskPath(from);
                if (item.FSObjType == 1) Directory.Move(fromPath, _store.DiskPath(target));
                else System.IO.File.Move(fromPath, _store.DiskPath(target));
                foreach (var i in _store.Items.Where(i => SpStore.IsUnder(i.FileRef, from)))
                {
                    i.FileRef = target + i.FileRef.Substring(from.Length);
                    i.ListId = targetList.Id;
                }
                item.Modified = DateTime.UtcNow;
            }
            _store.Save();
            return null;
        }
    }
}
