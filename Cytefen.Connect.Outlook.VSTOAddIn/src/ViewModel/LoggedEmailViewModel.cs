/*
 * Carries the display values of one logged e-mail: sender, topic, attachment count and names, log
 * time, location, user and root folder, plus visibilities for the direction and sync icons. Almost
 * all members are plain auto-properties, so a bound view reads them when it binds, and later
 * assignments are not announced. Only TreeViewModel raises PropertyChanged. That lets the pane
 * attach or replace the folder tree after the entry is already displayed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.WpfControls.Recommendations;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// One logged e-mail of the selected mail's conversation (conversation history and the
    /// log-success panel), filled by the pane from the mail's status data.
    /// </summary>
    public class LoggedEmailViewModel : ILoggedEmailViewModel, INotifyPropertyChanged
    {
        private RecommendationsTreeViewModel _treeViewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public int AttachmentCount { get; set; }
        public string AttachmentsNames { get; set; }
        public string FromUser { get; set; }
        public string FromUserToolTip { get; set; }
        public string ConversationTopic { get; set; }
        /// <summary>
        /// The direction and sync flags are separate Visibility values that this class never sets
        /// itself. Left unset, each is Visibility.Visible, the enum's zero value, so whoever fills
        /// the entry decides which icons show.
        /// </summary>
        public Visibility IncomingIconVisibility { get; set; }
        public Visibility OutgoingIconVisibility { get; set; }
        public string LogLocationName { get; set; }
        /// <summary>
        /// LogTime is display text and LogTimeDate a DateTime; they are set independently and
        /// nothing here keeps them in step.
        /// </summary>
        public string LogTime { get; set; }
        public DateTime LogTimeDate { get; set; }
        public string LogUserName { get; set; }
        public string RootFolderInitials { get; set; }
        public string RootFolderName { get; set; }
        public Visibility NotSyncedVisibility { get; set; }
        public Visibility SyncedVisibility { get; set; }
        public Visibility SyncErrorVisibility { get; set; }
        public Visibility RectVisibility { get; set; }
        public IEmailStatusDataContainer EmailDataContainer { get; set; }
        public IConversationItem ConversationItem { get; set; }
        public IRecommendationItem LogSuggestionData { get; set; }

        /// <summary>
        /// The location tree shown under the entry when its root folder is clicked.
        /// </summary>
        public RecommendationsTreeViewModel TreeViewModel
        {
            get => _treeViewModel;
            set
            {
                _treeViewModel = value;
                SignalPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName supplies "TreeViewModel" when called from that setter. The event is
        /// skipped while nothing subscribes.
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
