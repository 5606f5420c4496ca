// Stand-in for SharePoint Online's REST API: writing field values (ValidateUpdateListItem, AddValidateUpdateItemUsingPath),
// reading items (GetItems with CAML, Items with $filter, RenderListDataAsStream) and search (postquery).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft365.SharePoint;
using Newtonsoft.Json.Linq;

namespace Microsoft365
{
    public sealed partial class SharePointApi
    {
        /// <summary>
        /// Form values are always parsed and shown with this fixed en-US culture in this stub,
        /// whatever the web's regional settings, while SharePoint parses and formats them by the
        /// web's locale.
        /// </summary>
        private static readonly CultureInfo Locale = CultureInfo.GetCultureInfo("en-US");

        private XElement ValidateUpdateListItem(Call call, SpList list, SpItem item)
        {
            var body = call.BodyJson;
            return FormValuesResult("ValidateUpdateListItem", WriteValues(list, item, body["formValues"] as JArray ?? new JArray()));
        }

        private XElement AddValidateUpdateItem(Call call, SpList list)
        {
            var body = call.BodyJson;
            var folder = ServerRelative((string)body["listItemCreateInfo"]?["FolderPath"]?["DecodedUrl"] ?? list.Url);
            var type = (int?)body["listItemCreateInfo"]?["UnderlyingObjectType"] ?? 0;
            var values = body["formValues"] as JArray ?? new JArray();
            var leaf = (string)values.FirstOrDefault(v => (string)v["FieldName"] == "FileLeafRef" || (string)v["FieldName"] == "Title" && type == 1)?["FieldValue"];
            Folder(folder);
            var url = type == 1 || list.BaseType == 1 ? folder + "/" + leaf : null;
            if (url != null)
            {
                CheckName(leaf);
                if (_store.ItemAt(url) != null) throw Exists(url);
            }
            var item = _store.AddItem(list, url, type, null, CurrentUserId());
            if (url == null) item.FileRef = folder + "/" + item.Id + "_.000";
            var results = WriteValues(list, item, new JArray(values.Where(v => (string)v["FieldName"] != "FileLeafRef")));
            if (results.Any(r => (bool)r["HasException"])) { _store.Items.Remove(item); _store.Save(); }
            results.Add(FormValue("Id", item.Id.ToString(), item.Id, 0, null));
            return FormValuesResult("AddValidateUpdateItemUsingPath", results);
        }

        private static XElement FormValuesResult(string name, List<JObject> results)
        {
            var element = new XElement(Entity.D + name, new XAttribute(XNamespace.Xmlns + "d", Entity.D), new XAttribute(XNamespace.Xmlns + "m", Entity.M),
                new XAttribute(Entity.M + "type", "Collection(SP.ListItemFormUpdateValue)"));
            foreach (var r in results)
                element.Add(new Entity("SP.ListItemFormUpdateValue", null).Set("ErrorCode", (int)r["ErrorCode"]).Set("ErrorMessage", (string)r["ErrorMessage"])
                    .Set("FieldName", (string)r["FieldName"]).Set("FieldValue", (string)r["FieldValue"]).Set("HasException", (bool)r["HasException"])
                    .Set("ItemId", (int)r["ItemId"]).PropertiesElement(Entity.D + "element", "SP.ListItemFormUpdateValue"));
            return element;
        }

        private static JObject FormValue(string field, string value, int itemId, int code, string message) =>
            new JObject { ["ErrorCode"] = code, ["ErrorMessage"] = message, ["FieldName"] = field, ["FieldValue"] = value, ["HasException"] = code != 0, ["ItemId"] = itemId };

