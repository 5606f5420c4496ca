using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.NavigateControls
{
    /// <summary>
    /// One entry of the quick-access lists (a folder, team, company link or my link); the host
    /// reads the entry back from its DataContext when it is clicked.
    /// </summary>
    public class FolderNameAndPath : UserControl
    {
    }
}
