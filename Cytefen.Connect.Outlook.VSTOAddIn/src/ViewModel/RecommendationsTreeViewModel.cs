/*
 * Backs the folder tree shown under a logged entry. Visible, Height and FolderCollection raise
 * PropertyChanged when set, so the view can show, resize or swap the tree at any time. The root
 * folder initials and name are plain properties that are read only when the view binds.
 * FolderCollectionViewModel adds nothing to ObservableCollection, so adding or removing folders is
 * announced by the collection itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The folders of a logged e-mail's location, shown as a tree under the entry.
    /// </summary>
    public class RecommendationsTreeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Until set, this is Visibility.Visible, the enum's zero value, and Height starts at 0.
        /// </summary>
        private Visibility _visible;
        private double _height;
        private FolderCollectionViewModel _folderCollection;

        public event PropertyChangedEventHandler PropertyChanged;

        public string RootFolderInitials { get; set; }
        public string RootFolderName { get; set; }

        public Visibility Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                SignalPropertyChanged();
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                _height = value;
                SignalPropertyChanged();
            }
        }

        public FolderCollectionViewModel FolderCollection
        {
            get => _folderCollection;
            set
            {
                _folderCollection = value;
                SignalPropertyChanged();
            }
        }

        /// <summary>
        /// Receives the calling property's name through CallerMemberName.
        /// </summary>
        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The folder rows of a <see cref="RecommendationsTreeViewModel"/>.
    /// </summary>
    public class FolderCollectionViewModel : ObservableCollection<FolderViewModel>
    {
    }
}
