/*
 * Reads and edits a local XML store of unlogged mail records kept in the user's app data folder.
 * GetUnloggedMailsXmlToList turns each Mail element into an UnloggedEmails item.
 * RemoveSelectedMail deletes Mail elements by MailId and writes the file back. Both methods reload
 * the file on every call and share no in-memory state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
   public static class NotificationController
    {
        public static List<UnloggedEmails> GetUnloggedMailsXmlToList()
        {
            var accountDetails = new List<UnloggedEmails>();
            try
            {
                var documentName = Configuration.UserAppDataFolder + "\\CytefenOutlookConfig.xml";
                // ToList builds the whole query before any item is added. So a missing file, a
                // Mail lacking a child element, or a SentOnDateTime that Convert.ToDateTime cannot
                // parse returns an empty list through the catch, never a partial one.
                foreach (var account in (from n in XDocument.Load(documentName).Descendants("Mail")
                    select
                         new
                         {
                             MailId = n.Element("MailId").Value,
                             SentTo = n.Element("SentTo").Value,
                             SentOn = n.Element("SentOn").Value,
                             SentOnDateTime = Convert.ToDateTime(n.Element("SentOnDateTime").Value),
                             Subject = n.Element("Subject").Value,
                             AttachmentCount = n.Element("AttachmentCount").Value
                         }).ToList())
                {
                    accountDetails.Add(new UnloggedEmails()
                    {
                        MailId = account.MailId,
                        AttachmentCount = account.AttachmentCount,
                        SentOn = account.SentOn,
                        SentOnDateTime = account.SentOnDateTime,
                        SentTo = account.SentTo,
                        Subject = account.Subject
                    });
                }
            }
            catch
            {
                // ignored
            }

            return accountDetails;
        }

        public static void RemoveSelectedMail(List<string> selectedMailIds)
        {
            var directory = Configuration.UserAppDataFolder;
            var document = XDocument.Load($"{directory}\\CytefenOutlookConfig.xml");

            foreach (var selectedMailId in selectedMailIds)
            {
                // Each id removes at most the first matching Mail, and ids that match nothing are
                // skipped. A Mail without a MailId element throws here, and this method has no
                // catch.
                var rmv = document.Descendants("Mail").FirstOrDefault(p => p.Element("MailId").Value == selectedMailId);
                if (rmv != null)
                    rmv.Remove();
            }

            // The file is written only once, after all removals, so an exception earlier leaves it
            // as it was.
            document.Save(directory + "\\CytefenOutlookConfig.xml");
        }
    }
}
