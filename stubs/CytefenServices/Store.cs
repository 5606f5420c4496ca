// Stand-in for the product's web services: the state folder. Each kind of record is one JSON file in it
// (settings.json, pins.json, mails.json, contacts.json ...); customers.json names the customers (companies
// holding licences) and is written by whoever sets the folder up.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CytefenServices
{
    public sealed class Store
    {
        public Store(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
        }

        public string Folder { get; }

        /// <summary>The records kept under a name (an empty list when none were kept yet).</summary>
        public JArray List(string name)
        {
            var file = Path.Combine(Folder, name + ".json");
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
        }

        public void Save(string name, JArray records)
        {
            File.WriteAllText(Path.Combine(Folder, name + ".json"), records.ToString());
        }

        /// <summary>Keyed values kept under a name (settings, notification configurations).</summary>
        public JObject Map(string name)
        {
            var file = Path.Combine(Folder, name + ".json");
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }

        public void Save(string name, JObject values)
        {
            File.WriteAllText(Path.Combine(Folder, name + ".json"), values.ToString());
        }

        /// <summary>The next free number for records whose Id is a number.</summary>
        public static int NextId(JArray records)
        {
            return records.Select(r => (int?)r["Id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }
    }
}
