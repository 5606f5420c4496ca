using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.ModalPopUpUserControl
{
    /// <summary>
    /// The add-company form. Shown inside ModalDialog; its fields bind to the given model.
    /// </summary>
    public partial class AddCompanyPopUp : UserControl
    {
        public AddCompanyPopUp(IAddCompanyPopUp model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
