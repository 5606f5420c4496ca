/*
 * Runs EmailParser against a session built from ApplicationClass with the user's address and name.
 * The Mail helper builds each message with a message id, transport headers, a sender and To and Cc
 * recipients, then moves it into a folder. The parser reaches the user's address, display name and
 * MAPIOBJECT through delegates over that session. Tests then read log records and identifiers, tag
 * mails as logged and scan for unlogged ones, and export attachments and mail streams by EntryID.
 * xUnit creates a new class instance for each test, so every test starts with its own session and
 * Inbox.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.ServiceModel.Emails;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Cytefen.Connect.OutlookEmailParser.Tests
{
    /// <summary>The parser against the Outlook and Redemption stand-ins: a store with an Inbox the tests fill.</summary>
    public class EmailParserTests
    {
        /// <summary>
        /// MAPI property tags in PropertyAccessor's proptag form; the parser reads the internet
        /// message id and the transport headers through them.
        /// </summary>
        private const string MessageIdTag = "http://schemas.microsoft.com/mapi/proptag/0x1035001F";
        private const string HeadersTag = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";

        private readonly NameSpaceClass _session = (NameSpaceClass)new ApplicationClass("me@a.com", "Me Myself").Session;
        private readonly EmailParser _parser;

        public EmailParserTests()
        {
            // The lambdas read _session only when called, and the field initializer has already
            // set it before this body runs.
            _parser = new EmailParser(() => "me@a.com", () => "Me Myself", () => _session.MAPIOBJECT);
        }

        private MailItemClass Mail(string subject, DateTime received, MAPIFolder folder = null, string headers = null)
        {
            var mail = new MailItemClass(_session)
            {
                Subject = subject,
                Sender = new AddressEntryClass("Bob", "bob@b.com", "SMTP"),
                SentOn = received.AddMinutes(-1),
                ReceivedTime = received,
            };
            var accessor = (PropertyAccessorClass)mail.PropertyAccessor;
            accessor.SetProperty(MessageIdTag, "<" + subject + "@b.com>");
            // Only null gets the default headers with a Received line; an empty string is kept as
            // it is, which the outgoing test relies on.
            accessor.SetProperty(HeadersTag, headers ?? "Received: from mx.b.com\r\nSubject: " + subject);
            ((RecipientsClass)mail.Recipients).Add(new AddressEntryClass("Amy", "amy@c.com", "SMTP"), OlMailRecipientType.olTo);
            ((RecipientsClass)mail.Recipients).Add(new AddressEntryClass(new ExchangeUserClass("Carl", "Cee", "carl@c.com")), OlMailRecipientType.olCC);
            // The unlogged scan looks in folders, so every mail is filed in one.
            mail.Move(folder ?? _session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            return mail;
        }

        [Fact]
        public async Task LogRecordOfAReceivedMail()
        {
            var mail = Mail("Offer", DateTime.Now);
            mail.HTMLBody = "<a href=\"mailto:dan@d.com\">Dan</a> <img src=\"cid:image001.png@01D2\"> eve@e.com, dan@d.com; skip@me.com x.y@f.com";

            var data = await _parser.GetMailLogDataAsync(mail.CreateMailItemWrapper(), 15, new[] { "ME.com" });

            Assert.Equal("<Offer@b.com>", data.EmailData.MailId);
            // The default headers include a Received line, and this mail is expected to be
            // incoming.
            Assert.Equal(EmailDirection.Incoming, data.EmailData.EmailDirection);
            Assert.Equal("bob@b.com", data.EmailData.FromUser);
            // The sender's company is the domain part of the address.
            Assert.Equal("b.com", data.EmailData.FromUserCompany);
            Assert.Equal("amy@c.com", data.EmailData.ToUsers);
            Assert.Equal("carl@c.com", data.EmailData.CCUsers);
            Assert.Equal("Me Myself", data.LogUserName);
            Assert.Equal(22, data.EmailData.ConversationIndexHeader.Length);
            // Most mentioned first; the cid: image reference and the excluded domain are left out.
            Assert.Equal("dan@d.com", data.EmailData.MentionedUsers[0]);
            // Sorting makes the check independent of rank: these are the three mentioned addresses
            // that remain.
            Assert.Equal(new[] { "dan@d.com", "eve@e.com", "x.y@f.com" }, data.EmailData.MentionedUsers.OrderBy(m => m));
        }

        [Fact]
        public async Task MailIdentifiersAreMessageIdAndConversation()
        {
            var mail = Mail("Ids", DateTime.Now);

            var (identifier, conversation) = await _parser.GetMailIndentificatorsAsync(mail.CreateMailItemWrapper());

            Assert.Equal("<Ids@b.com>", identifier);
            // The conversation half of the pair is the mail's own ConversationID.
            Assert.Equal(mail.ConversationID, conversation);
        }

        [Fact]
        public async Task MentionedUsersAreCappedAtFifteenAndSentMailIsOutgoing()
        {
            // Empty headers (no Received line) lead to the mail being classed as outgoing below.
            var mail = Mail("Many", DateTime.Now, headers: "");
            mail.HTMLBody = string.Join(" ", Enumerable.Range(1, 20).Select(i => "user" + i + "@g.com"));

            // Passing 40 here does not lift the limit: 20 distinct addresses still give 15.
            var data = await _parser.GetMailLogDataAsync(mail.CreateMailItemWrapper(), 40);

            Assert.Equal(15, data.EmailData.MentionedUsers.Count);
            Assert.Equal(EmailDirection.Outgoing, data.EmailData.EmailDirection);
        }

        [Fact]
        public async Task TaggedMailIsLeftOutOfTheUnloggedScan()
        {
            var inbox = _session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            var projects = ((FolderClass)inbox).Folders.Add("Projects");
            var logged = Mail("Logged", DateTime.Now);
            // Of the four mails, Logged is tagged below and Old is ten days back; only Open (one
            // hour) and Nested (two days, in a subfolder) are expected back.
            Mail("Open", DateTime.Now.AddHours(-1));
            Mail("Nested", DateTime.Now.AddDays(-2), projects);
            Mail("Old", DateTime.Now.AddDays(-10));

            // Tagging is done by EntryID and must happen before the scan for the mail to be left
            // out.
            await _parser.TagMailAsLoggedAsync(logged.EntryID);
            var unlogged = await _parser.GetUnloggedEmailsFromOutlook();

            // Sorted by subject so the check does not depend on the order the scan finds folders
            // in.
            Assert.Equal(new[] { "Nested", "Open" }, unlogged.Select(u => u.EmailData.Subject).OrderBy(s => s));
            var open = unlogged.Single(u => u.EmailData.Subject == "Open");
            Assert.Equal("bob@b.com", open.EmailData.FromUser);
            Assert.Equal("amy@c.com", open.EmailData.ToUsers);
            Assert.Equal("carl@c.com", open.EmailData.CCUsers);
            // LogUserEmail comes from the first delegate passed to the parser.
            Assert.Equal("me@a.com", open.LogUserEmail);
        }

        [Fact]
        public async Task UnloggedScanReachesSubfoldersOfAQuietInbox()
        {
            var inbox = _session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            // The Inbox itself stays empty; the only mail is in its Projects subfolder.
            Mail("Nested", DateTime.Now, ((FolderClass)inbox).Folders.Add("Projects"));

            var unlogged = await _parser.GetUnloggedEmailsFromOutlook();

            Assert.Equal("Nested", Assert.Single(unlogged).EmailData.Subject);
        }

        [Fact]
        public async Task AttachmentsAreListedAndTheExportCanLeaveThemOut()
        {
            var mail = Mail("Files", DateTime.Now);
            // A unique temporary file, deleted at the end of the test.
            var file = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "quarterly");
            ((AttachmentsClass)mail.Attachments).Add(file);

            var attachment = Assert.Single(await _parser.GetAttachments(mail.EntryID));
            Assert.Equal(Path.GetFileName(file), attachment.Filename);
            Assert.Equal("quarterly", new StreamReader(attachment.FileStream).ReadToEnd());

            string full, bare;
            // The full export contains the headers and the attachment's file name; the export
            // without attachments keeps the headers but not the file name.
            using (var reader = new StreamReader(await _parser.GetEmailStreamAsync(mail.EntryID))) full = reader.ReadToEnd();
            using (var reader = new StreamReader(await _parser.GetEmailStreamNoAttachmentsAsync(mail.EntryID))) bare = reader.ReadToEnd();

            Assert.Contains("Subject: Files", full);
            Assert.Contains(Path.GetFileName(file), full);
            Assert.Contains("Subject: Files", bare);
            Assert.DoesNotContain(Path.GetFileName(file), bare);
            // The stored mail keeps its attachment.
            Assert.Equal(1, mail.Attachments.Count);
            File.Delete(file);
        }
    }
}
