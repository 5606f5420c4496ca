using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// The root-folder tile of a logged e-mail; files dropped on it go to that folder. Its
    /// DataContext is the LoggedEmailDetails it sits in.
    /// </summary>
    public class RootFolder : UserControl
    {
        public RootFolder()
        {
            AllowDrop = true;
        }
    }
}
