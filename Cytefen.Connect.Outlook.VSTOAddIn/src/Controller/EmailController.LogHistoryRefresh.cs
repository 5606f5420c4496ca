using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static partial class EmailController
    {
#if OLDER_VERSION // left out of the build: an older upload version (DMS record types, upload queue view) that nothing calls; it needs ThisAddIn.DmsApi/DefaultValuesService, DocumentController, UploadFileToSharepointAsync, GetEmailDataFromMailItem, which exist nowhere
        /// <summary>
        /// Publishes an e-mail to SharePoint and adds associated meta data
        /// </summary>
        /// <param name="eMail">(MailItem) <see cref="Microsoft.Office.Interop.Outlook.MailItem"/> with regards to the inbox</param>
        /// <param name="isCase">(bool) Determines if the e-mail is being uploaded to a case</param>
        /// <param name="fileName">(string) The name that the email file should use on SharePoint</param>
        /// <param name="folderUrl">(string) The url location the e-mails should be uploaded to on SharePoint</param>
        /// <param name="postFix">(optional string) The postfix to append to file and folder names</param>
        /// <param name="uploadMail">(optional bool) Whether or not the e-mail messages should be uploaded as well</param>
        /// <param name="uploadAttachments">(optional bool) Whether or not the attachments of the e-mails should be uploaded as well</param>
        public static async Task<List<DataProvider.Base.IUploadStatus>> UploadEmailAsync(Microsoft.Office.Interop.Outlook.MailItem eMail, bool isCase, string fileName, string folderUrl, bool uploadMail = true, bool uploadAttachments = true, string postFix = "")
        {
            List<Cytefen.ServiceModel.Emails.EmailAttachment> eMailAttachments = new List<ServiceModel.Emails.EmailAttachment>();
            List<DataProvider.Base.IUploadStatus> uploadStatusResults = new List<DataProvider.Base.IUploadStatus>();
            List<Cytefen.ServiceModel.Emails.EmailAttachment> attachmentsToSave = new List<ServiceModel.Emails.EmailAttachment>();
            List<DataProvider.Base.IUploadStatus> uploadResults = new List<DataProvider.Base.IUploadStatus>();
            // The message is queued in the upload list before its title is worked out, so the
            // renaming and counting methods already see it.
            Globals.ThisAddIn.EmailUploadTask.UploadMails.Add(new UploadMailsViewModel() { EmailTitle = eMail.Subject, From = eMail.SenderName, EntryId = eMail.EntryID });
            var (logEmailData, recordTypeGuid, fromName, emailSubject) = await GetEmailDataFromMailItem(eMail);
            IEmailParser e = GetEmailParser(eMail);
            if (e != null)
            {
                logEmailData = e.FetchEmailCustomTag(logEmailData);
                if (e.EnableCustomTitle())
                {
                    // When the parser enables a custom title, the title comes from the parser and
                    // the default values lookup is skipped.
                    var customEmailTitle = await e.GetRecordTitle(Globals.ThisAddIn.DmsApi, folderUrl, fileName, postFix);
                    return await UploadFileToSharepointAsync(eMail, isCase, customEmailTitle, folderUrl, attachmentsToSave, logEmailData, uploadMail, uploadAttachments);
                }
            }
            // Default values for the folder feed the record type used in the valid title.
            var defaultValuesContext = await Globals.ThisAddIn.DefaultValuesService.GetDefaultValuesContextAsync(folderUrl).ConfigureAwait(false);
            string emailTitle = DocumentController.MakeValidDocumentTitle(fileName, isCase, postFix, recordTypeGuid, defaultValuesContext, emailSubject);
            return await UploadFileToSharepointAsync(eMail, isCase, emailTitle, folderUrl, attachmentsToSave, logEmailData, uploadMail, uploadAttachments);
        }

        public static async Task<List<UploadMailsViewModel>> ChangeMailTitlesAsync(string postFix)
        {
            // Only titles that occur more than once are renamed, and every copy in a group is
            // numbered, including the first. With an empty postFix, two "Report.msg" entries
            // become "Report (1).msg" and "Report (2).msg".
            var files = Globals.ThisAddIn.EmailUploadTask.UploadMails.GroupBy(x => x.EmailTitle, (title, viewModels) => new { Key = title, Value = viewModels }).Where(x => x.Value.Count() > 1).ToList();
            foreach (var file in files)
            {
                int i = 1;
                foreach (var message in file.Value)
                {
                    // The postfix and counter go before the extension so the file type is kept;
                    // Trim drops the space left when the title has no base name.
                    message.EmailTitle = (Path.GetFileNameWithoutExtension(message.EmailTitle) + postFix + $" ({i})" + Path.GetExtension(message.EmailTitle)).Trim();
                    Globals.ThisAddIn.TpControl.ObjMainWindow.ucHistory.UploadMailsTasks.Items.Refresh();
                    i++;
                }
            }
            return Globals.ThisAddIn.EmailUploadTask.UploadMails;
        }
        
        public static async Task<Dictionary<string, int>> GetMatchingRecordTypesCountAsync(string folderUrl)
        {
            // The default values for the folder supply the record types that a prefix must match.
            var dMap = await Globals.ThisAddIn.DefaultValuesService.GetDefaultValuesContextAsync(folderUrl).ConfigureAwait(false);
            Dictionary<string, int> results = new Dictionary<string, int>();
            foreach (var item in Globals.ThisAddIn.EmailUploadTask.UploadMails)
            {
                if (item.EmailTitle.Contains('-'))
                {
                    // The record type is taken as the text before the first '-', lowercased and
                    // stripped of ".msg" or ".eml". For "Invoice - March.msg" the prefix is
                    // "invoice".
                    string prefix = item.EmailTitle.Split('-')[0].ToLower().Replace(".msg", "").Replace(".eml", "").Trim();
                    bool found = false;
                    // One prefix can match, and increment, more than one key already in the
                    // results.
                    foreach (var key in results.Keys.ToList())
                    {
                        if (matchTwoStrings(key, prefix))
                        {
                            found = true;
                            results[key]++;
                        }
                    }
                    // A new key is added only when the prefix matches a record type from the
                    // folder's default values, so titles without a known type are not counted.
                    if (!found && dMap.RecordTypes.Any(x => matchTwoStrings(x.Title, prefix)))
                    {
                        if (results.ContainsKey(prefix))
                        {
                            results[prefix]++;
                        }
                        else
                        {
                            results.Add(prefix, 1);
                        }
                    }
                }
            }
            return results;
        }

        private static async Task RemoveMailUploadFromList()
        {
            await Globals.ThisAddIn.Dispatcher.InvokeAsync<Task>(async () =>
            {
                if (Globals.ThisAddIn.EmailUploadTask.UploadMails.Count > 0)
                {
                    // The item source is rebound to the shared list before refreshing, so the grid
                    // shows the current queue.
                    Globals.ThisAddIn.TpControl.ObjMainWindow.ucHistory.UploadMailsTasks.ItemsSource = Globals.ThisAddIn.EmailUploadTask.UploadMails;
                    Globals.ThisAddIn.TpControl.ObjMainWindow.ucHistory.UploadMailsTasks.Items.Refresh();
                    var uploadTasks = Globals.ThisAddIn.EmailUploadTask.UploadTasks;
                    var uploadMails = Globals.ThisAddIn.EmailUploadTask.UploadMails;
                    while (uploadTasks.Count > 0)
                    {
                        // WhenAny returns a task that has already completed, so reading Result
                        // does not block the dispatcher.
                        var firstFinishedTask = await Task.WhenAny(uploadTasks);
                        if (firstFinishedTask.IsFaulted)
                        {
                            Logger.LogError(firstFinishedTask.Exception, firstFinishedTask.Exception.Message);
                        }
                        var uploadResults = firstFinishedTask.Status == TaskStatus.RanToCompletion ? firstFinishedTask.Result : null;
                        if (uploadResults != null && uploadResults.Count > 0)
                        {
                            // The message is found through the EntryId of the first status in the
                            // result. Results that are null or empty leave their message without a
                            // Completed status.
                            var vm = uploadMails.Where(email => email.EntryId == uploadResults[0]?.EntryId).FirstOrDefault();
                            if (vm != null)
                            {
                                vm.UploadStatus = Cytefen.Connect.WpfControls.SearchExplorer.UploadStatus.Completed;
                            }
                        }
                        // A new list without the finished task replaces the shared one, so the
                        // loop ends once every task has been removed.
                        Globals.ThisAddIn.EmailUploadTask.UploadTasks = new List<Task<List<DataProvider.Base.IUploadStatus>>>(uploadTasks.Except(new[] { firstFinishedTask }));
                        uploadTasks = Globals.ThisAddIn.EmailUploadTask.UploadTasks;
                        Globals.ThisAddIn.TpControl.ObjMainWindow.ucHistory.UploadMailsTasks.Items.Refresh();
                    }
                    if (uploadTasks.Count == 0)
                    {
                        // The queue is cleared only after all upload tasks have finished. Then the
                        // history log is reloaded.
                        Globals.ThisAddIn.EmailUploadTask.UploadMails.Clear();
                        Globals.ThisAddIn.TpControl.ObjMainWindow.ucHistory.UploadMailsTasks.Items.Refresh();
                        RefreshLogHistoryAsync().ConfigureAwait(false);
                    }
                }
            });
        }
#endif

        private static bool matchTwoStrings(string completeString, string subString)
        {
            if (completeString == subString)
            {
                return true;
            }
            // Apostrophes are removed before the second exact comparison, so "Client's" matches
            // "Clients".
            subString = subString.Replace("'", "");
            completeString = completeString.Replace("'", "");
            if (completeString == subString)
            {
                return true;
            }

            string key = completeString.ToLower(CultureInfo.InvariantCulture);
            subString = subString.ToLower(CultureInfo.InvariantCulture);
            if (subString.Length < key.Length)
            {
                // Splits on every letter that occurs in subString, so only the characters of key
                // that are not in subString survive, joined by spaces.
                key = string.Join(" ", key.Split(subString.Where(char.IsLetter).ToArray(), StringSplitOptions.RemoveEmptyEntries));
                subString = string.Join(" ", subString.Split(subString.Where(char.IsLetter).ToArray(), StringSplitOptions.RemoveEmptyEntries));
            }
            else
            {
                // Here the split letters come from key instead, so both strings are reduced to
                // what is not in key.
                subString = string.Join(" ", subString.Split(key.Where(char.IsLetter).OrderByDescending(x => x).ToArray(), StringSplitOptions.RemoveEmptyEntries));
                key = string.Join(" ", key.Split(key.Where(char.IsLetter).OrderByDescending(x => x).ToArray(), StringSplitOptions.RemoveEmptyEntries));
            }

            // Fixes 'G.P.' be equalized to 'GP'
            key = key.Replace(".", "");
            subString = subString.Replace(".", "");
            // Digits from key split both strings, which keeps differences in numbers from counting
            // against a match.
            key = string.Join(" ", key.Split((from s in key where char.IsNumber(s) select s).ToArray(), StringSplitOptions.RemoveEmptyEntries));
            subString = string.Join(" ", subString.Split((from s in key where char.IsNumber(s) select s).ToArray(), StringSplitOptions.RemoveEmptyEntries));
            // Spaces are dropped last, so the comparison ignores where the splits fell.
            key = key.Replace(" ", string.Empty);
            subString = subString.Replace(" ", string.Empty);

            return key.Equals(subString);
        }

        public static async Task RefreshLogHistoryAsync()
        {
            // The history reload runs on the add-in dispatcher, the thread that owns the history
            // control.
            await Globals.ThisAddIn.Dispatcher.BeginInvoke(
                new Action(delegate
                {
                    Globals.ThisAddIn.TpControl.ObjMainWindow.ucHistory.getHistoryLogs();
                }));
        }
    }
}
