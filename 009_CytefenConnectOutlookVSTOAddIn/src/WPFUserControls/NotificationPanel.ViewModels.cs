using System.Collections.ObjectModel;
using System.Windows.Media;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The view models the pane reads from the notification panel (CytefenAdxOlForm.cs): the logged and the
    /// successfully logged e-mails, and the sync-error badge (red).
    /// </summary>
    public partial class NotificationPanel
    {
        public ObservableCollection<LoggedEmailViewModel> LoggedEmailViewModel { get; } = new ObservableCollection<LoggedEmailViewModel>();

        public ObservableCollection<LoggedEmailViewModel> LoggedSuccessEmailViewModel { get; set; } = new ObservableCollection<LoggedEmailViewModel>();

        public SyncErrorNotificationViewModel SyncErrorNotificationViewModel { get; } = new SyncErrorNotificationViewModel(new SolidColorBrush(Colors.Red));
    }
}
