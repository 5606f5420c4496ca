/*
 * Checks pane rules that run without WPF. DefaultValuesController turns the admin's
 * DefaultValuesXML into a dictionary keyed by TargetProperty, filled from the logged mail's data
 * or the contact. The AddOrUpdate extension overwrites an existing key and returns the dictionary
 * so calls chain. FavoriteList saves favourites to favorites.xml and reads them back.
 * EmailController.IsEmbeddedAttachment sorts a mail's attachments into embedded or not from their
 * properties and attachment type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Connect.Context;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.ServiceModel.Emails;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Tests
{
    // Rules of the pane's controllers and view models that run without WPF.
    public class PaneRulesTests
    {
        [Fact]
        public async Task DefaultMetadataOfALoggedMailComesFromItsPropertiesAsTheAdminSettingSays()
        {
            // CytefenConnectSettings.Instance is shared, so the old DefaultValuesXML is saved here
            // and put back in finally; otherwise later tests would run with this XML.
            var settings = CytefenConnectSettings.Instance;
            var before = settings.DefaultValuesXML;
            try
            {
                // Each DefaultValue names a TargetProperty and a source: MailProperty reads the
                // mail and ContactValue the contact. A MailProperty with an Incoming list gives
                // that list for incoming mail. The second Title entry reads an unknown property,
                // and the last entry has no TargetProperty at all.
                settings.DefaultValuesXML =
                    "<DefaultValues>" +
                    "<DefaultValue TargetProperty='Direction'><MailProperty SourceProperty='Direction' /></DefaultValue>" +
                    "<DefaultValue TargetProperty='MailDate'><MailProperty SourceProperty='EmailDate' /></DefaultValue>" +
                    "<DefaultValue TargetProperty='Contact'><ContactValue SourceProperty='ContactPerson' /></DefaultValue>" +
                    "<DefaultValue TargetProperty='Category'><MailProperty SourceProperty='Direction'><Incoming><Value>Inbox</Value><Value>Customer</Value></Incoming></MailProperty></DefaultValue>" +
                    "<DefaultValue TargetProperty='Title'><MailProperty SourceProperty='Title' /></DefaultValue>" +
                    "<DefaultValue TargetProperty='Title'><MailProperty SourceProperty='NoSuchProperty' /></DefaultValue>" +
                    "<DefaultValue><MailProperty SourceProperty='Title' /></DefaultValue>" +
                    "</DefaultValues>";
                var received = new DateTime(2024, 3, 1, 9, 30, 0);
                var mail = new EmailLoggingData();
                mail.EmailData.EmailDirection = EmailDirection.Incoming;
                mail.EmailData.ReceivedTime = received;
                // SentTime differs from ReceivedTime by five minutes, so the MailDate assertion
                // can tell which of the two was taken.
                mail.EmailData.SentTime = received.AddMinutes(-5);
                mail.EmailData.Subject = "Offer 42";

                // No contact in the register: the sender's name stands in.
                var context = DefaultValuesContextFactory.Create(null, mail, "Jane Doe", "jane@example.com");
                // Values are objects of the source's own type: Direction comes back as a string,
                // MailDate as a DateTime and Category as a list of strings.
                Dictionary<string, object> values = await DefaultValuesController.GetDefaultValuesAsync(context);

                Assert.Equal("Incoming", values["Direction"]);
                Assert.Equal(received, values["MailDate"]); // incoming mail is dated by receipt
                Assert.Equal("Jane Doe", values["Contact"]);
                Assert.Equal(new[] { "Inbox", "Customer" }, (IEnumerable<string>)values["Category"]);
                Assert.Equal("Offer 42", values["Title"]); // an empty default never overwrites a value
                // Five keys: Direction, MailDate, Contact, Category and Title, with the two Title
                // entries giving one key.
                Assert.Equal(5, values.Count); // no TargetProperty: no entry
            }
            finally
            {
                settings.DefaultValuesXML = before;
            }
        }

        [Fact]
        public void AddOrUpdateReplacesAnExistingKeyInsteadOfThrowing()
        {
            // AddOrUpdate is called on the IDictionary interface, which is why the variable is
            // typed that way.
            IDictionary<string, int> counts = new Dictionary<string, int>();

            // Each call returns the same dictionary, so the calls chain; the second "pdf" replaces
            // 1 with 2, and the count ends at 2.
            var returned = counts.AddOrUpdate("pdf", 1).AddOrUpdate("pdf", 2).AddOrUpdate("msg", 3);

            Assert.Same(counts, returned);
            Assert.Equal(2, counts["pdf"]);
            Assert.Equal(2, counts.Count);
        }

        [Fact]
        public void FavouritesAreSavedToTheFavouritesFileAndReadBack()
        {
            // FavoriteList reads and writes favorites.xml relative to the current directory, so
            // the test moves into a fresh temporary folder and restores the old directory in
            // finally.
            var previousDirectory = Environment.CurrentDirectory;
            var directory = Path.Combine(Path.GetTempPath(), "favourites-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                Environment.CurrentDirectory = directory;
                var location = new XElement("Location", new XElement("LocationUrl", "https://tenant.example/sites/a/Shared Documents"));
                var list = new FavoriteList();
                list.Add("Contracts", "sp_folder", location);
                // Removing what Add returned takes "Old" out of favorites.xml before the file is
                // read below, so only Contracts and the hand-added broken entry remain in it.
                var removed = list.Add("Old", "sp_folder", new XElement("Location", new XElement("LocationUrl", "https://tenant.example/sites/b")));
                removed.Remove();
                // An entry without a Location element is not a favourite.
                var file = XElement.Load("favorites.xml");
                file.Add(new XElement("Favorite", new XElement("Title", "Broken")));
                file.Save("favorites.xml");

                // A new list, so Load has to read the file and cannot reuse the first list's
                // entries.
                var loaded = new FavoriteList();
                loaded.Load();

                var favourite = Assert.Single(loaded);
                Assert.Equal("Contracts", favourite.Title);
                Assert.Equal("sp_folder", favourite.Icon);
                Assert.Equal("https://tenant.example/sites/a/Shared Documents", favourite.Location.Element("LocationUrl")?.Value);
                // Add was given no type or show-sites value, so both load back as null.
                Assert.Null(favourite.Type);
                Assert.Null(favourite.ShowSites);
            }
            finally
            {
                Environment.CurrentDirectory = previousDirectory;
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void OnlyInlineAndObjectAttachmentsCountAsEmbeddedButAttachedMessagesNever()
        {
            const string contentLocation = "http://schemas.microsoft.com/mapi/proptag/0x3713001E";
            const string attachFlags = "http://schemas.microsoft.com/mapi/proptag/0x37140003";
            var directory = Path.Combine(Path.GetTempPath(), "attachments-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // Writes a small file whose content is its own name and returns the path, for
                // Attachments.Add.
                string File(string name)
                {
                    var path = Path.Combine(directory, name);
                    System.IO.File.WriteAllText(path, name);
                    return path;
                }

                var outlook = new ApplicationClass("test.user@example.com", "Test User");
                var mail = new MailItemClass(outlook.GetNamespace("MAPI")) { Subject = "Report" };
                var attachments = (AttachmentsClass)mail.Attachments;
                var document = attachments.Add(File("report.pdf"));
                // Setting a content location on this attachment is what makes it count as inline.
                var inlineImage = attachments.Add(File("image001.png"));
                ((PropertyAccessorClass)inlineImage.PropertyAccessor).SetProperty(contentLocation, "image001.png@01D9");
                var renderedByFlags = attachments.Add(File("logo.gif"));
                ((PropertyAccessorClass)renderedByFlags.PropertyAccessor).SetProperty(attachFlags, 4);
                var oleObject = attachments.Add(File("chart.bin"), OlAttachmentType.olOLE);
                // An attached mail message is added as olEmbeddeditem, yet it is never counted as
                // embedded.
                var attachedMessage = attachments.Add(File("forwarded.msg"), OlAttachmentType.olEmbeddeditem);

                Assert.False(EmailController.IsEmbeddedAttachment(mail, document));
                Assert.True(EmailController.IsEmbeddedAttachment(mail, inlineImage));
                Assert.True(EmailController.IsEmbeddedAttachment(mail, renderedByFlags));
                Assert.True(EmailController.IsEmbeddedAttachment(mail, oleObject));
                Assert.False(EmailController.IsEmbeddedAttachment(mail, attachedMessage));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
