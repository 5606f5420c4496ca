/*
 * Files an Outlook mail item, its attachments, or both into a target folder URL, and returns one
 * upload status per filed item. The mail is parsed, saved to a temp folder and uploaded first. The
 * attachments are then uploaded concurrently, and any upload that finds an existing file (Dublett)
 * is collected for a loop that shows an overwrite/rename popup and retries until nothing is left
 * to resolve. After that, the attachments are linked to the mail document, and on success the
 * sender contact, email tracking, subject postfix, folder icon and logging data are written. The
 * temp folder is deleted in the finally block whatever the outcome.
 */
using Cytefen.Connect.ClientInterfaces;
using Cytefen.Connect.WpfControls;
using System;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using Cytefen.Connect.Context;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.ServiceModel.Emails;
using Microsoft.Extensions.Logging;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.ModalPopUpUserControl;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.Resources.Resources;
using System.Security.Cryptography;
using Cytefen.Connect.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Exception = System.Exception;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    public static partial class EmailController
    {
        #region Private Members

        /// <summary>
        ///     Uploads the email and attachment asynchronously from passed arguments.
        /// </summary>
        /// <param name="eMail">Selected mailItem</param>
        /// <param name="webUrl">Web url</param>
        /// <param name="folderUrl">Folder Url</param>
        /// <param name="fileName">Name of the file</param>
        /// <param name="uploadAttachments">defines whether attachments are to be uploaded</param>
        /// <param name="selectedAttachments">defines attachments which are to be selectively uploaded</param>
        /// <param name="postFix">postfix added to the mail subject.</param>
        /// <returns>Returns the UploadStatus</returns>
        private static async Task<List<IUploadStatus>> ProcessUploadNewAsync(MailItem eMail, string webUrl, string folderUrl, string fileName, bool uploadAttachments = false, List<IAttachmentFile> selectedAttachments = null, string postFix = "", bool isCase = false, bool uploadMail = true)
        {
            LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            // Collects the attachment objects that end up in fullMailData.Attachments when the
            // filing is logged at the end.
            List<EmailAttachment> attachments = new List<EmailAttachment>();
            List<IUploadStatus> uploadResults = new List<IUploadStatus>();
            // Declared outside the try so the finally block can delete the temp folder; it stays
            // empty if the method fails before GetEmailTempFilePath, and then nothing is deleted.
            string folderPath = string.Empty;
            bool emailExists = false;
            // Read before the try block, so an exception raised by the COM SenderName property
            // leaves the method unlogged and uncaught.
            string senderName = Convert.ToString(eMail.SenderName);
            try
            {
                // The parser gets delegates rather than values, so the current user email, the
                // user name and the MAPI session object are read only when the parser calls them.
                IEmailParser emailParser = new Cytefen.Connect.OutlookEmailParser.EmailParser(() => { return CurrentUserEmail; }, () => { return CurrentUserName; }, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);
                var mailData = await GettingMailDataAsync(eMail, emailParser);
                var fullMailData = mailData.emailLoggingData;
                var senderEmailId = mailData.senderEmailId;
                var senderFirstName = mailData.senderFirstName;
                var senderLastName = mailData.senderLastName;
                // The same defaultValuesContext goes to every upload call below, for the mail and
                // the attachments and for first attempts and retries, so all filed items get the
                // same contact-derived defaults.
                var defaultValuesContext = await GetContactsFromEmailDataAsync(eMail, fullMailData, isCase);
                (folderPath, string filePath) = GetEmailTempFilePath(eMail);
                // A subject-less name gets the configured prefix, so ".msg" becomes the setting
                // value followed by ".msg", while an empty fileName becomes the bare setting value
                // with no extension.
                if (string.IsNullOrEmpty(fileName)|| fileName == ".eml"|| fileName == ".msg")
                {
                    var noSubjectName = CytefenConnectSettings.Instance.EmailNoSubjectFileName;
                    fileName = noSubjectName + fileName;
                }
                IUploadStatus emailUploadResult = null;
                // With uploadMail false only attachments are filed, emailUploadResult stays null
                // and the mail never enters the conflict loop.
                if (uploadMail)
                {
                    emailUploadResult = await UploadEmailNewAsync(eMail.EntryID, fileName, filePath, folderUrl, isCase: isCase, defaultValuesContext: defaultValuesContext);
                    // A failed mail upload ends the method before any attachment is sent; the
                    // finally block still deletes the temp folder, but the return skips the final
                    // sort and exit log.
                    if (emailUploadResult.Status == BaseTypes.UploadStatus.Failed)
                    {
                        Logger.LogError("MailUpload - " + emailUploadResult.Error, "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                        // An error text naming the SharePointLocationInformation type is shown as
                        // the InvalidLink resource; any other error text is shown unchanged.
                        var errorMessage = emailUploadResult.Error.Contains("Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation") ? CytefenResource.InvalidLink : emailUploadResult.Error;
                        // Message boxes have to run on the add-in dispatcher because a caller may
                        // run this code on a pool thread.
                        Globals.ThisAddIn.Dispatcher.Invoke(() =>
                        {
                            ModalPopUpHelper.ShowMessage(errorMessage, CytefenResource.UploadError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                        });
                        return uploadResults;
                    }

                    // Dublett means the file already exists in the target; the result is not
                    // reported yet but is kept in emailUploadResult so the popup can offer it for
                    // overwrite or rename.
                    if (emailUploadResult.Status != BaseTypes.UploadStatus.Dublett)
                    {
                        uploadResults.Add(emailUploadResult);
                    }
                    else
                    {
                        emailExists = true;
                    }
                }
                else
                {
                    emailExists = false;
                }

                List<Task<(IUploadStatus uploadStatus, EmailAttachment attachment, List<Task> emailTrackingTasks)>> attachmentUploadTasks = new List<Task<(IUploadStatus uploadStatus, EmailAttachment attachment, List<Task> emailTrackingTasks)>>();
                // Attachments are sent only when the mail has at least one and uploadAttachments
                // is set; a non-null selectedAttachments list replaces the full collection, so an
                // empty list uploads nothing.
                if ((eMail.Attachments.Count > 0) && (uploadAttachments))
                {
                    if (selectedAttachments != null)
                    {
                        foreach (var attachment in selectedAttachments)
                        {
                            // Tasks are started without awaiting so all attachments upload
                            // concurrently; they are awaited together below.
                            var attachmentUploadTask = UploadEmailAttachmentsNewAsync(eMail, attachment.AttachmentItem, attachment.FileName, folderPath, folderUrl, isCase, defaultValuesContext);
                            attachmentUploadTasks.Add(attachmentUploadTask);
                        }
                    }
                    else
                    {
                        foreach (Attachment attachmentItem in eMail.Attachments)
                        {
                            var attachmentUploadTask = UploadEmailAttachmentsNewAsync(eMail, attachmentItem, attachmentItem.FileName, folderPath, folderUrl, isCase, defaultValuesContext);
                            attachmentUploadTasks.Add(attachmentUploadTask);
                        }
                    }
                }

                // If any attachment task faults, this await throws into the outer catch, which
                // logs it and skips linking, tracking and logging; the results gathered so far are
                // still sorted and returned.
                await Task.WhenAll(attachmentUploadTasks);

                List<Task> emailTrackingAttachmentTasks = new List<Task>();
                List<IContainerLocationItem> attachmentItems = new List<IContainerLocationItem>();
                List<Tuple<IUploadStatus, EmailAttachment>> uploadedAttachmentInformationTuples = new List<Tuple<IUploadStatus, EmailAttachment>>(attachmentUploadTasks.Count * 2);
                // Passed to the doc-link updates below and awaited only at the end of the success
                // path, after the mail log is saved.
                List<Task> emailTrackingAttachmentlinkingTasks = new List<Task>();
                List<IUploadStatus> duplicateAttachmentUploadResults = new List<IUploadStatus>();
                foreach (Task<(IUploadStatus uploadStatus, EmailAttachment attachment, List<Task> emailTrackingTasks)> uploadTask in attachmentUploadTasks)
                {
                    (IUploadStatus attachmentUploadResult, EmailAttachment emailAttachment, List<Task> emailTrackingTasks) = uploadTask.Result;
                    // A null status means nothing was uploaded for that attachment, so it is
                    // neither reported nor retried.
                    if (attachmentUploadResult != null)
                    {
                        if (attachmentUploadResult.Status != BaseTypes.UploadStatus.Dublett)
                        {
                            uploadResults.Add(attachmentUploadResult);

                            if (emailAttachment != null)
                            {
                                attachments.Add(emailAttachment);
                            }

                            // Links are collected only when the mail itself is filed, because each
                            // link goes from the mail document to an attachment document.
                            if (CytefenConnectSettings.Instance.LinkDocAttachments && uploadMail)
                            {
                                try
                                {
                                    attachmentItems.Add(attachmentUploadResult.UploadItem);
                                    uploadedAttachmentInformationTuples.Add(new Tuple<IUploadStatus, EmailAttachment>(attachmentUploadResult, emailAttachment));
                                }
                                catch (Exception e)
                                {
                                    Logger.LogError($"Email upload - Attachment -{emailAttachment.Name} - Error - {e}");
                                }
                            }
                        }
                        else
                        {
                            // Duplicates are held back from the results until the user decides on
                            // them in the conflict loop.
                            duplicateAttachmentUploadResults.Add(attachmentUploadResult);
                        }
                    }

                    // Each iteration replaces the list, so after the loop it holds the tracking
                    // tasks returned by the last attachment task, which are later passed to
                    // UpdateEmailTrackingChangesAsync.
                    emailTrackingAttachmentTasks = emailTrackingTasks;
                }

                List<IUploadStatus> existingAttachmentFiles = duplicateAttachmentUploadResults.Where(result => result.Status == BaseTypes.UploadStatus.Dublett)
                                                                                               .ToList();

                // Each pass shows one popup for every still-conflicting file; a rename that
                // collides again keeps the file in the next pass, and deselected files drop out of
                // the loop.
                while (existingAttachmentFiles.Count > 0 || emailExists)
                {
                    // The mail is offered in the popup only while its last result is still
                    // Dublett; once a retry gives another status it is no longer listed.
                    IUploadStatus tempEmailResult = emailUploadResult != null && emailUploadResult.Status == BaseTypes.UploadStatus.Dublett ?
                        emailUploadResult : null;

                    List<string> existingAttachmentNames = existingAttachmentFiles.Select(x => x.FileName)
                                                                                  .ToList();
                    // The mail's folder URL takes precedence over the attachments' folder, and the
                    // mail name is put first in the name list so it leads the popup.
                    var existingFilesFolderUrl = existingAttachmentFiles.Count > 0 ?
                        existingAttachmentFiles[0].FolderUrl : string.Empty;
                    if (tempEmailResult != null)
                    {
                        existingFilesFolderUrl = tempEmailResult.FolderUrl;
                        existingAttachmentNames.Insert(0, tempEmailResult.FileName);
                    }

                    Dictionary<string, int> existingFileParts = await GetExistingFileListAsync(existingAttachmentNames, existingFilesFolderUrl);

                    // The returned view models are matched back to the upload results by FilePath,
                    // both for the mail and for each attachment.
                    IReadOnlyList<IExistingFileOverWritePopUp> lstExistingFilesViewModel = await ProcessExistingFilesWithNewPopUpAsync(
                        tempEmailResult, fullMailData.EmailData.EmailDirection, existingFileParts, existingAttachmentFiles);
                    List<IUploadStatus> existingAttachmentUploadResultsRetry = new List<IUploadStatus>();
                    Task<IUploadStatus> emailAttachmentUpload = null;

                    if (emailUploadResult != null && emailUploadResult.Status == BaseTypes.UploadStatus.Dublett)
                    {
                        IExistingFileOverWritePopUp existingEmailViewModel = lstExistingFilesViewModel.Where(f => f.FilePath == emailUploadResult.FilePath)
                                                                                                      .FirstOrDefault();
                        string tempFileName = emailUploadResult.FileName;
                        // Only files ticked in the popup are retried; Overwrite re-uploads under
                        // the same name with the overwrite flag, otherwise a non-empty RenameText
                        // plus FileType gives the new name, for example "Report" and "msg" give
                        // "Report.msg".
                        if (existingEmailViewModel != null && existingEmailViewModel.Selected)
                        {
                            if (!existingEmailViewModel.Overwrite && !string.IsNullOrEmpty(existingEmailViewModel.RenameText))
                            {
                                tempFileName = existingEmailViewModel.RenameText + "." + existingEmailViewModel.FileType;
                            }

                            emailAttachmentUpload = UploadEmailNewAsync(eMail.EntryID, tempFileName, filePath, folderUrl, existingEmailViewModel.Overwrite, isCase: isCase, defaultValuesContext: defaultValuesContext);
                            if (emailAttachmentUpload != null)
                            {
                                emailUploadResult = await emailAttachmentUpload;
                                // Failed and CustomFailed end the method at once, so attachment
                                // retries for this pass never start and the results so far are
                                // returned unsorted.
                                if (emailUploadResult.Status == Connect.DataProvider.Base.BaseTypes.UploadStatus.Failed)
                                {
                                    Globals.ThisAddIn.Dispatcher.Invoke(() =>
                                    {
                                        ModalPopUpHelper.ShowMessage(emailUploadResult.Error, CytefenResource.UploadError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                                    });
                                    return uploadResults;
                                }
                                else if (emailUploadResult.Status == Connect.DataProvider.Base.BaseTypes.UploadStatus.CustomFailed)
                                {
                                    Globals.ThisAddIn.Dispatcher.Invoke(() =>
                                    {
                                        // CustomFailed is reported to the user as a path or URL
                                        // that is too long.
                                        ModalPopUpHelper.ShowMessage($"{CytefenResource.PathUrlTooLongErrorMessage}{'.'}", CytefenResource.UploadError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle);
                                    });
                                    return uploadResults;
                                }
                                else if (emailUploadResult.Status != Connect.DataProvider.Base.BaseTypes.UploadStatus.Dublett)
                                {
                                    uploadResults.Add(emailUploadResult);
                                    emailExists = false;
                                }
                                else
                                {
                                    // A renamed mail that still collides keeps emailExists true,
                                    // and its FileName is taken from the view model so the next
                                    // popup shows that name.
                                    emailUploadResult.FileName = existingEmailViewModel.FileName;
                                    emailExists = true;
                                }
                            }
                        }
                        else
                        {
                            // A deselected mail is reported with its Dublett status at the front
                            // of the results, and emailExists is cleared so the mail no longer
                            // keeps the loop running.
                            uploadResults.Insert(0, emailUploadResult);
                            emailExists = false;
                        }
                    }

                    List<Task<(IUploadStatus, EmailAttachment)>> attachmentUploadRetryTasks = new List<Task<(IUploadStatus, EmailAttachment)>>();
                    foreach (IUploadStatus existingAttachmentFile in existingAttachmentFiles)
                    {
                        IExistingFileOverWritePopUp existingAttachmentViewModel = lstExistingFilesViewModel.Where(f => f.FilePath == existingAttachmentFile.FilePath)
                                                                                                     .FirstOrDefault();

                        string tempFileName = existingAttachmentFile.FileName;
                        if (existingAttachmentViewModel != null && existingAttachmentViewModel.Selected)
                        {
                            if (!existingAttachmentViewModel.Overwrite && !string.IsNullOrEmpty(existingAttachmentViewModel.RenameText))
                            {
                                tempFileName = existingAttachmentViewModel.RenameText + "." + existingAttachmentViewModel.FileType;
                            }

                            // Retries re-upload from the file path stored in the duplicate result;
                            // a deselected attachment is neither retried nor reported.
                            Task<(IUploadStatus, EmailAttachment)> attachmentUploadTask = UploadEmailAttachmentsByPathAsync(existingAttachmentFile.FilePath, tempFileName, folderUrl, existingAttachmentViewModel.Overwrite, isCase, defaultValuesContext);
                            attachmentUploadRetryTasks.Add(attachmentUploadTask);
                        }
                    }

                    // As in the first pass, a faulted retry makes this await throw into the outer
                    // catch.
                    await Task.WhenAll(attachmentUploadRetryTasks);
                    foreach (Task<(IUploadStatus uploadStatus, EmailAttachment attachment)> uploadTask in attachmentUploadRetryTasks)
                    {
                        (IUploadStatus attachmentUploadResult, EmailAttachment emailAttachment) = uploadTask.Result;
                        if (attachmentUploadResult != null)
                        {
                            if (attachmentUploadResult.Status != BaseTypes.UploadStatus.Dublett)
                            {
                                uploadResults.Add(attachmentUploadResult);

                                // Same linking rule as the first pass, but exceptions here are
                                // dropped without logging.
                                if (CytefenConnectSettings.Instance.LinkDocAttachments && uploadMail)
                                {
                                    try
                                    {
                                        attachmentItems.Add(attachmentUploadResult.UploadItem);
                                        uploadedAttachmentInformationTuples.Add(new Tuple<IUploadStatus, EmailAttachment>(attachmentUploadResult, emailAttachment));
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // An attachment that still collides takes its displayed name from
                                // the matching view model and stays in the list for the next pass.
                                attachmentUploadResult.FileName = lstExistingFilesViewModel.Where(f => f.FilePath == attachmentUploadResult.FilePath)
                                                                                              .FirstOrDefault()
                                                                                              .FileName;
                                existingAttachmentUploadResultsRetry.Add(attachmentUploadResult);
                            }
                        }

                        // In the retry pass the attachment object is collected whatever the upload
                        // status.
                        if (emailAttachment != null)
                        {
                            attachments.Add(emailAttachment);
                        }
                    }

                    // Only attachments that still collide carry into the next pass; when this list
                    // is empty and emailExists is false, the loop ends.
                    existingAttachmentFiles = existingAttachmentUploadResultsRetry;
                }

                // When uploadMail is false, attachmentItems and the tuple list stay empty because
                // both were filled only when the mail was filed, so the linking steps receive
                // empty lists.
                if (CytefenConnectSettings.Instance.LinkDocAttachments)
                {
                    try
                    {
                        await UpdateEmailDocLinkAsync(emailUploadResult, attachmentItems, emailTrackingAttachmentlinkingTasks);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, ex.Message);
                    }

                    // Each attachment is linked separately and its failure is logged, so one bad
                    // link does not stop the others.
                    foreach (var uploadedAttachmentInformation in uploadedAttachmentInformationTuples)
                    {
                        try
                        {
                            IUploadStatus attachmentUploadResult = uploadedAttachmentInformation.Item1;
                            EmailAttachment emailAttachment = uploadedAttachmentInformation.Item2;
                            await UpdateAttachmentDocLinkAsync(emailUploadResult, emailAttachment, attachmentUploadResult, emailTrackingAttachmentlinkingTasks);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, ex.Message);
                        }
                    }
                }

                // When no mail upload took place, the first collected result is used as the mail
                // result and given the mail's EntryId; with no results at all the indexer throws
                // into the outer catch.
                if (emailUploadResult == null)
                {
                    emailUploadResult = uploadResults[0];
                    emailUploadResult.EntryId = fullMailData.EmailData.EntryId;
                }

                // Contact, tracking, subject and logging updates run only when that result
                // succeeded fully or partly.
                if (emailUploadResult.Status == BaseTypes.UploadStatus.Succeeded ||
                    emailUploadResult.Status == BaseTypes.UploadStatus.PartiallySucceeded)
                {
                    var dataRowContact = new DataGridRowContact();
                    dataRowContact.LastName = senderLastName;
                    dataRowContact.FirstName = senderFirstName;
                    dataRowContact.FullName = senderName;
                    dataRowContact.EmaiUploadStatus = emailUploadResult;
                    dataRowContact.EmailItem = eMail;
                    dataRowContact.EmailId = senderEmailId;
                    dataRowContact.EmailLoggingData = fullMailData;
                    dataRowContact.ListUploadStatus = uploadResults;
                    await ProcessContactDetailsAsync(dataRowContact);
                    await UpdateEmailTrackingChangesAsync(filePath, emailTrackingAttachmentTasks);

                    // A caller-supplied postFix is used as given; otherwise the case number is
                    // looked up from the target folder.
                    if (string.IsNullOrEmpty(postFix))
                    {
                        //Add the case reference number to the subject line.
                        postFix = await GetVerifyAndGetCaseNoFromFolderAsync(folderUrl);
                    }
                    ChangeMailSubject(eMail, postFix);

                    // Get the icon information
                    string pinnedIcon = "sp_folder";
                    // The folder's DocIcon field value becomes the pinned icon when it is a
                    // string; a missing field, a non-string value or any exception keeps
                    // "sp_folder".
                    try
                    {
                        var sharePointLocation = new SharePointLocationInformation(folderUrl);
                        var containerLocation = await Globals.ThisAddIn.DataSourceProvider.GetDataSourceByLocationInformation(sharePointLocation).GetContainerLocation(sharePointLocation);
                        IFieldValue icon = containerLocation.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "DocIcon");
                        if (icon != null)
                        {
                            var iconvalue = await icon.GetDisplayValue();
                            pinnedIcon = (iconvalue as string) ?? "sp_folder";
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex.ToString(), "Something went wrong in {methodName}");
                    }

                    fullMailData.LogLocation = emailUploadResult.FullUrlToFile;
                    // Without a mail upload the log location is built from the folder URL and the
                    // sanitized name, for example "/sites/a/Docs/" and "x.msg" give
                    // "sites/a/Docs/x.msg", since Trim removes slashes at both ends.
                    if (!uploadMail)
                    {
                        var newSanitizedFileName = Tools.SanitizeFileName(fileName);
                        var cleanedFolderUrl = folderUrl.Trim('/');
                        fullMailData.LogLocation = cleanedFolderUrl + "/" + newSanitizedFileName;
                    }

                    fullMailData.Location = emailUploadResult.Locations;
                    fullMailData.Attachments = attachments;
                    EmailStatus emailStatus = EmailStatus.UploadWithoutErrors;
                    // A single partially succeeded item, attachments included, marks the whole
                    // filing as UploadWithErrors; null entries are skipped by the null-conditional
                    // check.
                    if (uploadResults.Any(res => res?.Status == BaseTypes.UploadStatus.PartiallySucceeded))
                    {
                        emailStatus = EmailStatus.UploadWithErrors;
                    }
                    fullMailData.SyncStatus = emailStatus.ToString();
                    fullMailData.Icon = pinnedIcon;
                    // With ConfigureAwait(false) the rest of the method may resume on a pool
                    // thread instead of the calling context.
                    await MailSavedCorrectly(emailParser, fullMailData).ConfigureAwait(false);
                    await Task.WhenAll(emailTrackingAttachmentlinkingTasks);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller receives whatever results
                // were collected before the failure.
                Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
            }
            finally
            {
                if (!string.IsNullOrEmpty(folderPath))
                {
                    // The temp folder is deleted recursively whether the filing succeeded or not.
                    // If the delete fails, the exception is logged and the results are still returned.
                    try
                    {
                        // The recursive delete runs as a pool-thread task with the folder path
                        // passed as its state object.
                        await Task.Factory.StartNew((object path) => { Directory.Delete(Convert.ToString(path), true); }, folderPath);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex.ToString(), "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());
                    }
                }
            }

            // Results are ordered by EntryId, highest first, and only on paths that reach this
            // line.
            uploadResults = uploadResults.OrderByDescending(x => x.EntryId).ToList();
            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            return uploadResults;
        }
        #endregion
    }
}
