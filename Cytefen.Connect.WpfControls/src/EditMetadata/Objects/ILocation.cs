namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    /// <summary>
    /// Defines the <see cref="ILocation" />.
    /// </summary>
    public interface ILocation
    {
        /// <summary>
        /// Gets or sets the DisplayName.
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Initials.
        /// </summary>
        string Initials { get; set; }

        /// <summary>
        /// Gets or sets the LocationType.
        /// </summary>
        string LocationType { get; set; }

        /// <summary>
        /// Gets or sets the Url.
        /// </summary>
        string Url { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        LocationType Type { get; set; }

        /// <summary>
        /// Gets or sets the ParentSite.
        /// </summary>
        ILocation ParentSite { get; set; }

        /// <summary>
        /// Gets or sets the ChildLocation.
        /// </summary>
        ILocation ChildLocation { get; set; }

        /// <summary>
        /// Gets or sets the ParentLocation.
        /// </summary>
        ILocation ParentLocation { get; set; }

        /// <summary>
        /// Gets or sets the IsSibling.
        /// </summary>
        bool IsSibling { get; set; }

        /// <summary>
        /// Gets or sets the FolderIcon.
        /// </summary>
        string FolderIcon { get; set; }

        /// <summary>
        /// Gets or sets the FolderIconBig.
        /// </summary>
        string FolderIconBig { get; set; }

        /// <summary>
        /// Gets or sets the RowKey.
        /// </summary>
        string RowKey { get; set; }

        /// <summary>
        /// Gets or sets the ClientId.
        /// </summary>
        string ClientId { get; set; }

        /// <summary>
        /// Gets or sets the WebUrl.
        /// </summary>
        string WebUrl { get; set; }

        /// <summary>
        /// Gets or sets the Location2.
        /// </summary>
        string Location2 { get; set; }
    }

    /// <summary>
    /// Defines the LocationType.
    /// </summary>
    public enum LocationType
    {
        /// <summary>
        /// Defines the Site.
        /// </summary>
        Site,

        /// <summary>
        /// Defines the Web.
        /// </summary>
        Web,

        /// <summary>
        /// Defines the Library.
        /// </summary>
        Library,

        /// <summary>
        /// Defines the Folder.
        /// </summary>
        Folder,

        /// <summary>
        /// The root folder of a suggested log location.
        /// </summary>
        RootFolder,

        /// <summary>
        /// A site opened from a link.
        /// </summary>
        SiteToOpen,

        /// <summary>
        /// A folder the user pinned.
        /// </summary>
        Pinned,

        /// <summary>
        /// A document library (SharePoint list template item type "ITDL").
        /// </summary>
        ITDL,

        /// <summary>
        /// All sites.
        /// </summary>
        AllSites
    }
}
