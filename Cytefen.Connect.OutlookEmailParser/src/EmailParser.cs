/*
 * Reads Outlook messages through two routes: the Outlook object model on mail items, and a
 * Redemption RDO session opened lazily for entry-ID lookups. From these it builds identifiers,
 * logging records, sender or contact details and .msg file streams. Logging records combine
 * message properties, recipient lists split into To, CC and BCC, and optionally the addresses
 * counted in the HTML body. The user property "CytefenIsLogged" is shared state between methods:
 * TagMailAsLoggedAsync writes "1" into it, and the inbox scan in GetUnloggedEmailsFromOutlook
 * skips every message whose value is "1". Resolved Exchange SMTP addresses are cached process-wide
 * by address entry ID.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.ServiceModel.Emails;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Toolkit.Diagnostics;
using Microsoft.VisualStudio.Threading;
using Redemption;
using AddressEntry = Microsoft.Office.Interop.Outlook.AddressEntry;
using Exception = System.Exception;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace Cytefen.Connect.OutlookEmailParser
{
    public class EmailParser : IEmailParser
    {
        /// <summary>
        /// Static, so every EmailParser instance shares it; keyed by AddressEntry.ID and holding
        /// the lookup Task rather than the string, so callers asking for the same ID at once await
        /// one lookup and later callers get the finished result without another Exchange query.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task<string>> AddressEntryToEmailCache = new ConcurrentDictionary<string, Task<string>>();

        #region Constructor and Private data

        /// <summary>
        /// Lazy with default thread safety, so the RDO session is built once, on the first read of
        /// Session, and the MAPI object delegate is not invoked until then.
        /// </summary>
        private readonly Lazy<RDOSession> _lazySession;
        private readonly Func<string> _getCurrentUserEmail;
        private readonly Func<string> _getCurrentUserName;

        private RDOSession Session => _lazySession.Value;

        /// <summary>
        /// This overload does not set _getCurrentUserName, so it stays null.
        /// </summary>
        public EmailParser(Func<string> getCurrentUserEmail, Func<object> mapi)
        {
            _getCurrentUserEmail = getCurrentUserEmail;
            _lazySession = new Lazy<RDOSession>(() =>
            {
                var session = RedemptionLoader.new_RDOSession();
                session.MAPIOBJECT = mapi();
                return session;
            });
        }

        /// <summary>
        /// The getSession delegate must return the MAPI object that Redemption attaches to via
        /// MAPIOBJECT; it is called once, when Session is first used.
        /// </summary>
        public EmailParser(Func<string> getCurrentUserEmail, Func<string> getCurrentUserName, Func<object> getSession)
        {
            _getCurrentUserEmail = getCurrentUserEmail;
            _getCurrentUserName = getCurrentUserName;
            _lazySession = new Lazy<RDOSession>(() =>
            {
                var session = RedemptionLoader.new_RDOSession();
                session.MAPIOBJECT = getSession();
                return session;
            });
        }
        #endregion

        /// <summary>
        /// Returns (null, null) for a null item or when reading throws; otherwise the first value
        /// is the message-ID property and the second is the Outlook ConversationID on the fast
        /// path, or the RDO ConversationTopic when the fallback runs.
        /// </summary>
        public Task<(string Identifier, string ConversationTopic)> GetMailIndentificatorsAsync(IMailItem mailItem)
        {
            if (mailItem == null)
            {
                return Task.FromResult<(string Identifier, string ConversationTopic)>((null, null));
            }

            //We need to use the MailItem directly otherwise we get very slow long replies when getting the mail email identifier.
            //We would need to use the Redemption object to get message from Id but retrieving the data takes too long.
            var olMailItem = OutlookMapiWorkaroundExtensions.TryGetMailItem(mailItem);
            try
            {
                var accessor = olMailItem.PropertyAccessor;

                var emailIdentifier = accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x1035001F") as string;
                var conversationTopic = olMailItem.ConversationID;

                //Appparently using the property alone does not release the COM object.
                TryMarshalRelease(accessor);

                // We also need to do some magic with Redemption to get the InternetMessageId if it cant be got from mail.PropertyAccessor
                // The reason why this isnt the main way to get the message Id is because it is 30+times slower to use Redemption..
                if (string.IsNullOrWhiteSpace(emailIdentifier))
                {
                    // These two flags are OR-ed into the third argument of GetMessageFromID so the
                    // opened message includes its transport headers and body.
                    const int rdoGetTransportHeaders = 0x00000200;
                    const int rdoGetBody = 0x00000010;
                    var mail = Session.GetMessageFromID(olMailItem.EntryID, null, rdoGetTransportHeaders | rdoGetBody);
                    emailIdentifier = mail["http://schemas.microsoft.com/mapi/proptag/0x1035001F"]?.ToString();
                    conversationTopic = mail.ConversationTopic;
                }

                // Task.FromResult wraps a value computed synchronously; the method never actually
                // awaits.
                return Task.FromResult<(string, string)>((emailIdentifier, conversationTopic));
            }
            catch(Exception mailReadException)
            {
                LoggerHelpSingleton.Instance.LogError($"Error parcing email, message {mailReadException}", mailReadException);
            }

            return Task.FromResult<(string, string)>((null, null));
        }

        /// <summary>
        /// Returns Incoming whenever the header text contains "received:" in any letter case, e.g.
        /// "Received: from host..." gives Incoming; a null header or one without that line gives
        /// Outgoing.
        /// </summary>
        private static EmailDirection ParseEmailHeaderAndGetDirection(string transportHeader)
        {
            var result = false;

            var lowerHeader = transportHeader?.ToLower();
            if (lowerHeader != null)
            {
                // Identify first received header
                result = lowerHeader.Contains("received:");
            }

            return result ? EmailDirection.Incoming : EmailDirection.Outgoing;
        }

        /// <summary>
        /// Returns a null task result for a null or empty ID; any failure opening the message or
        /// reading Subject is rethrown as IOException carrying the original as InnerException.
        /// </summary>
        public Task<string> GetEmailName(string entryId)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                return Task.FromResult<string>(null);
            }

            string emailName;

            try
            {
                var message = Session.GetMessageFromID(entryId, Type.Missing, Type.Missing);
                emailName = message.Subject;
            }
            catch (Exception e)
            {
                throw new IOException("Error getting email name from Outlook, Message: " + e.Message, e);
            }

            return Task.FromResult(emailName);
        }

        /// <summary>
        /// Same as GetEmailStreamAsync except the saved copy has its attachments cleared before
        /// writing.
        /// </summary>
        public Task<Stream> GetEmailStreamNoAttachmentsAsync(string entryId)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                return Task.FromResult<Stream>(null);
            }

            Stream stream;

            try
            {
                var emailPath = SaveEmailAndReturnFullPath(entryId, true);
                // DeleteOnClose removes the temp file when the returned stream is disposed, so the
                // caller owns the stream and must dispose it to clean up; FileShare.Delete lets
                // that deletion proceed while it is open.
                stream = new FileStream(emailPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete, 4096, FileOptions.DeleteOnClose);
            }
            catch (Exception e)
            {
                throw new IOException("Error getting email from Outlook, does the application have access to the temp folder ?, Message: " + e.Message, e);
            }

            return Task.FromResult(stream);
        }

        /// <summary>
        /// Unlike the other entry-ID methods, a null ID throws instead of returning null, and an
        /// empty ID is passed on to GetMessageFromID.
        /// </summary>
        public Task<IEnumerable<IEmailAttachment>> GetAttachments(string entryId)
        {
            if (entryId == null)
            {
                throw new ArgumentNullException(nameof(entryId));
            }

            var attachmentsList = new List<IEmailAttachment>();
            try
            {
                var message = Session.GetMessageFromID(entryId, Type.Missing, Type.Missing);

                var attachments = message.Attachments;
                if (attachments != null && attachments.Count > 0)
                {
                    // Redemption collections are 1-based, so the loop runs from 1 to Count
                    // inclusive.
                    for (var i = 1; i <= attachments.Count; ++i)
                    {
                        var curAttachment = attachments.Item(i);
                        if (curAttachment != null)
                        {
                            // Null entries are skipped; each kept attachment pairs its file name
                            // with its AsStream value.
                            attachmentsList.Add(new EmailAttachment(curAttachment.FileName, curAttachment.AsStream));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new IOException("Error reading attachment from mail, Message: " + e.Message, e);
            }

            return Task.FromResult<IEnumerable<IEmailAttachment>>(attachmentsList);
        }

        /// <summary>
        /// Saves the full message, attachments included, as a Unicode .msg in the temp folder and
        /// returns a read-only stream over it.
        /// </summary>
        public Task<Stream> GetEmailStreamAsync(string entryId)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                return Task.FromResult<Stream>(null);
            }

            Stream stream;

            try
            {
                var emailPath = SaveEmailAndReturnFullPath(entryId, false);
                stream = new FileStream(emailPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete, 4096, FileOptions.DeleteOnClose);
            }
            catch (Exception e)
            {
                throw new IOException("Error getting email from Outlook, does the application have access to the temp folder ?, Message: " + e.Message, e);
            }

            return Task.FromResult(stream);
        }

        /// <summary>
        /// Shared by both stream methods: opens the message by entry ID and writes it with SaveAs
        /// as Unicode .msg to a fresh GUID-named path under the temp folder, then returns that
        /// path.
        /// </summary>
        private string SaveEmailAndReturnFullPath(string entryId, bool clearAttachments)
        {
            var message = Session.GetMessageFromID(entryId, Type.Missing, Type.Missing);
            var emailPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (clearAttachments)
            {
                // Clears the attachments on the opened message object before SaveAs, so the
                // written file carries none.
                message.Attachments.Clear();
            }

            ((IRDOMail)message).SaveAs(emailPath, rdoSaveAsType.olMSGUnicode);
            return emailPath;
        }

        /// <summary>
        /// Failures are logged and swallowed, so callers get a null result both for an empty ID and
        /// for a message that cannot be read.
        /// </summary>
        public Task<EmailLoggingData> GetMailInfoAsync(string entryId)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                return Task.FromResult<EmailLoggingData>(null);
            }

            EmailLoggingData loggingData = null;

            try
            {
                const int rdoGetTransportHeaders = 0x00000200;
                const int rdoGetBody = 0x00000010;

                // Opens with transport headers and body requested, because GetLoggingData reads
                // the transport header to decide direction.
                var message = Session.GetMessageFromID(entryId, null, rdoGetTransportHeaders | rdoGetBody);
                loggingData = GetLoggingData(message);
            }
            catch (Exception mailReadException)
            {
                LoggerHelpSingleton.Instance.LogError($"Error parcing email, message {mailReadException}", mailReadException);
            }
            return Task.FromResult(loggingData);
        }

        /// <summary>
        /// Builds a logging record from an Outlook mail item, resolving sender and recipient
        /// addresses through the cached lookup. Any exception is logged, and the method returns
        /// whatever loggingData holds at that point: null if construction failed, or the partly
        /// filled record if a later step threw.
        /// </summary>
        public async Task<EmailLoggingData> GetMailLogDataAsync(IMailItem mailItem, int maxUniqueUsers = 15, IEnumerable<string> excludedDomains = null, bool processMentionedUsers = true)
        {
            var email = OutlookMapiWorkaroundExtensions.TryGetMailItem(mailItem);
            LoggerHelpSingleton.Instance.LogInformation($"Entered GetMailLogDataAsync");

            EmailLoggingData loggingData = null;

            try
            {
                var emailIdentifier = email.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x1035001F");
                var transportHeaderMail = email.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E")?.ToString();

                // The awaits inside this initializer run in order; FromUser waits on the sender
                // lookup before the remaining properties are assigned.
                loggingData = new EmailLoggingData
                {
                    EmailData =
                    {
                        MailId = emailIdentifier,
                        EntryId = email.EntryID,
                        ConversationId = email.ConversationID,
                        ConversationTopic = email.ConversationTopic,
                        ConversationIndex = email.ConversationIndex,
                        Subject = email.Subject,
                        SentTime = email.SentOn,
                        EmailDirection = ParseEmailHeaderAndGetDirection(transportHeaderMail),
                        FromUser = await GetEmailAddressAsync(email.Sender),
                        ReceivedTime = email.ReceivedTime,
                    },
                    LogTime = DateTime.UtcNow,
                    LogUserEmail = _getCurrentUserEmail.Invoke(),
                    LogUserName = _getCurrentUserName.Invoke(),
                };

                // Splits the conversation index string: for an index of 44 characters, characters
                // 0–21 become ConversationIndexHeader and characters 22–26 become
                // ConversationIndexMail; a length of 23 to 26 sets only the header.
                if (!string.IsNullOrWhiteSpace(email.ConversationIndex) && email.ConversationIndex.Length > 22)
                {
                    loggingData.EmailData.ConversationIndexHeader = email.ConversationIndex.Substring(0, 22);
                    if (email.ConversationIndex.Length >= 27)
                    {
                        loggingData.EmailData.ConversationIndexMail = email.ConversationIndex.Substring(22, 5);
                    }
                }

                if (!string.IsNullOrWhiteSpace(loggingData.EmailData.FromUser)
                    && loggingData.EmailData.FromUser.IndexOf("@", StringComparison.Ordinal) > 0
                    && loggingData.EmailData.FromUser.IndexOf("@", StringComparison.Ordinal) < loggingData.EmailData.FromUser.Length)
                {
                    loggingData.EmailData.FromUserCompany = loggingData.EmailData.FromUser.Substring(loggingData.EmailData.FromUser.IndexOf("@", StringComparison.Ordinal) + 1);
                }

                var toEmails = string.Empty;
                var ccEmails = string.Empty;
                var bccEmails = string.Empty;
                // Outlook Recipients is 1-based; each recipient is appended to one of three ";
                // "-separated strings according to its type, and types other than To, CC and BCC
                // are dropped.
                for (var j = 1; j <= email.Recipients.Count; ++j)
                {
                    var recipient = email.Recipients[j];
                    var recipientAccessor = recipient.PropertyAccessor;
                    dynamic recipientAddress = recipientAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");

                    // The resolved address wins; the property value read just above is used only
                    // when resolution gives null or empty.
                    var recipientEmail = await GetEmailAddressAsync(recipient.AddressEntry);
                    if (string.IsNullOrEmpty(recipientEmail))
                    {
                        recipientEmail = recipientAddress;
                    }

                    switch (recipient.Type)
                    {
                        case (int)OlMailRecipientType.olTo:
                            toEmails += recipientEmail + "; ";
                            break;
                        case (int)OlMailRecipientType.olCC:
                            ccEmails += recipientEmail + "; ";
                            break;
                        case (int)OlMailRecipientType.olBCC:
                            bccEmails += recipientEmail + "; ";
                            break;
                    }
                }

                loggingData.EmailData.ToUsers = toEmails.Trim().Trim(';');
                loggingData.EmailData.CCUsers = ccEmails.Trim().Trim(';');
                loggingData.EmailData.BCCUsers = bccEmails.Trim().Trim(';');

                // Parses the HTML body of the same item, not the plain text.
                if (processMentionedUsers)
                {
                    var mentionedUsers = GetMentionedUsers(mailItem, maxUniqueUsers, excludedDomains);
                    loggingData.EmailData.MentionedUsers = mentionedUsers;
                }
            }
            catch (Exception mailReadException)
            {
                LoggerHelpSingleton.Instance.LogError($"Error parsing email, message {mailReadException}", mailReadException);
            }

            return loggingData;
        }

        /// <summary>Get a list of mentioned users based on the email doby.</summary>
        /// <param name="mailItem">Optional The mail item.</param>
        /// <param name="excludedDomains">Optional excluded email domains</param>
        /// <param name="maxUniqueUsers">the max unique users to be returned</param>
        /// <returns>A list of email address as string.</returns>
        /// <remarks>
        /// We limit the mentioned users to be 15 becasue email loggings
        /// with too many emails are not usefull and slow down the java api database.
        /// Taking processing time also into consideration
        /// </remarks>
        private static IReadOnlyList<string> GetMentionedUsers(IMailItem mailItem, int maxUniqueUsers = 15, IEnumerable<string> excludedDomains = null)
        {
            // A null item throws here, but inside GetMailLogDataAsync that exception is caught and
            // logged like any other.
            if (mailItem == null)
            {
                throw new ArgumentNullException(nameof(mailItem));
            }

            return GetMentionedUsers(OutlookMapiWorkaroundExtensions.TryGetMailItem(mailItem).HTMLBody, maxUniqueUsers, excludedDomains);
        }

        /// <summary>Get a list of mentioned users based on the email doby.</summary>
        /// <param name="mailBody">Optional The mail body.</param>
        /// <param name="excludedDomains">Optional excluded email domains</param>
        /// <param name="maxUniqueUsers">the max unique users to be returned</param>
        /// <returns>A list of email address as string.</returns>
        /// <remarks>
        /// We limit the mentioned users to be 15 becasue email loggings
        /// with too many emails are not usefull and slow down the java api database.
        /// Taking processing time also into consideration
        /// </remarks>
        private static IReadOnlyList<string> GetMentionedUsers(string mailBody, int maxUniqueUsers = 15, IEnumerable<string> excludedDomains = null)
        {
            // Empty or whitespace bodies give an empty list without compiling the regex.
            if (string.IsNullOrWhiteSpace(mailBody))
            {
                return Array.Empty<string>();
            }

            // Bodies over 100000 characters are cut to their first 99999, so an address straddling
            // the cut point is lost or shortened.
            if (mailBody.Length > 100000)
            {
                mailBody = mailBody.Substring(0, 99999);
            }

            // Domain exclusion ignores case, so an excluded "Corp.Example" also removes addresses
            // at "corp.example".
            var excludedDomainsSet = new HashSet<string>(excludedDomains ?? Enumerable.Empty<string>(), StringComparer.InvariantCultureIgnoreCase);
            var mentionedUsers = new List<string>();
            // Clamps the limit to 0–15: -3 becomes 0 and yields an empty list, 20 becomes 15.
            maxUniqueUsers = maxUniqueUsers < 0 ? 0 : maxUniqueUsers;
            maxUniqueUsers = maxUniqueUsers > 15 ? 15 : maxUniqueUsers;

            try
            {
                var uniqueEmailAddresses = new Dictionary<string, int>();
                // Lookbehinds require a match to start at the beginning, after a character that is
                // not a word character or one of ".+-", or right after "mailto:", and forbid a
                // preceding "cid:" so inline image references are not counted.
                var mailSearchRegex = new Regex("(?<=^|[^\\w.+-]|mailto:)(?<!cid:)\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*", RegexOptions.Compiled);
                foreach (Match currentMatch in mailSearchRegex.Matches(mailBody))
                {
                    if (uniqueEmailAddresses.ContainsKey(currentMatch.Value))
                    {
                        var currentRepetitions = Convert.ToInt32(uniqueEmailAddresses[currentMatch.Value]);
                        uniqueEmailAddresses[currentMatch.Value] = ++currentRepetitions;
                    }
                    else
                    {
                        uniqueEmailAddresses.Add(currentMatch.Value, 1);
                    }
                }

                var filteredEmails = uniqueEmailAddresses.ToList().OrderByDescending(kv => kv.Value).Select(kv => kv.Key).ToList();

                if (excludedDomainsSet.Any() && filteredEmails.Any())
                {
                    // The domain compared is the text after the first '@', matched against the
                    // whole domain only, so excluding "x.com" does not exclude "mail.x.com".
                    filteredEmails = filteredEmails.Where(email => !string.IsNullOrWhiteSpace(email) && !excludedDomainsSet.Contains(email.Split('@')[1])).ToList();
                }

                // The cap is applied after exclusion, so excluded addresses never use up any of
                // the slots.
                mentionedUsers = filteredEmails.Take(maxUniqueUsers).ToList();
            }
            catch (Exception e)
            {
                // On failure the list is still the empty one created above, since mentionedUsers
                // is assigned only after all steps succeed.
                LoggerHelpSingleton.Instance.LogError(e.ToString());
            }

            return mentionedUsers;
        }

        /// <summary>
        /// Reads only the transport header property; the TryGetMailItem call sits outside the try,
        /// so only header read failures are caught.
        /// </summary>
        public Task<EmailDirection> GetMailDirectionAsync(IMailItem mailItem)
        {
            var email = OutlookMapiWorkaroundExtensions.TryGetMailItem(mailItem);
            // Incoming is the fallback when the header read throws, while a missing header still
            // yields Outgoing through ParseEmailHeaderAndGetDirection.
            var emailDirection = EmailDirection.Incoming;
            try
            {
                var transportHeaderMail = email.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E")?.ToString();
                emailDirection = ParseEmailHeaderAndGetDirection(transportHeaderMail);
            }
            catch (Exception mailReadException)
            {
                LoggerHelpSingleton.Instance.LogError($"Error parcing email, message {mailReadException}", mailReadException);
            }
            return Task.FromResult(emailDirection);
        }

        /// <summary>
        /// Returns empty strings for any field not filled; for a non-Exchange sender, LastName
        /// stays empty and both FirstName and DisplayName receive the full Name.
        /// </summary>
        public Task<(string Email, string FirstName, string LastName, string DisplayName)> GetSenderDetails(IMailItem mailItem)
        {
            var email = OutlookMapiWorkaroundExtensions.TryGetMailItem(mailItem);
            var firstName = string.Empty;
            var lastName = string.Empty;
            var emailAddress = string.Empty;
            var displayName = string.Empty;

            //The 'Sender' property of the MailItem object refers to the sender of the item, whereas the 'SenderName' and 'SenderEmailAddress' properties actually return the properties of the *current user*.
            var sender = email.Sender;
            // For address entries of type "EX", the Exchange user record supplies the primary SMTP
            // address and split names; if GetExchangeUser returns null, every field stays empty.
            if (sender.Type == "EX")
            {
                var exchangeUser = sender.GetExchangeUser();
                if (exchangeUser != null)
                {
                    emailAddress = exchangeUser.PrimarySmtpAddress;
                    firstName = exchangeUser.FirstName;
                    lastName = exchangeUser.LastName;
                    // Falls back to "Last, First" when Name is blank, collapsing one double space,
                    // e.g. LastName "Doe" and FirstName " Ann" give "Doe, Ann".
                    displayName = !string.IsNullOrWhiteSpace(exchangeUser.Name) ? exchangeUser.Name : (exchangeUser.LastName + ", " + exchangeUser.FirstName).Replace("  ", " ");
                }
            }
            else
            {
                emailAddress = sender.Address;
                firstName = sender.Name;
                displayName = sender.Name;
            }

            return Task.FromResult((emailAddress, firstName, lastName, displayName));
        }

        /// <summary>
        /// Mirrors GetSenderDetails but starts from an address entry unwrapped through
        /// TryGetAddressEntry instead of a mail sender.
        /// </summary>
        public Task<(string Email, string FirstName, string LastName, string DisplayName)> GetContactDetails(IAddressEntry addressEntry)
        {
            var addEntry = OutlookMapiWorkaroundExtensions.TryGetAddressEntry(addressEntry);
            var firstName = string.Empty;
            var lastName = string.Empty;
            var emailAddress = string.Empty;
            var displayName = string.Empty;

            // Same split as for senders: Exchange entries use the Exchange user record, other
            // entry types use Address and Name directly.
            if (addEntry.Type == "EX")
            {
                var exchangeUser = addEntry.GetExchangeUser();
                if (exchangeUser != null)
                {
                    emailAddress = exchangeUser.PrimarySmtpAddress;
                    firstName = exchangeUser.FirstName;
                    lastName = exchangeUser.LastName;
                    displayName = !string.IsNullOrWhiteSpace(exchangeUser.Name) ? exchangeUser.Name : (exchangeUser.LastName + ", " + exchangeUser.FirstName).Replace("  ", " ");
                }
            }
            else
            {
                emailAddress = addEntry.Address;
                firstName = addEntry.Name;
                displayName = addEntry.Name;
            }

            return Task.FromResult((emailAddress, firstName, lastName, displayName));
        }


        /// <summary>
        /// Collects logging records for messages in the default Inbox and all its subfolders
        /// received after midnight seven days before today, skipping those already tagged as
        /// logged.
        /// </summary>
        public async Task<List<EmailLoggingData>> GetUnloggedEmailsFromOutlook()
        {
            var folder = Session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            if (folder == null)
            {
                throw new Exception("No outlook folder found..");
            }

            // Today is local midnight, so the window always starts at a day boundary, not exactly
            // 168 hours ago.
            var oneWeekAgo = DateTime.Today.AddDays(-7);
            var oneWeekAgoString = oneWeekAgo.ToString("yyyy-MM-dd HH:mm:ss");

            // Restrict filter syntax: property name in brackets compared with a quoted date
            // string.
            var filter = $"[ReceivedTime] > '{oneWeekAgoString}'";

            var mailData = new List<EmailLoggingData>();
            // The list is filled in place by the recursive walk, in folder then subfolder order.
            await GetMailsFromFolderRecursiveAsync(folder, filter, mailData);
            return mailData;
        }

        /// <summary>
        /// Depth-first: this folder's matching items come first, then each subfolder in turn is
        /// searched the same way with the same filter and target collection.
        /// </summary>
        private async Task GetMailsFromFolderRecursiveAsync(RDOFolder folder, string filter, ICollection<EmailLoggingData> mailData)
        {
            // An empty match skips only this folder's items; subfolders are still searched.
            if (folder?.Items != null)
            {
                // An empty match skips this folder's items, but its subfolders are still
                // searched.
                var filteredItems = folder?.Items.Restrict(filter);
                if (filteredItems != null && filteredItems.Count >= 1)
                {
                    // Iterates with GetFirst/GetNext over the restricted collection until GetNext
                    // returns null.
                    for (var message = filteredItems.GetFirst(); message != null; message = filteredItems.GetNext())
                    {
                        // Reads the marker written by TagMailAsLoggedAsync; only the exact text
                        // "1" counts as logged, so a missing property or any other value means the
                        // message is collected.
                        var isLoggedProperty = ((IRDOUserProperties)message.UserProperties)?.Find("CytefenIsLogged");
                        if (isLoggedProperty != null && isLoggedProperty.Value == "1")
                        {
                            continue;
                        }

                        var logData = GetLoggingData(message);
                        if (logData != null)
                        {
                            mailData?.Add(logData);
                        }
                    }
                }
            }

            // A folder with a null Folders collection ends this branch of the recursion.
            if (folder?.Folders == null)
            {
                return;
            }

            // Each subfolder is awaited before the next starts, so folders are processed one at a
            // time.
            foreach (RDOFolder subFolder in folder.Folders)
            {
                await GetMailsFromFolderRecursiveAsync(subFolder, filter, mailData);
            }
        }

        /// <summary>
        /// RDO counterpart of the record built in GetMailLogDataAsync: the sender comes from a
        /// message property instead of a resolved address entry, recipients use SMTPAddress
        /// directly, LogUserName is not set, and no mentioned users are gathered.
        /// </summary>
        private EmailLoggingData GetLoggingData(RDOMail message)
        {
            EmailLoggingData loggingData = null;

            // This read calls ToString directly on the property value.
            var emailIdentifier = message["http://schemas.microsoft.com/mapi/proptag/0x1035001F"].ToString();
            var transportHeaderMail = message["http://schemas.microsoft.com/mapi/proptag/0x007D001E"]?.ToString();

            loggingData = new EmailLoggingData
            {
                EmailData =
                {
                    MailId = emailIdentifier,
                    EntryId = message.EntryID, ConversationTopic = message.ConversationTopic,
                    ConversationIndex = message.ConversationIndex,
                    Subject = message.Subject,
                    EmailDirection = ParseEmailHeaderAndGetDirection(transportHeaderMail),
                    SentTime = message.SentOn,
                    ReceivedTime = message.ReceivedTime,
                },
                LogTime = DateTime.UtcNow
            };

            // Same 22-character header and 5-character mail split of the conversation index as in
            // GetMailLogDataAsync.
            if (!string.IsNullOrWhiteSpace(message.ConversationIndex) && message.ConversationIndex.Length > 22)
            {
                loggingData.EmailData.ConversationIndexHeader = message.ConversationIndex.Substring(0, 22);
                if (message.ConversationIndex.Length >= 27)
                {
                    loggingData.EmailData.ConversationIndexMail = message.ConversationIndex.Substring(22, 5);
                }
            }

            loggingData.LogUserEmail = _getCurrentUserEmail.Invoke();
            // The "as string" cast yields null for a non-string value, which then skips the
            // company extraction below.
            var fromUserLine = message["http://schemas.microsoft.com/mapi/proptag/0x5D02001F"] as string;

            loggingData.EmailData.FromUser = fromUserLine;
            loggingData.EmailData.SentTime = message.SentOn;

            if (!string.IsNullOrWhiteSpace(loggingData.EmailData.FromUser)
                && loggingData.EmailData.FromUser.IndexOf("@", StringComparison.Ordinal) > 0
                && loggingData.EmailData.FromUser.IndexOf("@", StringComparison.Ordinal) < loggingData.EmailData.FromUser.Length)
            {
                loggingData.EmailData.FromUserCompany = loggingData.EmailData.FromUser.Substring(loggingData.EmailData.FromUser.IndexOf("@", StringComparison.Ordinal) + 1);
            }

            var toEmails = string.Empty;
            var ccEmails = string.Empty;
            var bccEmails = string.Empty;

            // RDO Recipients.Item is 1-based as well.
            for (var j = 1; j <= message.Recipients.Count; ++j)
            {
                var recipient = message.Recipients.Item(j);
                string recipientEmail = recipient.SMTPAddress;

                // 1, 2 and 3 are the numeric values of Outlook's olTo, olCC and olBCC recipient
                // types; other types are ignored.
                switch (recipient.Type)
                {
                    case 1:
                        toEmails += recipientEmail + "; ";
                        break;
                    case 2:
                        ccEmails += recipientEmail + "; ";
                        break;
                    case 3:
                        bccEmails += recipientEmail + "; ";
                        break;
                }
            }

            // Same trailing "; " removal as in GetMailLogDataAsync.
            loggingData.EmailData.ToUsers = toEmails.Trim().Trim(';');
            loggingData.EmailData.CCUsers = ccEmails.Trim().Trim(';');
            loggingData.EmailData.BCCUsers = bccEmails.Trim().Trim(';');

            return loggingData;
        }

        /// <summary>
        /// Marks a message so GetUnloggedEmailsFromOutlook skips it later; blank IDs and messages
        /// that cannot be found are silently ignored, other failures are rethrown as IOException.
        /// </summary>
        public Task TagMailAsLoggedAsync(string entryId)
        {
            if (string.IsNullOrWhiteSpace(entryId))
            {
                return Task.CompletedTask;
            }

            try
            {
                var message = Session.GetMessageFromID(entryId, Type.Missing, Type.Missing);
                if (message == null)
                {
                    return Task.CompletedTask;
                }

                // Reuses an existing property so repeated tagging does not add a second
                // "CytefenIsLogged" entry.
                var isLoggedProp = ((IRDOUserProperties)message.UserProperties)?.Find("CytefenIsLogged");
                if (isLoggedProp == null)
                {
                    // Adds the marker as a text property, matching the string comparison with "1"
                    // in the folder scan.
                    isLoggedProp = message != null
                        ? ((IRDOUserProperties)message.UserProperties)?.Add("CytefenIsLogged", rdoUserPropertyType.olText, false, 1)
                        : null;
                }

                if (isLoggedProp != null)
                {
                    // Save writes the change back to the store; without it the marker would not be
                    // seen by a later scan.
                    isLoggedProp.Value = "1";
                    message.Save();
                }
            }
            catch (Exception e)
            {
                throw new IOException("Error setting logged property on mail from Outlook, Message: " + e.Message, e);
            }


            return Task.CompletedTask;
        }

        #region Internal Methods
        /// <summary>
        /// Non-Exchange entries return Address directly, synchronously; Exchange entries are
        /// resolved to the primary SMTP address, which may be null when GetExchangeUser returns
        /// null.
        /// </summary>
        private async Task<string> GetEmailAddressUncachedAsync(AddressEntry addEntry)
        {
            if (addEntry.Type != @"EX")
            {
                return addEntry.Address;
            }

            await Task.Yield().ConfigureAwait(false); // resume on a thread pool thread.

            var exchUser = addEntry.GetExchangeUser();
            string rv = exchUser?.PrimarySmtpAddress;
            // Releases the Exchange user COM object once its address has been copied into rv.
            TryMarshalRelease(exchUser);

            return rv;
        }

        /// <summary>
        /// Calls Marshal.ReleaseComObject on a non-null object and discards any exception it
        /// throws, so callers can release without their own try/catch.
        /// </summary>
        private static void TryMarshalRelease(object mapiObject)
        {
            if (mapiObject == null) return;
            try
            {
                Marshal.ReleaseComObject(mapiObject);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null entry gives a null result without touching the cache.
        /// </summary>
        private Task<string> GetEmailAddressAsync(AddressEntry addEntry)
        {
            if (addEntry == null)
            {
                return Task.FromResult<string>(null);
            }

            // ID is read on the calling thread before the cache lookup, and it is the only cache
            // key, so two entries with the same ID share one result.
            var id = addEntry.ID;

            // GetOrAdd stores the Task itself, so the cached value keeps whatever outcome that
            // first lookup had for that ID.
            return AddressEntryToEmailCache.GetOrAdd(id, _ => GetEmailAddressUncachedAsync(addEntry));
        }
        #endregion
    }
}
