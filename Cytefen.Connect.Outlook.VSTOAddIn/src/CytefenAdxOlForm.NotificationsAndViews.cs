/*
 * Drives what the Outlook pane shows, by toggling and filling the WPF views hosted in this form.
 * Most methods wrap their changes in Invoke, so the UI work runs on the form's thread even when
 * the caller is an async continuation resumed by ConfigureAwait(false). The notification handlers
 * share one toast area (icon, text, parent grid) and the shared _timer. Each one fills the toast,
 * starts the timer, and collapses recommendations, quick access and the tree view; the timer's
 * tick later hides the toasts and stops it. The logging handlers check whether the event comes
 * from the notification panel. If so, they reload the unlogged-mail list; if not, they reprocess
 * the mail's status and reload suggestions.
 */
#region using

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using AddinExpress.OL;
using Telerik.Windows.Controls;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Common;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.Outlook.VSTOAddIn.EventArguments;
using Cytefen.Connect.Outlook.VSTOAddIn.Properties;
using Cytefen.Connect.WpfControls.EditMetadata;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Outlook = Microsoft.Office.Interop.Outlook;

#endregion

namespace Cytefen.Connect.Outlook.VSTOAddIn;

public partial class CytefenAdxOlForm : ADXOlForm
{
    /// <summary>
    /// Resets all five bottom-bar buttons to the unselected look: the primary background brush and
    /// the default image. The caller can then mark a single button as selected.
    /// </summary>
    private void BottomBarClearSelection()
    {
        Invoke(new Action(() =>
        {
            // TryFindResource returns null when the key is missing, so the "as" cast gives a null
            // brush and the buttons end up with no background rather than throwing.
            var addInPrimaryBackGround = System.Windows.Application.Current.TryFindResource("AddInPrimaryBackGround") as SolidColorBrush;

            bottombar.grdBottomBarButtons.Width = 338.5;
            // A zero border removes the divider line that ShowNavigateView and
            // Invoke_ShowHomeButtonBorderEvent draw on the home button's left edge.
            bottombar.btnHome.BorderThickness = new Thickness(0);
            bottombar.btnHome.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.White);
            bottombar.btnHome.Background = addInPrimaryBackGround;
            bottombar.btnHome.Image = System.Windows.Application.Current.TryFindResource("Image-Home") as ImageSource;

            bottombar.btnBottomBarNotification.Background = addInPrimaryBackGround;
            bottombar.btnBottomBarNotification.Image = System.Windows.Application.Current.TryFindResource("Image-Notification") as ImageSource;

            bottombar.btnBottomBarHistory.Background = addInPrimaryBackGround;
            bottombar.btnBottomBarHistory.Image = System.Windows.Application.Current.TryFindResource("Image-History") as ImageSource;

            bottombar.btnBottomBarContact.Background = addInPrimaryBackGround;
            bottombar.btnBottomBarContact.Image = System.Windows.Application.Current.TryFindResource("Image-Contact") as ImageSource;

            bottombar.btnSettings.Background = addInPrimaryBackGround;
            bottombar.btnSettings.Image = System.Windows.Application.Current.TryFindResource("Image-Setting") as ImageSource;
        }));
    }

    /// <summary>
    /// Unlike BottomBarClearSelection, this resets only the home button's background and image, and
    /// leaves its border and the other buttons as they are.
    /// </summary>
    private void BottomBarClearHomeButtonSelection()
    {
        Invoke(new Action(() =>
        {
            var addInPrimaryBackGround = System.Windows.Application.Current.TryFindResource("AddInPrimaryBackGround") as SolidColorBrush;

            bottombar.btnHome.Background = addInPrimaryBackGround;
            bottombar.btnHome.Image = System.Windows.Application.Current.TryFindResource("Image-Home") as ImageSource;
        }));
    }

    private void ShowScrollOthers()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.ScrollOthers.Visibility = Visibility.Visible;
        }));
    }

    /// <summary>
    /// Returns the search box to its empty idle state rather than hiding it. The box stays visible,
    /// while its filter, sort and navigate controls and both result containers are hidden.
    /// </summary>
    private void HideSearchResult()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.ucSearch.grdSearchBox.Visibility = Visibility.Visible;
            mainWindow.ucContainer.ucSearch.grdSearchBox.MenuSearchFilterVisibility = Visibility.Hidden;
            mainWindow.ucContainer.ucSearch.grdSearchBox.ButtonSortVisibility = Visibility.Hidden;
            mainWindow.ucContainer.ucSearch.grdSearchBox.ButtonNavigateVisibility = Visibility.Hidden;
            mainWindow.ucContainer.ucSearch.ScrollSearchResults.Visibility = Visibility.Hidden;
            mainWindow.ucContainer.ucSearch.grdScrollSearchResults.Visibility = Visibility.Hidden;
            mainWindow.ucContainer.ucSearch.grdSearchBox.Visibility = Visibility.Visible;
            // Clearing the term makes a later search start from an empty box.
            mainWindow.ucContainer.ucSearch.grdSearchBox.SearchTermText = string.Empty;
        }));
    }

    private void HideUnloggedEmailPanel()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.ucNotificatonPanel.grdUnloggedEmail.Visibility = Visibility.Hidden;
        }));
    }

    private void HideSettingPane()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucSetting.Visibility = Visibility.Hidden;
        }));
    }

    private void HideLogHistoryView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucHistory.Visibility = Visibility.Hidden;
        }));
    }

    /// <summary>
    /// Event-handler form of the contact-created toast. It shows the message with the contact icon
    /// in the shared toast area, then schedules the auto-hide.
    /// </summary>
    private void ShowContactCreatedNotification(object sender, EventArgs e)
    {
        string message = CytefenResource.CreateContactToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        // The timer is started after Invoke returns, so the toast is already visible when the
        // 5-second countdown begins.
        StartTimer();
        // Collapsing these panels keeps the toast from competing with the other home-screen
        // content.
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Public parameterless twin of the handler above, with the same body, so code that has no
    /// event arguments can raise the same toast.
    /// </summary>
    public void ShowContactCreatedNotification()
    {
        string message = CytefenResource.CreateContactToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Same toast sequence as the contact-created one, but with the merged-contact message.
    /// </summary>
    private void ShowContactMergedNotification(object sender, EventArgs e)
    {
        string message = CytefenResource.MergedContactToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Public parameterless twin of the merged-contact handler, with the same steps.
    /// </summary>
    public void ShowContactMergedNotification()
    {
        string message = CytefenResource.MergedContactToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Same toast sequence, with the message saying the contact already exists.
    /// </summary>
    private void ShowContactExistsNotification(object sender, EventArgs e)
    {
        string message = CytefenResource.ContactAlreadyExistsToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Public parameterless twin of the contact-exists handler.
    /// </summary>
    public void ShowContactExistsNotification()
    {
        string message = CytefenResource.ContactAlreadyExistsToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Same toast sequence, with the update-failure message. Unlike the other contact toasts, this
    /// one has no public parameterless twin in this file.
    /// </summary>
    private void ShowContactUpdateFailedNotification(object sender, EventArgs e)
    {
        string message = CytefenResource.UpdateContactFailureToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Same toast sequence, with the create-failure message.
    /// </summary>
    private void ShowContactFailedNotification(object sender, EventArgs e)
    {
        string message = CytefenResource.CreateContactFailureToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Public parameterless twin of the create-failure handler.
    /// </summary>
    public void ShowContactFailedNotification()
    {
        string message = CytefenResource.CreateContactFailureToast;
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Contact") as ImageSource;
        }));
        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Handles a successful log: it resets the home screen, refreshes state according to where the
    /// log came from, then shows a mail toast. Because it is async void, an exception after an
    /// await is not returned to the event raiser.
    /// </summary>
    private async void ShowLoggedNotification(object sender, EventArgs e)
    {
        // The unlogged notification count is refreshed first, before any branch runs, because it
        // applies to both the panel case and the single-mail case.
        RefreshUnLoggedNotification();
        string message = CytefenResource.SuccessLoggedMessage;
        ShowScrollOthers();
        HideSearchResult();
        HideMetaDataPanel();
        ShowHomeControls();
        // This is an exact type check: a subclass of EmailLogEventArgs would go to the else
        // branch, as would plain EventArgs.
        if (e.GetType() == typeof(EmailLogEventArgs))
        {
            // When the log started from the notification panel, the unlogged list is rebuilt from
            // the stored XML and the history is reloaded, and no single mail is reprocessed.
            if (((EmailLogEventArgs)e).IsFromNotificationPanel)
            {
                var unloggedMails = NotificationController.GetUnloggedMailsXmlToList();
                CytefenCommon.ReloadUnloggedMail(unloggedMails, true);
                mainWindow.ucHistory.LoadLogHistory();
            }
            else
            {
                // Because of ConfigureAwait(false), the code after this await may continue on a
                // pool thread. For that reason the toast below goes through Invoke.
                await ProcessEmailStatus(((EmailLogEventArgs)e).MailId).ConfigureAwait(false);

                mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions(((EmailLogEventArgs)e).MailId);
            }
            // Attachment-only uploads replace the default success text. For example, with
            // UploadedOnlyAttachments true the toast reads UploadFilesSuccess instead of
            // SuccessLoggedMessage.
            if (((EmailLogEventArgs)e).UploadedOnlyAttachments)
            {
                message = CytefenResource.UploadFilesSuccess;
            }
        }
        else
        {
            // Without a typed argument there is no mail id, so status, suggestions and history are
            // all refreshed with an empty id.
            await ProcessEmailStatus("").ConfigureAwait(false);

            mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions("");
            mainWindow.ucHistory.LoadLogHistory();
        }

        // The message is read here, after the branches, so the attachment-only override set above
        // is the one shown.
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Mail") as ImageSource;
            mainWindow.ucContainer.txtMessageNotification.Text = message;
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
        }));

        StartTimer();
        CollapseRecommendation();
        CollapseQuickAccess();
        HideTreeView();
    }

    /// <summary>
    /// Arms the shared timer so the toast disappears about 5 seconds after being shown. The tick
    /// handler stops the timer again, which keeps it from repeating.
    /// </summary>
    private void StartTimer()
    {
        _timer.Interval = TimeSpan.FromSeconds(5);
        // HideMessageNotificationAndStopTimer is attached again on every call to this method.
        _timer.Tick += HideMessageNotificationAndStopTimer;
        _timer.Start();
    }

    /// <summary>
    /// Tick handler for the shared timer. It clears all three toast types: the general message, the
    /// metadata message and the contact toast.
    /// </summary>
    private void HideMessageNotificationAndStopTimer(object sender, EventArgs e)
    {
        try
        {
            this.HideMessageNotification();
            this.HideMetadataMessageNotifiation();
            this.HideContactToastNotifiation();
            // Stop runs only after all three hides succeed. If a hide throws, the timer keeps
            // running and the next tick tries again, while the error is logged.
            _timer.Stop();
        }
        catch (Exception ex)
        {
            LoggerUtility.LogError(ex, nameof(ThisAddIn), nameof(this.HideMessageNotificationAndStopTimer), _localFileLogger, _logger);
        }
    }

    /// <summary>
    /// Refreshes the home screen after a metadata or logging change. It uses the same branching as
    /// ShowLoggedNotification, but shows no toast and leaves the history alone. Any exception ends
    /// the handler without further action.
    /// </summary>
    private async void UcContainer_RefreshHomeScreenEvent(object sender, EventArgs e)
    {
        try
        {
            HideMetaDataPanel();
            // The check is an exact type match, so the notification-panel path is taken only when
            // the arguments are exactly EmailLogEventArgs.
            if (e.GetType() == typeof(EmailLogEventArgs))
            {
                if (((EmailLogEventArgs)e).IsFromNotificationPanel)
                {
                    var unloggedMails = NotificationController.GetUnloggedMailsXmlToList();
                    CytefenCommon.ReloadUnloggedMail(unloggedMails, true);

                }
                else
                {
                    await ProcessEmailStatus(((EmailLogEventArgs)e).MailId).ConfigureAwait(false);

                    mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions(((EmailLogEventArgs)e).MailId);

                }
            }
            else
            {
                await ProcessEmailStatus("").ConfigureAwait(false);

                mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions("");
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Overload for direct calls. It hides the general and metadata toasts but not the contact
    /// toast. The null-conditional Stop means it also works before _timer exists.
    /// </summary>
    private void HideMessageNotificationAndStopTimer()
    {
        this.HideMessageNotification();
        this.HideMetadataMessageNotifiation();
        _timer?.Stop();
    }

    /// <summary>
    /// Failure counterpart of ShowLoggedNotification. It resets the view and refreshes state the
    /// same way, then shows the failure toast and reloads the log history. Any exception ends the
    /// handler without further steps.
    /// </summary>
    private async void ShowFailureLoggedNotification(object sender, EventArgs e)
    {
        try
        {
            RefreshUnLoggedNotification();
            ShowScrollOthers();
            HideSearchResult();
            HideMetaDataPanel();
            ShowHomeControls();
            // The history is not reloaded in this branch, unlike the success path; the shared
            // refresh at the end covers it.
            if (e.GetType() == typeof(EmailLogEventArgs))
            {
                if (((EmailLogEventArgs)e).IsFromNotificationPanel)
                {
                    var unloggedMails = NotificationController.GetUnloggedMailsXmlToList();
                    CytefenCommon.ReloadUnloggedMail(unloggedMails, true);
                }
                else
                {
                    await ProcessEmailStatus(((EmailLogEventArgs)e).MailId).ConfigureAwait(false);
                    mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions(((EmailLogEventArgs)e).MailId);
                }
            }
            else
            {

                await ProcessEmailStatus("").ConfigureAwait(false);

                mainWindow.ucContainer.ucRecommendation.TriggerLoadSuggestions("");
            }

            CollapseRecommendation();
            CollapseQuickAccess();
            HideTreeView();
            // The panels are collapsed before the failure toast is shown, matching the order used
            // by the contact toasts.
            ShowFailedMessage();
            // The history refresh is awaited last, so the failure toast is already up while it
            // runs.
            await EmailController.RefreshLogHistoryAsync().ConfigureAwait(false);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shows the logging-failure toast with the mail icon. StartTimer is called inside the Invoke
    /// here, so the timer is armed on the form's thread.
    /// </summary>
    private void ShowFailedMessage()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.imgMessageNotification.Source = System.Windows.Application.Current.TryFindResource("Svg-Mail") as ImageSource;
            mainWindow.ucContainer.GrdMessageNotificationParent.Visibility = Visibility.Visible;
            mainWindow.ucContainer.txtMessageNotification.Text = CytefenResource.FailedLoggedMessage;
            StartTimer();
        }));
    }


    /// <summary>
    /// Switches the container to the metadata editor. The search view and every other main panel
    /// are hidden, so only the metadata panel stays visible.
    /// </summary>
    private void UcContainer_MetadataClickEvent(object sender, EventArgs e)
    {
        mainWindow.ucContainer.ucSearch.Visibility = Visibility.Hidden;
        // The metadata panel is shown before the other views are hidden. Each step is its own
        // Invoke call, so the order of the calls is the order of the changes.
        ShowMetaDataPanel();
        HideMetaDataErrorView();
        HideEmailLogSuccessView();
        HideRecommendationsView();
        HideNavigateView();
        HideQuickAccessView();
        HideConversationView();
        HideBottomBarMessages();
    }

    /// <summary>
    /// Sets the home button's left divider directly, without Invoke, so this handler must be raised
    /// on the UI thread that owns the bottom bar.
    /// </summary>
    private void Invoke_ShowHomeButtonBorderEvent(object sender, EventArgs e)
    {
        bottombar.btnHome.BorderThickness = new Thickness(1, 0, 0, 0);
        bottombar.btnHome.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
    }

    /// <summary>
    /// Going back from metadata editing reloads the details of the mail currently selected. If that
    /// fails, the view stays as it is.
    /// </summary>
    private void UcContainer_EditMetadataBackButtonEvent(object sender, EventArgs e)
    {
        try
        {
            LoadSelectedEmailDetails();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Passes the original sender and arguments through to LoadHistoryPane on the form's thread.
    /// </summary>
    private void UcContainer_EditMetadataLogHistoryBackButtonEvent(object sender, EventArgs e)
    {
        Invoke(new Action(() =>
        {
            LoadHistoryPane(sender, e);
        }));
    }

    /// <summary>
    /// After metadata edited from the history view is saved, the history refresh completes before
    /// the history pane is reloaded.
    /// </summary>
    private async void UcContainer_MetadataUpdateLogHistorySuccessEvent(object sender, EventArgs e)
    {
        try
        {
            await EmailController.RefreshLogHistoryAsync().ConfigureAwait(false);

            Invoke(new Action(() =>
            {
                LoadHistoryPane(sender, e);
            }));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Forwards metadata save failures straight to their notification.
    /// </summary>
    private void UcContainer_MetadataUpdateFailureEvent(object sender, EventArgs e)
    {
        ShowMetadataUpdateFailureNotification();
    }

    /// <summary>
    /// Marks the edited location as synced and recounts the metadata errors, then shows the success
    /// toast. The awaits have no ConfigureAwait(false), so each continuation returns to the
    /// captured context, if there is one.
    /// </summary>
    private async void UcContainer_MetadataUpdateSuccessEvent(object sender, EventArgs e)
    {
        // The edited mail's fields are saved, so its location no longer has a sync error; the error count is renewed.
        await EmailController.UpdateEmailSyncStatusAsync(mainWindow.ucContainer.UcMetadataAttachment.Location, EmailStatus.Synced.ToString());
        await EmailController.PopulateMetadataErrorCountAsync();
        Invoke(new Action(() =>
        {
            // The history refresh is started and not awaited, so the success toast appears without
            // waiting for it.
            EmailController.RefreshLogHistoryAsync();
            ShowMetadataUpdateSuccessNotification();
        }));
    }

    /// <summary>
    /// Relays the contact control's toast request to the form's contact toast.
    /// </summary>
    private void UcContact_ToastNotificationEvent(object sender, EventArgs e)
    {
        ShowContactToastNotification();
    }

    /// <summary>
    /// Shows the already-logged status card. For example, if loggedToMultipleLocations is true the
    /// header is LoggedEmailTitleMultipleLocation; otherwise it is LoggedEmailTitle.
    /// </summary>
    private void ShowEmailLogStatusView(bool loggedToMultipleLocations = false)
    {
        Invoke(new Action(() =>
        {
            // If the container is not yet built, the null check leaves the card untouched instead
            // of throwing.
            TopBarAndContainer tbc = mainWindow.ucContainer;
            if (tbc != null)
            {
                tbc.panelEmailLogStatus.Visibility = Visibility.Visible;
                tbc.grdLogEmail.Visibility = Visibility.Visible;
                tbc.EmailStatusTextViewModel.Header = loggedToMultipleLocations
                                         ? CytefenResource.LoggedEmailTitleMultipleLocation
                                         : CytefenResource.LoggedEmailTitle;
                tbc.EmailStatusTextViewModel.Description = CytefenResource.LoggedEmailDescription;
                // The already-logged card reuses the unlogged mail icon.
                tbc.EmailStatusTextViewModel.MailIcon = System.Windows.Application.Current.TryFindResource("Image-EmailStatusText-Unlogged") as ImageSource;
            }
        }));
    }

    private void HideEmailLogStatusView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.panelEmailLogStatus.Visibility = Visibility.Hidden;
        }));
    }

    /// <summary>
    /// Makes exactly one sidebar sync button visible for the three handled statuses. Any other
    /// EmailStatus value leaves all three buttons as they were.
    /// </summary>
    private void ShowEmailLogStatusIcon(EmailStatus emailStatus)
    {
        Invoke(new Action(() =>
        {
            switch (emailStatus)
            {
                case EmailStatus.Unlogged:
                    sidebar.btnNotSynced.Visibility = Visibility.Visible;
                    sidebar.btnSynced.Visibility = Visibility.Hidden;
                    sidebar.btnSyncError.Visibility = Visibility.Hidden;
                    break;
                case EmailStatus.Synced:
                    sidebar.btnNotSynced.Visibility = Visibility.Hidden;
                    sidebar.btnSynced.Visibility = Visibility.Visible;
                    sidebar.btnSyncError.Visibility = Visibility.Hidden;
                    break;
                case EmailStatus.SyncError:
                    sidebar.btnNotSynced.Visibility = Visibility.Hidden;
                    sidebar.btnSynced.Visibility = Visibility.Hidden;
                    sidebar.btnSyncError.Visibility = Visibility.Visible;
                    break;
            }
        }));
    }

    /// <summary>
    /// Shows the metadata attachment panel; HideMetaDataPanel below undoes it.
    /// </summary>
    private void ShowMetaDataPanel()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.UcMetadataAttachment.Visibility = Visibility.Visible;
        }));
    }

    private void HideMetaDataPanel()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.UcMetadataAttachment.Visibility = Visibility.Hidden;
        }));
    }

    /// <summary>
    /// Shows or hides the metadata error grid. The grid holds no data, so these two only change its
    /// visibility.
    /// </summary>
    private void ShowMetaDataErrorView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.grdMetadataError.Visibility = Visibility.Visible;
        }));
    }

    private void HideMetaDataErrorView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.grdMetadataError.Visibility = Visibility.Hidden;
        }));
    }

    /// <summary>
    /// Shows the success grid with a background built from a hex code given without "#". With the
    /// default, the string converted is "#EDF5FF".
    /// </summary>
    private void ShowEmailLogSuccessView(string colorCode = "EDF5FF")
    {
        Invoke(new Action(() =>
        {
            try
            {
                mainWindow.ucContainer.grdEmaiLogSuccess.Visibility = Visibility.Visible;
                // If the code is not a valid colour, ConvertFrom throws and the error is caught.
                // The grid is then left visible with its previous background, because Visibility
                // was set first.
                mainWindow.ucContainer.grdEmaiLogSuccess.Background =
                    (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#" + colorCode);
            }
            catch (Exception)
            {
            }
        }));
    }

    /// <summary>
    /// Hides the log-success grid without resetting its background, so the next show sets the
    /// colour again.
    /// </summary>
    private void HideEmailLogSuccessView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.grdEmaiLogSuccess.Visibility = Visibility.Hidden;
        }));
    }

    /// <summary>
    /// Fills the log-email card with the "want to log" prompt, or with the multiple-selection
    /// prompt when several mails are selected in the notification panel.
    /// </summary>
    private void ShowLogEmailView()
    {
        Invoke(new Action(() =>
        {
            try
            {
                if (mainWindow.ucContainer.ucNotificatonPanel.IsMultipleSelected)
                {
                    // This nested call makes its own Invoke from the form's thread. Control.Invoke
                    // on the owning thread runs the delegate directly, so it does not deadlock.
                    ShowMultipleLogEmailView();
                }
                else
                {
                    mainWindow.ucContainer.grdLogEmail.Visibility = Visibility.Visible;
                    mainWindow.ucContainer.EmailStatusTextViewModel.Header = CytefenResource.WantToLog;
                    mainWindow.ucContainer.EmailStatusTextViewModel.Description = CytefenResource.NotLoggedYet;
                    mainWindow.ucContainer.EmailStatusTextViewModel.MailIcon = System.Windows.Application.Current.TryFindResource("Image-EmailStatusText-Unlogged") as ImageSource;
                }
            }
            catch (Exception)
            {
            }
        }));
    }

    /// <summary>
    /// Hides the log-email card. The header and description are left as they are until another Show
    /// method fills them again.
    /// </summary>
    private void HideLogEmailView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.grdLogEmail.Visibility = Visibility.Hidden;
        }));
    }

    /// <summary>
    /// Puts the multiple-selection text and the multiple-mails icon into the same card that
    /// ShowLogEmailView uses.
    /// </summary>
    private void ShowMultipleLogEmailView()
    {
        Invoke(new Action(() =>
        {
            try
            {
                mainWindow.ucContainer.grdLogEmail.Visibility = Visibility.Visible;
                mainWindow.ucContainer.EmailStatusTextViewModel.Header = CytefenResource.MultipleMailsSelected;
                mainWindow.ucContainer.EmailStatusTextViewModel.Description = CytefenResource.MultipleMailChoose;
                mainWindow.ucContainer.EmailStatusTextViewModel.MailIcon = System.Windows.Application.Current.TryFindResource("Image-EmailStatusText-MultipleMails") as ImageSource;
            }
            catch (Exception)
            {
            }
        }));
    }

    /// <summary>
    /// Uses the same card to ask the user to select a mail, with the unlogged icon.
    /// </summary>
    private void ShowSelectEmailView()
    {
        Invoke(new Action(() =>
        {
            try
            {
                mainWindow.ucContainer.grdLogEmail.Visibility = Visibility.Visible;
                mainWindow.ucContainer.EmailStatusTextViewModel.Header = CytefenResource.SelectMail;
                mainWindow.ucContainer.EmailStatusTextViewModel.Description = CytefenResource.SelectMailDescription;
                mainWindow.ucContainer.EmailStatusTextViewModel.MailIcon = System.Windows.Application.Current.TryFindResource("Image-EmailStatusText-Unlogged") as ImageSource;
            }
            catch (Exception)
            {
            }
        }));
    }

    /// <summary>
    /// Shows both conversation grids and switches on the header info in the conversation header
    /// view model.
    /// </summary>
    private void ShowConversationView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdConversation.Visibility = Visibility.Visible;
            mainWindow.ucContainer.GrdConversationBody.Visibility = Visibility.Visible;
            ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Visible;
        }));
    }

    private void HideConversationView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.GrdConversation.Visibility = Visibility.Hidden;
            mainWindow.ucContainer.GrdConversationBody.Visibility = Visibility.Hidden;
            // The grids are Hidden and keep their layout space, while the header info is Collapsed
            // and gives up its space.
            ConversationHeaderViewModel.HeaderInfoVisibility = Visibility.Collapsed;
        }));
    }

    /// <summary>
    /// Showing the navigate grid also draws the home button's light-grey left divider.
    /// BottomBarClearSelection removes it again.
    /// </summary>
    private void ShowNavigateView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.grdNavigate.Visibility = Visibility.Visible;
            bottombar.btnHome.BorderThickness = new Thickness(1, 0, 0, 0);
            bottombar.btnHome.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }));
    }

    /// <summary>
    /// Hides only the navigate grid. The home-button divider drawn by ShowNavigateView stays until
    /// the bottom bar is cleared.
    /// </summary>
    private void HideNavigateView()
    {
        Invoke(new Action(() =>
        {
            mainWindow.ucContainer.grdNavigate.Visibility = Visibility.Hidden;
        }));
    }
}
