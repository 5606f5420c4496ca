using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Cytefen.Connect.Lormenex.Tools;
using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.OutlookEmailParser;
using Cytefen.Connect.OutlookEmailParser.Workarounds;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.ServiceModel.Emails;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Serilog;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using Application = System.Windows.Application;
using Exception = System.Exception;
using ConnectContactsController = Cytefen.Connect.Controllers.ContactsController;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static partial class EmailController
    {
        /// <summary>
        /// Finds or creates the contact for the sender of an incoming message, or for the first
        /// recipient of an outgoing one, and reactivates the contact and its company if they were
        /// deleted. Errors are logged, not thrown, so callers get null on any failure.
        /// </summary>
        public static async Task<Contact> CreateOrGetContactAsync(MailItem eMail)
        {
            Contact contactFromContactStore = null;

            try
            {
                var senderName = Convert.ToString(eMail.SenderName);

                IEmailParser emailParserPlugin = new EmailParser(() => CurrentUserEmail, () => CurrentUserName, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);

                var emailWrapper = eMail.CreateMailItemWrapper();

                //** Gets the log data of the Email
                EmailLoggingData emailLoggingData = await emailParserPlugin.GetMailLogDataAsync(
                    emailWrapper,
                    CytefenConnectSettings.Instance.MaxAllowedUserMentions,
                    EmailHelpers.ExtractDomainsFromEmailAddresses(CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.CurrentOutlookEmail),
                    true);

                //** Extracts the sender details
                var (senderEmail, firstName, lastName, senderUserId) = await emailParserPlugin.GetSenderDetails(emailWrapper);

                var mailingList = new List<string> { senderEmail };

                // For outgoing mail the sender is the current user, so the sender's address and
                // names are dropped and the first recipient is used instead.
                if (emailLoggingData.EmailData.EmailDirection == EmailDirection.Outgoing)
                {
                    firstName = string.Empty;
                    lastName = string.Empty;
                    mailingList.Clear();

                    if (eMail.Recipients.Count > 0)
                    {
                        // Outlook's Recipients collection is 1-based, so index 1 is the first
                        // recipient. Only that recipient is considered, and mailingList stays
                        // empty if it is a BCC recipient.
                        var recipient = eMail.Recipients[1];

                        // BCC recipients are left out, so an outgoing mail whose first recipient
                        // is BCC yields no contact.
                        if (recipient.Type == (int)OlMailRecipientType.olTo || (int)OlMailRecipientType.olCC == recipient.Type)
                        {
                            var recipientEmailAddress = recipient.Address;

                            if (recipientEmailAddress.Contains("@"))
                            {
                                //** This is a plain email address, so use it like that
                            }
                            else
                            {
                                //** This address was an Exchange X500 address, so try to get the SMTP address for it
                                (recipientEmailAddress, firstName, lastName, senderUserId) = await emailParserPlugin.GetContactDetails(recipient.AddressEntry.CreateAddressEntryWrapper()).ConfigureAwait(false);
                            }
                            // An Exchange lookup can return no SMTP address, and then nothing is
                            // searched or created.
                            if (!string.IsNullOrWhiteSpace(recipientEmailAddress))
                                mailingList.Add(recipientEmailAddress);
                        }
                    }
                }
                foreach (var email in mailingList)
                {
                    // This is reset on every pass, so the returned contact belongs to the last
                    // address in mailingList. The list never holds more than one address.
                    contactFromContactStore = null;

                    var contactFromContactStoreStg = await ConnectContactsController.Instance.GetContactAsync(email);

                    contactFromContactStore = JsonConvert.DeserializeObject<Contact>(contactFromContactStoreStg);


                    // No stored contact for this address, so a new one is posted using the parsed
                    // names. The display name fills in when there is no last name.
                    if (contactFromContactStore == null)
                    {
                        var contactViewModel = new ContactViewModel
                        {
                            FirstName = string.IsNullOrEmpty(firstName) ? string.Empty : firstName,
                            LastName = string.IsNullOrEmpty(lastName) ? senderName : lastName,
                        };

                        // Outgoing contacts take the recipient's address as last name. This
                        // overrides the names set above.
                        if (emailLoggingData.EmailData.EmailDirection == EmailDirection.Outgoing)
                            contactViewModel.LastName = email;

                        // The contact is posted with three email slots, and only the first holds
                        // an address.
                        var newEmails = new List<Emails>
                        {
                            new Emails
                            {
                                Email = email
                            },
                            new Emails
                            {
                                Email = ""
                            },
                            new Emails
                            {
                                Email = ""
                            }
                        };

                        contactViewModel.ListEmails = newEmails;
                        

                        var contactResultStg = await ConnectContactsController.Instance.PostContactAsync(contactViewModel);

                        // A bare "true" or "false" reply carries no contact body, so it is not
                        // deserialized and the result stays null.
                        if (!string.IsNullOrEmpty(contactResultStg) && contactResultStg.ToLower() != "true" && contactResultStg.ToLower() != "false")
                            contactFromContactStore = JsonConvert.DeserializeObject<Contact>(contactResultStg);
                    }
                    else
                    {
                     
                        if (contactFromContactStore.IsDeleted)
                        {
                            // Activate the contact in Connect
                            await ConnectContactsController.Instance.ActivateContactAsync(contactFromContactStore.Id);
                        }
                    }

                    // If the address has no '@', LastIndexOf returns -1 and the whole string is
                    // used as the domain.
                    var domain = email.Substring(email.LastIndexOf('@') + 1);

                    //** The call below will make sure the company this contact is associated with is activated in Connect
                    // Activate the company(in case the company was deleted)
                    await ConnectContactsController.Instance.PostActivateCompanyAsync(domain);
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, $"{exception.Message}");
            }

            // Null when the mailing list was empty, when creation returned no contact body, or
            // when an exception occurred.
            return contactFromContactStore;
        }

        /// <summary>
        ///     Creates a new instance of the ConversationHistory class and populates its conversation items for a given
        ///     MailItem
        /// </summary>
        public static async Task<ConversationHistory> GetConversationLoggedDataAsync(MailItem eMail)
        {
            // These defaults are returned as they are if the lookup fails, so callers always get a
            // non-null history.
            var returnData = new ConversationHistory();
            var emailLoggingList = new List<EmailLoggingData>();
            var conversationItemList = new List<IConversationItem>();

            try
            {
                string thisEmailUniqueId;
                string conversationId;

                IEmailParser plugin = new EmailParser(() => CurrentUserEmail, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);

                (thisEmailUniqueId, conversationId) = await plugin.GetMailIndentificatorsAsync(eMail.CreateMailItemWrapper()).ConfigureAwait(false);

                var httpClient = AuthHandler.GetEmailTrackingHttpClient();

                // The conversation id comes from the parser, so every logged message of the thread
                // is returned, including this one.
                var requestUri = $"{EmailTrackingBaseUrl}/_api/emailtracking/GetConversationAsync?hostUrl={TenantUrl}&conversationId={conversationId}&customerId={CytefenConnectContext.Instance.CustomerId}";

                var connectedCompanyId = CytefenConnectContext.Instance.ConnectedCompanyId;

                var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

                request.Headers.Add("X-CUSTID", connectedCompanyId.ToString());

                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                // A failed or non-success response leaves the list empty, which later shows the
                // "no conversation" state.
                if (response?.IsSuccessStatusCode == true)
                {
                    var emailLoggingDataCollection = JsonConvert.DeserializeObject<IEnumerable<EmailLoggingData>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    // A "null" JSON body deserializes to null and is treated as no items.
                    var filteredEmails = emailLoggingDataCollection ?? Enumerable.Empty<EmailLoggingData>();

                    foreach (var emailLoggingData in filteredEmails.ToList())
                    {
                        // Null entries are skipped, and so is the currently open message, so it
                        // does not list itself in its own history.
                        if (emailLoggingData is null || emailLoggingData.EmailData.MailId == thisEmailUniqueId) continue;

                        var conversationItem = new ConversationItem();

                        EmailStatusDataContainer emailStatusDataContainer = new EmailStatusDataContainer();

                        emailStatusDataContainer = ProcessEmailStatus(emailLoggingData);

                        conversationItem.EmailDataContainer = emailStatusDataContainer;

                        // Show attachments for incoming emails
                        if (emailLoggingData.LogUserEmail == CurrentUserEmail)
                        {
                            conversationItem.TopAttachmentHolderVisibility = Visibility.Collapsed;
                            conversationItem.BottomAttachmentHolderVisibility = Visibility.Visible;
                        }
                        else
                        {
                            conversationItem.TopAttachmentHolderVisibility = Visibility.Visible;
                            conversationItem.BottomAttachmentHolderVisibility = Visibility.Collapsed;
                        }

                        conversationItemList.Add(conversationItem);
                    }
                }

                // Newest logged entries come first.
                returnData.ConversationItems = conversationItemList.OrderByDescending(x => x.EmailDataContainer.EmailStatusData.LogTimeDate).ToList();
                returnData.NoConversationVisibility = conversationItemList.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }

            return returnData;
        }

        /// <summary>
        ///     Obtains the default values needed to log this mail item, with their corresponding contacts and sender
        /// </summary>
        public static async Task<DefaultValuesContext> GetContactsFromEmailDataAsync(MailItem mailItem, EmailLoggingData emailLoggingData, bool isCase)
        {
            // When isCase is true the second argument is false.
            var contactsToUpdate = await ContactsController.CreateOrGetContactsAsync(mailItem, !isCase);

            IEmailParser plugin = new EmailParser(() => CytefenConnectContext.Instance.UserEmailId, () => CytefenConnectContext.Instance.CurrentUserName, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);

            var jobTitlePosition = string.Empty;
            var sender = string.Empty;
            //** If the sender is the Outlook user, we should show the first recipient email as the sender instead of the originating email
            if (emailLoggingData.EmailData.EmailDirection == EmailDirection.Outgoing)
            {
                // Recipients is 1-based, so index 1 is the first recipient. With no recipients,
                // sender and job title stay empty.
                if (mailItem.Recipients.Count > 0)
                {
                    (sender, _, _, jobTitlePosition) = await plugin.GetContactDetails(mailItem.Recipients[1].AddressEntry.CreateAddressEntryWrapper()).ConfigureAwait(false);
                }

                //The sender and the user email are the same, so we need to try to remove the sender card
                if (contactsToUpdate.Count > 1)
                {
                    // The match uses only the first email slot of each contact.
                    var senderContactModel = contactsToUpdate.FirstOrDefault(x => x.ContactEmailsMapping.FirstOrDefault()?.Emails?.Email == CytefenConnectContext.Instance.UserEmailId);
                    if (senderContactModel != null)
                        contactsToUpdate.Remove(senderContactModel);
                }
            }
            else
            {
                (sender, _, _, jobTitlePosition) = await plugin.GetContactDetails(mailItem.Sender.CreateAddressEntryWrapper()).ConfigureAwait(false);
            }

            return DefaultValuesContextFactory.Create(contactsToUpdate, emailLoggingData, jobTitlePosition, sender);
        }

#if OLDER_VERSION // left out of the build: an inspector-window version of the overwrite prompt that nothing calls (the built prompt is the overload in EmailController.ContactDetailsAndOverwrite); it needs ApplicationControllerHelper and ShowModalPopUpAsync, which exist nowhere
        /// <summary>
        /// Disables the main window's context menu and log button, then shows the overwrite pop-up
        /// for files that already exist. The collection may be null, and then the pop-up gets an
        /// empty list.
        /// </summary>
        private static async Task ProcessExistingFilesWithNewPopUpAsync(DialogExistingFileOverWritePopUpCollection saveEmailUpload)
        {
            Log.Logger.Information($"[EmailController][ProcessExistingFilesWithNewPopUpAsync] method started");

            var itemCollection = new List<IExistingFileOverWritePopUp>();

            // Invoke with an async lambda returns that lambda's Task. Awaiting it waits until the
            // pop-up work on the UI thread has finished, not just until it has been dispatched.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                // Disable main window
                var currentMainClass = ApplicationControllerHelper.Instance.GetCurrentMainWindow();

                currentMainClass.EnableContextMenuAndLogButton(false);

                var currentMailItem = ApplicationControllerHelper.Instance.GetMailItemWrapper();

                var currentInspector = ApplicationControllerHelper.Instance.GetCurrentItemWindow();

                if (saveEmailUpload is not null)
                {
                    LoggerNew.LogVerbose("[EmailController][ProcessExistingFilesWithNewPopUpAsync] popUpCollection collection is not null {@Collection}", saveEmailUpload);

                    itemCollection = saveEmailUpload.ExistingFilesCollection.ToList();

                }

                Log.Logger.Verbose("[EmailController][ProcessExistingFilesWithNewPopUpAsync] itemCollection collection {@Collection}", itemCollection);

                await ShowModalPopUpAsync(itemCollection, currentMailItem, currentInspector, currentMainClass, saveEmailUpload);
            });

            Log.Logger.Information($"[EmailController][ProcessExistingFilesWithNewPopUpAsync] method finished");
        }
#endif
    }
}
