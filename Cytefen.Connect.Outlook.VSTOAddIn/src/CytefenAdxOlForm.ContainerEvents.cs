/*
 * Drives the Outlook task pane's WPF screens for a partial Outlook form class: it shows, hides,
 * collapses and expands the quick-access, recommendation, search, notification and conversation
 * panels, and loads data for the current mail selection. Handlers raised by the container and
 * sidebar controls mostly call HideAllScreens first and then open one folder-view variant, so the
 * two steps form one screen switch. Work often starts on background threads through Task.Run or
 * after ConfigureAwait(false), so nearly every WPF change is marshalled back through the form's
 * Invoke, which runs the delegate on the form's UI thread and blocks until it finishes. Shared
 * state is held in mainWindow, the view-model collections and singletons such as the connect
 * settings and license state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;

using AddinExpress.OL;

using Cytefen.Connect.Context;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Controllers.Model;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.ViewModel.Enums;
using Cytefen.Connect.WpfControls;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.WpfControls.SearchExplorer;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.SharePoint;
using Cytefen.ServiceModel.Emails;

using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Threading;

using MsExplorer = Microsoft.Office.Interop.Outlook.Explorer;
using Action = System.Action;
using Application = System.Windows.Application;
using Exception = System.Exception;

using Sp = Cytefen.LocationData.SharePoint;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public partial class CytefenAdxOlForm : ADXOlForm
    {
        #region Private Methods

        /// <summary>
        /// Reads the Teams-tab setting once per session, then loads the quick-access tabs and shows
        /// the panel. If the setting was never read and the customer id is empty, it returns before
        /// loading tabs and leaves IsShowTeamsSet false, so a later call tries again.
        /// </summary>
        private async Task LoadQuickAccessData()
        {
            if (!CytefenConnectSettings.Instance.IsShowTeamsSet)
            {
                var customerConfig = SettingsController.GetUserDetails(CytefenConnectContext.Instance.UserEmailId);
                customerConfig.ClientId = CytefenConnectContext.Instance.CustomerId;
                if (string.IsNullOrEmpty(customerConfig.ClientId)) return;
                // The value can arrive wrapped in quotes. For example, a raw value of "\"true\""
                // becomes "true" after the Replace, and Convert.ToBoolean turns that into true.
                // Convert.ToBoolean accepts only true or false text, ignoring case, and throws
                // FormatException for any other text.
                var showTeams = await SettingsController.Instance.GetSettingTagValueAsync(customerConfig, true, "ShowTeamsTab");
                showTeams = showTeams.Replace("\"", "");
                CytefenConnectSettings.Instance.ShowTeams = Convert.ToBoolean(showTeams);
                // Marks the setting as cached so later calls skip the settings request and use
                // ShowTeams as stored.
                CytefenConnectSettings.Instance.IsShowTeamsSet = true;
            }

            // ConfigureAwait(false) lets the code after this await run on a pool thread, which is
            // why the visibility changes below go through Invoke.
            await mainWindow.ucContainer.ucQuickAccess.LoadTabItems().ConfigureAwait(false);
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucQuickAccess.QuickAccessTabsViewModel.TeamsVisibility = CytefenConnectSettings.Instance.ShowTeams ? Visibility.Visible : Visibility.Collapsed;
                mainWindow.ucContainer.ucQuickAccess.Visibility = Visibility.Visible;
            }));
        }

        private void HideQuickAccessView()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucQuickAccess.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// CollapseQuickAccess and ExpandQuickAccess are a matched pair that toggle the body grid
        /// and swap the header icon. TryFindResource returns null for a missing key, so the `as`
        /// cast leaves the icon empty rather than throwing.
        /// </summary>
        private void CollapseQuickAccess()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucQuickAccess.grdQuickAccessBody.Visibility = Visibility.Collapsed;
                mainWindow.ucContainer.ucQuickAccess.PanelHeaderViewModel.ExpandCollapseIcon = Application.Current.TryFindResource("Image-Collapse") as ImageSource;
            }));
        }

        private void ExpandQuickAccess()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucQuickAccess.PanelHeaderViewModel.ExpandCollapseIcon = Application.Current.TryFindResource("Image-Expand") as ImageSource;
                mainWindow.ucContainer.ucQuickAccess.grdQuickAccessBody.Visibility = Visibility.Visible;
            }));
        }

        private void ShowQuickAccessTopBar()
        {
            Invoke(new Action(() =>
            {
                // Draws a 2-unit border along the top edge only, in light grey (215, 215, 215), so
                // the panel is set apart from the content above it.
                mainWindow.ucContainer.ucQuickAccess.BorderThickness = new Thickness(left: 0, top: 2, right: 0, bottom: 0);
                mainWindow.ucContainer.ucQuickAccess.BorderBrush = new SolidColorBrush(Color.FromRgb(r: 215, g: 215, b: 215));
            }));
        }

        private void HideQuickAccessTopBar()
        {
            Invoke(new Action(() =>
            {
                // HideQuickAccessTopBar clears both settings made by ShowQuickAccessTopBar: zero
                // thickness and a transparent brush.
                mainWindow.ucContainer.ucQuickAccess.BorderThickness = new Thickness(0);
                mainWindow.ucContainer.ucQuickAccess.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }));
        }

        private void ShowRecommendationsView()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucRecommendation.Visibility = Visibility.Visible;
            }));
        }

        private void HideRecommendationsView()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucRecommendation.Visibility = Visibility.Collapsed;
            }));
        }

        private void CollapseRecommendation()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucRecommendation.grdRecommendationBody.Visibility = Visibility.Collapsed;
                // When the body is collapsed, the thin recommendation line is shown in its place.
                // ExpandRecommendation does the reverse, so exactly one of the two is visible
                // after either call.
                mainWindow.ucContainer.ucRecommendation.lineRecommendation.Visibility = Visibility.Visible;
                mainWindow.ucContainer.ucRecommendation.PanelHeaderViewModel.ExpandCollapseIcon = Application.Current.TryFindResource("Image-Collapse") as ImageSource;
            }));
        }

        private void ExpandRecommendation()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucRecommendation.grdRecommendationBody.Visibility = Visibility.Visible;
                mainWindow.ucContainer.ucRecommendation.lineRecommendation.Visibility = Visibility.Collapsed;
                mainWindow.ucContainer.ucRecommendation.PanelHeaderViewModel.ExpandCollapseIcon = Application.Current.TryFindResource("Image-Expand") as ImageSource;
            }));
        }

        private void ShowSearchPanel()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.ucSearch.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Closes every location tree popup: the recommendation popup, plus the trees of both the
        /// logged-success list and the conversation list.
        /// </summary>
        private void HideTreeView()
        {
            HideRecommmendationsTreeView();
            HideEmailStatusTreeView();
            HideConversationTreeView();
        }

        private void HideEmailStatusTreeView()
        {
            Invoke(new Action(() =>
            {
                // The null check sits inside the UI delegate, so it reads the collection on the UI
                // thread. A null collection means there is nothing to hide.
                if (mainWindow.ucContainer.LoggedSuccessEmailViewModel == null) return;

                foreach (LoggedEmailViewModel loggedEmailViewModel in mainWindow.ucContainer.LoggedSuccessEmailViewModel)
                {
                    loggedEmailViewModel.TreeViewModel.Visible = Visibility.Collapsed;
                }
            }));
        }

        private void HideConversationTreeView()
        {
            Invoke(new Action(() =>
            {
                if (mainWindow.ucContainer.LoggedEmailViewModel == null) return;

                foreach (LoggedEmailViewModel loggedEmailViewModel in mainWindow.ucContainer.LoggedEmailViewModel)
                {
                    loggedEmailViewModel.TreeViewModel.Visible = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Unlike its two sibling methods, this one does not wrap its call in Invoke. It relies on
        /// SetLocationTreeViewPopupVisibility being callable from the current thread.
        /// </summary>
        private void HideRecommmendationsTreeView()
        {
            mainWindow.ucContainer.ucRecommendation.SetLocationTreeViewPopupVisibility(false);
        }

        private void ShowBorderGridDrop()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.BorderGridDrop.Visibility = Visibility.Visible;
                // The drop border and the scroll container for other content are shown together.
                mainWindow.ucContainer.grdScrollOthersContainer.Visibility = Visibility.Visible;
            }));
        }

        private void HideMetadataParentGrid()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.grdMetadataAttachment.Visibility = Visibility.Collapsed;
            }));
        }

        private void ShowContactToastNotification()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContactContainer.GridContactToastMessageParent.Visibility = Visibility.Visible;
                // A fixed 40-unit height is set along with visibility. StartTimer is called inside
                // the UI delegate, so it also runs on the UI thread.
                mainWindow.ucContactContainer.GridContactToastMessageParent.Height = 40;
                StartTimer();
            }));
        }

        private void ShowMetadataUpdateSuccessNotification()
        {
            Invoke(new Action(() =>
            {
                // The success banner is skipped when the active explorer has no selected items.
                // The failure banner below has no such check.
                if (Globals.ThisAddIn.Application.ActiveExplorer().Selection.Count <= 0) return;
                // The light blue fill marks success and the pink fill in the failure method marks
                // an error. Both banners share one grid, rectangle and text block, so a second
                // call overwrites the first.
                mainWindow.ucContainer.rectMetadataMessageNotification.Fill = new SolidColorBrush(Color.FromRgb(204, 225, 255));
                mainWindow.ucContainer.GrdMetadataMessageNotification.Visibility = Visibility.Visible;
                mainWindow.ucContainer.GrdMetadataMessageNotification.Height = 60;
                mainWindow.ucContainer.txtMetadataMessageNotification.Text = Resources.Resources.CytefenResource.MetadataUpdateSuccessMessage;
                // Only the success path reloads the log history, so the history view picks up the
                // updated metadata.
                mainWindow.ucHistory.LoadLogHistory();
                StartTimer();
            }));
        }

        private void ShowMetadataUpdateFailureNotification()
        {
            Invoke(new Action(() =>
            {
                mainWindow.ucContainer.rectMetadataMessageNotification.Fill = new SolidColorBrush(Color.FromRgb(255, 192, 203));
                mainWindow.ucContainer.GrdMetadataMessageNotification.Visibility = Visibility.Visible;
                mainWindow.ucContainer.GrdMetadataMessageNotification.Height = 60;
                mainWindow.ucContainer.txtMetadataMessageNotification.Text = Resources.Resources.CytefenResource.MetadataUpdateFailureMessage;
                StartTimer();
            }));
        }

        private void ShowProgressBar()
        {
            // The null-conditional operators make this a no-op while the add-in or its task pane
            // control is absent. HideProgressBar behaves the same way.
            Globals.ThisAddIn?.TpControl?.ShowLoader();
        }

        private void HideProgressBar()
        {
            Globals.ThisAddIn?.TpControl?.HideLoader();
        }

        /// <summary>
        /// An empty mailId is passed straight to UpdateEmailDetails. CancellationToken.None means
        /// this refresh cannot be cancelled.
        /// </summary>
        private async Task ProcessEmailStatus(string mailId = "")
        {
            await UpdateEmailDetails(mailId, cancellationToken: CancellationToken.None);
        }

        /// <summary>
        /// Re-resolves case titles for each successfully logged email, one at a time and in
        /// collection order. Each lookup is awaited before the next one starts.
        /// </summary>
        private async Task RefreshLoggedCases()
        {
            try
            {
                foreach (LoggedEmailViewModel item in this.LoggedSuccessEmailViewModel)
                {
                    var test = await Controller.CaseController.GetVerifyAndGetCaseNoFromFolderAsync(item.LogSuggestionData.LoglocationPath, item.LogSuggestionData.RootFolderPath);
                    // When the folder resolves to a case, the display name is rebuilt from the
                    // root folder name. For example, root "Clients" and case title "C-12 Smith"
                    // give "Clients > C-12 Smith", and the initials become "C-12 Smith". Otherwise
                    // the initials fall back to the display name, matching the default set in
                    // GetLoggedEmailViewModel.
                    if (test.IsCaseNumber)
                    {
                        item.LogSuggestionData.RootFolderDisplayName = $"{item.RootFolderName} > {test.CaseTitleFull}";
                        item.LogSuggestionData.RootFolderInitials = test.CaseTitleFull;
                    }
                    else
                    {
                        item.LogSuggestionData.RootFolderInitials = item.LogSuggestionData.RootFolderDisplayName;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the loop, so items after the failing one keep their old
                // titles. The error is logged and not rethrown.
                _logger.LogError($"{ex.ToString()}", "Something went wrong in {methodName}", LoggerHelpSingleton.Instance.GetCallingMemberDetails("RefreshLoggedCases", 3546));
            }
        }

        private async Task<IEnumerable<EmailLoggingData>> GetEmailMatches(MailItem selectedMail)
        {
            // Starts as an empty list, so a null mail returns an empty sequence rather than null
            // and callers can enumerate the result without a check.
            IEnumerable<EmailLoggingData> emailLogResult = new List<EmailLoggingData>();
            if (selectedMail != null)
            {
                emailLogResult = await Controller.EmailController.GetEmailLoggedDataAsync(selectedMail).ConfigureAwait(false);
            }

            return emailLogResult;
        }

        private async Task GetConversationHistory(MailItem selectedMail)
        {
            ConversationHistory conversationHistory = await Controller.EmailController.GetConversationLoggedDataAsync(selectedMail).ConfigureAwait(false);

            // A null history leaves the current conversation view untouched. A history whose
            // ConversationItems is null or empty takes the else branch, because a null `?.Count`
            // compared with 0 is false.
            if (conversationHistory != null)
            {
                if (conversationHistory.ConversationItems?.Count > 0)
                {
                    Invoke(new Action(() =>
                    {
                        ConversationHeaderViewModel.HeaderInfo = string.Empty;
                        ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Collapsed;
                        // The list is cleared before the new items are added, so items from the
                        // previously selected mail are not mixed in.
                        LoggedEmailViewModel.Clear();

                    }));

                    foreach (IConversationItem conversationItem in conversationHistory.ConversationItems)
                    {
                        // Each view model is built off the UI thread, and only the Add is
                        // marshalled. Items therefore appear one by one, in the order the history
                        // returns them.
                        LoggedEmailViewModel loggedEmailViewModel = GetLoggedEmailViewModel(conversationItem.EmailDataContainer);
                        loggedEmailViewModel.ConversationItem = conversationItem;
                        // The connecting rectangle is shown only when the conversation has more
                        // than one item. For example, a single logged mail gets Collapsed, and
                        // three items get Visible on each.
                        loggedEmailViewModel.RectVisibility = conversationHistory.ConversationItems?.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

                        Invoke(new Action(() =>
                        {
                            LoggedEmailViewModel.Add(loggedEmailViewModel);
                        }));
                    }

                    Invoke(new Action(() =>
                    {
                        mainWindow.ucContainer.GrdConversationCtr.Visibility = Visibility.Visible;
                    }));

                    ShowConversationView();
                }
                else
                {
                    Invoke(new Action(() =>
                    {
                        // With no logged items, the header text explains the empty state and the
                        // conversation grid is hidden.
                        ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Visible;
                        ConversationHeaderViewModel.HeaderInfo = Resources.Resources.CytefenResource.ConversationHistoryBody;
                        mainWindow.ucContainer.GrdConversationCtr.Visibility = Visibility.Collapsed;
                    }));

                    HideConversationView();
                }
            }
        }

        /// <summary>
        /// Copies an email's status data into a new list-item view model. It reads only from the
        /// container, apart from the folder data produced by GenerateFolderViewData.
        /// </summary>
        private static LoggedEmailViewModel GetLoggedEmailViewModel(IEmailStatusDataContainer emailDataContainer)
        {
            LoggedEmailViewModel loggedEmailViewModel = new LoggedEmailViewModel
            {
                AttachmentCount = emailDataContainer.EmailStatusData.AttachmentsCount,
                AttachmentsNames = emailDataContainer.EmailStatusData.AttachmentsNames
            };

            // For outgoing mail, the recipients are shown in the FromUser field, so the list
            // always shows the other party.
            if (emailDataContainer.EmailStatusData.EmailDirection == EmailDirection.Outgoing)
            {
                loggedEmailViewModel.FromUser = emailDataContainer.EmailStatusData.ToUsers.Trim();
            }
            else
            {
                loggedEmailViewModel.FromUser = emailDataContainer.EmailStatusData.FromUser.Trim();
            }

            // The tooltip drops every "..." from the displayed name. For example, "Ann, Bob..."
            // becomes "Ann, Bob".
            loggedEmailViewModel.FromUserToolTip = loggedEmailViewModel.FromUser.Replace("...", "");
            loggedEmailViewModel.ConversationTopic = emailDataContainer.EmailStatusData.ConversationTopic;
            loggedEmailViewModel.IncomingIconVisibility = emailDataContainer.EmailStatusData.IncomingIconVisibility;
            loggedEmailViewModel.OutgoingIconVisibility = emailDataContainer.EmailStatusData.OutgoingIconVisibility;
            loggedEmailViewModel.LogLocationName = emailDataContainer.EmailStatusData.LogLocationName;
            loggedEmailViewModel.LogTime = emailDataContainer.EmailStatusData.LogTime;
            loggedEmailViewModel.LogTimeDate = emailDataContainer.EmailStatusData.LogTimeDate;
            loggedEmailViewModel.LogUserName = emailDataContainer.EmailStatusData.LogUserName;
            loggedEmailViewModel.RootFolderInitials = emailDataContainer.EmailStatusData.RootFolderInitials;
            loggedEmailViewModel.RootFolderName = emailDataContainer.EmailStatusData.RootFolderName;
            loggedEmailViewModel.NotSyncedVisibility = emailDataContainer.NotSyncedVisibility;
            loggedEmailViewModel.SyncedVisibility = emailDataContainer.SyncedVisibility;
            loggedEmailViewModel.SyncErrorVisibility = emailDataContainer.SyncErrorVisibility;
            loggedEmailViewModel.EmailDataContainer = emailDataContainer;
            loggedEmailViewModel.LogSuggestionData = Controller.EmailController.GenerateFolderViewData(emailDataContainer.EmailStatusData);
            // The initials default to the folder display name. RefreshLoggedCases may later
            // replace them with a case title.
            loggedEmailViewModel.LogSuggestionData.RootFolderInitials = loggedEmailViewModel.LogSuggestionData.RootFolderDisplayName;
            // Every item gets its own fresh tree view model, so the hide-tree methods can collapse
            // each one separately.
            loggedEmailViewModel.TreeViewModel = new RecommendationsTreeViewModel();

            return loggedEmailViewModel;
        }

        private async void UcContainer_NotificationEmailClickEvent(object sender, EventArgs e)
        {
            // This is an exact type comparison, so an instance of a type derived from
            // EmailLogEventArgs takes the else branch and is processed without a mail id.
            if (e.GetType() == typeof(EmailLogEventArgs))
            {
                // After this await with ConfigureAwait(false), TriggerLoadSuggestions may run on a
                // pool thread rather than the UI thread.
                await ProcessEmailStatus((e as EmailLogEventArgs).MailId).ConfigureAwait(false);
                mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions((e as EmailLogEventArgs).MailId);
            }
            else
            {
                await ProcessEmailStatus().ConfigureAwait(false);
                mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions();
            }
        }

        private void NotificationIconHighlight(object sender, EventArgs e)
        {
            // The bottom bar selection is cleared before the notification entry is selected, so
            // only one bar item stays highlighted.
            BottomBarClearSelection();
            BottomBarSelectNotification();

            IList<Telerik.Windows.Controls.GridViewCellInfo> selectedCellInfo = mainWindow.ucContainer.ucNotificatonPanel.UnloggedMailResult.SelectedCells;

            if (mainWindow.ucContainer.ucNotificatonPanel.UnloggedMailResult.Items.Count > 0)
            {
                // The "all selected" image appears only when the grid has items and the count of
                // selected cells equals the count of items. For example, 5 items with 5 selected
                // cells shows it, 5 items with 3 selected cells shows "select all", and an empty
                // grid also shows "select all".
                if (mainWindow.ucContainer.ucNotificatonPanel.UnloggedMailResult.Items.Count == selectedCellInfo.Count)
                {
                    mainWindow.ucContainer.ucNotificatonPanel.btnImageSelectedtAll.Visibility = Visibility.Visible;
                    mainWindow.ucContainer.ucNotificatonPanel.btnImageSelectAll.Visibility = Visibility.Collapsed;
                }
                else
                {
                    mainWindow.ucContainer.ucNotificatonPanel.btnImageSelectedtAll.Visibility = Visibility.Collapsed;
                    mainWindow.ucContainer.ucNotificatonPanel.btnImageSelectAll.Visibility = Visibility.Visible;
                }
            }
            else
            {
                mainWindow.ucContainer.ucNotificatonPanel.btnImageSelectedtAll.Visibility = Visibility.Collapsed;
                mainWindow.ucContainer.ucNotificatonPanel.btnImageSelectAll.Visibility = Visibility.Visible;
            }
        }

        private void UcContainer_NotificationEmailDeselectedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The parameterless overload uses CancellationToken.None, so the load it starts cannot be
        /// cancelled.
        /// </summary>
        private void LoadSelectedEmailDetails()
        {
            LoadSelectedEmailDetails(CancellationToken.None);
        }

        private void LoadSelectedEmailDetails(CancellationToken cancellationToken)
        {
            try
            {
                // Suggestion loading is started on the thread pool and not awaited, so it runs
                // alongside the rest of this method. Exceptions thrown inside it are not caught by
                // the surrounding try.
                Task.Run(() => { mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions(cancellationToken); });

                if (!IsSideBarVisible())
                {
                    ShowHomeScreenForSelectedMails();
                }

                var selectedEmails = Globals.ThisAddIn.Application.ActiveExplorer().Selection;

                // The branch follows the selection count: 0 shows the select-email prompt, more
                // than 1 shows the multiple-mail view, and exactly 1 loads that mail's details in
                // the background.
                if (selectedEmails.Count <= 0)
                {
                    Invoke(new Action(() =>
                    {
                        ShowSelectEmailView();
                        HideRecommendationsView();
                        HideEmailLogStatusView();
                    }));

                    // HideConversationView is called outside the Invoke block, after the three
                    // view changes inside it have finished.
                    HideConversationView();
                }
                else
                {
                    if (selectedEmails.Count > 1)
                    {
                        // The selected mails are loaded before the multiple-mail view is shown, so
                        // the view opens with its list already filled.
                        LoadSelectedMailsForSearchExplorer();
                        ShowMultipleLogEmailView();
                        HideRecommendationsView();
                        HideConversationView();
                    }
                    else
                    {
                        // The single-mail details load is also fire-and-forget. It receives the
                        // same cancellation token as the suggestion load, so one cancel stops
                        // both.
                        Task.Run(async () => await UpdateEmailDetails(string.Empty, cancellationToken: cancellationToken));
                    }

                    // The status text bar for a license nearing expiry appears only when at least
                    // one item is selected. The expiry bar at the end of the method is shown for
                    // every selection count.
                    if (LicenseStateHolder.LicenseState == LicenseState.NearingExpiry)
                    {
                        ShowMailStatusTextBarStartTimer();
                    }
                }

                // Ensure that the task pane width is not too wide
                if (Globals.ThisAddIn?.TpControl?.Width > SizeController.GetExpandedTaskPaneWidth())
                {
                    // As an example, if the expanded width were 400 and the collapsed width 50: a
                    // pane 500 wide is clamped to 400. If TpControl is null, both lifted
                    // comparisons are false, and neither branch runs.
                    Invoke(new Action(() => { Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth(); }));
                }
                else if (Globals.ThisAddIn?.TpControl?.Width <= (SizeController.GetExpandedTaskPaneWidth() - SizeController.GeCollapsedTaskPaneWidth()))
                {
                    // Hide sidebar if width of task pane is less than the hide width.
                    if (!IsSideBarVisible())
                    {
                        // Hide sidebar, restore width of the task pane
                        HideSideBar();
                        // With the same example widths, a pane 350 wide or narrower, with the
                        // sidebar hidden, is reset to the full expanded width of 400.
                        Invoke(new Action(() => { Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth(); }));
                    }
                }


                // Show the expiry bar last
                if (LicenseStateHolder.LicenseState == LicenseState.NearingExpiry)
                {
                    // This is the last step, so the expiry bar is shown after all the view and
                    // width changes above.
                    ShowExpiryBarStartTimer();
                }
            }
            catch (Exception ex)
            {
                // Only failures in the synchronous steps reach this handler. They are logged to
                // both the local file logger and the main logger, and the method then returns
                // normally.
                LoggerUtility.LogError(ex, nameof(CytefenAdxOlForm), nameof(LoadSelectedEmailDetails), _localFileLogger, _logger);
            }
        }

        /// <summary>
        /// This handler and most of those below follow one pattern: HideAllScreens first, so the
        /// chosen folder, library or site view opens on an empty pane. Each handler passes the
        /// event arguments on unchanged.
        /// </summary>
        private void UcContainer_HideAllAndShowOpenFolderView(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderView(e);
        }

        private void UcContainer_NavigateFromHomeSearch(object sender, EventArgs e)
        {
            // This handler does not hide the other screens first; ShowNavigateFromHomeSearchView
            // receives the arguments directly.
            ShowNavigateFromHomeSearchView(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromNavButton(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromNavButton(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromStackPanel(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromStackPanel(e);
        }

        private void UcContainer_HideAllAndShowOpenLibraryView(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenLibraryView(e);
        }

        private void UcContainer_HideAllAndShowOpenSiteView(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenSiteView(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromPinned(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromPinned(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromRecent(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromRecent(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromLogHistory(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromLogHistory(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromPinnedDoubleClick(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromPinnedDoubleClick(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromRecentDoubleClick(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromRecentDoubleClick(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromCompanyLinkDoubleClick(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromCompanyLinkDoubleClick(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromMyLinkDoubleClick(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromMyLinkDoubleClick(e);
        }

        private void UcContainer_HideAllAndShowOpenFolderViewFromTeamsClick(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewFromTeamsClick(e);
        }

        private void UcOpen_BackButtonClicked(object sender, EventArgs e)
        {
            HideAllScreens();
            // The width reset is marshalled through Invoke. The two visibility assignments that
            // follow touch WPF elements directly, so they need the caller to be on the UI thread,
            // because WPF throws when its objects are changed from another thread.
            Invoke(new Action(() => { Globals.ThisAddIn.TpControl.Width = SizeController.GetExpandedTaskPaneWidth(); }));
            mainWindow.ucContainer.Visibility = Visibility.Visible;
            mainWindow.ucContainer.ucSearch.Visibility = Visibility.Visible;
            ShowBottomBar();
            BottomBarClearSelection();
            HideUnloggedEmailPanel();
            HideRecommendationsView();
            HideLogEmailView();
            HideEmailLogStatusView();
            HideNavigateView();
            HideConversationView();
            HideSideBar();
            HideSettingPane();
            HideOpenFolderView();
            HideTreeView();
            // The quick-access body is expanded last, after every other panel is hidden, so the
            // container returns to its home layout.
            ExpandQuickAccess();
        }

        /// <summary>
        /// Both quick-access drop handlers hide all screens and then await the same open method, so
        /// dropping onto a recent folder and onto a most-used folder behave alike.
        /// </summary>
        private async void UcContainer_QuickAccessMostUseFolderDropEvent(object sender, EventArgs e)
        {
            HideAllScreens();
            await ShowOpenFolderViewFromQuickAccess(e).ConfigureAwait(false);
        }

        private async void UcContainer_QuickAccessRecentFolderDropEvent(object sender, EventArgs e)
        {
            HideAllScreens();
            await ShowOpenFolderViewFromQuickAccess(e).ConfigureAwait(false);
        }

        private void UcContainer_MultipleMailUploadEvent(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewForMultipleMailUpload(e);
        }

        private void UcContainer_MultipleMailUploadEventFromSearch(object sender, EventArgs e)
        {
            HideAllScreens();
            ShowOpenFolderViewForMultipleMailUploadFromSearch(e);
        }

        private void UcContainer_NavigateEvent(object sender, EventArgs e)
        {
            HideAllScreens();
            // The open-folder view starts empty, and the back-button data is cleared so back
            // navigation does not return to an earlier folder.
            ShowEmptyOpenFolderView(e, false);
            mainWindow.ucOpenFolder.ResetBackButtonData();
        }

        private void Sidebar_NavigateEvent(object sender, EventArgs e)
        {
            HideAllScreens();
            // This sidebar variant also hides the sidebar and brings back the bottom bar, which
            // the container variant leaves as they are.
            ShowEmptyOpenFolderView(e, false);
            HideSideBar();
            mainWindow.ucOpenFolder.ResetBackButtonData();
            ShowBottomBar();
        }

        private void LoadSelectedMailsForSearchExplorer()
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so the clear runs
            // synchronously on that thread. Each add below is marshalled through the form's Invoke
            // instead.
            Dispatcher.CurrentDispatcher.Invoke(() => mainWindow.ucOpenFolder.SelectedEmails.Clear());
            foreach (var item in Globals.ThisAddIn.Application.ActiveExplorer().Selection)
            {
                MailItem selectedMailItem = item as MailItem;
                // Selected items that are not MailItem objects, such as other Outlook item types,
                // are skipped.
                if (selectedMailItem != null)
                {
                    UploadMailsViewModel selectedMail = new UploadMailsViewModel()
                    {
                        SenderName = selectedMailItem.SenderName,
                        Subject = selectedMailItem.Subject,
                        MailItem = selectedMailItem,
                        UploadStatus = UploadStatus.Cancelled,
                    };

                    List<IUploadAttachment> selectedMailAttachments = new List<IUploadAttachment>();
                    foreach (Attachment item1 in selectedMailItem.Attachments)
                    {
                        // Embedded attachments are left out. Only the file name of each remaining
                        // attachment is copied into the upload list.
                        if (!Controller.EmailController.IsEmbeddedAttachment(selectedMailItem, item1))
                        {
                            IUploadAttachment uploadAttach = new UploadMailsViewModel.UploadAttachmentsViewModel();
                            uploadAttach.Name = item1.FileName;

                            selectedMailAttachments.Add(uploadAttach);
                        }
                    }

                    selectedMail.Attachments = selectedMailAttachments;
                    Invoke(new Action(() => { mainWindow.ucOpenFolder.SelectedEmails.Add(selectedMail); }));
                }
            }
        }

        /// <summary>
        /// Shows the super loader.
        /// </summary>
        public void ShowSuperLoader()
        {
            // The flag is set before the dispatch. The dispatcher's Invoke is synchronous, so the
            // loader is already showing when this method returns. Nothing happens while
            // LoaderViewModel is null.
            Dispatcher d = ConnectWpfAppTools.GetCurrentDispatcher();
            if (LoaderViewModel != null)
            {
                _isSuperLoading = true;
                d.Invoke(() => LoaderViewModel.IsLoading = true);
            }
        }

        #endregion
    }
}
