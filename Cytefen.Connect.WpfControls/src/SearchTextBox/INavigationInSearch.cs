/*
 * Exposes, read-only, a folder name and a string of open-folder parameters.
 */
namespace Cytefen.Connect.WpfControls.SearchTextBox
{
    public interface INavigationInSearch
    {
        string OpenFolderParameters { get; }
        string FolderName { get; }
    }
}
