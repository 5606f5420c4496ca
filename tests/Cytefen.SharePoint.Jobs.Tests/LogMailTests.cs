/*
 * Builds mails in one Outlook session, logs each through LogAsync into a library folder, and
 * checks the upload statuses and the values written on the logged .msg item. The XML set in the
 * constructor maps the mail's Title to EmailSubject and its SenderAddress to EmailFrom. LogAsync
 * applies those mappings to each mail. The mail goes first in every status list, with its
 * attachments after it in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.OutlookEmailParser;
using Cytefen.LocationData.Abstraction.Extensions;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Cytefen.SharePoint.Jobs.Tests
{
    /// <summary>
    /// Logging mails: the Outlook stand-in's mail read by the add-in's EmailController.GettingMailDataAsync, saved with
    /// SaveAs and uploaded with its attachments through UploadFile, its metadata written from the mail's default values
    /// (DefaultValuesController over the settings' DefaultValuesXML) on the logged file's item.
    /// </summary>
    public class LogMailTests
    {
        /// <summary>
        /// One static session serves every test: the mails Mail builds, the inbox they move into
        /// and the MAPI object handed to the parser all come from it.
        /// </summary>
        private static readonly NameSpaceClass Session = (NameSpaceClass)new ApplicationClass("ada@cytefen.test", "Ada Lovelace").Session;

        public LogMailTests()
        {
            StandIn.Ensure();
            // Each DefaultValue names a target field on the logged item and the mail property that
            // fills it. LogAsync skips targets the folder's list lacks.
            CytefenConnectSettings.Instance.DefaultValuesXML =
                "<DefaultValues><DefaultValue TargetProperty='EmailSubject'><MailProperty SourceProperty='Title' /></DefaultValue>" +
                "<DefaultValue TargetProperty='EmailFrom'><MailProperty SourceProperty='SenderAddress' /></DefaultValue></DefaultValues>";
        }

        private static MailItemClass Mail(string subject, params string[] attachments)
        {
            var mail = new MailItemClass(Session) { Subject = subject, Body = "Body of " + subject, Sender = new AddressEntryClass("Bob", "bob@customer.test", "SMTP"), ReceivedTime = DateTime.Now };
            ((PropertyAccessorClass)mail.PropertyAccessor).SetProperty("http://schemas.microsoft.com/mapi/proptag/0x1035001F", "<" + Guid.NewGuid() + "@customer.test>");
            ((PropertyAccessorClass)mail.PropertyAccessor).SetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E", "Received: from mx.customer.test\r\nSubject: " + subject);
            ((RecipientsClass)mail.Recipients).Add(new AddressEntryClass("Ada Lovelace", "ada@cytefen.test", "SMTP"), OlMailRecipientType.olTo);
            // Attachments.Add takes a path, so each attachment is first written as a file under
            // StandIn.Folder.
            foreach (var name in attachments)
            {
                var path = Path.Combine(StandIn.Folder, name);
                File.WriteAllText(path, "Attachment " + name);
                ((AttachmentsClass)mail.Attachments).Add(path);
            }
            mail.Move(Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            return mail;
        }

        /// <summary>Uploads the mail and its attachments into the folder, then writes the mail's default values on the mail's file.</summary>
        private static async Task<List<IUploadStatus>> LogAsync(MailItemClass mail, string folderUrl)
        {
            // The parser gets the user's email, name and MAPI object through delegates. The email
            // is the one StandIn put in the context at start.
            var parser = new EmailParser(() => CytefenConnectContext.Instance.UserEmailId, () => "Ada Lovelace", () => Session.MAPIOBJECT);
            var mailData = await EmailController.GettingMailDataAsync(mail, parser);
            // The defaults context is built from the parsed logging data plus the sender's name
            // and address. It yields target-field and value pairs.
            var defaults = await DefaultValuesController.GetDefaultValuesAsync(
                DefaultValuesContextFactory.Create(null, mailData.emailLoggingData, mail.SenderName, mail.SenderEmailAddress));

            var upload = new UploadFile();
            // The mail is saved to a GUID-named path so that mails sharing a subject never collide
            // on disk. The upload then names the file after the subject.
            var mailPath = Path.Combine(StandIn.Folder, Guid.NewGuid() + ".msg");
            mail.SaveAs(mailPath);
            // The mail is uploaded before its attachments so that statuses[0] is its status, which
            // the metadata step below relies on.
            var statuses = new List<IUploadStatus> { await upload.UploadSingleFileAsync(folderUrl, mail.Subject + ".msg", null, mailPath) };
            foreach (Attachment attachment in mail.Attachments)
            {
                // Each attachment is saved to its own GUID path and uploaded under its original
                // FileName.
                var attachmentPath = Path.Combine(StandIn.Folder, Guid.NewGuid().ToString());
                attachment.SaveAsFile(attachmentPath);
                statuses.Add(await upload.UploadSingleFileAsync(folderUrl, attachment.FileName, null, attachmentPath));
            }

            // The item is looked up from the URL in the mail's upload status, so metadata goes on
            // the .msg and not on the attachments.
            var fileInformation = new SharePointLocationInformation(statuses[0].FullUrlToFile);
            var file = await (await StandIn.DataSourcesAsync()).GetDataSourceByLocationInformation(fileInformation).GetContainerLocationItem(fileInformation);
            // Only defaults that have a value and a matching field in the target list are set. In
            // Cases, neither mapped field exists, so neither is written.
            foreach (var value in defaults.Where(d => d.Value != null && file.FieldValues.ContainsKey(d.Key)))
                await file.FieldValues[value.Key].SetValue(value.Value);
            // All set values are sent together in this one save.
            await file.SaveHandlerItem();
            return statuses;
        }

        [Fact]
        public async Task AMailIsLoggedWithItsAttachmentsAndItsMetadataIsReadBack()
        {
            var folderUrl = StandIn.Documents + "/Offers";
            // Two attachments give three statuses, the mail first, which the FileName order check
            // below relies on.
            var statuses = await LogAsync(Mail("Offer for Bob", "price list.txt", "terms.txt"), folderUrl);

            Assert.All(statuses, s => Assert.Equal(BaseTypes.UploadStatus.Created, s.Status));
            Assert.Equal(new[] { "Offer for Bob.msg", "price list.txt", "terms.txt" }, statuses.Select(s => s.FileName));
            // The file on disk is checked for the subject text, showing that the saved mail's
            // content was uploaded and not just a file with its name.
            Assert.Contains("Subject: Offer for Bob", File.ReadAllText(StandIn.OnDisk(folderUrl + "/Offer for Bob.msg")));

            var logged = new SharePointLocationInformation(folderUrl + "/Offer for Bob.msg");
            var item = await (await StandIn.DataSourcesAsync()).GetDataSourceByLocationInformation(logged).GetContainerLocationItem(logged);
            // EmailSubject comes from the mail's Title and EmailFrom from its sender address, as
            // the constructor's XML maps them.
            Assert.Equal("Offer for Bob", await item.FieldValues["EmailSubject"].GetValue());
            Assert.Equal("bob@customer.test", await item.FieldValues["EmailFrom"].GetValue());
        }

        [Fact]
        public async Task SeveralMailsAreLoggedIntoOneFolderAndARequiredFieldLeftEmptyIsReported()
        {
            // Cases has a required Customer field that none of the defaults fills.
            var folderUrl = StandIn.Sales + "/Cases";
            var statuses = new List<IUploadStatus>();
            foreach (var subject in new[] { "First", "Second", "Third" })
                statuses.AddRange(await LogAsync(Mail(subject), folderUrl));

            // Mails without attachments give one status each, three in all. Each upload reports
            // MissingMetaDataFile and names the single empty required field, while the file itself
            // stays in the folder.
            Assert.All(statuses, s => Assert.Equal(BaseTypes.UploadStatus.MissingMetaDataFile, s.Status));
            Assert.All(statuses, s => Assert.Equal("Customer", s.EmptyRequiredFields.Single().Name));
            Assert.True(File.Exists(StandIn.OnDisk(folderUrl + "/Third.msg")));
        }
    }
}
