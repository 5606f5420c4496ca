using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;

using JetBrains.Annotations;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The view model for the <see cref="NotificationProgressIndicator"/> control for the sync errors.
    /// Stores and notifies about changes to the notification parameters.
    /// </summary>
    public class SyncErrorNotificationViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at zero until a count is assigned.
        /// </summary>
        private int         _numberOfEmailsWithSyncError;
        private SolidColorBrush _notificationBadgeColor;

        /// <summary>
        /// Constructs a new instance of the view model if the arguments are valid.
        /// </summary>
        public SyncErrorNotificationViewModel([NotNull] SolidColorBrush badgeColor)
        {
            // Going through the property runs its setter, but no handler can be attached yet, so
            // no event is seen. A null brush is rejected here only, not by the setter.
            NotificationBadgeColor = badgeColor ?? throw new ArgumentNullException(nameof(badgeColor));
        }
        /// <summary>
        /// Gets and sets the number of items that are in sync error.
        /// Triggers notification.
        /// </summary>
        public int NumberOfEmailsWithSyncError { get => _numberOfEmailsWithSyncError;
            set {
                    // The static Equals boxes both ints and compares their values, so assigning
                    // the same count raises no event.
                    if (Equals(_numberOfEmailsWithSyncError, value)) return;
                    _numberOfEmailsWithSyncError = value;
                    SignalPropertyChanged();
                }
        }

        /// <summary>
        /// Gets and sets the notification badge color of the control.
        /// Triggers notification.
        /// </summary>
        public SolidColorBrush NotificationBadgeColor
        {
            get => _notificationBadgeColor;
            set {
                    // Brushes compare by reference, so a new brush of the same colour still counts
                    // as a change and notifies.
                    if (Equals(_notificationBadgeColor, value)) return;
                    _notificationBadgeColor = value;
                    SignalPropertyChanged();
                }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass no argument.
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