        /// <summary>Checks every value against its field; saves them all only when none fails.</summary>
        private List<JObject> WriteValues(SpList list, SpItem item, JArray formValues)
        {
            var results = new List<JObject>();
            var parsed = new Dictionary<SpField, JToken>();
            string rename = null;
            foreach (var formValue in formValues)
            {
                var name = (string)formValue["FieldName"];
                var text = (string)formValue["FieldValue"] ?? "";
                var field = list.Field(name);
                try
                {
                    if (field == null) throw new FormatException("Column '" + name + "' does not exist. It may have been deleted by another user.");
                    if (field.InternalName == "FileLeafRef")
                    {
                        CheckName(text);
                        var target = item.ParentUrl + "/" + text;
                        if (_store.ItemAt(target) is SpItem other && other != item)
                        {
                            results.Add(FormValue(name, text, item.Id, -2130575257, "A file or folder with the name " + target + " already exists."));
                            continue;
                        }
                        rename = target;
                    }
                    else if (field.ReadOnly) throw new FormatException("The field '" + field.Title + "' is read-only.");
                    else parsed[field] = Parse(list, field, text);
                    results.Add(FormValue(name, text, item.Id, 0, null));
                }
                catch (Exception e) when (e is FormatException || e is SpError || e is OverflowException)
                {
                    results.Add(FormValue(name, text, item.Id, -2146232832, e.Message));
                }
            }
            if (results.Any(r => (bool)r["HasException"])) return results;
            foreach (var p in parsed) item.Values[p.Key.InternalName] = p.Value;
            item.Modified = DateTime.UtcNow;
            item.EditorId = CurrentUserId();
            if (rename != null && !rename.Equals(item.FileRef, StringComparison.OrdinalIgnoreCase)) Move(item, rename, false);
            _store.Save();
            return results;
        }

        /// <summary>A form value (text in the web's locale, en-US) as the field's type keeps it.</summary>
        private JToken Parse(SpList list, SpField field, string text)
        {
            if (text.Length == 0)
            {
                if (field.Required) throw new FormatException("You must specify a value for this required field.");
                return JValue.CreateNull();
            }
            switch (field.Type)
            {
                case "Number":
                case "Currency":
                    return double.Parse(text, NumberStyles.Number, Locale);
                case "Integer":
                    return int.Parse(text, Locale);
                case "Boolean":
                    switch (text.ToLowerInvariant())
                    {
                        case "1": case "true": case "yes": return true;
                        case "0": case "false": case "no": return false;
                    }
                    throw new FormatException("Invalid Yes/No value.");
                case "DateTime":
                    return DateTime.SpecifyKind(DateTime.Parse(text, Locale), DateTimeKind.Utc);
                case "Choice":
                    return field.Choices.Contains(text) ? text : throw new FormatException("Value '" + text + "' is not one of the field's choices.");
                case "MultiChoice":
                    var values = text.Split(new[] { ";#" }, StringSplitOptions.RemoveEmptyEntries);
                    return values.All(field.Choices.Contains) ? new JArray(values) : throw new FormatException("Value '" + text + "' is not one of the field's choices.");
                case "User":
                    var key = text.TrimStart().StartsWith("[") ? (string)JArray.Parse(text).FirstOrDefault()?["Key"] : text;
                    return (_store.EnsureUser(key) ?? throw new FormatException("The user does not exist or is not unique.")).Id;
                case "Lookup":
                    var target = LookupTarget(list, field) ?? throw new FormatException("The lookup list does not exist.");
                    var id = int.Parse(text.Split(new[] { ";#" }, StringSplitOptions.None)[0], Locale);
                    return _store.ItemsOf(target).Any(i => i.Id == id) ? id : throw new FormatException("The lookup value " + id + " does not exist.");
                case "URL":
                    var parts = text.Split(new[] { ", " }, 2, StringSplitOptions.None);
                    if (!Uri.IsWellFormedUriString(parts[0], UriKind.Absolute)) throw new FormatException("Invalid URL: " + parts[0]);
                    return new JObject { ["Url"] = parts[0], ["Description"] = parts.Length > 1 ? parts[1] : parts[0] };
                default:
                    if (field.Type == "Text" && text.Length > 255) throw new FormatException("The value of the field '" + field.Title + "' is too long.");
                    return text;
            }
        }

