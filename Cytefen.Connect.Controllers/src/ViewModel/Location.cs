using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A SharePoint location shown in the quick-access lists (pinned, recent and OneDrive folders).
    /// </summary>
    public class Location : ILocation
    {
        public string DisplayName { get; set; }

        public string Initials { get; set; }

        public string LocationType { get; set; }

        public string Url { get; set; }

        public LocationType Type { get; set; }

        public ILocation ParentSite { get; set; }

        public ILocation ChildLocation { get; set; }

        public ILocation ParentLocation { get; set; }

        public bool IsSibling { get; set; }

        public string FolderIcon { get; set; }

        public string FolderIconBig { get; set; }

        public string RowKey { get; set; }

        public string ClientId { get; set; }

        public string WebUrl { get; set; }

        public string Location2 { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// The folder's own name, as shown in the quick-access lists.
        /// </summary>
        public string ObjectName { get; set; }
    }
}
