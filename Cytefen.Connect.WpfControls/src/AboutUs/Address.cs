using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Cytefen.Connect.WpfControls.AboutUs
{
    /// <summary>
    /// An office address on the About page with a link to its map; a click on the link is handed
    /// to the host through RequestNavigate.
    /// </summary>
    public class Address : UserControl
    {
        public event RequestNavigateEventHandler RequestNavigate;

        public Address()
        {
            var hyperlink = new Hyperlink();
            hyperlink.RequestNavigate += (sender, e) => RequestNavigate?.Invoke(sender, e);
            Content = new TextBlock(hyperlink);
        }
    }
}
