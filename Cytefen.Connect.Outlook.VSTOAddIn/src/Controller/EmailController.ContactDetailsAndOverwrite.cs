/*
 * Holds EmailController helpers that count conversation items in a sync-error state, check whether
 * the contacts on a logged email already exist, gather mail logging data with sender details, and
 * build the existing-file overwrite prompt. For contacts, ProcessContactDetailsAsync picks the
 * addresses to check by email direction and passes each one to GetListNotExistContactAsync. That
 * method looks the address up through ContactsController, adds missing or deleted contacts to an
 * accumulating collection, and uploads the row's documents when the contact is live. The prompt
 * builder makes one popup entry for the email upload and one for each attachment, seeds their
 * overwrite flag from a user setting, and shows the dialog through the add-in Dispatcher, which is
 * also used for the sync-error count update.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    #region

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using AddinExpress.OL;
    using Cytefen.Xml.Tools;
    using Cytefen.Connect.ClientInterfaces;
    using Cytefen.Connect.Common;
    using Cytefen.Connect.Context;
    using Cytefen.Connect.Controllers;
    using Cytefen.Connect.DataProvider;
    using Cytefen.Connect.DataProvider.Base;
    using Cytefen.Connect.OutlookEmailParser;
    using Cytefen.Connect.OutlookEmailParser.Workarounds;
    using Cytefen.Connect.Outlook.VSTOAddIn.Common;
    using Cytefen.Connect.Outlook.VSTOAddIn.Properties;
    using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
    using Cytefen.Connect.ViewModel;
    using Cytefen.Connect.Lormenex.Tools;
    using Cytefen.Connect.WpfControls;
    using Cytefen.Connect.WpfControls.Common;
    using Cytefen.Connect.WpfControls.EditMetadata.Objects;
    using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
    using Cytefen.ServiceModel.Emails;
    using Microsoft.Extensions.Logging;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Toolkit.Diagnostics;
    using Microsoft.VisualStudio.Threading;
    using Newtonsoft.Json;
    using Telerik.Windows.Controls;
    using Application = System.Windows.Application;
    using Color = System.Windows.Media.Color;
    using Contact = Cytefen.Connect.ViewModel.Contact;
    using Exception = System.Exception;
    using Microsoft.Extensions.Logging.Abstractions;
    using Serilog;
    using Newtonsoft.Json.Linq;

    #endregion

    public static partial class EmailController
    {
        #region Sync Error Status Counting

        /// <summary>
        /// Gets the conversation history and updates the sync error notification view model
        /// with the count of email items that have sync errors
        /// </summary>
        public static async Task UpdateSyncErrorEmailsCountAsync()
        {
            // The whole conversation history is fetched and counted locally, so the count covers
            // every conversation item the history call returns.
            var historyResult = await GetLogHistoryByEmailAsync().ConfigureAwait(false);
            // A null result or a null item list leaves the notification count unchanged instead of
            // setting it to zero.
            if (historyResult?.ConversationItems == null)
            {
                return;
            }

            // Count items with sync error status (EmailStatus.SyncError)
            var syncErrorEmailsCount = historyResult.ConversationItems
                .Count(x => x.EmailDataContainer.SyncStatus == EmailStatus.SyncError);

            // Update UI on the Dispatcher thread
            Globals.ThisAddIn.Dispatcher.Invoke(() =>
            {
                // The count is captured before the Dispatcher call, so only the assignment runs on
                // the UI thread.
                Globals.ThisAddIn.TpControl.SyncErrorNotificationViewModel.NumberOfEmailsWithSyncError =
                    syncErrorEmailsCount;
            });
        }
        #endregion

        #region ContactLogging

        /// <summary>
        /// Checks the recipients or sender of one logged email against the contact store; it
        /// returns nothing, and its effects come from the lookups and uploads inside
        /// GetListNotExistContactAsync.
        /// </summary>
        public static async Task ProcessContactDetailsAsync(
            DataGridRowContact objDataGridRowContact)
        {
            // Any exception from recipient resolution or the lookups is logged and swallowed, so
            // the exit log below is still written.
            try
            {
                LoggerNew.LogInformation(
                    "Entered in {Method}",
                    LoggerNew.GetCallingMemberDetailsWithFilePath(
                        nameof(ProcessContactDetailsAsync)));
                // Collection passed through every lookup, so missing contacts from all recipients
                // build up in one list.
                var listNotExistContact = new ObservableCollection<DataGridRowContact>();

                // Outgoing mail checks each To and CC recipient, while other directions check the
                // row once, which falls back to the sender address.
                if (objDataGridRowContact.EmailLoggingData.EmailData.EmailDirection == EmailDirection.Outgoing)
                {
                    foreach (Recipient objRecipient in objDataGridRowContact.EmailItem.Recipients)
                    {
                        // This variable refers to the same row object, so the assignments below
                        // set this recipient's address and names on that row before its lookup.
                        var objNotExistContact = objDataGridRowContact;
                        // BCC and any other recipient type are skipped.
                        if (objRecipient.Type != (int)OlMailRecipientType.olTo &&
                            objRecipient.Type != (int)OlMailRecipientType.olCC)
                        {
                            continue;
                        }
                        var recipientAddress = objRecipient.Address;
                        // An address without "@" is not an SMTP address, so the Exchange user
                        // behind the entry supplies the primary SMTP address and the display,
                        // first and last names.
                        if (!recipientAddress.Contains("@"))
                        {
                            var exchangeUser = objRecipient.AddressEntry.GetExchangeUser();
                            recipientAddress = exchangeUser.PrimarySmtpAddress;
                            objNotExistContact.FullName = exchangeUser.Name;
                            objNotExistContact.EmailId = recipientAddress;
                            objNotExistContact.FirstName = exchangeUser.FirstName;
                            objNotExistContact.LastName = exchangeUser.LastName;
                        }
                        else
                        {
                            // An SMTP recipient carries no resolved names here, so the name fields
                            // are cleared to stop values from a previous recipient being reused.
                            objNotExistContact.EmailId = recipientAddress;
                            objNotExistContact.FullName = string.Empty;
                            objNotExistContact.FirstName = string.Empty;
                            objNotExistContact.LastName = string.Empty;
                        }

                        // The returned collection is the same one passed in, with any missing or
                        // deleted contact appended.
                        listNotExistContact = await GetListNotExistContactAsync(objNotExistContact, listNotExistContact);
                    }
                }
                else
                {
                    listNotExistContact = await GetListNotExistContactAsync(objDataGridRowContact, listNotExistContact);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, ex.Message);
            }

            LoggerNew.LogInformation(
                "Exited {Method}",
                LoggerNew.GetCallingMemberDetailsWithFilePath(
                    nameof(ProcessContactDetailsAsync)));
        }

        /// <summary>
        /// Looks up one address and sorts the result three ways: not found, found but deleted, or
        /// found and active; only the first two add an entry to the list.
        /// </summary>
        private static async Task<ObservableCollection<DataGridRowContact>> GetListNotExistContactAsync(
            DataGridRowContact objDataGridRowContact,
            ObservableCollection<DataGridRowContact> listNotExistContact)
        {
            LoggerNew.LogInformation(
                "Entered in {Method}",
                LoggerNew.GetCallingMemberDetailsWithFilePath(
                    nameof(GetListNotExistContactAsync)));
            var email = objDataGridRowContact.EmailId;
            // When the row has no EmailId, as for incoming mail, the sender address of the mail
            // item is used instead.
            if (objDataGridRowContact.EmailItem?.SenderEmailAddress != null &&
                string.IsNullOrEmpty(email))
            {
                email = objDataGridRowContact.EmailItem.SenderEmailAddress;
            }
            LoggerNew.LogVerbose("[EmailController][GetListNotExistContactAsync] Getting contact {Email}", email);
            var getContactTask = ContactsController.Instance.GetContactAsync(email);
            var getContactResult = await getContactTask;

            // The contacts controller returns JSON text, and a result that deserializes to null is
            // treated as no contact.
            var contact = JsonConvert.DeserializeObject<Contact>(getContactResult);

            if (contact == null)
            {
                LoggerNew.LogVerbose("[EmailController][GetListNotExistContactAsync] contact result is null");

                // A contact that is not found gets a row built by CheckAndFill from the current
                // row data.
                var obj = CheckAndFill(objDataGridRowContact);
                listNotExistContact.Add(obj);

            }
            else if (contact.IsDeleted)
            {
                LoggerNew.LogVerbose("[EmailController][GetListNotExistContactAsync] contact result is deleted");

                // A deleted contact still counts as not existing, but its row is filled from the
                // deleted contact's stored data.
                var obj = FillNotExistFromDeletedContact(contact, objDataGridRowContact);
                listNotExistContact.Add(obj);
            }
            else
            {
                try
                {
                    LoggerNew.LogVerbose("[EmailController][GetListNotExistContactAsync] contact result is already added");

                    // Documents are uploaded for an existing contact only when the row carries an
                    // email upload status.
                    if (objDataGridRowContact.EmaiUploadStatus != null)
                    {
                        LoggerNew.LogVerbose("[EmailController][GetListNotExistContactAsync] Adding documents in azure table");
                        Dictionary<int, string> azureRecordIds = new Dictionary<int, string>();
                        // The attachment statuses, a new empty record-id map, the resolved
                        // contact, the mail item and its logging data are all passed together to
                        // the upload.
                        await UploadAllDocumentsAsync(
    objDataGridRowContact.ListUploadStatus,
    azureRecordIds,
    contact,
    objDataGridRowContact.EmailItem,
    objDataGridRowContact.EmailLoggingData).ConfigureAwait(false);

                    }
                }
                catch (Exception ex)
                {
                    // Upload failures are logged and swallowed, so the caller still gets the
                    // collection back.
                    LoggerNew.LogError(ex, "[EmailController][GetListNotExistContactAsync] Something went wrong {FileDetails}", LoggerNew.GetCallingMemberDetailsWithFilePath(nameof(GetListNotExistContactAsync)));
                }
            }
            LoggerNew.LogInformation(
                "Exited {Method}",
                LoggerNew.GetCallingMemberDetailsWithFilePath(
                    nameof(GetListNotExistContactAsync)));
            return listNotExistContact;
        }
        #endregion

        # region Seggregating Methods

        /// <summary>
        /// Builds a wrapper around the mail item once and reuses it for both parser calls.
        /// </summary>
        public static async Task<(EmailLoggingData emailLoggingData, string senderEmailId, string senderFirstName, string senderLastName)> GettingMailDataAsync(MailItem eMail, IEmailParser emailParser)
        {
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath(nameof(GettingMailDataAsync)));
            LoggerNew.LogVerbose("[EmailController][GettingMailDataAsync] Getting mail logging data");
            var outlookAddinEmailParserHelper = eMail.CreateMailItemWrapper();
            // The user's own domains are taken from both the signed-in user email and the current
            // Outlook email, capped by the configured maximum number of user mentions.
            var emailLoggingData = await emailParser.GetMailLogDataAsync(
            outlookAddinEmailParserHelper, CytefenConnectSettings.Instance.MaxAllowedUserMentions
        , EmailHelpers.ExtractDomainsFromEmailAddresses([CytefenConnectContext.Instance.UserEmailId, CytefenConnectContext.Instance.CurrentOutlookEmail]), true);
            LoggerNew.LogVerbose("[EmailController][GettingMailDataAsync] Getting sender details");
            // The fourth value from GetSenderDetails is discarded.
            var (curentSenderEmail, curentSenderName, toRecipients, _) = await emailParser.GetSenderDetails(outlookAddinEmailParserHelper).ConfigureAwait(false);
            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath(nameof(GettingMailDataAsync)));
            // The third and fourth tuple slots carry the sender name and the to-recipients value
            // returned by GetSenderDetails.
            return (emailLoggingData, curentSenderEmail, curentSenderName, toRecipients);
        }

        /// <summary>
        /// Turns the email and attachment upload results into popup entries, shows the overwrite
        /// dialog, and returns the entries the user confirmed.
        /// </summary>
        public static async Task<IReadOnlyList<IExistingFileOverWritePopUp>> ProcessExistingFilesWithNewPopUpAsync(IUploadStatus emailUploadResult = null, EmailDirection emailDirection = EmailDirection.Outgoing,
                                                                                Dictionary<string, int> fileSuffixes = null, List<IUploadStatus> attachmentUploaResults = null)
        {
            LoggerNew.LogInformation("Entered in method {FileDetails}", nameof(ProcessExistingFilesWithNewPopUpAsync));
            var itemCollection = new List<IExistingFileOverWritePopUp>();
            var saveEmailUpload = new DialogExistingFileOverWritePopUpCollection();
            ObservableCollection<IExistingFileOverWritePopUp> existingFiles = new ObservableCollection<IExistingFileOverWritePopUp>();
            // The setting is negated, so true for rename-instead-of-overwrite makes every entry
            // default to rename.
            var overWrite = !await Controllers.SettingsController.Instance.GetUserSettingAsync<bool>("DefaultRenameInsteadOfOverwrite");
            if (emailUploadResult != null)
            {
                DialogExistingFileOverWritePopUp result = new DialogExistingFileOverWritePopUp
                {
                    FilePath = emailUploadResult.FilePath,
                    FileName = emailUploadResult.FileName
                };
                var fileName = emailUploadResult.FileName;
                // The type is the text after the last dot: "report.final.pdf" gives "pdf", and a
                // name with no dot gives the whole name, because -1 + 1 is 0.
                var fileType = fileName.Substring(fileName.LastIndexOf('.') + 1);
                result.FileType = fileType;
                // The email entry gets a direction icon instead of a file-type icon.
                result.Icon = emailDirection == EmailDirection.Incoming
                    ? Application.Current.TryFindResource("Image-Download-Success") as ImageSource
                    : Application.Current.TryFindResource("Image-Outgoing") as ImageSource;
                result.Selected = true;
                result.RenameText = string.Empty;
                result.Overwrite = overWrite;
                if (fileSuffixes != null && fileSuffixes.Count > 0)
                {
                    // The stored suffix is read and then incremented, so with "a.pdf" mapped to 2
                    // this entry gets 2 and the next "a.pdf" entry gets 3.
                    result.DuplicateFileSuffix = fileSuffixes[fileName];
                    fileSuffixes[fileName]++;
                }
                else
                {
                    // Without a suffix map, every entry gets a suffix of 1.
                    result.DuplicateFileSuffix = 1;
                }

                existingFiles.Add(result);
            }

            // A null attachment list is treated as empty.
            foreach (var attachmentUploaResult in attachmentUploaResults ?? new List<IUploadStatus>())
            {
                DialogExistingFileOverWritePopUp result = new DialogExistingFileOverWritePopUp
                {
                    FilePath = attachmentUploaResult.FilePath,
                    FileName = attachmentUploaResult.FileName
                };
                var fileName = attachmentUploaResult.FileName;
                var fileType = fileName.Substring(fileName.LastIndexOf('.') + 1);
                result.FileType = fileType;
                // Attachments get an icon chosen from their file type.
                result.Icon = Tools.GetIconImageSourceForFile(fileType);
                result.Selected = true;
                result.RenameText = string.Empty;
                result.Overwrite = overWrite;
                if (fileSuffixes != null && fileSuffixes.Count > 0)
                {
                    result.DuplicateFileSuffix = fileSuffixes[fileName];
                    fileSuffixes[fileName]++;
                }
                else
                {
                    result.DuplicateFileSuffix = 1;
                }

                existingFiles.Add(result);
            }

            // Process existing files
            if (existingFiles.Count > 0)
            {
                // The dialog starts with every entry selected, and the global overwrite option
                // matches the per-entry default.
                saveEmailUpload.ExistingFilesCollection = existingFiles;
                saveEmailUpload.SelectAll = true;
                saveEmailUpload.OverwriteAll = overWrite;
                // The user's answers are returned only when the prompt is confirmed; cancelling
                // returns an empty list, so nothing is retried.
                Globals.ThisAddIn.Dispatcher.Invoke(() =>
                {
                    // Invoke runs the popup call on the UI thread and waits for that call to
                    // return before itemCollection is read.
                    Cytefen.Connect.Controllers.Utility.ModalPopUpHelper.ExistingFileOverwritePopUp(saveEmailUpload, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle, null,
                        _ => itemCollection.AddRange(saveEmailUpload.ExistingFilesCollection));
                });

                LoggerNew.LogVerbose(
                    "[EmailController][ProcessExistingFilesWithNewPopUpAsync] existing file count is {Count}",
                    existingFiles.Count);
            }

            LoggerNew.LogInformation("Exited in method {FileDetails}", nameof(ProcessExistingFilesWithNewPopUpAsync));
            // Empty when there were no files or the prompt was not confirmed.
            return itemCollection;
        }

        #endregion

    }
}
