using AddinExpress.OL;
using Cytefen.Connect.Context;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Action = System.Action;
using Exception = System.Exception;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        #region Drag/Drop

        /// <summary>
        /// Handles a drop onto the recommended-folder grid. There are three paths: a drag that
        /// carries a "dragEmailID", a multi-item selection, or a single selection together with its
        /// linked conversation mails. This is async void, so any exception has to be caught here;
        /// nothing above can observe it.
        /// </summary>
        private async void GrdRecommendedFolderDrop_OnDrop(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                ShowProgressBar();

                // The sender is expected to be a RootFolder whose DataContext is
                // LoggedEmailDetails. Any other sender or context makes param null, and the
                // resulting exception ends in the outer catch.
                var param = (sender as Cytefen.Connect.WpfControls.Common.RootFolder).DataContext as LoggedEmailDetails;

                var loggedEmailViewModel = param.LoggedEmailViewModel;

                // The root path and the log location both come from the suggestion bound to the
                // drop target, so every mail uploaded by this drop goes to that one folder.
                var webUrl = loggedEmailViewModel.LogSuggestionData.RootFolderPath;
                var folderUrl = loggedEmailViewModel.LogSuggestionData.LoglocationPath;
                // The selection is read at drop time. A drag carrying "dragEmailID" ignores it, so
                // only the multi-item and single-item branches use it.
                var myItems = Globals.ThisAddIn.Application.ActiveExplorer().Selection;
                var session = Globals.ThisAddIn.Application.GetNamespace("MAPI");

                var uploadStatuses = new List<IUploadStatus>();


                if (e.Data.GetDataPresent("dragEmailID"))
                {
                    var dragEmailId = Convert.ToString(e.Data.GetData("dragEmailID"));
                    // This is the shared list of unlogged mail ids. The dragged id is added only
                    // if it is not already there, so a repeated drag does not upload the same mail
                    // twice within one pass.
                    var list = Globals.ThisAddIn.TpControl.ListUnloggedMaildIds;

                    if (!list.Contains(dragEmailId))
                    {
                        list.Add(dragEmailId);
                    }

                    // The id added just above makes Count at least 1 whenever this point is
                    // reached.
                    if (list != null && list.Count > 0)
                    {
                        var sentMails = Globals.ThisAddIn.Application
                            .GetNamespace("MAPI")
                            .GetDefaultFolder(OlDefaultFolders.olFolderSentMail);

                        // Every id in the shared list is uploaded, not only the dragged one, so
                        // any mails that were pending from earlier drops go to this same folder.
                        foreach (var iMailId in list)
                        {
                            // If the id resolves to something other than a MailItem, the cast
                            // gives null, and that id is skipped so the remaining ones are still
                            // uploaded.
                            var mailItem =
                                session.GetItemFromID(iMailId, Type.Missing) as MailItem;
                            if (mailItem == null) continue;

                            var tmpStatusList = await EmailController.UploadMailAndAttachmentAsync(
                                eMail: mailItem,
                                webUrl,
                                folderUrl,
                                $"{mailItem.Subject}.eml",
                                uploadAttachments: CytefenConnectSettings.Instance.SettingUploadAttachments);

                            uploadStatuses.AddRange(tmpStatusList);

                            // A failure while processing the results of one mail is logged and
                            // skipped, so the remaining ids in the list are still uploaded.
                            try
                            {
                                var emailLogEventArgs =
                                    new EmailLogEventArgs(iMailId, true);
                                ProcessUploadResults(tmpStatusList, emailLogEventArgs);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(ex,
                                    "Failed to upload results or get status of upload result",
                                    nameof(GrdRecommendedFolderDrop_OnDrop));
                            }
                        }

                        var refreshUnloggedMaill =
                            NotificationController.GetUnloggedMailsXmlToList();


                        // This marshals an empty action onto the form's thread before the
                        // notification icon is refreshed.
                        Invoke(new Action(() =>
                        {
                        }));
                        NotificationIconHighlight(this, EventArgs.Empty);
                    }
                }
                else if (myItems.Count > 1)
                {
                    var param_multiple = new MultipleMailUploadEventArgs
                    {
                        FolderUrl = folderUrl,
                        WebUrl = webUrl
                    };
                    // With more than one item selected, the upload is handed to the multi-mail
                    // handler. The early return skips ShowPathUrlTooLongMessageIfAny, but the
                    // finally block still hides the progress bar.
                    UcContainer_MultipleMailUploadEvent(sender, param_multiple);
                    return;
                }
                else
                {
                    //process linked emails
                    var (mailIdList, conversationIdList) =
                        await EmailController.GetLatestIncomingMailItemByConversation();

                    foreach (var mailId in mailIdList)
                    {
                        var mailItem = session.GetItemFromID(mailId, Type.Missing) as MailItem;

                        var tmpStatusList = await EmailController.UploadMailAndAttachmentAsync(
                            eMail: mailItem,
                            webUrl,
                            folderUrl,
                            $"{mailItem.Subject}.eml",
                            uploadAttachments: CytefenConnectSettings.Instance.SettingUploadAttachments);

                        uploadStatuses.AddRange(tmpStatusList);

                        var emailLogEventArgs = new EmailLogEventArgs(mailId, false);
                        ProcessUploadResults(tmpStatusList, emailLogEventArgs);
                    }

                    // Selected items that are not mail are skipped. So are mails already covered
                    // by the linked-conversation uploads above, matched by entry id or
                    // conversation id, so they are not uploaded twice.
                    foreach (var iMails in myItems)
                    {
                        if (iMails is not MailItem selectedMail)
                        {
                            continue;
                        }

                        if (mailIdList.Contains(selectedMail.EntryID) ||
                            conversationIdList.Contains(selectedMail.ConversationID))
                        {
                            continue;
                        }

                        var tmpStatusList = await EmailController.UploadMailAndAttachmentAsync(
                            eMail: selectedMail,
                            webUrl: webUrl,
                            folderUrl: folderUrl,
                            fileName: $"{selectedMail.Subject}.eml",
                            uploadAttachments: CytefenConnectSettings.Instance
                                .SettingUploadAttachments);

                        uploadStatuses.AddRange(tmpStatusList);

                        // The false flag here differs from the true flag used for mails from the
                        // unlogged list.
                        var emailLogEventArgs =
                            new EmailLogEventArgs(selectedMail.EntryID, false);
                        ProcessUploadResults(tmpStatusList, emailLogEventArgs);
                    }

                    Invoke(new Action(() =>
                    {
                        var width = SizeController.GetExpandedTaskPaneWidth();
                        Globals.ThisAddIn.TpControl.Width = width;
                    }));
                }

                // Path-too-long warnings are collected across every upload in this drop and shown
                // together once.
                EmailController.ShowPathUrlTooLongMessageIfAny(uploadStatuses);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}",
                    nameof(GrdRecommendedFolderDrop_OnDrop));
            }
            finally
            {
                HideProgressBar();
            }
        }

        #endregion

        #region SetupControlEvents

        /// <summary>
        /// The clicked button is matched to a category by comparing its content with the localized
        /// labels. If a label changes in the resources, the matching button stops opening its
        /// category.
        /// </summary>
        private async void CatgeoryPanel_OnClick(object sender, System.EventArgs e)
        {
            Globals.ThisAddIn.TpControl.ShowLoader();
            try
            {
                EnableQuickAccessControls();

                if (((System.Windows.Controls.Button)((System.Windows.RoutedEventArgs)e).Source).Content.ToString() ==
                    CytefenResource.Pinned)
                {
                    await ShowPinned();
                }

                if (((System.Windows.Controls.Button)((System.Windows.RoutedEventArgs)e).Source).Content.ToString() ==
                    CytefenResource.Recent)
                {
                    await ShowRecent();
                }

                if (((System.Windows.Controls.Button)((System.Windows.RoutedEventArgs)e).Source).Content.ToString() ==
                    CytefenResource.CompanyLinks)
                {
                    ShowCompanylinks();
                }

                if (((System.Windows.Controls.Button)((System.Windows.RoutedEventArgs)e).Source).Content.ToString() ==
                    CytefenResource.MyLinks)
                {
                    ShowMylinks();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {methodName}",
                    nameof(CatgeoryPanel_OnClick));
            }
            finally
            {
                Globals.ThisAddIn.TpControl.HideLoader();
            }
        }

        #endregion

        #region FolderViewModel Events

        /// <summary>
        /// Opens the folder stored in the clicked recent item. The DataContext must be a
        /// FolderViewModel; otherwise a null dereference occurs inside this async void handler.
        /// </summary>
        private async void RecentFileNameTitleLink_OnClick(object sender, System.EventArgs e)
        {
            mainWindow.ucOpenFolder.openFolderPart.Visibility = System.Windows.Visibility.Visible;

            var folderViewModel = ((System.Windows.FrameworkElement)((System.Windows.RoutedEventArgs)e).Source).DataContext as FolderViewModel;

            await Globals.ThisAddIn.TpControl.ObjMainWindow.ucOpenFolder.OpenContainer(folderViewModel.PinnedFolderData.Location, folderViewModel.LogLocationName);

            mainWindow.ucOpenFolder.openFolderPart.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.StackLocation.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.trvFolderView.Visibility = System.Windows.Visibility.Visible;
            mainWindow.ucOpenFolder.grdSearchExplorerResult.Visibility = System.Windows.Visibility.Collapsed;
        }

        #endregion

        #region GetEmailDetails

        /// <summary>
        /// Refreshes the pane for one mail. The mail is looked up by id when mailId is given,
        /// otherwise the first item of the active selection is used. Cancellation is checked only
        /// between stages, so work already started can still finish.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateEmailDetails(
            string mailId,
            bool fromHomeSearch = false,
            CancellationToken cancellationToken = default)
        {
            try
            {
                ShowRecommendationsView();
                ShowProgressBar();

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var emailStatus = EmailStatus.Unknown;
                Microsoft.Office.Interop.Outlook.MailItem selectedMail = null;

                if (!string.IsNullOrEmpty(mailId))
                {
                    var session = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                    selectedMail =
                        session.GetItemFromID(mailId, Type.Missing) as MailItem;
                }
                else
                {
                    var activeExplorer =
                        Globals.ThisAddIn.Application.ActiveExplorer().Selection;
                    if (activeExplorer.Count > 0)
                    {
                        // Outlook selection collections are 1-based, so index 1 is the first
                        // selected item. A non-mail item gives null and follows the "no mail"
                        // path.
                        selectedMail = activeExplorer[1] as MailItem;
                    }
                    else
                    {
                        // With nothing selected, this returns while the recommendations view is
                        // already shown. The finally block still hides the progress bar.
                        return;
                    }
                }

#if OLDER_VERSION // left out of the build: the live indexing of an older version (OutlookEmailParser.OutlookEmailParser.ParseOutlookMailItemAsync/GetParsedMailModel, LiveIndexingControlViewModel, ConversationHeaderViewModel.ProcessMailConversationHistory) exists nowhere: 010's parser (EmailParser) only builds log data (GetMailLogDataAsync); the conversation history is read by GetConversationHistory (CytefenAdxOlForm.ContainerEvents) below
                if (selectedMail != null)
                {
                    // Parsing, live indexing and conversation history run as a fire-and-forget
                    // task. They are not awaited, so the match lookup below proceeds without
                    // waiting for them, and their errors only reach the log inside the task.
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        var senderEmailAddress = selectedMail.Sender?.GetEmailAddress();
                        try
                        {
                            var parseSuccess =
                                await OutlookEmailParser.OutlookEmailParser.ParseOutlookMailItemAsync(
                                    selectedMail);

                            if (!parseSuccess)
                            {
                                _logger.LogError(
                                    "Failed to parse outlook email item to email model.");
                                return;
                            }
                            
                            var pEmailModel = OutlookEmailParser.OutlookEmailParser.GetParsedMailModel();
                            await this._liveIndexingControlViewModel
                                .NewEmailReceivedPipeAsync(pEmailModel, true);
                            await LiveIndexingControlViewModel.MailLiveIndexingProcessPipeAsync();
                            await ConversationHeaderViewModel
                            .ProcessMailConversationHistory(pEmailModel);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex, "Error processing mail conversation");
                        }
                    });
                }
                else
                {
                    Invoke(new Action(() =>
                    {
                        ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Visible;
                        ConversationHeaderViewModel.HeaderInfo =
                            CytefenResource.ConversationHistoryBody;
                        mainWindow.ucContainer.GrdConversationCtr.Visibility =
                            Visibility.Collapsed;
                    }));
                }
