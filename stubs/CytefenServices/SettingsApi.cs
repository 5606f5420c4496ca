// Stand-in for the product's settings service: settings XML per customer (admin) and per user, the add-in's
// versions on offer (files "<version>.exe" in the state folder's "versions" folder), notification
// configurations and feedback.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace CytefenServices
{
    public sealed class SettingsApi
    {
        private readonly Store _store;

        public SettingsApi(Store store)
        {
            _store = store;
        }

        public Reply Handle(Call call)
        {
            if (call.Method == "GET" && call.Segment(0) == "notifications")
                return GetNotificationConfig(call.Segment(1), call.Segment(2));
            if (call.Is("POST", "notifications", "SaveNotificationConfig"))
                return SaveNotificationConfig((JObject)call.Json);
            if (call.Is("POST", "feedback", "SaveFeedback"))
                return SaveFeedback((JObject)call.Json);
            if (call.Is("GET", "settings", "GetSettingV2"))
                return Reply.Json(new JObject { ["SettingXml"] = ReadSettings(SettingsKey(bool.Parse(call.Segment(4)), call.Segment(3), call.Segment(2))) });
            if (call.Is("POST", "settings", "SaveSettingTagValueV2"))
                return SaveSettingTag((JObject)call.Json);
            if (call.Is("GET", "settings", "GetVersionNoAvailableOnTheCloud"))
                return Reply.Json(new JObject { ["Version"] = LatestVersion()?.Item1.ToString() });
            if (call.Is("GET", "settings", "CheckVersionAndDownload"))
            {
                var latest = LatestVersion();
                Version.TryParse(call.Segment(5), out var local);
                return Reply.Json(new JObject { ["Version"] = latest?.Item1.ToString(), ["IsNewVersionAvailable"] = latest != null && (local == null || latest.Item1 > local) });
            }
            if (call.Is("GET", "settings", "DownloadLatestVersion"))
            {
                var latest = LatestVersion();
                return latest == null
                    ? Reply.Status(404)
                    : Reply.Json(new JObject { ["Version"] = latest.Item1.ToString(), ["ExeContent"] = Convert.ToBase64String(File.ReadAllBytes(latest.Item2)) });
            }
            return null;
        }

        private static string SettingsKey(bool isAdmin, string customerId, string user)
        {
            return (isAdmin ? "admin/" + customerId : "user/" + customerId + "/" + user).ToLowerInvariant();
        }

        private string ReadSettings(string key)
        {
            return (string)_store.Map("settings")[key] ?? new XElement("Settings").ToString();
        }

        /// <summary>
        /// Sets one tag of the stored settings XML (the XML the caller sent when nothing is stored yet): a tag
        /// holding a Value element keeps that form, any other gets the value as its Value attribute.
        /// </summary>
        private Reply SaveSettingTag(JObject tag)
        {
            var key = SettingsKey((bool)tag["IsAdmin"], (string)tag["ClientId"], (string)tag["UserId"]);
            var settings = _store.Map("settings");
            var xml = (string)settings[key] ?? (string)tag["SettingXml"];
            var document = string.IsNullOrWhiteSpace(xml) ? new XElement("Settings") : XElement.Parse(xml);
            var element = document.Element((string)tag["Tag"]);
            if (element == null)
                document.Add(element = new XElement((string)tag["Tag"]));
            if (element.Element("Value") != null)
                element.Element("Value").Value = (string)tag["Value"] ?? string.Empty;
            else
                element.SetAttributeValue("Value", (string)tag["Value"] ?? string.Empty);
            settings[key] = document.ToString();
            _store.Save("settings", settings);
            return Reply.Json(true);
        }

        /// <summary>The highest version among the state folder's "versions/&lt;version&gt;.exe" files.</summary>
        private Tuple<Version, string> LatestVersion()
        {
            var folder = Path.Combine(_store.Folder, "versions");
            if (!Directory.Exists(folder)) return null;
            return Directory.GetFiles(folder, "*.exe")
                .Select(f => Version.TryParse(Path.GetFileNameWithoutExtension(f), out var v) ? Tuple.Create(v, f) : null)
                .Where(t => t != null)
                .OrderByDescending(t => t.Item1)
                .FirstOrDefault();
        }

        /// <summary>The add-in keys a customer as "I" and its number in seven digits.</summary>
        internal static string ClientId(string companyId)
        {
            return int.TryParse(companyId, out var id) && id > 0 ? "I" + id.ToString().PadLeft(7, '0') : companyId;
        }

        private Reply GetNotificationConfig(string userId, string companyId)
        {
            return Reply.Json(_store.Map("notifications")[ClientId(companyId) + "/" + userId]);
        }

        private Reply SaveNotificationConfig(JObject config)
        {
            var configs = _store.Map("notifications");
            configs[(string)config["CustomerId"] + "/" + (string)config["UserId"]] = config;
            _store.Save("notifications", configs);
            return Reply.Json(true);
        }

        private Reply SaveFeedback(JObject feedback)
        {
            var all = _store.List("feedback");
            feedback["Received"] = DateTimeOffset.Now;
            all.Add(feedback);
            _store.Save("feedback", all);
            return Reply.Json(true);
        }
    }
}
