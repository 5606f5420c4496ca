// Stand-in for SharePoint Online: an OData object of the REST API (properties and expanded navigation)
// written as Atom XML, as SharePoint answers by default, or as JSON when the request accepts only JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Microsoft365.SharePoint
{
    public sealed class Entity
    {
        public static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        public static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        public static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        public Entity(string type, string url)
        {
            Type = type;
            Url = url;
        }

        public string Type { get; }
        public string Url { get; }
        public readonly List<KeyValuePair<string, object>> Properties = new List<KeyValuePair<string, object>>();
        /// <summary>Navigation properties the request expanded: an Entity or a list of them.</summary>
        public readonly Dictionary<string, object> Navigation = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Entity Set(string name, object value)
        {
            Properties.RemoveAll(p => p.Key == name);
            Properties.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public object Get(string name) => Properties.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        public XElement ToAtomEntry(bool root = true)
        {
            var entry = new XElement(Atom + "entry",
                new XElement(Atom + "id", Url),
                new XElement(Atom + "category", new XAttribute("term", Type), new XAttribute("scheme", "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme")),
                new XElement(Atom + "link", new XAttribute("rel", "edit"), new XAttribute("href", Url ?? "")));
            if (root) AddNamespaces(entry);
            foreach (var nav in Navigation)
            {
                var isFeed = nav.Value is IEnumerable<Entity>;
                entry.Add(new XElement(Atom + "link",
                    new XAttribute("rel", "http://schemas.microsoft.com/ado/2007/08/dataservices/related/" + nav.Key),
                    new XAttribute("type", "application/atom+xml;type=" + (isFeed ? "feed" : "entry")),
                    new XAttribute("title", nav.Key), new XAttribute("href", (Url ?? "") + "/" + nav.Key),
                    nav.Value == null ? null : new XElement(M + "inline",
                        isFeed ? ToAtomFeed((IEnumerable<Entity>)nav.Value, Url + "/" + nav.Key, false) : ((Entity)nav.Value).ToAtomEntry(false))));
            }
            entry.Add(new XElement(Atom + "title"), new XElement(Atom + "updated", DateTime.UtcNow.ToString("o")),
                new XElement(Atom + "author", new XElement(Atom + "name")),
                new XElement(Atom + "content", new XAttribute("type", "application/xml"), PropertiesElement(M + "properties", null)));
            return entry;
        }

        public static XElement ToAtomFeed(IEnumerable<Entity> entities, string url, bool root = true)
        {
            var feed = new XElement(Atom + "feed", new XElement(Atom + "id", url), new XElement(Atom + "title"),
                new XElement(Atom + "updated", DateTime.UtcNow.ToString("o")), entities.Select(e => e.ToAtomEntry(false)));
            if (root) AddNamespaces(feed);
            return feed;
        }

        /// <summary>A function's result or a complex value: the properties as d: elements under one element.</summary>
        public XElement PropertiesElement(XName name, string type)
        {
            var element = new XElement(name, type == null ? null : new XAttribute(M + "type", type));
            foreach (var p in Properties)
                element.Add(Value(D + p.Key, p.Value));
            return element;
        }

        private static void AddNamespaces(XElement element)
        {
            element.Add(new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M));
        }

        public static XElement Value(XName name, object value)
        {
            switch (value)
            {
                case null: return new XElement(name, new XAttribute(M + "null", "true"));
                case JValue j: return Value(name, j.Value);
                case string s: return new XElement(name, s);
                case bool b: return new XElement(name, new XAttribute(M + "type", "Edm.Boolean"), b ? "true" : "false");
                case int i: return new XElement(name, new XAttribute(M + "type", "Edm.Int32"), i);
                case long l: return new XElement(name, new XAttribute(M + "type", "Edm.Int64"), l);
                case double d: return new XElement(name, new XAttribute(M + "type", "Edm.Double"), d.ToString(CultureInfo.InvariantCulture));
                case DateTime t: return new XElement(name, new XAttribute(M + "type", "Edm.DateTime"), t.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));
                case Guid g: return new XElement(name, new XAttribute(M + "type", "Edm.Guid"), g.ToString());
                case Entity e: return e.PropertiesElement(name, e.Type);
                case IEnumerable<string> list:
                    return new XElement(name, new XAttribute(M + "type", "Collection(Edm.String)"), list.Select(s => new XElement(D + "element", s)));
                case IEnumerable<Entity> entities:
                    return new XElement(name, new XAttribute(M + "type", "Collection(" + entities.FirstOrDefault()?.Type + ")"),
                        entities.Select(e => e.PropertiesElement(D + "element", e.Type)));
                default: return new XElement(name, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public JObject ToJson()
        {
            var json = new JObject();
            foreach (var p in Properties)
                json[p.Key] = JsonValue(p.Value);
            foreach (var nav in Navigation)
                json[nav.Key] = JsonValue(nav.Value);
            return json;
        }

        public static JToken JsonValue(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case JToken j: return j;
                case Guid g: return g.ToString();
                case DateTime t: return t.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                case Entity e: return e.ToJson();
                case IEnumerable<Entity> entities: return new JArray(entities.Select(e => e.ToJson()));
                case IEnumerable<string> list: return new JArray(list);
                default: return new JValue(value);
            }
        }
    }
}

namespace Microsoft365.SharePoint
{
    /// <summary>An OData $filter over an entity's properties: eq, ne, gt, ge, lt, le, and, or, not, parentheses,
    /// substringof('x',Prop) and startswith(Prop,'x').</summary>
    public static class ODataFilter
    {
        public static bool Matches(Entity entity, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter)) return true;
            var tokens = System.Text.RegularExpressions.Regex.Matches(filter, @"'(?:[^']|'')*'|\(|\)|,|[^\s(),]+")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToList();
            var position = 0;
            return Or(entity, tokens, ref position);
        }

        private static bool Or(Entity e, List<string> t, ref int p)
        {
            var result = And(e, t, ref p);
            while (p < t.Count && t[p] == "or") { p++; result |= And(e, t, ref p); }
            return result;
        }

        private static bool And(Entity e, List<string> t, ref int p)
        {
            var result = Primary(e, t, ref p);
            while (p < t.Count && t[p] == "and") { p++; result &= Primary(e, t, ref p); }
            return result;
        }

        private static bool Primary(Entity e, List<string> t, ref int p)
        {
            if (t[p] == "(")
            {
                p++;
                var inner = Or(e, t, ref p);
                p++;
                return inner;
            }
            if (t[p] == "not") { p++; return !Primary(e, t, ref p); }
            if (t[p] == "substringof" || t[p] == "startswith")
            {
                var function = t[p];
                var a = Operand(e, t[p + 2]);
                var b = Operand(e, t[p + 4]);
                p += 6;
                return function == "substringof" ? (b ?? "").IndexOf(a ?? "", StringComparison.OrdinalIgnoreCase) >= 0
                    : (a ?? "").StartsWith(b ?? "", StringComparison.OrdinalIgnoreCase);
            }
            var left = Operand(e, t[p]);
            var op = t[p + 1];
            var right = Operand(e, t[p + 2]);
            p += 3;
            // Values are compared by their text: as numbers when both sides parse as numbers,
            // otherwise as case-insensitive strings. SharePoint instead compares by the type
            // declared for the field.
            int compare = double.TryParse(left, NumberStyles.Any, CultureInfo.InvariantCulture, out var x) && double.TryParse(right, NumberStyles.Any, CultureInfo.InvariantCulture, out var y)
                ? x.CompareTo(y) : string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case "eq": return compare == 0;
                case "ne": return compare != 0;
                case "gt": return compare > 0;
                case "ge": return compare >= 0;
                case "lt": return compare < 0;
                default: return compare <= 0;
            }
        }

        private static string Operand(Entity e, string token)
        {
            if (token.StartsWith("'")) return token.Substring(1, token.Length - 2).Replace("''", "'");
            if (token.StartsWith("datetime'")) return token.Substring(9, token.Length - 10);
            if (token == "true" || token == "false" || token == "null" || char.IsDigit(token[0]) || token[0] == '-') return token == "null" ? null : token;
            var value = token.Split('/').Aggregate((object)e, (o, name) => (o as Entity)?.Get(name) ?? (o as Entity)?.Navigation.FirstOrDefault(n => n.Key == name).Value);
            switch (value)
            {
                case bool b: return b ? "true" : "false";
                case DateTime d: return d.ToString("yyyy-MM-ddTHH:mm:ssZ");
                case null: return null;
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
