// Stand-in for SharePoint Online's search (POST _api/search/postquery): the query text (words and Property:value
// terms) is matched against the names and field values of every item under the site; refinement filters (FQL),
// sorting, refiners with their counts, StartRow/RowLimit and the total are computed on those items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft365.SharePoint;
using Newtonsoft.Json.Linq;

namespace Microsoft365
{
    public sealed partial class SharePointApi
    {
        private JObject Search(Call call)
        {
            var request = call.BodyJson["request"] ?? new JObject();
            var scope = call.ContextUrl;
            // Items are read straight from the store, with no security trimming and no crawl
            // delay, whereas SharePoint Online returns only what the caller may see and what the
            // index has already crawled.
            var rows = _store.Items.Where(i => SpStore.IsUnder(i.FileRef, scope)).Select(SearchProperties).ToList();
            var text = (string)request["Querytext"] ?? "*";
            rows = rows.Where(r => MatchesQueryText(r, text)).ToList();
            foreach (var filter in Strings(request["RefinementFilters"]))
                rows = rows.Where(r => MatchesFql(r, filter.Trim())).ToList();
            // With no SortList the rows stay in store order, whereas SharePoint Online orders them
            // by relevance rank by default.
            foreach (var sort in (request["SortList"]?["results"] as JArray ?? new JArray()).Reverse())
            {
                var property = (string)sort["Property"];
                rows = (int?)sort["Direction"] == 1
                    ? rows.OrderByDescending(r => SortValue(r, property)).ToList()
                    : rows.OrderBy(r => SortValue(r, property)).ToList();
            }
            var start = (int?)request["StartRow"] ?? 0;
            var limit = (int?)request["RowLimit"] ?? 10;
            var page = rows.Skip(start).Take(limit).ToList();
            var select = Strings(request["SelectProperties"]).ToList();
            // Every cell gets ValueType Edm.String, even sizes and dates, whereas SharePoint
            // Online reports types such as Edm.Int64 and Edm.DateTime for such properties.
            var table = new JArray(page.Select(r => new JObject
            {
                ["Cells"] = new JArray(r.Where(p => select.Count == 0 || select.Contains(p.Key, StringComparer.OrdinalIgnoreCase) || Always.Contains(p.Key))
                    .Select(p => new JObject { ["Key"] = p.Key, ["Value"] = p.Value, ["ValueType"] = "Edm.String" }))
            }));
            var refiners = new JArray();
            foreach (var name in ((string)request["Refiners"] ?? "").Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                var refinerName = name.Split('(')[0];
                var entries = rows.Select(r => r.TryGetValue(refinerName, out var v) ? v : null).Where(v => !string.IsNullOrEmpty(v))
                    .SelectMany(v => v.Split(new[] { ";#" }, StringSplitOptions.RemoveEmptyEntries))
                    .GroupBy(v => v).OrderByDescending(g => g.Count()).ThenBy(g => g.Key)
                    .Select(g => new JObject { ["RefinementCount"] = g.Count().ToString(CultureInfo.InvariantCulture), ["RefinementName"] = g.Key,
                        ["RefinementToken"] = Token(g.Key), ["RefinementValue"] = g.Key });
                refiners.Add(new JObject { ["Name"] = refinerName, ["Entries"] = new JArray(entries) });
            }
            // ElapsedTime is a fixed 1 here, not the measured query time SharePoint Online
            // reports, and no duplicate trimming is done, so TotalRowsIncludingDuplicates always
            // equals TotalRows.
            return new JObject
            {
                ["ElapsedTime"] = 1,
                ["PrimaryQueryResult"] = new JObject
                {
                    ["RelevantResults"] = new JObject
                    {
                        ["RowCount"] = page.Count, ["TotalRows"] = rows.Count, ["TotalRowsIncludingDuplicates"] = rows.Count,
                        ["Table"] = new JObject { ["Rows"] = table },
                    },
                    ["RefinementResults"] = new JObject { ["Refiners"] = refiners },
                },
            };
        }

        private static readonly HashSet<string> Always = new HashSet<string> { "DocId", "Path", "IsContainer", "contentclass", "Title", "DefaultEncodingURL" };

        private static IEnumerable<string> Strings(JToken token) =>
            (token?["results"] as JArray ?? token as JArray ?? new JArray()).Select(t => (string)t);

        /// <summary>An FQL refinement token: "ǂǂ" and the value's UTF-8 bytes in hex, quoted.</summary>
        private static string Token(string value) =>
            "\"ǂǂ" + string.Concat(Encoding.UTF8.GetBytes(value).Select(b => b.ToString("x2"))) + "\"";

        private static string Untoken(string token)
        {
            token = token.Trim().Trim('"');
            if (!token.StartsWith("ǂǂ")) return token;
            var hex = token.Substring(2);
            var bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            return Encoding.UTF8.GetString(bytes);
        }

