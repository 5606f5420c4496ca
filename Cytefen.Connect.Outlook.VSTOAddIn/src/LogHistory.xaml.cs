using System;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The history pane: the mails being uploaded in this session above the user's log history. Its title bar
    /// collapses the pane (CollapseTaskPaneEvent); a double click on a logged mail asks for the open-folder view on
    /// the mail's folder (HideAllAndShowOpenFolderViewEvent).
    /// </summary>
    public partial class LogHistory : UserControl
    {
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<LogHistory>();

        public event EventHandler CollapseTaskPaneEvent;
        public event EventHandler HideAllAndShowOpenFolderViewEvent;

        public LogHistory()
        {
            InitializeComponent();
        }

        private void UcTitle_CollapseTaskPaneEvent(object sender, EventArgs e)
        {
            CollapseTaskPaneEvent?.Invoke(this, e);
        }

        /// <summary>
        /// A double click on a logged mail (not the list's scroll bar or empty space): the args' OriginalSource
        /// carries the ConversationItem as DataContext, and the pane opens the folder the mail was logged to.
        /// </summary>
        private void HistoryLogs_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DependencyObject source && ItemsControl.ContainerFromElement(HistoryLogs, source) != null)
            {
                HideAllAndShowOpenFolderViewEvent?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Binds the upload list to this session's uploads and loads the history.
        /// </summary>
        public void LoadLogHistoryControls()
        {
            UploadMailsTasks.ItemsSource = Globals.ThisAddIn.EmailUploadTask.UploadMails;
            UploadMailsTasks.Items.Refresh();
            LoadLogHistory();
        }

        /// <summary>
        /// Loads the history again, e.g. after a mail was logged.
        /// </summary>
        public void LoadLogHistory()
        {
            getHistoryLogs();
        }

        /// <summary>
        /// Fetches the user's logged mails from the e-mail tracking service and shows them; must be
        /// called on the control's thread.
        /// </summary>
        public async void getHistoryLogs()
        {
            try
            {
                var history = await EmailController.GetLogHistoryAsync().ConfigureAwait(true);
                HistoryLogs.ItemsSource = history?.ConversationItems;
                TxtNoHistory.Visibility = history?.NoConversationVisibility ?? Visibility.Visible;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "[{ClassName}][{MethodName}] loading the log history failed", nameof(LogHistory), nameof(getHistoryLogs));
            }
        }
    }
}
