namespace Cytefen.Connect.WpfControls
{
    /// <summary>
    /// A folder tile shown by FolderName, FolderNameMenu and the recommendation tree: its name, its
    /// path and the pin record behind it.
    /// </summary>
    public interface IFolderName
    {
        string LogLocationName { get; }

        string LogLocationPath { get; }

        IPinnedFolderInfo PinnedFolderData { get; }
    }
}
