using System.Windows;
using Cytefen.Connect.Controllers;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Lets a user who belongs to several companies pick the one to work in (licence check code
    /// 106). CmbCompany lists the user's companies.
    /// </summary>
    public partial class MultipleCompanies : Window
    {
        public MultipleCompanies()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The id of the company picked; 0 when the window was closed without a pick.
        /// </summary>
        public int CustomerId { get; private set; }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (CmbCompany.SelectedItem is UserCompany company)
            {
                CustomerId = company.CustomerId;
                DialogResult = true;
            }
        }
    }
}
