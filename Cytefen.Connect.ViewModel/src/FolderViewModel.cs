/*
 * Holds the display state of one folder entry as bindable properties that a WPF view can read and
 * set. Each setter stores the new value and raises PropertyChanged through one shared helper, but
 * only when the value actually differs, so bindings refresh only on real changes. The class also
 * implements IFolderName and hands out its pinned-folder data through that interface.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Cytefen.Connect.WpfControls;

namespace Cytefen.Connect.ViewModel
{
    public class FolderViewModel : INotifyPropertyChanged, IFolderName
    {
        /// <summary>
        /// Backing fields hold the current values; the view sees changes only through the matching
        /// property setters, because assigning a field directly raises no notification.
        /// </summary>
        private string _logLocationName;
        public string LogLocationName
        {
            get => _logLocationName;
            set
            {
                // object.Equals compares strings by content and treats two nulls as equal, so
                // setting "a" twice raises one notification and null over null raises none.
                if (object.Equals(_logLocationName, value))
                    return;
                _logLocationName = value;
                // Raised after the field is assigned, so a handler that reads LogLocationName back
                // sees the new value.
                SignalPropertyChanged();
            }
        }
        private string _rootFolderName;

        public string RootFolderName
        {
            get => _rootFolderName;
            set
            {
                if (object.Equals(_rootFolderName, value))
                    return;
                _rootFolderName = value;
                SignalPropertyChanged();
            }
        }
        private string _logLocationPath;
        public string LogLocationPath
        {
            get => _logLocationPath;
            set
            {
                if (object.Equals(_logLocationPath, value))
                    return;
                _logLocationPath = value;
                SignalPropertyChanged();
            }
        }
        private string _rootFolderPath;
        public string RootFolderPath
        {
            get => _rootFolderPath;
            set
            {
                if (object.Equals(_rootFolderPath, value))
                    return;
                _rootFolderPath = value;
                SignalPropertyChanged();
            }
        }
        private string _pinnedOrUnpinnedMenu;
        public string PinnedOrUnpinnedMenu
        {
            get => _pinnedOrUnpinnedMenu;
            set
            {
                if (object.Equals(_pinnedOrUnpinnedMenu, value))
                    return;
                _pinnedOrUnpinnedMenu = value;
                SignalPropertyChanged();
            }
        }
        /// <summary>
        /// Starts as Collapsed, so the rename/pin element stays hidden until a caller sets another
        /// value.
        /// </summary>
        private System.Windows.Visibility _renamePinVisibilityMenu = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility RenamePinVisibilityMenu
        {
            get => _renamePinVisibilityMenu;
            set
            {
                if (object.Equals(_renamePinVisibilityMenu, value))
                    return;
                _renamePinVisibilityMenu = value;
                SignalPropertyChanged();
            }
        }
        private PinnedFolderInfo _pinnedFolderData;
        public PinnedFolderInfo PinnedFolderData
        {
            get => _pinnedFolderData;
            set
            {
                // For this reference type, equality follows PinnedFolderInfo's own Equals override
                // if it has one, and otherwise object identity.
                if (object.Equals(_pinnedFolderData, value))
                    return;
                _pinnedFolderData = value;
                SignalPropertyChanged();
            }
        }
        private System.Windows.Thickness _margin;
        public System.Windows.Thickness Margin
        {
            get => _margin;
            set
            {
                // Thickness is a struct and is boxed here, so two margins with equal sides count
                // as equal and no event is raised.
                if (object.Equals(_margin, value))
                    return;
                _margin = value;
                SignalPropertyChanged();
            }
        }

        /// <summary>
        /// Starts at 320; a caller that never sets it gets that width.
        /// </summary>
        private int _minWidth = 320;
        public int MinWidth
        {
            get => _minWidth;
            set
            {
                if (object.Equals(_minWidth, value))
                    return;
                _minWidth = value;
                SignalPropertyChanged();
            }
        }

        private string _folderIcon = "sp_folder";
        public string FolderIcon
        {
            get => _folderIcon;
            set
            {
                if (object.Equals(_folderIcon, value))
                    return;
                _folderIcon = value;
                SignalPropertyChanged();
            }
        }

        private string _folderIconBig = "sp_folder_big";
        public string FolderIconBig
        {
            get => _folderIconBig;
            set
            {
                if (object.Equals(_folderIconBig, value))
                    return;
                _folderIconBig = value;
                SignalPropertyChanged();
            }
        }

        /// <summary>
        /// Explicit implementation that exposes the same PinnedFolderData object as
        /// IPinnedFolderInfo with a getter only, so code that holds the interface can read the
        /// value but cannot replace it.
        /// </summary>
        IPinnedFolderInfo IFolderName.PinnedFolderData { get => PinnedFolderData; }

        /// <summary>
        /// Left at default(Visibility), which is Visible, unlike RenamePinVisibilityMenu.
        /// </summary>
        private System.Windows.Visibility _menuVisibility;
        public System.Windows.Visibility MenuVisibility
        {
            get => _menuVisibility;
            set
            {
                if (object.Equals(_menuVisibility, value))
                    return;
                _menuVisibility = value;
                SignalPropertyChanged();
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter calls this with no
        /// argument and the event names that property.
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips the raise when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
