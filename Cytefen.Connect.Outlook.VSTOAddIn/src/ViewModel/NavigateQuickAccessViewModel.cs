using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// The quick-access lists of the navigate view (recent, most used and pinned folders, Teams,
    /// company and my links) and the breadcrumb of an opened team or case location.
    /// </summary>
    public class NavigateQuickAccessViewModel : INotifyPropertyChanged
    {
        private QuickAccessTeam _quickAccessTeam;
        private QuickAccessCase _quickAccessCase;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<FolderViewModel> RecentFolders { get; } = new ObservableCollection<FolderViewModel>();
        public ObservableCollection<FolderViewModel> MostUsedFolders { get; } = new ObservableCollection<FolderViewModel>();
        public ObservableCollection<FolderViewModel> PinnedFolders { get; } = new ObservableCollection<FolderViewModel>();
        public ObservableCollection<Team> Teams { get; } = new ObservableCollection<Team>();
        public ObservableCollection<ICompanyLink> CompanyLinks { get; } = new ObservableCollection<ICompanyLink>();
        public ObservableCollection<IMyLink> MyLinks { get; } = new ObservableCollection<IMyLink>();
        public ObservableCollection<object> BucketEmails { get; } = new ObservableCollection<object>();

        public QuickAccessTeam QuickAccessTeam
        {
            get => _quickAccessTeam;
            set
            {
                _quickAccessTeam = value;
                SignalPropertyChanged();
            }
        }

        public QuickAccessCase QuickAccessCase
        {
            get => _quickAccessCase;
            set
            {
                _quickAccessCase = value;
                SignalPropertyChanged();
            }
        }

        private void SignalPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Breadcrumb of a team location opened from quick access.
    /// </summary>
    public class QuickAccessTeam
    {
        public string Name { get; set; }
        public Visibility IsBreadCrumbVisible { get; set; }
        public string CurrentLocation { get; set; }
    }

    /// <summary>
    /// Breadcrumb of a case location opened from quick access.
    /// </summary>
    public class QuickAccessCase
    {
        public string Name { get; set; }
        public Visibility IsBreadCrumbVisible { get; set; }
        public string CurrentLocation { get; set; }
    }
}
