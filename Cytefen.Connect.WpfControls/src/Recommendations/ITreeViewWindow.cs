/*
 * Read-only view of a folder tree window: its folders, the root folder's name and initials, and
 * its height, plus a settable visibility.
 */
namespace Cytefen.Connect.WpfControls.Recommendations
{
    using System.Windows;

    public interface ITreeViewWindow
    {
        IFolderCollection FolderCollection { get; }
        string RootFolderName { get; }
        string RootFolderInitials { get; }
        int Height { get; }
        Visibility Visible { get; set; }
    }
}