        private Dictionary<string, string> SearchProperties(SpItem item)
        {
            var list = ListById(item.ListId);
            var web = list.Web;
            var path = Absolute(item.FileRef);
            var extension = item.FSObjType == 0 && item.Name.Contains(".") ? item.Name.Substring(item.Name.LastIndexOf('.') + 1).ToLowerInvariant() : "";
            var properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var field in list.Fields) properties[field.InternalName] = DisplayValue(item, field);
            foreach (var field in list.Fields.Where(f => !f.BuiltIn && !properties.ContainsKey(f.Title))) properties[field.Title] = properties[field.InternalName];
            properties["DocId"] = (Math.Abs(item.UniqueId.GetHashCode()) % 1000000 * 100 + item.Id % 100).ToString(CultureInfo.InvariantCulture);
            properties["Path"] = path;
            properties["DefaultEncodingURL"] = path;
            properties["OriginalPath"] = path;
            properties["Title"] = string.IsNullOrEmpty((string)item.Values["Title"]) ? item.Name : (string)item.Values["Title"];
            properties["Filename"] = item.Name;
            properties["FileName"] = item.Name;
            properties["FileExtension"] = extension;
            properties["FileType"] = item.FSObjType == 1 ? "" : extension;
            properties["SecondaryFileExtension"] = extension;
            properties["IsContainer"] = item.FSObjType == 1 ? "true" : "false";
            properties["IsDocument"] = item.FSObjType == 0 && list.BaseType == 1 ? "true" : "false";
            properties["contentclass"] = item.FSObjType == 1 ? "STS_ListItem_DocumentLibrary" : list.BaseType == 1 ? "STS_ListItem_DocumentLibrary" : "STS_ListItem_GenericList";
            properties["ContentType"] = DisplayValue(item, list.Field("ContentType"));
            properties["ContentTypeId"] = (string)item.Values["ContentTypeId"];
            properties["LastModifiedTime"] = item.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
            properties["Write"] = properties["LastModifiedTime"];
            properties["Created"] = item.Created.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
            properties["Author"] = DisplayValue(item, list.Field("Author"));
            properties["DisplayAuthor"] = properties["Author"];
            properties["EditorOWSUSER"] = DisplayValue(item, list.Field("Editor"));
            properties["Size"] = properties.TryGetValue("File_x0020_Size", out var size) && size.Length > 0 ? size : "0";
            properties["SiteName"] = Absolute(web.Url);
            properties["SPWebUrl"] = Absolute(web.Url);
            properties["SPSiteURL"] = Absolute(web.Site.Url);
            properties["SiteTitle"] = web.Title;
            properties["ListId"] = list.Id.ToString();
            properties["ListItemID"] = item.Id.ToString(CultureInfo.InvariantCulture);
            properties["UniqueId"] = "{" + item.UniqueId + "}";
            properties["ParentLink"] = Absolute(item.ParentUrl);
            properties["ServerRedirectedURL"] = path;
            return properties;
        }

        private static IComparable SortValue(Dictionary<string, string> row, string property) =>
            row.TryGetValue(property, out var v) ? (double.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) && property != "Title" ? d : v) : "";

        /// <summary>KQL as the client writes it: words and "quoted phrases" (all must match some property, * a prefix),
        /// Property:value, Property=value and Property<>value terms, AND/OR between them.</summary>
        private static bool MatchesQueryText(Dictionary<string, string> row, string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return true;
            var ors = Regex.Split(text, @"\s+OR\s+");
            if (ors.Length > 1) return ors.Any(o => MatchesQueryText(row, o.Trim().Trim('(', ')')));
            foreach (Match term in Regex.Matches(text, @"(NOT\s+|-)?(?:(\w+)\s*(<>|:|=)\s*)?(""[^""]*""|[^\s()]+)"))
            {
                var word = term.Groups[4].Value.Trim('"');
                if (word == "AND" || word.Length == 0) continue;
                var property = term.Groups[2].Value;
                bool Matches(string value) => word.Trim('*').Length == 0 || (word.Contains("*")
                    ? value.IndexOf(word.Trim('*'), StringComparison.OrdinalIgnoreCase) >= 0
                    : term.Groups[3].Value == "=" || term.Groups[3].Value == "<>" ? value.Equals(word, StringComparison.OrdinalIgnoreCase)
                    : value.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
                var found = property.Length > 0
                    ? row.TryGetValue(property, out var v) && Matches(v ?? "")
                    : row.Values.Any(v => Matches(v ?? ""));
                if (term.Groups[3].Value == "<>" || term.Groups[1].Success) found = !found;
                if (!found) return false;
            }
            return true;
        }

        /// <summary>FQL refinement filters: and(...), or(...), not(...), Property:"ǂǂhex" / "value" / equals("value") / range(min, max).</summary>
        private static bool MatchesFql(Dictionary<string, string> row, string fql)
        {
            var call = Regex.Match(fql, @"^(and|or|not)\s*\((.*)\)$", RegexOptions.Singleline);
            if (call.Success)
            {
                var parts = SplitTopLevel(call.Groups[2].Value).ToList();
                switch (call.Groups[1].Value)
                {
                    case "and": return parts.All(p => MatchesFql(row, p));
                    case "or": return parts.Any(p => MatchesFql(row, p));
                    default: return !MatchesFql(row, parts[0]);
                }
            }
            var colon = fql.IndexOf(':');
            if (colon < 0) return true;
            var property = fql.Substring(0, colon).Trim();
            var expression = fql.Substring(colon + 1).Trim();
            var values = row.TryGetValue(property, out var v) ? (v ?? "").Split(new[] { ";#" }, StringSplitOptions.None) : new[] { "" };
            var range = Regex.Match(expression, @"^range\((.*),(.*)\)$");
            if (range.Success)
            {
                var min = range.Groups[1].Value.Trim();
                var max = range.Groups[2].Value.Trim();
                return values.Any(x => (min == "min" || string.CompareOrdinal(x, Untoken(min)) >= 0) && (max == "max" || string.CompareOrdinal(x, Untoken(max)) < 0));
            }
            var equals = Regex.Match(expression, @"^equals\((.*)\)$");
            var wanted = Untoken(equals.Success ? equals.Groups[1].Value : expression);
            return values.Any(x => x.Equals(wanted, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<string> SplitTopLevel(string text)
        {
            int depth = 0, start = 0;
            bool quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    yield return text.Substring(start, i - start).Trim();
                    start = i + 1;
                }
            }
            yield return text.Substring(start).Trim();
        }
    }
}