        /// <summary>A field's value as SharePoint shows it (en-US).</summary>
        private string DisplayValue(SpItem item, SpField field)
        {
            switch (field.InternalName)
            {
                case "ID": return item.Id.ToString(Locale);
                case "Created": return item.Created.ToString("M/d/yyyy h:mm tt", Locale);
                case "Modified": return item.Modified.ToString("M/d/yyyy h:mm tt", Locale);
                case "Author": return _store.Users.FirstOrDefault(u => u.Id == item.AuthorId)?.Title ?? "";
                case "Editor": return _store.Users.FirstOrDefault(u => u.Id == item.EditorId)?.Title ?? "";
                case "GUID": return "{" + item.UniqueId + "}";
                case "UniqueId": return "{" + item.UniqueId + "}";
                case "FileRef": return item.FileRef;
                case "FileDirRef": return item.ParentUrl;
                case "FileLeafRef": return item.Name;
                case "FSObjType": return item.FSObjType.ToString(Locale);
                case "File_x0020_Size": return item.FSObjType == 0 && System.IO.File.Exists(_store.DiskPath(item.FileRef)) ? new System.IO.FileInfo(_store.DiskPath(item.FileRef)).Length.ToString(Locale) : "";
                case "ContentType":
                    return (string)ListById(item.ListId).ContentTypes.FirstOrDefault(c => (string)c["id"] == (string)item.Values["ContentTypeId"])?["name"] ?? "";
            }
            var value = item.Values[field.InternalName];
            if (value == null || value.Type == JTokenType.Null) return "";
            switch (field.Type)
            {
                case "User": return _store.Users.FirstOrDefault(u => u.Id == (int)value)?.Title ?? "";
                case "Lookup":
                    var target = LookupTarget(ListById(item.ListId), field);
                    return target == null ? "" : (string)_store.ItemsOf(target).FirstOrDefault(i => i.Id == (int)value)?.Values["Title"] ?? "";
                case "MultiChoice": return string.Join("; ", value.ToObject<string[]>());
                case "DateTime": return ((DateTime)value).ToString("M/d/yyyy h:mm tt", Locale);
                case "Boolean": return (bool)value ? "Yes" : "No";
                case "Number": case "Currency": return ((double)value).ToString(Locale);
                case "URL": return (string)value["Url"];
                default: return (string)value;
            }
        }

        // ---- reading items ----

        private IEnumerable<SpItem> Scoped(SpList list, string folder, string scope)
        {
            folder = string.IsNullOrEmpty(folder) ? list.Url : ServerRelative(folder);
            var items = _store.ItemsOf(list).Where(i => SpStore.IsUnder(i.FileRef, folder) && !i.FileRef.Equals(folder, StringComparison.OrdinalIgnoreCase));
            switch (scope)
            {
                case "RecursiveAll": return items;
                case "Recursive": return items.Where(i => i.FSObjType == 0);
                case "FilesOnly": return items.Where(i => i.FSObjType == 0 && i.ParentUrl.Equals(folder, StringComparison.OrdinalIgnoreCase));
                default: return items.Where(i => i.ParentUrl.Equals(folder, StringComparison.OrdinalIgnoreCase));
            }
        }

        private List<Entity> GetItems(Call call, SpList list)
        {
            var query = call.BodyJson["query"] ?? new JObject();
            var view = XElement.Parse(string.IsNullOrEmpty((string)query["ViewXml"]) ? "<View/>" : (string)query["ViewXml"]);
            // Items come back ordered by ID only, so an OrderBy in the view's Query is ignored in
            // this stub, while SharePoint's GetItems sorts by it.
            var items = Scoped(list, (string)query["FolderServerRelativeUrl"], (string)view.Attribute("Scope")).OrderBy(i => i.Id).AsEnumerable();
            var where = view.Descendants("Where").FirstOrDefault()?.Elements().FirstOrDefault();
            if (where != null) items = items.Where(i => Caml(list, i, where));
            var paging = (string)query["ListItemCollectionPosition"]?["PagingInfo"] ?? "";
            var after = Regex.Match(paging, @"p_ID=(\d+)");
            if (after.Success) items = items.Where(i => i.Id > int.Parse(after.Groups[1].Value));
            if (int.TryParse(view.Descendants("RowLimit").FirstOrDefault()?.Value, out var limit)) items = items.Take(limit);
            if (int.TryParse(call.Q("$top"), out var top)) items = items.Take(top);
            return items.Select(i => ItemEntity(i, call.Expand)).ToList();
        }

