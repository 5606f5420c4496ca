using System.Windows.Controls;
using System.Windows.Media;

namespace Cytefen.Connect.WpfControls.LoadingPanel
{
    /// <summary>
    /// A translucent layer laid over the side bar while the main pane is busy.
    /// </summary>
    public class Blur : UserControl
    {
        public Blur()
        {
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF));
            IsHitTestVisible = false;
        }
    }
}
