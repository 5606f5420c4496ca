// Stand-in for the product's licence service. It ALWAYS refuses: every answer that carries a licence says
// "no licence" (IsValid false, response code 103, the code the add-in treats as no licence), whatever the
// state folder, date or request holds; nothing here lets a licence pass. Beside the refusal it keeps the
// users, the companies (customers.json) each user has joined and chosen, accepted terms and the modules
// created for a customer.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CytefenServices
{
    public sealed class LicenceApi
    {
        /// <summary>The response code the add-in reads as "no licence".</summary>
        public const int NoLicence = 103;

        private readonly Store _store;

        public LicenceApi(Store store)
        {
            _store = store;
        }

        public Reply Handle(Call call)
        {
            var q = call.Query;
            if (call.Is("GET", "customerlicense", "CustomerHasCaseModule"))
                return Reply.Json(_store.List("modules").Any(m => (string)m["CustomerId"] == call.Segment(2) && ((string)m["CytefenModule"] ?? string.Empty).IndexOf("case", StringComparison.OrdinalIgnoreCase) >= 0));
            if (call.Is("POST", "customerlicense", "CreateCytefenModule"))
            {
                var modules = _store.List("modules");
                modules.Add(call.Json);
                _store.Save("modules", modules);
                return Reply.Json(true);
            }
            if (call.Is("GET", "customerlicense", "GetCustomerLicenseExpiriondays"))
                return Reply.Json(new JObject { ["EndDate"] = DateTimeOffset.Now, ["LicenceType"] = null, ["Days"] = 0 });
            if (call.Segment(0) != "userlicenses")
                return null;

            var users = _store.List("users");
            JObject user;
            switch (call.Segment(1))
            {
                case "checkuserlicensev2":
                    user = User(users, q["userEmail"]);
                    break;
                case "acceptterms":
                    user = users.OfType<JObject>().FirstOrDefault(u => (int)u["UserId"] == (int)call.Json["Id"]);
                    if (user != null) user["IsTermAccepted"] = true;
                    _store.Save("users", users);
                    return Reply.Json(user != null);
                case "updateuserlicense":
                    user = User(users, (string)call.Json["UserEmail"]);
                    Choose(user, (int)call.Json["CustomerId"]);
                    break;
                case "availablecompaniestojoin":
                    user = User(users, q["userEmail"]);
                    _store.Save("users", users);
                    return Reply.Json(Refusal(user, Customers(q["tenantId"]).Where(c => !Joined(user, c) && (int)c["CustomerId"] != int.Parse(q["existingCustomerId"]))));
                case "availablecompaniestoswitch":
                    user = User(users, q["userEmail"]);
                    _store.Save("users", users);
                    return Reply.Json(Refusal(user, Customers(q["tenantId"]).Where(c => Joined(user, c) && (int)c["CustomerId"] != int.Parse(q["existingCustomerId"]))));
                case "allavailablecompaniestoswitch":
                    user = User(users, q["userEmail"]);
                    break;
                case "joincompany":
                    user = User(users, q["userEmail"]);
                    var customerId = int.Parse(q["customerId"]);
                    if (Customers(q["tenantId"]).Any(c => (int)c["CustomerId"] == customerId) && !((JArray)user["Companies"]).Any(c => (int)c == customerId))
                        ((JArray)user["Companies"]).Add(customerId);
                    Choose(user, customerId);
                    break;
                case "updatedefaultcompany":
                    user = User(users, q["userEmail"]);
                    Choose(user, int.Parse(q["customerId"]));
                    break;
                default:
                    return null;
            }

            _store.Save("users", users);
            return Reply.Json(Refusal(user, _store.List("customers").Where(c => Joined(user, c))));
        }

        /// <summary>The user kept for an address, added (with the next user id) on first sight.</summary>
        private static JObject User(JArray users, string email)
        {
            var user = users.OfType<JObject>().FirstOrDefault(u => string.Equals((string)u["Email"], email, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                user = new JObject
                {
                    ["UserId"] = users.Select(u => (int)u["UserId"]).DefaultIfEmpty(0).Max() + 1,
                    ["Email"] = email,
                    ["Companies"] = new JArray(),
                    ["DefaultCustomerId"] = 0,
                    ["IsTermAccepted"] = false
                };
                users.Add(user);
            }

            return user;
        }

        /// <summary>A company becomes the user's default only where the user has joined it.</summary>
        private static void Choose(JObject user, int customerId)
        {
            if (((JArray)user["Companies"]).Any(c => (int)c == customerId))
                user["DefaultCustomerId"] = customerId;
        }

        private static bool Joined(JObject user, JToken customer)
        {
            return ((JArray)user["Companies"]).Any(c => (int)c == (int)customer["CustomerId"]);
        }

        /// <summary>The customers of a tenant (customers.json entries with that TenantId, or with none).</summary>
        private JToken[] Customers(string tenantId)
        {
            return _store.List("customers")
                .Where(c => string.IsNullOrEmpty((string)c["TenantId"]) || string.Equals(((string)c["TenantId"]).TrimEnd('/'), (tenantId ?? string.Empty).TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        /// <summary>Every licence answer: refused, with the user's own data and the companies listed.</summary>
        private JObject Refusal(JObject user, System.Collections.Generic.IEnumerable<JToken> companies)
        {
            var customerId = (int)user["DefaultCustomerId"];
            return new JObject
            {
                ["IsValid"] = false,
                ["Reason"] = "No licence",
                ["ResponseCode"] = NoLicence,
                ["IsAdmin"] = false,
                ["CustomerId"] = customerId,
                ["IsTermAccepted"] = user["IsTermAccepted"],
                ["UserId"] = user["UserId"],
                ["UserCompanies"] = new JArray(companies.Select(c => new JObject { ["CustomerId"] = c["CustomerId"], ["Name"] = c["Name"] })),
                ["CompanyName"] = _store.List("customers").FirstOrDefault(c => (int)c["CustomerId"] == customerId)?["Name"],
                ["EndDate"] = DateTimeOffset.Now
            };
        }
    }
}
