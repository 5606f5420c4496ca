// Stand-in for SharePoint Online's REST API: the objects written as SharePoint's OData types (SP.Web, SP.List,
// SP.Field, SP.Folder, SP.File, list items, SP.User, SP.RegionalSettings), with what the request expands.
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
        private object Render(Call call, object current)
        {
            var expand = call.Expand;
            switch (current)
            {
                case SpWeb web: return WebEntity(web);
                case SpList list: return ListEntity(list, expand);
                case SpItem item: return ItemEntity(item, expand);
                case FolderRef folder: return FolderEntity(folder.Url, expand);
                case FileRef file: return FileEntity(file.Item, expand);
                case SpUser user: return UserEntity(user);
                case Collection c:
                    switch (c.Kind)
                    {
                        case "site": return SiteEntity((SpWeb)c.Owner);
                        case "lists": return Page(call, ((SpWeb)c.Owner).Lists.Select(l => ListEntity(l, expand)));
                        case "webs": return Page(call, _store.Webs.Where(w => w.Parent == c.Owner).Select(WebEntity));
                        case "properties": return call.Json ? ((SpWeb)c.Owner).Properties : new Entity("SP.PropertyValues", null).SetAll(((SpWeb)c.Owner).Properties);
                        case "regional": return RegionalSettings(expand);
                        // Users skip Page here, so $filter, $skip and $top are ignored, while
                        // SharePoint applies these query options to its user collections.
                        case "users": return _store.Users.Select(UserEntity).ToList();
                        // $filter is not applied to a list's fields in this stub, unlike
                        // SharePoint, where queries such as Hidden eq false on Fields are common.
                        case "fields": return ((SpList)c.Owner).Fields.Select(f => FieldEntity((SpList)c.Owner, f)).ToList();
                        case "webfields": // the site columns: every field the web's lists use, once
                            // SharePoint's web Fields are the site columns defined on the web,
                            // including built-in ones that no list uses, while this stub builds
                            // them from its lists' fields only.
                            return ((SpWeb)c.Owner).Lists.SelectMany(l => l.Fields.Select(f => FieldEntity(l, f)))
                                .GroupBy(f => (string)f.Get("InternalName")).Select(g => g.First()).ToList();
                        case "contenttypes": return ContentTypes((SpList)c.Owner);
                        case "views": return Views((SpList)c.Owner);
                        case "items": return Page(call, _store.ItemsOf((SpList)c.Owner).Select(i => ItemEntity(i, expand)));
                        case "folders":
                            var parent = ((FolderRef)c.Owner).Url;
                            return _store.Items.Where(i => i.FSObjType == 1 && i.ParentUrl.Equals(parent, StringComparison.OrdinalIgnoreCase))
                                .Select(i => FolderEntity(i.FileRef, expand)).ToList();
                        case "files":
                            var folder = ((FolderRef)c.Owner).Url;
                            return _store.Items.Where(i => i.FSObjType == 0 && i.ParentUrl.Equals(folder, StringComparison.OrdinalIgnoreCase) && _store.ListOf(folder)?.BaseType == 1)
                                .Select(i => FileEntity(i, expand)).ToList();
                        case "text":
                            var item = (SpItem)c.Owner;
                            var text = new Entity("SP.FieldStringValues", null);
                            foreach (var field in ListById(item.ListId).Fields) text.Set(field.InternalName, DisplayValue(item, field));
                            return text;
                    }
                    break;
            }
            return current;
        }

        /// <summary>A collection's $filter, $skip and $top.</summary>
        private static List<Entity> Page(Call call, IEnumerable<Entity> entities)
        {
            entities = entities.Where(e => ODataFilter.Matches(e, call.Q("$filter")));
            if (int.TryParse(call.Q("$skip"), out var skip)) entities = entities.Skip(skip);
            if (int.TryParse(call.Q("$top"), out var top)) entities = entities.Take(top);
            return entities.ToList();
        }

        /// <summary>
        /// Created, Description and Language are fixed values here, while SharePoint returns the
        /// web's own creation time, description and language.
        /// </summary>
        private Entity WebEntity(SpWeb web) =>
            new Entity("SP.Web", Absolute(web.Url) + "/_api/web")
                .Set("Id", web.Id).Set("Title", web.Title).Set("Description", "")
                .Set("Url", Absolute(web.Url)).Set("ServerRelativeUrl", web.Url)
                .Set("ServerRelativePath", Path(web.Url))
                .Set("Created", new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc))
                .Set("LastItemModifiedDate", DateTime.UtcNow)
                .Set("WebTemplate", web.IsSite && web.Url.StartsWith("/personal/") ? "SPSPERS" : "STS")
                .Set("Configuration", 0).Set("Language", 1033);

        private Entity SiteEntity(SpWeb site) =>
            new Entity("SP.Site", Absolute(site.Url) + "/_api/site")
                .Set("Id", SpStore.StableGuid("site:" + site.Url)).Set("Url", Absolute(site.Url))
                .Set("ServerRelativeUrl", site.Url).Set("ReadOnly", false);

        private static Entity Path(string url) => new Entity("SP.ResourcePath", null).Set("DecodedUrl", url);

        private Entity ListEntity(SpList list, ISet<string> expand)
        {
            var items = _store.ItemsOf(list).ToList();
            // Hidden, EnableVersioning, Description and Created are fixed values here rather than
            // the list's actual settings, as SharePoint would return them.
            var entity = new Entity("SP.List", Absolute(list.Web.Url) + "/_api/Web/Lists(guid'" + list.Id + "')")
                .Set("Id", list.Id).Set("Title", list.Title).Set("BaseType", list.BaseType).Set("BaseTemplate", list.BaseTemplate)
                .Set("Hidden", false).Set("ItemCount", items.Count).Set("ParentWebUrl", list.Web.Url)
                .Set("EntityTypeName", EntityName(list)).Set("ListItemEntityTypeFullName", "SP.Data." + EntityName(list) + "Item")
                .Set("ContentTypesEnabled", list.ContentTypes.Count > 2).Set("EnableVersioning", true).Set("EnableMinorVersions", false)
                .Set("ForceCheckout", false).Set("Description", "").Set("DefaultViewUrl", list.Url + "/Forms/AllItems.aspx")
                .Set("Created", new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc))
                .Set("LastItemModifiedDate", items.Select(i => i.Modified).DefaultIfEmpty(DateTime.UtcNow).Max())
                .Set("ParentWebPath", Path(list.Web.Url));
            entity.Navigation["RootFolder"] = FolderEntity(list.Url, new HashSet<string>());
            if (expand.Contains("Fields")) entity.Navigation["Fields"] = list.Fields.Select(f => FieldEntity(list, f)).ToList();
            if (expand.Contains("ContentTypes")) entity.Navigation["ContentTypes"] = ContentTypes(list);
            if (expand.Contains("Views")) entity.Navigation["Views"] = Views(list);
            return entity;
        }

        private static string EntityName(SpList list) =>
            XmlConvert(list.Url.Substring(list.Url.LastIndexOf('/') + 1)) + (list.BaseType == 1 ? "" : "List");

        private static string XmlConvert(string name) => name.Replace(" ", "_x0020_");

        private static readonly Dictionary<string, int> FieldTypeKinds = new Dictionary<string, int>
        {
            ["Integer"] = 1, ["Text"] = 2, ["Note"] = 3, ["DateTime"] = 4, ["Counter"] = 5, ["Choice"] = 6, ["Lookup"] = 7,
            ["Boolean"] = 8, ["Number"] = 9, ["Currency"] = 10, ["URL"] = 11, ["Computed"] = 12, ["Guid"] = 14,
            ["MultiChoice"] = 15, ["File"] = 18, ["User"] = 20, ["ContentTypeId"] = 25,
        };

        private static XElement FieldSchema(SpList list, SpField field) =>
            new XElement("Field", new XAttribute("ID", "{" + field.Id + "}"), new XAttribute("Type", field.Type),
                new XAttribute("Name", field.InternalName), new XAttribute("StaticName", field.InternalName),
                new XAttribute("DisplayName", field.Title), new XAttribute("Required", field.Required ? "TRUE" : "FALSE"),
                field.ReadOnly ? new XAttribute("ReadOnly", "TRUE") : null, field.Hidden ? new XAttribute("Hidden", "TRUE") : null,
                field.Choices.Count == 0 ? null : new XElement("CHOICES", field.Choices.Select(c => new XElement("CHOICE", c))),
                field.Type == "Lookup" && field.LookupList != null ? new XAttribute("List", "{" + LookupTarget(list, field)?.Id + "}") : null,
                field.Type == "Lookup" && field.LookupList != null ? new XAttribute("ShowField", "Title") : null);

        private Entity FieldEntity(SpList list, SpField field)
        {
            var schema = FieldSchema(list, field);
            // Filterable and Sortable are always true and DefaultValue is always null here; in
            // SharePoint they depend on the field, and multi-line text, for example, cannot be
            // sorted.
            var entity = new Entity(field.Type == "Choice" ? "SP.FieldChoice" : "SP.Field", Absolute(list.Web.Url) + "/_api/Web/Lists(guid'" + list.Id + "')/Fields(guid'" + field.Id + "')")
                .Set("Id", field.Id).Set("InternalName", field.InternalName).Set("StaticName", field.InternalName)
                .Set("EntityPropertyName", field.InternalName).Set("Title", field.Title).Set("TypeAsString", field.Type)
                .Set("FieldTypeKind", FieldTypeKinds.TryGetValue(field.Type, out var kind) ? kind : 2)
                .Set("Hidden", field.Hidden).Set("ReadOnlyField", field.ReadOnly).Set("Required", field.Required)
                .Set("Sealed", field.BuiltIn).Set("FromBaseType", field.BuiltIn).Set("CanBeDeleted", !field.BuiltIn)
                .Set("Filterable", true).Set("Sortable", true).Set("Indexed", field.InternalName == "ID")
                .Set("Group", field.BuiltIn ? "_Hidden" : "Custom Columns").Set("DefaultValue", null).Set("Description", "")
                .Set("SchemaXml", schema.ToString(SaveOptions.DisableFormatting));
            if (field.Choices.Count > 0) entity.Set("Choices", field.Choices).Set("FillInChoice", false);
            if (field.Type == "MultiChoice" || field.Type == "User" || field.Type == "Lookup") entity.Set("AllowMultipleValues", false);
            if (field.Type == "Lookup" && field.LookupList != null)
                entity.Set("LookupList", "{" + LookupTarget(list, field)?.Id + "}").Set("LookupField", "Title");
            return entity;
        }

        private static SpList LookupTarget(SpList list, SpField field) =>
            list.Web.Lists.FirstOrDefault(l => l.Title.Equals(field.LookupList, StringComparison.OrdinalIgnoreCase));

        private List<Entity> ContentTypes(SpList list) =>
            list.ContentTypes.Select(ct => new Entity("SP.ContentType", Absolute(list.Web.Url) + "/_api/Web/Lists(guid'" + list.Id + "')/ContentTypes('" + ct["id"] + "')")
                .Set("Id", new Entity("SP.ContentTypeId", null).Set("StringValue", (string)ct["id"]))
                .Set("StringId", (string)ct["id"]).Set("Name", (string)ct["name"]).Set("Hidden", false).Set("Description", "")
                .Set("Group", "List Content Types").Set("ReadOnly", false).Set("Sealed", false)
                .Set("SchemaXml", new XElement("ContentType", new XAttribute("ID", (string)ct["id"]), new XAttribute("Name", (string)ct["name"]),
                    new XElement("Fields", list.Fields.Where(f => !f.BuiltIn || f.InternalName == "Title" || f.InternalName == "FileLeafRef").Select(f => FieldSchema(list, f)))).ToString(SaveOptions.DisableFormatting)))
                .ToList();

        private List<Entity> Views(SpList list)
        {
            var fields = list.Fields.Where(f => !f.Hidden && f.InternalName != "ID" && f.InternalName != "ContentType" && f.InternalName != "Title" || f.InternalName == "Title" && list.BaseType == 0);
            var viewXml = new XElement("View", new XAttribute("Name", "{" + SpStore.StableGuid("view:" + list.Id) + "}"), new XAttribute("DefaultView", "TRUE"),
                new XAttribute("Type", "HTML"), new XAttribute("DisplayName", "All Documents"), new XAttribute("Url", list.Url + "/Forms/AllItems.aspx"),
                new XElement("Query", new XElement("OrderBy", new XElement("FieldRef", new XAttribute("Name", "FileLeafRef")))),
                new XElement("ViewFields", fields.Select(f => new XElement("FieldRef", new XAttribute("Name", f.InternalName == "FileLeafRef" ? "LinkFilename" : f.InternalName)))),
                new XElement("RowLimit", new XAttribute("Paged", "TRUE"), 30));
            return new List<Entity>
            {
                new Entity("SP.View", Absolute(list.Web.Url) + "/_api/Web/Lists(guid'" + list.Id + "')/Views")
                    .Set("Id", SpStore.StableGuid("view:" + list.Id)).Set("Title", list.BaseType == 1 ? "All Documents" : "All Items")
                    .Set("DefaultView", true).Set("Hidden", false).Set("Paged", true).Set("RowLimit", 30)
                    .Set("ServerRelativeUrl", list.Url + "/Forms/AllItems.aspx").Set("ViewQuery", "<OrderBy><FieldRef Name=\"FileLeafRef\" /></OrderBy>")
                    .Set("ListViewXml", viewXml.ToString(SaveOptions.DisableFormatting)).Set("Scope", 0)
            };
        }

        private Entity FolderEntity(string url, ISet<string> expand)
        {
            var item = _store.ItemAt(url);
            var entity = new Entity("SP.Folder", Absolute(_store.WebOf(url).Url) + "/_api/Web/GetFolderByServerRelativePath(decodedurl='" + url + "')")
                .Set("Exists", true).Set("IsWOPIEnabled", false)
                .Set("ItemCount", _store.Items.Count(i => i.ParentUrl.Equals(url, StringComparison.OrdinalIgnoreCase)))
                .Set("Name", url == "/" ? "" : url.Substring(url.LastIndexOf('/') + 1)).Set("ProgID", null)
                .Set("ServerRelativeUrl", url).Set("ServerRelativePath", Path(url))
                .Set("TimeCreated", item?.Created ?? new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc))
                .Set("TimeLastModified", item?.Modified ?? DateTime.UtcNow)
                .Set("UniqueId", item?.UniqueId ?? SpStore.StableGuid("folder:" + url)).Set("WelcomePage", "");
            if (expand.Contains("ListItemAllFields")) entity.Navigation["ListItemAllFields"] = item == null ? new Entity("SP.ListItem", null) : ItemEntity(item, new HashSet<string>());
            if (expand.Contains("Folders")) entity.Navigation["Folders"] = Render(null, new Collection { Kind = "folders", Owner = new FolderRef { Url = url } });
            if (expand.Contains("Files")) entity.Navigation["Files"] = Render(null, new Collection { Kind = "files", Owner = new FolderRef { Url = url } });
            return entity;
        }

        private Entity FileEntity(SpItem item, ISet<string> expand)
        {
            var length = new FileInfo(_store.DiskPath(item.FileRef)).Length;
            // CheckOutType, CheckInComment and MinorVersion are fixed values here whatever the
            // file's state, while SharePoint reports the file's actual checkout and minor version.
            var entity = new Entity("SP.File", Absolute(_store.WebOf(item.FileRef).Url) + "/_api/Web/GetFileByServerRelativePath(decodedurl='" + item.FileRef + "')")
                .Set("CheckInComment", "").Set("CheckOutType", 2).Set("ContentTag", "{" + item.UniqueId + "}," + item.Version + ",1")
                .Set("CustomizedPageStatus", 0).Set("ETag", "\"{" + item.UniqueId.ToString().ToUpperInvariant() + "}," + item.Version + "\"")
                .Set("Exists", true).Set("Length", length.ToString(CultureInfo.InvariantCulture)).Set("Level", 1).Set("LinkingUri", null)
                .Set("LinkingUrl", "").Set("MajorVersion", item.Version).Set("MinorVersion", 0).Set("Name", item.Name)
                .Set("ServerRelativeUrl", item.FileRef).Set("ServerRelativePath", Path(item.FileRef))
                .Set("TimeCreated", item.Created).Set("TimeLastModified", item.Modified).Set("Title", (string)item.Values["Title"])
                .Set("UIVersion", item.Version * 512).Set("UIVersionLabel", item.Version + ".0").Set("UniqueId", item.UniqueId);
            if (expand.Contains("ListItemAllFields")) entity.Navigation["ListItemAllFields"] = ItemEntity(item, new HashSet<string>());
            return entity;
        }

        private Entity ItemEntity(SpItem item, ISet<string> expand)
        {
            var list = ListById(item.ListId);
            var entity = new Entity("SP.Data." + EntityName(list) + "Item", Absolute(list.Web.Url) + "/_api/Web/Lists(guid'" + list.Id + "')/Items(" + item.Id + ")")
                .Set("FileSystemObjectType", item.FSObjType).Set("Id", item.Id).Set("ServerRedirectedEmbedUri", null)
                .Set("ContentTypeId", (string)item.Values["ContentTypeId"]);
            foreach (var field in list.Fields)
            {
                switch (field.InternalName)
                {
                    case "ID": entity.Set("ID", item.Id); break;
                    case "Created": entity.Set("Created", item.Created); break;
                    case "Modified": entity.Set("Modified", item.Modified); break;
                    case "Author": entity.Set("AuthorId", item.AuthorId); break;
                    case "Editor": entity.Set("EditorId", item.EditorId); break;
                    case "GUID": entity.Set("GUID", item.UniqueId); break;
                    case "FileRef": entity.Set("FileRef", item.FileRef); break;
                    case "FileDirRef": entity.Set("FileDirRef", item.ParentUrl); break;
                    case "FileLeafRef": entity.Set("FileLeafRef", item.Name); break;
                    case "FSObjType": case "UniqueId": case "File_x0020_Size": case "ContentType": case "ContentTypeId": break;
                    default:
                        var value = item.Values[field.InternalName];
                        if (field.Type == "User" || field.Type == "Lookup") entity.Set(field.InternalName + "Id", value?.Type == JTokenType.Integer ? (int)value : null);
                        else if (field.Type == "MultiChoice") entity.Set(field.InternalName, value?.ToObject<List<string>>() ?? new List<string>());
                        else if (field.Type == "DateTime") entity.Set(field.InternalName, value == null || value.Type == JTokenType.Null ? null : (DateTime)value);
                        else if (field.Type == "URL") entity.Set(field.InternalName, value == null || value.Type == JTokenType.Null ? null
                            : new Entity("SP.FieldUrlValue", null).Set("Description", (string)value["Description"]).Set("Url", (string)value["Url"]));
                        else entity.Set(field.InternalName, (value as JValue)?.Value);
                        break;
                }
            }
            if (expand.Contains("File")) entity.Navigation["File"] = item.FSObjType == 0 && list.BaseType == 1 ? FileEntity(item, new HashSet<string>()) : null;
            if (expand.Contains("Folder")) entity.Navigation["Folder"] = item.FSObjType == 1 ? FolderEntity(item.FileRef, new HashSet<string>()) : null;
            return entity;
        }

        /// <summary>
        /// IsSiteAdmin is always false and UserPrincipalName copies the email in this stub, while
        /// SharePoint reports the user's admin flag and actual principal name.
        /// </summary>
        private static Entity UserEntity(SpUser user) =>
            new Entity("SP.User", "Web/GetUserById(" + user.Id + ")")
                .Set("Id", user.Id).Set("IsHiddenInUI", false).Set("LoginName", user.LoginName).Set("Title", user.Title)
                .Set("PrincipalType", 1).Set("Email", user.Email).Set("IsSiteAdmin", false)
                .Set("UserPrincipalName", user.Email);

        private static Entity RegionalSettings(ISet<string> expand)
        {
            // The regional settings and the time zone are one fixed configuration here, while
            // SharePoint returns the web's configured settings.
            var settings = new Entity("SP.RegionalSettings", "Web/RegionalSettings")
                .Set("AdjustHijriDays", 0).Set("AlternateCalendarType", 0).Set("AM", "AM").Set("CalendarType", 1).Set("Collation", 25)
                .Set("CollationLCID", 2070).Set("DateFormat", 0).Set("DateSeparator", "/").Set("DecimalSeparator", ".")
                .Set("DigitGrouping", "3;0").Set("FirstDayOfWeek", 0).Set("FirstWeekOfYear", 0).Set("IsEastAsia", false)
                .Set("IsRightToLeft", false).Set("IsUIRightToLeft", false).Set("ListSeparator", ",").Set("LocaleId", 1033)
                .Set("NegativeSign", "-").Set("NegNumberMode", 1).Set("PM", "PM").Set("PositiveSign", "").Set("ShowWeeks", false)
                .Set("ThousandSeparator", ",").Set("Time24", false).Set("TimeMarkerPosition", 0).Set("TimeSeparator", ":")
                .Set("WorkDayEndHour", 1020).Set("WorkDays", 62).Set("WorkDayStartHour", 480);
            if (expand.Contains("TimeZone"))
                settings.Navigation["TimeZone"] = new Entity("SP.TimeZone", "Web/RegionalSettings/TimeZone")
                    .Set("Description", "(UTC) Coordinated Universal Time").Set("Id", 93)
                    .Set("Information", new Entity("SP.TimeZoneInformation", null).Set("Bias", 0).Set("DaylightBias", 0).Set("StandardBias", 0));
            return settings;
        }
    }

    internal static class EntityExtensions
    {
        public static Entity SetAll(this Entity entity, JObject values)
        {
            foreach (var p in values.Properties()) entity.Set(p.Name, (p.Value as JValue)?.Value);
            return entity;
        }
    }
}
