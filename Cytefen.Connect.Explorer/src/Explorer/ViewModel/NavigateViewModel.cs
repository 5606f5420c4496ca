using System.Collections.ObjectModel;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// The quick access lists of the Explorer screen: recent folders (FolderViewModel) and pinned folders.
    /// </summary>
    public class NavigateViewModel
    {
        public ObservableCollection<FolderViewModel> RecentFolders { get; set; }

        public ObservableCollection<PinnedViewModel> PinnedFolders { get; set; }
    }
}