        /// <summary>A CAML condition (Eq, Neq, Gt, Lt, Geq, Leq, Contains, BeginsWith, IsNull, IsNotNull, In, And, Or).</summary>
        private bool Caml(SpList list, SpItem item, XElement condition)
        {
            var parts = condition.Elements().ToList();
            switch (condition.Name.LocalName)
            {
                case "And": return parts.All(p => Caml(list, item, p));
                case "Or": return parts.Any(p => Caml(list, item, p));
            }
            var fieldName = (string)condition.Element("FieldRef")?.Attribute("Name");
            var field = list.Field(fieldName);
            var actual = field == null ? "" : (fieldName == "FileLeafRef" || fieldName == "FileRef" || fieldName == "FileDirRef" || fieldName == "FSObjType" || fieldName == "ID"
                ? DisplayValue(item, field) : LookupId(condition) ? item.Values[field.InternalName]?.ToString() ?? "" : DisplayValue(item, field));
            var expected = condition.Element("Value")?.Value ?? "";
            var compare = Compare(field, actual, expected);
            switch (condition.Name.LocalName)
            {
                case "Eq": return compare == 0;
                case "Neq": return compare != 0;
                case "Gt": return compare > 0;
                case "Lt": return compare < 0;
                case "Geq": return compare >= 0;
                case "Leq": return compare <= 0;
                case "Contains": return actual.IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0;
                case "BeginsWith": return actual.StartsWith(expected, StringComparison.OrdinalIgnoreCase);
                case "IsNull": return actual.Length == 0;
                case "IsNotNull": return actual.Length > 0;
                case "In": return condition.Element("Values")?.Elements("Value").Any(v => Compare(field, actual, v.Value) == 0) == true;
            }
            // Only the CAML operators listed above are handled; others such as DateRangesOverlap
            // or Includes give a bad request here, while SharePoint evaluates them.
            throw BadRequest("Unsupported CAML element " + condition.Name.LocalName);
        }

        private static bool LookupId(XElement condition) => (string)condition.Element("FieldRef")?.Attribute("LookupId") == "TRUE";

