using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Cytefen.Connect.WpfControls.AboutUs
{
    /// <summary>
    /// The company's web address on the About page (DisplayUrl/NavigateUrl of the page's data);
    /// a click is handed to the host through RequestNavigate.
    /// </summary>
    public class AboutUsHyperlink : UserControl
    {
        public event RequestNavigateEventHandler RequestNavigate;

        public AboutUsHyperlink()
        {
            var hyperlink = new Hyperlink();
            hyperlink.SetBinding(Hyperlink.NavigateUriProperty, new Binding("NavigateUrl"));
            var text = new Run();
            text.SetBinding(Run.TextProperty, new Binding("DisplayUrl"));
            hyperlink.Inlines.Add(text);
            hyperlink.RequestNavigate += (sender, e) => RequestNavigate?.Invoke(sender, e);
            Content = new TextBlock(hyperlink);
        }
    }
}
