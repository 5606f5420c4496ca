using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.FileSystem
{
    /// <summary>
    /// A SharePoint file system folder
    /// </summary>
    [PublicAPI]
    public interface IFolder : IFileSystemObject
    {
        /// <summary>
        /// Folder only details.
        /// </summary>
        bool IsWOPIEnabled { get; }
        /// <summary>
        /// Counts only the items directly in this folder.
        /// </summary>
        int ItemCount { get; }
        string ProgID { get; }
        string WelcomePage { get; }
    }
}
