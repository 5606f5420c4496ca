using System.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for SideBarRegion.xaml
    /// </summary>
    public partial class SideBarRegion : UserControl
    {
        public SideBarRegion()
        {
            // Loads the XAML and creates grdSideBar; the grid is null until this runs.
            this.InitializeComponent();
        }
    }
}
