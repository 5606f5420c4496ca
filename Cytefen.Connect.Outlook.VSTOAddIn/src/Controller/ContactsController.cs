/*
 * Checks the addresses on an Outlook mail item against the backend contacts and, when some are
 * missing, can show a modal dialog to add them as new contacts or merge them into existing ones.
 * CreateOrGetContactsAsync drives the flow. ParseEmailAsync gathers the sender and, for outgoing
 * mail, the To and CC recipients into a case-insensitive dictionary keyed by address.
 * QueryEmailToCheckIfExistAsync looks up every key at once, and CallNotContactPopUp builds the
 * dialog whose buttons run TriggerAddNewAsync or MergeEventTriggeredAsync. The caller's contacts
 * list is shared through the chain: it receives found contacts first and dialog-added ones later.
 */
using Cytefen.Connect.LoggerHelp;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    #region Usings

    using System;
    using System.CodeDom;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;


    using Cytefen.Connect.ClientInterfaces;
    using Cytefen.Connect.Common.Constants;
    using Cytefen.Connect.Context;
    using Cytefen.Connect.Controllers;
    using Cytefen.Connect.Controllers.Utility;
    using Cytefen.Connect.OutlookEmailParser;
    using Cytefen.Connect.OutlookEmailParser.Workarounds;
    using Cytefen.Connect.Resources.Resources;
    using Cytefen.Connect.ViewModel;
    using Cytefen.Connect.WpfControls;
    using Cytefen.Connect.WpfControls.Company;
    using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
    using Cytefen.Connect.WpfControls.ModalPopUps;
    using Cytefen.ServiceModel.Emails;

    using JetBrains.Annotations;

    using Microsoft.Office.Interop.Outlook;

    using Newtonsoft.Json;

    using Telerik.Windows.Controls;

    using Exception = System.Exception;

    #endregion

    /// <summary>
    /// The contacts controller.
    /// </summary>
    public class ContactsController
    {
        /// <summary>
        /// The contacts API calls (Cytefen.Connect.Controllers.ContactsController) this add-in's
        /// controllers reach as ContactsController.Instance.
        /// </summary>
        public static Cytefen.Connect.Controllers.ContactsController Instance => Cytefen.Connect.Controllers.ContactsController.Instance;

        private static LoggerHelpSingleton Logger
        {
            // Reads the shared logger instance on every access instead of keeping it in a field,
            // so every method here logs through that one instance.
            get { return LoggerHelpSingleton.Instance; }
        }

        #region Constants

        /// <summary>
        /// The current user email.
        /// </summary>
        private static readonly string CurrentUserEmail = CytefenConnectContext.Instance.UserEmailId;

        /// <summary>
        /// The current user name.
        /// </summary>
        private static readonly string CurrentUserName = CytefenConnectContext.Instance.CurrentUserName;

        #endregion

        /// <summary>
        /// The create or get contact.
        /// </summary>
        /// <param name="mailItem">
        /// The mail item.
        /// </param>
        /// <param name="showPopUp">
        /// The show pop up.
        /// </param>
        /// <returns>
        /// contact details
        /// </returns>
        public static async Task<List<Contact>> CreateOrGetContactsAsync(MailItem mailItem, bool showPopUp = true)
        {
            // Created before the try, so the same list object is returned on success and on
            // failure. An empty list can mean no usable addresses, no matching live contacts, or a
            // failure that was caught below.
            List<Contact> contacts = new List<Contact>();
            try
            {
                Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
				// Keys are the addresses to look up. Values carry the prefilled name fields the
				// dialog shows if that address turns out not to be a contact. A null mailItem
				// yields an empty dictionary, and then no lookup runs.
				Dictionary<string, INotInContactPopUp> emailAddressCollection = await ParseEmailAsync(mailItem);
                if (emailAddressCollection.Count > 0)
                {                 
                    Logger.LogVerbose("[ContactsController][CreateOrGetContactsAsync] Email Address count {EmailAddressCollection}", emailAddressCollection.Count);
                    // contacts is filled in place rather than returned. The dialog's Close,
                    // AddAsNew and Merge handlers append to this same list object, which is the
                    // one this method returns.
                    await QueryContactsAsync(mailItem,contacts, emailAddressCollection, showPopUp);
                }

            }
            catch (Exception ex)
            {
                // Any failure in parsing, lookup or dialog setup is logged and shown to the user
                // in a message box, not rethrown, so callers get a list instead of an exception.
                Logger.LogError(ex, "error in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                ModalPopUpHelper.ShowMessage(ex.Message, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
            }

            // Written after the catch, so the exit entry is logged on both the success and the
            // failure path.
            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            return contacts;
        }

        /// <summary>
        /// The add email and name pairs to collection.
        /// </summary>
        /// <param name="mailItem">
        /// The mail item.
        /// </param>
        private static async Task<Dictionary<string, INotInContactPopUp>> ParseEmailAsync(MailItem mailItem)
        {
            // OrdinalIgnoreCase makes addresses that differ only in letter case share one key. The
            // sender and a recipient with the same address in other case are therefore looked up
            // once.
            Dictionary<string, INotInContactPopUp> emailAddressCollection = new Dictionary<string, INotInContactPopUp>(StringComparer.OrdinalIgnoreCase);
            // A null item skips all parsing. The empty dictionary then makes
            // CreateOrGetContactsAsync skip both the lookup and the dialog.
            if (mailItem != null)
            {
                Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                Logger.LogVerbose("[ContactsController][ParseEmailAsync]parsing emails");
                // The parser gets delegates rather than values. The user address and name come
                // from this class's static fields, which hold what the context held when this type
                // was first used. The MAPI session object is read through the add-in each time the
                // delegate runs.
                IEmailParser emailParser = new EmailParser(() => CurrentUserEmail, () => CurrentUserName, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);
                Logger.LogVerbose("[ContactsController][ParseEmailAsync]Getting sender details");
                // One wrapper around the interop item serves both the sender query and the
                // direction query below.
                IMailItem iMailItem = mailItem.CreateMailItemWrapper();
                // ConfigureAwait(false) lets the rest of this method continue without returning to
                // the caller's synchronisation context.
                var senderDetails = await emailParser.GetSenderDetails(iMailItem).ConfigureAwait(false);
                // The parser's tuple holds the address, first name, last name and display name, in
                // that order.
                string email = senderDetails.Item1, firstName = senderDetails.Item2, lastName = senderDetails.Item3, senderName = senderDetails.Item4;
                Logger.LogVerbose("[ContactsController][ParseEmailAsync]Getting sender name");
                string name = senderName;
                Logger.LogVerbose("[ContactsController][ParseEmailAsync]Getting mail direction");
                EmailDirection mailDirection = await emailParser.GetMailDirectionAsync(iMailItem).ConfigureAwait(false);
                // The names are rebuilt from the display name when the parser's first name is the
                // whole display name, or when it gave no first and no last name. && binds tighter
                // than ||, so this reads as "name equals firstName" or "both names are empty".
                if (string.Equals(name, firstName, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
                {
                    Logger.LogVerbose("[ContactsController][ParseEmailAsync] getting names from sendername");
                    // Splits at the last space. For example, "Anna Maria Berg" has its last space
                    // at index 10, giving last name "Berg" and first name "Anna Maria". A name
                    // with no space, or whose only space is at index 0, becomes the last name and
                    // the first name stays empty.
                    int lastIndex = name.LastIndexOf(" ");
                    if (lastIndex > 0)
                    {
                        lastName = name.Substring(lastIndex + 1);
                        firstName = name.Substring(0, lastIndex);
                    }
                    else
                    {
                        lastName = name;
                        firstName = string.Empty;
                    }
                }

                // The parser's address is preferred. Only when it is empty is the item's raw
                // SenderEmailAddress used as the key. When both are empty, the sender is left out
                // and only recipients, if any, are checked.
                if (!string.IsNullOrEmpty(email))
                {
                    Logger.LogVerbose("[ContactsController][ParseEmailAsync] sender email id is {Email}", email);
					// IsEmailReadonly is true in this branch because the branch needs a non-empty
					// address, so the form shows the sender address as fixed. Add cannot clash
					// here because the dictionary is still empty.
					emailAddressCollection.Add(email, new DialogNotInContactModel
					{
						AddContact = new DialogAddContactPopUp
						{ Email = email, FirstName = firstName, LastName = lastName, IsEmailReadonly = !string.IsNullOrEmpty(email) },
						FullName = name
					});
				}
                else if (!string.IsNullOrEmpty(mailItem?.SenderEmailAddress))
                {
                    Logger.LogVerbose("[ContactsController][ParseEmailAsync] sender email id from mailitem {Email}", mailItem?.SenderEmailAddress);
                    emailAddressCollection.Add(mailItem?.SenderEmailAddress, new DialogNotInContactModel
                    {
                        AddContact = new DialogAddContactPopUp
                        { Email = mailItem?.SenderEmailAddress, FirstName = firstName, LastName = lastName, IsEmailReadonly = !string.IsNullOrEmpty(mailItem?.SenderEmailAddress) },
                        FullName = name
                    });
                }

                // Stays null for any direction other than Outgoing. Incoming mail is therefore
                // checked only for its sender.
                Dictionary<string, INotInContactPopUp> dictionary = null; 
                if (mailDirection == EmailDirection.Outgoing)
                {
                    Logger.LogVerbose("[ContactsController][ParseEmailAsync] parsing outgoing mail");
                    // Reads the To and CC recipients and returns them in the same key/value shape
                    // as the sender entry above.
                    dictionary = await ParseOutgoingEmailsForReceiptentsAsync(mailItem).ConfigureAwait(false);
                }

                if (dictionary != null && dictionary.Count > 0)
                {
                    Logger.LogVerbose("[ContactsController][ParseEmailAsync] outgoing email receiptents {Count}", dictionary.Count);
                    foreach (KeyValuePair<string, INotInContactPopUp> mItem in dictionary)
                    {
                        Logger.LogVerbose("[ContactsController][ParseEmailAsync] outgoing email receiptents {Email}", mItem.Key);
                        // The sender entry wins over a recipient with the same address in any
                        // letter case. The check also keeps Add from throwing on a duplicate key.
                        if (!emailAddressCollection.ContainsKey(mItem.Key))
                        {
                            emailAddressCollection.Add(mItem.Key, mItem.Value);
                        }
                    }
                }

                Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                return emailAddressCollection;
            }

            // Reached only when mailItem is null. The empty dictionary tells the caller there is
            // nothing to look up.
            return emailAddressCollection;
        }

        /// <summary>
        /// The add email and name pairs to for outgoing mail.
        /// </summary>
        /// <param name="mailItem">
        /// The mail item.
        /// </param>
        [NotNull]
        private static Task<Dictionary<string, INotInContactPopUp>> ParseOutgoingEmailsForReceiptentsAsync(MailItem mailItem)
        {
            // All recipient reading runs inside Task.Run, so the interop calls here are made on a
            // thread-pool thread rather than the caller's thread.
            return Task.Run(() => 
            {
                Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                // Case-insensitive keys: when two recipients' addresses differ only in case, only
                // the first one met is kept.
                Dictionary<string, INotInContactPopUp> emailList = new Dictionary<string, INotInContactPopUp>(StringComparer.OrdinalIgnoreCase);
                Logger.LogVerbose("[ContactsController][ParseOutgoingEmailsForReceiptentsAsync] outgoing email receiptents");
                foreach (Microsoft.Office.Interop.Outlook.Recipient recipient in mailItem.Recipients)
                {
                    // Only To and CC recipients are collected. BCC and other recipient types are
                    // skipped.
                    if (recipient.Type == (int)OlMailRecipientType.olCC || recipient.Type == (int)OlMailRecipientType.olTo)
                    {
                        string strEmail = recipient.Address;
                        string name = recipient.Name;
                        Logger.LogVerbose("[ContactsController][ParseOutgoingEmailsForReceiptentsAsync] outgoing email cc/to {Email}", strEmail);
                        // An ExpandoObject holds the first and last names. Values written through
                        // its dictionary view are read back through the dynamic view
                        // (expando.FirstName). Both names start empty.
                        dynamic expando = new ExpandoObject();
                        var expandoDict = expando as IDictionary<String, object>;
                        expandoDict.Add("FirstName", string.Empty);
                        expandoDict.Add("LastName", string.Empty);
                        // An address without "@" is not SMTP. It is resolved through the entry's
                        // Exchange user, taking the primary SMTP address, display name and
                        // separate first and last names. With no Exchange user, the address is
                        // cleared so the blank check further down drops this recipient.
                        if (!strEmail.Contains("@"))
                        {
                            ExchangeUser exUser = recipient.AddressEntry.GetExchangeUser();
                            if (exUser != null)
                            {
                                strEmail = exUser.PrimarySmtpAddress;
                                name = exUser.Name;
                                // Each update is Remove followed by Add, because IDictionary.Add
                                // throws when the key already exists. The same pair is used at
                                // every update below.
                                expandoDict.Remove("FirstName");
                                expandoDict.Add("FirstName", exUser.FirstName);
                                expandoDict.Remove("LastName");
                                expandoDict.Add("LastName", exUser.LastName);
                            }
                            else
                            {
                                strEmail = string.Empty;
                            }
                        }

                        // With neither name known, the display name is split at its last space, as
                        // in ParseEmailAsync. "Jo Smith" gives first "Jo" and last "Smith". "Jo"
                        // gives last "Jo" and an empty first name.
                        if (string.IsNullOrEmpty(expando.LastName) && string.IsNullOrEmpty(expando.FirstName))
                        {
                            int lastIndex = name.LastIndexOf(" ");
                            if (lastIndex > 0)
                            {
                                expandoDict.Remove("LastName");
                                expandoDict.Add("LastName", name.Substring(lastIndex + 1));
                                expandoDict.Remove("FirstName");
                                expandoDict.Add("FirstName", name.Substring(0, lastIndex));
                            }
                            else
                            {
                                expandoDict.Remove("LastName");
                                expandoDict.Add("LastName", name);
                                expandoDict.Remove("FirstName");
                                expandoDict.Add("FirstName", string.Empty);
                            }
                        }
                        else if (string.Equals(name, expando.FirstName, StringComparison.OrdinalIgnoreCase))
                        {
                            // Reached when a first name is known and equals the whole display
                            // name. The display name is copied into LastName while FirstName keeps
                            // its value, so both fields end up holding the same text.
                            expandoDict.Remove("LastName");
                            expandoDict.Add("LastName", name);
                        }

                        // Recipients whose address is blank, including unresolved Exchange
                        // entries, are skipped. ContainsKey keeps a repeated address from making
                        // Add throw.
                        if (!string.IsNullOrWhiteSpace(strEmail) && !emailList.ContainsKey(strEmail))
                        {
                            emailList.Add(strEmail, new DialogNotInContactModel
                            {
                                AddContact = new DialogAddContactPopUp
                                {
                                    Email = strEmail,
                                    FirstName = expando.FirstName,
                                    LastName = expando.LastName,
                                    IsEmailReadonly = !string.IsNullOrEmpty(strEmail)
                                },
                                FullName = name
                            });
                        }
                    }
                }

                Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                // Empty when there are no To or CC recipients with a usable address.
                return emailList;
            });
        }

        /// <summary>
        /// The query contact.
        /// </summary>
        /// <param name="emailAddressCollection">
        /// The email address collection.
        /// </param>
        /// <param name="contacts">
        /// The contacts.
        /// </param>
        private static async Task QueryContactsAsync(MailItem mailItem, List<Contact> contacts, Dictionary<string, INotInContactPopUp> emailAddressCollection, bool showPopUp)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            // Returns the entries that need the dialog: addresses with no contact, and addresses
            // matching a deleted contact. Live contacts are appended to contacts during the same
            // pass.
            List<INotInContactPopUp> notExistingContactCollection = await QueryEmailToCheckIfExistAsync(emailAddressCollection, contacts);
            // The dialog appears only when something is missing, the caller asked for it, and the
            // user setting for missing-contact prompts is on.
            if (notExistingContactCollection.Count > 0 & showPopUp && CytefenConnectSettings.Instance.ShowDialogToAddMissingContact)
            {
                Logger.LogVerbose("[ContactsController][QueryContactsAsync] contactNotExistingCollection count is  {Count}", notExistingContactCollection.Count);
                // contacts is passed on so that contacts added or merged from the dialog are
                // appended to the caller's list.
                CallNotContactPopUp(notExistingContactCollection, mailItem, contacts);
            }

            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
        }
        
        /// <summary>
        /// The query contact object from cache and check if it matches or not.
        /// </summary>
        /// <param name="emailAddressCollection">
        /// The email address collection.
        /// </param>
        /// <param name="contacts">
        /// The contacts.
        /// </param>
        /// <returns>
        /// </returns>
        private static async Task<List<INotInContactPopUp>> QueryEmailToCheckIfExistAsync(Dictionary<string, INotInContactPopUp> emailAddressCollection, List<Contact> contacts)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            // One lookup task is started per address before any is awaited, so all backend calls
            // run concurrently.
            List<Task<Contact>> apiCallsList = new List<Task<Contact>>();
            foreach (string value in emailAddressCollection.Keys)
            {
                apiCallsList.Add(GetContactFromBackEndAsync(value));
            }

            Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] api call for contact count is {Count}", apiCallsList.Count);
            // After WhenAll, every task has finished, so reading Result below does not block. If
            // any lookup throws, the await rethrows it and the whole check ends in
            // CreateOrGetContactsAsync's catch.
            await Task.WhenAll(apiCallsList).ConfigureAwait(false);
            List<INotInContactPopUp> notExistingContactCollection = new List<INotInContactPopUp>();

            // Index i pairs each task with its address. The tasks were created by enumerating the
            // same unchanged dictionary, and ElementAt(i) enumerates it in that same order.
            for (var i = 0; i < emailAddressCollection.Keys.Count; i++)
            {
                Contact contact = apiCallsList[i].Result;
                // A null contact means the response deserialised to null. The prefilled entry then
                // goes to the dialog as a missing contact.
                if (contact == null)
                {
                    Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] contact is not found");
                    var contactNotExist = emailAddressCollection.ElementAt(i).Value;
                    Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] contact is not found for {email}", contactNotExist.AddContact.Email);
                    notExistingContactCollection.Add(contactNotExist);
                }
                else if (contact.IsDeleted)
                {
                    // A deleted contact is offered again only when one of its stored addresses
                    // matches an address from this mail. That entry is flagged IsDeletedData, so
                    // the dialog can tell it apart from a plain missing one.
                    Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] contact is deleted");

                    List<ContactEmailsMapping> contactEmailList = contact.ContactEmailsMapping;
                    List<string> emailColl = null;

                    if (contactEmailList != null && contactEmailList.Count > 0)
                    {
                        Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] contact emails collection count is {Count}",  contactEmailList.Count);
                        // Stored addresses are trimmed and lower-cased, and empty ones are
                        // dropped. The lookup below lower-cases each mail address, so the match
                        // ignores case and surrounding spaces on the stored side.
                        emailColl = contactEmailList.Select(x => x.Emails.Email.Trim().ToLowerInvariant()).Where(x => !string.IsNullOrEmpty(x)).ToList();
                    }

                    if (emailColl != null && emailColl.Count > 0)
                    {
                        Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] contact not empty email count is {Count}",  emailColl.Count);
                        string matchEmail = emailAddressCollection.Keys.Where(x => emailColl.IndexOf(x.ToLowerInvariant())>-1).FirstOrDefault();
                        if (!string.IsNullOrEmpty(matchEmail))
                        {
                            // The entry object is changed in place, so the IsDeletedData flag is
                            // also visible through emailAddressCollection.
                            var addnotexist = emailAddressCollection[matchEmail];
                            addnotexist.IsDeletedData = true;                          
                            Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] match found for deleted email {Key}",  matchEmail);
                            notExistingContactCollection.Add(addnotexist);
                        }
                    }
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][QueryEmailToCheckIfExistAsync] contact exist");
                    // Live, not-deleted contacts go straight into the caller's list.
                    contacts.Add(contact);
                }
            }

            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            return notExistingContactCollection;
        }

        /// <summary>
        /// The get contact.
        /// </summary>
        /// <param name="emailAddress">
        /// The email address.
        /// </param>
        /// <returns>
        /// The <see cref="Contact"/>.
        /// </returns>
        private static async Task<Contact> GetContactFromBackEndAsync(string emailAddress)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            // The backend answers with JSON text that is deserialised into a Contact. A JSON null
            // gives a null contact, which callers here read as "not found".
            string result = await Cytefen.Connect.Controllers.ContactsController.Instance.GetContactAsync(emailAddress).ConfigureAwait(false);
            Logger.LogVerbose("[ContactsController][GetContactFromBackEndAsync] contact result returned {@result}", result);
            Contact contact = JsonConvert.DeserializeObject<Contact>(result);
            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            return contact;
        }

        /// <summary>
        /// The call add request pop up.
        /// </summary>
        /// <param name="nonExistingContactCollection">
        /// The non existing contact collection.
        /// </param>
        /// <param name="mailItem">
        /// The mail Item.
        /// </param>
        private static void CallNotContactPopUp(List<INotInContactPopUp> nonExistingContactCollection, MailItem mailItem, List<Contact> contacts)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            // The view model holds the missing entries, the current selection and the button
            // enable flags. The handlers below read and update it, and every closing path re-reads
            // its entries to collect the added ones.
            var notInContactViewModel = new DialogNotInContactViewModel(nonExistingContactCollection, mailItem);
            // The button handlers capture this variable, not its current value, so they see the
            // dialog assigned later inside the dispatcher call.
            ModalDialog dialog = null;

            IDialogModel model = new DialogModel
            {
                ShowLogo = false,
                WindowHeader = CytefenResource.NotInContactList
            };

            Logger.LogVerbose("[ContactsController][CallNotContactPopUp] creating secondary button");
            // Close first fetches every entry marked IsAdded from the backend and appends it to
            // contacts, then closes the dialog.
            model.SecondaryButton = ModalPopUpHelper.CreateModalButton("Close", async _ =>
            {
                Logger.LogVerbose("[ContactsController][CallNotContactPopUp][Close] adding new added contacts");
                await CheckForNewlyAddedContactsAsync(notInContactViewModel.NotExistContactCollection, contacts);
                dialog?.Close();
            });
            model.AdditionalButtons = new List<IDialogButtonDef>();
            Logger.LogVerbose("[ContactsController][CallNotContactPopUp] creating Add as new button");
            // AddAsNew opens the new-contact form for the selected entry. The last argument ties
            // the button to the view model's IsAddNewEnabled flag.
            model.AdditionalButtons.Add(ModalPopUpHelper.CreateModalButton("AddAsNew", async _ =>
            {
                // IsBusy stays set for the whole add. It is cleared again only on the path where
                // the dialog stays open.
                model.IsBusy = true;
                Logger.LogVerbose("[ContactsController][CallNotContactPopUp][AddAsNew]calling trigger addnew method");
                var resultSet = await TriggerAddNewAsync(notInContactViewModel, model);
                if (resultSet)
                {
                    Logger.LogVerbose("[ContactsController][CallNotContactPopUp][AddAsNew] updating the result for new contact added");
                    // Marks the selected entry as added and the view model as changed, so the
                    // entry counts toward the all-added check below.
                    notInContactViewModel.ContactNotExistSelected.IsAdded = true;
                    notInContactViewModel.IsUpdated = true;
                }

                // Once every entry is marked added, the added contacts are fetched into contacts
                // and the dialog closes by itself. For example, with two entries, adding the first
                // keeps the dialog open and clears IsBusy, while adding the second closes it.
                if (!notInContactViewModel.NotExistContactCollection.Any(x => !x.IsAdded))
                {
                    Logger.LogVerbose("[ContactsController][CallNotContactPopUp][AddAsNew] adding new added contacts");
                    await CheckForNewlyAddedContactsAsync(notInContactViewModel.NotExistContactCollection, contacts);
                    dialog?.Close();
                }
                else
                {
                    model.IsBusy = false;
                }
            }, _ => notInContactViewModel.IsAddNewEnabled));

            Logger.LogVerbose("[ContactsController][CallNotContactPopUp] creating merge button");
            model.AdditionalButtons.Add(ModalPopUpHelper.CreateModalButton("Merge", async _ =>
            {
                // Merge joins the selected mail entry into the contact picked in the search. On
                // success, MergeEventTriggeredAsync marks the entry added, so the same all-added
                // rule as AddAsNew decides whether the dialog closes.
                model.IsBusy = true;
                await MergeEventTriggeredAsync(notInContactViewModel);
                if (!notInContactViewModel.NotExistContactCollection.Any(x => !x.IsAdded))
                {
                    await CheckForNewlyAddedContactsAsync(notInContactViewModel.NotExistContactCollection, contacts);
                    dialog?.Close();
                }
                else
                {
                    model.IsBusy = false;
                }
            }, _ => notInContactViewModel.IsMergeEnabled));
            // The control and dialog are built and shown inside a call through the add-in's
            // dispatcher. Invoke runs the delegate on the dispatcher's thread and waits for it to
            // finish.
            Globals.ThisAddIn.Dispatcher.Invoke(() =>
            {
                // Any exception while building or showing the dialog is swallowed, so the caller
                // still returns the contacts found before it.
                try
                {
                    var control = new NotInContactPopUp(notInContactViewModel);
                    model.UserControl = control;
                    Logger.LogVerbose("[ContactsController][CallNotContactPopUp] creating modal dialog");
                    // The dialog is parented to the current Outlook window handle.
                    dialog = ModalPopUpHelper.CreateModalDialogObject(model, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    dialog.ShowDialog();
                }
                catch
                {
                    // ignored
                }
            });
            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
        }

        /// <summary>
        /// The check for newly add contact.
        /// </summary>
        /// <param name="nonExistingContactCollection">
        /// The non existing contact collection.
        /// </param>
        /// <param name="contacts">
        /// The contacts.
        /// </param>
        private static async Task CheckForNewlyAddedContactsAsync(List<INotInContactPopUp> nonExistingContactCollection, List<Contact> contacts)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());

            // Entries flagged IsAdded are fetched one after another, one backend call each. Each
            // fetched contact is appended to contacts as it comes back.
            foreach (var contactNotExist in nonExistingContactCollection)
            {
                if (contactNotExist.IsAdded)
                {
                    Logger.LogVerbose("[ContactsController][CheckForNewlyAddedContactsAsync] calling api to get contact");
                    Contact contactItm = await GetContactFromBackEndAsync(contactNotExist.AddContact.Email).ConfigureAwait(false);
                    contacts.Add(contactItm);
                }
            }
            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
        }

        /// <summary>
        /// The trigger add new async.
        /// </summary>
        /// <param name="notInContactViewModel">
        /// The not in contact view model.
        /// </param>
        private static async Task<(int responseCode, string errorMessage)> ShowAddNewDialogAsync(DialogNotInContactViewModel notInContactViewModel)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            var errMsg = string.Empty;
            var isSaved = false;
            try
            {
                // Without a selected row, no form is shown. The method then returns code -1 with
                // an empty message.
                if (notInContactViewModel.ContactNotExistSelected != null)
                {
                    Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync] contact row is selected");
                    // Resets the add-in's shared ContactCompanyId to 0 before each new-contact
                    // form.
                    Globals.ThisAddIn.ContactCompanyId = 0;
                    var newContact = notInContactViewModel.ContactNotExistSelected.AddContact;
                    Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync] getting company for contact since new contact is clicked");
                    // Looks up companies for the address's domain. The first company is preset on
                    // the form only when the datastore setting equals the literal below, compared
                    // case-sensitively here.
                    var companyList = await GetCompanyAsync(newContact.Email);
                    if (companyList != null && companyList.Count > 0)
                    {
                        Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync] found company {count}", companyList.Count);
                        if (CytefenConnectSettings.Instance.SettingContactDatastore == "Sharepoint online")
                        {
                            newContact.Company = companyList[0];
                        }
                    }

                    ModalDialog dialog = null;
                    IDialogModel model = new DialogModel
                    {
                        ShowLogo = false,
                        WindowHeader = CytefenResource.NewContact
                    };

                    Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync] creating primary button object");
                    // The save path runs only when ValidateFields returns false. It posts the
                    // contact, re-reads it from the backend, and sets isSaved when a contact comes
                    // back that is not deleted.
                    model.PrimaryButton = ModalPopUpHelper.CreateModalButton("Save", async _ =>
                    {
                        if(!newContact.ValidateFields())
                        {
                            Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync][Save] Field validation successfull");
                            try
                            {
                                // isSaved is a captured local. This handler writes it, and the
                                // return at the end of the method reads it.
                                model.IsBusy = true;
                                Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync][Save] Calling save contact");
                                await CallAddNewSaveAsync(notInContactViewModel, newContact);
                                var savedContact = await GetContactFromBackEndAsync(newContact.Email);
                                isSaved = savedContact != null && !savedContact.IsDeleted;
                            }
                            catch(Exception ex)
                            {
                                Logger.LogError(ex, "[ContactsController][ShowAddNewDialogAsync][Save] Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                            }
                            finally
                            {
                                // The form closes whether the save succeeded or not. Save errors
                                // are only logged, so they surface as isSaved false rather than as
                                // an error message.
                                model.IsBusy = false;
                                dialog?.Close();
                            }
						    Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync][Save] exiting the event");
                        }
					});

                    Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync] creating secondary button object");
                    // Cancel closes the form without saving, leaving isSaved false and the result
                    // code at -1.
                    model.SecondaryButton = ModalPopUpHelper.CreateModalButton("Cancel", _ =>
                    {
                        dialog?.Close();
                    });

                    Logger.LogVerbose("[ContactsController][ShowAddNewDialogAsync] creating user control object");
                    var control = new AddContactPopUp(newContact);
                    model.UserControl = control;
                    dialog = ModalPopUpHelper.CreateModalDialogObject(model, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    // The value returned at the end is built from isSaved as it stands after this
                    // call returns.
                    dialog.ShowDialog();
                    Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                // errMsg is filled only by exceptions from this method's own steps: the company
                // lookup and building or showing the form. Exceptions inside the Save handler are
                // caught there.
                errMsg = ex.Message;
            }

            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            // Returns 0 as the code when the contact was saved and can be found, otherwise -1.
            // The message is empty unless an exception was caught here.
            return (isSaved ? 0 : -1, errMsg);
        }

        /// <summary>
        /// The call add new save method.
        /// </summary>
        /// <param name="notInContactViewModel">
        /// The not in contact view model.
        /// </param>
        /// <param name="newContact">
        /// The new contact.
        /// </param>
        [NotNull]
        private static Task CallAddNewSaveAsync(DialogNotInContactViewModel notInContactViewModel,
                                                 IAddContactPopUp newContact)
        {
            // Builds the request model and posts it on a thread-pool thread. The outcome is
            // reported through add-in notifications, not returned to the caller.
            return Task.Run(async () =>
            {
                Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] creating contact view model object");
                var contactViewModel = new ContactViewModel
                {
                    FirstName = newContact.FirstName,
                    MiddleName = newContact.MiddleName,
                    LastName = newContact.LastName,
                    StatusId = newContact.StatusId,
                    Notes = newContact.Notes,
                    GdprInfo = newContact.GdprInfo
                };
                if (newContact.Id > 0)
                {
                    // For a positive Id, nothing is sent to the backend and no notification is
                    // shown; only this log entry is written.
                    Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] update method called but this is not implemented for now");
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] new contact model");
                    // Company linkage is the single company preset on the form, or an empty list
                    // when none was found.
                    contactViewModel.ListCompanyIds = newContact.Company == null ? new List<int>() { } : new List<int> { Convert.ToInt32(newContact.Company.Id) };
                    // Each new contact gets a freshly generated GUID string as its Uid.
                    contactViewModel.ContactUid = Convert.ToString(Guid.NewGuid());
                    contactViewModel.ExcludedDomainNames = CytefenConnectContext.Instance.Settings.ExcludedDomainNames;
                    // The phone list and the email list each have three entries: the form's value
                    // first, then two blanks.
                    contactViewModel.ListPhoneNumbers = new List<PhoneNumbers>
                                                        {
                                                            new PhoneNumbers
                                                            {
                                                                PhoneNumber = newContact.Phone
                                                            },
                                                            new PhoneNumbers
                                                            {
                                                                PhoneNumber = string.Empty
                                                            },
                                                            new PhoneNumbers
                                                            {
                                                                PhoneNumber = string.Empty
                                                            }
                                                        };

                    contactViewModel.ListEmails = new List<Emails>
                                                  {
                                                      new Emails
                                                      {
                                                          Email = newContact.Email
                                                      },
                                                      new Emails
                                                      {
                                                          Email = string.Empty
                                                      },
                                                      new Emails
                                                      {
                                                          Email = string.Empty
                                                      }
                                                  };
                    contactViewModel.ListJobTitleId = new List<int>();
                    Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] calling api");
                    string result = await Cytefen.Connect.Controllers.ContactsController.Instance.PostContactAsync(contactViewModel).ConfigureAwait(false);
                    Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] api result returned {Details}", result);
                    // The raw response text is classified by substring, tested in this order:
                    // "lastName" means created, then "true" means the contact already exists, then
                    // "activated" means created. Anything else is a failure. Because of this
                    // order, a response containing both "lastName" and "true" counts as created.
                    if (result.Contains("lastName"))
                    {
                        Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] lastname exist");
                        // Records the new contact's first address on the add-in before the created
                        // notification is shown.
                        Globals.ThisAddIn.NotExistContactCreated = contactViewModel.ListEmails?.FirstOrDefault()?.Email;
                        Globals.ThisAddIn.TpControl.ShowContactCreatedNotification();
                    }
                    else if (result.Contains("true"))
                    {
                        Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] contact exist");
                        Globals.ThisAddIn.TpControl.ShowContactExistsNotification();
                    }
                    else if (result.Contains("activated"))
                    {
                        Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] contact is activated");
                        Globals.ThisAddIn.NotExistContactCreated = contactViewModel.ListEmails?.FirstOrDefault()?.Email;
                        Globals.ThisAddIn.TpControl.ShowContactCreatedNotification();
                    }
                    else
                    {
                        Logger.LogVerbose("[ContactsController][CallAddNewSaveAsync] contact failed");
                        Globals.ThisAddIn.TpControl.ShowContactFailedNotification();
                    }
                }

                Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            });
            
        }

        /// <summary>
        /// The get company.
        /// </summary>
        /// <param name="emailId">
        /// The email id.
        /// </param>
        /// <returns>
        /// company
        /// </returns>
        private static async Task<List<Cytefen.Connect.ViewModel.Company>> GetCompanyAsync(string emailId)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            string domain = emailId.Substring(emailId.IndexOf("@", StringComparison.Ordinal) + 1);
            bool isDomainExcluded = false;

            Logger.LogVerbose("[ContactsController][GetCompanyAsync] checking {Domain} for excluded domains", domain);
            // Check if execuded domain names are empty or not
            List<string> listExcludedDomainNames = CytefenConnectSettings.Instance.ExcludedDomainNames;
            if (listExcludedDomainNames != null && listExcludedDomainNames.Count > 0)
            {
                // Excluded domains are compared trimmed and lower-cased on both sides, so an entry
                // " Example.COM " excludes "example.com".
                isDomainExcluded =
                    CytefenConnectSettings.Instance.ExcludedDomainNames.Any(
                        d => d.ToLower().Trim() == domain.ToLower().Trim());
            }

            if (isDomainExcluded == false)
            {
                Logger.LogVerbose("[ContactsController][GetCompanyAsync] domain is not under excluded domain");
                // Only the part before the first dot is sent to the company lookup. For example,
                // "mail.example.com" becomes "mail" and "example.com" becomes "example".
                string otherDomain = domain.Substring(0, domain.IndexOf(".", StringComparison.Ordinal));
                Logger.LogVerbose("[ContactsController][GetCompanyAsync] calling api to get company object");
                var result = await Cytefen.Connect.Controllers.CompanyLinksController.Instance.GetCompanyAsync(otherDomain).ConfigureAwait(false);
                // An error message from the lookup becomes an empty list, so callers only need to
                // check the count.
                if (!string.IsNullOrEmpty(result.errorMessage))
                {
                    Logger.LogVerbose("[ContactsController][GetCompanyAsync] compnay not found");
                    return new List<Cytefen.Connect.ViewModel.Company>(0);
                }
                Logger.LogVerbose("[ContactsController][GetCompanyAsync] returing company");
                return result.listObject;
            }
            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            // An excluded domain returns an empty list without any backend call.
            return new List<Cytefen.Connect.ViewModel.Company>(0);
        }

        /// <summary>
        /// The trigger add new async.
        /// </summary>
        /// <param name="notInContactViewModel">
        /// The not in contact view model.
        /// </param>
        /// <param name="model">
        /// The model.
        /// </param>
        private static async Task<bool> TriggerAddNewAsync(DialogNotInContactViewModel notInContactViewModel, IDialogModel model)
        {
            // Any exception from the form is logged and turned into false, so the AddAsNew handler
            // leaves the entry unmarked and the dialog open.
            try
            {
                Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());

                Logger.LogVerbose("[ContactsController][TriggerAddNewAsync] showing AddContact form");
                // Success means that the form saved a contact that can now be found and no
                // exception message came back. Cancelling the form does not count as added.
                var addResult = await ShowAddNewDialogAsync(notInContactViewModel).ConfigureAwait(false);
                if (addResult.responseCode == 0 && string.IsNullOrEmpty(addResult.errorMessage))
                {
                    Logger.LogVerbose("[ContactsController][TriggerAddNewAsync] contact added successfully");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            }

            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            return false;
        }
               
        /// <summary>
        /// The convert contact object to contact view model async.
        /// </summary>
        /// <param name="contact">
        /// The contact.
        /// </param>
        /// <param name="emailId">
        /// The email id.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private static Task<ContactViewModel> ConvertContactObjectToContactViewModelAsync(Contact contact, string emailId)
        {
            return Task.Run(() =>
            {
                // Builds the model the merge call sends: the backend contact's own fields and
                // child lists, with the mail's address placed first among the emails. The contact
                // Id and child row Ids are copied only when the contact Id is positive, so the
                // same mapping can describe an update or a new record.
                Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());

                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] creating object");
                var contactViewModel = new ContactViewModel
                {
                    FirstName = contact.FirstName,
                    MiddleName = contact.MiddleName,
                    LastName = contact.LastName
                };

                // This datastore check ignores case. For the named store, the status text is sent
                // as StatusId; otherwise the numeric status id is sent as text.
                if (string.Equals(CytefenConnectSettings.Instance.SettingContactDatastore, "Sharepoint online", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] datastore is sharepoint online");
                    contactViewModel.StatusId = contact.StatusName;
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] datastore is azure");
                    contactViewModel.StatusId =  contact.StatusId.ToString();
                }


                contactViewModel.Notes = contact.Notes;
                contactViewModel.GdprInfo = contact.GdprInfo;
                // A zero or negative converted Id leaves Id unset on the model. The child row Ids
                // below are then left out as well.
                int contactId = Convert.ToInt32(contact.Id);
                if (contactId > 0)
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] this is update and not new operation since id is greater than zero");
                    contactViewModel.Id = contactId;
                }

                contactViewModel.ListAddresses = new List<Addresses>();

                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding list address");
                // A contact without stored addresses still gets one blank address entry.
                if (contact.ContactAddressesMapping != null && contact.ContactAddressesMapping.Count > 0)
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] parsing each address object");
                    foreach (ContactAddressesMapping item in contact.ContactAddressesMapping)
                    {
                        Addresses addressItem = item.Addresses;
                        contactViewModel.ListAddresses.Add(new Addresses
                        {
                            Address = addressItem.Address,
                            City = addressItem.City,
                            CountryRegion = addressItem.CountryRegion,
                            PostalCode = addressItem.PostalCode,
                            StateProvince = addressItem.StateProvince
                        });
                        if (contactId > 0)
                        {
                            contactViewModel.ListAddresses[contactViewModel.ListAddresses.Count - 1].Id = addressItem.Id;
                        }
                    }
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding empty address");
                    contactViewModel.ListAddresses.Add(new Addresses
                    {
                        Address = string.Empty,
                        City = string.Empty,
                        CountryRegion = string.Empty,
                        PostalCode = string.Empty,
                        StateProvince = string.Empty
                    });
                }
                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding contact phone numbers");
                // Stored numbers are trimmed, then the list is padded with blanks up to three.
                // Lists longer than three are kept whole. For example, one stored number gives
                // that number plus two blanks.
                if (contact.ContactPhoneNumbersMapping != null && contact.ContactPhoneNumbersMapping.Count > 0)
                {
                    contactViewModel.ListPhoneNumbers = new List<PhoneNumbers>();
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] parsing each phone numbers");
                    foreach (ContactPhoneNumbersMapping item in contact.ContactPhoneNumbersMapping)
                    {
                        contactViewModel.ListPhoneNumbers.Add(new PhoneNumbers
                        {
                            PhoneNumber = item.PhoneNumbers.PhoneNumber.Trim()
                        });
                        if (contactId > 0)
                        {
                            contactViewModel.ListPhoneNumbers[contactViewModel.ListPhoneNumbers.Count - 1].Id =
                                item.PhoneNumbers.Id;
                        }
                    }
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding empty phonenumbers to make count 3 because api requires that.Current count is {Count}", contactViewModel.ListPhoneNumbers.Count);
                    while (contactViewModel.ListPhoneNumbers.Count < 3)
                    {
                        contactViewModel.ListPhoneNumbers.Add(new PhoneNumbers { PhoneNumber = string.Empty });
                    }
                    
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding empty phone numbers");
                    contactViewModel.ListPhoneNumbers = new List<PhoneNumbers>
                                                        {
                                                            new PhoneNumbers
                                                            {
                                                                PhoneNumber = string.Empty
                                                            },
                                                            new PhoneNumbers
                                                            {
                                                                PhoneNumber = string.Empty
                                                            },
                                                            new PhoneNumbers
                                                            {
                                                                PhoneNumber = string.Empty
                                                            }
                                                        };
                }

                contact.ContactWebAddressesMapping = new List<ContactWebAddressesMapping>();

                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding web addresses");
                if (contact.ContactWebAddressesMapping != null && contact.ContactWebAddressesMapping.Count > 0)
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] parsing each web address");
                    foreach (ContactWebAddressesMapping item in contact.ContactWebAddressesMapping)
                    {
                        contactViewModel.ListWebAddresses.Add(new WebAddresses
                        {
                            WebUrl = item.WebAddresses.WebUrl
                        });
                        if (contactId > 0)
                        {
                            contactViewModel.ListWebAddresses[contactViewModel.ListWebAddresses.Count - 1].Id =
                                item.WebAddresses.Id;
                        }
                    }
                }
                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding emails");
                // The mail's address always comes first in ListEmails. The contact's stored
                // addresses follow it.
                contactViewModel.ListEmails = new List<Emails>
                                              {
                                                  new Emails
                                                  {
                                                      Email = emailId
                                                  }
                                              };
                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] merged email added {Email}", emailId);
                if (contact.ContactEmailsMapping != null && contact.ContactEmailsMapping.Count > 0)
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] parsing email object");
                    // Each stored email is captured with its Id and with whether it is blank after
                    // trimming, so blank and non-blank rows can be picked separately.
                    var emailTemp = new List<dynamic>();
                    foreach (ContactEmailsMapping emailItm in contact.ContactEmailsMapping)
                    {
                        dynamic expando = new ExpandoObject();
                        var expandoDict = expando as IDictionary<String, object>;
                        expandoDict.Add("Email", emailItm.Emails.Email);
                        expandoDict.Add("Id", emailItm.Emails.Id);
                        expandoDict.Add("IsEmpty", string.IsNullOrEmpty(emailItm.Emails.Email.Trim()));

                        emailTemp.Add(expando);
                    }
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] checking for non empty emails");
                    var emailsFromBackEnd = emailTemp.Where(x => !x.IsEmpty).ToList();
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] making the email count to 3 by adding empty emails");
                    // Trims the stored addresses kept after the mail's one. Three non-blank
                    // addresses lose the first; fewer than two are topped up with blank rows,
                    // which keep their Ids. For example, 3 non-blank give the last two, and 1
                    // non-blank with 2 blank rows gives that address plus one blank row. Two, or
                    // four or more, non-blank addresses are kept as they are.
                    if (emailsFromBackEnd.Count == 3)
                    {
                        emailsFromBackEnd.RemoveAt(0);
                    }
                    else if (emailsFromBackEnd.Count < 2)
                    {
                        int oldCount = emailsFromBackEnd.Count;
                        emailsFromBackEnd.AddRange(emailTemp.Where(x => x.IsEmpty).Take(2 - oldCount).ToList());
                    }
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding email to viewmodel object");
                    foreach (var emailitem in emailsFromBackEnd)
                    {
                        contactViewModel.ListEmails.Add(new Emails
                        {
                            Email = emailitem.Email
                        });
                        if (contactId > 0)
                        {
                            contactViewModel.ListEmails[contactViewModel.ListEmails.Count - 1].Id = emailitem.Id;
                        }
                    }
                }
                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding empty email to viewmodel object");
                // Pads to three entries. For example, a contact with no stored emails sends the
                // mail's address followed by two blanks.
                while (contactViewModel.ListEmails.Count < 3)
                {
                    contactViewModel.ListEmails.Add(new Emails
                    {
                        Email = string.Empty
                    });
                }
                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding jobmapping object");
                // Only the first job mapping is used. With a positive Id, it is sent as a mapping
                // object carrying its own Id; otherwise only its job title id is listed. No
                // mapping at all sends job title id 0.
                if (contact.ContactJobMapping != null && contact.ContactJobMapping.Count > 0)
                {
                    if (contactId > 0)
                    {
                        Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding jobmapping object for update");
                        contactViewModel.JobMappingObject = new List<ContactJobMapping>
                                                        {
                                                            new ContactJobMapping
                                                            {
                                                                JobTitleId = contact.ContactJobMapping[0].JobTitleId,
                                                                Id=contact.ContactJobMapping[0].Id
                                                            }
                                                        };
                    }
                    else
                    {
                        Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding jobmapping object for new item");
                        contactViewModel.ListJobTitleId = new List<int>
                                                           {
                                                               contact.ContactJobMapping[0].JobTitleId
                                                           };
                    }
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] jobmapping object is null");
                    contactViewModel.ListJobTitleId = new List<int> { 0 };
                }
                Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding company object");
                // Companies follow the same rule as jobs. Only the first mapping is used: a
                // mapping object with its Id when the contact Id is positive, otherwise a bare
                // company id. Company id 0 is sent when there is no mapping.
                if (contact.CompanyContactMapping != null && contact.CompanyContactMapping.Count > 0)
                {
                    if (contactId > 0)
                    {
                        Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding company object for update");
                        contactViewModel.CompanyContactMappingObject = new List<CompanyContactMapping>
                                                                          {
                                                                              new CompanyContactMapping
                                                                              {
                                                                                  CompanyId = contact.CompanyContactMapping[0].CompanyId,
                                                                                  Id = contact.CompanyContactMapping[0].Id
                                                                              }
                                                                          };
                    }
                    else
                    {
                        Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] adding company object for new item");
                        contactViewModel.ListCompanyIds = new List<int> { contact.CompanyContactMapping[0].CompanyId };
                    }
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][ConvertContactObjectToContactViewModelAsync] Company object is null");
                    contactViewModel.ListCompanyIds = new List<int> { 0 };
                }
                Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
                return contactViewModel;
            });
        }

        /// <summary>
        /// The merge contact async.
        /// </summary>
        /// <param name="newContact">
        /// The new contact.
        /// </param>
        /// <param name="existingObject">
        /// The existing object.
        /// </param>
        /// <returns>
        /// bool value
        /// </returns>
        private static async Task<(bool isMerged, string errorMessage)> MergeContactAsync(IAddContactPopUp newContact, dynamic existingObject)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            var errMsg = string.Empty;
            try
            {
                // Nothing is merged unless there is both a selected mail entry and a search
                // selection. Otherwise the method returns false with an empty message.
                if (existingObject != null && newContact != null)
                {
                    Logger.LogVerbose("[ContactsController][MergeContactAsync] new contact and existing selection rows are not null.Getting contact object based on primary selected email");
                    // existingObject is dynamic, so its Email property is resolved at run time.
                    // The chosen contact is re-read from the backend by that address before the
                    // merge.
                    dynamic result = await Cytefen.Connect.Controllers.ContactsController.Instance.GetContactAsync(existingObject.Email).ConfigureAwait(false);
                    Contact contact = JsonConvert.DeserializeObject<Contact>(result);
                    if (contact != null)
                    {
                        Logger.LogVerbose("[ContactsController][MergeContactAsync] new contact and existing selection rows are not null.Creating contact viewmodel object to merge");
                        // The mail entry's address is passed in so the merged contact gets it as
                        // its first email, alongside the contact's own data.
                        ContactViewModel contactViewModel = await ConvertContactObjectToContactViewModelAsync(contact, newContact.Email).ConfigureAwait(false);

                        Logger.LogVerbose("[ContactsController][MergeContactAsync] callingmerge api");
                        // The merge call's bool is returned unchanged. A null contact skips the
                        // call and falls through to false.
                        bool response = await Cytefen.Connect.Controllers.ContactsController.Instance.MergeContact(contactViewModel).ConfigureAwait(false);

                        Logger.LogVerbose("[ContactsController][MergeContactAsync] merge api returned successfully {response}", response);
                        return (response, errMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in {methodName}", Logger.GetCallingMemberDetailsWithFilePath());
                // The exception text is returned so MergeEventTriggeredAsync can show it in a
                // message box.
                errMsg = ex.Message;
            }

            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            // Reached on missing input, a null contact or a caught exception. errMsg is empty
            // unless an exception was caught.
            return (false, errMsg);
        }

        /// <summary>
        /// The merge event triggered async.
        /// </summary>
        /// <param name="notInContactViewModel">
        /// The not in contact view model.
        /// </param>
        private static async Task MergeEventTriggeredAsync(DialogNotInContactViewModel notInContactViewModel)
        {
            Logger.LogInformation("Entered in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
            try
            {
                Logger.LogVerbose("[ContactsController][MergeContactAsync] calling merge contact method");
                // Merges the selected mail entry into the row picked in the search results held on
                // the view model.
                var mergeResults = await MergeContactAsync(notInContactViewModel.ContactNotExistSelected.AddContact, notInContactViewModel.ContactSearchSelectedData);
                Logger.LogVerbose("[ContactsController][MergeContactAsync] checking for result on merge method call");
                if (mergeResults.isMerged)
                {
                    Logger.LogVerbose("[ContactsController][MergeContactAsync] merged successfully");
                    // Marking the entry added lets the Merge button's all-added check close the
                    // dialog once nothing is left.
                    notInContactViewModel.ContactNotExistSelected.IsAdded = true;
                    notInContactViewModel.IsUpdated = true;
                    Globals.ThisAddIn.TpControl.ShowContactMergedNotification();
                }
                else
                {
                    Logger.LogVerbose("[ContactsController][MergeContactAsync] error in merging");
                    // A message box appears only when MergeContactAsync caught an exception. A
                    // plain false from the merge call raises only the failure notification.
                    if (!string.IsNullOrEmpty(mergeResults.errorMessage))
                    {
                        ModalPopUpHelper.ShowMessage(mergeResults.errorMessage, CytefenResource.Error, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                    }
                    Globals.ThisAddIn.TpControl.ShowContactFailedNotification();
                }
            }
            catch (Exception ex)
            {
                // Other exceptions, for example a null ContactNotExistSelected, are only logged.
                // The Merge handler then carries on and clears IsBusy while entries remain
                // unmarked.
                Logger.LogError(ex, "Something went wrong in {methodName}", Logger.GetCallingMemberDetailsWithFilePath());
            }
            Logger.LogInformation("Exited in method {FileDetails}", Logger.GetCallingMemberDetailsWithFilePath());
        }
    }
}
