// Stand-in for the product's e-mail tracking service: the records of logged mails (per customer), the folders
// pinned by each user, the recent folders and location suggestions worked out from the records, and the
// notification configuration the add-in keeps there.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CytefenServices
{
    public sealed class EmailTrackingApi
    {
        /// <summary>Records answered per page of the log history.</summary>
        public const int PageSize = 20;

        private readonly Store _store;

        public EmailTrackingApi(Store store)
        {
            _store = store;
        }

        public Reply Handle(Call call)
        {
            var q = call.Query;
            var mails = _store.List("mails");
            var ofCustomer = mails.Where(m => (string)m["CustomerId"] == q["customerId"]).ToList();
            var pins = _store.List("pins");
            switch (call.Method + " " + call.Segment(1))
            {
                case "POST setlookupasync":
                    var mail = (JObject)call.Json;
                    mail["CustomerId"] = q["customerId"];
                    if (string.IsNullOrEmpty((string)mail["MailLogId"]))
                        mail["MailLogId"] = Guid.NewGuid().ToString();
                    mails.FirstOrDefault(m => (string)m["MailLogId"] == (string)mail["MailLogId"])?.Remove();
                    mails.Add(mail);
                    _store.Save("mails", mails);
                    return Reply.Json(true);
                case "GET getlookupasync":
                    return Reply.Json(new JArray(ofCustomer.Where(m => (string)m["EmailData"]["MailId"] == q["mailId"] || (string)m["LogUserEmail"] == q["mailId"])));
                case "GET getlookupsegmentedasync":
                    return LogHistory(ofCustomer.Where(m => (string)m["LogUserEmail"] == q["mailId"] && (string.IsNullOrEmpty(q["syncStatus"]) || (string)m["SyncStatus"] == q["syncStatus"])), q["continuationToken"]);
                case "GET getconversationasync":
                    return Reply.Json(new JArray(ofCustomer.Where(m => (string)m["EmailData"]["ConversationId"] == q["conversationId"])));
                case "GET getrecentfoldersasync":
                    return Reply.Json(new JArray(Newest(ofCustomer.Where(m => (string)m["LogUserEmail"] == q["logUserEmail"]))
                        .GroupBy(m => Folder((string)m["LogLocation"])).Take(int.Parse(q["count"]))
                        .Select(g => new JObject { ["Loglocation"] = g.First()["LogLocation"], ["LocationData"] = g.First()["Location"], ["Icon"] = g.First()["Icon"] })));
                case "POST getlogsuggestionsasync":
                    return Suggestions(ofCustomer, (JObject)call.Json, int.Parse(q["noOfSuggestions"]));
                case "PUT updatelocationasync":
                    return MoveLocation(mails, pins, q["sourceLocation"], q["destinationLocation"], q["customerId"]);
                case "DELETE deletelocationasync":
                    foreach (var gone in ofCustomer.Where(m => Below((string)m["LogLocation"], q["sourceLocation"])).ToList())
                        gone.Remove();
                    foreach (var gone in pins.Where(p => (string)p["ClientId"] == q["customerId"] && Below((string)p["Location"], q["sourceLocation"])).ToList())
                        gone.Remove();
                    _store.Save("mails", mails);
                    _store.Save("pins", pins);
                    return Reply.Json(true);
                case "PUT updateemailsyncstatusasync":
                    foreach (var logged in ofCustomer.Where(m => Below((string)m["LogLocation"], q["sourceLocation"])))
                        logged["SyncStatus"] = q["syncStatus"];
                    _store.Save("mails", mails);
                    return Reply.Json(true);
                case "POST savepinnedfolderasync":
                    return SavePin(pins, (JObject)call.Json);
                case "GET getpinnedfoldersasync":
                    return Reply.Json(new JArray(PinsOf(pins, q)));
                case "GET getpinnedfolderbylocationasync":
                    return Reply.Json(new JArray(PinsOf(pins, q).Where(p => ((string)p["Location"]).TrimEnd('/') == q["location"].TrimEnd('/'))));
                case "DELETE deletepinnedfolderasync":
                    var pin = PinsOf(pins, q).FirstOrDefault(p => (string)p["Rowkey"] == q["rowKey"]);
                    if (pin == null) return Reply.Status(404);
                    pin.Remove();
                    _store.Save("pins", pins);
                    return Reply.Json(true);
                case "POST savenotificationconfigasync":
                    var configs = _store.Map("trackingnotifications");
                    var config = (JObject)call.Json;
                    var saved = new JObject { ["UserId"] = config["UserId"], ["XmlConfiguraion"] = config["XmlConfiguration"], ["Timestamp"] = DateTime.UtcNow, ["ETag"] = Guid.NewGuid().ToString() };
                    configs[q["customerId"] + "/" + (string)config["UserId"]] = saved;
                    _store.Save("trackingnotifications", configs);
                    return Reply.Json(new JObject { ["Result"] = saved, ["HttpStatusCode"] = 200, ["Etag"] = saved["ETag"] });
                default:
                    return null;
            }
        }

        private static IEnumerable<JToken> Newest(IEnumerable<JToken> mails)
        {
            return mails.OrderByDescending(m => (DateTime?)m["LogTime"] ?? DateTime.MinValue);
        }

        /// <summary>The folder a mail was logged to: its logged file's address without the file name.</summary>
        private static string Folder(string logLocation)
        {
            var trimmed = (logLocation ?? string.Empty).TrimEnd('/');
            return trimmed.Substring(0, Math.Max(0, trimmed.LastIndexOf('/')));
        }

        private static bool Below(string location, string root)
        {
            location = (location ?? string.Empty).TrimEnd('/');
            root = (root ?? string.Empty).TrimEnd('/');
            return root.Length > 0 && (string.Equals(location, root, StringComparison.OrdinalIgnoreCase) || location.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The user's logged mails, newest first, a page at a time; the token is where the next page starts.</summary>
        private static Reply LogHistory(IEnumerable<JToken> mails, string continuationToken)
        {
            var all = Newest(mails).ToList();
            int.TryParse(continuationToken, out var start);
            var page = all.Skip(start).Take(PageSize).ToList();
            return Reply.Json(new JObject
            {
                ["EmailLoggingResults"] = new JArray(page),
                ["TableContinuationToken"] = start + page.Count < all.Count ? (start + page.Count).ToString() : null
            });
        }

        /// <summary>
        /// The folders where mails of the same conversation, or with the same sender or recipients, were
        /// logged, those used most first.
        /// </summary>
        private static Reply Suggestions(IEnumerable<JToken> mails, JObject mail, int count)
        {
            var data = mail["EmailData"];
            var people = Addresses(data);
            var related = mails.Where(m => (!string.IsNullOrEmpty((string)data["ConversationId"]) && (string)m["EmailData"]["ConversationId"] == (string)data["ConversationId"])
                                           || Addresses(m["EmailData"]).Intersect(people, StringComparer.OrdinalIgnoreCase).Any());
            return Reply.Json(new JArray(related.GroupBy(m => Folder((string)m["LogLocation"]))
                .OrderByDescending(g => g.Count())
                .Take(count)
                .Select(g => new JObject { ["Loglocation"] = g.First()["LogLocation"], ["TimesLoggedToLocation"] = g.Count(), ["LocationData"] = g.First()["Location"] })));
        }

        private static IEnumerable<string> Addresses(JToken emailData)
        {
            return new[] { "FromUser", "ToUsers", "CCUsers" }
                .SelectMany(k => ((string)emailData[k] ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(a => a.Trim())
                .Where(a => a.Contains("@"));
        }

        private Reply MoveLocation(JArray mails, JArray pins, string source, string destination, string customerId)
        {
            source = source.TrimEnd('/');
            destination = destination.TrimEnd('/');
            foreach (var logged in mails.Where(m => (string)m["CustomerId"] == customerId && Below((string)m["LogLocation"], source)))
                logged["LogLocation"] = destination + ((string)logged["LogLocation"]).Substring(source.Length);
            foreach (var pin in pins.Where(p => (string)p["ClientId"] == customerId))
                foreach (var key in new[] { "Location", "ParentLocation" })
                    if (Below((string)pin[key], source))
                        pin[key] = destination + ((string)pin[key]).TrimEnd('/').Substring(source.Length);
            _store.Save("mails", mails);
            _store.Save("pins", pins);
            return Reply.Json(true);
        }

        private static IEnumerable<JToken> PinsOf(JArray pins, System.Collections.Specialized.NameValueCollection q)
        {
            return pins.Where(p => string.Equals((string)p["UserId"], q["userId"], StringComparison.OrdinalIgnoreCase) && (string)p["ClientId"] == q["customerId"]);
        }

        /// <summary>A pin with a known row key is renamed or moved; any other is added under a new row key.</summary>
        private Reply SavePin(JArray pins, JObject pin)
        {
            var existing = pins.FirstOrDefault(p => !string.IsNullOrEmpty((string)pin["Rowkey"]) && (string)p["Rowkey"] == (string)pin["Rowkey"]);
            if (existing == null)
                pin["Rowkey"] = Guid.NewGuid().ToString();
            else
                existing.Remove();
            pins.Add(pin);
            _store.Save("pins", pins);
            var result = new JObject
            {
                ["FolderName"] = pin["FolderName"], ["Location"] = pin["Location"], ["WebUrl"] = pin["WebUrl"], ["UserId"] = pin["UserId"],
                ["ClientId"] = pin["ClientId"], ["ParentLocation"] = pin["ParentLocation"], ["PartitionKey"] = pin["UserId"], ["RowKey"] = pin["Rowkey"],
                ["Timestamp"] = DateTime.UtcNow, ["ETag"] = Guid.NewGuid().ToString()
            };
            return Reply.Json(new JObject { ["Result"] = result, ["HttpStatusCode"] = 200, ["Etag"] = result["ETag"] });
        }
    }
}
