/*
 * Declares the mail-side contract the connector works against. It reads a mail item into logging
 * data, identifiers, direction and sender or contact details. It fetches a stored message by entry
 * ID as a stream, with or without attachments, or fetches its attachments alone, and it tags a
 * mail as logged. Every member returns a Task. IEmailAttachment pairs an attachment's file name
 * with its content stream, as returned by GetAttachments.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Cytefen.ServiceModel.Emails;

namespace Cytefen.Connect.ClientInterfaces
{
    public interface IEmailParser
    {
        Task<(string Identifier, string ConversationTopic)> GetMailIndentificatorsAsync(IMailItem mailItem);
        Task<EmailLoggingData> GetMailInfoAsync(string entryId);
        Task<EmailLoggingData> GetMailLogDataAsync(IMailItem email, int maxUniqueUsers = 15, IEnumerable<string> excludedDomains = null, bool processMentionedUsers = true);
        Task<EmailDirection> GetMailDirectionAsync(IMailItem email);
        Task<(string Email, string FirstName, string LastName, string DisplayName)> GetSenderDetails(IMailItem mailItem);
        Task<(string Email, string FirstName, string LastName, string DisplayName)> GetContactDetails(IAddressEntry senderAddrEntry);
        Task<string> GetEmailName(string entryId);
        Task<Stream> GetEmailStreamAsync(string entryId);
        Task<Stream> GetEmailStreamNoAttachmentsAsync(string entryId);
        Task<IEnumerable<IEmailAttachment>> GetAttachments(string entryId);
        Task TagMailAsLoggedAsync(string entryId);
        Task<List<EmailLoggingData>> GetUnloggedEmailsFromOutlook();
    }

    public interface IEmailAttachment
    {
        string Filename { get; set; }
        Stream FileStream { get; set; }
    }
}
