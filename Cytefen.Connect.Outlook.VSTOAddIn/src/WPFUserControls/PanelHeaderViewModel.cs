using System.ComponentModel;
using System.Windows.Media;

namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
    /// <summary>
    /// The header of a home-screen panel: the expand/collapse icon the pane switches
    /// (CytefenAdxOlForm.ContainerEvents sets "Image-Collapse" / "Image-Expand"); the panel's header shows it.
    /// </summary>
    public class PanelHeaderViewModel : INotifyPropertyChanged
    {
        private ImageSource _expandCollapseIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource ExpandCollapseIcon
        {
            get => _expandCollapseIcon;
            set
            {
                _expandCollapseIcon = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExpandCollapseIcon)));
            }
        }
    }
}
