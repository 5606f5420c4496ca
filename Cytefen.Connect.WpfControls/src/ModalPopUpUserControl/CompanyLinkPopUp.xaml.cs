using System.Windows.Controls;
using Cytefen.Connect.WpfControls.ModalPopUps;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// The create/edit company link form. Shown inside ModalDialog; its fields bind to the given model.
    /// </summary>
    public partial class CompanyLinkPopUp : UserControl
    {
        public CompanyLinkPopUp(ICompanyLinkPopUp model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
