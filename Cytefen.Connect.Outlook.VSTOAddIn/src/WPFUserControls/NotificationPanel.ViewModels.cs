using System.Collections.ObjectModel;
using System.Windows.Media;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The view models the pane reads from the notification panel (CytefenAdxOlForm.cs): the logged and the
    /// successfully logged e-mails, the sync-error badge (red) and the unlogged-mail badge.
    /// </summary>
    public partial class NotificationPanel
    {
        public ObservableCollection<LoggedEmailViewModel> LoggedEmailViewModel { get; } = new ObservableCollection<LoggedEmailViewModel>();

        public ObservableCollection<LoggedEmailViewModel> LoggedSuccessEmailViewModel { get; set; } = new ObservableCollection<LoggedEmailViewModel>();

        public SyncErrorNotificationViewModel SyncErrorNotificationViewModel { get; } = new SyncErrorNotificationViewModel(new SolidColorBrush(Colors.Red));

        /// <summary>The unlogged sent mails' badge (the pane's LogNotificationViewModel), apart from the sync errors.</summary>
        public SyncErrorNotificationViewModel LogSyncErrorNotificationViewModel { get; } = new SyncErrorNotificationViewModel(new SolidColorBrush(Color.FromRgb(0x00, 0x99, 0xBC)));
    }
}
