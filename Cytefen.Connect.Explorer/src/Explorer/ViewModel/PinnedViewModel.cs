using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// A pinned folder (or a location on its path) as the Explorer's quick access lists it.
    /// </summary>
    public class PinnedViewModel
    {
        public string DisplayName { get; set; }

        public string Url { get; set; }

        public LocationsType Type { get; set; }

        public string LocationType { get; set; }

        /// <summary>
        /// Key of the pin record in the e-mail tracking service; unpinning deletes it.
        /// </summary>
        public string RowKey { get; set; }

        public string WebUrl { get; set; }

        public string Location2 { get; set; }

        /// <summary>
        /// The pin as the folder tile that the quick-access click and drop handlers read: the pinned
        /// Url (relative once the screen strips WebUrl) under its WebUrl, with its key for unpinning.
        /// </summary>
        public FolderViewModel Folder => new FolderViewModel
        {
            LogLocationName = DisplayName,
            LogLocationPath = Url,
            RootFolderPath = WebUrl,
            PinnedOrUnpinnedMenu = Cytefen.Connect.Resources.Resources.CytefenResource.Unpin,
            PinnedFolderData = new PinnedFolderInfo { FolderName = DisplayName, Location = Url, WebUrl = WebUrl, Rowkey = RowKey }
        };
    }
}
