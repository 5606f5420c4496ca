using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.OutlookEmailParser;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.Connect.ViewModel;
using Cytefen.Location;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Xunit;
using Task = System.Threading.Tasks.Task;

// Mono loads the program's types racily when test classes run side by side (TypeLoadException): one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    /// <summary>
    /// The add-in's jobs on the product's web services where they touch no WPF type: the record of a logged mail and what is read back from it, the contacts' CSV export data.
    /// Signed in and served by the stand-ins (SignedInServices, linked from the controllers' tests).
    /// </summary>
    public class ServicesJobsTests
    {
        private const string Email = "ann@contoso.com";
        private const string CustomerId = "I0000042";
        private static readonly ApplicationClass Outlook;

        static ServicesJobsTests()
        {
            Configuration.UserAppDataFolder = Path.Combine(Path.GetTempPath(), "cytefen-addin-services-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Configuration.UserAppDataFolder);
            Controllers.Tests.SignedInServices.Start(Email, CustomerId);
            Outlook = new ApplicationClass(Email, "Ann");
        }

        [Fact]
        public async Task A_logged_mails_record_is_written_and_read_back_with_its_sync_status()
        {
            var session = (NameSpaceClass)Outlook.Session;
            var mail = new MailItemClass(session) { Subject = "Offer", Sender = new AddressEntryClass("Bob", "bob@fabrikam.test", "SMTP"), SentOn = DateTime.Now.AddMinutes(-1), ReceivedTime = DateTime.Now };
            ((PropertyAccessorClass)mail.PropertyAccessor).SetProperty("http://schemas.microsoft.com/mapi/proptag/0x1035001F", "<offer-" + Guid.NewGuid().ToString("N") + "@fabrikam.test>");
            ((PropertyAccessorClass)mail.PropertyAccessor).SetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E", "Received: from mx.fabrikam.test\r\nSubject: Offer");
            ((RecipientsClass)mail.Recipients).Add(new AddressEntryClass("Ann", Email, "SMTP"), OlMailRecipientType.olTo);
            mail.Move(session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            if (Globals.ThisAddIn == null)
            {
                Globals.ThisAddIn = (ThisAddIn)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ThisAddIn));
            }
            typeof(Microsoft.Office.Tools.Outlook.OutlookAddInBase).GetProperty("Application").SetValue(Globals.ThisAddIn, Outlook);

            // As the upload leaves it: the parsed mail, where it was logged and how.
            var parser = new EmailParser(() => Email, () => "Ann", () => session.MAPIOBJECT);
            var data = await parser.GetMailLogDataAsync(mail.CreateMailItemWrapper(), 15, new string[0]);
            var folder = Controllers.Tests.SignedInServices.TenantUrl + "/sites/Sales/Shared Documents/Offers";
            data.LogLocation = folder + "/Offer.msg";
            data.Location = new LocationObject("Sales", Controllers.Tests.SignedInServices.TenantUrl + "/sites/Sales", "Site") { SubLocation = new LocationObject("Offers", folder, "Folder") };
            data.SyncStatus = "UploadWithoutErrors";
            Assert.True(await EmailController.MailSavedCorrectly(parser, data));

            var logged = Assert.Single(await EmailController.GetEmailLoggedDataAsync(mail));
            Assert.Equal(folder + "/Offer.msg", logged.LogLocation);
            Assert.Equal(mail.ConversationID, logged.EmailData.ConversationId);

            // A sync error at the folder is kept on the record.
            await EmailController.UpdateEmailSyncStatusAsync(folder, "SyncError");
            Assert.Equal("SyncError", Assert.Single(await EmailController.GetEmailLoggedDataAsync(mail)).SyncStatus);

            // With the service down writing the record throws (the upload that logs the mail catches and logs it),
            // and reading gives nothing, the error logged.
            Controllers.Tests.SignedInServices.WhileDown(() =>
            {
                Assert.Throws<System.Net.Http.HttpRequestException>(() => EmailController.MailSavedCorrectly(parser, data).GetAwaiter().GetResult());
                Assert.Empty(EmailController.GetEmailLoggedDataAsync(mail).GetAwaiter().GetResult());
                return true;
            });
        }

        [Fact]
        public async Task The_contacts_export_reads_every_contact_and_company_in_the_shape_the_CSV_is_made_from()
        {
            await Controllers.ContactsController.Instance.PostContactAsync(new ContactViewModel { FirstName = "Eva", LastName = "Lund", ListEmails = new List<Emails> { new Emails { Email = "eva@lund.test" } }, ListAddresses = new List<Addresses> { new Addresses { Address = "Storgata 1", City = "Oslo" } } });

            var export = JsonConvert.DeserializeObject<ExportContact>(await new HttpResponseUtilities(CytefenCommonConstants.ApiName.CytefenIntelligentApi, "api/contact/GetAllContactDetails", CytefenConnectContext.Instance.ConnectedCompanyId).GetResponseAsStringAsync());

            var contact = export.ListContact.Single(c => c.LastName == "Lund");
            Assert.Equal("Oslo", Assert.Single(contact.ContactAddressesMapping).Addresses.City);
            Assert.Equal("eva@lund.test", Assert.Single(contact.ContactEmailsMapping).Emails.Email);
        }
    }
}
