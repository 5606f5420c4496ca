// Stand-in for the product's contacts service: contacts and companies (saved from the add-in's view models,
// answered in the shapes the add-in reads them in), their activation and merging, and the documents logged
// for a contact, a company or the search.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CytefenServices
{
    public sealed class ContactsApi
    {
        private static readonly string[] DocumentKinds = { "contactdocuments", "companydocuments", "searchdocuments" };

        private readonly Store _store;

        public ContactsApi(Store store)
        {
            _store = store;
        }

        public Reply Handle(Call call)
        {
            var contacts = _store.List("contacts");
            var companies = _store.List("companies");
            switch (call.Method + " " + call.Segment(0) + "/" + call.Segment(1))
            {
                case "GET contact/getdetailsbyemail":
                    return Reply.Json(contacts.FirstOrDefault(c => EmailsOf(c).Contains(call.Segment(2), StringComparer.OrdinalIgnoreCase)));
                case "GET contact/getdetails":
                    return Reply.Json(contacts.FirstOrDefault(c => (string)c["Id"] == call.Segment(2)));
                case "GET contact/findcontacts":
                    return Reply.Json(new JArray(contacts.Where(c => !(bool)c["IsDeleted"] && Matches(c, call.Segment(2))).Select(c => SearchContact(c, companies))));
                case "GET contact/getcontactlisting":
                    return Reply.Json(Listing(contacts, companies, call.Query["showAllOptions"] ?? call.Segment(2), call.Query["orderDesc"] ?? call.Segment(3)));
                case "GET contact/getallcontactdetails":
                    return Reply.Json(new JObject { ["ListContact"] = contacts, ["ListCompany"] = companies });
                case "POST contact/saveall":
                    return SaveContact(contacts, companies, (JObject)call.Json);
                case "POST contact/merge":
                    return MergeContact(contacts, companies, (JObject)call.Json);
                case "POST contact/activate":
                    return Activate("contacts", contacts, contacts.Where(c => (string)c["Id"] == call.Segment(2)));
                case "POST company/activate":
                    return Activate("companies", companies, companies.Where(c => c["ListEmailDomains"].Any(d => string.Equals((string)d, call.Segment(2), StringComparison.OrdinalIgnoreCase))));
                case "POST company/saveall":
                    return SaveCompany(companies, (JObject)call.Json);
                case "GET company/getdetails":
                    return Reply.Json(companies.FirstOrDefault(c => (string)c["Id"] == call.Segment(2)));
                case "GET company/findcompany":
                    return Reply.Json(new JArray(companies.Where(c => !(bool)c["IsDeleted"] && Contains(c["CompanyName"], call.Segment(4)))
                        .Select(c => new JObject { ["Id"] = c["Id"], ["Uid"] = c["CompanyUid"], ["CompanyName"] = c["CompanyName"], ["DynamicField1"] = c[call.Segment(2)], ["DynamicField2"] = c[call.Segment(3)] })));
                case "GET company/searchcompany":
                    return Reply.Json(new JArray(companies.Where(c => !(bool)c["IsDeleted"] && (Contains(c["CompanyName"], call.Segment(4)) || c["ListEmailDomains"].Any(d => ((string)d).StartsWith(call.Segment(4) + ".", StringComparison.OrdinalIgnoreCase))))
                        .Select(c => { var company = (JObject)c.DeepClone(); company["DynamicField1"] = c[call.Segment(2)]; company["DynamicField2"] = c[call.Segment(3)]; return company; })));
                case "POST contactdocument/savecontactdocument":
                    return SaveDocument("contactdocuments", (JObject)call.Json);
                case "POST contactdocument/savecompanydocument":
                    return SaveDocument("companydocuments", (JObject)call.Json);
                case "POST contactdocument/savesearchdocument":
                    return SaveDocument("searchdocuments", (JObject)call.Json);
                case "GET contactdocument/getcontactdocumentsbypartitionkey":
                    return Documents("contactdocuments", call.Segment(2), call.Segment(3));
                case "GET contactdocument/getcompanydocumentsbypartitionkey":
                    return Documents("companydocuments", call.Segment(2), call.Segment(3));
                case "GET contactdocument/getsearchdocumentsbypartitionkey":
                    return Documents("searchdocuments", call.Segment(2), call.Segment(3));
                case "PUT contactdocument/updatedocumentlocation":
                    return MoveDocuments((JObject)call.Json);
                default:
                    return null;
            }
        }

        private static IEnumerable<string> EmailsOf(JToken contact)
        {
            return contact["ContactEmailsMapping"].Select(m => (string)m["Emails"]["Email"]);
        }

        private static bool Contains(JToken value, string text)
        {
            return ((string)value ?? string.Empty).IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool Matches(JToken contact, string text)
        {
            return Contains(contact["FullName"], text) || EmailsOf(contact).Any(e => Contains(e, text));
        }

        private static JObject SearchContact(JToken contact, JArray companies)
        {
            var company = companies.FirstOrDefault(c => contact["CompanyContactMapping"].Any(m => (string)m["CompanyId"] == (string)c["Id"]));
            var emails = contact["ContactEmailsMapping"].Select(m => m["Emails"]).ToList();
            return new JObject
            {
                ["Id"] = contact["Id"],
                ["Uid"] = contact["ContactUid"],
                ["Name"] = contact["FullName"],
                ["FirstName"] = contact["FirstName"],
                ["LastName"] = contact["LastName"],
                ["PrimaryEmail"] = (emails.FirstOrDefault(e => (bool?)e["IsPrimary"] == true) ?? emails.FirstOrDefault())?["Email"],
                ["Email"] = new JArray(emails.Select(e => e["Email"])),
                ["CompanyName"] = company?["CompanyName"],
                ["CompanyUid"] = company?["CompanyUid"]
            };
        }

        /// <summary>Contacts (option 2), companies (3) or both (1), by name.</summary>
        private static JArray Listing(JArray contacts, JArray companies, string option, string orderDesc)
        {
            var rows = new List<JObject>();
            if (option != "3")
                rows.AddRange(contacts.Where(c => !(bool)c["IsDeleted"]).Select(c => new JObject { ["Id"] = (string)c["Id"], ["Name"] = c["FullName"], ["IsCompany"] = false }));
            if (option != "2")
                rows.AddRange(companies.Where(c => !(bool)c["IsDeleted"]).Select(c => new JObject { ["Id"] = (string)c["Id"], ["Name"] = c["CompanyName"], ["IsCompany"] = true }));
            var sorted = rows.OrderBy(r => (string)r["Name"], StringComparer.OrdinalIgnoreCase);
            return new JArray(string.Equals(orderDesc, "true", StringComparison.OrdinalIgnoreCase) ? sorted.Reverse() : sorted);
        }

        /// <summary>
        /// A new contact whose address is already stored answers "true"; any other is stored (a new one under
        /// the next id) and answered as saved, in camel case.
        /// </summary>
        private Reply SaveContact(JArray contacts, JArray companies, JObject viewModel)
        {
            var id = (int?)viewModel["Id"] ?? 0;
            if (id == 0)
            {
                var addresses = Items(viewModel["ListEmails"]).Select(e => (string)e["Email"]).ToList();
                if (contacts.Any(c => EmailsOf(c).Intersect(addresses, StringComparer.OrdinalIgnoreCase).Any()))
                    return Reply.Json(true);
                id = Store.NextId(contacts);
            }

            var contact = Put(contacts, Contact(viewModel, id, companies, contacts.FirstOrDefault(c => (int)c["Id"] == id)));
            _store.Save("contacts", contacts);
            return Reply.Json(CamelCase(contact));
        }

        /// <summary>
        /// The contact named by the view model's id takes its fields and addresses; another contact holding
        /// one of those addresses is merged into it (removed).
        /// </summary>
        private Reply MergeContact(JArray contacts, JArray companies, JObject viewModel)
        {
            var id = (int?)viewModel["Id"] ?? 0;
            var existing = contacts.FirstOrDefault(c => (int)c["Id"] == id);
            if (existing == null)
                return Reply.Json(false);
            var merged = Contact(viewModel, id, companies, existing);
            foreach (var duplicate in contacts.Where(c => (int)c["Id"] != id && EmailsOf(c).Intersect(EmailsOf(merged), StringComparer.OrdinalIgnoreCase).Any()).ToList())
                duplicate.Remove();
            Put(contacts, merged);
            _store.Save("contacts", contacts);
            return Reply.Json(true);
        }

        private Reply Activate(string name, JArray records, IEnumerable<JToken> found)
        {
            var list = found.ToList();
            foreach (var record in list)
            {
                record["IsDeleted"] = false;
                record["IsActive"] = true;
            }

            _store.Save(name, records);
            return list.Count == 0 ? Reply.Status(404) : Reply.Json(true);
        }

        private Reply SaveCompany(JArray companies, JObject viewModel)
        {
            var id = (int?)viewModel["Id"] ?? 0;
            var existing = id == 0 ? null : companies.FirstOrDefault(c => (int)c["Id"] == id);
            var company = Scalars(viewModel, existing);
            company["Id"] = id == 0 ? Store.NextId(companies) : id;
            company["CompanyUid"] = (string)viewModel["CompanyUid"] ?? (string)existing?["CompanyUid"] ?? Guid.NewGuid().ToString();
            company["ListEmailDomains"] = new JArray(Items(viewModel["ListEmailDomains"]).Select(d => ((string)d).Trim()).Where(d => d.Length > 0));
            company["ListRole"] = new JArray(Items(viewModel["ListRole"]).Select(r => int.TryParse((string)r, out var role) ? role : 0).Where(r => r > 0));
            Put(companies, company);
            _store.Save("companies", companies);
            return Reply.Json(CamelCase(company));
        }

        /// <summary>A view model's plain values, with the status as a number and the record's own flags.</summary>
        private static JObject Scalars(JObject viewModel, JToken existing)
        {
            var record = new JObject();
            foreach (var property in viewModel.Properties().Where(p => p.Value is JValue && p.Name != "Id" && p.Name != "StatusId"))
                record[property.Name] = property.Value;
            record["StatusId"] = int.TryParse((string)viewModel["StatusId"], out var status) ? status : (int?)existing?["StatusId"] ?? 0;
            record["IsActive"] = (bool?)existing?["IsActive"] ?? true;
            record["IsDeleted"] = (bool?)existing?["IsDeleted"] ?? false;
            return record;
        }

        /// <summary>A contact as the add-in reads it, built from the contact view model it sends.</summary>
        private static JObject Contact(JObject viewModel, int id, JArray companies, JToken existing)
        {
            var contact = Scalars(viewModel, existing);
            contact["Id"] = id;
            contact["ContactUid"] = (string)viewModel["ContactUid"] ?? (string)existing?["ContactUid"] ?? Guid.NewGuid().ToString();
            contact["FullName"] = string.Join(" ", new[] { "FirstName", "MiddleName", "LastName" }.Select(n => (string)viewModel[n]).Where(n => !string.IsNullOrWhiteSpace(n)));
            contact["ContactEmailsMapping"] = Mapping(Items(viewModel["ListEmails"]).Where(e => !string.IsNullOrWhiteSpace((string)e["Email"])), "Emails", id);
            contact["ContactAddressesMapping"] = Mapping(Items(viewModel["ListAddresses"]), "Addresses", id);
            contact["ContactPhoneNumbersMapping"] = Mapping(Items(viewModel["ListPhoneNumbers"]), "PhoneNumbers", id);
            contact["ContactWebAddressesMapping"] = Mapping(Items(viewModel["ListWebAddresses"]), "WebAddresses", id);
            contact["ContactJobMapping"] = new JArray(Items(viewModel["JobMappingObject"]));
            contact["CompanyContactMapping"] = new JArray(Items(viewModel["ListCompanyIds"]).Select(c => (int)c)
                .Select(c => companies.FirstOrDefault(company => (int)company["Id"] == c))
                .Where(c => c != null)
                .Select(c => new JObject { ["CompanyId"] = c["Id"], ["ContactId"] = id, ["Company"] = new JObject { ["Id"] = c["Id"], ["CompanyName"] = c["CompanyName"], ["CompanyUid"] = c["CompanyUid"] } }));
            return contact;
        }

        private static IEnumerable<JToken> Items(JToken list)
        {
            return list is JArray array ? array.Where(i => i.Type != JTokenType.Null) : Enumerable.Empty<JToken>();
        }

        private static JArray Mapping(IEnumerable<JToken> items, string itemName, int contactId)
        {
            return new JArray(items.Select((item, index) => new JObject { ["Id"] = index + 1, ["ContactId"] = contactId, [itemName] = item }));
        }

        /// <summary>Puts a record in place of the one with its id, or adds it.</summary>
        private static JObject Put(JArray records, JObject record)
        {
            var old = records.FirstOrDefault(r => (int)r["Id"] == (int)record["Id"]);
            if (old != null)
                old.Replace(record);
            else
                records.Add(record);
            return record;
        }

        private static JToken CamelCase(JToken token)
        {
            if (token is JObject record)
                return new JObject(record.Properties().Select(p => new JProperty(char.ToLowerInvariant(p.Name[0]) + p.Name.Substring(1), CamelCase(p.Value))));
            if (token is JArray array)
                return new JArray(array.Select(CamelCase));
            return token.DeepClone();
        }

        /// <summary>A document keeps its row key (the file's address), or gets a new one; the same key replaces it.</summary>
        private Reply SaveDocument(string kind, JObject document)
        {
            var documents = _store.List(kind);
            if (string.IsNullOrEmpty((string)document["RowKey"]))
                document["RowKey"] = Guid.NewGuid().ToString();
            documents.FirstOrDefault(d => (string)d["RowKey"] == (string)document["RowKey"] && (string)d["PartitionKey"] == (string)document["PartitionKey"])?.Remove();
            documents.Add(document);
            _store.Save(kind, documents);
            return Reply.Json(true);
        }

        private Reply Documents(string kind, string clientId, string partitionKey)
        {
            return Reply.Json(new JArray(_store.List(kind).Where(d => (string)d["ClientId"] == clientId && (string)d["PartitionKey"] == partitionKey)));
        }

        /// <summary>Documents below a renamed or moved file or folder take its new address.</summary>
        private Reply MoveDocuments(JObject move)
        {
            var oldLocation = ((string)move["OldLocation"]).TrimEnd('/');
            var newLocation = ((string)move["NewLocation"]).TrimEnd('/');
            foreach (var kind in DocumentKinds)
            {
                var documents = _store.List(kind);
                foreach (var document in documents)
                {
                    var url = (string)document["DocumentUrl"] ?? string.Empty;
                    if (url != oldLocation && !url.StartsWith(oldLocation + "/", StringComparison.OrdinalIgnoreCase))
                        continue;
                    var moved = newLocation + url.Substring(oldLocation.Length);
                    foreach (var key in new[] { "RowKey", "PartitionKey" })
                        if ((string)document[key] == url) document[key] = moved;
                    document["DocumentUrl"] = moved;
                    var folder = (string)document["FolderUrl"];
                    if (folder != null && (folder.TrimEnd('/') == oldLocation || folder.StartsWith(oldLocation + "/", StringComparison.OrdinalIgnoreCase)))
                        document["FolderUrl"] = newLocation + folder.TrimEnd('/').Substring(oldLocation.Length);
                }

                _store.Save(kind, documents);
            }

            return Reply.Json(true);
        }
    }
}