        private static int Compare(SpField field, string actual, string expected)
        {
            if (double.TryParse(actual, NumberStyles.Any, Locale, out var a) && double.TryParse(expected, NumberStyles.Any, CultureInfo.InvariantCulture, out var b))
                return a.CompareTo(b);
            if (field?.Type == "DateTime" || field?.InternalName == "Created" || field?.InternalName == "Modified")
                if (DateTime.TryParse(actual, Locale, DateTimeStyles.None, out var x) && DateTime.TryParse(expected, CultureInfo.InvariantCulture, DateTimeStyles.None, out var y))
                    return x.CompareTo(y);
            if (field?.Type == "Boolean")
                actual = actual == "Yes" ? "1" : actual == "No" ? "0" : actual;
            return string.Compare(actual, expected, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>RenderListDataAsStream: a page of rows of the folder the RootFolder parameter names, in the view's order.</summary>
        private JObject RenderListData(Call call, SpList list)
        {
            var parameters = call.BodyJson["parameters"] ?? new JObject();
            var viewXml = (string)parameters["ViewXml"];
            var view = XElement.Parse(string.IsNullOrEmpty(viewXml) ? (string)Views(list)[0].Get("ListViewXml") : viewXml);
            var folder = call.Q("RootFolder");
            if (folder.Length == 0) folder = (string)parameters["FolderServerRelativeUrl"];
            var items = Scoped(list, folder, (string)view.Attribute("Scope")).AsEnumerable();
            var where = view.Descendants("Where").FirstOrDefault()?.Elements().FirstOrDefault();
            if (where != null) items = items.Where(i => Caml(list, i, where));
            for (var n = 1; call.Query.ContainsKey("FilterField" + n); n++)
            {
                var field = list.Field(call.Q("FilterField" + n));
                var value = call.Q("FilterValue" + n);
                items = items.Where(i => field != null && DisplayValue(i, field) == value);
            }
            var sortField = list.Field(call.Q("SortField")) ?? list.Field((string)view.Descendants("OrderBy").Elements("FieldRef").FirstOrDefault()?.Attribute("Name") ?? "ID") ?? list.Field("ID");
            var descending = call.Q("SortDir") == "Desc" || (string)view.Descendants("OrderBy").Elements("FieldRef").FirstOrDefault()?.Attribute("Ascending") == "FALSE";
            var sorted = items.OrderByDescending(i => i.FSObjType).ThenBy(i => SortKey(i, sortField)).ToList();
            if (descending) sorted = items.OrderByDescending(i => i.FSObjType).ThenByDescending(i => SortKey(i, sortField)).ToList();
            var limit = int.TryParse(view.Descendants("RowLimit").FirstOrDefault()?.Value, out var l) ? l : 30;
            var firstRow = int.TryParse(call.Q("PageFirstRow"), out var f) ? f : 1;
            var page = sorted.Skip(firstRow - 1).Take(limit).ToList();
            var rows = new JArray(page.Select(i => Row(list, i)));
            // FolderPermissions is a fixed mask in this stub, while SharePoint reports the
            // caller's effective permissions on the folder.
            var result = new JObject { ["Row"] = rows, ["FirstRow"] = firstRow, ["LastRow"] = firstRow + page.Count - 1, ["RowLimit"] = limit,
                ["FolderPermissions"] = "0x7fffffffffffffff" };
            if (firstRow - 1 + page.Count < sorted.Count)
                result["NextHref"] = "?Paged=TRUE&p_ID=" + page.Last().Id + "&PageFirstRow=" + (firstRow + page.Count) + "&View=" + call.Q("View");
            if (firstRow > 1) result["PrevHref"] = "?Paged=TRUE&PagedPrev=TRUE&p_ID=" + page.FirstOrDefault()?.Id + "&PageFirstRow=" + Math.Max(1, firstRow - limit);
            return result;
        }

        private IComparable SortKey(SpItem item, SpField field)
        {
            var value = field.InternalName == "ID" ? item.Id : field.InternalName == "Created" ? item.Created : field.InternalName == "Modified" ? item.Modified
                : (object)DisplayValue(item, field);
            return (IComparable)value;
        }

        private JObject Row(SpList list, SpItem item)
        {
            var row = new JObject();
            foreach (var field in list.Fields)
            {
                var value = item.Values[field.InternalName];
                switch (field.Type)
                {
                    case "User":
                        var id = field.InternalName == "Author" ? item.AuthorId : field.InternalName == "Editor" ? item.EditorId : value?.Type == JTokenType.Integer ? (int)value : 0;
                        var user = _store.Users.FirstOrDefault(u => u.Id == id);
                        row[field.InternalName] = user == null ? new JArray() : new JArray(new JObject { ["id"] = user.Id.ToString(), ["title"] = user.Title, ["email"] = user.Email, ["sip"] = user.Email });
                        break;
                    case "Lookup" when field.LookupList != null:
                        row[field.InternalName] = value?.Type == JTokenType.Integer ? new JArray(new JObject { ["lookupId"] = (int)value, ["lookupValue"] = DisplayValue(item, field) }) : new JArray();
                        break;
                    case "MultiChoice":
                        row[field.InternalName] = value as JArray ?? new JArray();
                        break;
                    case "URL":
                        row[field.InternalName] = value?["Url"]?.ToString() ?? "";
                        row[field.InternalName + ".desc"] = value?["Description"]?.ToString() ?? "";
                        break;
                    default:
                        row[field.InternalName] = DisplayValue(item, field);
                        break;
                }
                if (field.Type == "DateTime" && item.Values[field.InternalName] is JToken dt && dt.Type == JTokenType.Date)
                    row[field.InternalName + "."] = ((DateTime)dt).ToString("yyyy-MM-ddTHH:mm:ssZ");
            }
            row["Created."] = item.Created.ToString("yyyy-MM-ddTHH:mm:ssZ");
            row["Modified."] = item.Modified.ToString("yyyy-MM-ddTHH:mm:ssZ");
            row["Created_x0020_Date"] = item.Created.ToString("yyyy-MM-ddTHH:mm:ssZ");
            row["LinkFilename"] = item.Name;
            row["File_x0020_Type"] = item.FSObjType == 0 && item.Name.Contains(".") ? item.Name.Substring(item.Name.LastIndexOf('.') + 1) : "";
            row["FSObjType"] = item.FSObjType.ToString(Locale);
            row["UniqueId"] = "{" + item.UniqueId + "}";
            row["ContentTypeId"] = (string)item.Values["ContentTypeId"];
            return row;
        }
    }
}
