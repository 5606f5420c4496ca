/*
 * Uploads an Outlook email and, optionally, its attachments to a folder URL, then records what
 * happened. Email and attachment uploads run first; any result with status LinkExpired is gathered
 * into a loop that asks the user, through a popup, whether to overwrite, rename or skip, and
 * retries until none remain. Uploaded attachments may then be doc-linked to the email, and for a
 * New or Updated outcome contact data, tracking changes, the subject postfix and an upload
 * transaction are recorded. The temp folder holding the extracted mail and attachments is deleted
 * in a finally block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers.Utility;
using Cytefen.Connect.DataProvider.Base;
using static Cytefen.Connect.DataProvider.Base.BaseTypes;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues;
using Cytefen.Connect.OutlookEmailParser;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.Location;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.ServiceModel.Emails;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
	public static partial class EmailController
	{
		/// <summary>
		/// Returns the upload statuses gathered for the email and its attachments. Early returns on
		/// an email upload error hand back the list as it stands, unsorted. Exceptions inside the
		/// work are logged rather than thrown.
		/// </summary>
		public static async Task<List<IUploadStatus>> ProcessUploadNewAsync(ITreeViewListItem eMail, string fileName, string folderUrl, bool uploadMail, List<IAttachmentFile> selectedAttachments = null, bool uploadAttachments = false, bool isCase = false, string postFix = null)
		{
			LoggerNew.LogInformation("Entered in {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());

			// Attachment metadata collected here is written into the logging record as its
			// Attachments list.
			var emailAttachments = new List<EmailAttachment>();
			var uploadLinks = new List<IUploadStatus>();

            // Declared outside the try so the finally block can delete the folder; it stays empty,
            // and nothing is deleted, if a failure happens before the temp path is assigned.
            var tempPath = string.Empty;
            // True while the email itself still has status LinkExpired and so still needs the
            // user's choice in the retry loop.
            var isLinkExpired = false;
            var from = Convert.ToString(eMail.SenderName);
			try
			{
                try
				{
                    // The parser receives delegates, so the current user and MAPI session are read
                    // when it needs them rather than captured now.
                    var eMailParser = new EmailParser(() => CurrentUserEmail, () => CurrentUserName, () => Globals.ThisAddIn.Application.Session.MAPIOBJECT);
					var (emailLoggingData, emailId, firstName, lastName) = await GettingMailDataAsync(eMail,eMailParser);

                    var defaultValuesContext = await GetDefaultValuesContextAsync(eMail, emailLoggingData, isCase);

                    var (tempFolder, emailTempFilePath) = GetEmailTempFilePath(eMail);

					// Set the temp path for deletion from Outlook
					tempPath = tempFolder;

					// A missing name, or one that is only an extension, gets the configured
					// no-subject name prefixed, so ".msg" becomes that setting followed by ".msg".
					if (string.IsNullOrEmpty(fileName) || fileName == ".eml" || fileName == ".msg")
					{
                        var subject = Context.CytefenConnectSettings.Instance.EmailNoSubjectFileName;
						fileName = subject + fileName;
					}

					IUploadStatus emailUploadResult = null;
					if (uploadMail)
					{
						// The first attempt never overwrites; a clash is resolved later in the
						// retry loop.
						emailUploadResult = await UploadEmailNewAsync(eMail.EntryID, fileName, emailTempFilePath, folderUrl, false, isCase, defaultValuesContext);
						if (emailUploadResult.Status == UploadStatus.Error)
						{
							Logger.LogError("MailUpload - " + emailUploadResult.Error, "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails());

							// An error text containing the SharePoint location type name is shown
							// as the InvalidLink resource message instead of the raw error.
							var errorMessage = emailUploadResult.Error.Contains("Cytefen.LocationData.SharePoint.LocationInfo.SharePointLocationInformation") ? Resources.Resources.CytefenResource.InvalidLink : emailUploadResult.Error;

							Globals.ThisAddIn.Dispatcher.Invoke(() => ModalPopUpHelper.ShowMessage(errorMessage, Resources.Resources.CytefenResource.UploadError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle));
							return uploadLinks;
						}
						
						// A LinkExpired email is held back from the results and handled by the
						// retry loop.
						if (emailUploadResult.Status == UploadStatus.LinkExpired)
							isLinkExpired = true;
						else
							uploadLinks.Add(emailUploadResult);
					}
					else
						isLinkExpired = false;
					

					var uploadTaskAttachmentsList =
						new List<Task<(IUploadStatus uploadResult, EmailAttachment emailAtachment, List<Task> auditTasks)>>();

					// Attachments are uploaded only when the email has some and uploadAttachments
					// is set; a null selectedAttachments means every attachment is uploaded.
					if (eMail.Attachments.Count > 0 && uploadAttachments)
					{
						if (selectedAttachments != null)
						{
							foreach (var attachment in selectedAttachments)
							{
								var uploadTaskAttachments = UploadEmailAttachmentsNewAsync(eMail, attachment.AttachmentItem, attachment.FileName,tempPath, folderUrl, isCase, defaultValuesContext);
								uploadTaskAttachmentsList.Add(uploadTaskAttachments);
							}
						}
						else
						{
							var atts = eMail.Attachments;
							foreach (Microsoft.Office.Interop.Outlook.Attachment att in atts)
							{
								var uploadTaskAttachments = UploadEmailAttachmentsNewAsync(eMail, att, att.FileName,tempPath, folderUrl, isCase, defaultValuesContext);
								uploadTaskAttachmentsList.Add(uploadTaskAttachments);
							}
						}
					}

					// All attachment uploads finish here, so reading Result in the loop below does
					// not block.
					await Task.WhenAll(uploadTaskAttachmentsList);

					var auditTasks = new List<Task>();
					var itemsToDocLink = new List<IContainerLocationItem>();
					// Capacity is twice the number of attachment tasks.
					var itemsToDocLinkAttachment = new List<Tuple<IUploadStatus, EmailAttachment>>(uploadTaskAttachmentsList.Count * 2);
					var transactionAuditTasks = new List<Task>();

					var existingAttachments = new List<IUploadStatus>();

					foreach (var uploadTask in uploadTaskAttachmentsList)
					{
						var result = uploadTask.Result;
						var attachmentUploadResult = result.uploadResult;
						var attachment = result.emailAtachment;
						// Replaced on each pass, so after the loop it holds the audit tasks of the
						// last attachment result, or stays empty when there were none.
						auditTasks = result.auditTasks;

						if (attachmentUploadResult != null)
						{
							if (attachmentUploadResult.Status != UploadStatus.LinkExpired)
							{
								uploadLinks.Add(attachmentUploadResult);

								if (attachment != null)
									emailAttachments.Add(attachment);

								try
								{
									// Doc-link candidates are collected only when the setting is
									// on and the email itself is being uploaded.
									if (CytefenConnectSettings.Instance.LinkDocAttachments && uploadMail)
									{
										itemsToDocLink.Add(attachmentUploadResult.UploadItem);
										itemsToDocLinkAttachment.Add(
											new Tuple<IUploadStatus, EmailAttachment>(attachmentUploadResult,
												attachment));
									}
								}
                                catch (Exception expn)
								{
									Logger.LogError($"Email upload - Attachment -{attachment.Name} - Error - {expn}");
								}
							}
							else
								existingAttachments.Add(attachmentUploadResult);
						}
					}

					var listExpiredLinks = existingAttachments;

                    // existingAttachments holds only LinkExpired results already, so this filter
                    // keeps all of them.
                    var listUploadStatus = listExpiredLinks
                                               .Where(result => result.Status == UploadStatus.LinkExpired)
                                               .ToList();


                    // Each pass shows the popup for the pending files and retries the selected
                    // ones; items the user leaves unselected drop out, so the loop ends once no
                    // retry returns LinkExpired again.
                    while (listUploadStatus.Count > 0 || isLinkExpired)
					{
                        var emailResult = emailUploadResult?.Status == UploadStatus.LinkExpired ? emailUploadResult : null;

                        var fileNamesList = listUploadStatus.Select(x => x.FileName).ToList();
						// Takes the folder from the first pending attachment, then the email's
						// folder and file name take priority when the email is pending.
						var emailAttachmentFolderUrl = listUploadStatus.Count > 0 ? listUploadStatus[0].FolderUrl : string.Empty;

						if (emailResult != null)
						{
							emailAttachmentFolderUrl = emailResult.FolderUrl;
							fileNamesList.Insert(0, emailResult.FileName);
						}

						var uploadFileFromPath = await GetExistingFileListAsync(fileNamesList, emailAttachmentFolderUrl);

						// Returns one entry per file carrying the user's Selected, Overwrite,
						// RenameText and FileType choices.
						var existingFilesList = await ProcessExistingFilesWithNewPopUpAsync(listUploadStatus, emailResult, emailLoggingData.EmailData.EmailDirection, uploadFileFromPath);

						var cachedSelectedList = existingFilesList;

						var listExpiredLinkAttachments = new List<IUploadStatus>();
						Task<IUploadStatus> uploadEmailTask = null;

						if (emailUploadResult != null && emailUploadResult.Status == UploadStatus.LinkExpired)
						{
							var selectedEmailListItem = cachedSelectedList
								.Where(f => f.FilePath == emailUploadResult.FileName)
								.FirstOrDefault();

							var uploadEmailFileName = emailUploadResult.FileName;
							if (selectedEmailListItem is { Selected: true })
							{
                                // A rename is applied only when not overwriting and text was
                                // entered; RenameText "Report" with FileType "msg" gives
                                // "Report.msg".
                                if (!selectedEmailListItem.Overwrite &&
								    !string.IsNullOrEmpty(selectedEmailListItem.RenameText))
    								uploadEmailFileName = $"{selectedEmailListItem.RenameText}.{selectedEmailListItem.FileType}";

								uploadEmailTask = UploadEmailNewAsync(eMail.EntryID, uploadEmailFileName, emailTempFilePath, folderUrl, selectedEmailListItem.Overwrite, isCase, defaultValuesContext);

								if (uploadEmailTask != null)
								{
									emailUploadResult = await uploadEmailTask;
									if (emailUploadResult.Status == UploadStatus.Error)
									{
										Globals.ThisAddIn.Dispatcher.Invoke(() => ModalPopUpHelper.ShowMessage(emailUploadResult.Error, Resources.Resources.CytefenResource.UploadError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle));
										return uploadLinks;
									}
									if (emailUploadResult.Status == UploadStatus.PathUrlTooLong)
									{
										Globals.ThisAddIn.Dispatcher.Invoke(() => ModalPopUpHelper.ShowMessage(Resources.Resources.CytefenResource.PathUrlTooLongErrorMessage + '.', Resources.Resources.CytefenResource.UploadError, Globals.ThisAddIn.TpControl.CurrentOutlookWindowHandle));
										return uploadLinks;
									}
									if (emailUploadResult.Status == UploadStatus.LinkExpired)
									{
                                        // The name from the popup entry is kept so the next pass
                                        // can show and match the email again.
                                        emailUploadResult.FileName = selectedEmailListItem.FileName;
										isLinkExpired = true;
									}
									else
									{
										uploadLinks.Add(emailUploadResult);
										isLinkExpired = false;
									}
								}
							}
							else
							{
								// When the user does not select the email, its LinkExpired result
								// goes to the front of the list and the email leaves the loop.
								uploadLinks.Insert(0, emailUploadResult);
								isLinkExpired = false;
							}
						}

						var listExpiredLinkAttachmentTasks =
							new List<Task<(IUploadStatus attachmentUploadResult, EmailAttachment attachment)>>();


						foreach (var existingAttachmentFile in listUploadStatus)
						{
							// Attachments are matched to the popup entries by FilePath.
							var selectedItem = cachedSelectedList.Where(f => f.FilePath == existingAttachmentFile.FilePath).FirstOrDefault();

							var uploadFileName = existingAttachmentFile.FileName;
							if (selectedItem is { Selected: true })
							{
								if (!selectedItem.Overwrite && !string.IsNullOrEmpty(selectedItem.RenameText))
									uploadFileName = $"{selectedItem.RenameText}.{selectedItem.FileType}";

								// Retries upload the attachment from its file path, using the
								// user's overwrite choice.
								var listExpiredLinkAttachmentTask = UploadEmailAttachmentsByPathAsync(existingAttachmentFile.FilePath, uploadFileName, folderUrl, selectedItem.Overwrite, isCase, defaultValuesContext);
								listExpiredLinkAttachmentTasks.Add(listExpiredLinkAttachmentTask);
							}
						}

						await Task.WhenAll(listExpiredLinkAttachmentTasks);

						foreach (var result in listExpiredLinkAttachmentTasks)
						{
							var (attachmentUploadResult, attachment) = result.Result;
                            if (attachmentUploadResult != null)
                            {
								if (attachmentUploadResult.Status != UploadStatus.LinkExpired)
								{
									uploadLinks.Add(attachmentUploadResult);

									if (CytefenConnectSettings.Instance.LinkDocAttachments && uploadMail)
									{
										try
										{
											itemsToDocLink.Add(attachmentUploadResult.UploadItem);
                                            itemsToDocLinkAttachment.Add(new Tuple<IUploadStatus, EmailAttachment>(attachmentUploadResult, attachment));
										}
										catch{}
									}
								}
								else
								{
									// The popup entry's name is restored on a result that is still
									// LinkExpired so the next pass can show it.
									attachmentUploadResult.FileName = cachedSelectedList.Where(f => f.FilePath == attachmentUploadResult.FilePath).FirstOrDefault().FileName;
									listExpiredLinkAttachments.Add(attachmentUploadResult);
								}
                            }

                            if (attachment != null)
                                emailAttachments.Add(attachment);
                        }

						// Only attachments still LinkExpired go into the next pass.
						listUploadStatus = listExpiredLinkAttachments;
					}
					

					// Doc linking runs whenever the setting is on; each link failure is logged on
					// its own so the rest still run, and any audit tasks are added to
					// transactionAuditTasks.
					if (CytefenConnectSettings.Instance.LinkDocAttachments)
					{
						try
						{
							await UpdateEmailDocLinkAsync(emailUploadResult, itemsToDocLink, transactionAuditTasks);
						}
						catch (Exception edi)
						{
							Logger.LogError(edi, edi.Message);
						}

						foreach (var data in itemsToDocLinkAttachment)
						{
							var (uploadStatusAtt, attachment) = data;
							try
							{
                                await UpdateAttachmentDocLinkAsync(uploadStatusAtt, emailUploadResult, attachment, transactionAuditTasks);
							}
							catch (Exception eat)
							{
								Logger.LogError(eat, eat.Message);
							}
						}
					}

					// When no email result exists, the first entry of uploadLinks is used instead
					// and given the email's EntryId; an empty list throws here and is logged by
					// the outer catch.
					if (emailUploadResult == null)
					{
						emailUploadResult = uploadLinks[0];
                        emailUploadResult.EntryId = emailLoggingData.EmailData.EntryId;
					}

					// The follow-up recording runs only when that result is New or Updated.
					if (emailUploadResult.Status == UploadStatus.New || emailUploadResult.Status == UploadStatus.Updated)
					{
                        var contactInfo = new DataGridRowContact
						{
							LastName = lastName,
                            FirstName = firstName,
							FullName = from,
							EmaiUploadStatus = emailUploadResult,
							EmailItem = eMail,
							EmailId = emailId,
							EmailLoggingData = emailLoggingData,
							ListUploadStatus = uploadLinks
						};

						await ProcessContactDetailsAsync(contactInfo);

						await UpdateEmailTrackingChangesAsync(emailTempFilePath, auditTasks);

						// Without a supplied postFix, one is looked up from the folder and then
						// applied to the mail subject.
						if (string.IsNullOrEmpty(postFix))
						{
							postFix = await GetVerifyAndGetCaseNoFromFolderAsync(folderUrl);
						}

						ChangeMailSubject(eMail, postFix);
						// Stays "sp_folder" unless the folder container has a DocIcon field with a
						// display value; lookup failures are logged and the default kept.
						string emailIcon = "sp_folder";
						try
						{
							var locationInfo = new SharePointLocationInformation(folderUrl);
							var container = await Globals.ThisAddIn.DataSourceProvider
								.GetDataSourceByLocationInformation(locationInfo)
								.GetContainerLocation(locationInfo);
							var fieldValue = container.FieldValues.Values.FirstOrDefault(f => f.Field.TypeAsString == "DocIcon");

							if (fieldValue != null)
							{
								emailIcon = await fieldValue.GetDisplayValue() as string ?? "sp_folder";
							}
						}
						catch (Exception ex)
						{
							Logger.LogError(ex.ToString(), "Something went wrong in {methodName}");
						}
                        emailLoggingData.LogLocation = emailUploadResult.FullUrlToFile;
                        // When the mail was not uploaded, the location is built from the folder
                        // URL trimmed of slashes and the sanitized file name, so "/Docs/" and
                        // "a.msg" give "Docs/a.msg".
                        if (!uploadMail)
                        {
                            var safeFileName = Tools.SanitizeFileName(fileName);
                            var folderUrlTrim = folderUrl.Trim('/');
                            emailLoggingData.LogLocation = $"{folderUrlTrim}/{safeFileName}";
                        }
						emailLoggingData.Location = emailUploadResult.Locations;
						emailLoggingData.Attachments = emailAttachments;
						// The status stays AlreadyProcessed unless at least one result is New.
						EmailStatus emailStatus = EmailStatus.AlreadyProcessed;

						if (uploadLinks.Any(res => res is { Status: UploadStatus.New }))
							emailStatus = EmailStatus.Uploaded;

						emailLoggingData.SyncStatus = emailStatus.ToString();
						emailLoggingData.Icon = emailIcon;
						await RecordEmailUplodTransactionAsync(emailLoggingData, eMailParser);

						// Ensure all transaction related task are completed
						await Task.WhenAll(transactionAuditTasks);
					}
				}
				catch (Exception ex)
				{
					// Any failure in the upload flow is logged and swallowed; the results gathered
					// so far are still returned.
					Logger.LogError(
                        ex.ToString(),
                        "Something went wrong in {methodName}",
                        LoggerHelpSingleton.Instance.GetCallingMemberDetails()
                        );
				}
            }
			finally
			{
                // Delete temp folders with the mails and attachments.
                if (!string.IsNullOrEmpty(tempPath))
				{
					try
					{
						// Deletes the temp folder and its contents on a thread-pool task; a failed
						// delete is only logged.
						await Task.Factory.StartNew(path => Directory.Delete(Convert.ToString(path), true), tempPath);
					}
					catch (Exception ex)
					{
						Logger.LogError(ex, ex.Message);
					}
				}
			}

            // Results are returned in descending EntryId order.
            uploadLinks = uploadLinks.OrderByDescending(x => x.EntryId).ToList();
            LoggerNew.LogInformation("Exited {Method}", LoggerNew.GetCallingMemberDetailsWithFilePath());
            return uploadLinks;
		}
	}
}
