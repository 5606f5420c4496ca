/*
 * Runs the program's controllers end to end against the signed-in web services. The tests cover
 * licence checks, user settings and their cache, notification configs, pinned folders, contacts
 * and their documents, companies, feedback and version downloads, and what happens while the
 * services are down. xUnit builds a new instance for every test, so the constructor's
 * UserCache.Ensure runs before each test body. The tests share the signed-in tenant and the state
 * stored for it. The assembly attribute turns off parallel runs, so no two tests touch that shared
 * state at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.ViewModel.Enums;
using Cytefen.Connect.ViewModel.Model;
using Cytefen.ServiceModel.Emails;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cytefen.Connect.Controllers.Tests
{
    /// <summary>
    /// The jobs that use the product's web services, through the 007 controllers as the program joins
    /// them, signed in through the program's own MSAL path, against the services stand-in.
    /// </summary>
    public class ServicesJobsTests
    {
        /// <summary>
        /// Tenant root URL of the signed-in services. Folder, web and parent URLs below are built
        /// by appending site paths to it, and the licence calls pass it as the tenant.
        /// </summary>
        private static readonly string Tenant = SignedInServices.TenantUrl;

        public ServicesJobsTests()
        {
            UserCache.Ensure();
        }

        /// <summary>
        /// Reads the user details from the settings controller and sets ClientId to the context's
        /// customer id, so settings calls are keyed on the same customer as the signed-in context.
        /// </summary>
        private static UserDetail User()
        {
            var user = SettingsController.GetUserDetails(null);
            user.ClientId = CytefenConnectContext.Instance.CustomerId;
            return user;
        }

        /// <summary>
        /// Wraps each address in an Emails item, keeping their order; an empty string still becomes
        /// an item, as the first contact test passes one.
        /// </summary>
        private static List<Emails> Addresses(params string[] addresses) => addresses.Select(a => new Emails { Email = a }).ToList();

        [Fact]
        public async Task Licence_check_is_refused_with_the_no_licence_code_every_time_it_is_asked()
        {
            // Renews the licence cache by asking the service afresh. The refusal still carries a
            // user id above zero, and the company test reads that id later.
            var licence = await LicenseController.Instance.InvalidateGetSaveUserLicenseCacheAsync();

            Assert.False(licence.IsValid);
            Assert.Equal(103, licence.ResponseCode);
            Assert.True(licence.UserId > 0);
            // A refusal is not kept as a licence: asked again, the service is asked again and refuses again.
            var again = await LicenseController.Instance.GetLicenseAsync();
            Assert.False(again.IsValid);
            Assert.Equal(103, again.ResponseCode);
        }

        [Fact]
        public async Task Saved_settings_are_read_once_the_cache_is_renewed_and_notification_configs_round_trip()
        {
            var user = User();
            // Renews the settings cache first, so before.SettingXml is the stored XML that
            // SaveSettingValueAsync is given to change.
            var before = await SettingsController.Instance.InvalidateGetSaveUserSettingsCacheAsync(user.ClientId, user.UserId);

            await SettingsController.Instance.SaveSettingValueAsync(user, false, "EnableAutoUpdate", "true", SourceControlType.Checkbox, before.SettingXml);

            // The cache answers the settings it holds until it is renewed.
            Assert.Null(await SettingsController.Instance.GetSettingTagValueAsync(user, false, "EnableAutoUpdate"));
            // After renewal the cache holds the saved value, and GetUserSettingAsync<bool> reads
            // "true" as true.
            await SettingsController.Instance.InvalidateGetSaveUserSettingsCacheAsync(user.ClientId, user.UserId);
            Assert.True(await SettingsController.Instance.GetUserSettingAsync<bool>("EnableAutoUpdate"));

            // The round trip compares this XML string character for character, so the service must
            // return it exactly as saved.
            const string config = "<root><ClosedOn>1/2/2026 10:00</ClosedOn><Mails><Mail EntryId=\"e1\" /></Mails><LastSyncStatus>Completed</LastSyncStatus></root>";
            // Saved under the signed-in company id; the read below takes no id and must come back
            // with the context's user id.
            Assert.True(await NotificationsController.Instance.SaveNotificationConfigAsync(config, SignedInServices.CompanyId));
            var read = await NotificationsController.Instance.GetNotificationConfigAsync();
            Assert.Equal(CytefenConnectContext.Instance.UserId, read.UserId);
            Assert.Equal(config, read.XmlConfiguration);
        }

        [Fact]
        public async Task A_pinned_folder_is_listed_after_OneDrive_and_unpinned_by_its_row_key()
        {
            // DeletePinnedFolderAsync below is given this same location to remove the pin.
            var folder = Tenant + "/sites/Sales/Shared Documents/Offers";
            var saved = await EmailTrackingApiHelper.SavePinnedFolderAsync(new PinnedFolderData
            {
                FolderName = "Offers", Location = folder, WebUrl = Tenant + "/sites/Sales", ParentLocation = Tenant + "/sites/Sales/Shared Documents", Icon = "sp_folder"
            }, Tenant);

            // refresh: true reads the quick-access list from the service again. A fixed first
            // entry comes before the saved pin.
            var pins = await QuickAccessController.Instance.GetPinnedFoldersAsync(refresh: true);
            Assert.Equal(new[] { "OneDrive", "Offers" }, pins.Select(p => p.DisplayName));
            // The listed pin carries the row key that the save returned, and its Location2 holds
            // the ParentLocation that was saved.
            Assert.Equal(saved.Result.RowKey, pins[1].RowKey);
            Assert.Equal(Tenant + "/sites/Sales/Shared Documents", pins[1].Location2);

            Assert.True(await PinnedFoldersController.Instance.DeletePinnedFolderAsync(folder));
            // After deletion only the fixed first entry is left.
            Assert.Equal(new[] { "OneDrive" }, (await QuickAccessController.Instance.GetPinnedFoldersAsync(refresh: true)).Select(p => p.DisplayName));
        }

        [Fact]
        public async Task Contacts_are_added_found_edited_merged_and_their_documents_follow_a_renamed_folder()
        {
            // The reply is JSON with camel-case names. The id is read as a string here and parsed
            // to int for the update and merge below.
            var added = JObject.Parse(await ContactsController.Instance.PostContactAsync(new ContactViewModel { FirstName = "Per", LastName = "Hansen", ListEmails = Addresses("per@fabrikam.test", "") }));
            var id = (string)added["id"];
            Assert.Equal("Hansen", (string)added["lastName"]);
            // The same address again is already stored: "true", and nothing is added.
            Assert.Equal("true", await ContactsController.Instance.PostContactAsync(new ContactViewModel { FirstName = "P", ListEmails = Addresses("PER@fabrikam.test") }));
            // A lower-case search on the last name finds exactly one contact, whose primary email
            // is the address as first saved, even though the duplicate post used upper case.
            Assert.Equal("per@fabrikam.test", (string)Assert.Single(JArray.Parse(await ContactsController.Instance.FindContactAsync("hansen")))["PrimaryEmail"]);

            // Posting with an existing Id updates that contact instead of adding one.
            // GetContactAsync then finds it by address, and its FullName joins the first name and
            // the new last name.
            await ContactsController.Instance.PostContactAsync(new ContactViewModel { Id = int.Parse(id), FirstName = "Per", LastName = "Hansen-Berg", ListEmails = Addresses("per@fabrikam.test") });
            Assert.Equal("Per Hansen-Berg", JsonConvert.DeserializeObject<Contact>(await ContactsController.Instance.GetContactAsync("per@fabrikam.test")).FullName);

            // A second contact for the same person is merged into the first.
            await ContactsController.Instance.PostContactAsync(new ContactViewModel { FirstName = "Per", LastName = "H", ListEmails = Addresses("per.h@fabrikam.test") });
            // The merge names the first contact's id and both addresses. Afterwards the second
            // address resolves to the first id, and the search below finds a single contact.
            Assert.True(await ContactsController.Instance.MergeContact(new ContactViewModel { Id = int.Parse(id), FirstName = "Per", LastName = "Hansen-Berg", ListEmails = Addresses("per.h@fabrikam.test", "per@fabrikam.test") }));
            Assert.Equal(id, JsonConvert.DeserializeObject<Contact>(await ContactsController.Instance.GetContactAsync("per.h@fabrikam.test")).Id);
            Assert.Single(JArray.Parse(await ContactsController.Instance.FindContactAsync("Per H")));
            await ContactsController.Instance.ActivateContactAsync(id);

            // A logged mail stored as the contact's document, then its folder renamed.
            var folder = Tenant + "/sites/Sales/Shared Documents/Offers";
            // The document's partition key is the contact id, and its row key is its full URL
            // under the folder.
            await ContactsController.Instance.SaveContactDocumentAsync(new ContactDocument { ClientId = UserCache.CustomerId, PartitionKey = id, RowKey = folder + "/Offer.msg", DocumentUrl = folder + "/Offer.msg", DocumentName = "Offer.msg", FolderUrl = folder });
            // Renames the folder to the same path with " 2026" appended. Both DocumentUrl and
            // FolderUrl of the stored document are checked below to have moved with it.
            Assert.True(await ContactsController.Instance.UpdateDocumentLocationAsync(folder, folder + " 2026", ""));
            // Reads the documents straight from the add-in API by customer id and contact id, not
            // through the controller, so the check sees what the service stored.
            var documents = JsonConvert.DeserializeObject<List<ContactDocument>>(await new HttpResponseUtilities(CytefenCommonConstants.ApiName.OutlookAddIn,
                "api/ContactDocument/GetContactDocumentsByPartitionKey/" + UserCache.CustomerId + "/" + id, SignedInServices.CompanyId).GetResponseAsStringAsync());
            Assert.Equal(folder + " 2026/Offer.msg", Assert.Single(documents).DocumentUrl);
            Assert.Equal(folder + " 2026", documents[0].FolderUrl);
        }

        [Fact]
        public async Task Companies_are_saved_and_found_and_the_user_joins_one_and_switches_to_it()
        {
            // An anonymous object is serialised to JSON and posted to the contact API's saveall
            // route; the reply's id is compared with the search result below.
            var company = JsonConvert.SerializeObject(new { CompanyName = "Northwind Traders", OrganizationNumber = "987654", TextField1 = "Oslo", ListEmailDomains = new[] { "northwind.test" } });
            var saved = JObject.Parse(await (await new HttpResponseUtilities(CytefenCommonConstants.ApiName.ContactApi, "api/company/saveall", SignedInServices.CompanyId).PostResponseAsync(company)).Content.ReadAsStringAsync());
            // The asserts below expect OrganizationNumber as DynamicField1 and TextField1 as
            // DynamicField2, following the order of this differentiator list.
            CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList = new[] { "OrganizationNumber", "TextField1" };

            var found = (JObject)Assert.Single(JArray.Parse(await CompanyController.FindCompanyAsync("northwind")));
            Assert.Equal((string)saved["id"], (string)found["Id"]);
            Assert.Equal("987654", (string)found["DynamicField1"]);
            // GetCompanyAsync returns a tuple of the matching companies and an error string; the
            // error is empty on success.
            var (byDomain, error) = await CompanyLinksController.Instance.GetCompanyAsync("northwind");
            Assert.Equal("Oslo", Assert.Single(byDomain).DynamicField2);
            Assert.Empty(error);

            // The companies the licence service keeps for the tenant: joined and switched to, the licence still refused.
            var licences = LicenseController.Instance;
            // GetLicenseAsync(true) gives the user id that the join and switch calls need, while
            // the licence itself stays refused.
            var userId = (await licences.GetLicenseAsync(true)).UserId;
            // The last argument 0 is the current customer id; two companies are offered to join.
            Assert.Equal(new[] { "Contoso", "Contoso Legal" }, (await licences.AvailableCompaniesToJoinAsync(UserCache.Email, Tenant, userId, 0)).UserCompanies.Select(c => c.Name));
            // Two joins in a row. The reply to the second lists customer ids 42 and 43, in the
            // order they were joined.
            await licences.JoinCompanyAsync(UserCache.Email, Tenant, 42, userId);
            var joined = await licences.JoinCompanyAsync(UserCache.Email, Tenant, 43, userId);
            Assert.Equal(new[] { 42, 43 }, joined.UserCompanies.Select(c => c.CustomerId));
            // With 42 as the current company, only the other company is offered for switching.
            Assert.Equal(new[] { "Contoso Legal" }, (await licences.AvailableCompaniesToSwitchAsync(UserCache.Email, Tenant, userId, 42)).UserCompanies.Select(c => c.Name));
            // Switching to 42 returns a licence that names that company, yet IsValid stays false.
            var switched = await licences.UpdateDefaultCompanyAsync(UserCache.Email, Tenant, 42, userId);
            Assert.Equal("Contoso", switched.CompanyName);
            Assert.False(switched.IsValid);
        }

        [Fact]
        public async Task Feedback_is_sent_and_the_newest_version_on_offer_is_found_and_downloaded()
        {
            File.WriteAllBytes(Path.Combine(SignedInServices.StateFolder, "versions", "2.10.0.0.exe"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(SignedInServices.StateFolder, "versions", "2.9.1.0.exe"), new byte[] { 9 });

            // Submits ratings 5 and 4 with a suggestion and a comment. The last entry of the
            // stored feedback list holds the suggestion.
            Assert.True(await FeedbackController.SubmitFeedbackValueAsync(User(), 5, 4, "More folders", "Fine"));
            Assert.Equal("More folders", (string)SignedInServices.Store.List("feedback").Last()["Suggestions"]);

            Assert.Equal(new Version(2, 10, 0, 0), (await SettingsController.Instance.GetLatestVersionNoAvailableOnTheCloudAsync(User())).Version);
            // ExeContent is base64 and decodes to the three bytes written for 2.10.0.0.
            Assert.Equal(new byte[] { 1, 2, 3 }, Convert.FromBase64String((await SettingsController.Instance.DownloadLatestVersionAsync()).ExeContent));
        }

        [Fact]
        public async Task With_the_services_down_cached_settings_still_answer_and_the_rest_fails_as_the_code_gives()
        {
            // Reads the settings once while the services are up, so the cache holds them before
            // the services go down.
            var user = User();
            var cached = await SettingsController.Instance.GetUserSettingsAsync(user.ClientId, user.UserId);

            // WhileDown runs the body with the services unreachable and hands back the body's
            // result, which the next test relies on; here the lambda just returns true.
            SignedInServices.WhileDown(() =>
            {
                // The cached read still returns the same XML, even though the service cannot
                // answer.
                Assert.Equal(cached.SettingXml, SettingsController.Instance.GetUserSettingsAsync(user.ClientId, user.UserId).GetAwaiter().GetResult().SettingXml);
                // Renewing the cache finds no settings and says so.
                Assert.Throws<ArgumentNullException>(() => SettingsController.Instance.InvalidateGetSaveUserSettingsCacheAsync(user.ClientId, user.UserId).GetAwaiter().GetResult());
                // While down, renewing the licence cache yields null, feedback returns false and
                // the notification config comes back with user id 0, all without throwing.
                Assert.Null(LicenseController.Instance.InvalidateGetSaveUserLicenseCacheAsync().GetAwaiter().GetResult());
                Assert.False(FeedbackController.SubmitFeedbackValueAsync(user, 1, 1, "", "").GetAwaiter().GetResult());
                Assert.Equal(0, NotificationsController.Instance.GetNotificationConfigAsync().GetAwaiter().GetResult().UserId);
                return true;
            });

            // The empty answer was not kept: the next read asks the service again.
            Assert.False(string.IsNullOrEmpty((await SettingsController.Instance.GetUserSettingsAsync(user.ClientId, user.UserId)).SettingXml));
        }

        [Fact]
        public void With_no_user_settings_cached_and_the_services_down_a_user_setting_reads_as_its_default()
        {
            // Writes the JSON literal null as the user's settings cache file, so no settings are
            // cached when the services go down.
            UserCache.Write(Azure.Base.Configuration.SettingsCacheFileName, "null", "user");

            // With nothing cached and nothing fetched, the setting reads as default(bool), which
            // is false.
            Assert.False(SignedInServices.WhileDown(() => SettingsController.Instance.GetUserSettingAsync<bool>("EnableAutoUpdate").GetAwaiter().GetResult()));
        }

        [Fact]
        public async Task Empty_answers_give_no_contact_and_empty_lists()
        {
            // An empty reply deserialises to a null contact, and a search with no match gives an
            // empty JSON array.
            Assert.Null(JsonConvert.DeserializeObject<Contact>(await ContactsController.Instance.GetContactAsync("nobody@nowhere.test")));
            Assert.Empty(JArray.Parse(await ContactsController.Instance.FindContactAsync("nobody by this name")));
            // Set here as well, so that this company lookup does not depend on another test having
            // set the list first. No match yields an empty list and an empty error.
            CytefenConnectSettings.Instance.CompanyDifferentiatorFieldList = new[] { "OrganizationNumber", "TextField1" };
            var (companies, error) = await CompanyLinksController.Instance.GetCompanyAsync("nowhere");
            Assert.Empty(companies);
            Assert.Empty(error);
        }
    }
}
