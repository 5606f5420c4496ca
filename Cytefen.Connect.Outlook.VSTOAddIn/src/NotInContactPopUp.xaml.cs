/*
 * Hosts the not-in-contact view model in a Telerik grid, selects the first row once data loads,
 * and cancels any selection whose first added row is already marked as added.
 */
using System.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for NotInContactPopUp.xaml
    /// </summary>
    public partial class NotInContactPopUp : UserControl
    {
        public NotInContactPopUp(DialogNotInContactViewModel notInContact)
        {
            InitializeComponent();
            DataContext = notInContact;
        }

        private void RadGridView_SelectionChanging(object sender, Telerik.Windows.Controls.SelectionChangingEventArgs e)
        {
            // Only the first newly selected item is checked, so multi-row additions pass if that
            // item is not added.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] is WpfControls.ModalPopUpUserControl.INotInContactPopUp notInContactPopUp
                    && notInContactPopUp.IsAdded)
                {
                    e.Cancel = true;
                }
            }
        }

        private void RadGridView_DataLoaded(object sender, System.EventArgs e)
        {
            var radGridView = sender as Telerik.Windows.Controls.RadGridView;

            // An empty grid leaves the selection unchanged.
            if (radGridView.Items.Count > 0)
            {
                radGridView.SelectedItem = radGridView.Items[0];
            }
        }
    }
}
