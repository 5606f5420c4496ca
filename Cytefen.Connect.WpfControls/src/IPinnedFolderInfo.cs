namespace Cytefen.Connect.WpfControls
{
    /// <summary>
    /// The pin record of a folder, as the menus read it to pin, unpin or rename the pin.
    /// </summary>
    public interface IPinnedFolderInfo
    {
        string FolderName { get; }

        string Location { get; }

        string WebUrl { get; }

        string UserId { get; }

        string ClientId { get; }

        string Rowkey { get; }

        string ParentLocation { get; }
    }
}