#endif
                if (selectedMail != null)
                {
                    // The logged mails of the selected mail's conversation (done above by the older
                    // live indexing).
                    await GetConversationHistory(selectedMail).ConfigureAwait(false);
                }

                //get email matches
                var emailMatches = await GetEmailMatches(selectedMail).ConfigureAwait(false);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // A mail with at least one match is marked with a custom message class and saved,
                // which writes that change back to the Outlook item. This may run on a pool thread
                // (Task.Run, or after the ConfigureAwait(false) above), so the save goes through
                // Invoke to Outlook's thread.
                if (emailMatches != null && emailMatches.Count() > 0)
                {
                    //set mailitem settings
                    Invoke(new Action(() =>
                    {
                        selectedMail.MessageClass = "IPM.Note.CytefenConnect";
                        selectedMail.Save();
                    }));

                    HideMetadataParentGrid();
                    var emailMatchResult =
                        emailMatches.ToList().FirstOrDefault();

                    if (emailMatchResult == null)
                    {
                        HideProgressBar();
                        return;
                    }

                    // Process the EmailStatus response
                    EmailStatusDataContainer emailStatusDataContainer =
                        new EmailStatusDataContainer();

                    emailStatusDataContainer =
                        EmailController.ProcessEmailStatus(emailMatchResult,
                            emailMatches.ToList());

                    // Each location is cut at its last '/' to get the containing folder, and the
                    // results are made distinct. A location with no '/' makes LastIndexOf return
                    // -1, and Substring then throws.
                    var allDistinctLocations = emailStatusDataContainer.EmailStatusData
                        .Locations
                        .Select(l => l.Substring(0, l.LastIndexOf('/')))
                        .ToList()
                        .Distinct();

                    // The flag is true only when the mail was filed in more than one distinct
                    // folder.
                    if (allDistinctLocations.Count() > 1)
                    {
                        ShowEmailLogStatusView(true);
                    }
                    else
                    {
                        ShowEmailLogStatusView(false);
                    }

                    var loggedEmailViewModel =
                        GetLoggedEmailViewModel(emailStatusDataContainer);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    Invoke(new Action(() =>
                    {
                        mainWindow.ucContainer.loggedEmailDetailsControl
                            .LoggedEmailViewModel = loggedEmailViewModel;
#if OLDER_VERSION // left out of the build: LoggedEmailDetailsSubject exists nowhere; the control's template binds its own LoggedEmailViewModel
                        mainWindow.ucContainer.loggedEmailDetailsControl.DataContext =
                            mainWindow.ucContainer.LoggedEmailDetailsSubject;
#endif
                        // The logged mail is the one entry of LoggedSuccessEmailViewModel, as in the older
                        // GetConversationHistory (CytefenAdxOlForm.SelectionAndFileMenus), which then refreshed its case title.
                        LoggedSuccessEmailViewModel.Clear();
                        LoggedSuccessEmailViewModel.Add(loggedEmailViewModel);
                    }));
                    await RefreshLoggedCases().ConfigureAwait(false);


                    CollapseRecommendation();
                    CollapseQuickAccess();

                    // On failure, the error views are shown with the grey background. Every other
                    // status uses the blue background.
                    if (emailStatusDataContainer.SyncStatus == EmailStatus.Failed)
                    {
                        emailStatus = EmailStatus.Failed;
                        ShowMetaDataErrorView();
                        ShowEmailLogSuccessView("F0F0F0");
                        ShowFailedMessage();
                    }
                    else
                    {
                        ShowEmailLogSuccessView(
                            "EDF5FF");
                    }

                    // This assignment overrides the Failed set above, so emailStatus always ends
                    // up as the container's SyncStatus.
                    emailStatus = emailStatusDataContainer.SyncStatus;
                }
                else
                {
                    ShowLogEmailView();
                    HideEmailLogSuccessView();
                    ExpandRecommendation();
                    ExpandQuickAccess();
                }

                // When there are no matches, the icon is shown with EmailStatus.Unknown.
                ShowEmailLogStatusIcon(emailStatus);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.ToString(), "Something went wrong in {methodName}",
                    LoggerHelpSingleton.Instance.GetCallingMemberDetails(
                        "ProcessEmailStatus",
                        3518));
            }
            finally
            {
                HideProgressBar();
            }
        }

        #endregion


    }
}
